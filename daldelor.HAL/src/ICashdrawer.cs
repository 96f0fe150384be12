using daldelor.Logging;

namespace daldelor.HAL
{
    /// <summary>
    /// control the cashdrawer (cashtray)
    /// </summary>
    public interface ICashdrawer : IBaseHardwareDescription
    {
        /// <summary>
        /// determines if a cashdrawer ... in general can be controlled
        /// </summary>
        bool Available { get; }
        /// <summary>
        /// the current cashdrawer state ... perhaps open or closed
        /// </summary>
        DrawerState State { get; }

        /// <summary>
        /// open the cashdrawer if possible
        /// </summary>
        /// <returns>true if success</returns>
        bool Open();

        /// <summary>
        /// init the drawer
        /// </summary>
        /// <param name="logger">the logger to use</param>
        bool Init(ILogger logger);
        /// <summary>
        /// deinit the drawer
        /// </summary>
        bool DeInit();
    }
}
