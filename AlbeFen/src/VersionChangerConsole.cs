/*
 * Runs the version changer from the command line, without the mapping dialog. UpdateVersions
 * drives one pass. ProcessOtherLineArgs splits the arguments into name/value pairs and checks the
 * path, selection and log switches into static fields. The mappings are then loaded from a
 * selection file or built as defaults, and ScanForFiles collects version files into the instance's
 * list. Each remaining argument switches on and fills the mapping of the same name, and
 * UpdateFiles rewrites every collected file. Parsing must come first, because scanning and the
 * choice of mappings read the static values it sets.
 */
using System;
using System.Collections.Generic;
using System.Collections; // ArrayList
using MilaVia.Dialogs;
using MilaVia.Types;
using MilaVia.Classes;
using System.IO;
using System.Windows.Forms;

namespace AlbeFen
{
    /// <summary>
    /// Implements VersionChangerInterface so that this instance can be handed to the scan routines
    /// as that interface and expose its mappings.
    /// </summary>
    public class VersionChangerConsole : VersionChangerInterface
    {
        public static bool IsConsoleSwitch(string str)
        {
            // The input is upper-cased before comparing, so "path", "Path" and "PATH" all count as
            // switches. The mappings form also calls this to reserve these names as Ids.
            str = str.ToUpper();
            if (str == selection_switch)
                return true;
            if (str == path_switch)
                return true;
            if (str == log_switch)
                return true;
            return false;
        }

        /// <summary>
        /// Argument names, upper-cased and stripped of their first character, mapped to their
        /// values. Console switches are stored here too, so loops over it must skip them with
        /// IsConsoleSwitch.
        /// </summary>
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        /// <summary>
        /// Version files collected by ScanForFiles and later rewritten one by one by UpdateFiles.
        /// </summary>
        IList files = new ArrayList();
        /// <summary>
        /// The mappings that receive argument values; the Mappings property returns this same
        /// object, so changes made through either name affect both.
        /// </summary>
        public VersionChangerMappings infoEntries = new VersionChangerMappings();

        public static void WriteCmdLineInfo()
        {
            // The console is opened first so the usage text is visible even when no -log CONSOLE
            // switch was given.
            MMApplication.OpenConsole("Aim");
            Console.WriteLine("");
            Console.Write(Path.GetFileName(Application.ExecutablePath));
            Console.WriteLine(" [-ParameterName ParameterValue] [-... ...] ...");
            Console.WriteLine("");
            Console.WriteLine("Valid parameter names are:");
            Console.WriteLine("");

            Console.Write("-path ");
            Console.Write("-selection ");
            Console.Write("-log ");

            Console.WriteLine("");
            Console.WriteLine("");

            Console.WriteLine("Example:");
            Console.WriteLine("");

            Console.Write(Path.GetFileName(Application.ExecutablePath));
            Console.Write(" -FileVersion 2010.3.30.0 –ProductVersion 2010.3.30.0");
            Console.WriteLine(" –path C:\\myprojects\\");
        }

        // vyřízne ze stringu znak '/' nebo '-' a vrátí vše na velký 
        private static string GetSwitch(string str)
        {
            // Null, empty and one-character arguments give an empty name, which
            // ProcessOtherLineArgs reads as "no name yet", so the following argument is taken as a
            // name again.
            if (string.IsNullOrEmpty(str))
                return "";

            if (str.Length < 2)
                return "";

            // Drops the first character whatever it is, so "-path", "/path" and "xpath" all yield
            // "PATH".
            str = str.Remove(0, 1);
            return str.ToUpper();
        }

        /// <summary>
        /// These hold the parse results and are static, so the static UpdateVersions and the
        /// instance methods read the same values. An existing file given to -path lands in
        /// FILE_VALUE and a directory lands in PATH_VALUE.
        /// </summary>
        public static string PATH_VALUE = null;
        public static string SELECTION_VALUE = null;
        public static string FILE_VALUE = null;
        public static string LOG_VALUE = null;

        public static string selection_switch = "SELECTION"; // command line switch "SELECTION"
        public static string path_switch = "PATH"; // command line switch "PATH"
        public static string log_switch = "LOG"; // command line switch "LOG"
        public static string log_switch_console = "CONSOLE"; // command line switch "LOG" with this parameter dump output to console
        
        /// <summary>
        /// Returns false only when the selection file can't be loaded or an argument names no known
        /// mapping. When parsing fails, usage is printed and the method still returns true.
        /// </summary>
        public static bool UpdateVersions(string[] args)
        {
            try
            {
                VersionChangerConsole vcc = new VersionChangerConsole();
                if (vcc.ProcessOtherLineArgs(args))
                {
                    if (SELECTION_VALUE != null)
                    {
                        MMSettingsHolder holder = new MMSettingsHolder(SELECTION_VALUE);
                        if (!vcc.infoEntries.LoadFromSettings(holder))
                        {
                            MMApplication.DoAddLogMessage("AIM-Console", "Unable to load selection file '" + SELECTION_VALUE + "'", MMLogMessageType.Error);
                            return false;
                        }
                    }
                    else
                    {
                        // Without a selection file, the default mappings are used, set to write
                        // without backup copies, to modify read-only files and to create entries
                        // that are missing.
                        vcc.Mappings.CreateDefaultMappings();
                        vcc.Mappings.MakeBackupFiles = false;
                        vcc.Mappings.ModifyReadOnlyFiles = true;
                        vcc.Mappings.CreateNonExistingEntries = true;
                    }

                    // Scanning runs after the mappings exist and before argument values are
                    // applied to them.
                    vcc.ScanForFiles();

                    // process command switches
                    foreach (string key in vcc.parameters.Keys)
                    {
                        // Console switches were already handled while parsing, and they name no
                        // mapping.
                        if (IsConsoleSwitch(key))
                            continue;
                        // Stored names are upper-cased, so the lookup must ignore case to match
                        // mapping names such as FileVersion.
                        VersionChangerMapping mapping = vcc.infoEntries.FindNoCaseSensitive(key);
                        if (mapping == null)
                        {
                            MMApplication.DoAddLogMessage("AIM-Console", "Unknown argument " + key, MMLogMessageType.Error);
                            WriteCmdLineInfo();
                            return false;
                        }
                        else
                        {
                            // Activating and enabling the mapping is what makes UpdateFiles write
                            // this field. Mappings not named on the command line keep the state
                            // they were loaded or created with.
                            mapping.Activated = true;
                            mapping.Enabled = true;
                            mapping.Value = vcc.parameters[key];
                        }
                    }
                    
                    vcc.UpdateFiles();
                }
                else
                {
                    WriteCmdLineInfo();
                }

                return true;

            } 
            finally
            {
                // The finally block runs on every return, including early failures, so a console
                // user always gets the Enter prompt and the log file is always closed.
                if (MMApplication.IsConsoleOpen)
                {
                    MMApplication.DoAddLogMessage("AIM-Console", "Press <Enter> key to continue...", MMLogMessageType.Control);
                    Console.ReadLine();
                }
                MMApplication.CloseLogFile();
            }//finaly
        } // UpdateVersions

        public void ScanForFiles()
        {
            // A single project file takes precedence over a directory. With neither, each file
            // listed in the loaded selection is scanned in turn.
            if (FILE_VALUE != null)
            {
                VersionChangerScanThread.StartScanFile(FILE_VALUE, files, this);
            }
            else
                if (PATH_VALUE != null) // comand line path specified
                {
                    VersionChangerScanThread.StartScanDir(PATH_VALUE, files, this, null);
                }
                else // selection path specified
                {
                    foreach (string Value in infoEntries.VersionChangerSelectedFiles)
                    {
                        VersionChangerScanThread.StartScanFile(Value, files, this);
                    }
                }
        }

        public void UpdateFiles()
        {
            int countedFiles = 0;
            // Each file is marked checked before its change. An exception on one file is logged
            // and the loop moves on, so countedFiles counts only the files that did not throw.
            foreach (VersionFile file in files)
            {
                try
                {
                    file.Checked = true;
                    VersionChangerWorkerThread.ChangeVersion(file, infoEntries);
                    countedFiles++;
                }
                catch (Exception exception)
                {
                    MMApplication.DoAddLogMessage("AIM-Console", exception.Message, MMLogMessageType.Error);
                }
            }
            MMApplication.DoAddLogMessage("AIM-Console", countedFiles.ToString() + " projects updated.", MMLogMessageType.Info);
        }

        private bool ParsePathParam(string paramname, string paramvalue)
        {
            // Names other than PATH pass unchanged. For PATH, an existing file wins over a
            // directory, and a value that is neither stops parsing.
            if (paramname == path_switch)
            {
                if (File.Exists(paramvalue))
                    FILE_VALUE = paramvalue;
                else
                    if (Directory.Exists(paramvalue))
                        PATH_VALUE = paramvalue;
                    else
                    {
                        MMApplication.DoAddLogMessage("AIM-Console", "Unable to locate project file or directory '" + paramvalue + "'", MMLogMessageType.Error);
                        return false;
                    }
            }
            return true;
        }

        private bool ParseSelectionParam(string paramname, string paramvalue)
        {
            // Names other than SELECTION pass unchanged. The selection file must already exist.
            if (paramname == selection_switch)
            {
                if (File.Exists(paramvalue))
                    SELECTION_VALUE = paramvalue;
                else
                {
                    MMApplication.DoAddLogMessage("AIM-Console", "Unable to locate selection file '" + paramvalue + "'", MMLogMessageType.Error);
                    return false;
                }
            }
            return true;
        }

        private bool ParseLogParam(string paramname, string paramvalue)
        {
            // CONSOLE, in any case, opens the console. Any other value opens a log file if MMUtils
            // accepts it as a file name, and is otherwise ignored, so this check never fails
            // parsing.
            if (paramname == log_switch)
            {
                if (paramvalue.ToUpper() == log_switch_console)
                {
                    LOG_VALUE = log_switch_console;
                    MMApplication.OpenConsole("Aim");
                }
                else
                    if (MMUtils.IsFileNameValid(paramvalue))
                    {
                        LOG_VALUE = paramvalue;
                        MMApplication.OpenLogFile(LOG_VALUE);
                    }
            }
            return true;
        }

        public bool ProcessOtherLineArgs(string[] args)
        {
            if (args == null)
                return false;

            string paramvalue = null;
            string paramname = null;
            int paramCount = 0;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (string.IsNullOrEmpty(paramname))
                {
                    paramname = GetSwitch(arg);
                }
                else
                {
                    paramvalue = arg;

                    if (string.IsNullOrEmpty(paramvalue))
                    {
                        MMApplication.DoAddLogMessage("AIM-Console", "Value for argument " + paramname + " can't be null", MMLogMessageType.Error);
                        return false;
                    }

                    if (parameters.ContainsKey(paramname))
                    {
                        MMApplication.DoAddLogMessage("AIM-Console", "Duplicated argument " + paramname, MMLogMessageType.Error);
                        return false;
                    }

                    if (!ParsePathParam(paramname, paramvalue))
                        return false;

                    if (!ParseSelectionParam(paramname, paramvalue))
                        return false;

                    if (!ParseLogParam(paramname, paramvalue))
                        return false;

                    if (!IsConsoleSwitch(paramname))
                        paramCount++;

                    parameters.Add(paramname, paramvalue);

                    paramvalue = null;
                    paramname = null;
                }// if
            }//for
            // A name was read last and no value followed it.
            if (!string.IsNullOrEmpty(paramname))
            {
                MMApplication.DoAddLogMessage("AIM-Console", "Please specify value for '" + paramname + "' argument.", MMLogMessageType.Error);
                return false;
            }

            // Scanning needs at least one source: a selection file, a directory or a project file.
            if (string.IsNullOrEmpty(SELECTION_VALUE) && string.IsNullOrEmpty(PATH_VALUE) && string.IsNullOrEmpty(FILE_VALUE))
            {
                MMApplication.DoAddLogMessage("AIM-Console", "Please specify path or selection argument ", MMLogMessageType.Error);
                return false;
            }

            // A selection file brings its own mappings. Without one, at least one non-switch field
            // value must be given.
            if (string.IsNullOrEmpty(SELECTION_VALUE) && (paramCount == 0))
            {
                MMApplication.DoAddLogMessage("AIM-Console", "Please specify at least one application information argument (eg. FileVersion, Descritpion...)", MMLogMessageType.Error);
                return false;
            }
            return true;
        }

        // as VersionChangerInterface
        public VersionChangerMappings Mappings
        {
            get { return infoEntries; }
        }

        /// <summary>
        /// Console mode has no sample file to show formatting against, so null is returned.
        /// </summary>
        public VersionFile ExampleForFormating
        {
            get { return null; }
        }
    }
}
