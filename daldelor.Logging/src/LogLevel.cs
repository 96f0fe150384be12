namespace daldelor.Logging
{
    /// <summary> Logging Level </summary>
    public enum LogLevel : byte
    {
        /// <summary> Level None. </summary>
        None = 0,
        /// <summary> Level Trace. </summary>
        Trace = 10,

        /// <summary> Level Debug. </summary>
        Debug = 20,

        /// <summary> Level Info. </summary>
        Info = 50,

        /// <summary> Level Warning. </summary>
        Warning = 100,

        /// <summary> Level Error. </summary>
        Error = 150,

        /// <summary> Level FatalError. </summary>
        FatalError = 200,

        /// <summary>Level UncaughtThreadException </summary>
        UncaughtThreadException = 254,

        /// <summary>Level UncaughtException </summary>
        UncaughtException = 255,

        /// <summary> Aliases of the levels above, by meaning. </summary>
        Information = Info,
        Informational = Info,
        Warn = Warning,
        Exception = Error,
        Fatal = FatalError,
        Critical = FatalError,

        /// <summary> Highest level code may use; the uncaught levels are above it. </summary>
        MaxCoding = FatalError
    }
}
