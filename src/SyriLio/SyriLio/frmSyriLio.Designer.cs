namespace SyriLio
{
    partial class frmSyriLio
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.txtScriptFile = new System.Windows.Forms.TextBox();
            this.btnSelectScriptFile = new System.Windows.Forms.Button();
            this.openScriptFile = new System.Windows.Forms.OpenFileDialog();
            this.tvScripts = new System.Windows.Forms.TreeView();
            this.ctxScript = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteAllFoldersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extractAllFIlesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.removeScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addLogoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteLogoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extractAllFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxFile = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.extractFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addFile = new System.Windows.Forms.OpenFileDialog();
            this.addLogo = new System.Windows.Forms.OpenFileDialog();
            this.extractLogoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxScript.SuspendLayout();
            this.ctxFolder.SuspendLayout();
            this.ctxFile.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(34, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Script File:";
            // 
            // txtScriptFile
            // 
            this.txtScriptFile.AllowDrop = true;
            this.txtScriptFile.Location = new System.Drawing.Point(105, 31);
            this.txtScriptFile.Name = "txtScriptFile";
            this.txtScriptFile.Size = new System.Drawing.Size(465, 20);
            this.txtScriptFile.TabIndex = 1;
            this.txtScriptFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtScriptFile_DragDrop);
            this.txtScriptFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtScriptFile_DragEnter);
            // 
            // btnSelectScriptFile
            // 
            this.btnSelectScriptFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectScriptFile.Location = new System.Drawing.Point(600, 29);
            this.btnSelectScriptFile.Name = "btnSelectScriptFile";
            this.btnSelectScriptFile.Size = new System.Drawing.Size(75, 23);
            this.btnSelectScriptFile.TabIndex = 2;
            this.btnSelectScriptFile.Text = "Select File";
            this.btnSelectScriptFile.UseVisualStyleBackColor = true;
            this.btnSelectScriptFile.Click += new System.EventHandler(this.btnSelectScriptFile_Click);
            // 
            // openScriptFile
            // 
            this.openScriptFile.Filter = "Script Files|*.script";
            this.openScriptFile.RestoreDirectory = true;
            // 
            // tvScripts
            // 
            this.tvScripts.AllowDrop = true;
            this.tvScripts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tvScripts.Location = new System.Drawing.Point(37, 72);
            this.tvScripts.Name = "tvScripts";
            this.tvScripts.ShowNodeToolTips = true;
            this.tvScripts.Size = new System.Drawing.Size(533, 233);
            this.tvScripts.TabIndex = 3;
            this.tvScripts.DragLeave += new System.EventHandler(this.tvScripts_DragLeave);
            this.tvScripts.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvScripts_DragDrop);
            this.tvScripts.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvScripts_AfterSelect);
            this.tvScripts.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvScripts_NodeMouseClick);
            this.tvScripts.DragOver += new System.Windows.Forms.DragEventHandler(this.tvScripts_DragOver);
            // 
            // ctxScript
            // 
            this.ctxScript.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addFolderToolStripMenuItem,
            this.deleteAllFoldersToolStripMenuItem,
            this.extractAllFIlesToolStripMenuItem1,
            this.removeScriptToolStripMenuItem,
            this.addLogoToolStripMenuItem,
            this.deleteLogoToolStripMenuItem,
            this.extractLogoToolStripMenuItem});
            this.ctxScript.Name = "ctxScript";
            this.ctxScript.Size = new System.Drawing.Size(166, 180);
            // 
            // addFolderToolStripMenuItem
            // 
            this.addFolderToolStripMenuItem.Name = "addFolderToolStripMenuItem";
            this.addFolderToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.addFolderToolStripMenuItem.Text = "Add Folder";
            this.addFolderToolStripMenuItem.Click += new System.EventHandler(this.addFolderToolStripMenuItem_Click);
            // 
            // deleteAllFoldersToolStripMenuItem
            // 
            this.deleteAllFoldersToolStripMenuItem.Name = "deleteAllFoldersToolStripMenuItem";
            this.deleteAllFoldersToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.deleteAllFoldersToolStripMenuItem.Text = "Delete All Folders";
            this.deleteAllFoldersToolStripMenuItem.Click += new System.EventHandler(this.deleteAllFoldersToolStripMenuItem_Click);
            // 
            // extractAllFIlesToolStripMenuItem1
            // 
            this.extractAllFIlesToolStripMenuItem1.Name = "extractAllFIlesToolStripMenuItem1";
            this.extractAllFIlesToolStripMenuItem1.Size = new System.Drawing.Size(165, 22);
            this.extractAllFIlesToolStripMenuItem1.Text = "Extract All Files";
            this.extractAllFIlesToolStripMenuItem1.Click += new System.EventHandler(this.extractAllFIlesToolStripMenuItem1_Click);
            // 
            // removeScriptToolStripMenuItem
            // 
            this.removeScriptToolStripMenuItem.Name = "removeScriptToolStripMenuItem";
            this.removeScriptToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.removeScriptToolStripMenuItem.Text = "Remove Script";
            this.removeScriptToolStripMenuItem.Click += new System.EventHandler(this.removeScriptToolStripMenuItem_Click);
            // 
            // addLogoToolStripMenuItem
            // 
            this.addLogoToolStripMenuItem.Name = "addLogoToolStripMenuItem";
            this.addLogoToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.addLogoToolStripMenuItem.Text = "Add Logo";
            this.addLogoToolStripMenuItem.Click += new System.EventHandler(this.addLogoToolStripMenuItem_Click);
            // 
            // deleteLogoToolStripMenuItem
            // 
            this.deleteLogoToolStripMenuItem.Name = "deleteLogoToolStripMenuItem";
            this.deleteLogoToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.deleteLogoToolStripMenuItem.Text = "Delete Logo";
            this.deleteLogoToolStripMenuItem.Click += new System.EventHandler(this.deleteLogoToolStripMenuItem_Click);
            // 
            // ctxFolder
            // 
            this.ctxFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addFileToolStripMenuItem,
            this.deleteFolderToolStripMenuItem,
            this.extractAllFilesToolStripMenuItem});
            this.ctxFolder.Name = "ctxFolder";
            this.ctxFolder.Size = new System.Drawing.Size(153, 70);
            // 
            // addFileToolStripMenuItem
            // 
            this.addFileToolStripMenuItem.Name = "addFileToolStripMenuItem";
            this.addFileToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.addFileToolStripMenuItem.Text = "Add File";
            this.addFileToolStripMenuItem.Click += new System.EventHandler(this.addFileToolStripMenuItem_Click);
            // 
            // deleteFolderToolStripMenuItem
            // 
            this.deleteFolderToolStripMenuItem.Name = "deleteFolderToolStripMenuItem";
            this.deleteFolderToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.deleteFolderToolStripMenuItem.Text = "Delete Folder";
            this.deleteFolderToolStripMenuItem.Click += new System.EventHandler(this.deleteFolderToolStripMenuItem_Click);
            // 
            // extractAllFilesToolStripMenuItem
            // 
            this.extractAllFilesToolStripMenuItem.Name = "extractAllFilesToolStripMenuItem";
            this.extractAllFilesToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.extractAllFilesToolStripMenuItem.Text = "Extract All Files";
            this.extractAllFilesToolStripMenuItem.Click += new System.EventHandler(this.extractAllFilesToolStripMenuItem_Click);
            // 
            // ctxFile
            // 
            this.ctxFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.extractFileToolStripMenuItem,
            this.deleteFileToolStripMenuItem});
            this.ctxFile.Name = "ctxFile";
            this.ctxFile.Size = new System.Drawing.Size(131, 48);
            // 
            // extractFileToolStripMenuItem
            // 
            this.extractFileToolStripMenuItem.Name = "extractFileToolStripMenuItem";
            this.extractFileToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.extractFileToolStripMenuItem.Text = "Extract File";
            this.extractFileToolStripMenuItem.Click += new System.EventHandler(this.extractFileToolStripMenuItem_Click);
            // 
            // deleteFileToolStripMenuItem
            // 
            this.deleteFileToolStripMenuItem.Name = "deleteFileToolStripMenuItem";
            this.deleteFileToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.deleteFileToolStripMenuItem.Text = "Delete File";
            this.deleteFileToolStripMenuItem.Click += new System.EventHandler(this.deleteFileToolStripMenuItem_Click);
            // 
            // addFile
            // 
            this.addFile.AutoUpgradeEnabled = false;
            this.addFile.Filter = "Exe / Dll Files|*.exe;*.dll|All Files|*.*";
            this.addFile.Multiselect = true;
            this.addFile.RestoreDirectory = true;
            this.addFile.Title = "Select File(s) To Encode In Current Script";
            // 
            // addLogo
            // 
            this.addLogo.Filter = "Image Files|*.jpg;*.gif;*.ico;*.emf;*.wmf;*.png;*.bmp|All Files|*.*";
            this.addLogo.RestoreDirectory = true;
            // 
            // extractLogoToolStripMenuItem
            // 
            this.extractLogoToolStripMenuItem.Name = "extractLogoToolStripMenuItem";
            this.extractLogoToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.extractLogoToolStripMenuItem.Text = "Extract Logo";
            this.extractLogoToolStripMenuItem.Click += new System.EventHandler(this.extractLogoToolStripMenuItem_Click);
            // 
            // frmSyriLio
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(710, 364);
            this.Controls.Add(this.tvScripts);
            this.Controls.Add(this.btnSelectScriptFile);
            this.Controls.Add(this.txtScriptFile);
            this.Controls.Add(this.label1);
            this.DataBindings.Add(new System.Windows.Forms.Binding("Location", global::SyriLio.Properties.Settings.Default, "Location", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.Location = global::SyriLio.Properties.Settings.Default.Location;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSyriLio";
            this.Text = "Manage Winbuilder Script File Attachments";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSyriLio_FormClosing);
            this.ctxScript.ResumeLayout(false);
            this.ctxFolder.ResumeLayout(false);
            this.ctxFile.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtScriptFile;
        private System.Windows.Forms.Button btnSelectScriptFile;
        private System.Windows.Forms.OpenFileDialog openScriptFile;
        private System.Windows.Forms.TreeView tvScripts;
        private System.Windows.Forms.ContextMenuStrip ctxScript;
        private System.Windows.Forms.ToolStripMenuItem addFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteAllFoldersToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip ctxFolder;
        private System.Windows.Forms.ToolStripMenuItem addFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem extractAllFilesToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip ctxFile;
        private System.Windows.Forms.ToolStripMenuItem extractAllFIlesToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem extractFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteFileToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog addFile;
        private System.Windows.Forms.ToolStripMenuItem removeScriptToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addLogoToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog addLogo;
        private System.Windows.Forms.ToolStripMenuItem deleteLogoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem extractLogoToolStripMenuItem;
    }
}
