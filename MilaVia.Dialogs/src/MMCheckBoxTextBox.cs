/*
 * Puts a check box, docked at the left, beside an MMTextBox's text box. Its CheckedChanged is
 * forwarded to the public CheckedChanged delegate with this control as sender, and the inherited
 * text box is narrowed so both fit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilaVia.Dialogs
{
	public class MMCheckBoxTextBox : MMTextBox
	{		
		public EventHandler CheckedChanged;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox checkBox;

		public MMCheckBoxTextBox()
		{
			InitializeComponent();
		}

		public bool Checked
		{
			get
			{
				return checkBox.Checked;
			}
			set
			{
				checkBox.Checked = value;
			}
		}

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            
            // checkBox is null until InitializeComponent runs. Example: width 266, check box 23
            // and text box 20 high give 241, or 221 while an error icon needs room.
            if (checkBox != null)
            {
                if (this.bError)
                    this.textBox.Width = this.Width - checkBox.Width - 2 - this.textBox.Height;
                else
                    this.textBox.Width = this.Width - checkBox.Width - 2;
            }
        }

		private void CheckBoxCheckedChanged(object sender, EventArgs e)
		{
			if (CheckedChanged != null)
			{
				CheckedChanged(this, e);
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
			this.checkBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.Location = new System.Drawing.Point(23, 0);
			// 
			// checkBox
			// 
			this.checkBox.AutoSize = true;
			this.checkBox.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBox.Dock = System.Windows.Forms.DockStyle.Left;
			this.checkBox.Location = new System.Drawing.Point(0, 0);
			this.checkBox.Name = "checkBox";
			this.checkBox.Size = new System.Drawing.Size(23, 21);
			this.checkBox.TabIndex = 0;
			this.checkBox.Text = "    ";
			this.checkBox.UseVisualStyleBackColor = true;
			this.checkBox.CheckedChanged += new System.EventHandler(this.CheckBoxCheckedChanged);
			// 
			// MMCheckBoxTextBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.checkBox);
			this.Name = "MMCheckBoxTextBox";
			this.Controls.SetChildIndex(this.checkBox, 0);
			this.Controls.SetChildIndex(this.textBox, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
