using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using AlbeFen;
using MilaVia.Dialogs;
using Xunit;

namespace AimTests
{
    public class GuiTests
    {
        readonly SampleProjects projects = new SampleProjects();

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
            MMApplication app = new MMApplication("Aim", aim.GetName().Version.ToString(), new ResourceManager("MMAim.Resources.Resources", aim), "Translation", args);
            VersionChangerForm form = new VersionChangerForm();
            ExceptionDispatchInfo failure = null;
            form.Shown += delegate
            {
                form.BeginInvoke(new MethodInvoker(delegate
                {
                    try { job(form); }
                    catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
                    WhenShown(IsMessageBox, box => Click(box, "No"));
                    form.Close();
                }));
            };
            app.Run(form);
            if (failure != null)
                failure.Throw();
        }

        /// <summary>
        /// Acts on the next visible form that matches, from a timer of the running message loop
        /// (the only way into a modal dialog's loop).
        /// </summary>
        static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                Form found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (found == null)
                    return;
                timer.Dispose();
                act(found);
            };
            timer.Start();
        }

        static bool IsMessageBox(Form form)
        {
            return form.GetType().Name == "MessageBoxForm";
        }

        static string MessageBoxText(Form box)
        {
            return string.Join("\n", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
        }

        static void Click(Control parent, string text)
        {
            Button button = All(parent).OfType<Button>().First(b => b.Text.Replace("&", "") == text);
            button.PerformClick();
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        static ToolStripMenuItem Menu(VersionChangerForm form, params string[] path)
        {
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
            string notice = null;
            WhenShown(IsMessageBox, box => { notice = MessageBoxText(box); Click(box, "OK"); });
            MMApplication.RunApplication("Aim", typeof(VersionChangerForm), typeof(VersionChangerForm).Assembly, new string[0]);
            Assert.Contains("Aim has expired.", notice);
            Assert.Empty(Application.OpenForms.OfType<VersionChangerForm>());
        }

        [Fact]
        public void WindowOpensWithItsMenusLogPaneAndStatus()
        {
            RunWindow(form =>
            {
                Assert.Equal(new[] { "File", "Action", "Settings", "Help" }, form.MMMenuStrip.Items.OfType<ToolStripMenuItem>().Select(i => i.Text));
                Assert.NotNull(Menu(form, "Settings", "Remember current selection"));
                Assert.NotNull(Menu(form, "Settings", "Create backup files"));
                Assert.NotNull(Menu(form, "Help", "About..."));
                Assert.Equal("Ready", form.StatusBarMessage);
                Assert.Equal("AIM", form.Text);
            });
        }
    }
}
