/*
 * Form for editing a format text. The list shows each formatter's name, and Insert or a
 * double-click puts the selected formatter into the text box at the caret. Every text change
 * reruns FormatString with the example to refresh the preview label. Callers read the edited text
 * through the TextBox property.
 */
using System;
using System.Windows.Forms;
using MilaVia.Classes;

namespace MilaVia.Dialogs
{
	/// <summary>
	/// Edits a format text: lists the formatters it is given, inserts "[%Name%]" at the caret and
	/// shows the text formatted with the example (which may be null).
	/// </summary>
	public class MMTextBoxFormaterForm : MMDialog
	{
		private MMStringFormaters _formaters;
		private object _example;
		private TextBox textBox = new TextBox();
		private ListBox formatersListBox = new ListBox();
		private Button insertButton = new Button();
		private Label previewLabel = new Label();

		public MMTextBoxFormaterForm(MMStringFormaters formaters, object example)
		{
			_formaters = formaters;
			_example = example;
			Text = "Format";
			ClientSize = new System.Drawing.Size(420, 300);
			textBox.Dock = DockStyle.Top;
			textBox.TextChanged += delegate { UpdatePreview(); };
			previewLabel.Dock = DockStyle.Top;
			previewLabel.Height = 40;
			insertButton.Text = "Insert";
			insertButton.Dock = DockStyle.Bottom;
			insertButton.Click += delegate { InsertFormater(); };
			formatersListBox.Dock = DockStyle.Fill;
			formatersListBox.DoubleClick += delegate { InsertFormater(); };
			foreach (MMStringFormater formater in formaters)
				formatersListBox.Items.Add(formater.Name);
			// Reverse docking puts the text box at the very top with the preview under it, the
			// Insert button at the bottom, and the list filling the middle.
			clientPanel.Controls.AddRange(new Control[] { formatersListBox, insertButton, previewLabel, textBox });
		}

		public TextBox TextBox
		{
			get { return textBox; }
		}

		private void InsertFormater()
		{
			if (formatersListBox.SelectedItem != null)
				textBox.SelectedText = MMStringFormater.UnStripParam(formatersListBox.SelectedItem.ToString());
		}

		private void UpdatePreview()
		{
			try
			{
				previewLabel.Text = _formaters.FormatString(textBox.Text, _example);
			}
			catch (Exception ex)
			{
				// A format error shows its message in the preview instead of escaping the
				// TextChanged handler.
				previewLabel.Text = ex.Message;
			}
		}
	}
}
