/*
 * Shows a modal about box. The static ShowAbout overloads build an MMAboutDialog, fill its labels
 * from the arguments or from fallbacks, show it and dispose it. The two link labels hand their
 * text to the shell, opening either a mail message or a web address.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using MilaVia.Classes;
using MilaVia.Types;
namespace MilaVia.Dialogs
{
	public class MMAboutDialog : MMDialog
	{
		private System.ComponentModel.IContainer components;

		private Label subTitleLabel;
		private Label label6;
		private Label expiresLabel;
		private LinkLabel wwwLabel;
		private Label label5;
		private Label applicationLabel;
		private TextBox textBoxUsage;
		private LinkLabel contactLabel;
		private Label label1;
		private Label label2;
		private Label label4;
		private Label versionLabel;
		private PictureBox pictureBox;

		public static void ShowAbout(string VersionNumber, string contactemail,string contactWWW,string applicatioName,string usageText)
		{
			ShowAbout(VersionNumber, contactemail,contactWWW,applicatioName,null,usageText, FormStartPosition.CenterParent);
		}
		public static void ShowAbout(string VersionNumber, string contactemail,string contactWWW,string applicatioName,string usageText, FormStartPosition startPosition)
		{
			ShowAbout(VersionNumber, contactemail,contactWWW,applicatioName,null, usageText, startPosition);
		}
		/// <summary>
		/// Each null argument selects a fallback: fixed contact and web addresses, the version and
		/// name from MMApplication, the designer's usage text, and a hidden subtitle. For example,
		/// a null VersionNumber shows MMApplication.GetVersionString().
		/// </summary>
		public static void ShowAbout(string VersionNumber, string contactemail,string contactWWW,string applicatioName,string applicationSubName, string usageText, FormStartPosition startPosition)
		{
			MMAboutDialog dlg = new MMAboutDialog();

			if (contactemail != null)
			{
				dlg.contactLabel.Text = contactemail;
			}
			else
			{
				dlg.contactLabel.Text = "contact@vendor.example";
			}

			if (VersionNumber != null)
			{
				dlg.versionLabel.Text = VersionNumber;
			}
			else
			{
				dlg.versionLabel.Text = MMApplication.GetVersionString();
			}

			if (usageText != null)
			{
				dlg.textBoxUsage.Text = usageText;
			}

			if (applicatioName != null)
			{
				dlg.applicationLabel.Text = applicatioName;
			}
			else
			{
				dlg.applicationLabel.Text = MMApplication.GetApplicationName();
			}
			
			if (applicationSubName != null)
			{
				dlg.subTitleLabel.Text = applicationSubName;
			}
			else
			{
				dlg.subTitleLabel.Visible = false;
			}

			if (contactWWW != null)
			{
				dlg.wwwLabel.Text = contactWWW;
			}
			else
			{
				dlg.wwwLabel.Text = "http://www.vendor.example/";
			}
			
			dlg.expiresLabel.Text = MMConst.MME_x_p_Dt.ToShortDateString();

			// Read after applicationLabel is set, so the caption is the translated "About", then
			// the final name, then "...".
			dlg.Text = MMApplication.DoTranslate("About") + " " + dlg.applicationLabel.Text + "...";
			dlg.StartPosition = startPosition;
			// ShowDialog blocks until the dialog closes; the dialog is then disposed, because a
			// form shown modally is not disposed on close.
			dlg.ShowDialog();
			dlg.Dispose();
		}

		public MMAboutDialog()
		{
			InitializeComponent();
			// Centers the OK button in the bottom panel with no left offset; making it the
			// CancelButton lets Escape close the dialog too.
			MMForm.CenterControl(this.buttonOk, this.bottomPanel, 0);
			this.CancelButton = this.buttonOk;
		}
		private void contactLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Builds a mailto URI with the escaped application name as subject and a fixed copy
			// address; shell execution lets the default mail handler open it.
			string sCmd = "mailto:" + contactLabel.Text + "?subject=" + Uri.EscapeDataString(applicationLabel.Text) + "&cc=contact@vendor.example" ;
			Process process = new System.Diagnostics.Process();
			process.StartInfo.FileName = sCmd;
			process.StartInfo.UseShellExecute = true;
			process.StartInfo.RedirectStandardOutput = false;
			process.Start();
			process.Dispose();
		}

		/// <summary>
		/// Whatever the shell can open for the string is started; disposing the Process object
		/// right after Start does not end the launched program.
		/// </summary>
		public static void LaunchWWW(string sWWW)
		{
			System.Diagnostics.Process process = new System.Diagnostics.Process();
			process.StartInfo.FileName = sWWW;
			process.StartInfo.UseShellExecute = true;
			process.StartInfo.RedirectStandardOutput = false;
			process.Start();
			process.Dispose();
		}

		private void wwwLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			LaunchWWW(wwwLabel.Text);
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MMAboutDialog));
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.contactLabel = new System.Windows.Forms.LinkLabel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.textBoxUsage = new System.Windows.Forms.TextBox();
			this.applicationLabel = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.wwwLabel = new System.Windows.Forms.LinkLabel();
			this.expiresLabel = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.subTitleLabel = new System.Windows.Forms.Label();
			this.bottomPanel.SuspendLayout();
			this.clientPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Size = new System.Drawing.Size(75, 37);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Size = new System.Drawing.Size(75, 37);
			this.buttonCancel.Visible = false;
			// 
			// bottomPanel
			// 
			this.bottomPanel.Location = new System.Drawing.Point(0, 276);
			this.bottomPanel.Size = new System.Drawing.Size(361, 41);
			// 
			// clientPanel
			// 
			this.clientPanel.Controls.Add(this.subTitleLabel);
			this.clientPanel.Controls.Add(this.expiresLabel);
			this.clientPanel.Controls.Add(this.label6);
			this.clientPanel.Controls.Add(this.wwwLabel);
			this.clientPanel.Controls.Add(this.label5);
			this.clientPanel.Controls.Add(this.applicationLabel);
			this.clientPanel.Controls.Add(this.textBoxUsage);
			this.clientPanel.Controls.Add(this.versionLabel);
			this.clientPanel.Controls.Add(this.label4);
			this.clientPanel.Controls.Add(this.label2);
			this.clientPanel.Controls.Add(this.label1);
			this.clientPanel.Controls.Add(this.contactLabel);
			this.clientPanel.Controls.Add(this.pictureBox);
			this.clientPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.clientPanel.Size = new System.Drawing.Size(361, 317);
			// 
			// pictureBox
			// 
			this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
			this.pictureBox.Location = new System.Drawing.Point(21, 12);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(150, 112);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// contactLabel
			// 
			this.contactLabel.AutoSize = true;
			this.contactLabel.Location = new System.Drawing.Point(75, 142);
			this.contactLabel.Name = "contactLabel";
			this.contactLabel.Size = new System.Drawing.Size(98, 13);
			this.contactLabel.TabIndex = 1;
			this.contactLabel.TabStop = true;
			this.contactLabel.Text = "contact@vendor.example";
			this.contactLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.contactLabelLinkClicked);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(21, 142);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(47, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Contact:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(177, 79);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Version:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(177, 12);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(62, 13);
			this.label4.TabIndex = 5;
			this.label4.Text = "Application:";
			// 
			// versionLabel
			// 
			this.versionLabel.Location = new System.Drawing.Point(240, 79);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(115, 15);
			this.versionLabel.TabIndex = 6;
			this.versionLabel.Text = "?.?.?.?";
			// 
			// textBoxUsage
			// 
			this.textBoxUsage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxUsage.Location = new System.Drawing.Point(21, 193);
			this.textBoxUsage.Multiline = true;
			this.textBoxUsage.Name = "textBoxUsage";
			this.textBoxUsage.ReadOnly = true;
			this.textBoxUsage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxUsage.Size = new System.Drawing.Size(328, 70);
			this.textBoxUsage.TabIndex = 7;
			this.textBoxUsage.Text = "Usage agreement: This application is provided as FREEWARE for private and non-commercial use. FREE for educational use and for use in charity or humanitarian organisations";
			this.textBoxUsage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// applicationLabel
			// 
			this.applicationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.applicationLabel.Location = new System.Drawing.Point(240, 12);
			this.applicationLabel.Name = "applicationLabel";
			this.applicationLabel.Size = new System.Drawing.Size(115, 14);
			this.applicationLabel.TabIndex = 8;
			this.applicationLabel.Text = "?";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(21, 166);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(40, 13);
			this.label5.TabIndex = 9;
			this.label5.Text = "WWW";
			// 
			// wwwLabel
			// 
			this.wwwLabel.AutoSize = true;
			this.wwwLabel.Location = new System.Drawing.Point(76, 166);
			this.wwwLabel.Name = "wwwLabel";
			this.wwwLabel.Size = new System.Drawing.Size(109, 13);
			this.wwwLabel.TabIndex = 10;
			this.wwwLabel.TabStop = true;
			this.wwwLabel.Text = "http://www.vendor.example";
			this.wwwLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.wwwLabelLinkClicked);
			// 
			// expiresLabel
			// 
			this.expiresLabel.Location = new System.Drawing.Point(240, 109);
			this.expiresLabel.Name = "expiresLabel";
			this.expiresLabel.Size = new System.Drawing.Size(115, 15);
			this.expiresLabel.TabIndex = 12;
			this.expiresLabel.Text = "YYYYMMDD";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(177, 111);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(44, 13);
			this.label6.TabIndex = 11;
			this.label6.Text = "Expires:";
			// 
			// subTitleLabel
			// 
			this.subTitleLabel.Location = new System.Drawing.Point(177, 34);
			this.subTitleLabel.Name = "subTitleLabel";
			this.subTitleLabel.Size = new System.Drawing.Size(172, 35);
			this.subTitleLabel.TabIndex = 13;
			this.subTitleLabel.Text = "?";
			this.subTitleLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// MMAboutDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(361, 317);
			this.Name = "MMAboutDialog";
			this.ShowInTaskbar = false;
			this.Text = "About ?";
			this.bottomPanel.ResumeLayout(false);
			this.clientPanel.ResumeLayout(false);
			this.clientPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
