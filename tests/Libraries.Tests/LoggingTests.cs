/*
 * Exercises the logging stack. FileLogger is checked for size-based rotation across numbered
 * files, for appending across runs, for the line format and for refusing writes after dispose.
 * FilteredLogger and MultiLogger are driven with an in-memory RecordingLogger, so the tests can
 * compare exactly which level and message reached each sink.
 */
using System;
using System.Collections.Generic;
using System.IO;
using daldelor.Logging;
using Xunit;

namespace Libraries.Tests
{
    /// <summary>Records what reaches it; throws on write when Fail is set.</summary>
    class RecordingLogger : ILogger
    {
        /// <summary>
        /// Each entry is stored as "Level:message", so the assertions compare whole sequences of
        /// level and text.
        /// </summary>
        public List<string> Lines = new List<string>();
        public bool Fail;
        /// <summary>
        /// When Fail is set, every write overload throws here instead of recording. This lets a
        /// test see how a fan-out logger handles a failing member.
        /// </summary>
        void add(LogLevel l, string m) { if (Fail) throw new InvalidOperationException("broken"); Lines.Add(l + ":" + m); }
        public void Write(LogLevel l, string m) { add(l, m); }
        public void Write(LogLevel l, string f, params object[] a) { add(l, string.Format(f, a)); }
        public void WriteFormatted(LogLevel l, string f, params object[] a) { add(l, string.Format(f, a)); }
        /// <summary>
        /// The callsite is dropped, so entries written through this overload look the same as plain
        /// writes.
        /// </summary>
        public void Write(LogLevel l, string m, string callsite) { add(l, m); }
        public void Flush() { }
        public string CycleLogFiles() { return string.Empty; }
    }

    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// Each xUnit test runs on a new instance, so each test gets its own GUID-named directory.
        /// The directory is not created here, which means the tests rely on FileLogger to create
        /// it.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        string File0 => Path.Combine(_dir, "log_0.txt");

        public void Dispose()
        {
            // A test that never wrote a file leaves no directory, so existence is checked before
            // the recursive delete.
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        [Fact]
        public void FileLoggerRotatesFullFilesDropsTheOldestAndRefusesWritesAfterDispose()
        {
            // The limit is 150 bytes and there are 3 files. Each entry carries more than 80
            // padding characters, so two entries never fit in one file. Every write therefore
            // rotates: after five writes log_0 holds entry5, log_1 holds entry4 and log_2 holds
            // entry3. Entries 1 and 2 are dropped.
            var log = new FileLogger(Path.Combine(_dir, "log_{0}.txt"), 150, 3);
            for (int i = 1; i <= 5; i++)
                log.Write(LogLevel.Info, "entry" + i + new string('x', 80));
            log.Dispose();

            Assert.Contains("entry5", File.ReadAllText(File0));
            Assert.Contains("entry4", File.ReadAllText(Path.Combine(_dir, "log_1.txt")));
            Assert.Contains("entry3", File.ReadAllText(Path.Combine(_dir, "log_2.txt")));
            Assert.False(File.Exists(Path.Combine(_dir, "log_3.txt")));
            // A write after Dispose must throw rather than reopen the file.
            Assert.Throws<ObjectDisposedException>(() => log.Write(LogLevel.Info, "late"));
        }

        [Fact]
        public void FileLoggerAppendsToTheFileOfAnEarlierRun()
        {
            // The second logger over the same pattern must append to log_0 and not truncate it.
            using (var log = new FileLogger(Path.Combine(_dir, "log_{0}.txt"), 10000, 2))
                log.Write(LogLevel.Info, "first run");
            using (var log = new FileLogger(Path.Combine(_dir, "log_{0}.txt"), 10000, 2))
                log.Write(LogLevel.Info, "second run");

            string text = File.ReadAllText(File0);
            Assert.Contains("first run", text);
            Assert.Contains("second run", text);
        }

        [Fact]
        public void LoggerClampsLevelAboveMaxCodingAndTakesLoneStringArgumentAsCallsite()
        {
            using (var log = new FileLogger(Path.Combine(_dir, "log_{0}.txt"), 10000, 2))
            {
                // UncaughtException carries the value 255, which is above the highest coded level.
                // The expected output is an extra E line reporting the value, followed by the
                // message itself under the clamped letter F. A line with no callsite shows "{?}".
                log.WriteFormatted(LogLevel.UncaughtException, "boom {0}", 1);
                // C# prefers the exact Write(LogLevel, string, string) overload over the params
                // form, so "site" becomes the callsite and "{0}" stays unformatted.
                log.Write(LogLevel.Warning, "plain {0}", "site");
            }

            string text = File.ReadAllText(File0);
            Assert.Contains("E {?}: Invalid LogLevel used, value: 255", text);
            Assert.Contains("F {?}: boom 1", text);
            Assert.Contains("W {site}: plain {0}", text);
        }

        [Fact]
        public void FilteredLoggerDropsDiscardedLevelsAndFallsBackToDefault()
        {
            var passing = new RecordingLogger();
            // Pass is the default for every level, and Debug is overridden to Discard. All three
            // write forms at Debug must be dropped, and only Info gets through.
            var f = new FilteredLogger(passing, Filter.Pass);
            f[LogLevel.Debug] = Filter.Discard;
            f.Write(LogLevel.Debug, "d1");
            f.Write(LogLevel.Debug, "d2", "cs");
            f.WriteFormatted(LogLevel.Debug, "d{0}", 3);
            f.Write(LogLevel.Info, "i");

            var discarding = new RecordingLogger();
            // Here the default is inverted, so only the explicitly passed Error level reaches the
            // sink.
            var g = new FilteredLogger(discarding, Filter.Discard);
            g[LogLevel.Error] = Filter.Pass;
            g.Write(LogLevel.Warning, "w");
            g.Write(LogLevel.Error, "e");

            Assert.Equal(new[] { "Info:i" }, passing.Lines);
            Assert.Equal(new[] { "Error:e" }, discarding.Lines);
        }

        [Fact]
        public void MultiLoggerFansOutOnceAndReportsAFailingLoggerToTheBase()
        {
            var baseLog = new RecordingLogger();
            var a = new RecordingLogger();
            var b = new RecordingLogger();
            var multi = new MultiLogger(baseLog);
            multi.Attach(a);
            // Attaching the same logger twice must still deliver each message to it only once.
            multi.Attach(a);
            // This member throws on every write. The expected base log shows the MultiLogger
            // passing the message to its base logger and then reporting each failure there as
            // "Error:broken". Loggers attached after the failing one, such as b, still receive the
            // message.
            multi.Attach(new RecordingLogger { Fail = true });
            multi.Attach(b);

            multi.Write(LogLevel.Info, "x");
            multi.Detach(a);
            // After Detach, a gets nothing more, and the callsite overload is fanned out like the
            // plain one.
            multi.Write(LogLevel.Info, "y", "cs");

            Assert.Equal(new[] { "Info:x", "Error:broken", "Info:y", "Error:broken" }, baseLog.Lines);
            Assert.Equal(new[] { "Info:x" }, a.Lines);
            Assert.Equal(new[] { "Info:x", "Info:y" }, b.Lines);
        }
    }
}
