/*
 * Drives the program's main window through its menus, dialogs, list and log pane from xunit tests,
 * and reruns each test in an application domain of its own through InOwnDomain. RunWindow builds
 * the application object and the window and starts the test's job from a timer once the window has
 * finished showing. It then closes the window and rethrows any failure it captured on the UI
 * thread. Modal dialogs and message boxes are answered by timers that WhenShown registers before
 * the click that opens them, because that click blocks inside the dialog's own message loop.
 * Helpers reach private fields and protected event methods by reflection. The window loads and
 * rewrites the sample project files under projects.Root.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using AlbeFen;
using MilaVia.Classes;
using MilaVia.Dialogs;
using Xunit;

namespace AimTests
{
    /// <summary>
    /// Deriving from MarshalByRefObject makes CreateInstanceAndUnwrap in InOwnDomain return a
    /// proxy, so Run executes in the new domain instead of on a copy in this one.
    /// </summary>
    public class GuiTests : MarshalByRefObject
    {
        /// <summary>
        /// The instance created inside the new domain builds its own sample projects, and the
        /// window works on those. Its constructor then redirects the settings folder for the whole
        /// process, because environment variables are not kept per domain.
        /// </summary>
        readonly SampleProjects projects = new SampleProjects();

        /// <summary>
        /// Runs the calling test again in an application domain of its own and returns true, or,
        /// inside that domain, returns false so the test goes on. Every window's translation walks
        /// the static state, which grows with each window a process has shown; one program run
        /// shows one window, a test run many.
        /// </summary>
        bool InOwnDomain([System.Runtime.CompilerServices.CallerMemberName] string test = null)
        {
            // The new domain is named after the test, so the call made inside it sees its own name
            // and lets the test body run. The first call, in the host domain, sees another name
            // and creates the domain.
            if (AppDomain.CurrentDomain.FriendlyName == test)
                return false;
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            // Copying the base directory and the configuration file lets the new domain resolve
            // the same assemblies and the same application configuration as the test host.
            setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            AppDomain domain = AppDomain.CreateDomain(test, null, setup);
            // Creating the instance inside the domain runs the constructor there, which sets up
            // the sample files and the settings folder before Run starts the test.
            GuiTests inDomain = (GuiTests)domain.CreateInstanceAndUnwrap(GetType().Assembly.FullName, GetType().FullName);
            // Blocks until the test in the other domain finishes. A failure there comes back as
            // the exception that Run throws, so the outer test fails with it.
            inDomain.Run(test);
            return true;
        }

        /// <summary>
        /// Invokes the named public test method on this instance by reflection. A failure inside it
        /// comes back as a plain Exception whose message holds the inner exception's type, message
        /// and stack trace.
        /// </summary>
        public void Run(string test)
        {
            try
            {
                GetType().GetMethod(test).Invoke(this, null);
            }
            catch (TargetInvocationException ex)
            {
                // ex.InnerException is the exception the test itself threw. Its ToString keeps the
                // stack trace that the outer TargetInvocationException would hide.
                throw new Exception(ex.InnerException.ToString());
            }
        }

        public GuiTests()
        {
            // Each test gets its own settings folder (Aim.settings lives under ApplicationData).
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(projects.Root, "config"));
        }

        /// <summary>
        /// Creates what MMApplication.RunApplication creates behind the expiry check, runs the
        /// window and, once it is shown, the job inside its message loop; then closes it,
        /// answering "No" to the question about unsaved changes.
        /// </summary>
        static void RunWindow(Action<VersionChangerForm> job, params string[] args)
        {
            Assembly aim = typeof(VersionChangerForm).Assembly;
            // The arguments reach the application object unchanged. A selection file passed here
            // is opened at start, as the second run in SelectionSavesAndOpensAgainWithItsTitle
            // shows.
            MMApplication app = new MMApplication("Aim", aim.GetName().Version.ToString(), new ResourceManager("MMAim.Resources.Resources", aim), "Translation", args);
            VersionChangerForm form = new VersionChangerForm();
            // The rest of RunApplication's start after its expiry check.
            if (MMWin32.SetProp(form.Handle, "Aim", (int)form.Handle) == 0)
                throw new ApplicationException("Could not set AppID.");
            Application.EnableVisualStyles();
            // ExceptionDispatchInfo keeps the original stack trace of a failure captured inside
            // the message loop, so failure.Throw after app.Run reports it where it happened.
            ExceptionDispatchInfo failure = null;
            Timer answerNo = null;
            // The job starts once OnShown has finished (it adds the Settings items last); the
            // loading it does pumps messages, so an earlier start would run in its middle.
            WhenShown(f => f == form && Field<object>(form, "menuKeepSettings") != null, f =>
            {
                // BeginInvoke posts the job as a message, so it runs after this timer tick has
                // returned instead of inside it.
                form.BeginInvoke(new MethodInvoker(delegate
                {
                    // Catching here keeps an assertion failure out of the message loop, so the
                    // window can still be closed; the failure is rethrown once app.Run returns.
                    try { job(form); }
                    catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
                    // Registered just before Close, so the unsaved-changes question that Close may
                    // raise is answered "No". If no message box appears, the timer keeps polling
                    // until it is disposed after the loop.
                    answerNo = WhenShown(IsMessageBox, box => Click(box, "No"));
                    form.Close();
                    // A window that is still undisposed means Close was cancelled. The loop is
                    // then ended by ExitThread, and unless the job already failed, the failure
                    // reports the last line of the log pane as the likely cause.
                    if (!form.IsDisposed)
                    {
                        if (failure == null)
                            failure = ExceptionDispatchInfo.Capture(new Exception("The window did not close: " + LastLogMessage(form)));
                        Application.ExitThread();
                    }
                }));
            });
            // A window left waiting (an unanswered dialog) fails the test instead of hanging it.
            Timer watchdog = new Timer();
            // One minute in milliseconds: each RunWindow call gets this long before the watchdog
            // gives up.
            watchdog.Interval = 60000;
            watchdog.Tick += delegate
            {
                watchdog.Stop();
                // The message names every open form by type and caption, for example
                // "MessageBoxForm 'Aim'", so the dialog that is still waiting shows in the test
                // output.
                failure = ExceptionDispatchInfo.Capture(new TimeoutException("Still open: " +
                    string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " '" + f.Text + "'"))));
                Application.ExitThread();
            };
            watchdog.Start();
            // Blocks while the window's message loop runs; the job and every WhenShown timer act
            // inside it.
            app.Run(form);
            // Disposing the timers after the loop keeps a watchdog or answer timer that never
            // fired from acting on a later window in the same domain.
            watchdog.Dispose();
            if (answerNo != null)
                answerNo.Dispose();
            if (failure != null)
                failure.Throw();
        }

        /// <summary>
        /// Acts on the next visible form that matches, from a timer of the running message loop
        /// (the only way into a modal dialog's loop).
        /// </summary>
        static Timer WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            // A Windows Forms timer ticks on the UI thread inside whatever loop is pumping
            // messages, including a modal dialog's, which a thread-pool timer could not reach.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // Only visible forms count, and the first match in OpenForms order wins, so a form
                // that is created but not yet shown is left alone.
                Form found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (found == null)
                    return;
                // The timer disposes of itself before acting, so act runs at most once, even when
                // it opens another dialog whose loop would tick the timer again.
                timer.Dispose();
                act(found);
            };
            timer.Start();
            // The caller keeps the timer to dispose of a handler that never matched or, as the
            // update test does, to shorten its interval.
            return timer;
        }

        static bool IsMessageBox(Form form)
        {
            // The form is matched by its type name alone, because the message box type is not
            // referenced here.
            return form.GetType().Name == "MessageBoxForm";
        }

        static string MessageBoxText(Form box)
        {
            // Every private string field of the box is joined, one per line, so Contains finds the
            // question or notice whichever field holds it. The fields come in the order that
            // reflection returns them.
            return string.Join("\n", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
        }

        static void Click(Control parent, string text)
        {
            // Searches the whole control tree and strips '&' mnemonics, so "&No" matches "No".
            // First throws InvalidOperationException when no button matches, which fails the test.
            Button button = All(parent).OfType<Button>().First(b => b.Text.Replace("&", "") == text);
            button.PerformClick();
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            // Depth-first, lazily yielding each control before its children. Enumeration happens
            // while the caller iterates, so it sees the tree as it is at that moment.
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        static ToolStripMenuItem Menu(VersionChangerForm form, params string[] path)
        {
            // The path starts at the window's top menu strip. Each caption is matched with '&'
            // removed, and the search descends into that item's drop-down. For ("Settings",
            // "Mappings...") it finds Settings, then Mappings... among its items; a missing level
            // throws.
            ToolStripItemCollection items = form.MMMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string caption in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == caption);
                items = item.DropDownItems;
            }
            return item;
        }

        [Fact]
        public void GuiStartShowsTheExpiryNoticeAndStops()
        {
            if (InOwnDomain())
                return;
            string notice = null;
            // Registered before RunApplication, which blocks; the timer answers the expiry notice
            // from inside the notice's own loop and keeps its text.
            WhenShown(IsMessageBox, box => { notice = MessageBoxText(box); Click(box, "OK"); });
            // Unlike RunWindow, this goes through the full start, including the expiry check.
            MMApplication.RunApplication("Aim", typeof(VersionChangerForm), typeof(VersionChangerForm).Assembly, new string[0]);
            Assert.Contains("Aim has expired.", notice);
            Assert.Empty(Application.OpenForms.OfType<VersionChangerForm>());
        }

        [Fact]
        public void WindowOpensWithItsMenusLogPaneAndStatus()
        {
            if (InOwnDomain())
                return;
            RunWindow(form =>
            {
                // The top-level menus must come in exactly this order.
                Assert.Equal(new[] { "File", "Action", "Settings", "Help" }, form.MMMenuStrip.Items.OfType<ToolStripMenuItem>().Select(i => i.Text));
                Assert.NotNull(Menu(form, "Settings", "Remember current selection"));
                Assert.NotNull(Menu(form, "Settings", "Create backup files"));
                Assert.NotNull(Menu(form, "Help", "About..."));
                // A caption that begins an existing one is an item of its own.
                Assert.NotSame(Menu(form, "File", "Save selection"), form.MMMenuStrip.AddMenuItem("File|Save", null, null, null));
                Assert.Equal("Ready", form.StatusBarMessage);
                Assert.Equal("AIM", form.Text);
            });
        }

        static T Field<T>(object owner, string name)
        {
            // GetField looks only at the owner's runtime type, so private fields declared in a
            // base class are not found. A wrong name makes GetValue be called on null and throw
            // NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        static void Call(Control control, string method, EventArgs e)
        {
            // The method is looked up on Control, but MethodInfo.Invoke dispatches virtually, so
            // an override of OnDragDrop or OnMouseMove in the form or list runs.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        static void Drop(VersionChangerForm form, params string[] paths)
        {
            // A FileDrop entry holding a string array, so the form's drop handler reads it as a
            // list of paths.
            DataObject data = new DataObject(DataFormats.FileDrop, paths);
            // Calling OnDragDrop directly skips the drag-enter checks; the key state and
            // coordinates are all zero, and every effect is allowed.
            Call(form, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
        }

        static VersionChangerMappingControl Value(VersionChangerForm form, string id)
        {
            // Value controls are found by their Tag, which holds the mapping id. First throws when
            // the id has no control, for example after the mapping is removed.
            return All(form).OfType<VersionChangerMappingControl>().First(c => (string)c.Tag == id);
        }

        static void SetValue(VersionChangerForm form, string id, string value)
        {
            VersionChangerMappingControl control = Value(form, id);
            // The value counts only with the control's check box ticked, so that is set before the
            // text. Single throws unless the control holds exactly one check box.
            control.Controls.OfType<CheckBox>().Single().Checked = true;
            control.Text = value;
        }

        static ListViewItem Item(VersionChangerForm form, string projectFile)
        {
            // Every list item must be a VersionFile or Cast throws. The project is matched by full
            // path, and Single demands exactly one such item.
            return form.listView.Items.Cast<VersionFile>().Single(i => i.projectFileInfo.FullName == projectFile);
        }

        static string LastLogMessage(VersionChangerForm form)
        {
            return All(form).OfType<MMMessagesListView>().Single().GetLastMessage().Message;
        }

        /// <summary>
        /// Types the name into a file dialog and presses its button.
        /// </summary>
        static Timer FileDialog(string fileName, string button)
        {
            // The dialog is found by its type name "DialogForm". The editable combo box, with
            // DropDown style, is the file name field.
            return WhenShown(f => f.GetType().Name == "DialogForm", f =>
            {
                // A null name just presses the button, which is how the folder dialog of the scan
                // is answered with "OK".
                if (fileName != null)
                    All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                Click(f, button);
            });
        }

        [Fact]
        public void NewSelectionShowsOneValueControlPerActivatedMapping()
        {
            if (InOwnDomain())
                return;
            RunWindow(form =>
            {
                form.Mappings.Find("Culture").Activated = false;
                Menu(form, "File", "New selection").PerformClick();
                Assert.Equal(new[] { "FileVersion", "ProductVersion", "Company", "Configuration", "Copyright", "Culture", "Description", "Product", "Title", "Trademark" },
                    All(form).OfType<VersionChangerMappingControl>().Select(c => (string)c.Tag));
                Assert.Equal("AIM", form.Text);
            });
        }

        [Fact]
        public void AddScanAndDropListProjectsAndLogThoseWithoutVersionInformation()
        {
            if (InOwnDomain())
                return;
            string noVersion = Path.Combine(projects.Root, "none", "y.csproj");
            Directory.CreateDirectory(Path.GetDirectoryName(noVersion));
            File.WriteAllText(noVersion, "<Project></Project>");
            RunWindow(form =>
            {
                // The dialog handler must be waiting before the click, because the click only
                // returns after the dialog has closed.
                FileDialog(projects.CsProject, "Open");
                Menu(form, "Action", "Add items...").PerformClick();
                Assert.Single(form.listView.Items);

                // The scan starts in the sample root, so the folder dialog only needs its "OK".
                form.Mappings.VersionChangerRootDir = projects.Root;
                FileDialog(null, "OK");
                Menu(form, "Action", "Scan for items...").PerformClick();
                // Three items: the project without version information under the "none" folder is
                // not listed.
                Assert.Equal(3, form.listView.Items.Count);
                Item(form, projects.VbProject).Checked = true;
                // The first column header shows the checked count against the total.
                Assert.Equal("Checked 1 out of 3 item(s)", form.listView.Columns[0].Text);

                // New selection asks about the unsaved list; "No" discards it.
                WhenShown(IsMessageBox, box => Click(box, "No"));
                Menu(form, "File", "New selection").PerformClick();
                // Of the two dropped files, only the project with version information is listed;
                // the other is reported in the log.
                Drop(form, projects.CppProject, noVersion);
                Assert.Single(form.listView.Items);
                Assert.Equal("Unable to locate version information file", LastLogMessage(form));
            });
        }

        [Fact]
        public void ValueControlSetsItsMappingAndEditsItsFormatWithTheCheckedItemAsExample()
        {
            if (InOwnDomain())
                return;
            RunWindow(form =>
            {
                // Dropping the sample root folder lists the projects found under it.
                Drop(form, projects.Root);
                Item(form, projects.CppProject).Checked = true;
                SetValue(form, "FileVersion", "3.0.0.0");
                Assert.True(form.Mappings.Find("FileVersion").Enabled);
                Assert.Equal("3.0.0.0", form.Mappings.Find("FileVersion").Value);

                string preview = null;
                WhenShown(f => f is MMTextBoxFormaterForm, f =>
                {
                    // The format editor opens with the control's current value.
                    Assert.Equal("3.0.0.0", ((MMTextBoxFormaterForm)f).TextBox.Text);
                    ((MMTextBoxFormaterForm)f).TextBox.Text = "[%ProductVersion%]";
                    // The preview shows the format applied to the checked C++ project: its
                    // ProductVersion, 1.0.0.1.
                    preview = All(f).OfType<Label>().Single().Text;
                    Click(f, "OK");
                });
                // The "..." button opens the modal editor handled above, so this line returns only
                // after "OK".
                Click(Value(form, "FileVersion"), "...");
                Assert.Equal("1.0.0.1", preview);
                Assert.Equal("[%ProductVersion%]", form.Mappings.Find("FileVersion").Value);
            });
        }

        [Fact]
        public void HoveringAnItemShowsItsVersionLinesWithTheNewValues()
        {
            if (InOwnDomain())
                return;
            RunWindow(form =>
            {
                Drop(form, projects.Root);
                ListViewItem item = Item(form, projects.CsProject);
                item.Checked = true;
                SetValue(form, "FileVersion", "2.0.0.0");
                SetValue(form, "Company", "ACME");
                // Turning on missing entries makes the tip show the Company line, which the file
                // lacks, as an added line.
                Menu(form, "Settings", "Add all missing entries").PerformClick();
                System.Drawing.Rectangle r = form.listView.GetItemRect(item.Index);
                // A point 5 by 2 pixels inside the item's rectangle puts the mouse over that item.
                Call(form.listView, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, r.X + 5, r.Y + 2, 0));
                // The tip's text is kept in the ToolTip's Tag, read from the form's private field.
                string tip = (string)Field<ToolTip>(form, "listViewToolTip").Tag;
                Assert.StartsWith(projects.CsInfo, tip);
                // Only the changed value is underlined, while the added Company line at 340 is
                // underlined as a whole.
                Assert.Contains("[assembly: AssemblyFileVersion<u>(\"2.0.0.0\")</u>]", tip);
                Assert.Contains("<u>[assembly: AssemblyCompany(\"ACME\")]</u>", tip);
            });
        }

        [Fact]
        public void UpdateRewritesCheckedProjectsWithBackupsReadOnlyRuleAndMissingEntries()
        {
            if (InOwnDomain())
                return;
            string vbBefore = File.ReadAllText(projects.VbInfo);
            string rcBefore = File.ReadAllText(projects.Rc);
            // The VB file is made read-only before the run; the finally block clears the attribute
            // again, so later cleanup and tests can write the file.
            File.SetAttributes(projects.VbInfo, FileAttributes.ReadOnly);
            try
            {
                RunWindow(form =>
                {
                    Drop(form, projects.Root);
                    Item(form, projects.CsProject).Checked = true;
                    Item(form, projects.VbProject).Checked = true;
                    SetValue(form, "FileVersion", "4.0.0.0");
                    Menu(form, "Settings", "Create backup files").PerformClick();
                    Menu(form, "Action", "Update checked items...").PerformClick();
                    Assert.Contains("AssemblyFileVersion(\"4.0.0.0\")", File.ReadAllText(projects.CsInfo));
                    // The backup keeps the content from before the update.
                    Assert.Contains("AssemblyFileVersion(\"1.0.0.0\")", File.ReadAllText(projects.CsInfo + ".bak"));
                    // With the default settings the read-only VB file is left untouched. The
                    // resource file is unchanged because the C++ project is not checked yet.
                    Assert.Equal(vbBefore, File.ReadAllText(projects.VbInfo));
                    Assert.Equal(rcBefore, File.ReadAllText(projects.Rc));

                    Menu(form, "Settings", "Modify read only files").PerformClick();
                    Menu(form, "Action", "Update checked items...").PerformClick();
                    // Allowing read-only files is not enough here: the VB file lacks the entry, so
                    // it changes only once missing entries are added at 370.
                    Assert.Equal(vbBefore, File.ReadAllText(projects.VbInfo));
                    Menu(form, "Settings", "Add all missing entries").PerformClick();
                    Menu(form, "Action", "Update checked items...").PerformClick();
                    Assert.Contains("<Assembly: AssemblyFileVersion(\"4.0.0.0\")>", File.ReadAllText(projects.VbInfo));
                    // The rewrite keeps the read-only attribute.
                    Assert.True(File.GetAttributes(projects.VbInfo).HasFlag(FileAttributes.ReadOnly));

                    // Cancel in the wait dialog stops the update before the next project.
                    Item(form, projects.CppProject).Checked = true;
                    // The check box is already ticked from SetValue, so changing the text alone
                    // sets the new value.
                    Value(form, "FileVersion").Text = "5.0.0.0";
                    Timer cancel = WhenShown(f => f is MMPleaseWaitDialog, f => Click(f, "Cancel"));
                    // A 1 ms interval lets the cancel reach the wait dialog as early as possible.
                    cancel.Interval = 1;
                    Menu(form, "Action", "Update checked items...").PerformClick();
                    cancel.Dispose();
                    // Cancel leaves at least one file updated but not all three; which ones
                    // depends on timing, hence the range.
                    Assert.InRange(new[] { projects.CsInfo, projects.VbInfo, projects.Rc }.Count(f => File.ReadAllText(f).Contains("5.0.0.0")), 1, 2);
                });
            }
            finally
            {
                File.SetAttributes(projects.VbInfo, FileAttributes.Normal);
            }
        }

        [Fact]
        public void SelectionSavesAndOpensAgainWithItsTitle()
        {
            if (InOwnDomain())
                return;
            string selection = Path.Combine(projects.Root, "s.aimsel");
            RunWindow(form =>
            {
                Drop(form, projects.Root);
                Item(form, projects.CsProject).Checked = true;
                SetValue(form, "FileVersion", "6.0.0.0");
                Menu(form, "Settings", "Create backup files").PerformClick();
                FileDialog(selection, "Save");
                Menu(form, "File", "Save selection as...").PerformClick();
                // After saving, the title names the selection file.
                Assert.Equal("AIM: 's.aimsel'", form.Text);
                Value(form, "FileVersion").Text = "6.0.0.1";
                // The trailing '*' marks unsaved changes; Save selection clears it again at 408.
                Assert.Equal("AIM: 's.aimsel'*", form.Text);
                Menu(form, "File", "Save selection").PerformClick();
                Assert.Equal("AIM: 's.aimsel'", form.Text);
            });
            // A new window started with the selection file as argument restores the values, the
            // three items, the one checked item and the backup setting.
            RunWindow(form =>
            {
                Assert.Equal("AIM: 's.aimsel'", form.Text);
                Assert.Equal("6.0.0.1", Value(form, "FileVersion").Text);
                Assert.Equal(3, form.listView.Items.Count);
                Assert.True(Item(form, projects.CsProject).Checked);
                Assert.Single(form.listView.CheckedItems);
                Assert.True(Menu(form, "Settings", "Create backup files").Checked);
            }, selection);
            // The third start restores the remembered session. Opening the file therefore first
            // asks about unsaved changes.
            RunWindow(form =>
            {
                // The session remembered from the last run counts as unsaved.
                WhenShown(IsMessageBox, box => Click(box, "No"));
                FileDialog(selection, "Open");
                Menu(form, "File", "Open selection...").PerformClick();
                Assert.Equal("AIM: 's.aimsel'", form.Text);
                Assert.Equal("6.0.0.1", Value(form, "FileVersion").Text);
            });
        }

        [Fact]
        public void MappingsDialogValidatesRowsAddsAMappingAndResets()
        {
            if (InOwnDomain())
                return;
            RunWindow(form =>
            {
                WhenShown(f => f is VersionChangerMappingsForm, f =>
                {
                    // Rows are named by column prefix and row index: Id0, cs0, vb0 and cp0 for the
                    // first row.
                    Func<string, MMTextBox> row = name => All(f).OfType<MMTextBox>().Single(c => c.Name == name);
                    Button ok = All(f).OfType<Button>().Single(b => b.Text == "OK");
                    Assert.Equal(new[] { "FileVersion", "AssemblyFileVersion", "AssemblyFileVersion", "FileVersion" },
                        new[] { row("Id0").Text, row("cs0").Text, row("vb0").Text, row("cp0").Text });
                    Assert.True(ok.Enabled);
                    // Each of these ids disables OK; "ProductVersion" repeats the id of another
                    // row.
                    foreach (string wrong in new[] { "ProductVersion", "yyyy", "PATH", "", "1st" })
                    {
                        row("Id0").Text = wrong;
                        Assert.False(ok.Enabled, wrong);
                    }
                    row("Id0").Text = "FileVersion";
                    row("cs0").Text = "Bogus";
                    Assert.False(ok.Enabled);
                    // Reset restores the default rows, which makes the form valid again.
                    Click(f, "Reset to default");
                    Assert.Equal("AssemblyFileVersion", row("cs0").Text);
                    Assert.True(ok.Enabled);
                    ((MMCheckBoxTextBox)row("Id10")).Checked = true;
                    row("Id10").Text = "Build";
                    row("cs10").Text = "AssemblyTitle";
                    Assert.NotNull(row("Id11"));
                    Click(f, "OK");
                });
                Menu(form, "Settings", "Mappings...").PerformClick();
                // After OK the new mapping is part of the form's mappings and gets a value control
                // of its own at 464.
                Assert.Equal("AssemblyTitle", form.Mappings.Find("Build").CsharpEntry.mask);
                Assert.NotNull(Value(form, "Build"));
            });
        }

        [Fact]
        public void RememberedSessionIsRestoredOnTheNextStart()
        {
            if (InOwnDomain())
                return;
            RunWindow(form =>
            {
                // Remembering the selection is on by default, so the second run restores the
                // dropped projects and the value.
                Assert.True(Menu(form, "Settings", "Remember current selection").Checked);
                Drop(form, projects.Root);
                SetValue(form, "FileVersion", "6.1.0.0");
            });
            RunWindow(form =>
            {
                Assert.Equal(3, form.listView.Items.Count);
                Assert.Equal("6.1.0.0", Value(form, "FileVersion").Text);
                Menu(form, "Settings", "Remember current selection").PerformClick();
                Assert.False(Menu(form, "Settings", "Remember current selection").Checked);
            });
            // With remembering turned off in the second run, the third start opens empty.
            RunWindow(form => Assert.Empty(form.listView.Items));
        }

        [Fact]
        public void HelpShowsInstructionsAndAbout()
        {
            if (InOwnDomain())
                return;
            // The instructions are read beside the running program: here that is the test host.
            string besideProgram = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "aim.rtf");
            // The file is copied only when it is missing, and the finally block deletes only what
            // was copied.
            bool copied = !File.Exists(besideProgram);
            if (copied)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aim.rtf"), besideProgram);
            try
            {
                ShowInstructionsAndAbout();
            }
            finally
            {
                if (copied)
                    File.Delete(besideProgram);
            }
        }

        void ShowInstructionsAndAbout()
        {
            RunWindow(form =>
            {
                Menu(form, "Help", "Instructions...").PerformClick();
                // The instructions dialog is modeless: it is already in OpenForms when the click
                // returns.
                MMInstructionsDialog instructions = Application.OpenForms.OfType<MMInstructionsDialog>().Single();
                Assert.Contains("Application Information Manager", All(instructions).OfType<RichTextBox>().Single().Text);
                instructions.Close();
                string about = null;
                // The texts of all controls are joined with '|', so "|AIM|" at 521 matches a
                // control whose text is exactly AIM, with controls on both sides of it.
                WhenShown(f => f is MMAboutDialog, f => { about = string.Join("|", All(f).Select(c => c.Text)); Click(f, "OK"); });
                Menu(form, "Help", "About...").PerformClick();
                Assert.Contains("|AIM|", about);
                Assert.Contains(typeof(VersionChangerForm).Assembly.GetName().Version.ToString(), about);
                Assert.Contains(MilaVia.Types.MMConst.MME_x_p_Dt.ToShortDateString(), about);
            });
        }

        [Fact]
        public void ContextMenuLogPaneAndClosingWithUnsavedChanges()
        {
            if (InOwnDomain())
                return;
            RunWindow(form =>
            {
                Drop(form, projects.Root);
                ToolStripItemCollection context = form.listView.ContextMenuStrip.Items;
                context.OfType<ToolStripMenuItem>().Single(i => i.Text == "Select all").PerformClick();
                Assert.Equal(3, form.listView.SelectedItems.Count);
                // With the first of the three items deselected, removing takes the other two and
                // leaves one.
                form.listView.Items[0].Selected = false;
                context.OfType<ToolStripMenuItem>().Single(i => i.Text == "Remove item(s)").PerformClick();
                Assert.Single(form.listView.Items);

                MMMessagesListView log = All(form).OfType<MMMessagesListView>().Single();
                // Logged through the application object, the line appears in the window's log
                // pane.
                MMApplication.DoAddLogMessage("Test", "a logged line", MilaVia.Types.MMLogMessageType.Info);
                log.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Copy all rows").PerformClick();
                Assert.Contains("a logged line", Clipboard.GetText());
                log.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Clear").PerformClick();
                // Clear empties the virtual list. Adding a line after it must keep the pane's
                // three columns.
                Assert.Equal(0, log.VirtualListSize);
                log.Clear();
                MMApplication.DoAddLogMessage("Test", "after clear", MilaVia.Types.MMLogMessageType.Info);
                Assert.Equal(3, log.Columns.Count);

                string question = null;
                // "Cancel" on the unsaved-changes question stops the close, so the window stays
                // visible; RunWindow's own close later answers "No".
                WhenShown(IsMessageBox, box => { question = MessageBoxText(box); Click(box, "Cancel"); });
                form.Close();
                Assert.Contains("Do you want to save the current changes?", question);
                Assert.True(form.Visible);
            });
        }

        class NoStatusBarForm : MMMainForm
        {
            /// <summary>
            /// Turning off the status bar exercises the main form's layout without it.
            /// </summary>
            protected override bool IsStatusBarVisible() { return false; }
        }

        [Fact]
        public void MainFormWithoutStatusBarShows()
        {
            if (InOwnDomain())
                return;
            // The application object is created before the form. Its resources supply only the
            // translation table of TranslationResources.
            MMApplication app = new MMApplication("AimTests", "1.0", new TranslationResources(), "Translation", new string[0]);
            Exception failure = null;
            // Exceptions thrown by event handlers while DoEvents pumps messages go to
            // ThreadException instead of escaping, so they are collected and asserted.
            Application.ThreadException += (sender, e) => failure = e.Exception;
            using (NoStatusBarForm form = new NoStatusBarForm())
            {
                form.Width = 800;
                form.Show();
                // DoEvents processes the pending show and layout messages, where a failure would
                // surface.
                Application.DoEvents();
                Assert.Null(failure);
            }
        }

        class TranslationResources : ResourceManager
        {
            public override object GetObject(string name)
            {
                // Only the "Translation" name yields text: an XML table with one Text element per
                // entry and one child element per language. English and Deutsch become
                // app.Languages in that order.
                return name != "Translation" ? null :
                    "<Translation><Text><Value>Hello</Value><English>Hello</English><Deutsch>Hallo</Deutsch></Text>" +
                    "<Text><Value>Tip</Value><English>Tip</English><Deutsch>Hinweis</Deutsch></Text></Translation>";
            }
        }

        [Fact]
        public void TranslationSwitchesOpenFormsAndListsItsTexts()
        {
            if (InOwnDomain())
                return;
            MMApplication app = new MMApplication("AimTests", "1.0", new TranslationResources(), "Translation", new string[0]);
            Assert.Equal(new[] { "English", "Deutsch" }, app.Languages);
            using (Form form = new Form())
            {
                Button button = new Button();
                button.Text = "Hello";
                ToolStrip strip = new ToolStrip();
                ToolStripButton tool = new ToolStripButton("x");
                tool.ToolTipText = "Tip";
                strip.Items.Add(tool);
                form.Controls.Add(button);
                form.Controls.Add(strip);
                form.Show();
                // Switching the language retranslates the controls of open forms and the tool tips
                // of their tool strip items.
                app.Language = "Deutsch";
                Assert.Equal("Deutsch", app.Language);
                Assert.Equal(new[] { "Hallo", "Hinweis" }, new[] { button.Text, tool.ToolTipText });
                app.Language = "English";
                Assert.Equal("Hello", button.Text);

                DataTable texts = null;
                // The translation form is modal. The handler reads its table, cancels it and
                // answers the message box that the cancel raises.
                WhenShown(f => f is MMTranslationForm, f =>
                {
                    texts = ((MMTranslationForm)f).Translation;
                    WhenShown(IsMessageBox, box => Click(box, "OK"));
                    Click(f, "Cancel");
                });
                app.ShowTranslationForm();
                Assert.Contains("Hello", texts.Rows.Cast<DataRow>().Select(r => r[0]));
                // Include takes true or false only.
                Assert.ThrowsAny<ArgumentException>(() => texts.Rows[0]["Include"] = "yes");
            }
        }
    }
}
