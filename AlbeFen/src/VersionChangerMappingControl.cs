/*
 * Shows one VersionChangerMapping as a row. AssignVersionChangerMappingToControl copies the
 * mapping's name, Enabled flag and value into the check box and text box, and
 * AssignControlToVersionChangerMapping writes the edited flag and value back. Clicks on the check
 * box and on the "..." button are raised again as this control's CheckedChanged and ButtonClick,
 * with the row itself as sender, so one handler can serve every row.
 */
using System;
using System.Windows.Forms;

namespace AlbeFen
{
    /// <summary>
    /// One value of the main window: a check box (Enabled, captioned with the mapping's Id), the
    /// value text and a "..." button that opens the format editor.
    /// </summary>
    public class VersionChangerMappingControl : UserControl
    {
        private CheckBox checkBox = new CheckBox();
        private TextBox textBox = new TextBox();
        private Button button = new Button();

        public event EventHandler CheckedChanged;
        public event EventHandler ButtonClick;

        public VersionChangerMappingControl(VersionChangerForm owner)
        {
            // The row is two pixels taller than the inner text box, so that box's single line
            // fits.
            Height = textBox.Height + 2;
            checkBox.Dock = DockStyle.Left;
            checkBox.Width = 120;
            checkBox.CheckedChanged += delegate (object sender, EventArgs e) { if (CheckedChanged != null) CheckedChanged(this, e); };
            textBox.Dock = DockStyle.Fill;
            textBox.TextChanged += delegate (object sender, EventArgs e) { OnTextChanged(e); };
            button.Dock = DockStyle.Right;
            button.Width = 24;
            button.Text = "...";
            button.Click += delegate (object sender, EventArgs e) { if (ButtonClick != null) ButtonClick(this, e); };
            // The Fill text box goes in first because WinForms docks controls in reverse order of
            // the collection. The left check box and the right button take their edges, and then
            // the text box fills what is left.
            Controls.Add(textBox);
            Controls.Add(button);
            Controls.Add(checkBox);
        }

        /// <summary>
        /// The mapping's value text.
        /// </summary>
        public override string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public void AssignVersionChangerMappingToControl(VersionChangerMapping mapping)
        {
            checkBox.Text = mapping.Name;
            checkBox.Checked = mapping.Enabled;
            textBox.Text = mapping.Value;
            Enabled = !mapping.ReadOnly;
        }

        public void AssignControlToVersionChangerMapping(VersionChangerMapping mapping)
        {
            if (mapping == null)
                return;
            mapping.Enabled = checkBox.Checked;
            mapping.Value = textBox.Text;
        }
    }
}
