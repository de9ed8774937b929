/*
 * Exercises a set of library helpers through xUnit: a fixed-capacity log buffer, a file-format
 * registry that builds open-dialog filters, backup copies, reflection over attributed methods, and
 * a form that inserts formatter placeholders into a text box. Tests share no state beyond the
 * temporary files they create, and the assembly-level attribute makes every test in the assembly
 * run one at a time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MilaVia.Classes;
using MilaVia.Dialogs;
using MilaVia.Types;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AimTests
{
    public class LibraryTests
    {
        [Fact]
        public void LogBufferDropsOldestWhenFullAndKeepsNewestOnShrink()
        {
            // Capacity 3, so adding 1 to 4 pushes out 1 and leaves 2, 3, 4; reading index 3, past
            // the end, gives null rather than throwing.
            MMCustomMessagesLogBuffer buffer = new MMCustomMessagesLogBuffer(3);
            for (int i = 1; i <= 4; i++)
                buffer.Add(i);
            Assert.Equal(new object[] { 2, 3, 4, null }, new[] { buffer.GetAt(0), buffer.GetAt(1), buffer.GetAt(2), buffer.GetAt(3) });
            // The 9 replaces 2 in the oldest slot, and shrinking to 2 keeps only the newest values
            // 3 and 4, so the 9 is gone.
            buffer.SetAt(0, 9);
            buffer.Size = 2;
            Assert.Equal(new object[] { 3, 4 }, new[] { buffer.GetAt(0), buffer.GetAt(1) });
            buffer.Clear();
            Assert.Null(buffer.GetAt(0));
        }

        [Fact]
        public void FileFormatsTakeDottedExtensionAndBuildDialogFilter()
        {
            MMFileFormats formats = new MMFileFormats();
            // Extensions are registered without a dot but looked up with one, and an unknown
            // extension yields null.
            formats.Add("csproj", "C# project file");
            formats.Add("vbproj", "VB project file");
            Assert.Equal("C# project file", formats.GetFileFormatFromExtension(".csproj"));
            Assert.Null(formats.GetFileFormatFromExtension(".txt"));
            // Each entry becomes "description (*.ext)|*.ext", joined with "|" in insertion order.
            Assert.Equal("C# project file (*.csproj)|*.csproj|VB project file (*.vbproj)|*.vbproj",
                formats.GetFileDialogFilter(MMFileOperationSupported.operation_Open));
        }

        [Fact]
        public void BackupFileIsACopyBesideTheFileOrAnError()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "content");
            string error = null;
            // The copy is named file + ".bak"; on failure the method returns false and fills error
            // with text that includes the given path.
            Assert.True(MMIO.CreateBackupFile(file, ref error));
            Assert.Equal("content", File.ReadAllText(file + ".bak"));
            Assert.False(MMIO.CreateBackupFile(file + ".missing", ref error));
            Assert.Contains(".missing", error);
        }

        /// <summary>
        /// One attributed and one plain method, so the expected result shows which one produced a
        /// match.
        /// </summary>
        public class Menu
        {
            [MMMainMenu("File|Open", null, null)]
            public void DoOpen(object sender, EventArgs e) { }
            public void NoAttribute() { }
        }

        [Fact]
        public void LoopMethodsCallsBackForAttributedMethods()
        {
            string found = null;
            // found starts null and is built with +=, so a single main-menu match leaves exactly
            // "DoOpen:File|Open".
            MMReflection.LoopMethods(typeof(Menu), delegate (MethodInfo method, Attribute attribute)
            {
                if (attribute is MMMainMenuAttribute)
                    found += method.Name + ":" + ((MMMainMenuAttribute)attribute).Caption;
            });
            Assert.Equal("DoOpen:File|Open", found);
        }

        [Fact]
        public void FormaterFormInsertsParameterAndShowsFormattedExample()
        {
            MMStringFormaters formaters = new MMStringFormaters();
            // The formatter returns its sender in angle brackets; the form's "example" argument
            // becomes that sender in the preview, giving "<example>".
            formaters.Add(new MMStringFormater("Name", "", delegate (string p, System.Collections.Generic.IList<object> a, object sender) { return "<" + sender + ">"; }));
            using (MMTextBoxFormaterForm form = new MMTextBoxFormaterForm(formaters, "example"))
            {
                // Showing the form creates its controls; the loop keeps the last ListBox and Label
                // found in the client panel.
                form.Show();
                ListBox list = null;
                Label preview = null;
                foreach (Control c in form.ClientPanel.Controls)
                {
                    list = c as ListBox ?? list;
                    preview = c as Label ?? preview;
                }
                // Caret after "v" with the first formatter selected, so the click inserts
                // "[%Name%]" at the end of the text.
                form.TextBox.Text = "v";
                form.TextBox.SelectionStart = 1;
                list.SelectedIndex = 0;
                foreach (Control c in form.ClientPanel.Controls)
                    if (c is Button) ((Button)c).PerformClick();
                Assert.Equal("v[%Name%]", form.TextBox.Text);
                Assert.Equal("v<example>", preview.Text);
            }
        }
    }
}
