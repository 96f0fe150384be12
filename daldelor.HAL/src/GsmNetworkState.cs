/*
 * GSM network states stored as bytes with explicit values; 5 and 6 have no member, so casting them
 * gives an unnamed value.
 */
namespace daldelor.HAL
{
    /// <summary>
    /// möglicher Status vom Device
    /// </summary>
    public enum GsmNetworkState :byte
    {
        Unknown = 0,
        Off = 1,
        InitializingOrSearching = 2,
        Ringing = 3,
        Calling = 4,
        RegisteredHome = 7,
        RegisteredRoaming = 8,
        RegistrationDenied = 9,
        NotRegistered = 10        
    }
}
