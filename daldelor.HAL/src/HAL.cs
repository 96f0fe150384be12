/*
 * Keeps a process-wide registry of hardware drivers: it finds concrete types implementing
 * IBaseHardwareDescription, creates one instance of each through a parameterless constructor, and
 * hands out the instances that implement a requested interface. On desktop a scan walks DriverPath
 * recursively and loads matching dll files; on Android it inspects assemblies already loaded into
 * the AppDomain. Setting DriverPath starts a scan and PerformScan repeats one; loadedAssemblies
 * makes rescans skip assemblies seen before, so drivers accumulate. GetBest chooses among matches
 * by InterfaceVersion.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Collections;
using Calletia.Aux;
using daldelor.Logging;

namespace daldelor.HAL
{
    public static class HAL
    {
        /// <summary>
        /// Starting value only; nothing is scanned until DriverPath is set or PerformScan is
        /// called.
        /// </summary>
        private static string driverPath = "/Drivers";
        /// <summary>
        /// Filename prefixes matched case-insensitively; a null or empty array makes a scan take
        /// every dll on desktop and every loaded assembly on Android.
        /// </summary>
        private static string[] _filepatterns = new string[] { "daldelor.HAL", "calletia.HAL" };
        /// <summary>
        /// Instances in registration order; entries are only ever added, so GetBest's tie-breaking
        /// follows this order.
        /// </summary>
        private static List<IBaseHardwareDescription> drivers = new List<IBaseHardwareDescription>();
        /// <summary>
        /// Assemblies already scanned, so a rescan or a file reached through several patterns does
        /// not register second instances of the same drivers.
        /// </summary>
        private static List<Assembly> loadedAssemblies = new List<Assembly>();

        /// <summary>
        /// When null, onLog discards every message.
        /// </summary>
        public static ILogger Logger { get; set; }

        /// <summary>
        /// optionally redefine the filenames in order to control file searching inside driver directory.
        /// </summary>
        public static string[] DriverFilenamePatterns
        {
            // Write-only and does not rescan; the new patterns apply from the next PerformScan or
            // DriverPath assignment.
            set { _filepatterns = value; }
        }

        /// <summary>
        /// directory, where harware drivers .dll can be found
        /// </summary>
        public static string DriverPath
        {
            get
            {
                return driverPath;
            }
            set
            {
                // Android scanning reads loaded assemblies rather than the directory, so the path
                // is not checked there.
                if (!RuntimeInspector.IsAndroid) // workaround
                {
                    if (!Directory.Exists(value))
                        throw new DirectoryNotFoundException();
                }
                // The path is stored before scanning so the scan walks the new directory;
                // assigning the same path again rescans without duplicating drivers.
                driverPath = value;
                PerformScan();
            }
        }

        public static void PerformScan()
        {
            if(RuntimeInspector.IsAndroid)
            {
                scanForDriversAndroid();
                return;
            }

            scanForDrivers();
        }

        private static void scanForDrivers()
        {
            string loc = "scanForDrivers()";
            DirectoryInfo dir = new DirectoryInfo(driverPath);
            if (!dir.Exists)
            {
                onLog(LogLevel.Warning, "drivers not found", loc);
                return;
            }

            // Each pattern makes its own recursive pass over the tree; with no patterns a single
            // pass takes every dll.
            if (_filepatterns != null && _filepatterns.Length > 0)
            {
                foreach (string pattern in _filepatterns)
                    ScanDirectory(dir, pattern);
            }
            else
            {
                ScanDirectory(dir);
            }
        }


        private static void scanForDriversAndroid()
        {
            string loc = "scanForDriversAndroid()";
            if (!RuntimeInspector.IsAndroid)
                return;
            
            List<string> regexPatterns = new List<string>();

            if (_filepatterns != null)
            {
                // Escaping makes the pattern literal, then '*' becomes '.*' and '^' anchors the
                // start: "calletia.HAL" becomes ^calletia\.HAL, which matches
                // "Calletia.HAL.Printer.dll" under IgnoreCase.
                foreach(string pattern in _filepatterns)
                    regexPatterns.Add("^" + Regex.Escape(pattern).Replace("\\*", ".*"));
            }
            
            // scan all assemblies of the AppDomain
            foreach (Assembly aAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loadedAssemblies.Contains(aAssembly))
                    continue;

                // Without patterns every assembly in the AppDomain is scanned, framework
                // assemblies included.
                if (regexPatterns.Count == 0)
                {
                    loadedAssemblies.Add(aAssembly);
                    ScanForDrivers(aAssembly);
                }
                else
                {
                    foreach (string aPattern in regexPatterns)
                    {
                        string path;
                        try
                        {
                            // Location can throw, for example for dynamically generated
                            // assemblies; continue moves on to the next pattern, so with two
                            // patterns such an assembly is logged twice and never scanned.
                            path = aAssembly.Location;
                        }
                        catch (Exception ex)
                        {
                            onLog(LogLevel.Error, ex.Message, loc);
                            onLog(LogLevel.Error, ex.StackTrace, loc);
                            onLog(LogLevel.Error, "assembly=" + aAssembly.GetName().FullName, loc);
                            continue;
                        }

                        string filename = Path.GetFileName(path);

                        // Patterns act as case-insensitive filename prefixes, as on the desktop;
                        // an assembly that matches several patterns is scanned once.
                        if (Regex.IsMatch(filename, aPattern, RegexOptions.IgnoreCase))
                        {
                            loadedAssemblies.Add(aAssembly);
                            ScanForDrivers(aAssembly);
                            break;
                        }
                    } // forech
                }
            }
        }

        /// <summary>
        /// Visits the directory and all subdirectories with the same pattern, loading each dll
        /// whose name starts with pattern, or any dll when pattern is null; the four filenames of
        /// this library itself are skipped so they are not loaded as drivers.
        /// </summary>
        private static void ScanDirectory(DirectoryInfo directory, string pattern = null)
        {
            const string loc = "ScanDirectory";

            onLog(LogLevel.Trace, "scanning: " + directory.FullName, loc);
            FileInfo[] files = directory.GetFiles();

            foreach (FileInfo file in files)
            {
                if (!file.Name.Equals("daldelor.HAL.dll", StringComparison.OrdinalIgnoreCase)
                    && !file.Name.Equals("daldelor.HAL.netstandard.dll", StringComparison.OrdinalIgnoreCase)
                    && !file.Name.Equals("calletia.HAL.dll", StringComparison.OrdinalIgnoreCase)
                    && !file.Name.Equals("calletia.HAL.netstandard.dll", StringComparison.OrdinalIgnoreCase)
                    && file.Name.EndsWith("dll", StringComparison.OrdinalIgnoreCase)
                    && (pattern == null || file.Name.StartsWith(pattern, StringComparison.OrdinalIgnoreCase)))
                {
                    try
                    {
                        onLog(LogLevel.Trace, file.FullName, loc);
                        // Loading and scanning share one try per file, so a file that cannot be
                        // loaded as an assembly is logged and the loop continues with the next
                        // file.
                        Assembly asm = Assembly.LoadFrom(file.FullName);

                        if (!loadedAssemblies.Contains(asm))
                        {
                            loadedAssemblies.Add(asm);
                            bool success = ScanForDrivers(asm);
                            onLog(LogLevel.Trace, "scanned: " + asm.FullName + " " + asm.GetName().Version.ToString() + "; registered=" + success.ToString(), loc);
                        }
                    }
                    catch (Exception ex)
                    {
                        onLog(LogLevel.Error, ex.Message, loc);
                        // Walks to the innermost exception; the outer message is logged first,
                        // then the innermost, which repeats the same message when there is no
                        // inner exception.
                        for (; ex.InnerException != null; ex = ex.InnerException) ;
                        onLog(LogLevel.Error, ex.Message, loc);
                    }
                }
            }

            DirectoryInfo[] directories = directory.GetDirectories();
            foreach(DirectoryInfo dir in directories)
            {
                ScanDirectory(dir, pattern);
            }
        }

        /// <summary>
        /// Registers every concrete type implementing IBaseHardwareDescription and returns true if
        /// at least one was registered; an exception, such as a ReflectionTypeLoadException from
        /// GetTypes or a failing constructor, is logged and ends this assembly's scan while keeping
        /// drivers registered before it.
        /// </summary>
        private static bool ScanForDrivers(Assembly assembly)
        {
            string loc = "ScanForDrivers()";
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            bool atLeastOne = false;
            try
            {
                if (RuntimeInspector.IsWindowsCE)
                    onLog(LogLevel.Info, assembly.FullName, loc);
                else
                    onLog(LogLevel.Info, assembly.Location, loc);

                foreach (Type type in assembly.GetTypes())
                {
                    if (!type.IsInterface && !type.IsAbstract)
                    {
                        Type iDrv = typeof(IBaseHardwareDescription);
                        Type[] interfaces = type.GetInterfaces();
                        // GetInterfaces includes inherited interfaces, so a type implementing only
                        // a derived interface such as IBaseHardwareDescription_2 still matches.
                        foreach (Type i in interfaces)
                        {
                            if (i == iDrv)
                            {
                                if (!Register(type))
                                    break;
                                atLeastOne = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Error, ex.Message, loc);
                onLog(LogLevel.Error, ex.StackTrace, loc);
                onLog(LogLevel.Error, "assembly=" + assembly.GetName().FullName, loc);
            }
            return atLeastOne;
        }

        /// <summary>
        /// Uses a parameterless constructor of any visibility and returns null when there is none;
        /// an exception from the constructor leaves Invoke wrapped in a TargetInvocationException.
        /// </summary>
        private static object CreateInstance(Type type)
        {
            ConstructorInfo defCtor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { }, null);
            if (defCtor == null)     // no default c'tor?
            {
                onLog(LogLevel.Error, "missing default constructor for " + type.Name, "CreateInstance()");
                return null;
            }

            return defCtor.Invoke(null);
        }

        /// <summary>
        /// Registers a driver type directly, for instance one a scan would not reach; interfaces
        /// and abstract types are rejected with false, and registering the same type twice adds two
        /// instances.
        /// </summary>
        public static bool Register<T>()
            where T : class, IBaseHardwareDescription
        {
            Type type = typeof(T);
            if (type.IsInterface || type.IsAbstract)
                return false;

            return Register(type);
        }

        /// <summary>
        /// Keeps the new instance only if it implements IBaseHardwareDescription; a missing
        /// constructor yields false.
        /// </summary>
        private static bool Register(Type type)
        {
            object objInstance = CreateInstance(type);

            IBaseHardwareDescription driver = objInstance as IBaseHardwareDescription;
            if (driver != null)
            {
                drivers.Add(driver);
                return true;
            }
            return false;
        }

        /// <summary>
        /// gets all available Hardware
        /// </summary>
        /// <returns>list of all available Hardware</returns>
        public static IEnumerable<IBaseHardwareDescription> GetAvailableHardware()
        {
            // Returns the internal list itself, so a later scan changes what an earlier caller
            // enumerates.
            return drivers;
        }


        /// <summary>
        /// Filters lazily: the list is walked only when the result is enumerated, and is T selects
        /// instances of any type implementing T.
        /// </summary>
        public static IEnumerable<T> GetAvailableHardware<T>()
            where T : class, IBaseHardwareDescription
        {
            foreach(IBaseHardwareDescription i in GetAvailableHardware())
            {
                if( i is T)
                    yield return i as T;
            }
        }

        public static T GetBestNew<T>()
            where T : class, IBaseHardwareDescription
        {
            // Returns a fresh instance of the winning driver's type, separate from the registered
            // one.
            // Without a registered driver of that type there is nothing to create.
            T best = GetBest<T>();
            if (best == null)
                return null;
            T t = CreateInstance(best.GetType()) as T;
            if (t != null)
                onLog(LogLevel.Info, "Created new " + typeof(T).Name, "GetBestNew");

            return t;
        }

        public static T GetBest<T>()
            where T : class, IBaseHardwareDescription
        {
            return GetBest<T>(new InterfaceVersionComparer<T>());
        }

        public static T GetBest<T>(IComparer<T> comparer)
            where T : class, IBaseHardwareDescription
        {
            if (typeof(T) is IBaseHardwareDescription)
                throw new NotSupportedException();

            // Starts empty, so the result is null when no registered instance implements T.
            T currentCandidate = null;
            foreach (T hardware in GetAvailableHardware<T>())
            {
                if (currentCandidate == null)
                {
                    currentCandidate = hardware;
                    continue;
                }
                // Only a strictly better instance replaces the candidate, so among equal versions
                // the earliest registered wins: with versions 1.0, 2.0, 2.0 in list order, the
                // first 2.0 instance is returned.
                if (comparer.Compare(currentCandidate, hardware) < 0) // -1 = new hardware is better
                {
                    currentCandidate = hardware;
                    continue;
                }
            }
            return currentCandidate;
        }

        /// <summary>
        /// Prefixes the location with "daldelor.HAL." so entries read like
        /// "daldelor.HAL.ScanDirectory".
        /// </summary>
        private static void onLog(LogLevel logLevel, string logText, string loc)
        {
            // daldelor.logging.ILogger
            if (Logger != null)
                Logger.Write(logLevel, logText, "daldelor.HAL." + loc);
            else
            {
                if (Debugger.IsAttached)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Orders by Version component by component, so 1.10 ranks above 1.9; GetBest uses it as the
    /// default ranking.
    /// </summary>
    public class InterfaceVersionComparer<T> : IComparer<T>
        where T : class, IBaseHardwareDescription
    {
        public int Compare(T x, T y)
        {
            return x.InterfaceVersion.CompareTo(y.InterfaceVersion);
        }
    }
}
