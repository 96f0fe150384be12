using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// These are the available colors used in functions setting the
	/// ILed object and it's hardware implementation.
	/// Each value represents one color, there are also None, Green, Orange and Red
	/// </summary>
	public enum LedColors
	{
		/// <summary>
		/// No Color.
		/// </summary>
		None,
		/// <summary>
		/// Green.
		/// </summary>
		Green,
		/// <summary>
		/// Orange.
		/// </summary>
		Orange,
		/// <summary>
		/// Red.
		/// </summary>
		Red
	};

    /// <summary>
    /// Manages the rnb led of the device.
    /// </summary>
    public interface ILed : IBaseHardwareDescription_2
    {
        /// <summary>
        /// Has Activate been called and the led module is controllable
        /// </summary>
        bool Activated { get; }

        /// <summary>
        /// Boot the led driver
        /// </summary>
        /// <returns>True on success.</returns>
		bool Activate();

		/// <summary>
		/// Shutdown the led driver
		/// </summary>
		/// <returns>True on success.</returns>
		bool Deactivate();

        /// <summary>
        /// Releases resources
        /// </summary>
        /// <returns>True on success.</returns>
        bool DeInit();

        /// <summary>
		/// This method lights up the LED as long as &lt;/br&gt;
		/// show green all-is-ok color &lt;/br&gt;
		/// show black when color is none &lt;/br&gt;
		/// show orange for any onscreen oder paper based warning &lt;/br&gt;
		/// show red when a hard error occured.&lt;/br&gt;
        /// </summary>
        /// <param name="color">led color</param>
        /// <param name="onoff">if true (async) show led color, if false (async) do not show led color</param>
       	void Lightshow(LedColors color, bool onoff);

        /// <summary>
        /// Init the led module
        /// </summary>
        /// <param name="logger">Logging</param>
        /// <param name="prodcon">LED Producer/Consumer</param>
		bool Init(ILogger logger, ProducerConsumer<SynchronizedProducerConsumerItem> prodcon);
    } // ILed
} // daldelor.HAL
