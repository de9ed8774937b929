/*
 * Keeps one process-wide application object and main form in static fields; the static Do/Get
 * wrappers forward to that object, or return null (or the untouched input, for translation) when
 * none exists. RunOneInstanceApplication takes a named mutex. A later process sends its arguments
 * to the first one's window by WM_COPYDATA and returns, while the first goes on to RunApplication.
 * That builds the resource manager and translation, creates the main form, tags its handle with a
 * window property named after the application so later processes can find it, and runs the message
 * loop. Log messages go to the main form's log view, a console and a log file.
 */
using System;
using System.Reflection;
using System.Resources;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text;

using MilaVia.Types;
using MilaVia.Classes;

namespace MilaVia.Dialogs
{
	public class MMApplication : IMMApplication
	{
		/// <summary>
		/// The instance built most recently by either constructor. Every static wrapper reads it,
		/// so they all do nothing useful until a constructor has run.
		/// </summary>
		static IMMApplication mmApplication = null;
		/// <summary>
		/// Set only by Run, just before the message loop starts, so GetMainForm and AddLogMessage
		/// see null until then.
		/// </summary>
		static MMForm mmMainForm = null;

        static private void SendMessageToRunning(IntPtr hWnd, string message)
        {
            // The text is copied to unmanaged memory as ANSI so the receiving process can read it
            // through COPYDATASTRUCT. SendMessage returns only after the receiver has handled
            // WM_COPYDATA, so the block can be freed straight afterwards.
            IntPtr lpData = Marshal.StringToHGlobalAnsi(message);
            MMWin32.COPYDATASTRUCT cds;
            cds.dwData = IntPtr.Zero;
            // The ANSI bytes of the message and its terminating zero.
            cds.cbData = Encoding.Default.GetByteCount(message) + 1;
            cds.lpData = lpData;
            MMWin32.SendMessage(hWnd, MMWin32.WM_COPYDATA, 0, ref cds);

            Marshal.FreeHGlobal(lpData);
        }

        /// <summary>
        /// Set true when the console is first created; nothing in this class sets it back to false.
        /// CloseConsole only hides the window.
        /// </summary>
        static private bool _IsConsoleOpen = false;

        static public bool IsConsoleOpen 
        {
            get { return _IsConsoleOpen; } 
        }

        /// <summary>
        /// Chosen by RunConsole. eCONSOLE_ON_ERROR leaves the console closed until DoAddLogMessage
        /// receives its first Error message.
        /// </summary>
        public enum ConsoleMode
        {
            eNOCONSOLE = 0,
            eCONSOLE = 1,
            eCONSOLE_ON_ERROR = 2
        }

        static private ConsoleMode _consoleMode = ConsoleMode.eNOCONSOLE;

        /// <summary>
        /// Kept in a static field so the named mutex taken by the first instance stays referenced
        /// while it runs.
        /// </summary>
        static System.Threading.Mutex myMutex = null;

        /// <summary>
        /// Result slot that WindowEnumProc writes during GetRunningInstance, because the callback's
        /// return value only controls the enumeration.
        /// </summary>
        static private IntPtr prevPtr = IntPtr.Zero;
        /// <summary>
        /// Used both as the window property name searched for and as the console title on errors.
        /// Only RunOneInstanceApplication sets it, so it stays empty when RunApplication is called
        /// directly.
        /// </summary>
        static private String appName = "";

        /// <summary>
        /// EnumWindows callback. RunApplication stores the main form's own handle in this property,
        /// so a non-zero value both identifies and locates the first instance's window. Returning 0
        /// stops the enumeration at the first match, and 1 continues it.
        /// </summary>
        static int WindowEnumProc(IntPtr hWnd, int lParam)
        {
            // retrieve and test the window handle
            IntPtr handle = MMWin32.GetProp(hWnd, appName);
            if (handle.ToInt32() != 0)
            {
                prevPtr = handle;
                return 0;
            }
            return 1;
        }

        static public IntPtr GetRunningInstance()
        {
            // Reset first so that a handle from an earlier search is not returned. IntPtr.Zero
            // afterwards means no top-level window carried the property.
            prevPtr = IntPtr.Zero;
            MMWin32.EnumWindowsProc wndenum = new MMWin32.EnumWindowsProc(WindowEnumProc);
            MMWin32.EnumWindows(wndenum, 0);
            return prevPtr;
        }

        static public void RunOneInstanceApplication(string applicationName, Type mainFormType, Assembly executingAssembly, string[] args)
        {
            appName = applicationName;
            bool onlyInstance = false;
            // The value of this variable is set by the mutex
            // constructor: true if the calling thread receives
            // ownership of the mutex, otherwise false.
            myMutex = new Mutex(true, applicationName, out onlyInstance);

            // Another process already owns the mutex. Its arguments are forwarded and this process
            // returns without showing a window. With no arguments, nothing is sent.
            if (!onlyInstance)
            {
                if (args != null && args.Length > 0)
                {
                    // Example: args {"a.txt", "b.txt"} become "a.txt;b.txt". An argument that
                    // itself contains a semicolon cannot be told apart from two arguments.
                    StringBuilder sb = new StringBuilder();
                    foreach (string s in args)
                    {
                        if (sb.Length > 0)
                            sb.Append(";");
                        sb.Append(s);
                    }

                    IntPtr wnd = GetRunningInstance();
                    SendMessageToRunning(wnd, sb.ToString());
                }

                return;
            }

            // Only the mutex owner reaches this point, and it keeps the mutex in myMutex.
            RunApplication(applicationName, mainFormType, executingAssembly, args);
        }

        static private StreamWriter swLogFile = null;

        /// <summary>
        /// If the file cannot be created, swLogFile keeps its previous value and the error is
        /// logged instead.
        /// </summary>
        static public void OpenLogFile(string filename)
        {
            try
            {
                swLogFile = new StreamWriter(filename);
            }
            catch (Exception ex)
            {
                MMApplication.DoAddLogMessage("Opening log file", ex.Message, MMLogMessageType.Error);
            }
        }

        /// <summary>
        /// Clearing the field stops DoAddLogMessage from writing to the closed writer and lets
        /// OpenLogFile start a new file.
        /// </summary>
        static public void CloseLogFile()
        {
            if (swLogFile != null)
            {
                swLogFile.Close();
                swLogFile.Dispose();
                swLogFile = null;
            }
        }

        /// <summary>
        /// The first call creates the console. Later calls ignore title: they clear the console and
        /// show its hidden window again, found by its current title.
        /// </summary>
        static public void OpenConsole(string title)
        {
            if (!_IsConsoleOpen)
            {
                MMUtils.CreateConsoleOutput(title);
                _IsConsoleOpen = true;
            }
            else
            {
                Console.Clear();
                setConsoleWindowVisibility(true, Console.Title);
            }
        }

        /// <summary>
        /// The console is found by window title, so nothing happens when no top-level window has
        /// that title.
        /// </summary>
        static private void setConsoleWindowVisibility(bool visible, string title)
        {
            IntPtr hWnd = MMWin32.FindWindow(null, title);
            if (hWnd != IntPtr.Zero)
            {
                //hide the window
                if (!visible) MMWin32.ShowWindow(hWnd, 0); // 0 = SW_HIDE
                else         
                    MMWin32.ShowWindow(hWnd, 1); //1 = SW_SHOWNORMAL                            

            }
        }

        static public void CloseConsole()
        {
            if (_IsConsoleOpen)
            {
                setConsoleWindowVisibility(false, Console.Title);
            }
        }

        /// <summary>
        /// Only eCONSOLE opens the console here. eCONSOLE_ON_ERROR waits for an error, and
        /// eNOCONSOLE never opens one from this method.
        /// </summary>
        static public void RunConsole(ConsoleMode consoleMode, string title)
        {
            _consoleMode = consoleMode;

            if (_consoleMode == ConsoleMode.eCONSOLE)
            {
                OpenConsole(title);
            }
        }

        static public void RunApplication(string applicationName, Type mainFormType, Assembly executingAssembly, string[] args)
		{
            // Once the current time is past MMConst.MME_x_p_Dt, the user is told the application
            // has expired and nothing else starts.
            if (DateTime.Now > MMConst.MME_x_p_Dt)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(applicationName + " has expired.");
                sb.AppendLine("Please visit http://www.updates.example to get newer version.");

                MessageBox.Show(sb.ToString(), applicationName, MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                return;
            }
			
			// A type not derived from MMForm is ignored: no application object is built and the
			// method just returns.
			if (mainFormType.IsSubclassOf(typeof(MMForm)))
			{
				string strVersion = executingAssembly.GetName().Version.ToString();
				ResourceManager resources = null;
				try
				{
					// The base name is "MM" + applicationName + ".Resources.Resources"; for
					// example, "Editor" gives "MMEditor.Resources.Resources".
					resources = new ResourceManager("MM" + applicationName + ".Resources.Resources", executingAssembly);
				}catch
				{
					resources = null;
				}

				MMApplication app = null;

				// The constructor registers itself as mmApplication before the main form is built,
				// so the static wrappers already work inside the form's constructor.
				app = new MMApplication(applicationName, strVersion, resources, "Translation", args);
				
				// The form type needs a public parameterless constructor. Otherwise GetConstructor
				// returns null and the Invoke call fails.
				MMForm mainForm = (MMForm)mainFormType.GetConstructor(new Type[]{}).Invoke(new object[] {});
				// Reading Handle creates the window. The property value is the handle itself,
				// which WindowEnumProc in a later process returns as the WM_COPYDATA target. A
				// result of 0 means SetProp failed.
				if (MMWin32.SetProp(mainForm.Handle, applicationName, (int)mainForm.Handle) == 0)
				{
					throw new ApplicationException("Could not set AppID.");
				}                    				

				Application.EnableVisualStyles();				
				app.Run(mainForm);
			}
		}
		
        static public void DoUpdateControls()
        {
            if (mmApplication != null)
                mmApplication.UpdateControls();
        }

		/// <summary>
		/// Refreshes each open form that is an MMForm; all other forms are skipped.
		/// </summary>
		public void UpdateControls()
		{
            foreach (Form f in Application.OpenForms)
            {
                if (f is MMForm)
                    (f as MMForm).UpdateControls();
            }
        }

		/// <summary>
		/// This constructor leaves _translation and _args null. The language members then return
		/// null, Translate returns its input and CmdLineArgs is null.
		/// </summary>
		public MMApplication(string applicationName, string versionString, ResourceManager resourceManager)
		{
			mmApplication = this;
			_applicationName = applicationName;
			_versionString = versionString;
			_resourceManager = resourceManager;		
		}		

        public MMApplication(string applicationName, string versionString, ResourceManager resourceManager, string translationResourceID, string[] args)
        {
            mmApplication = this;
            _applicationName = applicationName;
            _versionString = versionString;
            _resourceManager = resourceManager;
            _translation = new MMTranslation(translationResourceID);
            _args = args;
        }

        public string VersionString
        {
            get { return _versionString; }
        }

        static public string GetVersionString()
        {
            if (mmApplication != null)
                return mmApplication.VersionString;
            return null;
        }

        public string ApplicationName
        {
            get { return _applicationName; }
        }

        static public string GetApplicationName()
        {
            if (mmApplication != null)
                return mmApplication.ApplicationName;
            return null;
        }

		public Form MainForm
		{
			get { return mmMainForm; }
		}

		static public Form GetMainForm()
		{
			return mmMainForm;
		}
		
        public string[] CmdLineArgs
        {
            get { return _args; }
        }

        static public string[] GetCmdLineArgs()
        {
            if (mmApplication != null)
                return mmApplication.CmdLineArgs;
            return null;
        }

        /// <summary>
        /// Writes to up to three sinks in order: the main form's log view, the console and the log
        /// file. An Error in eCONSOLE_ON_ERROR mode opens the console first, so the same message
        /// also appears there. Only the log view receives name.
        /// </summary>
        static public void DoAddLogMessage(string name, string message, MMLogMessageType messageType)
        {
            if (mmApplication != null)
                mmApplication.AddLogMessage(name, message, messageType);

            if (messageType == MMLogMessageType.Error)
                if (_consoleMode == ConsoleMode.eCONSOLE_ON_ERROR)
                    OpenConsole(appName);

            if (_IsConsoleOpen)
            {
                // Warning prints yellow, Info white and any other type red. The previous colour
                // is restored afterwards.
                ConsoleColor sccolor = Console.ForegroundColor;
                if (messageType == MMLogMessageType.Warning)
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                }
                else if (messageType == MMLogMessageType.Info)
                {
                    Console.ForegroundColor = ConsoleColor.White;
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                }

                Console.WriteLine(message);
                Console.ForegroundColor = sccolor;
            }

            if (swLogFile != null)
            {
                swLogFile.WriteLine(message);
            }
        }

        /// <summary>
        /// Only an MMMainForm has a log view. With any other main form, or before Run, the message
        /// is dropped.
        /// </summary>
        public void AddLogMessage(string name, string message, MMLogMessageType messageType)
        {
            if (mmMainForm is MMMainForm)
                (mmMainForm as MMMainForm).AddLogViewMessage(name, message, messageType);
        }

		/// <summary>
		/// Null when RunApplication's ResourceManager construction failed; the image, icon and
		/// string getters then return null.
		/// </summary>
		private ResourceManager _resourceManager = null;

		private ResourceManager ResourceManager
		{
			get
			{
				return _resourceManager;
			}
		}

		/// <summary>
		/// GetIcon and GetString follow the same pattern. A null name, a null resource manager or a
		/// resource of another type yields null, because the result is cast with as.
		/// </summary>
		public Image GetImage(string imageName)
		{	
			object iobj = null;
			if (imageName != null)
			{
				if (ResourceManager != null)
				{
					iobj = ResourceManager.GetObject(imageName);
				}
			}
			return iobj as Image;
		}

		static public Image DoGetImage(string imageName)
		{
			if (mmApplication != null)
				return mmApplication.GetImage(imageName);
			return null;
		}		

		public Icon GetIcon(string iconName)
		{	
			object iobj = null;
			if (iconName != null)
			{
				if (ResourceManager != null)
				{
					iobj = ResourceManager.GetObject(iconName);
				}
			}
			return iobj as Icon;
		}

		static public Icon DoGetIcon(string iconName)
		{
			if (mmApplication != null)
				return mmApplication.GetIcon(iconName);
			return null;
		}	

		public string GetString(string stringName)
		{		
			object str = null;
			if (stringName != null)
			{
				if (ResourceManager != null)
				{
					str = ResourceManager.GetObject(stringName);
				}
			}
			return str as string;
		}

		static public string DoGetString(string stringName)
		{
			if (mmApplication != null)
				return mmApplication.GetString(stringName);
			return null;
		}

        /// <summary>
        /// Handles exceptions raised on the UI thread. It calls AddLogMessage rather than
        /// DoAddLogMessage, so the message reaches only the main form's log view, not the console
        /// or the file.
        /// </summary>
        public void DoOnException(object sender, ThreadExceptionEventArgs e)
        {
			AddLogMessage("Application.DoOnException", e.Exception.Message, MMLogMessageType.Error);
        }

        public void Run(MMForm form)
        {
            // Assigned before the handler is attached and the loop starts, because AddLogMessage
            // and the static getters read it. Application.Run blocks until the form closes.
            mmMainForm = form;
            
			Application.ThreadException += new ThreadExceptionEventHandler(DoOnException);

			Application.Run(form);
        }

		private readonly string _applicationName;
		private readonly string _versionString;
		private readonly string[] _args;
		private string _settingsDirectory;
		private MilaVia.Classes.MMSettingsHolder _settings;
		
		public string SettingsDirectory
		{
			get
			{
				// Built lazily on first read as the ApplicationData folder plus the application
				// name, for example ApplicationData\Editor, and created if missing.
				if(_settingsDirectory == null || _settingsDirectory == "")
				{
					_settingsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _applicationName);

					if(!Directory.Exists(_settingsDirectory))
					{
						Directory.CreateDirectory(_settingsDirectory);
					}
				}
				return _settingsDirectory;
			}
		}

		public MilaVia.Classes.IMMSettingsHolder Settings
		{
			get
			{
				// Loaded once, on first read, from SettingsDirectory\<name>.settings. A non-empty
				// LastException message left after construction is logged as an error.
				if (_settings == null)
				{
					string settingsFilename = Path.Combine(SettingsDirectory, _applicationName + ".settings");
					_settings = new MilaVia.Classes.MMSettingsHolder(settingsFilename);
					if (_settings.LastException != null && _settings.LastException.Message != null && _settings.LastException.Message != "")
					{
						AddLogMessage(appName, _settings.LastException.Message, MMLogMessageType.Error);
					}
				}
				return _settings;
			}
		}

		static public string GetSettingsDirectory()
		{
			if (MMApplication.mmApplication != null)
				return MMApplication.mmApplication.SettingsDirectory;
			return null;
		}

		static public IMMSettingsHolder GetSettings()
		{
			if (MMApplication.mmApplication != null)
				return MMApplication.mmApplication.Settings;
			return null;
		}
		
        /// <summary>
        /// Null when the three-argument constructor was used; the language members then fall back
        /// to null or to the untouched input.
        /// </summary>
        private readonly MMTranslation _translation;

        public string Language
        {
            get
            {
                if (_translation != null)
                    return _translation.Language;
                return null;
            }
            set
            {
                // Setting a language retranslates every open form: Translate runs first, then the
                // MMForm hooks OnTranslate and UpdateControls. A failure on one form is logged,
                // and the loop goes on to the next form.
                if (_translation != null)
                {
                    _translation.Language = value;
                    foreach (Form frm in Application.OpenForms)
                    {
                        try
                        {
                            Translate(frm);

                            if (frm is MMForm)
                            {
                                (frm as MMForm).OnTranslate();
                                (frm as MMForm).UpdateControls();
                            }
                        }
                        catch (Exception ex)
                        {
                            AddLogMessage("MMApplication", ex.Message, MMLogMessageType.Error);
                        }
                    }
                }
            }
        }

        public string[] Languages
        {
            get
            {
                if (_translation != null)
                    return _translation.Languages;
                return null;
            }
        }

        static public string GetLanguage()
        {
            if (MMApplication.mmApplication != null)
                return MMApplication.mmApplication.Language;
            return null;
        }

        static public void SetLanguage(string language)
        {
            if (MMApplication.mmApplication != null)
                MMApplication.mmApplication.Language = language;
        }

        static public string[] GetLanguages()
        {
            if (MMApplication.mmApplication != null)
                return MMApplication.mmApplication.Languages;
            return null;
        }

        public object Translate(object sender)
        {
            if (_translation != null)
                return _translation.Translate(sender);
            return sender;
        }

        /// <summary>
        /// Returns sender unchanged when no application exists, so callers can always use the
        /// result.
        /// </summary>
        static public object DoTranslate(object sender)
        {
            if (MMApplication.mmApplication != null)
                return MMApplication.mmApplication.Translate(sender);
            return sender;
        }

        /// <summary>
        /// Translates s, then uses the result as a format string with param1 as {0}. When an
        /// application exists and the translation comes back null or empty, the result is "". With
        /// no application, s "{0} files" and param1 3 give "3 files". A malformed format string
        /// makes string.Format throw.
        /// </summary>
        static public string FormatT(object s, object param1)
        {
            string translation = MMUtils.ToString(s);
            if (MMApplication.mmApplication != null)
            {
                translation = MMUtils.GetAsString(MMApplication.mmApplication.Translate(translation));
				if (translation != null && translation != "")
					s = translation;
            }
			if (translation != null && translation != "")
			{
				return string.Format(translation, param1);
			}
			return "";
        }

        public void ShowTranslationForm()
        {
            if (_translation != null)
                _translation.ShowTranslationForm();
        }

        static public void DoShowTranslationForm()
        {
            if (MMApplication.mmApplication != null)
                MMApplication.mmApplication.ShowTranslationForm();
        }
    }
}
