namespace daldelor.HAL
{
    /// <summary>
    /// shows the state after a set operation
    /// </summary>
    public enum DeviceSetState
    {
        /// <summary>
        /// goods setup
        /// </summary>
        Ok,
        /// <summary>
        /// goods setup after device reset
        /// </summary>
        OkAfterReset,
        /// <summary>
        /// error occured while setup
        /// </summary>
        Error
    }
}
