namespace daldelor.HAL
{
    /// <summary>
    /// possible sim status enum
    /// </summary>
    public enum GsmSimState : byte
    {
        /// <summary>
        /// Stored in a byte; the values run 0 to 5.
        /// </summary>
        Unknown = 0,
        NoSimPresent = 1,
        SimPinRequired = 2,
        SimPukRequired = 3,
        Busy = 4,
        SimPinAccepted = 5
    }
}
