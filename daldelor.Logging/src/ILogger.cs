using System;

namespace daldelor.Logging
{
    /// <summary>
    /// Interface for all loggers.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Registers a text with given loglevel.
        /// </summary>
        void Write(LogLevel logLevel, string message);

        /// <summary>
        /// Registers a text with format string and given loglevel.
        /// </summary>
        [Obsolete("Bitte WriteFormatted verwenden da sonst nicht eindeutig ob nicht Write(loglevel,message,callsite) oder diese Funktione verwendet werden sollte")]
        void Write(LogLevel logLevel, string format, params object[] args);
      /// <summary>
      /// Registers a text with format string and given loglevel.
      /// </summary>
      void WriteFormatted(LogLevel logLevel, string format, params object[] args);

        /// <summary> Schreibt einen string in den Log mit Format, Loglevel, Classpath
        ///   überschriebt Classpath </summary>
        /// <param name = "logLevel">Loglevel</param>
        /// <param name = "message">String</param>
      /// <param name="callsite">Liste der Klassen</param>
        void Write(LogLevel logLevel, string message, string callsite);

        /// <summary>
        /// Flush
        /// </summary>
        void Flush();

        /// <summary>
        /// Logdateien archivireen 
        /// </summary>
        String CycleLogFiles();
    }
}
