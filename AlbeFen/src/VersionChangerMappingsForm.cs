/*
 * Shows the version changer mappings as an editable grid and writes the edits back. Each mapping
 * is one row across four column panels: an Id check box with text, then C#, VB and C++ mask boxes.
 * Each control is named by its column prefix plus the row index, such as "Id0", "cs0", "vb0" and
 * "cp0", and every method finds a control's mapping through that index. Loading builds one row per
 * mapping plus a blank row. Each text or check change reruns UpdateControls, which validates all
 * rows, sets the OK button and appends a fresh blank row once the last one has text. OK copies the
 * rows into the mappings and drops rows whose Id fails validation.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using MilaVia.Classes;
using MilaVia.Dialogs;

namespace AlbeFen
{
    public partial class VersionChangerMappingsForm : MMDialog
    {
        /// <summary>
        /// The mappings being edited. Only OK writes into them, and Reset shows a separate default
        /// set in the grid.
        /// </summary>
        private VersionChangerMappings _mappings = null;
        /// <summary>
        /// Top of the next row to add. AddControls moves it below each row, so a blank row appended
        /// later lands under the last one.
        /// </summary>
        private int lastControlTop = 0;

        public VersionChangerMappingsForm()
        {
            InitializeComponent();
        }

        public VersionChangerMappingsForm(VersionChangerMappings mappings)
        {
            InitializeComponent();
            _mappings = mappings;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AssignMappingsToForm(_mappings);

            // což o tohle se pracně stará .NET Designer :-(
            this.splitContainer1.SplitterDistance = this.Width/4;
            // All three splitters get the same distance. With a width of 629, the first three
            // columns are each 157 pixels wide and the C++ column takes the rest.
            this.splitContainer2.SplitterDistance = this.splitContainer1.SplitterDistance;
            this.splitContainer3.SplitterDistance = this.splitContainer1.SplitterDistance;
            base.OnResize(e);
        }

        /// <summary>
        /// The checks run in order, and a later failure replaces an earlier message: field-name
        /// rules, then names taken by non-mapping formatters, then console switch names in any
        /// case, then uniqueness. The box holding txt counts itself, so a count above one means a
        /// clash. The text comparison is case-sensitive.
        /// </summary>
        private bool IsIdTextValid(string txt, out string explanationText)
        {
            explanationText = null;
            MMUtils.IsValidFieldName(txt, out explanationText, "Id");

            MMStringFormater mapping = _mappings.FindFormater(txt, false);
            if (mapping != null)
                if (!(mapping is VersionChangerMapping))
                    explanationText = "Id '" + txt + "' is a reserved keyword. Can't be used";

            if (VersionChangerConsole.IsConsoleSwitch(txt))
                explanationText = "Id '" + txt + "' is a reserved keyword. Can't be used";

            int usedPlace = 0;
            foreach (Control control in splitContainer1.Panel1.Controls)
            {
                if (string.IsNullOrEmpty(control.Name))
                    continue;
                if (!control.Name.StartsWith("Id"))
                    continue;
                MMCheckBoxTextBox ctrl = control as MMCheckBoxTextBox;
                if (ctrl != null)
                    if (ctrl.Text == txt)
                        usedPlace++;
            }

            if (usedPlace > 1)
                explanationText = "Id must be unique.";
            return string.IsNullOrEmpty(explanationText);
        }

        private bool IsEntryValid(string txt, out string explanationText)
        {
            explanationText = null;
            return string.IsNullOrEmpty(explanationText);
        }

        /// <summary>
        /// The result depends only on the message, so an unchecked row doesn't block OK. The check
        /// box only decides whether the row's mask boxes are enabled.
        /// </summary>
        private bool ValidateId(object sender)
        {
            MMCheckBoxTextBox control = sender as MMCheckBoxTextBox;
            if (control == null)
                return true;

            string explanatoryText = null;
            int index = GetMappingIndexForControl(control);
            bool isValid = IsIdTextValid(control.Text, out explanatoryText);
            if (!control.Checked)
                isValid = false;

            // An unchecked row with no text, such as the blank row, shows no error.
            if (!control.Checked && string.IsNullOrEmpty(control.Text))
                explanatoryText = null;
            control.Error = explanatoryText;

            // The row's mask boxes are found by column prefix plus this row's index in their own
            // panels.
            Control csControl = splitContainer2.Panel1.Controls["cs" + index.ToString()];
            if (csControl != null)
                csControl.Enabled = isValid;

            Control vbControl = splitContainer3.Panel1.Controls["vb" + index.ToString()];
            if (vbControl != null)
                vbControl.Enabled = isValid;

            Control cppControl = splitContainer3.Panel2.Controls["cp" + index.ToString()];
            if (cppControl != null)
                cppControl.Enabled = isValid;

            return string.IsNullOrEmpty(explanatoryText);
        }

        /// <summary>
        /// Empty text always passes and clears the error. A row with no mapping yet, such as the
        /// blank row, is checked against the same-language entry of the mapping at position 0. When
        /// there is no mapping at all, nothing is checked and true is returned.
        /// </summary>
        private bool ValidateEntry(object sender)
        {
            IMMControl control = sender as IMMControl;
            if (control == null)
                return true;

            string explanatoryText = null;
            if (!string.IsNullOrEmpty(control.Text))
            {
                VersionChangerMappings.MappingEntryKind kind = GetEntryKindFromControl(control);
                VersionChangerMapping mapping = GetMappingForControl(_mappings, control.Control);

                VersionEntry entry = null;
                if (mapping == null)
                    mapping = _mappings.GetMappingAt(0);
                if (mapping != null)
                    entry = mapping.GetEntry(kind);
                else
                    return true;
                if (entry != null)
                    if (entry.IsValidMask(control.Text, out explanatoryText))
                        explanatoryText = null;
            }
            control.Error = explanatoryText;
            return string.IsNullOrEmpty(explanatoryText);
        }

        /// <summary>
        /// createNew stays true only while no Id box is empty. When it holds, a blank row is
        /// appended with an index equal to the number of Id rows; for example, filled rows Id0 to
        /// Id2 get a new row Id3.
        /// </summary>
        protected override void UpdateControls(object sender, EventArgs e)
        {
            bool isValid = true;

            // need a new Id field ?
            bool createNew = true;
            int countControls = 0;
            base.UpdateControls(sender, e);
            foreach (Control control in splitContainer1.Panel1.Controls)
            {
                if (string.IsNullOrEmpty(control.Name))
                    continue;
                if (!control.Name.StartsWith("Id"))
                    continue;
                countControls++;
                MMCheckBoxTextBox ctrl = control as MMCheckBoxTextBox;
                if (string.IsNullOrEmpty(ctrl.Text))
                    createNew = false;
                if (!ValidateId(ctrl))
                    isValid = false;
            }

            foreach (Control column in splitContainer2.Panel1.Controls)
            {
                if (!ValidateEntry(column))
                    isValid = false;
            }

            foreach (Control column in splitContainer3.Panel1.Controls)
            {
                if (!ValidateEntry(column))
                    isValid = false;
            }

            foreach (Control column in splitContainer3.Panel2.Controls)
            {
                if (!ValidateEntry(column))
                    isValid = false;
            }

            // OK is enabled only while every Id and mask box passes its check.
            this.buttonOk.Enabled = isValid;

            if (countControls > 0)
            {
                if (createNew)
                    this.AddControls(null, ref lastControlTop, countControls++);
            }
        }

        /// <summary>
        /// Adds the row of a mapping (null for the blank row) at top: the Id box and the C#, VB
        /// and C++ mask boxes, named by their column and index; top moves below the row.
        /// </summary>
        private void AddControls(VersionChangerMapping mapping, ref int top, int index)
        {
            MMCheckBoxTextBox idControl = new MMCheckBoxTextBox();
            idControl.Text = mapping == null ? "" : mapping.Name;
            idControl.Checked = mapping != null && mapping.Activated;
            idControl.CheckedChanged += ControlChanged;
            AddRowControl(splitContainer1.Panel1, idControl, "Id", top, index, mapping);
            AddRowControl(splitContainer2.Panel1, new MMTextBox(), "cs", top, index, mapping);
            AddRowControl(splitContainer3.Panel1, new MMTextBox(), "vb", top, index, mapping);
            AddRowControl(splitContainer3.Panel2, new MMTextBox(), "cp", top, index, mapping);
            top = idControl.Bottom + 2;
        }

        /// <summary>
        /// The Id box's text is already set by AddControls, so only mask boxes are filled from the
        /// mapping's entry. Boxes of read-only mappings are locked. Each box has 2-pixel margins
        /// and is anchored so it stretches with its column.
        /// </summary>
        private void AddRowControl(Control panel, MMTextBox control, string prefix, int top, int index, VersionChangerMapping mapping)
        {
            control.Name = prefix + index;
            if (mapping != null && prefix != "Id")
            {
                VersionEntry entry = mapping.GetEntry(GetEntryKindFromControl(control));
                control.Text = entry == null ? "" : entry.mask;
            }
            control.ReadOnly = mapping != null && mapping.ReadOnly;
            control.Left = 2;
            control.Top = top;
            control.Width = panel.Width - 4;
            control.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            // Every box reruns the whole validation through ControlChanged whenever its text
            // changes.
            control.TextChanged += ControlChanged;
            panel.Controls.Add(control);
        }

        private void ControlChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void ClearControls(Control sender)
        {
            int i = 0;
            // Only editable row controls are removed, so the header labels stay. i is not advanced
            // after a removal, because the next control moves into slot i.
            while (i < sender.Controls.Count)
            {
                if (sender.Controls[i] is IMMControl || sender.Controls[i] is MMCheckBoxTextBox)
                {
                    // A removed row is disposed, so its window handle goes with it.
                    Control row = sender.Controls[i];
                    sender.Controls.RemoveAt(i);
                    row.Dispose();
                }
                else i++;
            }
        }

        private void AssignMappingsToForm(VersionChangerMappings mappings)
        {
            // All four columns are cleared first, so Reset replaces the rows instead of adding
            // more below them.
            ClearControls(splitContainer1.Panel1);
            ClearControls(splitContainer2.Panel1);
            ClearControls(splitContainer3.Panel1);
            ClearControls(splitContainer3.Panel2);

            if (mappings != null)
            {
                lastControlTop = idTopLabel.Bottom + 2;
                // The row index counts only VersionChangerMapping entries, so other formatters in
                // the list get no row.
                int index = 0;
                for (int i = 0; i < mappings.Count; i++)
                {
                    VersionChangerMapping mapping = mappings[i] as VersionChangerMapping;
                    if (mapping != null)
                        this.AddControls(mapping, ref lastControlTop, index++);
                }
                // The trailing blank row is where a new mapping can be typed.
                this.AddControls(null, ref lastControlTop, index++);
            }
            base.UpdateControls();
        }

        private int GetMappingIndexForControl(Control ctrl)
        {
            if (string.IsNullOrEmpty(ctrl.Name))
                return -1;
            if (ctrl.Name.Length < 3)
                return -1;
            // Skips the two-character prefix and parses the rest, so "cs12" gives 12. A missing or
            // non-numeric suffix gives -1.
            int index = MMUtils.GetAsInt(ctrl.Name.Remove(0, 2), -1);
            return index;
        }

        private VersionChangerMapping GetMappingForControl(VersionChangerMappings mappings, Control ctrl)
        {
            int index = GetMappingIndexForControl(ctrl);
            if (index >= 0)
            {
                VersionChangerMapping mapping = mappings.GetMappingAt(index);
                // When no mapping exists at the index, an Id box creates one named by its text and
                // adds it. This is how the blank row becomes a mapping on OK. Mask boxes never add
                // one, so the Id column must be read first.
                if (mapping == null)
                    if (ctrl.Name.StartsWith("Id"))
                    {
                        MMCheckBoxTextBox textBox = ctrl as MMCheckBoxTextBox;
                        if (textBox != null)
                        {
                            mapping = new VersionChangerMapping(textBox.Text, null, null, null);
                            mappings.Add(mapping);
                        }
                    }
                return mapping;
            }
            return null;
        }

        private VersionChangerMappings.MappingEntryKind GetEntryKindFromControl(object sender)
        {
            // The prefixes differ, so at most one check matches. Id boxes and any other names give
            // unknowEntry.
            VersionChangerMappings.MappingEntryKind kind = VersionChangerMappings.MappingEntryKind.unknowEntry;
            Control ctrl = sender as Control;
            if (ctrl != null)
            {
                if (ctrl.Name.StartsWith("cs"))
                    kind = VersionChangerMappings.MappingEntryKind.csharpEntry;
                if (ctrl.Name.StartsWith("cp"))
                    kind = VersionChangerMappings.MappingEntryKind.cppEntry;
                if (ctrl.Name.StartsWith("vb"))
                    kind = VersionChangerMappings.MappingEntryKind.vbEntry;
            }
            return kind;
        }

        private void GetDataFromControls(VersionChangerMappings mappings, Control sender)
        {
            if (sender == null)
                return;
            foreach (Control column in sender.Controls)
            {
                if (string.IsNullOrEmpty(column.Name))
                    continue;
                VersionChangerMapping mapping = GetMappingForControl(mappings, column);
                if (mapping != null)
                {
                    // Read-only mappings keep their name and masks, but their activation still
                    // follows the check box.
                    if (column.Name.StartsWith("Id"))
                    {
                        MMCheckBoxTextBox textBox = column as MMCheckBoxTextBox;
                        if (textBox != null)
                        {
                            mapping.Activated = textBox.Checked;
                            if (!mapping.ReadOnly)
                                mapping.Name = textBox.Text;
                        }
                    }
                    else
                    {
                        if (mapping.ReadOnly)
                            continue;
                        VersionChangerMappings.MappingEntryKind kind = GetEntryKindFromControl(column);
                        IMMControl txt = column as IMMControl;
                        if (txt != null)
                            mapping.SetEntryMask(kind, txt.Text);
                    }
                }//if (mapping != null)
            }//foreach (Control column in sender.Controls)
        }

        /// <summary>
        /// Counts every Id row, including the trailing blank one.
        /// </summary>
        private int GetMappedMappingsCount()
        {
            int result = 0;
            foreach (Control control in splitContainer1.Panel1.Controls)
            {
                if (string.IsNullOrEmpty(control.Name))
                    continue;
                if (!control.Name.StartsWith("Id"))
                    continue;
                result++;
            } //foreach
            return result;
        }

        /// <summary>
        /// Counts the entries that are not VersionChangerMapping, since those get no row in the
        /// grid.
        /// </summary>
        private int GetInternalFormatersCount(VersionChangerMappings mappings)
        {
            int count = 0;
            for (int i = 0; i < mappings.Count; i++)
            {
                VersionChangerMapping mapping = mappings[i] as VersionChangerMapping;
                if (mapping == null)
                    count++;
            } //for

            return count;
        }

        private void AssignFormToMappings(VersionChangerMappings mappings)
        {
            // just a small speed improvement
            int countedFormaters = GetMappedMappingsCount();
            int namedFormaters = GetInternalFormatersCount(mappings);
            // Removes entries from the end until there are no more than the grid rows plus the
            // non-mapping entries. For example, 5 entries with 1 non-mapping and 3 Id rows gives
            // 3+1=4 < 5, so the last entry is removed.
            while(countedFormaters + namedFormaters < mappings.Count)
                mappings.RemoveAt(mappings.Count-1);

            // The Id column is read first, so new mappings exist before their mask columns are
            // copied.
            GetDataFromControls(mappings, splitContainer1.Panel1);
            GetDataFromControls(mappings, splitContainer2.Panel1);
            GetDataFromControls(mappings, splitContainer3.Panel1);
            GetDataFromControls(mappings, splitContainer3.Panel2);

            // Delete 'invalid' mappings
            int k = 0;
            // k is not advanced after a removal, because the next entry shifts into slot k.
            // Uniqueness is checked against the Id boxes as they stand now.
            while (k < mappings.Count)
            {
                VersionChangerMapping mapping = mappings[k] as VersionChangerMapping;
                if (mapping != null)
                {
                    string explanatoryText = null;
                    if (!IsIdTextValid(mapping.Name, out explanatoryText))
                    {
                        mappings.RemoveAt(k);
                        continue;
                    }
                }

                k++;
            }
            base.UpdateControls();
        }

        void ButtonOkClick(object sender, EventArgs e)
        {
            this.AssignFormToMappings(_mappings);
        }

        void defaultButtonClick(object sender, EventArgs e)
        {
            // Builds a fresh default set and shows it. _mappings stays unchanged until OK copies
            // the form into it.
            VersionChangerMappings mapping = new VersionChangerMappings();
            mapping.CreateDefaultMappings();
            this.AssignMappingsToForm(mapping);
        }
    }
}
