/*
 * Main window that edits a set of version mappings and a checked list of project files, then hands
 * them to a worker that updates the checked items. Mappings live in one VersionChangerMappings
 * object that both directions sync through: AssignMappingsToForm rebuilds the left panel of
 * mapping controls and the list from it, and AssignFormToMappings copies controls, list items and
 * menu checks back before saving. A selection can be saved to or opened from a file, or kept in
 * the application settings between runs when session remembering is on. Scans, loads and updates
 * run inside BeginUpdate/EndUpdate blocks, and the IsBusy state disables menu commands, the list
 * and the left panel meanwhile.
 */
using System;
using MilaVia.Dialogs;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using MilaVia.Classes;
using MilaVia.Types;

namespace AlbeFen
{
    public partial class VersionChangerForm : MilaVia.Dialogs.MMMainForm, VersionChangerInterface
    {
        /// <summary>
        /// Path of the selection file last opened or saved; null or empty means the selection has
        /// no file yet, so Save falls through to Save As and the title shows just "AIM".
        /// </summary>
        private string _settingsFileName = null;
        /// <summary>
        /// The one mappings object the form edits; it is replaced on New, Open and Load, and edited
        /// in place by control events, check events and the settings toggles.
        /// </summary>
        private VersionChangerMappings _mappings = null;

        /// <summary>
        /// Never returns null: the first read creates an empty mappings object if none has been
        /// assigned yet.
        /// </summary>
        public VersionChangerMappings Mappings
        {
            get
            {
                if (_mappings == null)
                {
                    _mappings = new VersionChangerMappings();
                }

                return _mappings;
            }
        }

        /// <summary>
        /// Regular font for tooltip body lines; the bold title font below is used for the first
        /// line and for sizing the whole tooltip in ListViewToolTipPopup.
        /// </summary>
        Font toolTipFont = new Font("Courier", 9);
        Font toolTipTitleFont = new Font("Courier", 9, FontStyle.Bold);

        // registry setting
        static string REGSETTING_REMEMBER_CURRENT_SESSION = "KeepSession";
        /// <summary>
        /// These menu items are only created in OnShown, so they are null before the form is first
        /// shown; VersionChangerUpdateControls checks for that, while AssignFormToMappings reads
        /// them directly and so must run after OnShown.
        /// </summary>
        MilaVia.Dialogs.MMToolStripMenuItem menuKeepSettings = null;
        MilaVia.Dialogs.MMToolStripMenuItem menuModifyReadOnlyFiles = null;
        MilaVia.Dialogs.MMToolStripMenuItem menuCreateBackupFiles = null;
        MilaVia.Dialogs.MMToolStripMenuItem menuCreateNonExistingEntries = null;

        public VersionChangerForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// While an update block runs, the ItemChecked handler is detached so that checks set in
        /// bulk, such as in AssignMappingsToForm, do not each rewrite the selected-files list and
        /// refresh the controls; OnEndUpdate reattaches it.
        /// </summary>
        protected override void OnBeginUpdate()
        {
            MilaVia.Dialogs.MMPleaseWaitDialog.WaitDialog.ShowPleaseWait(this);
            listView.ItemChecked -= new ItemCheckedEventHandler(this.listView1_ItemChecked);
        }

        protected override void OnEndUpdate()
        {
            listView.ItemChecked += new ItemCheckedEventHandler(this.listView1_ItemChecked);
            StatusBarMessage = "Ready";
            MilaVia.Dialogs.MMPleaseWaitDialog.WaitDialog.Hide();
        }

        protected override bool IsMainMenuVisible()
        {
            return true;
        }

        // File menu listing
        [MMMainMenuAttribute("File|{10}New selection", null, "CanDoIfNotBusy")]
        public void DoNewProject(object sender, EventArgs e)
        {
            // Returning here leaves the current selection untouched when the user cancels the save
            // prompt, or picks Yes and then does not save.
            if (MakeSureChangesNotLost() == false)
            {
                return;
            }
            // The new selection starts from the default mappings and has no file name, so it is
            // marked unmodified and a later Save asks for a name.
            VersionChangerMappings mappings = new VersionChangerMappings();
            mappings.CreateDefaultMappings();
            AssignMappingsToForm(mappings);
            _mappings = mappings;
            _settingsFileName = null;
            Modified = false;
            UpdateControls();
        }

        /// <summary>
        /// Returns true only when LoadProjectFile succeeds; a missing file or a thrown exception
        /// leaves _settingsFileName and Modified as they were and reports the error in the message
        /// list.
        /// </summary>
        bool OpenProjectFile(string filename)
        {
            try
            {
                BeginUpdate();
                if (LoadProjectFile(filename) == true)
                {
                    // The file name is recorded only after the load succeeds, so a failed open
                    // keeps saving to the previous file.
                    _settingsFileName = filename;
                    Modified = false;
                    return true;
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(Translate("Failed to open selected file") + ", " + ex.Message, null);
            }
            finally
            {
                EndUpdate();
            }
            return false;
        }

        [MMMainMenuAttribute("File|{11}Open selection...", null, "CanDoIfNotBusy")]
        public void DoOpen(object sender, EventArgs e)
        {
            try
            {
                if (MakeSureChangesNotLost() == false)
                {
                    return;
                }
                // The filter comes from the project formats for the open operation, so only
                // selection-file formats are offered here, unlike DoAddProject, which uses the
                // file formats.
                MilaVia.Dialogs.MMForm.OpenFileDialog.Filter = VersionChangerScanThread.ProjectFormats.GetFileDialogFilter(MMFileOperationSupported.operation_Open);
                MilaVia.Dialogs.MMForm.OpenFileDialog.Title = Translate("Please select selection file to open");
                MilaVia.Dialogs.MMForm.OpenFileDialog.CheckFileExists = true;
                MilaVia.Dialogs.MMForm.OpenFileDialog.CheckPathExists = true;
                MilaVia.Dialogs.MMForm.OpenFileDialog.Multiselect = false;

                if (MilaVia.Dialogs.MMForm.OpenFileDialog.ShowDialog() == DialogResult.OK)
                {
                    OpenProjectFile(MilaVia.Dialogs.MMForm.OpenFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(Translate("Failed to open selected file") + ", " + ex.Message, null);
            }
        }

        // File menu saveing
        bool SaveProjectFile(string filename)
        {
            // The form is first copied into _mappings so the saved file holds the current control
            // values, list items and menu toggles rather than only what was last synced.
            BeginUpdate();
            try
            {
                AssignFormToMappings(_mappings);
                MMSettingsHolder holder = new MMSettingsHolder(filename);
                _mappings.SaveToSettings(holder);
                _settingsFileName = filename;
                Modified = false;
                return true;
            }
            catch (System.Exception ex)
            {
                AddErrorMessage(Translate("Failed to save to '") + filename + "', " + ex.Message, null);
            }
            finally
            {
                EndUpdate();
            }
            return false;
        }

        /// <summary>
        /// Loads into a fresh mappings object and shows it before replacing _mappings, so the old
        /// object is kept if LoadFromSettings throws; the thrown exception is caught by
        /// OpenProjectFile.
        /// </summary>
        bool LoadProjectFile(string filename)
        {
            if (File.Exists(filename))
            {
                VersionChangerMappings mappings = new VersionChangerMappings();
                MMSettingsHolder holder = new MMSettingsHolder(filename);
                mappings.LoadFromSettings(holder);
                AssignMappingsToForm(mappings);
                _mappings = mappings;
                UpdateControls();
                return true;
            }
            AddErrorMessage("Failed to open file '" + filename + "'", null);
            return false;
        }

        // File menu Save
        [MMMainMenuAttribute("{1}File|{12}Save selection", null, "CanDoIfNotBusy")]
        public void DoSave(object sender, EventArgs e)
        {
            // A selection with no file name yet goes through Save As; if that dialog is cancelled
            // nothing is saved and Modified keeps its value.
            if (string.IsNullOrEmpty(_settingsFileName))
            {
                DoSaveAs(sender, e);
                return;
            }
            else
            {
                SaveProjectFile(_settingsFileName);
            }
        }

        // File menu Save as..
        [MMMainMenuAttribute("{1}File|{12}Save selection as...", null, "CanDoIfNotBusy")]
        public void DoSaveAs(object sender, EventArgs e)
        {
            MilaVia.Dialogs.MMForm.SaveFileDialog.Filter = VersionChangerScanThread.ProjectFormats.GetFileDialogFilter(MMFileOperationSupported.operation_Save);
            MilaVia.Dialogs.MMForm.SaveFileDialog.Title = Translate("Please specify name for the selection file");
            MilaVia.Dialogs.MMForm.SaveFileDialog.OverwritePrompt = true;
            if (MilaVia.Dialogs.MMForm.SaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                SaveProjectFile(MilaVia.Dialogs.MMForm.SaveFileDialog.FileName);
            }
        }

        // File menu Exit
        [MMMainMenuAttribute("{1}File|{100}{-}Exit", null, "CanDoIfNotBusy")]
        public void DoExit(object sender, EventArgs e)
        {
            Close();
        }

        // Settings menu listing
        [MMMainMenuAttribute("{20}Settings|{10}Mappings...", null, "CanDoIfNotBusy")]
        public void DoMappings(object sender, EventArgs e)
        {
            // The dialog is given the current mappings object, and on OK the left panel and list
            // are rebuilt from that same object, so edits made in the dialog appear in the form.
            VersionChangerMappingsForm mappings = new VersionChangerMappingsForm(_mappings);
            if (mappings.ShowDialog() == DialogResult.OK)
            {
                AssignMappingsToForm(_mappings);
                UpdateControls(true);
            }
            mappings.Dispose();
        }

        /// <summary>
        /// Stored as the "KeepSession" setting and defaults to true when absent; setting it
        /// refreshes the controls so the menu check follows.
        /// </summary>
        public bool RememberCurrentSession
        {
            get
            {
                return GetBoolValue(REGSETTING_REMEMBER_CURRENT_SESSION, true);
            }
            set
            {
                SetBoolValue(REGSETTING_REMEMBER_CURRENT_SESSION, value);
                UpdateControls();
            }
        }

        public void DoRememberCurrentSession(object sender, EventArgs e)
        {
            RememberCurrentSession = !RememberCurrentSession;
        }

        /// <summary>
        /// Each toggle flips a flag in _mappings and mirrors it onto its menu check, keeping the
        /// two in step so AssignFormToMappings later copies back the same value.
        /// </summary>
        public void DoModifyReadOnlyFiles(object sender, EventArgs e)
        {
            _mappings.ModifyReadOnlyFiles = !_mappings.ModifyReadOnlyFiles;
            menuModifyReadOnlyFiles.Checked = _mappings.ModifyReadOnlyFiles;
            UpdateControls(true);
        }

        public void DoCreateBackupFiles(object sender, EventArgs e)
        {
            _mappings.MakeBackupFiles = !_mappings.MakeBackupFiles;
            menuCreateBackupFiles.Checked = _mappings.MakeBackupFiles;
            UpdateControls(true);
        }

        public void DoCreateNonExistingEntries(object sender, EventArgs e)
        {
            _mappings.CreateNonExistingEntries = !_mappings.CreateNonExistingEntries;
            menuCreateNonExistingEntries.Checked = _mappings.CreateNonExistingEntries;
            UpdateControls(true);
        }

        // Help menu listing
        [MMMainMenuAttribute("{100}Help|{1}Instructions...", null, null)]
        public void DoInstructions(object sender, EventArgs e)
        {
            MMInstructionsDialog.ShowInstructions("aim.rtf");
        }

        [MMMainMenuAttribute("{100}Help|{100}{-}About...", "info", "CanDoIfNotBusy")]
        public void DoAbout(object sender, EventArgs e)
        {
            MMAboutDialog.ShowAbout(null, "contact@vendor.example", null, "AIM", "Application Information Manager", null, FormStartPosition.CenterParent);
        }

        // Action menu listing
        [MMMainMenuAttribute("{2}Action|{10}Add items...", null, "CanDoIfNotBusy")]
        public void DoAddProject(object sender, EventArgs e)
        {
            try
            {
                MilaVia.Dialogs.MMForm.OpenFileDialog.Filter = VersionChangerScanThread.FileFormats.GetFileDialogFilter(MMFileOperationSupported.operation_Open);
                MilaVia.Dialogs.MMForm.OpenFileDialog.Title = Translate("Please select .NET(C#,VB) or MFC(C++) project file");
                MilaVia.Dialogs.MMForm.OpenFileDialog.CheckFileExists = true;
                MilaVia.Dialogs.MMForm.OpenFileDialog.CheckPathExists = true;
                MilaVia.Dialogs.MMForm.OpenFileDialog.Multiselect = false;

                if (MilaVia.Dialogs.MMForm.OpenFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (VersionChangerScanThread.StartScanFile(
                        MilaVia.Dialogs.MMForm.OpenFileDialog.FileName, listView.Items, this))
                    {
                        Modified = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(Translate("Failed to add selected project file") + ", " + ex.Message, null);
            }
        }

        /// <summary>
        /// Progress callback the directory scan calls for each directory: the progress range is
        /// reset to 0..10 on every call before stepping, and it returns false once the wait dialog
        /// reports cancellation.
        /// </summary>
        bool OnScanDirectory(string DirectoryName)
        {
            MilaVia.Dialogs.MMPleaseWaitDialog.WaitDialog.ProgressMin = 0;
            MilaVia.Dialogs.MMPleaseWaitDialog.WaitDialog.ProgressMax = 10;
            MilaVia.Dialogs.MMPleaseWaitDialog.WaitDialog.DoProgressStep();
            MilaVia.Dialogs.MMPleaseWaitDialog.WaitDialog.ProgressText = "Scanning " + DirectoryName;
            if (MilaVia.Dialogs.MMPleaseWaitDialog.Canceled)
            {
                return false;
            }
            return true;
        }

        [MMMainMenuAttribute("{2}Action|{11}Scan for items...", null, "CanDoIfNotBusy")]
        public void DoScan(object sender, EventArgs e)
        {
            // The chosen folder is stored in the mappings before scanning, so the next scan starts
            // there even if this one fails.
            folderBrowserDialog.SelectedPath = _mappings.VersionChangerRootDir;
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                _mappings.VersionChangerRootDir = folderBrowserDialog.SelectedPath;
                try
                {
                    BeginUpdate();
                    // Modified is set only when the scan reports it changed the list; exceptions
                    // are shown as messages and EndUpdate still runs.
                    if (VersionChangerScanThread.StartScanDir(_mappings.VersionChangerRootDir,
                        listView.Items, this, new VersionChangerScanThread.OnScanDir(this.OnScanDirectory)))
                    {
                        Modified = true;
                    }
                }
                catch (Exception ex)
                {
                    AddErrorMessage(ex.Message, null);
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Stacks one mapping control under the previous one in the left panel; height is the top
        /// for this control and comes back as the top for the next one, 2 pixels below it. For
        /// example, with height 2 and a control 40 pixels tall, the control spans 2..42 and height
        /// becomes 44.
        /// </summary>
        private void AddControls(VersionChangerMapping vcm, ref int height)
        {
            VersionChangerMappingControl mapcontrol = new VersionChangerMappingControl(this);
            mapcontrol.Left = 2;
            mapcontrol.Top = height;
            mapcontrol.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            mapcontrol.Width = leftGroupBox.Width - 4;
            // The mapping name in Tag is how AssignControlValueToMappings finds this control's
            // mapping again when its value changes.
            mapcontrol.Tag = vcm.Name;

            mapcontrol.AssignVersionChangerMappingToControl(vcm);
            mapcontrol.CheckedChanged += new EventHandler(ControlValueChanged);
            mapcontrol.ButtonClick += new EventHandler(EditFormat);
            mapcontrol.TextChanged += new EventHandler(ControlValueChanged);

            leftGroupBox.Controls.Add(mapcontrol);

            height = mapcontrol.Bottom + 2;
        }

        /// <summary>
        /// Clears the panel even when mappings is null; entries that are not VersionChangerMapping
        /// or are not activated get no control, so they are never edited from the form.
        /// </summary>
        private void RebuildGroupBoxControls(VersionChangerMappings mappings)
        {
            leftGroupBox.Controls.Clear();
            if (null == mappings)
            {
                return;
            }
            int height = 2;
            for (int i = 0; i < mappings.Count; ++i)
            {
                VersionChangerMapping vcm = mappings[i] as VersionChangerMapping;
                if (null == vcm)
                {
                    continue;
                }
                if (!vcm.Activated)
                {
                    continue;
                }
                AddControls(vcm, ref height);
            }
        }

        /// <summary>
        /// Runs the session setup once the form appears; in design mode it stops after the base
        /// call so nothing is loaded or added to the menus.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (this.DesignMode)
            {
                return;
            }
            // Turns off the cross-thread check for the whole form, so controls can be touched from
            // the scan and worker code without an exception.
            CheckForIllegalCrossThreadCalls = false;
            if (null == _mappings)
            {
                _mappings = new VersionChangerMappings();
            }
            // Session restore only applies when no selection file has been opened yet, such as
            // through the command line.
            if (string.IsNullOrEmpty(_settingsFileName))
            {
                if (RememberCurrentSession)
                {
                    // A restored session has no file name, so it is marked modified to make
                    // closing or opening another selection offer to save it; if nothing could be
                    // loaded, defaults are used instead.
                    if (_mappings.LoadFromSettings(MMApplication.GetSettings()) == true)
                    {
                        Modified = true;
                    }
                    else
                    {
                        _mappings.CreateDefaultMappings();
                    }
                }
                else
                {
                    _mappings.CreateDefaultMappings();
                }

                AssignMappingsToForm(_mappings);
            }
            // From here on UpdateControls also runs VersionChangerUpdateControls, which refreshes
            // the list header, button, title and menu checks.
            updateControlsHandler += new EventHandler(this.VersionChangerUpdateControls);

            // The Settings toggles are created here rather than through menu attributes; the
            // number in braces is their place in the Settings menu.
            menuKeepSettings = MMMenuStrip.AddMenuItem("@{20}Settings|{30}{-}Remember current selection", new EventHandler(DoRememberCurrentSession), null, null);
            menuModifyReadOnlyFiles = MMMenuStrip.AddMenuItem("@{20}Settings|{12}Modify read only files", new EventHandler(DoModifyReadOnlyFiles), null, null);
            menuCreateBackupFiles = MMMenuStrip.AddMenuItem("@{20}Settings|{13}Create backup files", new EventHandler(DoCreateBackupFiles), null, null);
            menuCreateNonExistingEntries = MMMenuStrip.AddMenuItem("@{20}Settings|{14}Add all missing entries", new EventHandler(DoCreateNonExistingEntries), null, null);

            UpdateControls();
        }

        /// <summary>
        /// Rebuilds both halves of the form from mappings: the panel of mapping controls, then one
        /// list item per added project path, checked when its full path is in the selected files.
        /// </summary>
        private void AssignMappingsToForm(VersionChangerMappings mappings)
        {
            BeginUpdate();
            try
            {
                RebuildGroupBoxControls(mappings);
                listView.BeginUpdate();
                listView.Items.Clear();
                bool added;
                foreach (string projpath in mappings.VersionChangerAddedProjects)
                {
                    // AddFile turns the path into a list item and may return null, in which case
                    // the path is left out of the list.
                    VersionFile file = VersionChangerScanThread.AddFile(projpath, listView.Items, this, out added);
                    if (null != file)
                    {
                        file.Checked = mappings.VersionChangerSelectedFiles.IndexOf(file.projectFileInfo.FullName) >= 0;
                        listView.Items.Add(file);
                    }
                }
                listView.EndUpdate();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Copies one mapping control's value into the mapping whose name is in its Tag; any other
        /// control passed in is ignored.
        /// </summary>
        private void AssignControlValueToMappings(VersionChangerMappings mappings, object sender)
        {
            if (sender is VersionChangerMappingControl)
            {
                VersionChangerMappingControl mapControl = sender as VersionChangerMappingControl;
                string tagName = MMUtils.GetAsString(mapControl.Tag);
                VersionChangerMapping mapping = mappings.Find(tagName);
                mapControl.AssignControlToVersionChangerMapping(mapping);
            }
        }

        /// <summary>
        /// Copies every mapping control, every list item and the three settings menu checks into
        /// mappings, and the order matters: both path lists are cleared and rebuilt from the list
        /// so removed items do not linger.
        /// </summary>
        private void AssignFormToMappings(VersionChangerMappings mappings)
        {
            foreach (Control c in leftGroupBox.Controls)
            {
                AssignControlValueToMappings(mappings, c);
            }
            if (null == mappings.VersionChangerAddedProjects)
            {
                mappings.VersionChangerAddedProjects = new List<string>();
            }
            mappings.VersionChangerAddedProjects.Clear();
            mappings.VersionChangerSelectedFiles.Clear();
            foreach (VersionFile versionFile in listView.Items)
            {
                // Duplicate paths in the list are written only once, since each is added only when
                // IndexOf does not find it.
                if (mappings.VersionChangerAddedProjects.IndexOf(
                    versionFile.projectFileInfo.FullName) < 0)
                {
                    mappings.VersionChangerAddedProjects.Add(versionFile.projectFileInfo.FullName);
                }
                if (versionFile.Checked && 
                    mappings.VersionChangerSelectedFiles.IndexOf(
                    versionFile.projectFileInfo.FullName) < 0)
                {
                    mappings.VersionChangerSelectedFiles.Add(versionFile.projectFileInfo.FullName);
                }
            }
            // These menu items exist only after OnShown, which is when the values are read from
            // them.
            mappings.ModifyReadOnlyFiles = menuModifyReadOnlyFiles.Checked;
            mappings.MakeBackupFiles = menuCreateBackupFiles.Checked;
            mappings.CreateNonExistingEntries = menuCreateNonExistingEntries.Checked;
        }

        /// <summary>
        /// Keeps VersionChangerSelectedFiles in step with the check boxes: a checked item's full
        /// path is added once, an unchecked one's is removed if present.
        /// </summary>
        private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e.Item  is VersionFile)
            {
                VersionFile versionFile = e.Item  as VersionFile;
                int selectedIndex = _mappings.VersionChangerSelectedFiles.IndexOf(versionFile.projectFileInfo.FullName);
                if (versionFile.Checked)
                {
                    if (selectedIndex < 0)
                    {
                        _mappings.VersionChangerSelectedFiles.Add(versionFile.projectFileInfo.FullName);
                    }
                }
                else
                {
                    if (selectedIndex >= 0)
                    {
                        _mappings.VersionChangerSelectedFiles.RemoveAt(selectedIndex);
                    }
                }
            }
            HideListViewToolTip(sender, e);

            UpdateControls(true);
        }

        /// <summary>
        /// Menu attributes name this method to enable or disable their command: enabled whenever
        /// the form is not busy.
        /// </summary>
        public void CanDoIfNotBusy(ref UpadateCommandStruct updateCommandStruct)
        {
            updateCommandStruct.enabled = !IsBusy;
        }

        public void CanDoUpdateItems(ref UpadateCommandStruct updateCommandStruct)
        {
            updateCommandStruct.enabled = CanDoUpdateItems();
        }

        /// <summary>
        /// Updating needs an idle form and at least one checked item; this gates both the Action
        /// menu entry and the update button.
        /// </summary>
        bool CanDoUpdateItems()
        {
            if (IsBusy)
            {
                return false;
            }
            if (listView.CheckedItems.Count <= 0)
            {
                return false;
            }
            return true;
        }

        [MMMainMenuAttribute("Action|{100}{-}Update checked items...", null, "CanDoUpdateItems")]
        public void DoUpdateItems(object sender, EventArgs e)
        {
            try
            {
                BeginUpdate();
                // The worker is given the form itself, through VersionChangerInterface, as the
                // source of mappings and items; failures are reported and the update block is
                // still closed.
                VersionChangerWorkerThread.DoWork(this);
            }
            catch(System.Exception ex)
            {
                MMForm.AddErrorMessage("Updating checked items", ex.Message, null);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Refreshes everything that depends on state. With 2 of 5 items checked the header reads
        /// "Checked 2 out of 5 item(s)"; the title gets a trailing "*" only when a file name exists
        /// and the selection is modified.
        /// </summary>
        private void VersionChangerUpdateControls(object sender, EventArgs e)
        {
            listView.Columns[0].Text = "Checked " + listView.CheckedItems.Count + " out of " + listView.Items.Count + " item(s)";
            updateButton.Enabled = CanDoUpdateItems();
            listView.Enabled = !IsBusy;
            leftGroupBox.Enabled = !IsBusy;
            if (null != menuKeepSettings)
            {
                menuKeepSettings.Checked = RememberCurrentSession;
            }
            if (null != _mappings)
            {
                if (null != menuCreateBackupFiles)
                {
                    menuCreateBackupFiles.Checked = _mappings.MakeBackupFiles;
                }
                if (null != menuModifyReadOnlyFiles)
                {
                    menuModifyReadOnlyFiles.Checked = _mappings.ModifyReadOnlyFiles;
                }
                if (null != menuCreateNonExistingEntries)
                {
                    menuCreateNonExistingEntries.Checked = _mappings.CreateNonExistingEntries;
                }
            }
            if (string.IsNullOrEmpty(_settingsFileName))
            {
                Text = "AIM";
            }
            else
            {
                Text = "AIM: '" + Path.GetFileName(_settingsFileName) + "'";
                if (Modified)
                {
                    Text += "*";
                }
            }

            // The column width is refitted on each refresh as well as on resize.
            VersionChangerForm_Resize(sender, e);
        }

        /// <summary>
        /// Closing is refused while busy or when the user cancels the save prompt; otherwise, with
        /// session remembering on, the current form state is written to the application settings so
        /// OnShown can restore it next time.
        /// </summary>
        private void VersionChangerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (IsBusy)
            {
                e.Cancel = true;
                return;
            }
            if (MakeSureChangesNotLost() == false)
            {
                e.Cancel = true;
                return;
            }
            if (RememberCurrentSession)
            {
                AssignFormToMappings(_mappings);
                _mappings.SaveToSettings(MMApplication.GetSettings());
            }
        }

        /// <summary>
        /// Keeps the single column just inside the list; a 453-pixel list gives a 449-pixel column.
        /// </summary>
        private void VersionChangerForm_Resize(object sender, EventArgs e)
        {
            fileNameColumn.Width = listView.Width - 4;
        }

        /// <summary>
        /// Removed items are dropped from both the added-projects and selected-files lists, so they
        /// are neither saved nor updated later.
        /// </summary>
        private void DeleteSelectedProjects(object sender, EventArgs e)
        {
            listView.BeginUpdate();
            try
            {
                ListView.SelectedListViewItemCollection selected = listView.SelectedItems;

                if (null != selected)
                {
                    foreach (GuiClass item in selected)
                    {
                        VersionFile holder = item as VersionFile;
                        if (null != holder)
                        {
                            _mappings.VersionChangerSelectedFiles.Remove(holder.projectFileInfo.FullName);
                            _mappings.VersionChangerAddedProjects.Remove(holder.projectFileInfo.FullName);
                        }
                        listView.Items.Remove(item);
                    }
                }
            }
            finally
            {
                listView.EndUpdate();
            }
            UpdateControls(true);
        }

        /// <summary>
        /// Selects every item without changing its check box; only checked items are updated.
        /// </summary>
        private void SelectAllProjects(object sender, EventArgs e)
        {
            foreach  (GuiClass item in listView.Items)
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// Picks the item the format editor uses as its sample: the first checked item, else the
        /// first selected, else the first item; null when the list is empty.
        /// </summary>
        public VersionFile ExampleForFormating
        {
            get
            {
                object item = null;
                if (listView.CheckedItems.Count > 0)
                {
                    item = listView.CheckedItems[0];
                }
                else if (listView.SelectedItems.Count > 0)
                {
                    item = listView.SelectedItems[0];
                }
                else if (listView.Items.Count > 0)
                {
                    item = listView.Items[0];
                }
                return item as VersionFile;
            }
        }

        /// <summary>
        /// Opens the format editor on the clicked mapping control's text; only OK writes the edited
        /// text back, which through the control's TextChanged event also updates the mapping.
        /// </summary>
        private void EditFormat(object sender, EventArgs e)
        {
            if (sender is VersionChangerMappingControl)
            {
                VersionChangerMappingControl mapControl = sender as VersionChangerMappingControl;
                MMTextBoxFormaterForm formaterForm = new MMTextBoxFormaterForm(_mappings, ExampleForFormating);
                formaterForm.TextBox.Text = mapControl.Text;
                if (formaterForm.ShowDialog() == DialogResult.OK)
                {
                    mapControl.Text = formaterForm.TextBox.Text;
                    UpdateControls(true);
                }
                formaterForm.Dispose();
            }
        }

        /// <summary>
        /// Any edit in a mapping control is written straight into _mappings and hides the list
        /// tooltip before the controls are refreshed.
        /// </summary>
        private void ControlValueChanged(object sender, System.EventArgs e)
        {
            AssignControlValueToMappings(_mappings, sender);
            HideListViewToolTip(sender, e);

            UpdateControls(true);
        }

        /// <summary>
        /// Draws the owner-drawn tooltip: the first line in the bold title font, then each later
        /// line in the regular font, where the part between the opening and closing markers is
        /// drawn in the caption colour. The fixed offsets 3 and 4 skip the markers; with the
        /// opening marker at 5 and the closing one at 12, the highlight is characters 8..11 and the
        /// tail starts at 16.
        /// </summary>
        private void ToolTipDraw(object sender, DrawToolTipEventArgs e)
        {
            string[] lines = MMUtils.SplitIntoLines(e.ToolTipText);
            e.Graphics.FillRectangle(SystemBrushes.Info, e.Bounds);
            e.DrawBorder();
            int y = 0;
            int x;
            for (int i = 0; i < lines.Length; ++i)
            {
                x = 0;
                if (0 == y)
                {
                    e.Graphics.DrawString(lines[i], toolTipTitleFont, SystemBrushes.InfoText, x, y);
                    y += Convert.ToInt32(e.Graphics.MeasureString(lines[i], toolTipTitleFont).Height);
                }
                else
                {

                    string str = lines[i];
                    int openingIndex = str.IndexOf(VersionEntry.htmlOpeningStr);
                    int closingIndex = str.IndexOf(VersionEntry.htmlClosingStr);
                    // A line without both markers in that order is drawn whole in the normal
                    // colour by the step below.
                    if (openingIndex >= 0 && closingIndex > openingIndex)
                    {
                        str = str.Substring(0, openingIndex);
                        e.Graphics.DrawString(str, toolTipFont, SystemBrushes.InfoText, x, y);
                        x += Convert.ToInt32(e.Graphics.MeasureString(str, toolTipFont).Width);

                        str = lines[i].Substring(openingIndex + 3
                            , closingIndex - openingIndex - 3);
                        e.Graphics.DrawString(str, toolTipFont, SystemBrushes.ActiveCaption, x, y);
                        x += Convert.ToInt32(e.Graphics.MeasureString(str, toolTipFont).Width);

                        str = lines[i].Substring(closingIndex + 4,
                            lines[i].Length - closingIndex - 4);
                    }
                    if (string.IsNullOrEmpty(str) == false)
                    {
                        e.Graphics.DrawString(str, toolTipFont, SystemBrushes.InfoText, x, y);
                    }
                    // Each line advances y by its own measured height, so lines may differ in
                    // height.
                    y += Convert.ToInt32(e.Graphics.MeasureString(lines[i], toolTipFont).Height);
                }
            }
        }

        /// <summary>
        /// Shows the item details tooltip for the item under the mouse; the text kept in the
        /// tooltip's Tag stops it being shown again while the mouse stays on the same item, and
        /// moving off any item hides it.
        /// </summary>
        private void ListViewMouseMove(object sender, MouseEventArgs e)
        {
            // get item under the mouse
            VersionFile item = listView.GetItemAt(e.X, e.Y) as VersionFile;
            if (null != item)
            {
                Rectangle r = listView.GetItemRect(item.Index);
                string str = item.GetFileInfo(true);
                if (str == MMUtils.GetAsString(listViewToolTip.Tag))
                {
                    return;
                }
                listViewToolTip.Tag = str;
                // The tooltip is placed 20 pixels right of the mouse and three row heights below
                // the item's top, then converted from list to form coordinates since it is shown
                // relative to the form. With r.Y 40 and r.Height 17 this is y 91 in list
                // coordinates.
                Point pt = listView.PointToScreen(new Point(e.X + 20, r.Y + r.Height * 3));
                pt = PointToClient(pt);
                listViewToolTip.Show(str, this, pt);
                return;
            }
            HideListViewToolTip(sender, e);
        }

        /// <summary>
        /// Clearing Tag lets the next hover show the tooltip again even over the same item.
        /// </summary>
        private void HideListViewToolTip(object sender, System.EventArgs e)
        {
            listViewToolTip.Hide(this);
            listViewToolTip.Tag = null;
        }

        /// <summary>
        /// Sizes the owner-drawn tooltip from the text stored in Tag, measured line by line with
        /// the bold title font.
        /// </summary>
        private void ListViewToolTipPopup(object sender, PopupEventArgs e)
        {
            if (listViewToolTip.OwnerDraw && listViewToolTip.Tag is string)
            {
                string[] lines = MMUtils.SplitIntoLines(listViewToolTip.Tag as string);
                e.ToolTipSize = MMUtils.MeasureLines(lines, toolTipTitleFont);
            }
        }

        private void AssemblyVersionTextBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.UpdateControls(sender, e);
        }

        protected override bool AllowDragAndDropFiles()
        {
            return !IsBusy;
        }

        /// <summary>
        /// A single dropped directory is scanned recursively; anything else, including several
        /// directories, is passed path by path to the file scan. Modified is set if any scan
        /// reports a change.
        /// </summary>
        protected override void DoOnDropFiles(string[] args)
        {
            BeginUpdate();
            try
            {
                if (args != null && args.Length > 0)
                {
                    if (args.Length == 1 && Directory.Exists(args[0]))
                    {
                        if (VersionChangerScanThread.StartScanDir(args[0], listView.Items, this, new VersionChangerScanThread.OnScanDir(this.OnScanDirectory)))
                        {
                            Modified = true;
                        }
                    }
                    else
                    {
                        foreach (string arg in args)
                        {
                            if (VersionChangerScanThread.StartScanFile(arg, listView.Items, this))
                            {
                                Modified = true;
                            }
                        }
                    }
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Only exactly one argument is taken as a selection file to open; other argument counts
        /// are ignored.
        /// </summary>
        public override void DoOnCmdLineArgs(string[] args)
        {
            if (args != null && args.Length == 1)
            {
                if (MakeSureChangesNotLost() == false)
                {
                    return;
                }
                OpenProjectFile(args[0]);
            }
        }

        /// <summary>
        /// Returns true when the current selection may be replaced. Cancel, the default button,
        /// returns false; No discards; Yes saves and returns true only if Modified is false
        /// afterwards, so a cancelled Save As keeps the selection.
        /// </summary>
        bool MakeSureChangesNotLost()
        {
            if (Modified)
            {
                DialogResult ret = MessageBox.Show("Do you want to save the current changes?", "Confirm discard current changes", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                if (ret == DialogResult.Cancel)
                {
                    return false;
                }
                else if (ret == DialogResult.No)
                {
                    return true;
                }
                DoSave(this, null);
                return !Modified;
            }
            return true;
        }
    }
}
