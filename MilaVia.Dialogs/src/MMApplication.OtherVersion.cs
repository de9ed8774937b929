/*
 * Starts and serves a single-instance WinForms application. RunOneInstanceApplication claims a
 * named mutex. A later process instead finds the first one's main window by a window property,
 * sends it its command-line arguments through WM_COPYDATA, and exits. The first process goes
 * through RunApplication, which builds an MMApplication, creates the main form by reflection, tags
 * its window and runs the message loop. Every constructor stores the new instance in a static
 * field, and the static Get/Do helpers forward to that instance, returning null or their input
 * before one exists.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Data;
using System.Text;
using System.Runtime.InteropServices;
using MilaVia.Types;
using System.Windows.Forms;
using MilaVia.Classes;
using System.Resources;
using System.Threading;

namespace MilaVia.Dialogs
{
	public class MMApplication : IMMApplication
	{
		/// <summary>
		/// Kept in a static field so the mutex stays referenced for as long as the process runs.
		/// </summary>
		private static Mutex myMutex = null;
		/// <summary>
		/// Last constructed MMApplication; every static helper in this class forwards to it.
		/// </summary>
		private static IMMApplication mmApplication;
		/// <summary>
		/// Set by Run just before the message loop starts; being static, MainForm and GetMainForm
		/// return the same form.
		/// </summary>
		private static MMForm mmMainForm;
		/// <summary>
		/// Result slot for WindowEnumProc; GetRunningInstance resets it before each enumeration.
		/// </summary>
		private static IntPtr prevPtr = IntPtr.Zero;
		/// <summary>
		/// Name of the window property that marks the main form; RunOneInstanceApplication sets it
		/// before any enumeration reads it.
		/// </summary>
		private static String appName = "";

		/// <summary>
		/// Copies the text into unmanaged ANSI memory and points a COPYDATASTRUCT at it, then sends
		/// WM_COPYDATA to hWnd and frees the buffer once the send returns. cbData counts the
		/// trailing zero, so "a;b" gives 4.
		/// </summary>
		private static void SendMessageToRunning(IntPtr hWnd, string message)
		{
			IntPtr ptr = Marshal.StringToHGlobalAnsi(message);
			MMWin32.COPYDATASTRUCT st;
			st.dwData = IntPtr.Zero;
			st.cbData = message.Length + 1;
			st.lpData = ptr;
			MMWin32.SendMessage(hWnd, MMWin32.WM_COPYDATA, 0, ref st);
			Marshal.FreeHGlobal(ptr);
		}

		/// <summary>
		/// EnumWindows callback: returns 0 to stop at the first window carrying a non-zero property
		/// named appName, 1 to go on. The property data is the handle RunApplication stored with
		/// SetProp, so prevPtr becomes that main form's own handle.
		/// </summary>
		private static int WindowEnumProc(IntPtr hWnd, int lParam)
		{
			// get the hWnd properties
			IntPtr suAppId = MMWin32.GetProp(hWnd, appName);

			// if we got an appID back, this is the window we're looking for
			if (suAppId.ToInt32() != 0)
			{
				prevPtr = suAppId; // save the pointer and we are done
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Enumerates top-level windows and returns the handle WindowEnumProc found, or IntPtr.Zero
		/// when no window carries the property.
		/// </summary>
		public static IntPtr GetRunningInstance()
		{
			prevPtr = IntPtr.Zero;
			MMWin32.EnumWindowsProc wndHandle = new MMWin32.EnumWindowsProc(WindowEnumProc);
			MMWin32.EnumWindows (wndHandle, 0);
			return prevPtr;
		}

		public static void RunOneInstanceApplication(string applicationName, Type mainFormType, Assembly executingAssembly, string[] args)
		{
			appName = applicationName;

			bool result;
			// initiallyOwned is true; result comes back false when a mutex of this name already
			// existed.
			myMutex = new Mutex(true, applicationName, out result);

			if (!result) //already running
			{
				//All the other instances will send their cmd line args to the first instance.
				if (args != null && args.Length > 0)
				{
					// Arguments are joined with ';', e.g. {"a.txt", "b.txt"} becomes
					// "a.txt;b.txt". With no arguments nothing is sent, and this process just
					// returns.
					StringBuilder sb = new StringBuilder();
					foreach (string arg in args)
					{
						if(sb.Length > 0)
							sb.Append(";");
						sb.Append(arg);
					}
					SendMessageToRunning(GetRunningInstance(), sb.ToString());
				}
				return ;
			}
			RunApplication(applicationName, mainFormType, executingAssembly, args);
		}

		/// <summary>
		/// Runs nothing and returns when the current time is past MMConst.MME_x_p_Dt or when
		/// mainFormType does not derive from MMForm. Otherwise mainFormType needs a public
		/// parameterless constructor, and the call blocks in the message loop until the main form
		/// closes.
		/// </summary>
		public static void RunApplication(string applicationName, Type mainFormType, Assembly executingAssembly, string[] args)
		{
			if (DateTime.Now > MMConst.MME_x_p_Dt)
			{
				MessageBox.Show(applicationName + " has expired.", applicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return ;
			}

			if (mainFormType.IsSubclassOf(typeof(MMForm)))
			{
				//Get the version information of the running assembly
				string versionString = executingAssembly.GetName().Version.ToString();

				//Get the resources of the running assembly 
				ResourceManager rm = null;
				try
				{
					// The base name is built from the application name, e.g. "Foo" gives
					// "MMFoo.Resources.Resources". If construction throws, rm stays null and
					// GetImage, GetIcon and GetString return null.
					rm = new ResourceManager("MM" + applicationName + ".Resources.Resources", executingAssembly);
				}
				catch
				{
					rm = null;
				}
				//Create a MMApplication
				MMApplication app = null;
				// Constructing the instance makes it the target of the static helpers, so
				// translation and resources are reachable while the main form is being built.
				app = new MMApplication(applicationName, versionString, rm, "Translation", args);
				
				//Create the mainform using tyhe constructor with no parameters
				MMForm mainForm = (MMForm)mainFormType.GetConstructor(Type.EmptyTypes).Invoke(Type.EmptyTypes);

				// Reading Handle creates the window. SetProp stores that same handle under the
				// application name, which is the marker GetRunningInstance looks for in a second
				// process. A return of 0 means SetProp failed.
				if (MMWin32.SetProp(mainForm.Handle, applicationName, mainForm.Handle.ToInt32()) == 0)
					throw new ApplicationException("Could not set AppID.");
					
				// Only this first process's arguments are handed over here, before the loop
				// starts; later instances send theirs by WM_COPYDATA instead.
				if (!MMUtils.IsEmpty(args))
					mainForm.DoOnCmdLineArgs(args);
				//Run the "Applicatio"
				app.Run(mainForm);
			}
		}
		
		public static void DoUpdateControls()
		{
			if (mmApplication != null)
				mmApplication.UpdateControls();
		}

		/// <summary>
		/// Refreshes every open form that is an MMForm; other forms are skipped.
		/// </summary>
		public void UpdateControls()
		{
			foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
			{
				if (form is MMForm)
					(form as MMForm).UpdateControls();
			}
		}
		
		
		/// <summary>
		/// Leaves _translation and _args null, so Language and Languages read null, Translate
		/// returns its input unchanged, and CmdLineArgs is null.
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
			get
			{
				return _versionString;
			}
		}

		public static string GetVersionString()
		{
			if (mmApplication != null)
				return mmApplication.VersionString;
			return null;
		}		

		public string ApplicationName
		{
			get
			{
				return _applicationName;
			}
		}

		public static string GetApplicationName()
		{
			if (mmApplication != null)
				return mmApplication.ApplicationName;
			return null;
		}		

		public Form MainForm
		{
			get
			{
				return mmMainForm;
			}
		}
		
		public static Form GetMainForm()
		{
			return mmMainForm;
		}

		public string[] CmdLineArgs
		{
			get
			{
				return _args;
			}
		}

		public static string[] GetCmdLineArgs()
		{
			if (mmApplication != null)
				return mmApplication.CmdLineArgs;
			return null;
		}		

		public static void DoAddLogMessage(string name, string message, MMLogMessageType messageType)
		{
			if(mmApplication != null)
				mmApplication.AddLogMessage(name, message, messageType);
		}

		/// <summary>
		/// Drops the message unless the main form is an MMMainForm; the first message creates that
		/// form's log view.
		/// </summary>
		public void AddLogMessage(string name, string message, MMLogMessageType messageType)
		{
			if(mmMainForm is MMMainForm)
				(mmMainForm as MMMainForm).MMLogView.AddMessage(name, message, messageType);
		}

		private ResourceManager ResourceManager
		{
			get
			{
				if (_resourceManager != null)
					return _resourceManager;
				return null;
			}
		}

		/// <summary>
		/// The GetObject result is cast with as, so a null name, no resource manager, or a resource
		/// of another type yields null.
		/// </summary>
		public Image GetImage(string imageName)
		{
			object o = null;
			if(imageName != null && ResourceManager != null)
				o = ResourceManager.GetObject(imageName);
			return o as Image;
		}
		
		public static Image DoGetImage(string imageName)
		{
			if (mmApplication != null)
				return mmApplication.GetImage(imageName);
			return null;
		}

		public Icon GetIcon(string iconName)
		{
			object o = null;
			if(iconName != null && ResourceManager != null)
				o = ResourceManager.GetObject(iconName);
			return o as Icon;
		}

		public static Icon DoGetIcon(string iconName)
		{
			if (mmApplication != null)
				return mmApplication.GetIcon(iconName);
			return null;
		}

		/// <summary>
		/// Uses GetObject rather than ResourceManager.GetString, so a non-string resource yields
		/// null instead of throwing.
		/// </summary>
		public string GetString(string stringName)
		{
			object o = null;
			if(stringName != null && ResourceManager != null)
				o = ResourceManager.GetObject(stringName);
			return o as string;
		}

		public static string DoGetString(string stringName)
		{
			if (mmApplication != null)
				return mmApplication.GetString(stringName);
			return null;
		}

		/// <summary>
		/// Attached in Run; logs the message of an unhandled UI-thread exception to the main form's
		/// log view in place of the default error dialog.
		/// </summary>
		public void DoOnException(object sender, ThreadExceptionEventArgs e)
		{
			AddLogMessage("Application.DoOnException", e.Exception.Message, MMLogMessageType.Error);
		}

		/// <summary>
		/// Both the handler and mmMainForm are set before Application.Run, which blocks until the
		/// form closes.
		/// </summary>
		public void Run(MMForm form)
		{
			// Add exception handler for UI thread
			Application.ThreadException += new ThreadExceptionEventHandler(DoOnException);
			mmMainForm = form;
			Application.Run(form);
		}

		private string _settingsDirectory;

		/// <summary>
		/// Computed once as the ApplicationData folder joined with the application name, e.g. "Foo"
		/// gives ...\Foo; the directory is created if missing.
		/// </summary>
		public string SettingsDirectory
		{
			get
			{
				if(string.IsNullOrEmpty(_settingsDirectory))
				{
					_settingsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _applicationName);
					if(!Directory.Exists(_settingsDirectory))
						Directory.CreateDirectory(_settingsDirectory);
				}
				return _settingsDirectory;
			}
		}

		public IMMSettingsHolder _settings;

		/// <summary>
		/// Created on first use over SettingsDirectory plus name + ".settings", e.g.
		/// ...\Foo\Foo.settings. Reading it therefore also creates the directory.
		/// </summary>
		public IMMSettingsHolder Settings
		{
			get
			{
				if(_settings == null)
				{
					string settingsFile = Path.Combine(this.SettingsDirectory, _applicationName + ".settings");
					_settings = (IMMSettingsHolder)new MMSettingsHolder(settingsFile);
				}
				return _settings;
			}
		}

		public static string GetSettingsDirectory()
		{
			if(mmApplication != null)
				return mmApplication.SettingsDirectory;
			return null;
		}
		
		public static IMMSettingsHolder GetSettings()
		{
			if(mmApplication != null)
				return mmApplication.Settings;
			return null;
		}

		private readonly string _applicationName;
		private readonly string _versionString;
		private readonly string[] _args;

		private readonly ResourceManager _resourceManager;
		private readonly MMTranslation _translation;

		public string Language
		{
			get
			{
				return _translation != null ? _translation.Language : null;
			}
			// Without a translation object the value is ignored. Otherwise every open form is
			// re-translated and, if it is an MMForm, refreshed so its controls show the new
			// language.
			set
			{
				if(_translation != null)
				{
					_translation.Language = value;

					foreach (Form form in Application.OpenForms)
					{
						Translate(form);
						if (form is MMForm)
							(form as MMForm).UpdateControls();
					}
				}
			}
		}

		public string[] Languages
		{
			get
			{
				return _translation != null ? _translation.Languages : null;
			}
		}

		public static string GetLanguage()
		{
			if (mmApplication != null)
				return mmApplication.Language;
			return null;
		}

		public static void SetLanguage(string language)
		{
			if (mmApplication != null)
				mmApplication.Language = language;
		}

		public static string[] GetLanguages()
		{
			if (mmApplication != null)
				return mmApplication.Languages;
			return null;
		}


		public object Translate(object sender)
		{
			return (_translation != null) ? _translation.Translate(sender) : sender;
		}

		public static object DoTranslate(object sender)
		{
			if (mmApplication != null)
				return mmApplication.Translate(sender);
			return sender;
		}

		/// <summary>
		/// Turns s into a format string and replaces it with its translation when that is
		/// non-empty, then formats with param1. For example, ("{0} files", 3) with no application
		/// gives "3 files". An empty format gives "", and an index above 0 in the format makes
		/// string.Format throw FormatException.
		/// </summary>
		public static string FormatT(object s, object param1)
		{
			string format = MMUtils.ToString(s);
			if (mmApplication != null)
			{
				format = MMUtils.GetAsString(mmApplication.Translate(format));
				if (!string.IsNullOrEmpty(format))
					s = format;
			}
			if(!string.IsNullOrEmpty(format))
				return string.Format(format, param1);
			return "";
		}

		public void ShowTranslationForm()
		{
			if (_translation != null)
				_translation.ShowTranslationForm();
		}

		public static void DoShowTranslationForm()
		{
			if (mmApplication != null)
				mmApplication.ShowTranslationForm();
		}
	}
}
