/*
 * Extends Form with shared behaviour for the application's windows. A nesting counter driven by
 * BeginUpdate and EndUpdate switches the wait cursor, refreshes controls through
 * updateControlsHandler and restores focus. Settings and registry helpers store values under the
 * form's runtime type name or under the application name. Static helpers lay out the visible
 * buttons of a panel. OnLoad can append a language popup to the system menu, and WndProc maps that
 * popup's item ids back to languages; WndProc also turns WM_COPYDATA strings into DoOnCmdLineArgs
 * calls.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
// project added classes
using MilaVia.Classes;
namespace MilaVia.Dialogs
{
	public class MMForm: System.Windows.Forms.Form
	{
		public static string REG_ENTRY_LANGUAGE		 = "Language";
		public static string REG_ENTRY_ALLOW_TRANSLATE	 = "AllowTranslate";
		public static string REG_ENTRY_LOGVIEWVISIBLE	 = "LogViewVisible";

		private const int IDM_TRNASLATION_DIALOG = 1001; // menu id
		private const int IDM_LANGUAGE_BASE = 1002; // start of menu language ids
		/// <summary>
		/// Set by OnLoad to the number of language items it appended. WndProc accepts ids from
		/// IDM_LANGUAGE_BASE up to, but not including, IDM_LANGUAGE_BASE plus this count. While it
		/// is zero, no id matches.
		/// </summary>
		private int IDM_LANGUAGE_BASE_MAX = 0;

		private const int WM_COPYDATA = 0x004A;
		private const int WM_SYSCOMMAND = 0x0112;
		private const uint MENU_SEPARATOR_FLAGS = 0x0A00;
		private const uint MENU_CHECKED = 0x0008;
		private const uint MENU_UNCHECKED = 0x0000;
		private const uint MENU_POPUP = 0x0010;

		/// <summary>
		/// Nesting depth of BeginUpdate/EndUpdate; IsBusy is true while it is above zero.
		/// </summary>
		private int iBusyFlag;
		private Control controlFocusedBeforeBusy;
		private bool bModified;
		/// <summary>
		/// Static, so every form shares one instance, created on first use; properties set on it
		/// stay on that instance between calls.
		/// </summary>
		private static OpenFileDialog _openFileDialog;
		private static SaveFileDialog _SaveFileDialog;
		/// <summary>
		/// Invoked by UpdateControls(object, EventArgs); subclasses assign it to refresh the state
		/// of their controls.
		/// </summary>
		protected EventHandler updateControlsHandler;
		protected Panel clientPanel = new Panel();

		public MMForm()
		{
		}

		protected virtual void OnBeginUpdate()
		{
		}

		public void BeginUpdate()
		{
			// Only the outermost call switches state. For example, two BeginUpdate calls raise the
			// counter to 2, but the focus snapshot, OnBeginUpdate and the wait cursor happen only
			// when it reaches 1.
			iBusyFlag++;
			if( iBusyFlag == 1 )
			{
				// Nonbusy -> Busy
				controlFocusedBeforeBusy = ActiveControl;
				OnBeginUpdate();
				Cursor = Cursors.WaitCursor;
				UpdateControls();
			}
		}

		protected virtual void OnEndUpdate()
		{
		}

		public void EndUpdate()
		{
			iBusyFlag--;
			// Only the call that brings the counter back to zero restores the cursor, refreshes
			// controls and returns focus to the control that was active before the first
			// BeginUpdate.
			if( iBusyFlag == 0 )
			{
				// Busy -> Nonbusy
				OnEndUpdate();
				Cursor = Cursors.Default;
				UpdateControls();
				if ( controlFocusedBeforeBusy != null )
				{
					controlFocusedBeforeBusy.Focus();
					ActiveControl = controlFocusedBeforeBusy;
				}
				controlFocusedBeforeBusy = null;
			}
		}

		protected bool IsBusy
		{
			get
			{
				return iBusyFlag > 0;
			}
		}

		protected bool Modified
		{
			get
			{
				return bModified;
			}
			set
			{
				bModified = value;
			}
		}

		public Panel ClientPanel
		{
			get
			{
				// Docks and attaches the panel on first access; later calls return the same panel
				// unchanged.
				if ( clientPanel.Parent == null )
				{
					clientPanel.Dock = DockStyle.Fill;
					Controls.Add(clientPanel);
				}
				return clientPanel;
			}
		}

		public static OpenFileDialog OpenFileDialog
		{
			get
			{
				if ( _openFileDialog == null )
				{
					_openFileDialog = new OpenFileDialog();
				}
				return _openFileDialog;
			}
		}

		public static SaveFileDialog SaveFileDialog
		{
			get
			{
				if ( _SaveFileDialog == null )
				{
					_SaveFileDialog = new SaveFileDialog();
				}
				return _SaveFileDialog;
			}
		}

		/// <summary>
		/// filename pre-fills the dialog and is overwritten only when the user confirms; on cancel
		/// it keeps its value and false is returned.
		/// </summary>
		public static bool  LocateFileNameForOpen(ref string filename, MMFileFormats formats)
		{
			OpenFileDialog.CheckFileExists = true; 
			OpenFileDialog.CheckPathExists = true; 
			OpenFileDialog.FileName = filename;
			OpenFileDialog.Filter = formats.GetFileDialogFilter(MilaVia.Types.MMFileOperationSupported.operation_Open);
			if ( OpenFileDialog.ShowDialog() == DialogResult.OK )
			{
				filename = OpenFileDialog.FileName;
				return true;
			}
			return false;
		}

		public static bool  LocateFileNameForSave(ref string filename, MMFileFormats formats)
		{
			SaveFileDialog.CheckPathExists = true; 
			SaveFileDialog.FileName = filename;
			SaveFileDialog.Filter = formats.GetFileDialogFilter(MilaVia.Types.MMFileOperationSupported.operation_Save);
			if ( SaveFileDialog.ShowDialog() == DialogResult.OK )
			{
				filename = SaveFileDialog.FileName;
				return true;
			}
			return false;
		}

		protected virtual void UpdateControls(object sender, EventArgs e)
		{
			if (updateControlsHandler != null)
			{
				updateControlsHandler(sender, e);
			}
		}

		public virtual void OnTranslate()
		{
		}

		public void UpdateControls()
		{
			// Passes null as EventArgs, so handlers must not rely on e.
			UpdateControls(this, null);
		}
		public void UpdateControls(bool IsModified)
		{
			// The flag is stored before the refresh so that handlers read the new Modified value.
			Modified = IsModified;
			UpdateControls(this, null);
		}

		public void AddErrorMessage(string message, object obj)
		{
			// The form caption serves as the log caption.
			AddErrorMessage(this.Text, message,obj);
		}

		public void AddInfoMessage(string message, object obj)
		{
			AddInfoMessage(this.Text, message,obj);
		}

		public void AddWarningMessage(string message, object obj)
		{
			AddWarningMessage(this.Text, message,obj);
		}

		public static void AddErrorMessage(string caption, string message, object obj)
		{
			MMApplication.DoAddLogMessage(caption, message,MilaVia.Types.MMLogMessageType.Error);
		}

		public static void AddInfoMessage(string caption, string message, object obj)
		{
			MMApplication.DoAddLogMessage(caption, message,MilaVia.Types.MMLogMessageType.Info);
		}

		public static void AddWarningMessage(string caption, string message, object obj)
		{
			MMApplication.DoAddLogMessage(caption, message, MilaVia.Types.MMLogMessageType.Warning);
		}

		/// <summary>
		/// Reads value KeyName under HKEY_CURRENT_USER\Software\ followed by the application name,
		/// converting it with MMUtils.GetAsInt and passing defaultValue as the fallback.
		/// </summary>
		public int GetRegistryValue(
			string KeyName,
			int defaultValue)
		{
			object valueObj;

			valueObj = MMUtils.ReadFromRegistry(Microsoft.Win32.Registry.CurrentUser,
				 "Software\\" + MMApplication.GetApplicationName(),
				 KeyName);

			return MMUtils.GetAsInt(valueObj, defaultValue);
		}

		public void SetRegistryValue(
			string KeyName,
			int Value)
		{
			MMUtils.SaveToRegistry(Value,
				Microsoft.Win32.Registry.CurrentUser, 
				"Software\\" + MMApplication.GetApplicationName(),KeyName);
		}

		public int GetIntValue(string section, int defaultValue)
		{
			// Values are grouped under the runtime type name, so each derived form class has its
			// own group while instances of one class share values.
			return MMApplication.GetSettings().GetIntValue(GetType().Name, section, defaultValue);
		}
		public void SetIntValue(string section, int value)
		{
			MMApplication.GetSettings().SetIntValue(GetType().Name, section,value);
		}

		public Color GetColorValue(string section, Color defaultValue)
		{
			return MMApplication.GetSettings().GetColor(GetType().Name, section, defaultValue);
		}
		public void SetColorValue(string section, Color value)
		{
			MMApplication.GetSettings().SetColor(GetType().Name, section, value);
		}

		public bool GetBoolValue(string section, bool defaultValue)
		{
			return MMApplication.GetSettings().GetBoolValue(GetType().Name, section, defaultValue);
		}
		public void SetBoolValue(string section, bool value)
		{
			MMApplication.GetSettings().SetBoolValue(GetType().Name, section,value);
		}

		public string GetStringValue(string section, string defaultValue)
		{
			return MMApplication.GetSettings().GetStringValue(GetType().Name, section, defaultValue);
		}
		public void SetStringValue(string section, string value)
		{
			MMApplication.GetSettings().SetStringValue(GetType().Name, section,value);
		}

		public string Translate(string objectToTranslate)
		{
			return MMUtils.ToString(MMApplication.DoTranslate(objectToTranslate));
		}

		public static void CenterControl(Control oControl, Control oParentControl, int iLeftOffset)
		{
			if ( oControl == null )
			{
				return;
			}
			if ( oParentControl == null )
			{
				return;
			}
			// centruj poziomo
			int iCenteredControlLeft;
			int iCenteredControlTop;
			// amount of space on left and right hand 
			Rectangle r = oParentControl.ClientRectangle;

			// Centers within the part of the parent to the right of iLeftOffset, with integer
			// division. Example: parent width 361, control width 75 and offset 20 give
			// (361-75-20)/2 = 133, so Left is 153; a 37-high button in a 41-high panel gets Top 2.
			iCenteredControlLeft = (r.Width - oControl.Width - iLeftOffset) / 2;

			iCenteredControlTop = (oParentControl.ClientRectangle.Height - oControl.Height) / 2;

			oControl.Location = new System.Drawing.Point(iLeftOffset + iCenteredControlLeft, iCenteredControlTop);		
		}
		
		private static int SumWidth(ArrayList oControls)
		{
			int iWidth = 0;

			for (int i = 0; i < oControls.Count; i++)
			{
				iWidth += (oControls[i] as Control).Width;
			}
			return iWidth;
		}

		private static void HorizontalAlign(
			int iSpace, 
			int iLeft, 
			int iTop, 
			int iHeight,
			ArrayList oControls)
		{			
			for (int i = 0; i < oControls.Count; i++)
			{
				Control icontrol = oControls[i] as Control;
				
				// Controls are placed left to right in list order, each space pixels after the
				// previous one's right edge, and all get the same top and height.
				icontrol.Left = iLeft; 
				icontrol.Top = iTop; 
				icontrol.Height = iHeight;
				iLeft += iSpace + icontrol.Width;
			}
		}

		public static void AlingOnRight(Control oParent, ArrayList oControls)
		{
			int space = 10;
			int iLeft = oParent.Width;
			// Top 2 and a height of the parent minus 4 leave a 2-pixel margin above and below.
			int iTop = 2;
			int iHeigth = oParent.Height - 4;

			// Walks from the last control backwards, so list order stays left to right while
			// packing against the right edge. Example: width 300 and two 75-wide buttons give Left
			// 215 for the last and 130 for the first.
			for (int i = oControls.Count - 1; i >= 0 ; i--)
			{
				Control icontrol = oControls[i] as Control;
				iLeft -= icontrol.Width + space;				
				icontrol.Left = iLeft; 
				icontrol.Top = iTop; 
				icontrol.Height = iHeigth;
			}
		}

		public static void AlingOnLeft(Control oParent, ArrayList oControls)
		{
			int space = 10;
			int iLeft = space;
			int iTop = 2;
			int iHeigth = oParent.Height - 4;

			HorizontalAlign(space, iLeft, iTop, iHeigth, oControls);
		}

		public static void AlingInCenter(Control oParent, ArrayList oControls)
		{
			int space = 10;
			// Example: width 300 with two 75-wide buttons gives (300-150-20)/2 = 65, so
			// HorizontalAlign puts them at 65 and 150.
			int iLeft = (oParent.Width - SumWidth(oControls) - space * oControls.Count) / 2;
			int iTop = 2;
			int iHeigth = oParent.Height - 4;

			HorizontalAlign(space, iLeft, iTop, iHeigth,oControls);
		}

		public static ArrayList GetButtons(Control oParent)
		{
			ArrayList spis = new ArrayList();

			// Collects visible Button and RadioButton children in the parent's Controls order; a
			// hidden control, such as the about dialog's invisible Cancel button, gets no place in
			// the layout.
			foreach (Control icontrol in oParent.Controls)
			{
				if (icontrol.Visible)
				{
					if (icontrol is Button )
					{
						spis.Add(icontrol);
					}
					if (icontrol is RadioButton )
					{
						spis.Add(icontrol);
					}
				}
			}
			return spis;
		}
		public static void AllignButtonsOnLeft(Control oControl)
		{
			AlingOnLeft(oControl,GetButtons(oControl));
		}
		public static void AllignButtonsOnRight(Control oControl)
		{
			AlingOnRight(oControl,GetButtons(oControl));
		}
		public static void AllignButtonsInCenter(Control oControl)
		{
			AlingInCenter(oControl,GetButtons(oControl));
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated (e);
			// Refreshes control states each time the form becomes active.
			UpdateControls();
		}
	
		protected override void OnLoad(EventArgs e)
		{			
			base.OnLoad(e);
			try
			{
				// The language menu is built only at run time, and only when a subclass overrides
				// AllowLanguagesMenu to return true.
				if (!DesignMode && AllowLanguagesMenu())
				{
					// Add Languages menu
					if (MMApplication.GetLanguages() != null)
					{
						int iMenu = MMWin32.GetSystemMenu(this.Handle.ToInt32(), 0);

						MMWin32.AppendMenu(iMenu, MENU_SEPARATOR_FLAGS, 0, null);

						int iMenuPopup = MMWin32.CreatePopupMenu(this.Handle.ToInt32(), 0);

						IDM_LANGUAGE_BASE_MAX = 0;

						if (MMApplication.GetLanguages() != null)
						{
							foreach (string sLang in MMApplication.GetLanguages())
							{
								uint menuFlags = 0;
						
								 if (sLang == MMApplication.GetLanguage())
								{
									menuFlags |= MENU_CHECKED;
								}

								// Item ids run upward from IDM_LANGUAGE_BASE in list order, and
								// the current language is checked. Example: three languages get
								// ids 1002, 1003 and 1004, and IDM_LANGUAGE_BASE_MAX ends at 3.
								MMWin32.AppendMenu(iMenuPopup, menuFlags, IDM_LANGUAGE_BASE + IDM_LANGUAGE_BASE_MAX, sLang);
								IDM_LANGUAGE_BASE_MAX++;
							}
						}

						MMWin32.AppendMenu(iMenu, MENU_POPUP, iMenuPopup, Translate("Language"));

					}
				}
			}
			catch(Exception ex)
			{
				// A failure while building the menu is logged and does not stop the form from
				// loading.
				AddErrorMessage(ex.Message, MilaVia.Types.MMLogMessageType.Error);
			}

			if (MMApplication.GetLanguages() != null && MMApplication.GetLanguages().Length > 0)
			{
				// When the current language is not the first one listed, it is applied again
				// through SetLanguage.
				if ( MMApplication.GetLanguage() != MMApplication.GetLanguages()[0] )
				{
					MMApplication.SetLanguage(MMApplication.GetLanguage());
				}
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
		}

		protected virtual bool AllowDragAndDropFiles()
		{
			return false;
		}
		protected virtual bool AllowLanguagesMenu()
		{
			return false;
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			// Unless both conditions hold, Effect stays unchanged, so the drop is not accepted.
			if (AllowDragAndDropFiles() && drgevent.Data.GetDataPresent(DataFormats.FileDrop, false) == true)
			{
				drgevent.Effect = DragDropEffects.All;              
			}
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			if (AllowDragAndDropFiles())
			{
				string[] files;               

				// Get the data and cast it to an array.
				files = (string[]) drgevent.Data.GetData(DataFormats.FileDrop);                                                        

				// The dropped file paths go to DoOnDropFiles, which does nothing unless a subclass
				// overrides it.
				DoOnDropFiles(files);
			}
		}

		public virtual void DoOnCmdLineArgs(string[] args)
		{
		}

		protected virtual void DoOnDropFiles(string[] args)
		{
		}

		protected override void WndProc(ref Message m)
		{
			switch ( m.Msg )
			{
			case WM_COPYDATA:
			{
				string sParam = string.Empty;

				// LParam points to a COPYDATASTRUCT from the sending process; lpData is read as a
				// null-terminated ANSI string and split on ';'. Example: "a.txt;b.txt" becomes two
				// arguments.
				MMWin32.COPYDATASTRUCT cdsd = (MMWin32.COPYDATASTRUCT) Marshal.PtrToStructure (m.LParam, typeof(MMWin32.COPYDATASTRUCT));
				// An empty payload is ignored and does not activate the window.
				if ( cdsd.cbData > 0 )
				{
					sParam = Marshal.PtrToStringAnsi(cdsd.lpData);

					if (!String.IsNullOrEmpty(sParam))
					{
						string[] args = sParam.Split(';');
						if (args != null && args.Length > 0)
						{
							DoOnCmdLineArgs(args);
						}
					}

					// Brings this window forward once a non-empty payload has been handled.
					Activate(); // aktywuj okno
				}
			}
			break;

			// The user has selected a command item from the Control menu, the maximize button, or the minimize button.
			case WM_SYSCOMMAND:
			{
				// The language index is WParam minus IDM_LANGUAGE_BASE. Example: with three
				// languages, 1003 selects GetLanguages()[1].
				if (m.WParam.ToInt32() >= IDM_LANGUAGE_BASE && m.WParam.ToInt32() < IDM_LANGUAGE_BASE + IDM_LANGUAGE_BASE_MAX)
				{
					// menu language
					MMApplication.SetLanguage(MMApplication.GetLanguages()[m.WParam.ToInt32() - IDM_LANGUAGE_BASE]);

					// new menu check
					int iMenu = MMWin32.GetSystemMenu(Handle.ToInt32(), 0);

					// Puts the check mark on the chosen id and clears it from the others.
					for (int imnu = IDM_LANGUAGE_BASE; imnu <= IDM_LANGUAGE_BASE + IDM_LANGUAGE_BASE_MAX; imnu ++)
					{
						if (imnu == m.WParam.ToInt32())
						{
							MMWin32.CheckMenuItem(iMenu, imnu, MENU_CHECKED);
						}
						else
						{
							MMWin32.CheckMenuItem(iMenu, imnu, MENU_UNCHECKED);
						}
					}
				}
				if (m.WParam.ToInt32() == IDM_TRNASLATION_DIALOG)
				{
					MMApplication.DoShowTranslationForm();
				}
			}
			break;

		}

		// Every message, handled above or not, still reaches the base window procedure.
		base.WndProc(ref m);
		
		}// WndProc

	}
}
