/*
 * Finds project files by extension, either one file or a whole directory tree, and turns each into
 * a VersionFile entry in a list the caller supplies. StartScanDir and StartScanFile clear a static
 * cancel flag and hand off to ScanDir and ScanFile. ScanDir scans a directory's files and then
 * recurses into its subdirectories, and ScanFile passes each file with a known project extension
 * to AddFile. AddFile reuses or creates the entry, and ScanFile then records its path in the
 * mappings, restores its checked state and appends it.
 */
using System;
using System.IO;
using System.Collections;
using MilaVia.Classes;
using MilaVia.Types;
using MilaVia.Dialogs;
using System.Windows.Forms;
namespace AlbeFen
{
    public class VersionChangerScanThread
    {
        /// <summary>
        /// Delegate used by StartScanDir(), OnScanDir() is called
        /// to reflect scanning progress when a new directory is found.
        /// The whole scan is cancelled if the method returns false.
        /// </summary>
        /// <param name="Directory">Absolute path name of the new directory found.</param>
        /// <returns>returns true if scanning should proceed and false to cancel the scan.</returns>
        public delegate bool OnScanDir(string Directory);

        /// <summary>
        /// Shared by every scan because it is static. It is set when the OnScanDir callback returns
        /// false, after which every later ScanFile and ScanDir call returns false at once; only the
        /// two Start methods clear it.
        /// </summary>
        private static bool bBreakScan = false;
        /// <summary>
        /// Both format tables are built on first access to their property and kept from then on.
        /// </summary>
        private static MMFileFormats fileFormats = null;
        private static MMFileFormats projectFormats = null;

        public VersionChangerScanThread()
        {
        }

        public static MMFileFormats FileFormats
        {
            get
            {
                if(fileFormats == null)
                {
                    fileFormats = new MMFileFormats();
                    fileFormats.Add("csproj","C# project file");
                    fileFormats.Add("vcproj", "C++ (MFC) project file");
                    fileFormats.Add("vcxproj", "C++ (MFC) project file");
                    fileFormats.Add("vbproj","VB (NET) project file");
                }
                return fileFormats;
            }
        }

        public static MMFileFormats ProjectFormats
        {
            get
            {
                if(projectFormats == null)
                {
                    projectFormats = new MMFileFormats();
                    projectFormats.Add("aimsel","AIM selection file");
                }
                return projectFormats;
            }
        }

        /// <summary>
        /// Returns an entry only when it is new. If items already holds one with the same full
        /// path, that entry's Text is refreshed and null is returned, but bAdded is still true, so
        /// a second scan of the same tree adds nothing yet reports success.
        /// </summary>
        public static VersionFile AddFile(string FileName,IEnumerable items,VersionChangerInterface vci,out bool bAdded)
        {
            bAdded = false;
            try
            {
                VersionFile item = null;
                bool bNewFile = true;
                foreach(VersionFile obj in items)
                {
                    // Paths are compared by exact string equality, so one that differs only in
                    // letter case counts as a different file.
                    if(obj.projectFileInfo.FullName == FileName)
                    {
                        item = obj;
                        bNewFile = false;
                        break;
                    }
                }
                if(item == null)
                {
                    item = VersionFile.CreateVersionFile(new FileInfo(FileName),vci);
                }
                if(item == null)
                {
                    MMApplication.DoAddLogMessage("Adding '"+FileName+"'","Unable to locate version information file",MMLogMessageType.Warning);
                    return null;
                }
                bAdded = true;
                // The display text is the file name without its extension, e.g. 'Tool' for
                // C:\src\Tool.csproj.
                item.Text = System.IO.Path.GetFileNameWithoutExtension(item.projectFileInfo.Name);
                if(bNewFile)
                {
                    return item;
                }
            }
            catch(Exception e)
            {
                MMApplication.DoAddLogMessage("Adding '"+FileName+"'",e.Message,MMLogMessageType.Error);
            }
            finally
            {
                // Pending window messages are processed after each file, even on error, so the UI
                // stays responsive during a long scan.
                Application.DoEvents();
            }
            return null;
        }

        /// <summary>
        /// Returns false once the scan is cancelled; otherwise returns true when the extension is
        /// known and AddFile found or created an entry.
        /// </summary>
        private static bool ScanFile(string file,IList items,VersionChangerInterface vci)
        {
            if(bBreakScan)
            {
                return false;
            }
            bool bAdded = false;
            // GetExtension keeps the leading dot, so 'a.csproj' gives '.csproj' as the lookup key.
            string extension = Path.GetExtension(file);
            if(FileFormats.GetFileFormatFromExtension(extension) != null)
            {
                VersionFile item = AddFile(file,items,vci,out bAdded);
                if(item != null)
                {
                    // Each path is stored at most once, even across repeated scans.
                    if(vci.Mappings.VersionChangerAddedProjects.IndexOf(item.projectFileInfo.FullName) < 0)
                    {
                        vci.Mappings.VersionChangerAddedProjects.Add(item.projectFileInfo.FullName);
                    }
                    // A project found in the stored selection is ticked again when it is
                    // rediscovered.
                    item.Checked = vci.Mappings.VersionChangerSelectedFiles.IndexOf(item.projectFileInfo.FullName) >= 0;
                    items.Add(item);
                    item.EnsureVisible();
                }
            }
            return bAdded;
        }

        /// <summary>
        /// Depth first: asks the callback, then scans this directory's files, then each
        /// subdirectory. Returns true if any file below matched. If listing the files fails it is
        /// logged and the subdirectories are still tried, and the reverse also holds.
        /// </summary>
        private static bool ScanDir(string Directory,IList items,VersionChangerInterface vci,OnScanDir onScanDir)
        {
            if(bBreakScan)
            {
                return false;
            }
            bool bAdded = false;
            if(onScanDir != null)
            {
                // A false answer stops the whole scan, not just this directory.
                if(!onScanDir(Directory))
                {
                    bBreakScan = true;
                    return false;
                }
            }
            try
            {
                string[] filenames = System.IO.Directory.GetFiles(Directory);
                foreach(string name in filenames)
                {
                    if(ScanFile(name,items,vci))
                    {
                        bAdded = true;
                    }
                }
            }
            catch(Exception e)
            {
                MMApplication.DoAddLogMessage("Scanning dirs in "+Directory,e.Message,MMLogMessageType.Error);
            }
            try
            {
                string[] dirnames = System.IO.Directory.GetDirectories(Directory);
                foreach(string name in dirnames)
                {
                    if(ScanDir(name,items,vci,onScanDir))
                    {
                        bAdded = true;
                    }
                }
            }
            catch(Exception e)
            {
                MMApplication.DoAddLogMessage("Scanning files in "+Directory,e.Message,MMLogMessageType.Error);
            }
            return bAdded;
        }
        /// <summary>
        /// Starts scanning in Directory (recursively) for .vcproj, .vcxproj, .vbproj and .csproj project files.
        /// When a new directory is entered, OnScanDir() is called to
        /// reflect the scanning progress and also check if the scan was
        /// cancelled and should be aborted.
        /// </summary>
        public static bool StartScanDir(string Directory,IList items,VersionChangerInterface vci,OnScanDir onScanDir)
        {
            // Clearing the flag first lets a new scan run after an earlier one was cancelled.
            bBreakScan = false;
            return ScanDir(Directory,items,vci,onScanDir);
        }

        public static bool StartScanFile(string file,IList items,VersionChangerInterface vci)
        {
            bBreakScan = false;
            return ScanFile(file,items,vci);
        }

    }
}
