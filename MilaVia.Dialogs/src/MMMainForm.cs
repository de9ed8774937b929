/*
 * Provides a main application window with a status bar, a collapsible message log, a menu strip, a
 * tool strip and an optional tray icon, plus the attributes and the message store that feed them.
 * Most controls are created lazily by their property getters, and reading a property adds the
 * control to the form. OnLoad builds the strips from methods marked with UI attributes and wires
 * them to updateControlsHandler. OnShown then creates the log view, sizes the splitter and applies
 * the log visibility stored in the registry. A message goes from AddLogViewMessage through
 * MMMessagesListView into MMMessagesContainter buffers, and from there into a virtual ListView and
 * the status bar label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using MilaVia.Classes;
using MilaVia.Types;

namespace MilaVia.Dialogs
{
	/// <summary>
	/// Base form for a main window: subclasses customise it by overriding the Is...Visible hooks,
	/// MainStatusRightControl, DoAbout, DoExit and CustomTranslate, and by marking public handler
	/// methods with the UI attributes. The lazy properties below create their controls on first
	/// read, so the first read also fixes when each control joins the form.
	/// </summary>
	public class MMMainForm : MMForm
	{
		#region Designer_Generated_Code
		// Required designer variable
		private IContainer components;
		/// <summary>
		/// Public so that BuildNotifyIcon can hand it to the tray icon as its context menu; its
		/// items are wired in the constructor.
		/// </summary>
		public ContextMenuStrip notifyMenuStrip;
		private ToolStripMenuItem showInTaskBarToolStripMenuItem;
		private ToolStripMenuItem closeToolStripMenuItem;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private StatusStrip mainStatusStrip;
		private ToolStripButton mainStatusButton;
		private ToolStripLabel mainStatusLabel;
		private ToolStripControlHost mainStatusRightHost;
		private SplitContainer mainSplitContainer;
		private MMMenuStrip mmMenuStrip;
		private MMToolStrip mmToolStrip;
		/// <summary>
		/// Stays null until MMLogView is first read, normally in OnShown; until then
		/// AddLogViewMessage and StatusBarMessage skip the list and only update lastMessage.
		/// </summary>
		private MMMessagesListView _mmLogView;

		/// <summary>
		/// Class constructor
		/// </summary>
		public MMMainForm()
		{
			// Required designer stuff
			components = new Container();
			// Only the tray context menu is built here; the status bar, splitter, strips and log
			// view are built later by their getters.
			this.notifyMenuStrip = new ContextMenuStrip(this.components);
			this.showInTaskBarToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripMenuItem1 = new ToolStripSeparator();
			this.aboutToolStripMenuItem = new ToolStripMenuItem();
			this.closeToolStripMenuItem = new ToolStripMenuItem();
			// 
			// notifyMenuStrip
			// 
			this.notifyMenuStrip.Items.AddRange(new ToolStripItem[] { this.showInTaskBarToolStripMenuItem, this.toolStripMenuItem1,
			    this.aboutToolStripMenuItem, this.closeToolStripMenuItem});
			// 
			// showInTaskBarToolStripMenuItem
			// 
			this.showInTaskBarToolStripMenuItem.Name = "showInTaskBarToolStripMenuItem";
			this.showInTaskBarToolStripMenuItem.Size = new Size(166, 22);
			this.showInTaskBarToolStripMenuItem.Text = "Show in taskbar";
			this.showInTaskBarToolStripMenuItem.ToolTipText = "Indicates whenever the TopIcon application should be display in the Windows taskbar";
			this.showInTaskBarToolStripMenuItem.Click += ShowInTaskBarToolStripMenuItemClick;
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new Size(163, 6);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new Size(166, 22);
			this.aboutToolStripMenuItem.Text = "About...";
			// DoAbout and DoExit are empty virtual methods here, so these two items do nothing
			// unless a subclass overrides them.
			this.aboutToolStripMenuItem.Click += DoAbout;
			// 
			// closeToolStripMenuItem
			// 
			this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
			this.closeToolStripMenuItem.Size = new Size(166, 22);
			this.closeToolStripMenuItem.Text = "Close";
			this.closeToolStripMenuItem.Click += DoExit;
		}
		#endregion

		/// <summary>
		/// Cleans up any resources being used
		/// </summary>
		/// <param name="disposing">Indicates whether to release managed resources as well as unmanaged ones</param>
		protected override void Dispose(bool disposing)
		{
			// Free the components
			if (disposing && (components != null)) components.Dispose();

			base.Dispose(disposing);
		}

		#region Private_Properties
		/// <summary>
		/// Log visibility is kept in the registry between runs: it reads true only when the stored
		/// value equals 1, and any other value means hidden.
		/// </summary>
		private bool LogViewVisible
		{
			get => GetRegistryValue(REG_ENTRY_LOGVIEWVISIBLE, 0) == 1;
			set
			{
				if (value)
					SetRegistryValue(REG_ENTRY_LOGVIEWVISIBLE, 1);
				else
					SetRegistryValue(REG_ENTRY_LOGVIEWVISIBLE, 0);
			}
		}
		#endregion

		#region Protected_Properties
		/// <summary>
		/// Gets a control to display on right part of Main Status Bar
		/// </summary>
		protected virtual Control MainStatusRightControl => null;

		/// <summary>
		/// Gets instance of Main Status Bar
		/// </summary>
		/// <returns>Instance of Main Status Bar</returns>
		public StatusStrip MainStatusBar
		{
			get
			{
				// On the first read, builds the strip and adds it to the form.
				// MainStatusRightControl is read here and again in OnResize, so an override should
				// return the same instance each time.
				if (mainStatusStrip == null)
				{
					mainStatusButton = new ToolStripButton();
					mainStatusLabel = new ToolStripLabel();
					if (MainStatusRightControl != null)
					{
						mainStatusRightHost = new ToolStripControlHost(MainStatusRightControl);

						mainStatusRightHost.AutoSize = true;
					}
					mainStatusStrip = new StatusStrip();
					if (mainStatusRightHost != null)
					{
						mainStatusStrip.Items.AddRange(new ToolStripItem[] { mainStatusButton, mainStatusLabel, mainStatusRightHost });
					}
					else
					{
						mainStatusStrip.Items.AddRange(new ToolStripItem[] { mainStatusButton, mainStatusLabel });
					}
					mainStatusStrip.Name = "mainStatusStrip";
					mainStatusStrip.Dock = DockStyle.Bottom;
					mainStatusStrip.ShowItemToolTips = true;
					Controls.Add(mainStatusStrip);

					// 
					// mainStatusButton
					// 
					mainStatusButton.AutoSize = true;
					mainStatusButton.AutoToolTip = false;
					mainStatusButton.Size = new Size(17, 17);
					mainStatusButton.Font = new Font("Wingdings", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)3));
					mainStatusButton.Text = "2";
					mainStatusButton.Dock = DockStyle.Left;
					mainStatusButton.TextAlign = ContentAlignment.MiddleCenter;
					mainStatusButton.Click += HideOrShowMessages;
					// 
					// mainStatusLabel
					// 
					mainStatusLabel.AutoSize = false;
					mainStatusLabel.Text = "";
					mainStatusLabel.AutoToolTip = false;
					mainStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
					// Starting width only; OnResize recomputes it and also subtracts the width of
					// the right-hand control. For example, a 600-pixel strip with a 17-pixel
					// button gives 600 - 34 = 566.
					mainStatusLabel.Size = new Size(mainStatusStrip.Width - mainStatusButton.Width * 2, 17);
				}
				return mainStatusStrip;
			}
		}

		/// <summary>
		/// Gets instance of Split Container used as container for client and log control
		/// </summary>
		/// <returns>Instance of Split Container</returns>
		public SplitContainer MainSplitContainer
		{
			get
			{
				// On the first read, the base ClientPanel moves from the form into Panel1, and
				// Panel2 holds the log view.
				if (mainSplitContainer == null)
				{
					mainSplitContainer = new SplitContainer();
					mainSplitContainer.Orientation = Orientation.Horizontal;
					mainSplitContainer.Panel2MinSize = 25;
					mainSplitContainer.Dock = DockStyle.Fill;
					Controls.Add(mainSplitContainer);

					Controls.Remove(ClientPanel);
					mainSplitContainer.Panel1.Controls.Add(ClientPanel);
					// WinForms docks controls in reverse z-order, so bringing the fill-docked
					// splitter to the front makes it dock last and take only the space the top and
					// bottom strips leave.
					mainSplitContainer.BringToFront();

					// A change in the log panel's size runs the form's OnResize, which refits the
					// status label text.
					mainSplitContainer.Panel2.Resize += mainSplitContainerPanel2_Resize;
				}
				return mainSplitContainer;
			}
		}

		/// <summary>
		/// Attached in OnLoad only when the log view is disabled, so dragging the splitter stores
		/// the log as visible.
		/// </summary>
		private void mainSplitContainer_SplitterMoved(object sender, SplitterEventArgs args)
		{
			LogViewVisible = true;
		}

		private void mainSplitContainerPanel2_Resize(object sender, EventArgs e)
		{
			OnResize(e);
		}

		/// <summary>
		/// Gets instance of MMMenuStrip
		/// </summary>
		/// <returns>Instance of MMMenuStrip</returns>
		public MMMenuStrip MMMenuStrip
		{
			get
			{
				// Returns null in the designer; otherwise creates the menu strip once and parents
				// it to this form.
				if ((mmMenuStrip == null) && (!DesignMode))
				{
					mmMenuStrip = new MMMenuStrip();
					mmMenuStrip.Parent = this;
				}
				return mmMenuStrip;
			}
		}

		/// <summary>
		/// Gets instance of MMToolStrip
		/// </summary>
		/// <returns>Instance of MMToolStrip</returns>
		public MMToolStrip MMToolStrip
		{
			get
			{
				if ((mmToolStrip == null) && (!DesignMode))
				{
					mmToolStrip = new MMToolStrip();
					mmToolStrip.Dock = DockStyle.Top;
					Controls.Add(mmToolStrip);
					MMApplication.DoTranslate(mmToolStrip);
				}
				return mmToolStrip;
			}
		}

		/// <summary>
		/// Gets instance of MMLogView control
		/// </summary>
		/// <returns>Instance of MMLogView</returns>
		protected MMMessagesListView MMLogView
		{
			get
			{
				// The first read also creates the split container if needed. Clear runs the list
				// through UpdateListView, which adds the columns and switches the list into
				// virtual mode.
				if ((_mmLogView == null) && (!DesignMode))
				{
					_mmLogView = new MMMessagesListView();
					_mmLogView.Dock = DockStyle.Fill;
					_mmLogView.TabStop = false;
					MainSplitContainer.Panel2.Controls.Add(_mmLogView);
					_mmLogView.Clear();
					MMApplication.DoTranslate(_mmLogView);
				}
				return _mmLogView;
			}
		}

		/// <summary>
		/// Gets or sets content of Main Status Bar
		/// It is replaced by given message or whole message may be hidden
		/// </summary>
		public string StatusBarMessage
		{
			get
			{
				return mainStatusLabel != null ? mainStatusLabel.Text : "";
			}
			// With no status label, because the status bar was never built, the setter does
			// nothing. A null value means "show the latest log message"; if there is none, or the
			// value is empty, it falls back to lastMessage and then to "". For example, null with
			// the newest log entry "Saved" shows "Saved".
			set
			{
				if (mainStatusLabel != null)
				{
					string text = null;
					if (value == null && _mmLogView != null)
					{
						var logMessage = _mmLogView.GetLastMessage();
						if (logMessage != null)
						{
							text = logMessage.Message;
						}
					}
					if (string.IsNullOrEmpty(text))
					{
						if (!string.IsNullOrEmpty(value))
						{
							text = value;
						}
						else if (!string.IsNullOrEmpty(lastMessage))
						{
							text = lastMessage;
						}
						else
						{
							text = "";
						}
					}
					// Tag keeps the full, unshortened text so that OnResize can fit it again to a
					// new width.
					mainStatusLabel.Tag = text;
					var addedDots = false;
					// When the chosen text is empty, Text is not assigned, so the label keeps its
					// current Text; only Tag and the tooltip change.
					if (!string.IsNullOrEmpty(text))
						mainStatusLabel.Text = MMUtils.FitText(text, mainStatusLabel.Width, mainStatusLabel.Font, "...", out addedDots);
					// The full text goes into the tooltip only when FitText reports that it
					// shortened the text with "...".
					if (addedDots)
						mainStatusLabel.ToolTipText = text;
					else
						mainStatusLabel.ToolTipText = "";
				}
			}
		}

		/// <summary>
		/// Method for adding messages to Log View
		/// </summary>
		/// <param name="name">Name of application</param>
		/// <param name="message">Message</param>
		/// <param name="messageType">Type of message</param>
		public void AddLogViewMessage(string name, string message, MMLogMessageType messageType)
		{
			// Messages added before the log view exists skip the list but still update
			// lastMessage. Unknown-type messages leave the status bar alone, and the container
			// drops them.
			if (_mmLogView != null)
			{
				_mmLogView.AddMessage(name, message, messageType);
			}
			lastMessage = message;
			if (messageType != MMLogMessageType.Unknown)
			{
				StatusBarMessage = message;
			}
		}

		/// <summary>
		/// Latest message passed to AddLogViewMessage, whatever its type; StatusBarMessage falls
		/// back to it when it has no other text.
		/// </summary>
		private string lastMessage;
		#endregion

		#region Protected_Methods
		/// <summary>
		/// Event occurring as a result of OnTranslate call
		/// </summary>
		public override void OnTranslate()
		{
			// The tooltip wording follows the stored visibility, which is why HideOrShowMessages
			// calls this after each toggle. It returns early until the status bar has been built.
			base.OnTranslate();

			// mainStatusButton exists only after MainStatusBar has been created.
			if (mainStatusButton == null)
				return;
			if (LogViewVisible == true)
			{
				mainStatusButton.ToolTipText = Translate("Click here to hide messages log");
			}
			else
			{
				mainStatusButton.ToolTipText = Translate("Click here to show messages log");
			}
		}

		/// <summary>
		/// Only the status button's Click event reaches this, so mainStatusButton is not null here.
		/// The panel, the stored flag and the button's check state are switched together, then the
		/// tooltip and the label width are refreshed.
		/// </summary>
		private void HideOrShowMessages(object sender, EventArgs args)
		{
			if (LogViewVisible == true)
			{
				MainSplitContainer.Panel2Collapsed = true;
				LogViewVisible = false;
				mainStatusButton.Checked = false;
			}
			else
			{
				MainSplitContainer.Panel2Collapsed = false;
				mainStatusButton.Checked = true;
				LogViewVisible = true;
			}
			OnTranslate();
			OnResize(args);
		}

		/// <summary>
		/// The marked method must match EventHandler (object, EventArgs), or CreateDelegate throws.
		/// The update method is looked up by name with Type.GetMethod(string), which finds public
		/// methods only; a missing name leaves update null.
		/// </summary>
		private void AddMenuStripItemCallback(MethodInfo methodInfo, Attribute attribute)
		{
			var uiAttr = attribute as MMMainMenuAttribute;
			if (uiAttr == null) return;

			var handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), this, methodInfo);
			var image = MMApplication.DoGetImage(uiAttr.ImageName);
			OnUpdateCommand update = null;
			if (!string.IsNullOrEmpty(uiAttr.UpdateCommandMethod))
			{
				var mainFormType = GetType();
				var method = mainFormType.GetMethod(uiAttr.UpdateCommandMethod);
				if (method != null)
				{
					update = (OnUpdateCommand)Delegate.CreateDelegate(typeof(OnUpdateCommand), this, method);
				}
			}
			var button = MMMenuStrip.AddMenuItem(uiAttr.Caption, handler, image, update);
			if (button != null)
			{
				// Subscribing the item to updateControlsHandler lets each later UpdateControls
				// pass reach it.
				updateControlsHandler += button.UpdateControls;
			}

		}

		private void BuildMainMenuStrip()
		{
			// Each method and attribute pair that LoopMethods reports on the runtime type goes to
			// the callback, which ignores attributes of other types. Setting MainMenuStrip makes
			// this strip the form's primary menu.
			MMReflection.LoopMethods(GetType(), AddMenuStripItemCallback);
			MainMenuStrip = MMMenuStrip;
		}

		/// <summary>
		/// Same steps as AddMenuStripItemCallback, but for MMMainToolAttribute, and the result is
		/// added to the tool strip.
		/// </summary>
		private void AddToolStripItemCallback(MethodInfo methodInfo, Attribute attribute)
		{
			var uiAttr = attribute as MMMainToolAttribute;
			if (uiAttr == null) return;

			var handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), this, methodInfo);
			var image = MMApplication.DoGetImage(uiAttr.ImageName);
			OnUpdateCommand update = null;
			if (!string.IsNullOrEmpty(uiAttr.UpdateCommandMethod))
			{
				var mainFormType = GetType();
				var method = mainFormType.GetMethod(uiAttr.UpdateCommandMethod);
				if (method != null)
				{
					update = (OnUpdateCommand)Delegate.CreateDelegate(typeof(OnUpdateCommand), this, method);
				}
			}
			var button = MMToolStrip.AddToolButton(uiAttr.Caption, handler, image, update);
			if (button != null)
			{
				updateControlsHandler += button.UpdateControls;
			}

		}

		private void BuildMainToolStrip()
		{
			MMReflection.LoopMethods(GetType(), AddToolStripItemCallback);
		}

		private NotifyIcon notifyIcon;

		/// <summary>
		/// Creates the tray icon once; its title and tooltip copy the form's Text and Icon as they
		/// are at that moment. OnClosed disposes it.
		/// </summary>
		private void BuildNotifyIcon()
		{
			if (notifyIcon == null)
			{
				notifyIcon = new NotifyIcon();
				notifyIcon.BalloonTipText = "Right click to open context menu";
				notifyIcon.BalloonTipTitle = Text;
				notifyIcon.ContextMenuStrip = notifyMenuStrip;
				notifyIcon.Icon = Icon;
				notifyIcon.Text = Text;
				notifyIcon.Visible = true;
				notifyIcon.DoubleClick += MinimizeRestoreToolStripMenuItemClick;
			}
		}

		/// <summary>
		/// Minimizing hides every open form of the application, not only this one; restoring shows
		/// them all again.
		/// </summary>
		private void MinimizeRestoreToolStripMenuItemClick(object sender, EventArgs e)
		{
			if (WindowState != FormWindowState.Minimized)
			{
				WindowState = FormWindowState.Minimized;
				foreach (Form form in Application.OpenForms)
				{
					form.Visible = false;
				}
			}
			else
			{
				WindowState = FormWindowState.Normal;
				foreach (Form form in Application.OpenForms)
				{
					form.Visible = true;
				}
			}
		}

		private void ShowInTaskBarToolStripMenuItemClick(object sender, EventArgs e)
		{
			// The override of UpdateControls below then sets this item's check mark to the new
			// ShowInTaskbar value.
			ShowInTaskbar = !ShowInTaskbar;
			UpdateControls();
		}

		/// <summary>
		/// Event occurring when user selects About... from main menu
		/// </summary>
		/// <param name="sender">Sender of event</param>
		/// <param name="e">Arguments of event</param>
		public virtual void DoAbout(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Event occurring when user selects Exit from main menu
		/// </summary>
		/// <param name="sender">Sender of event</param>
		/// <param name="e">Arguments of event</param>
		public virtual void DoExit(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Method for overriding is main menu visibility
		/// </summary>
		/// <returns>False if main menu should not be visible</returns>
		protected virtual bool IsMainMenuVisible()
		{
			return true;
		}

		/// <summary>
		/// Method for overriding is main toolbar visibility
		/// </summary>
		/// <returns>False if main toolbar should not be visible</returns>
		protected virtual bool IsMainToolStripVisible()
		{
			return true;
		}

		/// <summary>
		/// Method for overriding is log view visibility
		/// </summary>
		/// <returns>False if log view should not be visible</returns>
		protected virtual bool IsMainLogViewVisible()
		{
			return true;
		}

		/// <summary>
		/// Method for overriding is NotifyIcon visibility
		/// </summary>
		/// <returns>True if NotifyIcon should be visible</returns>
		protected virtual bool IsNotifyIconVisible()
		{
			// The tray icon is off unless a subclass overrides this, so notifyMenuStrip only
			// appears when that happens.
			return false;
		}

		/// <summary>
		/// Method for overriding is status bar visibility
		/// </summary>
		/// <returns>Flase if status bar should not be visible</returns>
		protected virtual bool IsStatusBarVisible()
		{
			return true;
		}

		/// <summary>
		/// Event occuring as a result of update controls call
		/// </summary>
		protected override void UpdateControls(object sender, EventArgs e)
		{
			base.UpdateControls(sender, e);
			// Guarded because base.UpdateControls can run before this item exists.
			if (showInTaskBarToolStripMenuItem != null)
			{
				showInTaskBarToolStripMenuItem.Checked = ShowInTaskbar;
			}
		}

		/// <summary>
		/// Event occurring when window is about to get shown to user
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!DesignMode)
			{
				// The tool strip is built before the menu strip. Reading MainStatusBar creates the
				// status bar, so when this hook returns false the label stays null and
				// StatusBarMessage does nothing.
				if (IsMainToolStripVisible()) BuildMainToolStrip();
				if (IsMainMenuVisible()) BuildMainMenuStrip();
				if (IsStatusBarVisible()) MainStatusBar.Visible = true;
				if (IsNotifyIconVisible()) BuildNotifyIcon();
				// This read creates the split container if nothing has created it yet.
				MainSplitContainer.TabStop = false;
				// With the log disabled, Panel2 is hidden, and the SplitterMoved handler records
				// the log as visible once the user drags the splitter.
				if (!IsMainLogViewVisible())
				{
					MainSplitContainer.Panel2.Visible = false;
					MainSplitContainer.SplitterMoved += mainSplitContainer_SplitterMoved;
				}
				UpdateControls(this, e);
			}
		}

		/// <summary>
		/// Shown event
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			// This first read creates the log view, and it stays hidden until the checks below
			// decide its visibility.
			MMLogView.Visible = false;
			base.OnShown(e);
			if (IsMainLogViewVisible())
			{
				MMLogView.Visible = IsMainLogViewVisible();
				// Leaves 120 pixels for the log panel; for example, a client height of 600 puts
				// the splitter at 480.
				MainSplitContainer.SplitterDistance = ClientRectangle.Height - 120;
				if (LogViewVisible)
				{
					if (mainStatusButton != null)
						mainStatusButton.Checked = true;
				}
				else
				{
					// The stored setting says hidden, so the log panel starts collapsed and the
					// status button stays unchecked.
					MainSplitContainer.Panel2Collapsed = true;
				}
				OnTranslate();
			}
			else if (mainStatusButton != null)
			{
				// With the log view disabled, the status button that toggles it is hidden.
				mainStatusButton.Visible = false;
			}
			if (!MMUtils.IsEmpty(MMApplication.GetCmdLineArgs()))
				DoOnCmdLineArgs(MMApplication.GetCmdLineArgs());
		}

		/// <summary>
		/// Event occurring on resize of the Window
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (mainStatusLabel != null && mainStatusButton != null)
			{
				var statusControlWidth = 0;
				if (MainStatusRightControl != null) statusControlWidth = MainStatusRightControl.Width;
				// The label gets the space left after the button (counted twice) and the optional
				// right control. For example, an 800-pixel strip, a 20-pixel button and a
				// 150-pixel control leave 800 - 40 - 150 = 610.
				mainStatusLabel.Size = new Size(mainStatusStrip.Width - mainStatusButton.Width * 2 - statusControlWidth, 17);
				// Refits the full text stored in Tag. A non-empty value goes through the
				// StatusBarMessage setter unchanged, so only the shortening changes.
				var msg = MMUtils.GetAsString(mainStatusLabel.Tag);
				if (!string.IsNullOrEmpty(msg))
				{
					StatusBarMessage = msg;
				}
			}
		}
		#endregion

		protected override void OnClosed(EventArgs e)
		{
			// Disposing the icon removes it from the notification area when the form closes.
			if (notifyIcon != null) notifyIcon.Dispose();
			base.OnClosed(e);
		}

		#region Public_Methods
		public virtual void CustomTranslate()
		{
			// Translates only the menu strip; mmMenuStrip is still null if the menu was never
			// built.
			MMApplication.DoTranslate(mmMenuStrip);
		}
		#endregion
	}

	/// <summary>
	/// Holds the menu or tool settings for one handler method: caption, image name, the name of a
	/// public update method, and shortcut keys. The protected constructor leaves them all at
	/// default values.
	/// </summary>
	public class MMUIAttribute : Attribute
	{
		#region Public_Properties
		public Keys ShortCutKeys => _shortCutKeys;

		public string UpdateCommandMethod => _updateCommandMethod;

		public string ImageName => _imageName;

		public string Caption => _caption;
		#endregion

		#region Constructors
		protected MMUIAttribute()
		{
		}

		public MMUIAttribute(string caption, string imageName, string updateCommandMethod)
		{
			_caption = caption;
			_imageName = imageName;
			_updateCommandMethod = updateCommandMethod;
		}

		public MMUIAttribute(string caption, string imageName, string updateCommandMethod, Keys shortCutKeys)
		{
			_caption = caption;
			_imageName = imageName;
			_updateCommandMethod = updateCommandMethod;
			_shortCutKeys = shortCutKeys;
		}
		#endregion

		#region Private_Variables
		private readonly string _caption;
		private readonly string _imageName;
		private readonly string _updateCommandMethod;
		private readonly Keys _shortCutKeys;
		#endregion
	}

	/// <summary>
	/// One per method and inherited by overrides; AddToolStripItemCallback turns each one into a
	/// tool strip button.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
	public class MMMainToolAttribute : MMUIAttribute
	{
		public MMMainToolAttribute(string caption, string imageName, string updateCommandMethod)
			: base(caption, imageName, updateCommandMethod)
		{
		}

		public MMMainToolAttribute(string caption, string imageName, string updateCommandMethod, Keys shortCutKeys)
			: base(caption, imageName, updateCommandMethod, shortCutKeys)
		{
		}
	}

	/// <summary>
	/// Thread-shared message store: allMessages and selectionState run in parallel by index, and
	/// there is one more buffer per message type. Writers take _mutex and set _changed, which
	/// UpdateListView reads and then clears.
	/// </summary>
	public class MMMessagesContainter
	{
		#region Public_Methods
		public int MessageCount => _MessageCount;

		public int Size
		{
			get => allMessages.Size;
			// All five buffers get the same capacity, replacing the starting values of 300 and
			// 100. The count is clamped, so shrinking from 1000 to 200 with 350 messages leaves
			// 200.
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
			get => _reversedOrder;
			set
			{
				_reversedOrder = value;
				// Marks the view as stale so that the next UpdateListView refreshes it in the new
				// order.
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

		public void AddLogMessage(MMLogMessage message)
		{
			lock (_mutex)
			{
				// Unknown messages return before anything is stored, so they change neither the
				// count nor _changed.
				var msg = new MMLogMessage(message);
				if (msg.MessageType == MMLogMessageType.Error)
				{
					errors.Add(msg);
				}
				else if (msg.MessageType == MMLogMessageType.Info)
				{
					informations.Add(msg);
				}
				else if (msg.MessageType == MMLogMessageType.Warning)
				{
					warnings.Add(msg);
				}
				else if (msg.MessageType == MMLogMessageType.Unknown)
				{
					return;
				}
				allMessages.Add(msg);
				selectionState.Add(false);
				// The count grows until it reaches the buffer capacity and then stays there; with
				// a size of 1000, the 1001st message leaves it at 1000.
				if (_MessageCount < allMessages.Size)
				{
					_MessageCount++;
				}
				_changed = true;
			}
		}

		public MMLogMessage GetMessage(int index)
		{
			return allMessages.GetAt(index) as MMLogMessage;
		}

		public MMLogMessage GetLastMessage()
		{
			return allMessages.GetAt(_MessageCount - 1) as MMLogMessage;
		}

		public bool GetSelection(int index)
		{
			var sel = selectionState.GetAt(index);
			// An empty slot counts as not selected.
			return sel != null && (bool)sel;
		}

		public void SetSelection(int index, bool selection)
		{
			selectionState.SetAt(index, selection);
		}

		private void CreateListViewColumns(ListView listView)
		{
			// Runs only while the list has no columns, so repeated calls add nothing. Message
			// starts at 300 pixels and is then sized to fit its content.
			if (listView.Columns.Count == 0)
			{
				listView.Columns.Add("Time", 150);
				listView.Columns.Add("Module", 200);
				var col = listView.Columns.Add("Message", 300);
				col.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
			}
		}

		public void UpdateListView(ListView listView)
		{
			if (listView == null)
				return;
			// The first call is the one that finds VirtualMode off; it sets the list up and
			// subscribes the item handler, and later calls skip this block, so the handler is
			// added once.
			if (!listView.VirtualMode)
			{
				CreateListViewColumns(listView);
				listView.RetrieveVirtualItem += OnRetrieveVirtualItem;
				// Details is set before virtual mode: Mono sizes the auto-sized column then, by
				// enumerating the items, which virtual mode does not allow.
				listView.View = View.Details;
				listView.VirtualMode = true;
				listView.MultiSelect = true;
				listView.LabelEdit = false;
				listView.GridLines = true;
				listView.FullRowSelect = true;
				listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			}
			lock (_mutex)
			{
				if (_changed)
				{
					if (_MessageCount != listView.VirtualListSize)
					{
						try
						{
							// Keeps the scroll position within the new count before resizing. For
							// example, a top row of 70 with 50 messages becomes 49. Any exception
							// thrown here is ignored, and the refresh below still runs.
							var topIndex = listView.TopItem == null ? 0 : listView.TopItem.Index;
							topIndex = Math.Min(topIndex, _MessageCount - 1);
							if (topIndex > 0) listView.TopItem = listView.Items[topIndex];
							listView.VirtualListSize = _MessageCount;
						}
						catch { }
					}
					// Refreshed on every change, also when a full buffer keeps its count.
					if (listView.Visible) listView.Refresh();
					// Cleared only after the list has been brought up to date, so changes made by
					// other threads between calls are not lost.
					_changed = false;
				}
			}
		}
		#endregion

		#region Private_Variables
		private bool _changed;
		private bool _reversedOrder;
		private int _MessageCount;
		/// <summary>
		/// These starting capacities are replaced as soon as the constructor sets Size.
		/// </summary>
		private MMCustomMessagesLogBuffer allMessages = new MMCustomMessagesLogBuffer(300);
		private MMCustomMessagesLogBuffer selectionState = new MMCustomMessagesLogBuffer(300);
		private MMCustomMessagesLogBuffer warnings = new MMCustomMessagesLogBuffer(100);
		private MMCustomMessagesLogBuffer errors = new MMCustomMessagesLogBuffer(100);
		private MMCustomMessagesLogBuffer informations = new MMCustomMessagesLogBuffer(100);
		private readonly object _mutex = "This is mutex for messages container";
		#endregion

		#region Constructor
		public MMMessagesContainter(int size)
		{
			Size = size;
		}

		public void OnRetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			int index = e.ItemIndex;
			// In reversed order, row 0 shows the newest message; with 10 messages, row 0 maps to
			// index 9 and row 9 maps to index 0.
			if (ReversedOrder)
			{
				if (_MessageCount > 0)
				{
					index = (_MessageCount - 1) - index;
				}
				else
				{
					index = 0;
				}
			}
			var record = GetMessage(index);
			if (record != null)
			{
				e.Item = new ListViewItem(new string[] {record.TimeStamp.ToString(),record.Name,record.Message});
				e.Item.Tag = record.FileName;
				// The image is chosen by the numeric value of the message type.
				e.Item.ImageIndex = (int)record.MessageType;
				e.Item.ToolTipText = record.Message;
				e.Item.Selected = GetSelection(index);
				e.Item.Tag = record.FileName;
				if (record.MessageType == MMLogMessageType.Error)
				{
					e.Item.ForeColor = Color.Red;
				}
				else if (record.MessageType == MMLogMessageType.Warning)
				{
					e.Item.ForeColor = Color.Blue;
				}
			}
			else
			{
				// A slot with no record is still filled, because a virtual list needs an item for
				// every requested index.
				e.Item = new ListViewItem(new string[] { "?", "?", "?" });
				e.Item.Tag = null;
				e.Item.ImageKey = null;
				e.Item.ToolTipText = "?";
			}
		}
		#endregion
	}

	/// <summary>
	/// Virtual ListView over a 1000-entry MMMessagesContainter that shows the newest message first,
	/// with a context menu for copying and clearing.
	/// </summary>
	public class MMMessagesListView : ListView
	{
		private MMMessagesContainter _messagesContainer;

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
		public void AddMessage(string caption, string message, MMLogMessageType messageType)
		{
			// Each added message refreshes the list at once.
			messagesContainer.AddLogMessage(new MMLogMessage(caption, message, null, messageType));
			messagesContainer.UpdateListView(this);
		}

		public MMLogMessage GetLastMessage()
		{
			return messagesContainer.GetLastMessage();
		}

		private ContextMenuStrip contextMenuStrip = new ContextMenuStrip();

		/// <summary>
		/// The context menu offers copying selected or all rows as text, and clearing the log.
		/// </summary>
		public MMMessagesListView()
		{
			//create the context menu
			var item = new ToolStripMenuItem();
			item.Text = "Copy selected rows only";
			item.Click += DoCopySelected;
			contextMenuStrip.Items.Add(item);
			item = new ToolStripMenuItem();
			item.Text = "Copy all rows";
			item.Click += DoCopyAll;
			contextMenuStrip.Items.Add(item);
			contextMenuStrip.Items.Add("-");
			item = new ToolStripMenuItem();
			item.Text = "Clear";
			item.Click += DoClear;
			contextMenuStrip.Items.Add(item);
			ContextMenuStrip = contextMenuStrip;
			ShowItemToolTips = true;

		}

		private void DoCopyAll(object sender, EventArgs e)
		{
			// Clipboard.SetText throws on an empty string, so nothing is copied when there are no
			// rows.
			string str = GetCsvStrings(false);
			if (str.Length > 0)
				Clipboard.SetText(str);
		}

		private void DoCopySelected(object sender, EventArgs e)
		{
			string str = GetCsvStrings(true);
			if (str.Length > 0)
				Clipboard.SetText(str);
		}

		/// <summary>
		/// Each row becomes its cell texts, each followed by "; ", then a line break, e.g. "time;
		/// Core; Saved; ". In virtual mode, reading Items[i] raises RetrieveVirtualItem, so rows
		/// come out in display order.
		/// </summary>
		private string GetCsvStrings(bool bOnlySelected)
		{
			var sb = new System.Text.StringBuilder();
			if (bOnlySelected)
			{
				for (int i = 0; i < SelectedIndices.Count; i++)
				{
					var item = Items[SelectedIndices[i]];
					foreach (ListViewItem.ListViewSubItem subitem in item.SubItems)
						sb.Append(subitem.Text + "; ");
					sb.AppendLine();
				}
			}
			else if (Items != null)
			{
				for (int i = 0; i < Items.Count; i++)
				{
					var item = Items[i];
					foreach (ListViewItem.ListViewSubItem subitem in item.SubItems)
						sb.Append(subitem.Text + "; ");
					sb.AppendLine();
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Empties the container and refreshes the list at once so that the virtual size drops to
		/// zero.
		/// </summary>
		private void DoClear(object sender, EventArgs e)
		{
			messagesContainer.Clear();
			messagesContainer.UpdateListView(this);
		}

		public new void Clear()
		{
			// The ListView's own items are cleared, and then the backing container is cleared and
			// the view refreshed. In virtual mode the items are the container's, and the columns
			// stay.
			if (!VirtualMode)
				base.Clear();
			DoClear(this, null);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// The last column takes whatever width the others leave; for example, a client width
			// of 700 with columns of 150 and 200 gives Message 350.
			int WidthExceptLast = 0;
			for (int i = 0; i < Columns.Count - 1; i++)
				WidthExceptLast += Columns[i].Width;


			if (Columns.Count > 0)
			{
				var lastColumn = Columns[Columns.Count - 1];
				lastColumn.Width = ClientSize.Width - WidthExceptLast;
			}
		}


	}

}
