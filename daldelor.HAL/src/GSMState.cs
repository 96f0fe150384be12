namespace daldelor.HAL
{
    /// <summary>
    /// state codes for querying the actual state
    /// </summary>
    public enum GSMState : byte
    {
        /// <summary>
        /// Values follow declaration order from 0.
        /// </summary>
        Off = 0,
        Init,
        Idle,
        Ringing,
        Calling,
        Busy,
        Unknown
    }
}
