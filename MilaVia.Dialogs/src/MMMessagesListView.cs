/*
 * Collects log messages and shows them in a ListView running in virtual mode. MMMessagesContainter
 * keeps every shown message in one buffer and its selection flag in a parallel buffer, plus
 * buffers split by message type, all under one lock. A change count is kept and a _changed flag is
 * set. UpdateListView switches a ListView into virtual mode on its first call and then pushes the
 * current count to it. The view calls back into OnRetrieveVirtualItem for each visible row, which
 * maps the row to a stored message, in reverse when ReversedOrder is set. MMMessagesListView owns
 * one such container, routes AddMessage and Clear through it, and offers context-menu commands
 * that copy rows to the clipboard as semicolon-separated text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using MilaVia.Classes;
using MilaVia.Types;
using System.Drawing;

namespace MilaVia.Dialogs
{
    #region MMMessagesContainter
    public class MMMessagesContainter
    {
        /// <summary>
        /// Set by every change to the content, the size or the order, and cleared by UpdateListView
        /// once the view has been refreshed. This lets repeated updates skip refreshing when
        /// nothing changed.
        /// </summary>
        private bool _changed;
        private bool _reversedOrder;
        /// <summary>
        /// Number of messages the view should show. It never goes above the buffer size, because
        /// AddLogMessage stops counting there and the Size setter lowers it.
        /// </summary>
        private int _MessageCount;
        /// <summary>
        /// The starting sizes of these buffers are replaced at once, because the constructor
        /// assigns Size to every buffer.
        /// </summary>
        private MMCustomMessagesLogBuffer allMessages = new MMCustomMessagesLogBuffer(300);
        private MMCustomMessagesLogBuffer selectionState = new MMCustomMessagesLogBuffer(300);

        private MMCustomMessagesLogBuffer warnings = new MMCustomMessagesLogBuffer(100);
        private MMCustomMessagesLogBuffer errors = new MMCustomMessagesLogBuffer(100);
        private MMCustomMessagesLogBuffer informations = new MMCustomMessagesLogBuffer(100);

        private Object _mutex = "This is mutex for messages container";

        /// <summary>
        /// Assigning Size here, instead of only storing it, resizes all five buffers to the same
        /// capacity.
        /// </summary>
        public MMMessagesContainter(int size)
        {
            Size = size;
        }

        public int MessageCount
        {
            get
            {
                return _MessageCount;
            }
        }

        public int Size
        {
            get
            {
                return allMessages.Size;
            }
            // All buffers are resized together, so message indexes and selection indexes keep
            // matching. Shrinking below the current count lowers the count and marks the view for
            // refresh.
            set
            {
                lock (_mutex)
                {
                    allMessages.Size = value;
                    selectionState.Size = value;
                    errors.Size = value;
                    informations.Size = value;
                    warnings.Size = value;
                    if (_MessageCount > value)
                    {
                        _MessageCount = value;
                        _changed = true;
                    }
                }
            }
        }

        public bool ReversedOrder
        {
            get
            {
                return _reversedOrder;
            }
            set
            {
                _reversedOrder = value;
                _changed = true;
            }
        }

        public void Clear()
        {
            lock (_mutex)
            {
                allMessages.Clear();
                selectionState.Clear();
                errors.Clear();
                warnings.Clear();
                informations.Clear();
                _MessageCount = 0;
                _changed = true;
            }
        }

        /// <summary>
        /// A new MMLogMessage is built from the argument and stored, not the caller's object. The
        /// message also goes into its type's buffer. DEBUG messages return early, before the shared
        /// buffer, so they are never counted or shown.
        /// </summary>
        public void AddLogMessage(MMLogMessage message)
        {
            lock (_mutex)
            {
                MMLogMessage m = new MMLogMessage(message);

                if (m.MessageType == MMLogMessageType.ERROR)
                {
                    errors.Add(m);
                }
                else if (m.MessageType == MMLogMessageType.INFORMATION)
                {
                    informations.Add(m);
                }
                else if (m.MessageType == MMLogMessageType.WARNING)
                {
                    warnings.Add(m);
                }
                else if (m.MessageType == MMLogMessageType.DEBUG)
                {
                    return;
                }

                allMessages.Add(m);
                // Each message gets a matching unselected flag in the same position, which
                // GetSelection and SetSelection rely on.
                selectionState.Add(false);

                // Once the count reaches the buffer size it stays there, while new messages keep
                // being added to the buffer.
                if (_MessageCount < allMessages.Size)
                {
                    _MessageCount++;
                }
                _changed = true;
                
            }
        }

        /// <summary>
        /// Returns null when the buffer gives back nothing for the index or an object that is not
        /// an MMLogMessage. OnRetrieveVirtualItem turns that null into a placeholder row.
        /// </summary>
        public MMLogMessage GetMessage(int index)
        {
            return allMessages.GetAt(index) as MMLogMessage;
        }

        /// <summary>
        /// An index with no stored flag reads as not selected.
        /// </summary>
        public bool GetSelection(int index)
        {
            Object o = selectionState.GetAt(index);
            return (o != null) && ((bool)o);
        }

        public void SetSelection(int index, bool selection)
        {
            selectionState.SetAt(index, selection);
        }

        /// <summary>
        /// Adds the Time, Module and Message columns only when the view has no columns yet, so a
        /// second call does nothing.
        /// </summary>
        private void CreateListViewColumns(ListView listView)
        {
            if (listView.Columns.Count == 0)
            {
                listView.Columns.Add("Time", 150);
                listView.Columns.Add("Module", 200);
                ColumnHeader ch = listView.Columns.Add("Message", 300);
                ch.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
        }

        /// <summary>
        /// The first call, while the view is not yet virtual, sets up columns, hooks the item
        /// callback and switches on virtual mode. After that, the check is false and the setup is
        /// not repeated. Calls made while nothing changed do nothing under the lock.
        /// </summary>
        public void UpdateListView(ListView listView)
        {
            if (listView == null) return;

            if (!listView.VirtualMode)
            {
                CreateListViewColumns(listView);
                listView.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(OnRetrieveVirtualItem);
                listView.VirtualMode = true;
                listView.MultiSelect = true;
                listView.View = View.Details;
                listView.LabelEdit = false;
                listView.GridLines = true;
                listView.FullRowSelect = true;
                listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            }
            lock (_mutex)
            {
                if (_changed)
                {
                    // VirtualListSize is only assigned when the count differs. The view is
                    // refreshed on every change, also when a full buffer keeps its count.
                    if (_MessageCount != listView.VirtualListSize)
                    {
                        listView.VirtualListSize = _MessageCount;
                    }
                    listView.Refresh();
                    _changed = false;
                }
            }
        }

        /// <summary>
        /// Called by the ListView for each row it needs to draw. The row's display index is turned
        /// into a buffer index, and the row is built from that message, its selection flag and a
        /// colour by type.
        /// </summary>
        public void OnRetrieveVirtualItem(Object sender, RetrieveVirtualItemEventArgs e)
        {
            int index = e.ItemIndex;

            if (ReversedOrder)
            {
                if (_MessageCount > 0)
                {
                    // For example, with 5 messages, display row 0 reads index 4 and row 4 reads
                    // index 0, so the last stored message is shown first.
                    index = _MessageCount - 1 - index;
                }
                else
                {
                    index = 0;
                }
            }
            MMLogMessage m = GetMessage(index);
            if (m != null)
            {
                e.Item = new ListViewItem(new string[] { m.TimeStamp.ToString(), m.Name, m.Message });
                e.Item.Tag = m.FileName;
                // The icon index is the numeric value of the message type, so the view's image
                // list must follow the enum order.
                e.Item.ImageIndex = (int)m.MessageType;

                e.Item.ToolTipText = m.Message;
                e.Item.Selected = GetSelection(index);
                e.Item.Tag = m.FileName;
                if (m.MessageType == MMLogMessageType.ERROR)
                {
                    e.Item.ForeColor = Color.Red;
                }
                else if (m.MessageType == MMLogMessageType.WARNING)
                {
                    e.Item.ForeColor = Color.Blue;
                }
            }
            else
            {
                // A row that must still be given to the view when no message exists at the index,
                // so it is filled with "?" in every column.
                e.Item = new ListViewItem(new string[] { "?", "?", "?" });
                e.Item.Tag = null;
                e.Item.ImageKey = null;
                e.Item.ToolTipText = "?";
            }
        }
    }
    #endregion

    public class MMMessagesListView : ListView
    {
        private MMMessagesContainter _messagesContainer = null;
        /// <summary>
        /// Created on first use with room for 1000 messages and newest-first order. Every member
        /// reaches the container through this property, never through the field.
        /// </summary>
        private MMMessagesContainter messagesContainer
        {
            get
            {
                if (_messagesContainer == null)
                {
                    _messagesContainer = new MMMessagesContainter(1000);
                    _messagesContainer.ReversedOrder = true;
                }
                return _messagesContainer;
            }
        }

        /// <summary>
        /// Each added message refreshes the view at once. The file name passed to the message is
        /// null, so the row Tag of these rows is null.
        /// </summary>
        public void AddMessage(string caption, string message, MMLogMessageType messageType)
        {
            messagesContainer.AddLogMessage(new MMLogMessage(caption, message, null, messageType));
            messagesContainer.UpdateListView(this);
        }

        private ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
        
        /// <summary>
        /// Builds the right-click menu with two copy commands, a separator and Clear.
        /// ShowItemToolTips makes each row's ToolTipText, the full message, appear on hover.
        /// </summary>
        public MMMessagesListView()
        {
            ToolStripMenuItem tsmi1 = new ToolStripMenuItem();
            tsmi1.Text = "Copy selected rows only";
            tsmi1.Click += new EventHandler(DoCopySelected);
            contextMenuStrip.Items.Add(tsmi1);

            ToolStripMenuItem tsmi2 = new ToolStripMenuItem();
            tsmi2.Text = "Copy all rows";
            tsmi2.Click += new EventHandler(DoCopyAll);
            contextMenuStrip.Items.Add(tsmi2);

            contextMenuStrip.Items.Add("-");

            ToolStripMenuItem tsmi3 = new ToolStripMenuItem();
            tsmi3.Text = "Clear";
            tsmi3.Click += new EventHandler(DoClear);
            contextMenuStrip.Items.Add(tsmi3);

            this.ContextMenuStrip = contextMenuStrip;
            this.ShowItemToolTips = true;
        }

        /// <summary>
        /// The result is passed to Clipboard.SetText only when it is not empty, because that method
        /// does not accept an empty string.
        /// </summary>
        private void DoCopyAll(object sender, EventArgs e)
        {
            string s = GetCsvStrings(false);
            if (s.Length > 0)
            {
                Clipboard.SetText(s);
            }
        } 

        private void DoCopySelected(object sender, EventArgs e)
        {
            string s = GetCsvStrings(true);
            if (s.Length > 0)
            {
                Clipboard.SetText(s);
            }
        } 

        /// <summary>
        /// Each row becomes its subitem texts, each followed by "; ", and then a line break. In
        /// virtual mode, reading Items asks OnRetrieveVirtualItem for each row, so the copy matches
        /// what is shown, including the reversed order.
        /// </summary>
        private string GetCsvStrings(bool bOnlySelected) 
        {
            StringBuilder sb = new StringBuilder();
            if (bOnlySelected) 
            {
                for (int i = 0; i < this.SelectedIndices.Count; i++) 
                {
                    ListViewItem item = this.Items[this.SelectedIndices[i]];
                    foreach (ListViewItem.ListViewSubItem subItem in item.SubItems) {
                        sb.Append(subItem.Text + "; ");
                    }
                    sb.AppendLine();
                }
            } 
            else 
            {
                if (this.Items != null) 
                {
                    for (int i = 0; i < this.Items.Count; i++) 
                    {
                        ListViewItem item = this.Items[i];
                        foreach (ListViewItem.ListViewSubItem subItem in item.SubItems) {
                            sb.Append(subItem.Text + "; ");
                        }
                        sb.AppendLine();
                    }
                }
            }
            return sb.ToString();        
        }

        /// <summary>
        /// After the container is emptied, UpdateListView sets the view's virtual size to 0.
        /// </summary>
        private void DoClear(object sender, EventArgs e)
        {
            messagesContainer.Clear();
            messagesContainer.UpdateListView(this);
        }

        /// <summary>
        /// Clears the ListView's own items and columns, then empties the container. In virtual mode
        /// the items are the container's, and the columns stay, since UpdateListView would not
        /// create them again.
        /// </summary>
        public new void Clear()
        {
            if (!VirtualMode)
                base.Clear();
            DoClear(this, null);
        }
               
    }
}
