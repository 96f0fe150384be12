/*
 * StartUpPage's bindings: only an exit button beyond the base ones.
 */
namespace pelsalin
{
    /// <summary>
    /// StartUpPage
    /// </summary>
    public interface IStartUp : IBaseController
    {
        IUiCommand ExitUiCmd { get; }
    }
}
