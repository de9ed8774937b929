/*
 * Exercises library pieces on their own: an embedded HTTP server over raw sockets, a wizard
 * dialog, composite input controls, a sortable list view, grouped radio buttons with menu items, a
 * file-backed settings store, string formatters, version comparison and image size rotation. Each
 * test builds what it needs and checks the results directly, without the program's main window.
 * The web server is configured through static members, so its test sets the port and callbacks
 * before starting it and stops it in a finally block. The wizard test acts from a Windows Forms
 * timer because ShowDialog blocks in its own loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MilaVia.Classes;
using MilaVia.Dialogs;
using MilaVia.Types;
using Xunit;

namespace AimTests
{
    public class LibraryJobsTests
    {
        /// <summary>
        /// Sends the request, each piece after a pause, and reads the reply.
        /// </summary>
        static string Request(int port, params string[] pieces)
        {
            // Connects over loopback to the given port; the test picks that port before starting
            // the server.
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                // A request the server does not answer fails instead of waiting for ever.
                client.ReceiveTimeout = 10000;
                foreach (string piece in pieces)
                {
                    byte[] data = Encoding.UTF8.GetBytes(piece);
                    client.GetStream().Write(data, 0, data.Length);
                    // The 200 ms pause lets each piece arrive at the server separately, as with a
                    // body sent after its headers.
                    Thread.Sleep(200);
                }
                // ReadToEnd returns only when the server closes the connection, so each request
                // also checks that the server closes it. The receive timeout turns a hang into an
                // IOException.
                return new StreamReader(client.GetStream()).ReadToEnd();
            }
        }

        [Fact]
        public void WebInterfaceHandsGetAndPostDataToThePageAndStops()
        {
            // Port 0 lets the system pick a free port. The probe is stopped at once so the server
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            List<string> received = new List<string>();
            // These members are static, so the settings hold for the server started below.
            MMWebInterface.HttpPort = port;
            MMWebInterface.SetWebPageData = delegate (string page, MMWebInterface.HttpParameters parameters)
            {
                // Records the page name and its decoded parameters as "page:name=value,...".
                received.Add(page + ":" + string.Join(",", parameters.Select(p => p.ParameterName + "=" + p.ParameterValue)));
                return true;
            };
            MMWebInterface.GetRequestedWebPage = delegate (string page, StringBuilder sb) { sb.Append("<p>page " + page + "</p>"); return true; };
            // Setting HttpStarted starts the server; the 500 ms sleep at 689 gives it time to
            // listen.
            MMWebInterface.HttpStarted = true;
            try
            {
                Thread.Sleep(500);
                // Parameters arrive decoded: "x%20y" becomes "x y" and "%C3%A9" is the UTF-8
                // encoding of é.
                string answer = Request(port, "GET /page?a=1&b=x%20y&c=%C3%A9 HTTP/1.1\r\nHost: localhost\r\n\r\n");
                Assert.StartsWith("HTTP/1.1 200 OK\r\n", answer);
                Assert.Contains("<p>page page</p>", answer);
                // A form post as curl sends it: the request line, a few header lines, a blank line, the body.
                Request(port, "POST /form HTTP/1.1\r\nHost: localhost\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: 9\r\n\r\nc=3&d=z+w");
                // The body in a packet of its own.
                Request(port, "POST /late HTTP/1.1\r\nHost: localhost\r\nContent-Length: 3\r\n\r\n", "e=5");
                // A '?' in a header is no query.
                Assert.Contains("<p>page plain</p>", Request(port, "GET /plain HTTP/1.1\r\nReferer: http://localhost/page?a=1\r\n\r\n"));
                // Ordinal: the default comparison would pass trailing '\0' characters.
                Assert.Equal(new[] { "page:a=1,b=x y,c=\u00e9", "form:c=3,d=z w", "late:e=5" }, received, StringComparer.Ordinal);
                // A request that cannot be read is logged and its connection closed.
                Assert.Equal("", Request(port, "nonsense\r\n\r\n"));

                // Stopped and started again at once, one server answers and then stops.
                MMWebInterface.HttpStarted = false;
                // A stop followed at once by a start must leave exactly one listening server.
                MMWebInterface.HttpStarted = true;
                Thread.Sleep(500);
                Assert.Contains("<p>page again</p>", Request(port, "GET /again HTTP/1.1\r\n\r\n"));
            }
            finally
            {
                MMWebInterface.HttpStarted = false;
            }
            Assert.False(MMWebInterface.HttpStarted);
            // Once stopped, nothing listens on the port, so the connection is refused.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
        }

        class Wizard : MMWizzardDialog
        {
            public Wizard()
            {
                // Three tab pages make three steps, indexed 0 to 2 by Step.
                for (int i = 1; i <= 3; i++)
                    tabControl.TabPages.Add(new TabPage("Step " + i));
            }

            public int Step { get { return tabControl.SelectedIndex; } }
        }

        [Fact]
        public void WizardMovesThroughItsStepsAndFinishesWithOk()
        {
            using (Wizard wizard = new Wizard())
            {
                List<string> seen = new List<string>();
                Action<Form> record = f =>
                {
                    Button back = f.Controls.Find("prevButton", true).OfType<Button>().Single();
                    Button next = f.Controls.Find("nextButton", true).OfType<Button>().Single();
                    seen.Add(wizard.Step + ":" + back.Visible + ":" + next.Text);
                };
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    // The timer stops itself first, so these clicks run once inside the dialog's
                    // modal loop.
                    timer.Stop();
                    Button next = wizard.Controls.Find("nextButton", true).OfType<Button>().Single();
                    Button back = wizard.Controls.Find("prevButton", true).OfType<Button>().Single();
                    record(wizard);
                    next.PerformClick();
                    record(wizard);
                    back.PerformClick();
                    record(wizard);
                    next.PerformClick();
                    next.PerformClick();
                    record(wizard);
                    // The last click is Finish at step 2, which closes the dialog with OK.
                    next.PerformClick();
                };
                timer.Start();
                Assert.Equal(DialogResult.OK, wizard.ShowDialog());
                // Steps, traced: step 0 hides Back; Next moves to 1 and shows it; Back returns to
                // 0; two clicks on Next reach 2, where Next reads "Finish".
                Assert.Equal(new[] { "0:False:Next >", "1:True:Next >", "0:False:Next >", "2:True:Finish" }, seen);
            }
        }

        [Fact]
        public void ControlsKeepTextReadOnlyAndErrorAndRaiseTheirEvents()
        {
            using (Form form = new Form())
            {
                MMComboBox combo = new MMComboBox();
                MMCheckBoxTextBox checkText = new MMCheckBoxTextBox();
                MMLabelNumericUpDownLabel number = new MMLabelNumericUpDownLabel();
                form.Controls.AddRange(new Control[] { combo, checkText, number });
                form.Show();
                int changes = 0;
                combo.TextChanged += delegate { changes++; };
                checkText.TextChanged += delegate { changes++; };
                checkText.CheckedChanged += delegate (object sender, EventArgs e) { Assert.Same(checkText, sender); changes++; };
                number.ValueChanged += delegate { changes++; };
                combo.Text = "a";
                checkText.Text = "b";
                checkText.Checked = true;
                // Three changes: the combo text, the check box text and the checked state.
                Assert.Equal(3, changes);
                Assert.Equal("b", ((IMMControl)checkText).Text);

                checkText.Error = null;
                int fullWidth = checkText.Controls.OfType<TextBox>().Single().Width;
                // An error message narrows the inner text box to make room; clearing it restores
                // the full width.
                checkText.Error = "wrong";
                Assert.True(checkText.Controls.OfType<TextBox>().Single().Width < fullWidth);
                checkText.Error = null;
                Assert.Equal(fullWidth, checkText.Controls.OfType<TextBox>().Single().Width);
                checkText.ReadOnly = true;
                Assert.True(checkText.Controls.OfType<TextBox>().Single().ReadOnly);
                combo.ReadOnly = true;
                // Read-only on the combo disables its inner ComboBox.
                Assert.False(combo.Controls.OfType<ComboBox>().Single().Enabled);

                number.Minimum = 1;
                number.Maximum = 10;
                number.Prefix = "every";
                number.Postfix = "days";
                changes = 0;
                number.Value = 7;
                Assert.Equal(1, changes);
                Assert.Equal(7, number.Value);
                Assert.Equal(new[] { "every", "days" }, new[] { number.Prefix, number.Postfix });
                // 11 is above the maximum of 10 and is rejected.
                Assert.ThrowsAny<ArgumentException>(() => number.Value = 11);
            }
        }

        [Fact]
        public void ListViewSortsByTheClickedColumnAndReversesOnASecondClick()
        {
            using (Form form = new Form())
            {
                MMListView list = new MMListView();
                list.View = View.Details;
                list.Columns.Add("Name");
                list.Columns.Add("Size");
                foreach (string[] row in new[] { new[] { "b", "1" }, new[] { "c", "3" }, new[] { "a", "2" } })
                    list.Items.Add(new ListViewItem(row));
                form.Controls.Add(list);
                form.Show();
                Func<string> order = () => string.Concat(list.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Setting SortIndex sorts by column 0 ascending: a, b, c.
                list.SortIndex = 0;
                Assert.Equal("abc", order());
                typeof(ListView).GetMethod("OnColumnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(list, new object[] { new ColumnClickEventArgs(0) });
                // A click on the sorted column reverses the order.
                Assert.Equal("cba", order());
                typeof(ListView).GetMethod("OnColumnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(list, new object[] { new ColumnClickEventArgs(1) });
                // Switching to column 1 keeps the descending direction: sizes 3, 2, 1 give c, a,
                // b.
                Assert.Equal("cab", order());
            }
        }

        [Fact]
        public void GuiItemsKeepRadioButtonsAndMenuItemsOfOneGroupInStep()
        {
            using (Form form = new Form())
            {
                MMGuiItems items = new MMGuiItems();
                MMGuiItem first = new MMGuiItem(form, "First");
                MMGuiItem second = new MMGuiItem(form, "Second");
                items.Add(first);
                items.Add(second);
                ToolStripMenuItem menu = new ToolStripMenuItem("Choice");
                items.CreateRadioButtons(form);
                items.AttachToMenu(menu);
                int changed = 0;
                // Counts state changes from here on.
                items.OnStateChanged += delegate { changed++; };
                form.Show();

                items.Selected = first;
                Assert.True(first.RadioButtonControl.Checked);
                Assert.True(((ToolStripMenuItem)menu.DropDownItems[0]).Checked);
                second.RadioButtonControl.Checked = true;
                Assert.Same(second, items.Selected);
                Assert.False(((ToolStripMenuItem)menu.DropDownItems[0]).Checked);
                Assert.True(((ToolStripMenuItem)menu.DropDownItems[1]).Checked);
                menu.DropDownItems[0].PerformClick();
                Assert.Same(first, items.Selected);
                Assert.False(second.RadioButtonControl.Checked);
                // Three changes: setting Selected, checking the second radio button and clicking
                // the first menu entry.
                Assert.Equal(3, changed);
                // Clicking the checked entry takes its check, and the selection with it.
                menu.DropDownItems[0].PerformClick();
                Assert.False(((ToolStripMenuItem)menu.DropDownItems[0]).Checked);
                Assert.Null(items.Selected);
            }
        }

        [Fact]
        public void SettingsHolderRoundTripsEveryTypedValueThroughItsFile()
        {
            // A new file name in the temp folder, so earlier runs leave no values behind.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".settings");
            DateTime when = new DateTime(2026, 12, 13, 10, 30, 0);
            DataTable table = new DataTable("Rows");
            table.Columns.Add("Name");
            table.Rows.Add("one");
            IMMSettingsHolder settings = new MMSettingsHolder(file);
            // The prefix applies to every key that follows, and the reader at 901 must set it too.
            settings.KeyPrefix = "Plug";
            settings.SetStringValue("K", "s", "text");
            settings.SetDateTimeValue("K", "d", when);
            settings.SetDateTimeTableValue("K", "dt", new[] { when });
            settings.SetBoolValue("K", "b", true);
            // A null bool is stored as no value, so reading it with the default true gives true.
            settings.SetBoolValue("K", "nb", (bool?)null);
            settings.SetIntValue("K", "i", 42);
            settings.SetLongValue("K", "l", 1L << 40);
            settings.SetStringTableValue("K", "st", new[] { "a", "b" });
            settings.SetStringListValue("K", "sl", new List<string> { "c" });
            settings.SetIntTableValue("K", "it", new[] { 1, 2 });
            settings.SetDataTableValue("K", "t", table);
            settings.SetPasswordValue("K", "p", "pw");
            settings.SetColor("K", "c", Color.Red);
            settings.SetObjectValue("K", "o", 5);
            settings.SetStringValue("Gone", "x", "y");
            settings.SetStringValue("K", "removed", "z");
            // Setting null removes the value, so reading it at 918 gives the default.
            settings.SetStringValue("K", "removed", null);
            Assert.True(settings.TestWrite("K", "probe", "1"));
            // Deleting takes the prefix and is written at once.
            settings.DeleteKey("Gone");

            // A second holder on the same file proves that the values reached the file.
            IMMSettingsHolder loaded = new MMSettingsHolder(file);
            loaded.KeyPrefix = "Plug";
            Assert.Equal("text", loaded.GetStringValue("K", "s", null));
            Assert.Equal(when, loaded.GetDateTimeValue("K", "d", DateTime.MinValue));
            Assert.Equal(new[] { when }, loaded.GetDateTimeTableValue("K", "dt", null));
            Assert.True(loaded.GetBoolValue("K", "b", false));
            Assert.True(loaded.GetBoolValue("K", "nb", true));
            Assert.Equal(42, loaded.GetIntValue("K", "i", 0));
            Assert.Equal(1L << 40, loaded.GetLongValue("K", "l", 0));
            Assert.Equal(new[] { "a", "b" }, loaded.GetStringTableValue("K", "st", null));
            Assert.Equal(new[] { "c" }, loaded.GetStringListValue("K", "sl", new List<string>()));
            Assert.Equal(new[] { 1, 2 }, loaded.GetIntTableValue("K", "it", null));
            // table.Clone gives a default with the same columns but no rows.
            Assert.Equal("one", loaded.GetDataTableValue("K", "t", table.Clone()).Rows[0]["Name"]);
            Assert.Equal("pw", loaded.GetPasswordValue("K", "p", null));
            // Compared by ARGB, because a Color read back by value does not equal the named
            // Color.Red.
            Assert.Equal(Color.Red.ToArgb(), loaded.GetColor("K", "c", Color.Blue).ToArgb());
            Assert.Equal(5, loaded.GetObjectValue("K", "o", 0));
            // A missing key returns the given default object itself.
            Assert.Equal(new[] { "kept" }, (List<string>)loaded.GetObjectValue("K", "none", new List<string> { "kept" }));
            Assert.Equal("default", loaded.GetStringValue("Gone", "x", "default"));
            Assert.Equal("default", loaded.GetStringValue("K", "removed", "default"));
            // The password is not stored as plain text between tags.
            Assert.DoesNotContain(">pw<", File.ReadAllText(file));

            // Properties round-trip; a read-only one and one of another type are left as they are.
            Holder saved = new Holder { Name = "n", Count = 3 };
            MMSettingsHolder.SaveProperites("P", saved, settings);
            Holder restored = new Holder();
            MMSettingsHolder.LoadProperites("P", restored, settings);
            Assert.Equal("n", restored.Name);
            Assert.Equal(3, restored.Count);
            Assert.Equal(new DateTime(2000, 1, 1), restored.Stamp);
        }

        public class Holder
        {
            public string Name { get; set; } = "";
            public int Count { get; set; }
            /// <summary>
            /// Has only a getter, so loading cannot set it.
            /// </summary>
            public string Fixed { get { return "fixed"; } }
            public DateTime Stamp { get; set; } = new DateTime(2000, 1, 1);
        }

        [Fact]
        public void ATextFileIsAWrongSettingsFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "not settings");
            // A file that is not a settings file makes the constructor throw.
            Exception error = Assert.ThrowsAny<Exception>(() => new MMSettingsHolder(file));
            Assert.StartsWith("Wrong settings file!", error.Message);
        }

        [Fact]
        public void FormatStringResolvesNestedParametersKeepsUnknownOnesAndReplaces()
        {
            MMStringFormaters formaters = new MMStringFormaters();
            formaters.Add(new MMStringFormater("MAJOR", "", delegate { return "1"; }));
            formaters.Add(new MMStringFormater("VERSION", "", delegate { return "[%MAJOR%].0"; }));
            // Nested values resolve: [%VERSION%] gives [%MAJOR%].0, which gives 1.0. The unknown
            // [%NONE%] stays as written.
            Assert.Equal("v1.0 [%NONE%]", formaters.FormatString("v[%VERSION%] [%NONE%]", null));
            // replace(1,one) swaps the value 1 for "one"; at 956, with no match, the value stays
            // as it is.
            Assert.Equal("one", formaters.FormatString("[%MAJOR;replace(1,one)%]", null));
            Assert.Equal("1", formaters.FormatString("[%MAJOR;replace(2,two)%]", null));
        }

        [Fact]
        public void ParseStringSkipsIgnoredTextAndOptionalParameters()
        {
            MMStringFormaters formaters = new MMStringFormaters();
            // Parsing uses the strip functions: CODE takes three letters, NUM two digits.
            formaters.Add(new MMStringFormater("CODE", "", null, MMStringFormaters.Strip3LetterCode));
            formaters.Add(new MMStringFormater("NUM", "", null, MMStringFormaters.Strip2DigitValue));
            string format = "[%IGNORE%]ID:\n[%CODE%]-[%OPTIONAL%][%NUM%]";
            string error;
            Func<IList<MMStringFormaterValue>, string> text = values => string.Join(",", values.Select(v => v.parameterName + "=" + v.parameterValue));
            // "noise " is skipped as ignored text, then CODE takes ABC, the '-' matches and NUM
            // takes 42; at 969, OPTIONAL lets NUM be missing.
            Assert.Equal("CODE=ABC,NUM=42", text(formaters.ParseString(format, "noise ID:ABC-42", out error)));
            Assert.Equal("CODE=ABC", text(formaters.ParseString(format, "ID:ABC-", out error)));
            // A missing marker returns null, and the error names the marker.
            Assert.Null(formaters.ParseString(format, "no marker", out error));
            Assert.Contains("'ID:' not found", error);
            // "12" has no three-letter code, so the error names CODE.
            Assert.Null(formaters.ParseString("[%CODE%]", "12", out error));
            Assert.Contains("CODE", error);
            // The input ends before the literal "-x" is matched.
            Assert.Null(formaters.ParseString("[%CODE%]-x", "ABC", out error));
            Assert.Contains("ended before", error);
        }

        [Fact]
        public void VersionsCompareByNumberAndNeedFourParts()
        {
            // Parts are compared as numbers: 10 is above 9, though "1.10" sorts below "1.9" as
            // text.
            Assert.True(MMVersion.CompareVersions("1.10.0.0", "1.9.0.0") > 0);
            // Null sorts before any version.
            Assert.True(MMVersion.CompareVersions(null, "0.0.0.1") < 0);
            Assert.Equal(0, MMVersion.CompareVersions("2.0.0.0", "2.0.0.0"));
            // With equal leading parts, the version with fewer parts sorts first.
            Assert.True(MMVersion.CompareVersions("1.2", "1.2.0") < 0);
            // A valid version number has exactly four numeric parts.
            Assert.True(MMVersion.ValidVersionNumber("1.2.3.4"));
            Assert.False(MMVersion.ValidVersionNumber("1.2.3"));
            Assert.False(MMVersion.ValidVersionNumber("1.x.3.4"));
        }

        [Fact]
        public void ImageSizeSwapsOnlyForQuarterTurns()
        {
            MMImageRes size = new MMImageRes(800, 600);
            // A half turn keeps the size; a quarter turn swaps width and height.
            size.RotateRight(RotateFlipType.Rotate180FlipNone);
            Assert.Equal("800x600", size.ToString());
            size.RotateRight(RotateFlipType.Rotate90FlipNone);
            Assert.Equal("600x800", size.ToString());
            // Called with no argument, RotateRight swaps the sides back, as a quarter turn does.
            size.RotateRight();
            Assert.Equal("800x600", size.ToString());
        }
    }
}
