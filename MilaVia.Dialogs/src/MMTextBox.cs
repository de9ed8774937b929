/*
 * Wraps a TextBox in a UserControl that implements IMMControl. Text and ReadOnly pass through to
 * the inner box, and its TextChanged is raised as this control's own. Setting Error shows or
 * clears an ErrorProvider mark and then reruns the resize logic so the box leaves room for the
 * icon.
 */
using System;
using System.Windows.Forms;

namespace MilaVia.Dialogs
{
	/// <summary>
	/// A text box with an error mark, usable as an IMMControl (like MMComboBox).
	/// </summary>
	public class MMTextBox : UserControl, IMMControl
	{
		protected bool bError = false;
		protected TextBox textBox = new TextBox();
		private ErrorProvider errorProvider = new ErrorProvider();

		public MMTextBox()
		{
			textBox.Name = "textBox";
			textBox.Dock = DockStyle.Left;
			textBox.TextChanged += DoOnTextChanged;
			errorProvider.ContainerControl = this;
			Controls.Add(textBox);
			Size = new System.Drawing.Size(266, 21);
		}

		public Control Control
		{
			get { return this; }
		}

		/// <summary>
		/// Hides the base Text, like MMComboBox: the text of the inner text box.
		/// </summary>
		public new string Text
		{
			get { return textBox.Text; }
			set { textBox.Text = value; }
		}

		public bool ReadOnly
		{
			get { return textBox.ReadOnly; }
			set { textBox.ReadOnly = value; }
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// With an error, the box gives up width equal to its own height to make room for the
			// icon. At the default width of 266 and a box 21 high, it becomes 243 wide instead of
			// 264.
			if (bError)
				textBox.Width = Width - 2 - textBox.Height;
			else
				textBox.Width = Width - 2;
		}

		public string Error
		{
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					errorProvider.Clear();
					bError = false;
				}
				else
				{
					errorProvider.SetError(textBox, value);
					bError = true;
				}
				OnResize(EventArgs.Empty);
			}
		}

		private void DoOnTextChanged(object sender, EventArgs e)
		{
			base.OnTextChanged(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				errorProvider.Dispose();
			base.Dispose(disposing);
		}
	}
}
