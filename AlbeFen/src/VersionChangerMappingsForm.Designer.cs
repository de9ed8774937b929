namespace AlbeFen
{
    partial class VersionChangerMappingsForm
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label idTopLabel;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button defaultButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            idTopLabel = new System.Windows.Forms.Label();
            splitContainer2 = new System.Windows.Forms.SplitContainer();
            label1 = new System.Windows.Forms.Label();
            splitContainer3 = new System.Windows.Forms.SplitContainer();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            defaultButton = new System.Windows.Forms.Button();
            bottomPanel.SuspendLayout();
            clientPanel.SuspendLayout();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            splitContainer3.Panel1.SuspendLayout();
            splitContainer3.Panel2.SuspendLayout();
            splitContainer3.SuspendLayout();
            SuspendLayout();
            // 
            // buttonOk
            // 
            buttonOk.Location = new System.Drawing.Point(70, 2);
            buttonOk.Size = new System.Drawing.Size(75, 22);
            buttonOk.Click += ButtonOkClick;
            // 
            // buttonCancel
            // 
            buttonCancel.Location = new System.Drawing.Point(155, 2);
            buttonCancel.Size = new System.Drawing.Size(75, 22);
            // 
            // bottomPanel
            // 
            bottomPanel.Controls.Add(defaultButton);
            bottomPanel.Location = new System.Drawing.Point(0, 473);
            bottomPanel.Size = new System.Drawing.Size(629, 26);
            bottomPanel.Controls.SetChildIndex(defaultButton, 0);
            bottomPanel.Controls.SetChildIndex(buttonCancel, 0);
            bottomPanel.Controls.SetChildIndex(buttonOk, 0);
            // 
            // clientPanel
            // 
            clientPanel.Controls.Add(splitContainer1);
            clientPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            clientPanel.Size = new System.Drawing.Size(629, 499);
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.Location = new System.Drawing.Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            splitContainer1.Panel1.Controls.Add(idTopLabel);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(splitContainer2);
            splitContainer1.Size = new System.Drawing.Size(629, 499);
            splitContainer1.SplitterDistance = 209;
            splitContainer1.TabIndex = 0;
            // 
            // idTopLabel
            // 
            idTopLabel.Dock = System.Windows.Forms.DockStyle.Top;
            idTopLabel.Location = new System.Drawing.Point(0, 0);
            idTopLabel.Name = "idTopLabel";
            idTopLabel.Size = new System.Drawing.Size(209, 36);
            idTopLabel.TabIndex = 0;
            idTopLabel.Text = "Id";
            idTopLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // splitContainer2
            // 
            splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer2.Location = new System.Drawing.Point(0, 0);
            splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            splitContainer2.Panel1.BackColor = System.Drawing.Color.Silver;
            splitContainer2.Panel1.Controls.Add(label1);
            // 
            // splitContainer2.Panel2
            // 
            splitContainer2.Panel2.Controls.Add(splitContainer3);
            splitContainer2.Size = new System.Drawing.Size(416, 499);
            splitContainer2.SplitterDistance = 138;
            splitContainer2.TabIndex = 0;
            // 
            // label1
            // 
            label1.Dock = System.Windows.Forms.DockStyle.Top;
            label1.Location = new System.Drawing.Point(0, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(138, 36);
            label1.TabIndex = 1;
            label1.Text = ".NET C#";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // splitContainer3
            // 
            splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer3.Location = new System.Drawing.Point(0, 0);
            splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            splitContainer3.Panel1.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            splitContainer3.Panel1.Controls.Add(label2);
            // 
            // splitContainer3.Panel2
            // 
            splitContainer3.Panel2.BackColor = System.Drawing.Color.Silver;
            splitContainer3.Panel2.Controls.Add(label3);
            splitContainer3.Size = new System.Drawing.Size(274, 499);
            splitContainer3.SplitterDistance = 90;
            splitContainer3.TabIndex = 0;
            // 
            // label2
            // 
            label2.Dock = System.Windows.Forms.DockStyle.Top;
            label2.Location = new System.Drawing.Point(0, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(90, 36);
            label2.TabIndex = 1;
            label2.Text = ".NET VB";
            label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            label3.Dock = System.Windows.Forms.DockStyle.Top;
            label3.Location = new System.Drawing.Point(0, 0);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(180, 36);
            label3.TabIndex = 1;
            label3.Text = "MFC C++";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // defaultButton
            // 
            defaultButton.Location = new System.Drawing.Point(240, 2);
            defaultButton.Name = "defaultButton";
            defaultButton.Size = new System.Drawing.Size(115, 22);
            defaultButton.TabIndex = 2;
            defaultButton.Text = "Reset to default";
            defaultButton.UseVisualStyleBackColor = true;
            defaultButton.Click += defaultButtonClick;
            // 
            // VersionChangerMappingsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(629, 499);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            MinimumSize = new System.Drawing.Size(600, 500);
            Name = "VersionChangerMappingsForm";
            ShowInTaskbar = false;
            Text = "Version Changer Mappings";
            bottomPanel.ResumeLayout(false);
            clientPanel.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.ResumeLayout(false);
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel2.ResumeLayout(false);
            splitContainer2.ResumeLayout(false);
            splitContainer3.Panel1.ResumeLayout(false);
            splitContainer3.Panel2.ResumeLayout(false);
            splitContainer3.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
