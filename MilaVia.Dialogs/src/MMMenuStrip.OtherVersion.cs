/*
 * Builds and searches nested menus from captions written as a path, such as "&File|{5}Save", where
 * '|' separates levels and an optional "{n}" prefix gives an order number. LocateToolStripItem
 * walks the path one level at a time. At each level it strips the order prefix with GetOrderValue,
 * looks for a match with FindMenuItem, and, when asked to, creates the missing item at the
 * position FindItemPosition picks from MergeIndex values. AddMenuItem uses that walk to create an
 * item and then attaches its click, image and update handlers. The menu item and button classes
 * each hold an OnUpdate callback that UpdateControls runs to refresh the Enabled state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MilaVia.Classes;
using MilaVia.Types;
using System.Drawing;

namespace MilaVia.Dialogs
{
    #region MMMenuStrip
    public class MMMenuStrip : MenuStrip
    {
        public MMMenuStrip()
        {
        }

        /// <summary>
        /// Strips a leading "{n}" order prefix from str and returns n, or -1 when there is none.
        /// For example, "{2}File" gives start 0 and end 2, so the inner text is "2", the method
        /// returns 2, and str becomes "File". str is changed only when the number parses to zero or
        /// more, so "{x}File" returns -1 and str stays as it is.
        /// </summary>
        public static int GetOrderValue(ref string str)
        {
            int start = str.IndexOf('{');
            int end = str.IndexOf('}');
            if (start < 0) return -1;
            if (end <= start) return -1;
            // A prefix with no caption after it, such as "{3}", is not treated as an order value,
            // so it stays the item's text.
            if (str.Length <= end + 1) return -1;
            string s = str.Substring(start, end - start + 1);
            s = s.Remove(0,1);
            s = s.Remove(s.Length-1,1);
            int od = MMUtils.GetAsInt(s, -1);
            if (od >= 0)
            {
                // Everything up to and including the '}' is cut, so any text before the '{' is
                // dropped as well. For example, "ab{2}File" becomes "File".
                str = str.Remove(0, end + 1);
            }
            return od;
        }

        /// <summary>
        /// Matches the whole caption with '&amp;' mnemonics ignored, so "File" finds "&amp;File".
        /// A separator ("-") never matches, so each one is added. The first match in collection
        /// order wins. Every item must be an MMToolStripMenuItem, or the foreach cast throws.
        /// </summary>
        private static MMToolStripMenuItem FindMenuItem(ToolStripItemCollection items, string menuCaption)
        {
            foreach (MMToolStripMenuItem m in items)
            {
                if (menuCaption != "-" && m.Text.Replace("&", "") == menuCaption.Replace("&", ""))
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks an item up by its full '|' path without creating anything. It returns null as soon
        /// as any level is missing.
        /// </summary>
        public static MMToolStripMenuItem FindMenuItem(MenuStrip menuStrip, string menuCaption)
        {
            return LocateToolStripItem(menuStrip, menuCaption, false);
        }

        /// <summary>
        /// Returns the index of the first item whose MergeIndex is greater than suggestedPosition,
        /// or the end of the list. For example, with MergeIndex values 1, 3 and 5 and a suggestion
        /// of 4, the result is 2, so the new item goes before the 5. A negative suggestion always
        /// appends.
        /// </summary>
        private static int FindItemPosition(ToolStripItemCollection items, int suggestedPosition)
        {
            if (suggestedPosition >= 0)
            {
                foreach (ToolStripItem item in items)
                {
                    if (item.MergeIndex > suggestedPosition)
                    {
                        return items.IndexOf(item);
                    }
                }
            }
            
            return items.Count;
        }

        /// <summary>
        /// Returns the item at the end of the path. Each segment is searched only among the
        /// children of the item found for the previous segment, starting from the strip's top-level
        /// items.
        /// </summary>
        public static MMToolStripMenuItem LocateToolStripItem(MenuStrip mainMenu, string menuCaption, bool CreateIfNotExists)
        {
            MMToolStripMenuItem parentItem = null;
            string[] mc;
            if (menuCaption.Contains("|"))
            {
                mc = menuCaption.Split('|');
            }
            else
            {
                mc = new string[]{ menuCaption };
            }

            foreach (string s in mc)
            {
                string s1 = s;
                // The order value is used only when an item is created. An existing item keeps its
                // MergeIndex and position.
                int ordervalue = GetOrderValue(ref s1);
                MMToolStripMenuItem ni = null;
                /* szukaj */
                if (parentItem == null)
                {
                    ni = FindMenuItem(mainMenu.Items, s1);
                }
                else
                {
                    ni = FindMenuItem(parentItem.DropDownItems, s1);
                }

                // A "-" segment never matches, so with creation enabled every separator in a path
                // is a new item, and without it the walk returns null.
                if (ni == null)
                {
                    if (CreateIfNotExists)
                    {
                        ni = new MMToolStripMenuItem(s1);
                        // Only a created item with an explicit order gets a MergeIndex. Its
                        // siblings keep whatever MergeIndex they already have, which
                        // FindItemPosition compares against.
                        if (ordervalue >= 0) ni.MergeIndex = ordervalue;
                        if (parentItem == null)
                        {
                            mainMenu.Items.Insert(FindItemPosition(mainMenu.Items, ordervalue), ni);
                        }
                        else
                        {
                            parentItem.DropDownItems.Insert(FindItemPosition(parentItem.DropDownItems, ordervalue), ni);
                        }
                    }
                    else
                    {
                        return null;
                    }
                }

                parentItem = ni;
            }

            return parentItem;
        }

        public MMToolStripMenuItem LocateToolStripItem(string menuCaption, bool CreateIfNotExists)
        {
            return LocateToolStripItem(this, menuCaption, CreateIfNotExists);
        }

        /// <summary>
        /// Creates the whole path if needed. If the item already exists, it is returned, and any
        /// handler passed in is added again on top of the ones it already has.
        /// </summary>
        public MMToolStripMenuItem AddMenuItem(string menuCaption, EventHandler handler, Image image, OnUpdateCommand updateHandler)
        {
            MMToolStripMenuItem ni = this.LocateToolStripItem(menuCaption, true);
            // Separators get no click handler, even if one is passed in.
            if (handler != null && ni.Text != "-") ni.Click += new EventHandler(handler);
            if (image !=  null) ni.Image = image;
            if(updateHandler != null) ni.OnUpdate += updateHandler;
            return ni;
        }

    }

    /// <summary>
    /// Attribute for methods that carries a caption, an image name and the name of an
    /// update-command method, all passed unchanged to MMUIAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class MMMainMenuAttribute : MMUIAttribute
    {
        public MMMainMenuAttribute(string caption, string imageName, string updateCommandMethod)
            : base(caption, imageName, updateCommandMethod)
        {
            
        }
    }

    public class MMToolStripButton : ToolStripButton
    {
        public OnUpdateCommand OnUpdate = null;

        public MMToolStripButton(string Text)
            : base(Text)
        {
        }

        /// <summary>
        /// Has the EventHandler signature, so it can be subscribed to any event. The current
        /// Enabled and Visible values are copied into the struct, the callback may change them
        /// through ref, and only the enabled value is written back.
        /// </summary>
        public void UpdateControls(Object sender, EventArgs e)
        {
            if (OnUpdate != null)
            {
                UpadateCommandStruct st;
                st.enabled = Enabled;
                st.visible = Visible;
                OnUpdate(ref st);
                Enabled = st.enabled;
            }
        }
    }

    public class MMToolStripMenuItem : ToolStripMenuItem
    {
        public OnUpdateCommand OnUpdate = null;
        
        public MMToolStripMenuItem(string Text) 
            : base(Text)
        {
        }

        /// <summary>
        /// Same update step as MMToolStripButton: the callback gets the current Enabled and Visible
        /// state by ref, and only Enabled is applied afterwards.
        /// </summary>
        public void UpdateControls(Object sender, EventArgs e)
        {
            if (OnUpdate != null)
            {
                UpadateCommandStruct st;
                st.enabled = Enabled;
                st.visible = Visible;
                OnUpdate(ref st);
                Enabled = st.enabled;
            }
        }
    }


    #endregion
}
