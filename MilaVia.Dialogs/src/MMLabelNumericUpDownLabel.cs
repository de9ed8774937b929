/*
 * Shows a NumericUpDown between two auto-sized labels. The prefix docks left, the postfix docks
 * right, and the number box fills the width left between them. Minimum, Maximum, Value, Prefix and
 * Postfix pass straight through to the inner controls and keep no state of their own. When the
 * inner box's value changes, its event is forwarded to the single handler held in ValueChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MilaVia.Dialogs
{
    public class MMLabelNumericUpDownLabel : UserControl
    {
        /// <summary>
        /// Holds one handler, not an event list. Assigning ValueChanged replaces whatever was
        /// there, and null means changes are not reported.
        /// </summary>
        private System.EventHandler valueChanged;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NumericUpDown numericUpDown;
        private System.Windows.Forms.Label postfixLabel;
        private System.Windows.Forms.Label prefixLabel;

        public MMLabelNumericUpDownLabel()
        {
            InitializeComponent();
        }

        public decimal Minimum
        {
            get
            {
                return numericUpDown.Minimum;
            }
            set
            {
                numericUpDown.Minimum = value;
            }
        }

        public decimal Maximum
        {
            get
            {
                return numericUpDown.Maximum;
            }
            set
            {
                numericUpDown.Maximum = value;
            }
        }

        /// <summary>
        /// The setter goes straight to NumericUpDown, which throws ArgumentOutOfRangeException for
        /// a value outside Minimum..Maximum, so set the range first.
        /// </summary>
        public decimal Value
        {
            get
            {
                return numericUpDown.Value;
            }
            set
            {
                numericUpDown.Value = value;
            }
        }

        public string Prefix
        {
            get
            {
                return prefixLabel.Text;
            }
            set
            {
                prefixLabel.Text = value;
            }
        }

        public string Postfix
        {
            get
            {
                return postfixLabel.Text;
            }
            set
            {
                postfixLabel.Text = value;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        public System.EventHandler ValueChanged
        {
            get
            {
                return valueChanged;
            }
            set
            {
                valueChanged = value;
            }
        }

        /// <summary>
        /// Fires for user edits and for Value sets alike. The sender passed on is the inner
        /// NumericUpDown, not this control.
        /// </summary>
        private void NumericUpDownValueChanged(object sender, EventArgs e)
        {
            if (valueChanged != null)
                valueChanged(sender, e);
        }

        private void NumericUpDownValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.prefixLabel = new System.Windows.Forms.Label();
            this.postfixLabel = new System.Windows.Forms.Label();
            this.numericUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
            this.SuspendLayout();
            //
            // prefixLabel
            //
            this.prefixLabel.AutoSize = true;
            this.prefixLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.prefixLabel.Location = new System.Drawing.Point(0, 0);
            this.prefixLabel.Name = "prefixLabel";
            this.prefixLabel.Size = new System.Drawing.Size(10, 13);
            this.prefixLabel.TabIndex = 0;
            this.prefixLabel.Text = "-";
            //
            // postfixLabel
            //
            this.postfixLabel.AutoSize = true;
            this.postfixLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.postfixLabel.Location = new System.Drawing.Point(183, 0);
            this.postfixLabel.Name = "postfixLabel";
            this.postfixLabel.Size = new System.Drawing.Size(10, 13);
            this.postfixLabel.TabIndex = 1;
            this.postfixLabel.Text = "-";
            this.postfixLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // numericUpDown
            //
            this.numericUpDown.AutoSize = true;
            this.numericUpDown.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.numericUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericUpDown.Location = new System.Drawing.Point(10, 0);
            this.numericUpDown.Name = "numericUpDown";
            this.numericUpDown.Size = new System.Drawing.Size(173, 16);
            this.numericUpDown.TabIndex = 2;
            this.numericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDown.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.numericUpDown.ValueChanged += new System.EventHandler(this.NumericUpDownValueChanged);
            this.numericUpDown.Validating += new System.ComponentModel.CancelEventHandler(this.NumericUpDownValidating);
            //
            // MMLabelNumericUpDownLabel
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDown);
            this.Controls.Add(this.postfixLabel);
            this.Controls.Add(this.prefixLabel);
            this.Name = "MMLabelNumericUpDownLabel";
            this.Size = new System.Drawing.Size(193, 16);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
            this.PerformLayout();
        }
        #endregion
    }
}
