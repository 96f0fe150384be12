namespace daldelor.HAL
{
    /// <summary>
    /// state of the database connector
    /// </summary>
    public enum DbConnectorState
    {
        /// <summary>
        /// no action done so far
        /// </summary>
        none = 0,
        /// <summary>
        /// error occured on create db file
        /// </summary>
        erroroncreate,
        /// <summary>
        /// error occured on update db file
        /// </summary>
        erroronupdate,
        /// <summary>
        /// error occured on open db file
        /// </summary>
        erroronopen,
        /// <summary>
        /// wrong database version
        /// </summary>
        wrongversion,
        /// <summary>
        /// everything is ok
        /// <remarks>database loaded and/or updated</remarks>
        /// </summary>
        ok
    } //EOE
}
