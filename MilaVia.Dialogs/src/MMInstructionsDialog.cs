/*
 * Shows a read-only rich-text instructions window, reusing one instance held in a static field.
 * ShowInstructions creates the form if the field is empty, loads the named file from the
 * executable's folder or logs an error, then shows the form modelessly. Closing the form clears
 * the field, so the next call builds a new one. Resize and Shown keep the bottom panel's buttons
 * centred.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace MilaVia.Dialogs
{
	public class MMInstructionsDialog : MMDialog
	{

		private static MMInstructionsDialog instructionsDialog = null;
		
		public MMInstructionsDialog() : base()
		{
			InitializeComponent();
		}
      
		public static void ShowInstructions(string filename)
		{
			if (instructionsDialog==null) 
				instructionsDialog = new MMInstructionsDialog(); 
			try
			{
				string templateFileDirectory= Path.GetDirectoryName(Application.ExecutablePath);
				// The filename is joined to the executable's folder: "help.rtf" becomes "<exe
				// folder>\help.rtf", while an absolute filename replaces the folder.
				templateFileDirectory = Path.Combine(templateFileDirectory,filename);
				if (File.Exists(templateFileDirectory)) 
					instructionsDialog.richTextBox.LoadFile(templateFileDirectory);
				else
					MMApplication.DoAddLogMessage("Instructions","Can't locate instructions file('"+templateFileDirectory+"'",MilaVia.Types.MMLogMessageType.Error);
			}
			catch (Exception e)
			{
				MMApplication.DoAddLogMessage("Instructions",e.Message,MilaVia.Types.MMLogMessageType.Error);
			}

			// The form is shown even when loading failed, so it then keeps its previous or empty
			// text.
			instructionsDialog.Show();
		}

		void MMInstructionsDialogFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			instructionsDialog=null;
		}

		private void ButtonOkClick(object sender, System.EventArgs e)
		{	
			Close();
		}
		private void MMInstructionsDialogResize(object sender, System.EventArgs e)
		{
			MMForm.AllignButtonsInCenter(this.bottomPanel);
		}

		private void MMInstructionsDialogShown(object sender, System.EventArgs e)
		{  
			MMInstructionsDialogResize(sender,e);
		}

		#region Designer Windows generated code
		
		//Required by the Designer
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.RichTextBox richTextBox;

		//Required by the Designer
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if( components != null )
					components.Dispose();
			base.Dispose( disposing );
		}
		private void InitializeComponent() 
		{
            richTextBox = new System.Windows.Forms.RichTextBox();
            this.bottomPanel.SuspendLayout();
            this.clientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Click += new System.EventHandler(this.ButtonOkClick);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Visible = false;
            // 
            // bottomPanel
            // 
            this.bottomPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.bottomPanel.Location = new System.Drawing.Point(0, 503);
            this.bottomPanel.Size = new System.Drawing.Size(483, 25);
            // 
            // clientPanel
            // 
            this.clientPanel.Controls.Add(this.richTextBox);
            this.clientPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clientPanel.Size = new System.Drawing.Size(483, 503);
            // 
            // richTextBox
            // 
            this.richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.richTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox.Location = new System.Drawing.Point(0, 0);
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ReadOnly = true;
            this.richTextBox.Size = new System.Drawing.Size(483, 503);
            this.richTextBox.TabIndex = 0;
            this.richTextBox.Text = "";
            // 
            // MMInstructionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new System.Drawing.Size(483, 528);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Name = "MMInstructionsDialog";
            this.ShowIcon = false;
            this.Text = "Instructions...";
            this.Shown += new System.EventHandler(this.MMInstructionsDialogShown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MMInstructionsDialogFormClosed);
            this.Resize += new System.EventHandler(this.MMInstructionsDialogResize);
            this.bottomPanel.ResumeLayout(false);
            this.clientPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

	}
}
