/*
 * Tracks which update package versions are installed and which package files still need
 * installing. ReadHistoryFile loads an XML history into PackageHistory, a tree of InstallPackage,
 * InstallSoftware and InstallVersion sorted by Id, and marks every loaded version installed.
 * SearchPackageFiles then merges package files into that tree by parsing ids from their names,
 * adding unknown versions as not installed with File set. RemoveNeedlessPackages detaches files
 * older than the newest full version, GetNeededPackages returns the files still attached to
 * uninstalled versions, and WriteHistoryFile saves the installed versions back. PackageHistory is
 * null until ReadHistoryFile or LoadHistoryFileData runs, so one of them must be called first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using daldelor.Logging;

namespace Calletia.Aux
{
    public class PackageManager
    {

      

        private ILogger _logger;

        private const string CN = "PackageManager.";


        private const string rootnode = "itxinstallhistory";

        /// <summary>
        /// Replaced, not edited, by ReadHistoryFile and LoadHistoryFileData; SearchPackageFiles
        /// adds to it in place.
        /// </summary>
        public List<InstallPackage> PackageHistory;

        /// <summary>
        /// Combined with DataDir when no history file has been set explicitly.
        /// </summary>
        public const string _historyFilename = "itxinstaller.his";

        /// <summary>
        /// Package files are both found and parsed with this prefix and the suffix below. Both
        /// depend on RuntimeInspector.IsAndroid, so one name scheme covers either kind of file.
        /// </summary>
        public static string InstallPackage_FilePrefix
        {
            get
            {
                if (RuntimeInspector.IsAndroid)
                    return "soldevo_";

                return "itxupd_"; // ITX Update


            }
        }

        public static string InstallPackage_FileSuffix
        {
            get
            {
                if (RuntimeInspector.IsAndroid)
                    return ".apk";
                               
                return ".zip";
            }
        }

        private FileInfo _instHistFile;

        // INIT


        public DirectoryInfo PackagesDir { get; set; }
        public DirectoryInfo DataDir { get; set; }






        public event EventHandler TextMsg;

        private void OnTextMsg(string txt)
        {

            if (TextMsg != null)
            {
                // The text is passed as the sender and the event args are null, so handlers must
                // cast sender to string.
                TextMsg(txt, null);
            }
        }


        /// <summary>
        /// Leaves DataDir and PackagesDir null. Set them before reading InstallerHistoryFile
        /// without an explicit file, or before calling SearchPackageFiles() without arguments.
        /// </summary>
        public PackageManager(ILogger logfile)
            : this (logfile, null,null) {}
        



        public PackageManager(ILogger logfile, DirectoryInfo dataDir, DirectoryInfo packagesDir)
        {
            // A logger is required, because the methods here write to _logger without a null
            // check.
            if (logfile == null)

                throw new ArgumentNullException("logfile");

                _logger = logfile;
            
            DataDir = dataDir;
            PackagesDir = packagesDir;
        }

        #region State

        public FileInfo InstallerHistoryFile
        {
            // Until a file is set, each read builds a new FileInfo from DataDir and the fixed
            // name. Once ReadHistoryFile sets one, that same instance is returned.
            get
            {
                if (_instHistFile == null)
                  return new FileInfo(Path.Combine(DataDir.FullName, _historyFilename));

                return _instHistFile;

            }
            set { _instHistFile = value; }

        }

        public bool HistoryExists()
        {
            // Refresh discards the cached state of the FileInfo, so a file created or deleted
            // since it was made is seen.
            InstallerHistoryFile.Refresh();
            return InstallerHistoryFile.Exists;
        }

        public bool UninstalledPackagesExist()
        {
            // Passes -1 to count uninstalled versions of any software.
            return UninstalledPackagesExist(-1);
        }

        /// <summary>
        /// -1 means any software. A version counts only if it is not installed, has a File, and
        /// that file still exists on disk. PackageHistory must be loaded first.
        /// </summary>
        public bool UninstalledPackagesExist(int SoftwareId)
        {
            // Are there any yet to be installed packages witch SoftwareId=SoftwareId or -
            // if SoftwareId=-1 -; any packages.

            foreach (InstallPackage p in PackageHistory)
                foreach (InstallSoftware s in p.Softwares)
                    if (SoftwareId == -1 ||
                        (SoftwareId != -1 && s.Id == SoftwareId))
                        for (int k = s.Versions.Count - 1; k >= 0; k--)
                            if (s.Versions[k].isInstalled == false && s.Versions[k].File != null)
                                if (File.Exists(s.Versions[k].File.FullName))
                                    return true;

            return false;
        }


        #endregion



        
        public void ReadHistoryFile()
        {
            ReadHistoryFile(InstallerHistoryFile);
        }




        public void ReadHistoryFile(FileInfo historyfile)
        {
            // Also becomes the file WriteHistoryFile saves to later.
            InstallerHistoryFile = historyfile;

            string Src = "PackageManager.LoadHistory()";
            string notExistingMsg = "History does not exist.";

            // Reset first, so a missing history leaves an empty tree, which makes every scanned
            // package count as not installed.
            PackageHistory = new List<InstallPackage>();

            if (HistoryExists() == false)
            {
                _logger.Write(LogLevel.Info, notExistingMsg, Src);

                return;
            }

            LoadHistoryFileData();

            
        }


        private void LoadHistoryFileData()
        {
            // Reads the whole file as text and hands it to the string overload. On any error it
            // logs and rethrows, leaving the empty list set by ReadHistoryFile.
            string Src = "PackageManager.LoadHistoryFileData()";
            try
            {
                using (StreamReader reader = InstallerHistoryFile.OpenText())
                    LoadHistoryFileData(reader.ReadToEnd());
            }
            catch (Exception ex)
            {
                _logger.Write(LogLevel.Fatal, ex.Message, Src);
                throw;
            }
        }

        public void LoadHistoryFileData(String xmlstring)
        {
            string Src = "PackageManager.LoadHistoryFileData()";
            // Builds into a local list and assigns PackageHistory only after the whole document
            // has parsed, so a failure leaves the previous list in place.
            List<InstallPackage> packages = new List<InstallPackage>();

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the XML are not
                // fetched.
                doc.XmlResolver = null;

                try
                {
                  doc.LoadXml(xmlstring);
                }
                catch (Exception)
                {
                    _logger.Write(LogLevel.Fatal, "Load failed", Src);
                    throw;
                }



                foreach (XmlNode n in doc.DocumentElement.ChildNodes)
                {
                    // Only root children named package are read. Their children are taken as
                    // software nodes, and the children of those as version nodes, without checking
                    // names.
                    if (!n.Name.Equals("package")) continue;

                    // Create ITXPackageinfo    
                    InstallPackage p = new InstallPackage();
                    try
                    {
                        // A missing id attribute makes GetNamedItem return null and the Value
                        // access throw. That is reported as a corrupt node, just like a
                        // non-numeric id.
                        p.Id = int.Parse(n.Attributes.GetNamedItem("id").Value);
                    }
                    catch (Exception)
                    {
                        _logger.Write(LogLevel.Fatal, "Corrupt package node. ", Src);
                        throw;
                    }

                    // Iterate SoftWares              
                    foreach (XmlNode swNode in n.ChildNodes)
                    {
                        InstallSoftware s = new InstallSoftware();
                        try
                        {
                            s.Id = int.Parse(swNode.Attributes.GetNamedItem("id").Value);
                            s.Parent = p;
                        }
                        catch 
                        {
                            _logger.Write(LogLevel.Fatal, "Corrupt software node. ", Src);
                            throw;
                        }

                        foreach (XmlNode verNode in swNode.ChildNodes)
                        {
                            InstallVersion v = new InstallVersion();

                            try
                            {
                                // Whatever the history stores counts as installed, since
                                // WriteHistoryFile writes only installed versions.
                                v.isInstalled = true;

                                v.Parent = s;
                                v.Id = int.Parse(verNode.Attributes.GetNamedItem("id").Value);
                                try
                                {
                                    // Same format WriteHistoryFile uses, so a saved value parses
                                    // back exactly to the second.
                                    v.Datetime =
                                        DateTime.ParseExact(verNode.Attributes.GetNamedItem("datetime").Value,
                                                            "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                }
                                catch( Exception ex)
                                {
                                    _logger.Write(LogLevel.Fatal, ex.Message, Src);
                                    // An unreadable date is not fatal: it is logged and the
                                    // version is kept with DateTime.MinValue.
                                    v.Datetime = DateTime.MinValue;
                                }


                                // A missing type attribute throws and fails the whole load. An
                                // unknown value, including the space written for none, becomes
                                // none.
                                switch (verNode.Attributes.GetNamedItem("type").Value.ToLower())
                                {
                                    case "f":
                                        v.Versiontype = InstallVersion.Versiontypes.full;
                                        break;
                                    case "i":
                                        v.Versiontype = InstallVersion.Versiontypes.incr;
                                        break;
                                    default:
                                        v.Versiontype = InstallVersion.Versiontypes.none;
                                        break;
                                }
                            }
                            catch
                            {
                                _logger.Write(LogLevel.Fatal, "Corrupt version node. ", Src);
                                throw;
                            }
                            s.Versions.Add(v);
                        }

                        // Sorting by Id at each level, through the CompareTo methods below, gives
                        // ascending versions. RemoveNeedlessPackages and GetNeededPackages rely on
                        // that order.
                        s.Versions.Sort();
                        p.Softwares.Add(s);
                    }

                    p.Softwares.Sort();
                    packages.Add(p);

                }

                packages.Sort();
            }
            catch (Exception ex)
            {
                _logger.Write(LogLevel.Fatal, ex.Message, Src);
                throw;
            }

            PackageHistory = packages;
        }





        #region Advanced externals
        // Call these methods to get the list of packages to
        // download next from remote location.
        // Make sure you call EvaluateRemotePackageList first every time 
        // before downloading.
        //
        // Not tested with multiple softwares yet. Assumes one only.
        //


        // Evaluate the full package list with SearchPackages and
        // Select the packages needed based on history. 
        // Returns the needed packages for installation from the list provided with packagefilelist.


        public List<FileInfo> EvaluateRemotePackageList(List<FileInfo> packagefilelist)
        {
            // Reloads the history every time, discarding any earlier merge. The list is copied
            // into the array SearchPackageFiles takes. RemoveNeedlessPackages(false) only detaches
            // superseded files, so no file in the given list is deleted.
            ReadHistoryFile();

            FileInfo[] packageFiles = new FileInfo[packagefilelist.Count];
            packagefilelist.CopyTo(packageFiles);
            SearchPackageFiles(packageFiles);
            RemoveNeedlessPackages(false);

            return GetNeededPackages();
        }

        // Evaluate the full package list with SearchPackages and
        // Select the packages needed based on history. 
        // Returns the needed packages for installation from the list provided with packagefilelist.


        public List<FileInfo> EvaluateRemotePackageList(List<FileInfo> packagefilelist, FileInfo historyfile)
        {
            // Same as the overload above, but reads the given history file, which also becomes the
            // target of a later WriteHistoryFile.
            ReadHistoryFile(historyfile);

            FileInfo[] packageFiles = new FileInfo[packagefilelist.Count];
            packagefilelist.CopyTo(packageFiles);
            SearchPackageFiles(packageFiles);
            RemoveNeedlessPackages(false);

            return GetNeededPackages();
        }


        public List<FileInfo> EvaluateRemotePackageList(FileInfo historyfile)
        {
            // Uses the files found in PackagesDir instead of a supplied list.
            ReadHistoryFile(historyfile);

            SearchPackageFiles();


            RemoveNeedlessPackages(false);

            return GetNeededPackages();
        }






        public void SearchPackageFiles()
        {
            

            // Matches prefix, anything, suffix; for example itxupd_*.zip when not on Android.
            FileInfo[] RelPackageList = PackagesDir.GetFiles(InstallPackage_FilePrefix + "*" + InstallPackage_FileSuffix);
            SearchPackageFiles(RelPackageList);
        }

     


        /// <summary>
        /// Merges into the PackageHistory already loaded. The first badly named file aborts the
        /// loop with an ApplicationException, and files handled before it stay merged.
        /// </summary>
        public void SearchPackageFiles(FileInfo[] packageFiles)
        {
            try
            {
                foreach (FileInfo file in packageFiles)
                {
                    int iPackageId;
                    int iSoftwareId;
                    int iVer;
                    InstallVersion.Versiontypes iType;

                    // Replace removes every occurrence of the prefix and suffix, not only those at
                    // the ends. Example: itxupd_4_1_12_i.zip becomes 4_1_12_i, giving package 4,
                    // software 1, version 12, type i. itxupd_4_1_12.zip gives three parts, and the
                    // type defaults to f.
                    string[] nameParts = file.Name.Replace(InstallPackage_FilePrefix, "").Replace(InstallPackage_FileSuffix, "").Split('_');
                    //cwhere xxx_xx_xxxxx
                    //      04_01_0000f
                    string[] fields = new string[4];


                    if (nameParts.Length == 3)
                    {
                        nameParts.CopyTo(fields, 0);
                        fields[3] = "f";
                    }
                    else if (nameParts.Length == 4)
                        nameParts.CopyTo(fields, 0);
                    else
                        throw new ApplicationException(string.Format("Package name corrupt [{0}] -1", file.Name));



                    // Any failure in this block, including the exception for an unknown type
                    // letter, is replaced by the -3 exception, so the -2 message never reaches the
                    // caller.
                    try
                    {
                        iPackageId = int.Parse(fields[0]);
                        iSoftwareId = int.Parse(fields[1]);
                        iVer = int.Parse(fields[2]);

                        
                        switch (fields[3].ToLower())
                        {
                            case "f":
                                iType = InstallVersion.Versiontypes.full;
                                break;
                            case "i":
                                iType = InstallVersion.Versiontypes.incr;
                                break;
                            default:
                                throw new ApplicationException("Package name corrupt [" + file.Name + "] -2");
                        }
                    }
                    catch
                    {
                        throw new ApplicationException("Package name corrupt [" + file.Name + "] -3");
                    }


                    //paketinfo hämtas eller skapas
                    InstallPackage iPack = null;
                    InstallSoftware iSoft = null;
                    InstallVersion iVers = null;

                    //Find Paketinfo
                    foreach (InstallPackage p in PackageHistory)
                    {
                        if (p.Id == iPackageId)
                        {
                            iPack = p;
                            break;
                        }
                    }

                    //Skapa om den inte finns
                    if (iPack == null)
                    {
                        iPack = new InstallPackage(iPackageId);
                        PackageHistory.Add(iPack);
                    }

                    // Re-sorted after each insertion so the tree keeps the Id order that the
                    // loaded history has.
                    PackageHistory.Sort();

                    //Soft finns i paket
                    foreach (InstallSoftware s in iPack.Softwares)
                    {
                        if (s.Id == iSoftwareId)
                        {
                            iSoft = s;
                            break;
                        }
                    }

                    //Skapa om den inte finns
                    if (iSoft == null)
                    {
                        iSoft = new InstallSoftware(iSoftwareId, iPack);
                        iPack.Softwares.Add(iSoft);
                    }

                    iPack.Softwares.Sort();

                    //find Version
                    foreach (InstallVersion v in iSoft.Versions)
                    {
                        if (v.Id == iVer)
                        {
                            iVers = v;
                            break;
                        }
                    }

                    //Skapa om ver saknas
                    if (iVers == null)
                    {
                        // A version absent from the history is new. It is marked not installed so
                        // GetNeededPackages returns its file.
                        iVers = new InstallVersion();
                        iVers.isInstalled = false;
                        iVers.Datetime = DateTime.MinValue;
                        iVers.Id = iVer;
                        iVers.Parent = iSoft;
                        iVers.Versiontype = iType;

                        iSoft.Versions.Add(iVers);
                    }

                    // Also set for a version already in the history, so an installed version can
                    // carry a file too. If two files name the same version, the later one wins.
                    iVers.File = file;
                    iSoft.Versions.Sort();
                }
            }
            catch (Exception ex)
            {
                _logger.Write(LogLevel.Fatal, ex.Message, "PackageManager.SearchPackages()");
               
                throw;
            }
        }

        #endregion


        #region Browsing Installed Packages

     

        /// <summary>
        /// Returns the files of uninstalled versions in package, software and version Id order. For
        /// versions 9 (full) and 10 (incr) of one software, the full file comes first. Run
        /// RemoveNeedlessPackages first so superseded files are no longer attached.
        /// </summary>
        public List<FileInfo> GetNeededPackages()
        {
            List<FileInfo> Packages = new List<FileInfo>();

            foreach (InstallPackage p in PackageHistory)
                foreach (InstallSoftware s in p.Softwares)

                   
                    
                    
                    
                    foreach (InstallVersion v in s.Versions)
                    {
                        if (v.isInstalled == false && v.File != null)
                            Packages.Add(v.File);
                    }

            
            return Packages;
        }
        #endregion



        public void WriteHistoryFile()
        {
            // Rebuilds the whole document from PackageHistory and overwrites InstallerHistoryFile.
            // Nothing here marks versions installed, so isInstalled must be set in the tree
            // beforehand for new installs to be recorded.
            string Src = "PackageManager.WriteHistoryFile()";
            _logger.Write(LogLevel.Info, "B", Src);

            XmlDocument doc = new XmlDocument();

            //Declaration
            XmlNode decl = doc.CreateXmlDeclaration("1.0", String.Empty, null);
            doc.AppendChild(decl);


            //Root node
            XmlNode root = doc.CreateElement(rootnode);
            doc.AppendChild(root);


            try
            {
                XmlNode packNode;
                XmlNode swNode;
                XmlNode verNode;
                XmlAttribute atbNode;


                // Packages and software entries are written even when none of their versions is
                // installed.
                foreach (InstallPackage p in PackageHistory)
                {
                    //Package
                    packNode = doc.CreateElement("package");

                    atbNode = doc.CreateAttribute("id");
                    atbNode.Value = p.Id.ToString();
                    packNode.Attributes.Append(atbNode);


                    //Loop Softwares
                    foreach (InstallSoftware s in p.Softwares)
                    {
                        //Software
                        swNode = doc.CreateElement("software");

                        atbNode = doc.CreateAttribute("id");
                        atbNode.Value = s.Id.ToString();
                        swNode.Attributes.Append(atbNode);

                        //Loop versions.
                        //Only installed versions is stored
                        foreach (InstallVersion v in s.Versions)
                        {
                            // Uninstalled versions found by SearchPackageFiles are left out, so
                            // they reappear only if their files are found again on the next scan.
                            if (v.isInstalled)
                            {
                                //Version
                                verNode = doc.CreateElement("version");


                                // ID
                                atbNode = doc.CreateAttribute("id");
                                atbNode.Value = v.Id.ToString();
                                verNode.Attributes.Append(atbNode);

                                //DateTime
                                atbNode = doc.CreateAttribute("datetime");
                                // Matches the ParseExact format in LoadHistoryFileData;
                                // DateTime.MinValue is written as 0001-01-01 00:00:00.
                                atbNode.Value = v.Datetime.ToString ("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                                verNode.Attributes.Append(atbNode);

                                //Type
                                atbNode = doc.CreateAttribute("type");
                                // Writes the single-letter codes that LoadHistoryFileData reads
                                // back. None is written as a space, which reads back as none.
                                switch (v.Versiontype)
                                {
                                    case InstallVersion.Versiontypes.full:
                                        atbNode.Value = InstallVersion.Versiontypes_full;
                                        break;

                                    case InstallVersion.Versiontypes.incr:
                                        atbNode.Value = InstallVersion.Versiontypes_incr;
                                        break;

                                    case InstallVersion.Versiontypes.none:
                                        atbNode.Value = InstallVersion.Versiontypes_none;
                                        break;
                                }
                                verNode.Attributes.Append(atbNode);


                                //Append Salements
                                swNode.AppendChild(verNode);
                            }

                        }

                        packNode.AppendChild(swNode);
                    }

                   

                    doc.DocumentElement.AppendChild(packNode);

                }
            }
            catch (Exception ex)
            {
                // The appended number separates the build step (10) from the save step (1) in the
                // log source.
                _logger.Write(LogLevel.Fatal, ex.Message, Src + 10.ToString (CultureInfo.InvariantCulture));
                throw;
            }

            try
            {
                doc.Save(InstallerHistoryFile.FullName);
            }
            catch (Exception ex)
            {
                _logger.Write(LogLevel.Fatal, ex.Message, Src + 1.ToString ( CultureInfo.InvariantCulture));

                throw;
            }
        }





        #region Package Cleanups


        /// <summary>
        /// Deletes packages that was already installed. 
        /// </summary>
        public void RemoveNeedlessPackages()
        {
            RemoveNeedlessPackages(true);
        }



        /// <summary>
        /// Deletes packages that was already installed. 
        /// </summary>
        public void RemoveNeedlessPackages(bool deleteNeedlessPackageFiles)
        {
            // Walks each software's versions from the highest Id down, since they are sorted
            // ascending. Once the newest full version is found, every lower version's file is
            // detached and, if requested, deleted; that full version and newer incremental files
            // stay. Example: versions 8 (incr), 9 (full) and 10 (incr) keep files 9 and 10 and
            // drop 8. With no full version nothing is removed.
            string Src = "PackageManager.RemoveNeedlessPackages()";
            foreach (InstallPackage p in PackageHistory)
                foreach (InstallSoftware s in p.Softwares)
                {
                    InstallVersion fullver = null;

                    for (int i = s.Versions.Count - 1; i >= 0; i--)
                    {
                        if (fullver != null)
                        {
                            //Radera ickebehövda
                            if (s.Versions[i].File != null)
                            {
                                if (deleteNeedlessPackageFiles)

                                    if (File.Exists(s.Versions[i].File.FullName))
                                        try
                                        {
                                            _logger.Write(LogLevel.Info,
                                                "Deleting package: " + s.Versions[i].File.FullName, Src + 80.ToString ());

                                            
                                            s.Versions[i].File.Delete();

                                        }
                                        catch (Exception ex)
                                        {
                                            _logger.Write(LogLevel.Fatal, ex.Message, Src + 100.ToString());
                                            // A failed delete stops the rest of the cleanup.
                                            throw;
                                        }
                                // Detached even when not deleted or already gone from disk, so
                                // GetNeededPackages skips it.
                                s.Versions[i].File = null;
                            }
                        }
                        else
                                if (s.Versions[i].Versiontype == InstallVersion.Versiontypes.full)
                            fullver = s.Versions[i];
                    }


                }
        }


        /// <summary>
        /// Deletes packages that was already installed.
        /// </summary>
        public void RemoveAllPackages()
        {
            // Deletes the file of every version, installed or not, if it still exists on disk. A
            // File pointing to a missing file stays attached.
            string Src = "PackageManager.RemoveAllPackages()";

            foreach (InstallPackage p in PackageHistory)
                foreach (InstallSoftware s in p.Softwares)
                {
                    for (int i = s.Versions.Count - 1; i >= 0; i--)
                    {
                        //Radera ickebehövda
                        if (s.Versions [i].File != null && File.Exists(s.Versions[i].File.FullName))
                        try
                        {
                            _logger.Write(LogLevel.Info,
                                          "Deleting package: " + s.Versions[i].File.FullName, Src + 80.ToString());

                            s.Versions[i].File.Delete();
                            s.Versions[i].File = null;
                        }
                        catch (Exception ex)
                        {
                            _logger.Write(LogLevel.Fatal, ex.Message,Src + 100.ToString());
                            throw;
                        }
                    }


                }
        }

        #endregion

        #region Status

        public enum StatusMessage
        {
            None = 0,
            NoStatusInformationFound = 2,
            FoundNewPackage = 3,
            DeletingPackage = 4
        }
#endregion
    }


        #region Classes

    /// <summary>
    /// Ordered by Id. CompareTo expects another InstallPackage; any other argument makes the
    /// as-cast yield null and the Id access throw.
    /// </summary>
    public class InstallPackage : IComparable
    {
        public int Id;
        public List<InstallSoftware> Softwares;

        public InstallPackage(int id)
        {
            Id = id;
            // Starts empty rather than null, so loops over it need no check.
            Softwares = new List<InstallSoftware>();
        }

        public InstallPackage()
            : this(0)
        {
        }

        #region IComparable Members

        public int CompareTo(Object obj)
        {
            return Id.CompareTo((obj as InstallPackage).Id);
        }

        #endregion
    }

    public class InstallSoftware : IComparable
    {
        public int Id;
        public InstallPackage Parent;
        public List<InstallVersion> Versions;

        public InstallSoftware()
            : this(0, null)
        {
        }

        public InstallSoftware(int id, InstallPackage parent)
        {
            Id = id;
            Parent = parent;
            // Starts empty rather than null; ordered by Id like InstallPackage.
            Versions = new List<InstallVersion>();
        }

        #region IComparable Members

        public int CompareTo(Object obj)
        {
            return Id.CompareTo((obj as InstallSoftware).Id);
        }

        #endregion
    }

    /// <summary>
    /// One version of a software: either read from the history, which makes it installed, or found
    /// as a file, which makes it not installed with File set.
    /// </summary>
    public class InstallVersion : IComparable
    {



        public enum Versiontypes
        {
            none = 0,
            full = 1,
            incr = 2
        }


        // Used as File Names
        public const string Versiontypes_full = "f";
        public const string Versiontypes_incr = "i";
        /// <summary>
        /// Written as the type attribute for none; LoadHistoryFileData maps it back to none through
        /// its default case.
        /// </summary>
        public const string Versiontypes_none = " ";


        public int Id;
        public InstallSoftware Parent;
        public DateTime Datetime;
        public Versiontypes Versiontype;
        public FileInfo File;
        public bool isInstalled;

        #region IComparable Members

        public int CompareTo(Object obj)
        {
            return Id.CompareTo((obj as InstallVersion).Id);
        }

        #endregion
    }



    #endregion



    /// <summary>
    /// Measures the time between construction and Dispose, for use in a using block. For example,
    /// using (new PerfLog(log, "Load")) { ... } logs T=&lt;ms&gt; at Debug level with "Load" as the
    /// source.
    /// </summary>
    public class PerfLog : IDisposable
    {
        private string _name;
        private ILogger _ilogger;
        private int _startTicks;
        private int _endTicks;

        [DebuggerStepThrough]
        public PerfLog(ILogger l, String name)
        {
            _name = name;
            _ilogger = l;
            // TickCount is in milliseconds. The unchecked int subtraction still gives the right
            // difference if the counter wraps between the two reads.
            _startTicks = Environment.TickCount;
        }

        [DebuggerStepThrough]
        public void Dispose()
        {
            if (_ilogger != null)
            {
                _endTicks = Environment.TickCount;

             
                _ilogger.Write(LogLevel.Debug, string.Format("T={0}", (_endTicks - _startTicks).ToString()), _name);
                // Cleared so a second Dispose logs nothing; with a null logger, Dispose does
                // nothing at all.
                _ilogger = null;
            }
        }
    }


}
