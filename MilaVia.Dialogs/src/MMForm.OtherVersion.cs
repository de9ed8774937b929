/*
 * Base form that gives derived windows shared services: lazily created open and save dialogs,
 * logging helpers, settings stored per runtime class, translation, control centring, and an update
 * hook that runs on every activation. On load, a subclass that allows it gets a language submenu
 * appended to its system menu, with items numbered from a base ID. WndProc maps those IDs back to
 * the language list to switch language and move the check mark. WndProc also takes WM_COPYDATA
 * messages that carry a semicolon-separated file list and passes them to DoOnCmdLineArgs. Dropped
 * files go to DoOnDropFiles when AllowDragAndDropFiles returns true.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using MilaVia.Classes;
using MilaVia.Types;

namespace MilaVia.Dialogs
{
    public class MMForm : Form
    {
        #region Private members

        /* Translation dialog */
        private const int IDM_TRNASLATION_DIALOG = 1001;

        /* Magic menu IDM_LANGUAGE number base - the list of languages (shortnames) is added subsequently */
        private const int IDM_LANGUAGE_BASE = 1002;

        /// <summary>
        /// Number of language items added by the last OnLoad; WndProc treats IDM_LANGUAGE_BASE plus
        /// this count as the exclusive upper bound of language command IDs.
        /// </summary>
        private int IDM_LANGUAGE_BASE_MAX;

        #endregion

        public MMForm()
        {
        }

        #region ClientPanel

        /// <summary>
        /// The first read docks the panel to fill the form and adds it to Controls; later reads
        /// return the same panel without adding it again.
        /// </summary>
        public Panel ClientPanel
        {
            get
            {
                if (clientPanel.Parent == null)
                {
                    clientPanel.Dock = DockStyle.Fill;
                    Controls.Add(clientPanel);
                }

                return clientPanel;
            }
        }

        /// <summary>
        /// Each form gets its own panel, which has no parent until ClientPanel is read or a
        /// subclass adds it.
        /// </summary>
        protected Panel clientPanel = new Panel();
        
        #endregion

        #region Dialogs

        /// <summary>
        /// One static instance is shared by every form in the process and created on first access,
        /// so settings from one use stay in place until the next caller changes them.
        /// </summary>
        public static OpenFileDialog OpenFileDialog
        {
            get
            {
                if (_openFileDialog == null)
                {
                    _openFileDialog = new OpenFileDialog();
                }

                return _openFileDialog;
            }
        }

        private static OpenFileDialog _openFileDialog;

        public static SaveFileDialog SaveFileDialog
        {
            get
            {
                if (_SaveFileDialog == null)
                {
                    _SaveFileDialog = new SaveFileDialog();
                }

                return _SaveFileDialog;
            }
        }

        private static SaveFileDialog _SaveFileDialog;

        #endregion 

        #region File dialog

        /// <summary>
        /// All relevant properties are reset on each call because the dialog is shared. filename is
        /// overwritten and true returned only on OK; on cancel filename keeps its input value.
        /// </summary>
        public static bool LocateFileNameForOpen(ref string filename, MMFileFormats formats)
        {
          OpenFileDialog.CheckFileExists = true;
          OpenFileDialog.CheckPathExists = true;
          OpenFileDialog.FileName = filename;
          // The filter offers only formats that report read support.
          OpenFileDialog.Filter = formats.GetFileDialogFilter(MMFileOperationSupported.foCanRead);
          if (OpenFileDialog.ShowDialog() == DialogResult.OK)
          {
             filename = OpenFileDialog.FileName;
             return true;
          }

          return false;
        }

        public static bool LocateFileNameForSave(ref string filename, MMFileFormats formats)
        {
          SaveFileDialog.CheckPathExists = true;
          SaveFileDialog.FileName = filename;
          // The filter offers only formats that report write support.
          SaveFileDialog.Filter = formats.GetFileDialogFilter(MMFileOperationSupported.foCanWrite);
          if (SaveFileDialog.ShowDialog() == DialogResult.OK)
          {
             filename = SaveFileDialog.FileName;
             return true;
          }

          return false;
        }
        #endregion

        #region Update controls

        /// <summary>
        /// Forwards to updateControlsHandler when one is assigned; with none assigned the call does
        /// nothing.
        /// </summary>
        protected virtual void UpdateControls(object sender, EventArgs e)
        {
            if (updateControlsHandler != null)
            {
                updateControlsHandler(sender, e);
            }
        }

        /// <summary>
        /// Passes null EventArgs, so handlers must not rely on e.
        /// </summary>
        public void UpdateControls()
        {
            UpdateControls(this, null);
        }

        protected EventHandler updateControlsHandler;
        #endregion

        #region Messages

        /// <summary>
        /// The instance overloads use the form's title bar text as the log caption.
        /// </summary>
        public void AddErrorMessage(string message, object obj)
        {
            AddErrorMessage(this.Text, message, obj);
        }

        public void AddInfoMessage(string message, object obj)
        {
            AddInfoMessage(this.Text, message, obj);
        }

        public void AddWarningMessage(string message, object obj)
        {
            AddWarningMessage(this.Text, message, obj);
        }

        /// <summary>
        /// Writes an error-type entry through the application log; the info and warning versions
        /// differ only in message type.
        /// </summary>
        public static void AddErrorMessage(string caption, string message, object obj)
        {
            MMApplication.DoAddLogMessage(caption, message, MMLogMessageType.mtError);
        }

        public static void AddInfoMessage(string caption, string message, object obj)
        {
            MMApplication.DoAddLogMessage(caption, message, MMLogMessageType.mtInfo);
        }

        public static void AddWarningMessage(string caption, string message, object obj)
        {
            MMApplication.DoAddLogMessage(caption, message, MMLogMessageType.mtWarning);
        }
        #endregion

        #region Settings

        /// <summary>
        /// Return int value from settings
        /// </summary>
        public int GetIntValue(string section, int defaultValue)
        {
            // Settings are grouped under the runtime class name, so two subclasses asking for the
            // same section read and write separate values.
            return MMApplication.GetSettings().GetIntValue(GetType().Name, section, defaultValue);
        }

        public void SetIntValue(string section, int value)
        {
            MMApplication.GetSettings().SetIntValue(GetType().Name, section, value);
        }

        public Color GetColorValue(string section, Color defaultValue)
        {
            return MMApplication.GetSettings().GetColor(GetType().Name, section, defaultValue);
        }

        public void SetColorValue(string section, Color value)
        {
            MMApplication.GetSettings().SetColor(GetType().Name, section, value);
        }

        /// <summary>
        /// Return bool value from settings
        /// </summary>
        public bool GetBoolValue(string section, bool defaultValue)
        {
            return MMApplication.GetSettings().GetBoolValue(GetType().Name, section, defaultValue);
        }

        public void SetBoolValue(string section, bool value)
        {
            MMApplication.GetSettings().SetBoolValue(GetType().Name, section, value);
        }

        /// <summary>
        /// Return string value from settings
        /// </summary>
        public string GetStringValue(string section, string defaultValue)
        {
            return MMApplication.GetSettings().GetStringValue(GetType().Name, section, defaultValue);
        }

        public void SetStringValue(string section, string value)
        {
            MMApplication.GetSettings().SetStringValue(GetType().Name, section, value);
        }
        #endregion

        #region Translation

        public string Translate(string objectToTranslate)
        {
            // The raw translation result is converted to a string through MMUtils before being
            // returned.
            string strTranslatedObject = MMUtils.ToString(MMApplication.DoTranslate(objectToTranslate));
            return strTranslatedObject;
        }
        #endregion

        #region Center Control

        /// <summary>
        /// Does nothing if either control is null. Otherwise it centres oControl within the part of
        /// the parent's client area to the right of iLeftOffset, and vertically in the whole client
        /// height.
        /// </summary>
        public static void CenterControl(Control oControl, Control oParentControl, int iLeftOffset)
        {
            if (oControl == null)
            {
                return;
            }

            if (oParentControl == null)
            {
                return;
            }

            int iHorizontalOffset = 0;
            int iVerticalOffset = 0;

            Rectangle rCanvas = oParentControl.ClientRectangle;
            // Integer division rounds toward zero. Width 349, control 75, offset 0 gives 137; with
            // offset 20 the result is 127, placing the control at 147. A control wider than the
            // space gives a negative offset.
            iHorizontalOffset = (rCanvas.Width - oControl.Width - iLeftOffset) / 2;
            iVerticalOffset = (oParentControl.ClientRectangle.Height - oControl.Height) / 2;

            Point pLocation = new Point(iLeftOffset + iHorizontalOffset, iVerticalOffset);
            oControl.Location = pLocation;
        }
        #endregion

        #region Overrides

        [EditorBrowsable]
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Refreshes control state each time the form gains focus, so enabling logic in the
            // handler reruns after returning from other windows.
            UpdateControls();
        }

        /// <summary>
        /// Override of OnLoad method
        /// </summary>
        [EditorBrowsable]
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The system menu is only built at run time, not inside the designer.
            if (!DesignMode)
            {
                if (AllowLanguagesMenu())
                {
                    int hSysMenu;
                    int hLangaugesMenu;

                    hSysMenu = MMWin32.GetSystemMenu(Handle.ToInt32(), 0);  // Retrieve system menu
                    MMWin32.AppendMenu(hSysMenu, 2560, 0, null);  // Separator

                    hLangaugesMenu = MMWin32.CreatePopupMenu(Handle.ToInt32(), 0);
                    // Counting restarts at zero so the first language gets IDM_LANGUAGE_BASE.
                    IDM_LANGUAGE_BASE_MAX = 0;
                    if (MMApplication.GetLanguages() != null)
                    {
                        // Item i gets ID IDM_LANGUAGE_BASE + i, matching its index in
                        // GetLanguages(); the second language gets 1003. WndProc depends on this
                        // mapping.
                        foreach (string strLang in MMApplication.GetLanguages())
                        {
                            uint iFlags = (uint)MMWin32.MenuStates.MFS_UNDEFINED;

                            // Set chacked if necessary
                            if (strLang == MMApplication.GetLanguage())
                            {
                                iFlags |= (uint)MMWin32.MenuStates.MFS_CHECKED;
                            }

                            // Add menus
                            MMWin32.AppendMenu(hLangaugesMenu, iFlags, IDM_LANGUAGE_BASE + IDM_LANGUAGE_BASE_MAX, strLang);
                            IDM_LANGUAGE_BASE_MAX++;
                        }
                    }
                    // The popup holding all language items is attached to the system menu under a
                    // translated caption.
                    MMWin32.AppendMenu(hSysMenu, (int)MMWin32.MenuStates.MFS_POPUP, hLangaugesMenu, Translate("Language"));
                }
            }

            // Translation of the form runs whether or not the language menu was built or the form
            // is in design mode.
            MMApplication.DoTranslate(this);
        }

        [EditorBrowsable]
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        /// <summary>
        /// Defaults to false; a subclass overrides this to accept dropped files.
        /// </summary>
        protected virtual bool AllowDragAndDropFiles()
        {
            return false;
        }

        /// <summary>
        /// Defaults to false; a subclass overrides this to get the language submenu.
        /// </summary>
        protected virtual bool AllowLanguagesMenu()
        {
            return false;
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);

            if (AllowDragAndDropFiles())
            {
                // The effect is set only for file-drop data; other data leaves the effect
                // unchanged, so it is not accepted here.
                if (drgevent.Data.GetDataPresent(DataFormats.FileDrop, false))
                {
                    drgevent.Effect = DragDropEffects.All;
                }
            }
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            if (AllowDragAndDropFiles())
            {
                // File-drop data is an array of full paths, handed on in the order given.
                string[] strFilelist = (string[])drgevent.Data.GetData(DataFormats.FileDrop);

                DoOnDropFiles(strFilelist);
            }
        }

        /// <summary>
        /// Receives the file names another process sends through WM_COPYDATA; the base version
        /// ignores them.
        /// </summary>
        public virtual void DoOnCmdLineArgs(string[] args)
        {
            // Nothing
        }

        protected virtual void DoOnDropFiles(string[] args)
        {
            // Nothing
        }

        [EditorBrowsable]
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case MMWin32.WM_COPYDATA:
                    string strCmdArgs = string.Empty;
                    MMWin32.COPYDATASTRUCT cds = new MMWin32.COPYDATASTRUCT();

                    // Get data
                    cds = (MMWin32.COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(MMWin32.COPYDATASTRUCT));

                    // lpData is read as a null-terminated ANSI string. "a.txt;b.txt" becomes two
                    // names, while a trailing ';' adds a final empty entry.
                    if (cds.cbData > 0)
                    {
                        strCmdArgs = Marshal.PtrToStringAnsi(cds.lpData);

                        if (!string.IsNullOrEmpty(strCmdArgs))
                        {
                            /* The string is passed in the form:
                             * filename1;filename2                 
                             */
                            string[] names = strCmdArgs.Split(';');

                            if (names != null)
                            {
                                if (names.Length > 0)
                                {
                                    DoOnCmdLineArgs(names);
                                }
                            }
                        }

                        // The form is activated whenever any data arrived, even if the string was
                        // empty and no names were passed on.
                        Activate();
                    }
                    break;

                case MMWin32.WM_SYSCOMMAND:
                    // Three languages give IDs 1002 to 1004, so the upper bound BASE + MAX is
                    // excluded.
                    if ((int)m.WParam >= IDM_LANGUAGE_BASE &&
                        (int)m.WParam < IDM_LANGUAGE_BASE + IDM_LANGUAGE_BASE_MAX)
                    {
                        // WParam minus the base indexes the language list; 1003 selects index 1.
                        // This relies on the list keeping the order it had when OnLoad built the
                        // menu.
                        MMApplication.SetLanguage(MMApplication.GetLanguages()[(int)m.WParam - IDM_LANGUAGE_BASE]);

                        // Refresh checks
                        int i;
                        int hSysMenu;

                        hSysMenu = MMWin32.GetSystemMenu(Handle.ToInt32(), 0);  // Retrieve system menu
                        // Puts the check mark on the chosen item and clears every other language
                        // item.
                        for (i = IDM_LANGUAGE_BASE; i <= IDM_LANGUAGE_BASE + IDM_LANGUAGE_BASE_MAX; i++)
                        {
                            if (i == (int)m.WParam)
                            {
                                MMWin32.CheckMenuItem(hSysMenu, i, (int)MMWin32.MenuStates.MFS_CHECKED);
                            }
                            else
                            {
                                MMWin32.CheckMenuItem(hSysMenu, i, (int)MMWin32.MenuStates.MFS_UNDEFINED);
                            }
                        }
                    }
                    else
                        switch ((int)m.WParam)
                        {
                            // Command ID 1001 opens the application's translation form.
                            case IDM_TRNASLATION_DIALOG:
                                MMApplication.DoShowTranslationForm();
                                break;
                        }
                    break;
            }

            // Every message, handled above or not, still reaches the base procedure, so default
            // system-menu and copy-data processing keep working.
            base.WndProc(ref m);
        }
        #endregion 
    }
}
