/*
 * Wraps a ComboBox in a user control that implements IMMControl. It adds a read-only flag that
 * disables the combo box and an Error text shown through an ErrorProvider. Setting Error re-runs
 * the resize logic, which narrows the combo box to leave room for the error icon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilaVia.Dialogs
{
	public class MMComboBox : UserControl, IMMControl
	{		
		private bool bReadOnly = false;

        protected bool bError = false;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProvider;
		protected System.Windows.Forms.ComboBox comboBox;

		public MMComboBox()
		{
			InitializeComponent();
		}

		public Control Control
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Reads and writes the inner combo box's text, not the user control's own.
		/// </summary>
		public string Text
		{
			get
			{
				return this.comboBox.Text;
			}
			set
			{
				this.comboBox.Text = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return this.bReadOnly;
			}
			set
			{
                // Read-only is shown by disabling the combo box, so the user can neither type into
                // it nor open its list.
                this.comboBox.Enabled = !value;
				this.bReadOnly = value;
			}
		}

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Example: width 266 and combo box 20 high give 264 normally, or 244 while an error is
            // shown.
            if (bError)
                this.comboBox.Width = this.Width - 2 - comboBox.Height;
            else
                this.comboBox.Width = this.Width - 2;
        }

        public string Error
        {
            set
            {
                // A null or empty value clears the icon and the extra space.
                if (value == null || value == "")
                {
                    errorProvider.Clear();
                    bError = false;
                }
                else
                {
                    errorProvider.SetError(comboBox, value);
                    bError = true;
                }
                OnResize(null);
            }
        }

        private void DoOnTextChanged(object sender, System.EventArgs e)
        {
            // Raises this control's TextChanged whenever the inner combo box text changes, so
            // handlers attached to the user control see the edits.
            base.OnTextChanged(e);
        }

        string IMMControl.Name
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.comboBox = new System.Windows.Forms.ComboBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox
            // 
            this.comboBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.comboBox.Location = new System.Drawing.Point(0, 0);
            this.comboBox.Name = "comboBox";
            this.comboBox.Size = new System.Drawing.Size(243, 20);
            this.comboBox.TabIndex = 1;
            this.comboBox.TextChanged += new System.EventHandler(this.DoOnTextChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // MMComboBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBox);
            this.Name = "MMComboBox";
            this.Size = new System.Drawing.Size(266, 21);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
