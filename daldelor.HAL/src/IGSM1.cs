using System;
using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Manages the GPRS module installed in the device.
	/// </summary>
	public interface IGSM1 : IBaseHardwareDescription
	{
		/// <summary>
		/// gets the IMEI of the modem
		/// </summary>
		string IMEI { get;}

		/// <summary>
		/// Initializes the gsm component.
		/// </summary>
		/// <returns>True on success.</returns>
		bool Init(ILogger logger);

		/// <summary>
		/// Activates the gsm component of the device.
		/// </summary>
		/// <returns>True on success.</returns>
		bool Activate();

		/// <summary>
		/// Deactivates the gsm component of the device.
		/// </summary>
		/// <returns>True on success.</returns>
		bool Deactivate();

        /// <summary>
        /// Current state of the gsm component.
        /// </summary>
        GSMState State { get; }

		/// <summary>
		/// If it is save to use the module
		/// </summary>
		bool IsReady { get;}
	}

	/// <summary>
	/// Manages the GPRS module installed in the device.
	/// </summary>
	public interface IGSM1_1 : IGSM1
	{
		/// <summary>
		/// Event invoked whenever the state property of the underlying device changes. State of the device is available afterwards in State property.
		/// The event may, but does not necesarily, have been invoked from different thread-contexts. Beware of not blocking the modem by synchronizing and waiting for threads.
		/// </summary>
		event EventHandler StateChanged;
	
		/// <summary>
		/// Returns true if the GPRS module supports general packet radio service, also known as GSM-Datatransport 2.5G
		/// </summary>
		bool HasGPRS { get; }

		/// <summary>
		/// Returns true if the GPRS module supports enhanced radio service, also known as GSM-Datatransport 2.75G
		/// </summary>
		bool HasEDGE { get; }

		/// <summary>
		/// Returns true if the GPRS module supports UMTS, also known as GSM-Datatransport 3G
		/// </summary>
		bool HasUMTS { get; }

		/// <summary>
		/// Returns true if the GPRS module supports HSDPA, also known as GSM-Datatransport 3.5G
		/// </summary>
		bool HasHSDPA { get; }

		/// <summary>
		/// Gets the unique subscriber id (provider dependent)
		/// </summary>
		string IMSI { get; }

		/// <summary>
		/// Current registraion status of the gsm component.
		/// </summary>
		GsmNetworkState NetworkState{ get; }

		/// <summary>
		/// Current state of the sim card in the gsm component.
		/// </summary>
		GsmSimState SimState { get; }

		/// <summary>
		/// Gets the name of the network operator.
		/// </summary>
		string OperatorName { get; }

		/// <summary>
		/// Gets the signal strength in percent [0..100}. A value of 0 is returned if no signal strength value
		/// is available.
		/// </summary>
		int SignalStrengthPercent { get; }
	}

	/// <summary>
	/// Manages the GPRS module installed in the device.
	/// </summary>
	public interface IGSM1_2 : IGSM1_1
	{
		/// <summary>
		/// Gets the cellular provider the gsm module is logged too.
		/// In Windows Mobile, if the sim card is still locked, this is "UNKNOWN_CODE1" and if the module could
		/// not log on, it is "INVALID_CODE1"
		/// </summary>
		string Provider { get;}

		/// <summary>
		/// When set/get this property/method is assumed to do the following: 
		/// In contrast to the gsm1_1 component that wants a unlocked SIM and which sim-state is than
		/// SIM_READY, the method IGSM1_2.DeActivate() and the property AirplaneMode should work regardless if a
		/// pin is still required. That means in AirplaneMode true the component reports SIM_PIN_REQUIRED after power
		/// is cut and in AirplaneModed = SIM_READY after power is cut.
		/// </summary>
		bool AirplaneMode { get; set; }
	}
}
