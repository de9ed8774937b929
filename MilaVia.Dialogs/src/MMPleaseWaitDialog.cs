using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilaVia.Dialogs
{
	/// <summary>
	/// The shared "please wait" window: a text, a progress bar and a Cancel button that sets
	/// Canceled until the next ShowPleaseWait.
	/// </summary>
	public class MMPleaseWaitDialog : Form
	{
		private static MMPleaseWaitDialog waitDialog;
		private static bool canceled;
		private Label progressLabel = new Label();
		private ProgressBar progressBar = new ProgressBar();
		private Button cancelButton = new Button();

		public static MMPleaseWaitDialog WaitDialog
		{
			get
			{
				if (waitDialog == null || waitDialog.IsDisposed)
					waitDialog = new MMPleaseWaitDialog();
				return waitDialog;
			}
		}

		public static bool Canceled
		{
			get { return canceled; }
		}

		public MMPleaseWaitDialog()
		{
			Text = "Please wait";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(400, 90);
			progressLabel.SetBounds(10, 8, 380, 20);
			progressBar.SetBounds(10, 30, 380, 20);
			progressBar.Step = 1;
			cancelButton.SetBounds(163, 58, 75, 24);
			cancelButton.Text = "Cancel";
			cancelButton.Click += delegate { canceled = true; };
			Controls.AddRange(new Control[] { progressLabel, progressBar, cancelButton });
		}

		public void ShowPleaseWait(IWin32Window owner)
		{
			canceled = false;
			if (!Visible)
				Show(owner);
		}

		public int ProgressMin
		{
			set { progressBar.Minimum = value; }
		}

		public int ProgressMax
		{
			set { progressBar.Maximum = value; }
		}

		public int ProgressPos
		{
			set { progressBar.Value = value; }
		}

		public string ProgressText
		{
			set { progressLabel.Text = value; }
		}

		/// <summary>
		/// Moves the bar one step and lets the window handle its messages, so a click on Cancel
		/// gets through while the work goes on.
		/// </summary>
		public void DoProgressStep()
		{
			progressBar.PerformStep();
			Application.DoEvents();
		}
	}
}
