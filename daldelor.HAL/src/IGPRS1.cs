using daldelor.Logging;

namespace daldelor.HAL
{
    /// <summary>
    /// Manages connecting to internet using a GPRS modem.
    /// </summary>
    public interface IGPRS1 : IBaseConnection
    {
        /// <summary>
        /// Inits the GPRS module and populates its rasEntry members using values from the system.
        /// </summary>
        /// <remarks>
        /// If the module already has a working RAS-Entry, you can reuse that RAS entry by using this init-method.
        /// When first using this module, you should us AddNewGPRSConnection instead.
        /// </remarks>
        /// <param name="rasEntryName">Name of an already existing RAS-Entry.</param>
        /// <param name="gsmModule">Initalized gsm module.</param>
        /// <param name="logger">Logging implementation.</param>
        void Init(string rasEntryName, IGSM1 gsmModule, ILogger logger);

        /// <summary>
        /// Returns all network statistics as human readable string.
        /// </summary>
        /// <returns>
        /// A very info containing rx, tx and error counters.
        /// </returns>
        string GetReadableStats();
    }

    /// <summary>
    /// Manages connecting to internet using a GPRS modem.
    /// </summary>
    /// <remarks>
    /// WM5 only. Not available for other OSes.
    /// </remarks>
    public interface IGPRS1_1 : IGPRS1
    {
        /// <summary>
        /// Inits the GPRS module by installing a new RAS-Entry.
        /// </summary>
        /// <remarks>
        /// This is the method you should use when initializing the GPRS module for the first time to get the correct
        /// RAS-Entry name for parameter 'rasEntryName' of Init().
        /// </remarks>
        /// <param name="rasName">The name of the new ras entry.</param>
        /// <param name="apn">The access point name to be used.</param>
        /// <param name="userName">The username of the account you want to dial to.</param>
        /// <param name="password">The password of the account you want to dial to.</param>
        /// <param name="domain">The domain of the account you want to dial to.</param>
        void AddNewGPRSConnection(string rasName, string apn, string userName, string password, string domain);
    }

    /// <summary>
    /// Manages connecting to internet using a GPRS modem.
    /// </summary>
    /// <remarks>
    /// WM5 only. Not available for other OSes.
    /// </remarks>
    public interface IGPRS1_2 : IGPRS1_1
    {
        /// <summary>
        /// Inits the GPRS module by installing a new RAS-Entry.
        /// </summary>
        /// <remarks>
        /// This is the method you should use when initializing the GPRS module for the first time to get the correct
        /// RAS-Entry name for parameter 'rasEntryName' of Init().
        /// </remarks>
        /// <param name="rasName">The name of the new ras entry.</param>
        /// <param name="apn">The access point name to be used.</param>
        /// <param name="userName">The username of the account you want to dial to.</param>
        /// <param name="password">The password of the account you want to dial to.</param>
        /// <param name="domain">The domain of the account you want to dial to.</param>
        /// <param name="phoneNumber">The phone number to dial.</param>
        void AddNewGPRSConnection(string rasName, string apn, string userName, string password, string domain, string phoneNumber);
    }

    /// <summary>
    /// Manages connecting to internet using a GPRS modem.
    /// </summary>
    /// <remarks>
    /// WM5 only. Not available for other OSes.
    /// </remarks>
    public interface IGPRS1_3 : IGPRS1_2
    {
        /// <summary>
        /// Inits the GPRS module by installing a new RAS-Entry.
        /// </summary>
        /// <remarks>
        /// This is the method you should use when initializing the GPRS module for the first time to get the correct
        /// RAS-Entry name for parameter 'rasEntryName' of Init().
        /// </remarks>
        /// <param name="rasName">The name of the new ras entry.</param>
        /// <param name="apn">The access point name to be used.</param>
        /// <param name="userName">The username of the account you want to dial to.</param>
        /// <param name="password">The password of the account you want to dial to.</param>
        /// <param name="domain">The domain of the account you want to dial to.</param>
        /// <param name="phoneNumber">The phone number to dial.</param>
        /// <param name="textualRASEntryOptions">additional textual ras entry options</param>
        void AddNewGPRSConnection(string rasName, string apn, string userName, string password, string domain, string phoneNumber, string textualRASEntryOptions);
    }

    /// <summary>
    /// Manages connecting to internet using a GPRS modem.
    /// </summary>
    /// <remarks>
    /// WM5 only. Not available for other OSes.
    /// </remarks>
    public interface IGPRS1_4 : IGPRS1_3
    {
        /// <summary>
        /// This method inits the IGPRS module by specifing an existing RAS entry that is
        /// loaded on the device.
        /// If there is airplane working airplane mode implementation the IGPRS module will be put into
        /// airplane mode (not putting the whole gsm module in airplane mode!)
        /// </summary>
        /// <remarks>
        /// If you init the module with WM air plane mode support the ras entry MUST BE one that has been
        /// created inside the WM entry IF a connection establishment is requested while the device in in intrinsic airplane mode. 
        /// WM will never activated air-planemode!
        /// </remarks>
        /// <param name="rasEntryName">Name of an already existing RAS-Entry.</param>
        /// <param name="gsmModule">GsmModule to get provider name from and if eventually bring device to AIrollineMode</param>
        /// <param name="logger">Logging implementation.</param>
        void Init(string rasEntryName, IGSM1_2 gsmModule, ILogger logger);

        /// <summary>
        /// returns true if gprs module will bring device in operating system airplane mode (not putting the whole gsm module in airplane mode!)
        /// </summary>
        bool UseGsmAirplaneMode { get; set;}
    }
}
