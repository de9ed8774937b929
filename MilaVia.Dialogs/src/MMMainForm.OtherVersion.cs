/*
 * Main window that builds its layout on demand. The first read of MainSplitContainer moves the
 * inherited ClientPanel into the top panel, and MMLogView puts a message list in the bottom panel.
 * On load, MMReflection.LoopMethods feeds the form's methods to callbacks that turn menu and tool
 * attributes into menu items and tool buttons. Each item's UpdateControls is chained onto
 * updateControlsHandler. The log view stays hidden until OnShown shows it and sizes the split;
 * MMApplication.AddLogMessage writes into it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using MilaVia.Types;
using MilaVia.Classes;

namespace MilaVia.Dialogs
{
	public class MMMainForm : MMForm
	{
		private SplitContainer mainSplitContainer;
		private MMMenuStrip mmMenuStrip;
		private MMToolStrip mmToolStrip;
		private MMMessagesListView mmLog;

		public MMMainForm() : base()
		{
		}

		/// <summary>
		/// Horizontal orientation stacks Panel1 above Panel2; ClientPanel leaves the form's own
		/// controls and moves into Panel1.
		/// </summary>
		public System.Windows.Forms.SplitContainer MainSplitContainer
		{
			get
			{
				if (mainSplitContainer == null)
				{
					mainSplitContainer = new  System.Windows.Forms.SplitContainer();
					mainSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
					mainSplitContainer.Dock =  System.Windows.Forms.DockStyle.Fill;
					this.Controls.Add ( mainSplitContainer);
					this.Controls.Remove(ClientPanel);
					mainSplitContainer.Panel1.Controls.Add(ClientPanel);
					mainSplitContainer.BringToFront();
				}
				return mainSplitContainer;
			}
		}

		/// <summary>
		/// In design mode nothing is created and null is returned; MMToolStrip and MMLogView behave
		/// the same way.
		/// </summary>
		public MMMenuStrip MMMenuStrip
		{
			get
			{
				if (mmMenuStrip == null && !DesignMode)
				{
					mmMenuStrip = new MMMenuStrip();
					mmMenuStrip.Parent = this;
				}
				return mmMenuStrip;
			}
		}

		public MMToolStrip MMToolStrip
		{
			get
			{
				if (mmToolStrip == null && !DesignMode)
				{
					mmToolStrip = new MMToolStrip();
					mmToolStrip.Dock = DockStyle.Top;
					this.Controls.Add(mmToolStrip);
					MMApplication.DoTranslate(mmToolStrip);
				}
				return mmToolStrip;
			}
		}
		
		/// <summary>
		/// The first read also creates MainSplitContainer, since the log goes into its Panel2.
		/// </summary>
		public MMMessagesListView MMLogView
		{
			get
			{
				if (mmLog == null && !DesignMode)
				{
					mmLog = new MMMessagesListView ();
					mmLog.Dock = DockStyle.Fill;
					MainSplitContainer.Panel2.Controls.Add(mmLog);
					mmLog.Clear();
					MMApplication.DoTranslate(mmLog);
				}
				return mmLog;
			}
		}
				
		
		/// <summary>
		/// The tagged method must match EventHandler, or CreateDelegate throws. UpdateCommandMethod
		/// names a public method of the concrete form type that must match OnUpdateCommand. A name
		/// that is not found leaves the item without an update callback.
		/// </summary>
		private void AddMenuStripItemCallback(	System.Reflection.MethodInfo methodInfo, 
												Attribute attribute)
		{
			MMMainMenuAttribute mainMenuDescriptor = attribute as MMMainMenuAttribute;
			if (mainMenuDescriptor == null)
				return ;

			// Get a Delegate for the method
			EventHandler method = (EventHandler) Delegate.CreateDelegate(typeof(EventHandler), this, methodInfo);

			//Get the image for the menu item
			Image image = MMApplication.DoGetImage(mainMenuDescriptor.ImageName);
			OnUpdateCommand onUpdateCommand = null;
			if(!string.IsNullOrEmpty(mainMenuDescriptor.UpdateCommandMethod))
			{
				Type type = this.GetType();
				System.Reflection.MethodInfo updateCommandMethodInfo = type.GetMethod(mainMenuDescriptor.UpdateCommandMethod);
				if(updateCommandMethodInfo != null)
					onUpdateCommand = (OnUpdateCommand)Delegate.CreateDelegate(typeof(OnUpdateCommand), this, updateCommandMethodInfo);
			}
			// create the menu item
			MMToolStripMenuItem item = MMMenuStrip.AddMenuItem(mainMenuDescriptor.Caption, method, image, onUpdateCommand);
			// Chained so that raising updateControlsHandler refreshes this item together with
			// every other created item.
			if (item != null)
				updateControlsHandler += new EventHandler(item.UpdateControls);
		}

		/// <summary>
		/// Items are added to MMMenuStrip, which is created on first access; the strip is then
		/// registered as the form's MainMenuStrip.
		/// </summary>
		private void BuildMainMenuStrip()
		{
			//Run the AddMenuStripItemCallback on all methods tagged with a MMMainMenuAttribute
			MilaVia.Classes.MMReflection.LoopMethods(this.GetType(), new MilaVia.Classes.MMReflection.LoopMethodsCallback(AddMenuStripItemCallback));
			//The AddMenuStripItemCallback will insert all menu items, and then add the menu to the form
			MainMenuStrip = MMMenuStrip;
		}

		/// <summary>
		/// Same steps as AddMenuStripItemCallback, but for MMMainToolAttribute and tool buttons;
		/// mainMenuDescriptor here holds the tool attribute.
		/// </summary>
		private void AddToolStripItemCallback(	System.Reflection.MethodInfo methodInfo, 
												Attribute attribute)
		{
			MMMainToolAttribute mainMenuDescriptor = attribute as MMMainToolAttribute;
			if (mainMenuDescriptor == null)
				return ;

			// Get a Delegate for the method
			EventHandler method = (EventHandler) Delegate.CreateDelegate(typeof(EventHandler), this, methodInfo);

			//Get the image for the menu item
			Image image = MMApplication.DoGetImage(mainMenuDescriptor.ImageName);
			OnUpdateCommand onUpdateCommand = null;
			if(!string.IsNullOrEmpty(mainMenuDescriptor.UpdateCommandMethod))
			{
				Type type = this.GetType();
				System.Reflection.MethodInfo updateCommandMethodInfo = type.GetMethod(mainMenuDescriptor.UpdateCommandMethod);
				if(updateCommandMethodInfo != null)
					onUpdateCommand = (OnUpdateCommand)Delegate.CreateDelegate(typeof(OnUpdateCommand), this, updateCommandMethodInfo);
			}
			//Create the tool button
			MMToolStripButton item = MMToolStrip.AddToolButton(mainMenuDescriptor.Caption, method, image, onUpdateCommand);
			if (item != null)
				updateControlsHandler += new EventHandler(item.UpdateControls);
		}

		private void BuildMainToolStrip()
		{
			//Run the AddToolStripItemCallback on all methods tagged with a MMMainToolAttribute
			MilaVia.Classes.MMReflection.LoopMethods(this.GetType(), new MilaVia.Classes.MMReflection.LoopMethodsCallback(AddToolStripItemCallback));
		}
		
		protected virtual bool IsMainMenuVisible()
		{
			return true;
		}

		protected virtual bool IsMainToolStripVisible()
		{
			return true;
		}

		protected virtual bool IsMainLogViewVisible()
		{
			return true;
		}

		/// <summary>
		/// Menus and tools are built only outside the designer, and only when the virtual
		/// visibility checks allow. Hiding the log hides Panel2 but still creates the split
		/// container. UpdateControls then runs once so new items get their initial state.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			if (!DesignMode)
			{
				if(IsMainMenuVisible())
					BuildMainMenuStrip();
				if(IsMainToolStripVisible())
					BuildMainToolStrip();
				if (!IsMainLogViewVisible())
					MainSplitContainer.Panel2.Visible  = false;
				UpdateControls(this, e);
			}
		}

		/// <summary>
		/// The log is hidden before base.OnShown and shown afterwards only when allowed; reading
		/// MMLogView creates it either way. SplitterDistance is the top panel's height, so a client
		/// height of 600 gives 480, leaving about 120 pixels, less the splitter, for the log.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			MMLogView.Visible = false;
			base.OnShown (e);			
			if (IsMainLogViewVisible())
			{
				MMLogView.Visible = IsMainLogViewVisible();
				MainSplitContainer.SplitterDistance = this.ClientSize.Height - 120;
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
		}
		/// <summary>
		/// Uses the field rather than MMMenuStrip, so no strip is created here; it holds null until
		/// a menu has been built.
		/// </summary>
		public virtual void CustomTranslate()
		{
			MMApplication.DoTranslate(mmMenuStrip);
		}
	}
}
