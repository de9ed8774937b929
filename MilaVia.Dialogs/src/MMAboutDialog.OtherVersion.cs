/*
 * Shows a modal about box listing the application name, version, contact and web links, usage text
 * and an expiry date. ShowAbout fills each field from its argument. When an argument is null it
 * falls back to an application-wide value or a built-in default, then shows the dialog and
 * disposes it. Clicking either link label hands a mailto URI or the web address to the shell.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using MilaVia.Types;

namespace MilaVia.Dialogs
{
    public class MMAboutDialog : MMDialog
    {
        /// <summary>
        /// Convenience overload that centres the dialog over its parent window.
        /// </summary>
        public static void ShowAbout(string VersionNumber, string contactemail, string contactWWW, string applicatioName, string usageText)
        {
            ShowAbout(VersionNumber, contactemail, contactWWW, applicatioName, usageText, FormStartPosition.CenterParent);
        }


        public static void ShowAbout(string VersionNumber, string contactemail, string contactWWW, string applicatioName, string usageText, FormStartPosition startPosition)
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
            // A null usageText leaves the designer's placeholder text, unlike the other fields,
            // which all get a fallback.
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
            if (contactWWW != null)
            {
                dlg.wwwLabel.Text = contactWWW;
            }
            else
            {
                dlg.wwwLabel.Text = @"http://www.vendor.example/";
            }

            // The expiry date is fixed at build time and printed in the current culture's short
            // date pattern.
            dlg.expiresLabel.Text = MMConst.MME_x_p_Dt.ToShortDateString();
            // This runs after applicationLabel is resolved, so the title uses the fallback name
            // when applicatioName is null; a name of "Editor" gives the translated "About" plus "
            // Editor...".
            dlg.Text = MMApplication.DoTranslate("About") + " " + dlg.applicationLabel.Text + "...";

            dlg.StartPosition = startPosition;

            // ShowDialog blocks until the user closes the box; a form shown modally is only hidden
            // on close, so the following Dispose is what frees it.
            dlg.ShowDialog();
            dlg.Dispose();
        }

        public MMAboutDialog()
        {
            InitializeComponent();
            // With an offset of 0 the OK button sits in the middle of the bottom panel, both
            // across and down.
            MMForm.CenterControl(buttonOk, bottomPanel, 0);
            // Escape then closes the box through the OK button, since the cancel button is hidden.
            this.CancelButton = buttonOk;
        }

        private void ContactLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The subject is escaped, so a name with '&' or '?' keeps the mailto query intact.
            string str = "mailto:" + contactLabel.Text + "?" + "subject=" + Uri.EscapeDataString(applicationLabel.Text) + "&" + "cc=contact@vendor.example";

            Process pr = new Process();
            pr.StartInfo.FileName = str;
            // Shell execution lets the system's default mail handler open the mailto URI; without
            // it a URI could not be started as a process.
            pr.StartInfo.UseShellExecute = true; 
            pr.StartInfo.RedirectStandardOutput = false;
            pr.Start();
            pr.Dispose();
        }

        private void WwwLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string str = wwwLabel.Text;

            Process pr = new Process();
            pr.StartInfo.FileName = str;
            pr.StartInfo.UseShellExecute = true; 
            pr.StartInfo.RedirectStandardOutput = false;
            pr.Start();
            pr.Dispose();
        }


        /// <summary>
        /// Frees the designer's component container before the base form releases its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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
            this.bottomPanel.SuspendLayout();
            this.clientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Visible = false;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Location = new System.Drawing.Point(0, 274);
            this.bottomPanel.Size = new System.Drawing.Size(349, 41);
            // 
            // clientPanel
            // 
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
            this.clientPanel.Size = new System.Drawing.Size(349, 315);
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
            this.contactLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ContactLabelLinkClicked);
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
            this.label2.Location = new System.Drawing.Point(177, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Version:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(177, 30);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(62, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Application:";
            // 
            // versionLabel
            // 
            this.versionLabel.Location = new System.Drawing.Point(240, 62);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(97, 15);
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
            this.textBoxUsage.Size = new System.Drawing.Size(316, 70);
            this.textBoxUsage.TabIndex = 7;
            this.textBoxUsage.Text = "Usage agreement:";
            this.textBoxUsage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // applicationLabel
            // 
            this.applicationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.applicationLabel.Location = new System.Drawing.Point(240, 30);
            this.applicationLabel.Name = "applicationLabel";
            this.applicationLabel.Size = new System.Drawing.Size(83, 14);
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
            this.wwwLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WwwLabelLinkClicked);
            // 
            // expiresLabel
            // 
            this.expiresLabel.Location = new System.Drawing.Point(240, 99);
            this.expiresLabel.Name = "expiresLabel";
            this.expiresLabel.Size = new System.Drawing.Size(97, 15);
            this.expiresLabel.TabIndex = 12;
            this.expiresLabel.Text = "YYYYMMDD";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(177, 99);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(44, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Expires:";
            // 
            // MMAboutDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(349, 315);
            this.Controls.Add(this.clientPanel);
            this.Name = "MMAboutDialog";
            this.ShowInTaskbar = false;
            this.Text = "About ?";
            this.bottomPanel.ResumeLayout(false);
            this.clientPanel.ResumeLayout(false);
            this.clientPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        private PictureBox pictureBox;
        private LinkLabel contactLabel;
        private Label label1;
        private Label label2;
        private Label label4;
        private Label versionLabel;
        private TextBox textBoxUsage;
        private Label applicationLabel;
        private Label label5;
        private LinkLabel wwwLabel;
        private Label expiresLabel;
        private Label label6;
        private System.ComponentModel.IContainer components;


    }
}
