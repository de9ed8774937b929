/*
 * A step-by-step wizard built on MMForm: a tab control shows one page at a time above a bottom
 * panel holding Cancel, back and next buttons. The button handlers move the tab control's
 * SelectedIndex and then refresh the button text and visibility. OnResize positions the tab
 * control by hand so that its tab headers sit above the visible area.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace MilaVia.Dialogs
{
    public class MMWizzardDialog : MMForm
    {
        private System.ComponentModel.IContainer components;
        private Button cancelButton;
        private Button prevButton;
        private Button nextButton;
        private Panel bottomPanel;
        /// <summary>
        /// Protected so that derived dialogs can add their own pages.
        /// </summary>
        protected TabControl tabControl;

        public MMWizzardDialog()
        {
            InitializeComponent();
            this.ClientPanel.Dock = DockStyle.Fill;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
            {
                // Undocking lets OnResize set the bounds itself; while docked with Fill, the
                // layout would reset Left, Top and Height.
                tabControl.Dock = DockStyle.None;
            }
            UpdateControls();
            MMForm.AllignButtonsOnRight(bottomPanel);
        }
        [EditorBrowsable]
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (!DesignMode)
            {
                
                //zarovnam spodek s ovladanimi
                tabControl.Left = 0;
                tabControl.Width = this.Width;
                // A negative Top pushes the header strip out of view, and adding Top to the height
                // shortens it as well: a 500 pixel tall form with a 28 pixel panel gives a height
                // of 447, ending at 422.
                tabControl.Top = -25;
                tabControl.Height = this.Height - bottomPanel.Height + tabControl.Top;
                MMForm.AllignButtonsOnRight(bottomPanel);
            }
        }
        /// <summary>
        /// Updatuje vlastnosti viditelnosti ovladacich prvku
        /// </summary>
        protected override void UpdateControls(object sender, EventArgs e)
        {
            // With three pages, index 2 makes the next button read "Finish", and index 0 hides the
            // back button.
            base.UpdateControls(sender, e);

            //last page
            if (tabControl.SelectedIndex == tabControl.TabPages.Count - 1)
                nextButton.Text = "Finish";
            else
                nextButton.Text = "Next >";

            //first page
            if (tabControl.SelectedIndex == 0)
            {
                prevButton.Visible = false;
            }
            else
                prevButton.Visible = true;
        }

        private void PrevButtonClick(object sender, EventArgs e)
        {
            // The guard keeps the index from going below the first page.
            if (tabControl.SelectedIndex > 0)
                tabControl.SelectedIndex = tabControl.SelectedIndex - 1;
          UpdateControls();
            MMForm.AllignButtonsOnRight(bottomPanel);
        }

        private void NextButtonClick(object sender, EventArgs e)
        {
            // On the last page, next does not advance; it sets OK and closes the dialog.
            if (tabControl.SelectedIndex < tabControl.TabPages.Count - 1)
                tabControl.SelectedIndex = tabControl.SelectedIndex + 1;
            else
            {
                DialogResult = DialogResult.OK;
                this.Close();
            }
            UpdateControls();
            MMForm.AllignButtonsOnRight(bottomPanel);
        }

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
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.prevButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.clientPanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // clientPanel
            // 
            this.clientPanel.Controls.Add(this.tabControl);
            this.clientPanel.Controls.Add(this.bottomPanel);
            this.clientPanel.Size = new System.Drawing.Size(752, 472);
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.cancelButton);
            this.bottomPanel.Controls.Add(this.prevButton);
            this.bottomPanel.Controls.Add(this.nextButton);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 444);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(752, 28);
            this.bottomPanel.TabIndex = 0;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(475, 2);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // prevButton
            // 
            this.prevButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.prevButton.Location = new System.Drawing.Point(588, 2);
            this.prevButton.Name = "prevButton";
            this.prevButton.Size = new System.Drawing.Size(75, 23);
            this.prevButton.TabIndex = 1;
            this.prevButton.Text = "< back";
            this.prevButton.UseVisualStyleBackColor = true;
            this.prevButton.Click += new System.EventHandler(this.PrevButtonClick);
            // 
            // nextButton
            // 
            this.nextButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.nextButton.Location = new System.Drawing.Point(669, 2);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(75, 23);
            this.nextButton.TabIndex = 0;
            this.nextButton.Text = "next >";
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.NextButtonClick);
            // 
            // tabControl
            // 
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(752, 444);
            this.tabControl.TabIndex = 1;
            // 
            // MMWizzardDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(752, 472);
            this.Controls.Add(this.clientPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MMWizzardDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "MMWizzardDialog";
            this.clientPanel.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
