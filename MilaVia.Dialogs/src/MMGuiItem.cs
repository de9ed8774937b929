/*
 * Binds one logical choice to the WinForms controls that show it, and keeps a group of such
 * choices mutually exclusive. Each MMGuiItem creates radio buttons or checkable menu items,
 * records them in its MMGuiItemControls list, tags them with itself and hooks their CheckedChanged
 * to its handler. When a control becomes checked, the item raises OnStateChanged, which MMGuiItems
 * wires to its own handler. That handler finds the item from the control's Tag, selects it, clears
 * every other item, then raises the group's OnStateChanged. Re-entry flags stop the Checked
 * changes made along the way from looping back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using MilaVia.Types;
using MilaVia.Classes;
using System.Collections.Generic;


namespace MilaVia.Dialogs
{
	/// <summary>
	/// Controls belonging to one item. Selected and Enabled store a flag and push it to every
	/// RadioButton or ToolStripMenuItem in the list; other control types are ignored.
	/// </summary>
	internal class MMGuiItemControls : ArrayList
	{
		private bool selected = false;
		private bool enabled = true;

		public MMGuiItemControls()
		{
		}

		/// <summary>
		/// Reads Checked for the two supported control types; anything else counts as not selected.
		/// </summary>
		public static bool IsSelected(object control)
		{
			if (control is ToolStripMenuItem)
				return (control as ToolStripMenuItem).Checked;
			else if (control is RadioButton)
				return (control as RadioButton).Checked;
			return false;
		}

		private void SetIsSelected(object control, bool bSetIsSelected)
		{
			if (control is ToolStripMenuItem)
				(control as ToolStripMenuItem).Checked = bSetIsSelected;
			else if (control is RadioButton)
				(control as RadioButton).Checked = bSetIsSelected;
		}

		private bool IsEnabled(object control)
		{
			if (control is ToolStripMenuItem)
				return (control as ToolStripMenuItem).Enabled;
			else if (control is RadioButton)
				return (control as RadioButton).Enabled;
			return false;
		}

		private void SetIsEnabled(object control, bool bSetIsEnabled)
		{
			if (control is ToolStripMenuItem)
				(control as ToolStripMenuItem).Enabled = bSetIsEnabled;
			else if (control is RadioButton)
				(control as RadioButton).Enabled = bSetIsEnabled;
		}
		
		/// <summary>
		/// Matches the exact runtime type, so subclasses are not found; returns the first match or
		/// null.
		/// </summary>
		public object FindControlByType(Type controlType)
		{
			foreach (object o in this)
			{
				if (o.GetType() == controlType)
					return o;
			}
			return null;
		}

		/// <summary>
		/// The Enabled and Selected getters return the last value assigned through their setters,
		/// not state read back from the controls.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
				foreach (object c in this)
					SetIsEnabled(c, enabled);
			}
		}

		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
				foreach (object c in this)
					SetIsSelected(c, selected);
			}
		}
	}

	public class MMGuiItem
	{
		protected object parent = null;

		public MMGuiItem(object parent, string displayName)
		{
			this.parent = parent;
			this.displayName = displayName;
		}

		MMGuiItemControls ItemControls = new MMGuiItemControls();
		private string displayName;

		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}

		public virtual string GetDisplayName()
		{
			return DisplayName;
		}
		
		/// <summary>
		/// Raised only when one of this item's controls becomes checked; MMGuiItems attaches its
		/// own handler here if none is set.
		/// </summary>
		public EventHandler OnStateChanged;
		private bool bIn = false;

		/// <summary>
		/// bIn guards against re-entry while the state is being changed. The event fires only for a
		/// control that has become checked; one being unchecked unselects the item.
		/// </summary>
		protected virtual void InternalStateChanged(object sender, EventArgs e)
		{
			if (bIn)
				return;
			// Changing ItemControls.Selected sets Checked on this item's other controls, which
			// calls this handler again. The same happens when MMGuiItems selects this item from
			// inside OnStateChanged. The flag makes those nested calls return at once.
			bIn = true;
			try
			{
				if (MMGuiItemControls.IsSelected(sender))
				{
					if (OnStateChanged != null)
						OnStateChanged(sender, e);
				}
				else
					ItemControls.Selected = false;
			}
			finally
			{
				bIn = false;
			}

		}

		/// <summary>
		/// Re-applies the translated display name to the first radio button and the first menu
		/// item; MMGuiItems.UpdateControls calls it for every item.
		/// </summary>
		public virtual void UpdateControls()
		{
			if (RadioButtonControl != null)
				RadioButtonControl.Text = MMUtils.ToString(MilaVia.Dialogs.MMApplication.DoTranslate(GetDisplayName()));
			if (ToolStripItem != null)
				ToolStripItem.Text = MMUtils.ToString(MilaVia.Dialogs.MMApplication.DoTranslate(GetDisplayName()));
			if (ToolStripMenuItem != null)
				ToolStripMenuItem.Text = MMUtils.ToString(MilaVia.Dialogs.MMApplication.DoTranslate(GetDisplayName()));
		}

		private ToolStripMenuItem ToolStripMenuItem
		{
			get
			{
				return ItemControls.FindControlByType(typeof(ToolStripMenuItem)) as ToolStripMenuItem;
			}
		}

		public RadioButton RadioButtonControl
		{
			get
			{
				return ItemControls.FindControlByType(typeof(RadioButton)) as RadioButton;
			}
		}

		public ToolStripItem ToolStripItem
		{
			get
			{
				// Matching is by exact type, and the ToolStripItem made here is a ToolStripMenuItem.
				return ItemControls.FindControlByType(typeof(ToolStripMenuItem)) as ToolStripItem;
			}
		}

		public bool Selected
		{
			get
			{
				return ItemControls.Selected;
			}
			set
			{
				ItemControls.Selected = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return ItemControls.Enabled;
			}
			set
			{
				ItemControls.Enabled = value;
			}
		}

		/// <summary>
		/// Tag holds this item so MMGuiItems can map the sender back to it. Adding the button to
		/// ItemControls lets Selected and Enabled reach it.
		/// </summary>
		public virtual Control CreateRadioButton(Control parent, int x, int y)
		{
			RadioButton radioButton = new RadioButton();
			radioButton.Text = GetDisplayName();
			radioButton.Left = x;
			radioButton.Top = y;
			radioButton.AutoSize = true;
			radioButton.Tag = this;
			radioButton.Parent = parent;
			radioButton.CheckedChanged += new EventHandler(InternalStateChanged);
			parent.Controls.Add (radioButton);
			ItemControls.Add(radioButton);
			return radioButton;
		}

		public virtual ToolStripItem CreateToolStrip(ToolStripMenuItem menuItem)
		{
			ToolStripMenuItem toolStripItem = new ToolStripMenuItem();
			toolStripItem.Text = GetDisplayName();
			toolStripItem.Checked = false;
			// CheckOnClick makes a click toggle Checked, which raises CheckedChanged into
			// InternalStateChanged.
			toolStripItem.CheckOnClick = true;
			toolStripItem.Tag = this;
			menuItem.DropDownItems.Add (toolStripItem);
			toolStripItem.CheckedChanged += new EventHandler(InternalStateChanged);
			ItemControls.Add(toolStripItem);
			return toolStripItem;
		}

		public void CustomTranslate()
		{
		}
	}

	public class MMGuiItems : List<MMGuiItem>
	{
		public EventHandler OnStateChanged;
		private bool bIn;
		
		public void CreateRadioButtons(Control parent)
		{
			// Buttons are stacked from (15, 25) with 5 pixels between them, e.g. buttons 17 pixels
			// high get tops 25, 47 and 69.
			int x = 15;
			int y = 25;

			foreach (MMGuiItem item in this)
			{
				// An item that already has an OnStateChanged handler keeps it and is not wired to
				// the group, so checking it does not clear the other items.
				if (item.OnStateChanged == null)
					item.OnStateChanged += new EventHandler(InternalStateChanged);
				Control radioButton = item.CreateRadioButton (parent, x, y);
				y += radioButton.Height + 5;
			}
		}

		public void AttachToMenu(ToolStripMenuItem menuItem)
		{
			foreach (MMGuiItem item in this)
			{
				if (item.OnStateChanged == null)
					item.OnStateChanged += new EventHandler(InternalStateChanged);
				
				item.CreateToolStrip(menuItem);
			}
		}

		/// <summary>
		/// Implementation of InternalStateChanged
		/// </summary>
		private void InternalStateChanged(object sender, EventArgs e)
		{
			if(bIn)
				return ;
			
			try
			{
				bIn = true;
				MMGuiItem item = null;
				// The Tag set when the control was created identifies the item. A sender of
				// another type, or one without an MMGuiItem tag, changes nothing.
				if (sender is ToolStripItem)
				{
					ToolStripItem toolStripItem = sender as ToolStripItem;
					item = toolStripItem.Tag as MMGuiItem;
				}
				else if (sender is RadioButton)
				{
					RadioButton radioButton = sender as RadioButton;
					item = radioButton.Tag as MMGuiItem;
				}
				if (item != null)
				{
					// Compared by reference; every other item, including ones already unselected,
					// is set to false, which unchecks their controls.
					foreach (MMGuiItem i in this)
					{
						if (i == item)
						{
							i.Selected = true;
						}
						else
						{
							i.Selected = false;
						}
					}
					if(item.Selected)
					{
						if(OnStateChanged != null)
							OnStateChanged(sender, e);
					}
				}
			}
			finally
			{
				bIn = false;
			}
		}

		/// <summary>
		/// The getter returns the first selected item or null. Setting null, or an item not in the
		/// list, clears every item.
		/// </summary>
		public virtual MMGuiItem Selected
		{
			get
			{
				foreach (MMGuiItem i in this)
				{
					if(i.Selected)
						return i;
				}
				return null;
			}
			set
			{
				foreach (MMGuiItem i in this)
				{
					if (i == value)
					{
						i.Selected = true;
					}
					else
					{
						i.Selected = false;
					}
				}
			}
		}

		public void EnableAll()
		{
			foreach (MMGuiItem i in this)
			{
				i.Enabled = true;
			}
		}

		public void UpdateControls()
		{
			foreach (MMGuiItem i in this)
				i.UpdateControls();
		}

		public void CustomTranslate()
		{
		}

	}
}
