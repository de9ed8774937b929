/*
 * Tool strip whose AddToolButton creates an MMToolStripButton with the given caption, click
 * handler, image and update callback, and places it on this strip.
 */
using System;
using System.Windows.Forms;
using MilaVia.Types;
using System.Drawing;

namespace MilaVia.Dialogs
{
    #region MMToolStrip
    public class MMToolStrip : ToolStrip
    {
        public MMToolStrip()
        {
        }


        public MMToolStripButton AddToolButton(string buttonCaption, EventHandler handler, Image image, OnUpdateCommand updateHandler)
        {
            MMToolStripButton button = new MMToolStripButton(buttonCaption);
            // Assigning Owner places the button on this strip, so the caller does not add it to
            // Items.
            button.Owner = this;
            if (handler != null) button.Click += new EventHandler(handler);
            if (image != null) button.Image = image;
            if(updateHandler != null) button.OnUpdate += updateHandler;
            return button;
        }

    }
    #endregion
}
