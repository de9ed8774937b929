namespace AlbeFen {
    partial class VersionChangerForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Panel leftGroupBox;
        private System.Windows.Forms.ToolTip formToolTip;
        private System.Windows.Forms.Button updateButton;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem scanForItemsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeItemsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addItemToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip listViewMenuStrip;
        public System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ToolTip listViewToolTip;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.ColumnHeader fileNameColumn;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VersionChangerForm));
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.listViewToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.updateButton = new System.Windows.Forms.Button();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.leftGroupBox = new System.Windows.Forms.Panel();
            this.listView = new System.Windows.Forms.ListView();
            this.fileNameColumn = new System.Windows.Forms.ColumnHeader();
            this.listViewMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scanForItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.clientPanel.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.listViewMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // clientPanel
            // 
            this.clientPanel.Controls.Add(this.splitContainer);
            this.clientPanel.Size = new System.Drawing.Size(686, 292);
            // 
            // listViewToolTip
            // 
            this.listViewToolTip.AutoPopDelay = 50000;
            this.listViewToolTip.InitialDelay = 2500;
            this.listViewToolTip.OwnerDraw = true;
            this.listViewToolTip.ReshowDelay = 100;
            this.listViewToolTip.ShowAlways = true;
            this.listViewToolTip.UseAnimation = false;
            this.listViewToolTip.UseFading = false;
            this.listViewToolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.ListViewToolTipPopup);
            this.listViewToolTip.Draw += new System.Windows.Forms.DrawToolTipEventHandler(this.ToolTipDraw);
            // 
            // updateButton
            // 
            this.updateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.updateButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.updateButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.updateButton.Location = new System.Drawing.Point(291, 208);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new System.Drawing.Size(150, 72);
            this.updateButton.TabIndex = 13;
            this.updateButton.Text = "Update checked items";
            this.formToolTip.SetToolTip(this.updateButton, "Press this button to update checked items");
            this.updateButton.UseVisualStyleBackColor = true;
            this.updateButton.Click += new System.EventHandler(this.DoUpdateItems);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.leftGroupBox);
            this.splitContainer.Panel1MinSize = 200;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.updateButton);
            this.splitContainer.Panel2.Controls.Add(this.listView);
            this.splitContainer.Size = new System.Drawing.Size(686, 292);
            this.splitContainer.SplitterDistance = 229;
            this.splitContainer.TabIndex = 26;
            // 
            // leftGroupBox
            // 
            this.leftGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.leftGroupBox.Location = new System.Drawing.Point(0, 0);
            this.leftGroupBox.Name = "leftGroupBox";
            this.leftGroupBox.Size = new System.Drawing.Size(229, 292);
            this.leftGroupBox.TabIndex = 26;
            // 
            // listView
            // 
            this.listView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView.CheckBoxes = true;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileNameColumn});
            this.listView.ContextMenuStrip = this.listViewMenuStrip;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(453, 292);
            this.listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView.TabIndex = 12;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView1_ItemChecked);
            this.listView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListViewMouseMove);
            this.listView.MouseLeave += new System.EventHandler(this.HideListViewToolTip);
            // 
            // fileNameColumn
            // 
            this.fileNameColumn.Text = "Project";
            this.fileNameColumn.Width = 600;
            // 
            // listViewMenuStrip
            // 
            this.listViewMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addItemToolStripMenuItem,
            this.removeItemsToolStripMenuItem,
            this.scanForItemsToolStripMenuItem,
            this.toolStripMenuItem1,
            this.selectAllToolStripMenuItem});
            this.listViewMenuStrip.Name = "listViewMenuStrip";
            this.listViewMenuStrip.Size = new System.Drawing.Size(183, 98);
            // 
            // addItemToolStripMenuItem
            // 
            this.addItemToolStripMenuItem.Name = "addItemToolStripMenuItem";
            this.addItemToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.addItemToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.addItemToolStripMenuItem.Text = "Add item...";
            this.addItemToolStripMenuItem.Click += new System.EventHandler(this.DoAddProject);
            // 
            // removeItemsToolStripMenuItem
            // 
            this.removeItemsToolStripMenuItem.Name = "removeItemsToolStripMenuItem";
            this.removeItemsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.removeItemsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.removeItemsToolStripMenuItem.Text = "Remove item(s)";
            this.removeItemsToolStripMenuItem.Click += new System.EventHandler(this.DeleteSelectedProjects);
            // 
            // scanForItemsToolStripMenuItem
            // 
            this.scanForItemsToolStripMenuItem.Name = "scanForItemsToolStripMenuItem";
            this.scanForItemsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.scanForItemsToolStripMenuItem.Text = "Scan for items....";
            this.scanForItemsToolStripMenuItem.Click += new System.EventHandler(this.DoScan);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(179, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Control)));
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectAllToolStripMenuItem.Text = "Select all";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.SelectAllProjects);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // VersionChangerForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(686, 606);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(600, 440);
            this.Name = "VersionChangerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AIM (Application Information Manager)";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VersionChangerForm_FormClosing);
            this.Resize += new System.EventHandler(this.VersionChangerForm_Resize);
            this.clientPanel.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.listViewMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion
    }
}
