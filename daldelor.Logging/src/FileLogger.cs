/*
 * Writes log entries to a numbered set of rotating text files and starts a new file when the
 * current one would pass a byte limit. The constructor turns the given name into a pattern whose
 * {0} slot takes the file index, and index 0 is the file being written. LogEvent, called from the
 * Logger base class, opens the writer on the first entry and resumes the size count from an
 * existing file. It calls CycleLogFiles before any write that would overflow. All file work runs
 * under one lock, and after Dispose, writing and cycling throw ObjectDisposedException.
 */
using System;
using System.IO;
using System.Text;


namespace daldelor.Logging
{
    public class FileLogger : Logger, IDisposable
    {
        private string _filename;
        private TextWriter _logTextWriter;
        /// <summary>
        /// Running size of file 0 in bytes. It is seeded from the file's length on the first write,
        /// and after that it is counted in UTF-8 with newlines included.
        /// </summary>
        private Int32 _currentLogfileSize;
        private Int32 _maxLogFileSize;
        private Int32 _maxLogFileCount;
        private Boolean _isDisposed;
        /// <summary>
        /// This lock is static, so every FileLogger instance shares it, even instances that write
        /// different files.
        /// </summary>
        private static readonly object _guard = new object();

        public FileLogger(String filename, Int32 maxLogFileSize, Int32 maxLogFileCount)
        {
            if (String.IsNullOrEmpty(filename))
            {
                filename = string.Empty; 
            }

            // A name without a {0} slot gets one: "logs\app.txt" becomes "<full
            // path>\logs\log_{0}_app.txt", resolved against the current directory, so file 0 is
            // "log_0_app.txt".
            if (filename.IndexOf("{0") == -1)
            {
                FileInfo fi = new FileInfo(filename);
                filename = Path.Combine(fi.Directory.FullName, "log_{0}_" + fi.Name);
            }

            String logDir = Path.GetDirectoryName(String.Format(filename, 0));

            // The directory is created up front so that File.AppendText can open files in it
            // later; CreateDirectory does nothing if the directory already exists.
            if (!String.IsNullOrEmpty(logDir))
            {
                System.IO.Directory.CreateDirectory(logDir);
            }

            _filename = filename;
            _maxLogFileSize = maxLogFileSize;
            _maxLogFileCount = maxLogFileCount;
        }

        #region Logger

        public override String CycleLogFiles()
        {
            if (_isDisposed)
                throw new ObjectDisposedException("FileLogger");

            lock (_guard)
            {
                // Example with a count of 3: names for indexes 0 to 2 are built, index 2 is
                // deleted, 1 moves to 2, 0 moves to 1, and a new empty file is opened at index 0.
                String[] logFiles = new String[_maxLogFileCount];

                for (Int32 i = 0; i < _maxLogFileCount; i++)
                {
                    logFiles[i] = String.Format(_filename, i);
                }

                //close writer
                if (_logTextWriter != null)
                {
                    // The current file is held open by the writer, so it is closed before the
                    // last file (the current one with a count of 1) is deleted and the others
                    // are renamed.
                    _logTextWriter.Close();
                    _logTextWriter = null;
                }

                //delete last

                if (File.Exists(logFiles[_maxLogFileCount - 1]))
                {
                    File.Delete(logFiles[_maxLogFileCount - 1]);
                }

                //rename remaining

                for (int i = _maxLogFileCount; i-- > 0; )
                {
                    if (File.Exists(logFiles[i]))
                    {
                        File.Move(logFiles[i], logFiles[i + 1]);
                    }
                }

                //open writer and return first file name

                _logTextWriter = File.AppendText(logFiles[0]);
                // The count restarts at zero because the file at index 0 was just moved away, so
                // the writer begins a new file.
                _currentLogfileSize = 0;

                return logFiles[0];
            }
        }

        public override String FormatLogLine(LogEventArgs logEventArgs)
        {
            return logEventArgs.ToString();
        }

        private void WriteLogEntry(String formattedLogEntry)
        {
            if (_isDisposed)
                throw new ObjectDisposedException("FileLogger");

            // The lock is reentrant, so LogEvent can call this while it already holds the lock.
            lock (_guard)
            {
                if (_logTextWriter == null)
                    throw new InvalidOperationException("Call to WriteLogEntry without a log writer");

                _logTextWriter.WriteLine(formattedLogEntry);
                // Size is counted in UTF-8 bytes including the newline: "abc" with a "\r\n"
                // newline adds 3 + 2 = 5.
                Int32 lenFormattedLogEntry = Encoding.UTF8.GetByteCount(formattedLogEntry) + Encoding.UTF8.GetByteCount(_logTextWriter.NewLine);
                // Flushing after every line keeps the file on disk current.
                _logTextWriter.Flush();
                _currentLogfileSize = _currentLogfileSize + lenFormattedLogEntry;
            }
        }

        protected override void LogEvent(LogEventArgs eventArgs)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("FileLogger");
            }

            // Any failure while opening, cycling or writing is swallowed below, so a logging error
            // never reaches the caller; only the disposed check above throws.
            try
            {
                lock (_guard)
                {
                    // A Dispose that ran while this call waited for the lock leaves no file to
                    // open again.
                    if (_isDisposed)
                        return;

                    string formattedLogEntry = FormatLogLine(eventArgs);

                    // Runs on the first entry. It resumes the size count from an existing file 0
                    // so a restart keeps filling that file up to the limit, or it cycles first if
                    // the file is already over the limit.
                    if (_logTextWriter == null)
                    {
                        FileInfo currentLogFile = new FileInfo(String.Format(_filename, 0));
                        if (currentLogFile.Exists)
                        {
                            _currentLogfileSize = (int)currentLogFile.Length;
                        }

                        //if too full, cycle, setup _logTextWriter
                        if (_currentLogfileSize > _maxLogFileSize)
                        {
                            CycleLogFiles();
                        }
                        else
                        {
                            _logTextWriter = currentLogFile.AppendText();
                        }

                        // A Debug marker entry is written each time a writer is opened here, and
                        // its size counts toward the limit.
                        WriteLogEntry(FormatLogLine(new LogEventArgs(LogLevel.Debug,
                                                                               "FileLogger created",
                                                                               DateTime.UtcNow,
                                                                               eventArgs.CallSite,
                                                                               eventArgs.ThreadID,
                                                                               eventArgs.ThreadName)));
                    }

                    //if too full, cycle, setup _logTextWriter
                    if (_currentLogfileSize + formattedLogEntry.Length > _maxLogFileSize)
                    {
                        CycleLogFiles();
                    }

                    WriteLogEntry(formattedLogEntry);
                }
            }
            catch
            {
                // silence is golden
            }
        }

        /// <summary>
        /// Nothing is left buffered, because WriteLogEntry flushes the writer after each line.
        /// </summary>
        public override void Flush()
        {
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(Boolean disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // Set before the lock is taken, so a LogEvent already waiting on the lock sees the
            // flag and returns instead of opening a file again.
            _isDisposed = true;

            if (disposing)
            {
                TextWriter tmpWriter;
                // Taken under the lock, so a write in progress ends before its writer is closed.
                lock (_guard)
                {
                    tmpWriter = _logTextWriter;
                    _logTextWriter = null;
                }

                if (tmpWriter != null)
                {
                    // The writer is closed outside the lock, and errors on close are swallowed so
                    // Dispose does not throw.
                    try
                    {
                        tmpWriter.Close();
                        tmpWriter.Dispose();
                    }
                    catch
                    {
                        // silence is golden
                    }
                }
            }
        }
    }
}
