using System;
using System.Windows.Forms;
using MilaVia.Types;

namespace MilaVia.Dialogs
{
    public class MMToolStripButton : ToolStripButton
    {
        public MMToolStripButton(string Text)
            : base(Text)
        { }

        public OnUpdateCommand OnUpdate;

        /// <summary>
        /// The callback gets the current state by ref. Only its enabled flag is applied to the
        /// button.
        /// </summary>
        public void UpdateControls(object sender, EventArgs e)
        {
            if (OnUpdate != null)
            {
                UpadateCommandStruct ucs;
                ucs.enabled = this.Enabled;
                ucs.visible = this.Visible;

                OnUpdate(ref ucs);

                Enabled = ucs.enabled;
            }
        }
    }
}
