/*
 * Creates a new MMToolStripButton on each call, with Owner set to this strip and the given click
 * handler, image and update callback attached when not null. Existing buttons are not searched for
 * the caption.
 */
using System;
using MilaVia.Types;
using System.Windows.Forms;
using System.Drawing;

namespace MilaVia.Dialogs
{
    public class MMToolStrip : ToolStrip
    {
        public MMToolStrip()
        {
        }

        public MMToolStripButton AddToolButton(string buttonCaption, EventHandler handler, Image image, OnUpdateCommand updateHandler)
        {
            MMToolStripButton tb = new MMToolStripButton(buttonCaption);
            tb.Owner = this;
            if (handler != null)
                tb.Click += new EventHandler(handler);
            if (image != null)
                tb.Image = image;
            if (updateHandler != null)
                tb.OnUpdate += updateHandler;
            return tb;
        }
    }
}
