/*
 * Rewrites and previews version fields in project version files. VersionEntry and its subclasses
 * each know one line format: they recognise a field's line by its mask, pull the value out of it,
 * and build a replacement line, either plain or wrapped in <u> tags for display. VersionFile
 * subclasses walk a file line by line and offer each line to every mapping in Vci.Mappings, using
 * the entry of their own kind (Entry) to rewrite or collect matching lines. Names of mappings that
 * already matched a line go into a check list, so AddMissingEntries appends only the rest, each
 * once. CreateVersionFile picks the file class from the project extension and finds the version
 * file under the project directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using MilaVia.Classes;
using MilaVia.Dialogs;
using MilaVia.Types;
using System.Data;

namespace AlbeFen
{
    /// <summary>
    /// Base line format: a field line starts with the mask after leading whitespace, and the value
    /// follows it directly. Subclasses override matching, encoding, decoding and line building.
    /// childEntry gives a mapping a second line format, which ProcessNewLine tries after the main
    /// one.
    /// </summary>
    public class VersionEntry
    {
        /// <summary>
        /// Tags placed around a value or a whole line when htmlStyle is requested, so that written
        /// text shows underlined in the preview built by GetFileInfo.
        /// </summary>
        public static string htmlOpeningStr = "<u>";
        public static string htmlClosingStr = "</u>";

        /// <summary>
        /// Prefix that identifies the field's line; SetEntryMask may replace it in place on an
        /// existing entry.
        /// </summary>
        public string mask;
        public VersionEntry childEntry;

        /// <summary>
        /// Null, empty or whitespace-only lines never match. Any other line whose left-trimmed text
        /// begins with the mask matches, even when more letters follow the mask text.
        /// </summary>
        public virtual bool IsMatchingLine(string line)
        { 
            if (!String.IsNullOrEmpty(line))
            {
                line = line.TrimStart();
                if (!String.IsNullOrEmpty(line))
                {
                    return line.StartsWith(mask);
                }
                
            }
            return false;
        }

        

        public static string MakeHtmlEntry(string sentry)
        {
            return htmlOpeningStr + sentry + htmlClosingStr;
        }

        public VersionEntry(String Mask)
        {
            mask = Mask;
        }

        /// <summary>
        /// The base encoding leaves the value unchanged and applies only the optional HTML
        /// wrapping.
        /// </summary>
        public virtual string EncodeValue(string value, bool htmlStyle)
        {
            string encodedValue = value;
            if (htmlStyle)
            {
                encodedValue = MakeHtmlEntry(encodedValue);
            }
            return encodedValue;
        }

        public virtual string DecodeValue(string value)
        {
            return value;
        }

        /// <summary>
        /// No separator is inserted: mask "X=" and value "5" give "X=5", so the mask itself must
        /// carry any spacing or punctuation.
        /// </summary>
        public virtual string GetNewLine(string value, bool htmlStyle)
        {
            return mask + EncodeValue(value, htmlStyle);
        }

        /// <summary>
        /// Trims the line, deletes every occurrence of the mask, drops one leading comma and trims
        /// again. For example, with mask FILEVERSION the line "  FILEVERSION 1,2,3,4" yields
        /// "1,2,3,4". Null or empty input is returned unchanged.
        /// </summary>
        public virtual string GetValueFromLine(string line)
        {
            if (string.IsNullOrEmpty(line))
                return line;
                
            line = line.Trim();
            Int32 p = line.IndexOf(mask);
            if (p >= 0)
                line = line.Replace(mask, "");
               
            if (line.StartsWith(","))
                line = line.Remove(0, 1);
            line = line.Trim();
            return DecodeValue(line);
        }

        /// <summary>
        /// The default accepts every mask; subclasses restrict the names allowed for their
        /// language.
        /// </summary>
        public virtual bool IsValidMask(string mask, out string explanationText)
        {
            explanationText = null;
            return true; //default implementation
        }

        /// <summary>
        /// False tells callers there is no fixed list of masks to offer.
        /// </summary>
        public virtual bool GetValidMasks(List<string> masks)
        {
            return false; //default implementation - no valid mask list
        }

    } // end of VersionEntry class

    /// <summary>
    /// Format of a string field in a resource script: VALUE "mask", "value".
    /// </summary>
    public class CppStringEntry : VersionEntry
    {
        public CppStringEntry(String Mask) : base(Mask) { }
        /// <summary>
        /// Matches only when the left-trimmed line begins with VALUE, one space and the quoted
        /// mask; any other spacing between them does not match.
        /// </summary>
        public override bool IsMatchingLine(string line)
        {
            if (!string.IsNullOrEmpty(line))
            {
                line = line.TrimStart();
                if (!String.IsNullOrEmpty(line))
                {
                    return line.StartsWith("VALUE \"" + mask + "\"");
                }
            }
            return false;
        }
        /// <summary>
        /// Quotes the value as given; quotes inside the value are not escaped.
        /// </summary>
        public override string EncodeValue(string value, bool htmlStyle)
        {
            string encodedValue = "\"" + value + "\"";
            if (htmlStyle)
            {
                encodedValue = MakeHtmlEntry(encodedValue);
            }
            return encodedValue;
        }

        /// <summary>
        /// Strips at most one quote from each end. A lone quote becomes empty after the first
        /// removal, so the second check sees an empty string.
        /// </summary>
        public override string DecodeValue(string value)
        {
            if (value.StartsWith("\""))value = value.Remove(0, 1);
            if (value.EndsWith("\"")) value = value.Remove(value.Length - 1, 1);
            return value;
        }
        
        /// <summary>
        /// Always writes a fixed twelve-space indent, whatever the indent of the line being
        /// replaced. With mask FileVersion and value 1.0, the text after the indent is VALUE
        /// "FileVersion", "1.0".
        /// </summary>
        public override string GetNewLine(string value, bool htmlStyle)
        {
            return "            VALUE \"" + this.mask + "\", " + EncodeValue(value, htmlStyle);
        }
        /// <summary>
        /// Delegates the check to MMUtils.IsValidFieldName, labelling the kind of name as C++ name.
        /// </summary>
        public override bool IsValidMask(string mask, out string explanationText)
        {
            return MMUtils.IsValidFieldName(mask, out explanationText, "C++ name");
        }

        /// <summary>
        /// Cuts the line after the first VALUE, then after the first occurrence of the mask, then
        /// removes one quote and one comma, trimming between steps. Example with mask FileVersion:
        /// VALUE "FileVersion", "1.0" becomes "FileVersion", "1.0", then ", "1.0", then , "1.0",
        /// then "1.0", and DecodeValue returns 1.0. A missing VALUE or mask gives an empty string
        /// rather than null.
        /// </summary>
        public override string GetValueFromLine(string line)
        {
            string VALUE = "VALUE";
            if (string.IsNullOrEmpty(line))
                return line;
            line = line.Trim();
            Int32 p = line.IndexOf(VALUE);
            if (p < 0)
                return "";      // return empty string if not found - so it is not "null"
            line = line.Remove(0, p + VALUE.Length);
            line = line.Trim();
            p = line.IndexOf(mask);
            if (p < 0)
                return "";
            line = line.Remove(0, p + mask.Length);
            line = line.Trim();
            if (line.StartsWith("\""))
                line = line.Remove(0, 1);
            line = line.Trim();
            if (line.StartsWith(","))
                line = line.Remove(0, 1);
            line = line.Trim();
            return DecodeValue(line);
        }
    } // end of CppStringEntry

    /// <summary>
    /// Format of the numeric version statements in a resource script: the mask, one space, then
    /// four comma-separated numbers.
    /// </summary>
    public class CppNumericEntry : VersionEntry
    {
        public CppNumericEntry(String Mask) : base(Mask) { }
        public static string EncodeNumericVersionNumber(string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                string[] versionParts = value.Split('.');
                if (versionParts.Length != 4) versionParts = value.Split(',');

                Int32 p1 = Convert.ToInt32(versionParts[0]);
                Int32 p2 = Convert.ToInt32(versionParts[1]);
                Int32 p3 = Convert.ToInt32(versionParts[2]);
                Int32 p4 = Convert.ToInt32(versionParts[3]);
                if (versionParts.Length == 4)
                {
                    return versionParts[0] + "," + versionParts[1] + "," + versionParts[2] + "," + versionParts[3];
                }
            } // if value
            throw new Exception("Invalid version number");
        } //

        /// <summary>
        /// The version is checked and reformatted before any HTML wrapping, so an invalid version
        /// throws from here; ProcessNewLine catches and logs that exception.
        /// </summary>
        public override string EncodeValue(string value, bool htmlStyle)
        {
            string encodedValue = EncodeNumericVersionNumber(value);
            if (htmlStyle)
            {
                encodedValue = MakeHtmlEntry(encodedValue);
            }
            return encodedValue;
        }
        public override string GetNewLine(string value, bool htmlStyle)
        {
            return mask + " " + EncodeValue(value, htmlStyle);
        }

    }  // end of CppNumericEntry class

    /// <summary>
    /// C++ string entry whose EncodeValue passes straight to CppStringEntry, so its values are
    /// written quoted, exactly as given.
    /// </summary>
    public class CppStringVersionEntry : CppStringEntry
    {
        public CppStringVersionEntry(String Mask) : base(Mask) { }
        
        public static string EncodeStringVersionNumber(string value)
        {
            try
            {
                if (!String.IsNullOrEmpty(value))
                {
                    string[] versionParts = value.Split('.');
                    if (versionParts.Length != 4) versionParts = value.Split(',');

                    if (versionParts.Length == 4)
                    {
                        Int32 p4 = Convert.ToInt32(versionParts[3]);
                        if (p4 >= 1000 && p4 < 2000)
                        {
                            p4 -= 1000;
                            versionParts[3] = "IT" + p4.ToString();
                        }
                        else if (p4 >= 2000 && p4 < 3000)
                        {
                            p4 -= 2000;
                            versionParts[3] = "T" + p4.ToString();
                        }
                        return versionParts[0] + "," + versionParts[1] + "," + versionParts[2] + "," + versionParts[3];
                    }
                } // if value
            }
            catch (Exception error)
            {
                MMApplication.DoAddLogMessage("ccp_res_file.EncodeStringVersionNumber", error.Message, MMLogMessageType.Warning);
            }
            return "";
        }

        public override string EncodeValue(string value, bool htmlStyle)
        {
            return base.EncodeValue(value, htmlStyle);
        }
    } //end of CppStringVersionEntry

    /// <summary>
    /// ListViewItem base, so each version file can appear as a list row; the row's Checked state
    /// decides whether the file gets written.
    /// </summary>
    public class GuiClass : ListViewItem
    {
    }

    /// <summary>
    /// Reads and rewrites one version file. The base hooks treat the whole file as the version
    /// section, so every line may hold a field and missing entries go at the end; cpp_res_file
    /// narrows the section to its VERSIONINFO block.
    /// </summary>
    public abstract class VersionFile : GuiClass
    {
        private VersionChangerInterface _vci;
        public FileInfo projectFileInfo;
        /// <summary>
        /// Set by CreateVersionFile. versionFileInfo must be non-null before SetFileInfo,
        /// GetFileInfo or GetValueFromVersionFile run, because they open its FullName.
        /// </summary>
        public FileInfo versionFileInfo;

        protected VersionChangerInterface Vci
        {
            get { return _vci; }
        }

        public VersionFile(VersionChangerInterface vci)
        {
            _vci = vci;
        }

        #region extra stuff
        public static FileInfo FindVersionFileInProjectFile(string sProjectFile, string mask)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(sProjectFile);
            return null;
        }
        #endregion

        #region findProject and version files
        /// <summary>
        /// Depth-first search: the files of a directory are tested before its subdirectories, and
        /// the first full path ending with mask wins. Because only the end of the path is compared,
        /// mask AssemblyInfo.cs also matches OldAssemblyInfo.cs. Returns null when the directory
        /// does not exist or nothing matches.
        /// </summary>
        public static FileInfo FindVersionFilePath(string sProjectFileDirectory, string mask)
        {
           if (Directory.Exists(sProjectFileDirectory))
            {
                string[] files = Directory.GetFiles(sProjectFileDirectory);
                foreach (string s in files)
                {
                    if (s.EndsWith(mask))
                        return new FileInfo(s);
                }
                string[] dirs = Directory.GetDirectories(sProjectFileDirectory);
                foreach (string d in dirs)
                {
                    FileInfo fi = FindVersionFilePath(d, mask);
                    if (fi != null)
                        return fi;
                }
            }
            return null;
        }
        #endregion




        /// <summary>
        /// Selects which of a mapping's three entries (C++, C# or VB) this file type reads and
        /// writes.
        /// </summary>
        protected abstract VersionChangerMappings.MappingEntryKind Entry	{get;}
    
        /// <summary>
        /// Builds the line to add for a mapping that matched no line of the file. It refuses
        /// non-mappings, names already in checkList, mappings with no entry of this kind, and
        /// mappings that are not both Enabled and Activated. The line is built unwrapped and then
        /// wrapped whole, so in HTML style the entire added line is underlined, not just its value.
        /// </summary>
        private bool GetExtraLine(out string extraline, MMStringFormater stringFormater, bool htmlStyle,List<string> checkList)
        {
            extraline = "";
            VersionChangerMapping m = stringFormater as VersionChangerMapping;
            if (m == null) return false;
            if (checkList.IndexOf(m.Name) >= 0) return false;
            
            VersionEntry e = m.GetEntry(Entry);
            if (e == null) return false;
            if (!m.Enabled) return false;
            if (!m.Activated) return false;
            extraline = e.GetNewLine(Vci.Mappings.FormatString(m.Value, this), false);
            if (htmlStyle) extraline = VersionEntry.MakeHtmlEntry(extraline);
            return true;
        }

        /// <summary>
        /// Appends entries only when this file's row is checked and the mappings ask for creation.
        /// Each appended name joins checkList, so a mapping is never added twice for the same list.
        /// </summary>
        private void AddMissingEntries(List<string> checkList, bool htmlStyle, StringBuilder sb)
        {
            if(!this.Checked) return;

            if (Vci.Mappings.CreateNonExistingEntries)
            {
                string extraLine;
                foreach (MMStringFormater m in Vci.Mappings)
                {
                    if (GetExtraLine(out extraLine, m, htmlStyle, checkList))
                    {
                        sb.AppendLine(extraLine);
                        checkList.Add(m.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Offers one line to one mapping, trying the main entry first and then its childEntry. In
        /// update mode (bReturnTrueIfMatching false) it returns true only once the line has been
        /// rewritten, so a disabled mapping lets the caller try the next one. In preview mode it
        /// returns true whenever a format matched, even if the line was left unchanged. A
        /// formatting exception is logged and returns true, so the caller stops with the line
        /// unchanged.
        /// </summary>
        private bool ProcessNewLine(ref string sNewLine, MMStringFormater stringFormater, bool htmlStyle, bool bReturnTrueIfMatching)
        {
            VersionChangerMapping m = stringFormater as VersionChangerMapping;
            if (m == null) return false;
            if (!m.Activated) return false;
            
            VersionEntry e = m.GetEntry(Entry);
            if (e == null) return false;

            bool bRetVal = false;

            if (e.IsMatchingLine(sNewLine))
            {
                if( m.Enabled && this.Checked)
                {
                    try
                    {
                        sNewLine = e.GetNewLine(Vci.Mappings.FormatString(m.Value, this), htmlStyle);
                    }
                    catch (Exception error)
                    {
                        MMApplication.DoAddLogMessage("Exception processing '" + m.Name + "'", error.Message, MMLogMessageType.Error);
                        return true; // True in order to stop processing the entry further - we actually can't process it anymore!
                    }
                    bRetVal = true;
                    if (!bReturnTrueIfMatching) 
                        return true; // found when doing update -> return
                }
                if (bReturnTrueIfMatching) 
                    bRetVal = true;
            }
            // The child format is tested on the line as it now stands, which in preview mode may
            // already have been rewritten by the main entry.
            if (e.childEntry != null && e.childEntry.IsMatchingLine(sNewLine))
            {
                if (m.Enabled && this.Checked)
                {
                    try
                    {
                        sNewLine = e.childEntry.GetNewLine(Vci.Mappings.FormatString(m.Value, this), htmlStyle);
                    }
                    catch (Exception error)
                    {
                        MMApplication.DoAddLogMessage("Exception processing '" + m.Name + "'", error.Message, MMLogMessageType.Error);
                        return true; // True in order to stop processing the entry further - we actually can't process it anymore!
                    }
                    bRetVal = true;
                    if (!bReturnTrueIfMatching)
                        return true; // found when doing update -> return
                }
                if (bReturnTrueIfMatching)
                    bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Rewrites the version file in place. Lines outside the section are copied unchanged, and
        /// the start and end marker lines are never offered to mappings. Inside the section, each
        /// line goes to the mappings in order, and the first mapping that rewrites it ends the loop
        /// and is recorded in checkList. Missing entries are inserted just before the end marker,
        /// or after the last line when no end marker appears. Always returns true; read and write
        /// errors propagate to the caller.
        /// </summary>
        public virtual bool SetFileInfo()
        {
            List<string> checkList = new List<string>();
            string filename = versionFileInfo.FullName;
            // Encoding.Default applies only when the file has no byte-order mark; a detected mark
            // overrides it, and the final write reuses whichever encoding the reader settled on.
            StreamReader sr = new StreamReader(filename, System.Text.Encoding.Default);
            Encoding originalEncoding;
            StringBuilder sb = new StringBuilder();
            string new_line;

            bool endReached = false;                                          
            bool startReached = false;                                          
          try { 
            while ((new_line = sr.ReadLine()) != null)
            {
                // With the base hooks, the first line of the file is the start marker, so it is
                // copied without being offered to mappings.
                if (IsBeginOfVersionInfo(new_line) && !startReached)
                {
                    startReached = true;
                }
                else if (IsEndOfVersionInfo(new_line) && !endReached)
                {
                    // An end marker seen before any start marker is ignored and copied as ordinary
                    // text.
                    if (startReached)
                    {
                        AddMissingEntries(checkList, false, sb);
                        endReached = true;
                    }
                }
                else if (startReached && !endReached)
                {
                    foreach (MMStringFormater m in Vci.Mappings)
                    {
                        if (ProcessNewLine(ref new_line, m, false, false))
                        {
                            checkList.Add(m.Name);
                            break;
                        }
                    }
                }
                sb.AppendLine(new_line);
            } // while

            // No end marker was seen, so missing entries are appended after the file's last line.
            if (!endReached)
            {
                AddMissingEntries(checkList, false, sb);
            }
            // The reader knows a byte-order mark only after the first read.
            originalEncoding = sr.CurrentEncoding;
          } finally { 
            sr.Close();
          }
            // The whole file is replaced; the reader is already closed, so the file is no longer
            // held open.
            File.WriteAllText(filename, sb.ToString(), originalEncoding);
            return true;
        }

        /// <summary>
        /// Builds preview text made of the file path, a ... line, every version-section line some
        /// mapping's entry matches, the lines that missing entries would add, and a closing ...
        /// line. A matched line is shown rewritten when its mapping is enabled and this row is
        /// checked. Lines no mapping matches are left out. Missing entries are listed even when the
        /// version section was not found.
        /// </summary>
        public virtual string GetFileInfo(bool htmlStyle)
        {
            List<string> checkList = new List<string>();
            string filename = versionFileInfo.FullName;
            StreamReader sr = new StreamReader(filename, System.Text.Encoding.Default);
            string new_line;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(filename);
            sb.AppendLine("...");
            try { 

            // For cpp_res_file this consumes lines up to and including the start marker, so
            // reading resumes inside the block; the base version reads nothing, so the whole file
            // is scanned.
            if (!FindVersionInfo(ref sr))
            {
                sb.AppendLine("Can't find version info in resource file!");
            }
            else
            {
                while ((new_line = sr.ReadLine()) != null)
                {
                    if (IsEndOfVersionInfo(new_line))
                        break;
                    // Each mapping gets a fresh copy of the original line, so one mapping's
                    // attempt never changes what the next one sees.
                    string sOrgLine = new_line;
                    foreach (MMStringFormater m in Vci.Mappings)
                    {
                        string new_line1 = sOrgLine;
                        if (ProcessNewLine(ref new_line1, m, htmlStyle, true))
                        {
                            sb.AppendLine(new_line1);
                            checkList.Add(m.Name);
                            break;
                        }
                    }
                } // while
            }
            AddMissingEntries(checkList, true, sb);
          } finally { 
            sr.Close();
          }
            sb.AppendLine("...");
            return sb.ToString();
        }

        /// <summary>
        /// Base: version data starts at the top of the file, so nothing is read and the reader
        /// stays at its start.
        /// </summary>
        protected virtual bool FindVersionInfo(ref StreamReader sr)
        {
            return true;
        }

        /// <summary>
        /// Base: every line counts as a start marker, and SetFileInfo honours only the first.
        /// </summary>
        protected virtual bool IsBeginOfVersionInfo(string line)
        {
            return true;
        }

        /// <summary>
        /// Base: there is no end marker, so the section runs to the end of the file.
        /// </summary>
        protected virtual bool IsEndOfVersionInfo(string line)
        {
            return false;
        }

        /// <summary>
        /// True only when FindVersionInfo finds the start of the version section; an exception
        /// raised while searching counts as not a version file.
        /// </summary>
        public virtual bool VerifyCorrectVersionFile(string fileToVerify)
        {
            StreamReader sr = new StreamReader(fileToVerify);
            try
            {
                {
                    if (FindVersionInfo(ref sr))
                        return true;
                }
            }
            catch // we really don't care what happened there - just that we can't handle it.
            {
                return false;
            }
            finally { sr.Close(); }
            return false;
        }

        /// <summary>
        /// Returns the value of field Id from the first line in the version section that matches
        /// its entry of this file's kind. Gives an empty string when no such entry exists, the
        /// section is missing or no line matches. A NetStringEntry may also return null for a line
        /// that matches but is malformed.
        /// </summary>
        public virtual string GetValueFromVersionFile(string sFileName, string Id)
        {
            string retVal = "";
            VersionEntry entry = Vci.Mappings.GetEntry(Entry, Id);
            if (entry == null) return retVal;
            string new_line;
            StreamReader sr = new StreamReader(sFileName, System.Text.Encoding.Default);
            try
            {
                {
                    if (!FindVersionInfo(ref sr))
                    {
                        return retVal;
                    }
                    else
                    {
                        while ((new_line = sr.ReadLine()) != null)
                        {
                            if (entry.IsMatchingLine(new_line))
                            {
                                retVal = entry.GetValueFromLine(new_line);
                                return retVal;
                            }
                        } // while
                    }
                }
            }
            finally { sr.Close(); }
            return retVal;
        }

        #region static routines
        /// <summary>
        /// Maps the project extension to a file class. .vcproj and .vcxproj give cpp_res_file with
        /// an .rc file named after the project (App.vcxproj looks for App.rc). .csproj gives
        /// csharp_assembly_file with AssemblyInfo.cs, and .vbproj gives vb_assembly_file with
        /// AssemblyInfo.vb. The result is returned only when that file is found under the project
        /// directory and passes VerifyCorrectVersionFile; otherwise, and for any other extension,
        /// null. Extension comparison is case-sensitive.
        /// </summary>
        public static VersionFile CreateVersionFile(FileInfo projectFileInfo, VersionChangerInterface vci)
        {
            VersionFile version = null;
            if (projectFileInfo.Extension == ".vcproj" || projectFileInfo.Extension == ".vcxproj")
            {
                version = new cpp_res_file(vci);
                version.projectFileInfo = projectFileInfo;
                string s = projectFileInfo.Name;
                s = Path.ChangeExtension(s,".rc");
                version.versionFileInfo = VersionFile.FindVersionFilePath(projectFileInfo.Directory.ToString(), s);
            }
            else if (projectFileInfo.Extension == ".csproj")
            {
                version = new csharp_assembly_file(vci);
                version.projectFileInfo = projectFileInfo;
                FileInfo vfi = VersionFile.FindVersionFileInProjectFile(projectFileInfo.FullName, "AssemblyInfo.cs");
                version.versionFileInfo = FindVersionFilePath(projectFileInfo.Directory.ToString(), "AssemblyInfo.cs");
            }
            else if (projectFileInfo.Extension == ".vbproj")
            {
                version = new vb_assembly_file(vci);
                version.projectFileInfo = projectFileInfo;
                version.versionFileInfo = FindVersionFilePath(projectFileInfo.Directory.ToString(), "AssemblyInfo.vb");
            }
            if (version != null && version.versionFileInfo != null && version.VerifyCorrectVersionFile(version.versionFileInfo.FullName))
                return version;
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Format of .NET assembly attribute lines: the opening string, the attribute name, a
    /// parenthesised literal and the closing string. Subclasses supply the C# or VB brackets.
    /// </summary>
    public abstract class NetStringEntry : VersionEntry
    {
        protected abstract string assemblyOpeningString { get; }
        protected abstract string assemblyClosingString { get; }
      
        /// <summary>
        /// Built lazily by ValidMasks and shared by all .NET entries.
        /// </summary>
        static List<string> _validMasks;
        public NetStringEntry(String Mask) : base(Mask) { }

        /// <summary>
        /// After both ends are trimmed, the line must start with the opening string followed by the
        /// mask, with spaces allowed between them.
        /// </summary>
        public override bool IsMatchingLine(string line)
        {
            if (!string.IsNullOrEmpty(line))
            {
                line = line.Trim();
                if (!String.IsNullOrEmpty(line))
                {
                    if (!line.StartsWith(assemblyOpeningString)) return false;
                    line = line.Remove(0, assemblyOpeningString.Length);
                    line = line.Trim();
                    if (!line.StartsWith(mask)) return false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Wraps the literal produced by MMUtils.ToLiteral in parentheses, so the attribute
        /// receives the value as its one argument.
        /// </summary>
        public override string EncodeValue(string value, bool htmlStyle)
        {
            string encodedValue = "(" + MMUtils.ToLiteral(value) + ")";
            if (htmlStyle)
            {
                encodedValue = MakeHtmlEntry(encodedValue);
            }
            return encodedValue;
        }

        /// <summary>
        /// Acts only on text that starts with the opening string plus the mask, keeping what lies
        /// between its first two quotes; any other text is returned unchanged.
        /// </summary>
        public override string DecodeValue(string value)
        {
            string mask = assemblyOpeningString + this.mask;
            if (value.StartsWith(mask))
            {
                Int32 p = value.IndexOf("\"");
                value = value.Substring(p + 1);
                p = value.IndexOf("\"");
                value = value.Remove(p, value.Length - p);
            }
            return value;
        }

        /// <summary>
        /// Builds the line with no indentation: for C# and mask AssemblyTitle it is [assembly:
        /// AssemblyTitle, then the encoded value, then ].
        /// </summary>
        public override string GetNewLine(string value, bool htmlStyle)
        {
            return assemblyOpeningString + mask + EncodeValue(value, htmlStyle) + assemblyClosingString;
        }
        /// <summary>
        /// Returns null unless the line holds the opening string, the mask and an opening
        /// parenthesis, in that order. The value is the text between the first and the last quote
        /// on the line. Escaped quotes are unescaped unless the literal is verbatim (@), and other
        /// escape sequences stay as written. Example: [assembly: AssemblyTitle("A \"B\"")] yields A
        /// "B".
        /// </summary>
        public override string GetValueFromLine(string line) // Assembly etc
        {
            line = line.Trim();
            if (!line.StartsWith(assemblyOpeningString)) return null;
            line = line.Remove(0, assemblyOpeningString.Length);
            line = line.Trim();
            if (!line.StartsWith(this.mask)) return null;
            line = line.Remove(0, mask.Length);
            line = line.Trim();
            if (!line.StartsWith("(")) return null;
            line = line.Remove(0, 1);
            line = line.Trim();
            bool verbatim = false;
            if (line.StartsWith("@"))
            {
                verbatim = true;
                line = line.Remove(0, 1);
                line = line.Trim();
            }
            Int32 p = line.IndexOf("\"");
            if (p >= 0)
            {
                Int32 p2 = line.Length - 1;
                // The scan stops above index 0, so when the only quote is the one opening the
                // literal, p2 equals p and the method returns null.
                for (; p2 > 0; p2--)
                {
                    if (line[p2] == '"') break;
                }
                if (p2 > p)
                {
                    line = line.Substring(p + 1, p2 - p - 1);
                    if (!verbatim) line = line.Replace("\\\"", "\"");
                    return line;
                }
            }
            return null;
        }
        /// <summary>
        /// Exact, case-sensitive attribute names accepted as .NET masks.
        /// </summary>
        static List<string> ValidMasks
        {
            get
            {
                if (_validMasks == null)
                {
                    _validMasks = new List<string>();
                    _validMasks.Add("AssemblyCompany");
                    _validMasks.Add("AssemblyConfiguration");
                    _validMasks.Add("AssemblyCopyright");
                    _validMasks.Add("AssemblyCulture");
                    _validMasks.Add("AssemblyDescription");
                    _validMasks.Add("AssemblyFileVersion");
                    _validMasks.Add("AssemblyProduct");
                    _validMasks.Add("AssemblyTitle");
                    _validMasks.Add("AssemblyTrademark");
                    _validMasks.Add("AssemblyVersion");
                
                }
                return _validMasks;
            }
               
        }
        /// <summary>
        /// Empties the caller's list and returns true without adding names; the accepted names
        /// reach the user only through IsValidMask's explanation text.
        /// </summary>
        public override bool GetValidMasks(List<string> masks)
        {
             masks.Clear();
             return true;
        }

        /// <summary>
        /// Rejects any mask not exactly in ValidMasks and puts the full list of accepted names into
        /// explanationText.
        /// </summary>
        public override bool IsValidMask(string mask, out string explanationText)
        {
            explanationText = null;
            if(ValidMasks.IndexOf(mask)<0)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Valid mask can be only one of following:");
                sb.AppendLine();
                foreach(string s in ValidMasks)
                {
                    sb.AppendLine(s);
                }
                explanationText = sb.ToString();
                return false;
            }
            return true;
        }


    } // end of NetStringEntry
} // end of namespace
