/*
 * Finds or builds menu items from a caption path such as "{2}File|{}{-}Save", where '|' separates
 * levels and each level may begin with an order token and then a separator token.
 * LocateToolStripItem walks the levels, matching captions without '&' among the children of the
 * item found so far. For a missing level it either returns null or creates the item, placed by
 * MergeIndex. AddMenuItem attaches handlers to the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using MilaVia.Types;
using MilaVia.Classes;

namespace MilaVia.Dialogs
{
    public class MMMenuStrip : MenuStrip
    {

        public MMMenuStrip()
        {
        }

        /// <summary>
        /// Takes the text between the first opening and the first closing bracket. Returns null and
        /// leaves str unchanged when there is no opening bracket, or when the closing one is
        /// missing or comes first.
        /// </summary>
        private static string GetValueInBrackets(char openingBracket, char closingBracket, ref string str)
        {
            int openingBracketIndex = str.IndexOf(openingBracket);
            int closingBracketIndex = str.IndexOf(closingBracket);
            if (openingBracketIndex < 0) return null;//brak znacznika
            if (closingBracketIndex <= openingBracketIndex) return null;//nie ma ukladu {*}
            // At least one character must follow the closing bracket, so a segment like "{3}" is
            // not parsed and stays as the caption.
            if (str.Length <= closingBracketIndex + 1) return null;//nie ma doszej litery poza {n}
            string token = str.Substring(openingBracketIndex, closingBracketIndex - openingBracketIndex + 1);
            token = token.Remove(0, 1);//remove '{'
            token = token.Remove(token.Length - 1, 1);//remove '}'
            // Cuts from index 0, so text before the opening bracket is lost too: "ab{2}cd" leaves
            // "cd".
            str = str.Remove(0, closingBracketIndex + 1);
            return token;
        }

        public static int GetOrderValue(ref string str)
        {
            //first before '|'
            string s = GetValueInBrackets('{', '}', ref str);
            // -1 means no order, which is also the result for an empty token, so "{}" can fill the
            // order slot and let a separator token follow.
            int position = -1;
            if (!string.IsNullOrEmpty(s))
                position = MMUtils.GetAsInt(s, -1);
            return position;
        }

        public static bool HasSeparatorBefore(ref string str)
        {
            // In LocateToolStripItem this runs after GetOrderValue and so reads the second token.
            // "{-}Save" hands "-" to the order call and gives no separator, while "{}{-}Save"
            // gives a separator.
            string s = GetValueInBrackets('{', '}', ref str);
            bool sep = false;
            if (!string.IsNullOrEmpty(s))
                sep = s == "-";
            return sep;
        }

        private static MMToolStripMenuItem FindMenuItem(ToolStripItemCollection items, string menuCaption)
        {
            foreach (object o in items)
            {
                MMToolStripMenuItem mi = o as MMToolStripMenuItem;
                // Matching is by the whole caption and ignores '&', so "File" finds "&File" but not
                // "&File Manager". Items that are not MMToolStripMenuItem are skipped.
                if (mi != null && mi.Text.Replace("&", "") == menuCaption.Replace("&", ""))
                    return mi;
            }
            return null;
        }

        public static MMToolStripMenuItem FindMenuItem(MenuStrip menuStrip, string menuCaption)
        {
            return LocateToolStripItem(menuStrip, menuCaption, false);
        }

        private static int FindItemPosition(ToolStripItemCollection items, int suggestedPosition)
        {
            // Returns the index of the first item whose MergeIndex is greater, so new items go
            // after any with the same value. With no order, or nothing greater, the item is
            // appended. Example: values 0, 5, 10 with suggestion 5 give index 2.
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

        public static MMToolStripMenuItem LocateToolStripItem(MenuStrip mainMenu, string menuCaption, bool CreateIfNotExists)
        {
            MMToolStripMenuItem item = null;
            string[] menuStructure;
            if (menuCaption.Contains("|"))
                menuStructure = menuCaption.Split('|');
            else
                menuStructure = new string[1] { menuCaption };

            foreach (string iter in menuStructure)
            {
                string str = iter;
                int MergeIndex = GetOrderValue(ref str);
                bool AddSeparatorBefore = HasSeparatorBefore(ref str);

                MMToolStripMenuItem newItem = null;
                if (item == null)
                    newItem = FindMenuItem(mainMenu.Items, str);
                else
                    newItem = FindMenuItem(item.DropDownItems, str);

                // An existing item is reused as is. Its MergeIndex is kept and no separator is
                // added, even if the segment asks for one.
                if (newItem == null)
                {
                    if (CreateIfNotExists)
                    {
                        //tworzenie separatora
                        ToolStripSeparator separator = null;
                        if (AddSeparatorBefore)
                        {
                            separator = new ToolStripSeparator();
                            separator.MergeIndex = MergeIndex;
                        }

                        newItem = new MMToolStripMenuItem(str);
                        if (MergeIndex >= 0)
                            newItem.MergeIndex = MergeIndex;

                        if (item == null)
                        {
                            //main item
                            int pos = FindItemPosition(mainMenu.Items, MergeIndex);
                            mainMenu.Items.Insert(pos, newItem);
                            // Inserting the separator at the same index afterwards pushes the item
                            // down one, leaving the separator directly before it.
                            if (separator != null)
                                mainMenu.Items.Insert(pos, separator);
                        }
                        else
                        {
                            int pos = FindItemPosition(item.DropDownItems, MergeIndex);
                            item.DropDownItems.Insert(FindItemPosition(item.DropDownItems, MergeIndex), newItem);
                            if (separator != null)
                                item.DropDownItems.Insert(pos, separator);
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                item = newItem;
            }
            return item;
        }

        public MMToolStripMenuItem LocateToolStripItem(string menuCaption, bool CreateIfNotExists)
        {
            return LocateToolStripItem(this, menuCaption, CreateIfNotExists);
        }

        /// <summary>
        /// Each call adds the handlers again, so two calls with one caption attach the click
        /// handler twice to the same item.
        /// </summary>
        public MMToolStripMenuItem AddMenuItem(string menuCaption, EventHandler handler, Image image, OnUpdateCommand updateHandler)
        {
            MMToolStripMenuItem mi = LocateToolStripItem(menuCaption, true);
            if (handler != null)
                mi.Click += new EventHandler(handler);
            if (image != null)
                mi.Image = image;
            if (updateHandler != null)
                mi.OnUpdate += updateHandler;
            return mi;
        }
    }

}
