namespace daldelor.HAL
{
    /// <summary>
    /// the current state of the cashdrawer
    /// </summary>
    public enum DrawerState
    {
        /// <summary>
        /// no cashdrawer on system or no cash drawer state handler found
        /// </summary>
        Unavailable,
        /// <summary>
        /// the current state cannot be determined
        /// </summary>
        Undefined,
        /// <summary>
        /// the drawer is opened
        /// </summary>
        Opened,
        /// <summary>
        /// the drawer is closed
        /// </summary>
        Closed
    } // DRAWERSTATE
}
