using System.Windows.Forms;

namespace MilaVia.Dialogs
{
	/// <summary>
	/// A dialog window: the client panel fills it above a bottom panel that holds the OK and
	/// Cancel buttons. All three exist before a derived InitializeComponent runs.
	/// </summary>
	public class MMDialog : MMForm
	{
		protected Button buttonOk = new Button();
		protected Button buttonCancel = new Button();
		protected Panel bottomPanel = new Panel();

		public MMDialog()
		{
			buttonOk.Name = "buttonOk";
			buttonOk.Text = "OK";
			buttonOk.DialogResult = DialogResult.OK;
			buttonOk.Location = new System.Drawing.Point(10, 2);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(95, 2);
			bottomPanel.Name = "bottomPanel";
			bottomPanel.Dock = DockStyle.Bottom;
			bottomPanel.Height = 28;
			bottomPanel.Controls.Add(buttonOk);
			bottomPanel.Controls.Add(buttonCancel);
			clientPanel.Name = "clientPanel";
			clientPanel.Dock = DockStyle.Fill;
			Controls.Add(clientPanel);
			Controls.Add(bottomPanel);
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
