/*
 * Shows a tree of script files, with folder nodes beneath each script and file nodes beneath each
 * folder. Menu, dialog and drag-and-drop actions become calls on the ScriptFile, Folder and File
 * objects stored in node Tags. A click records the node in CurrentNode, and each context-menu
 * handler acts on that node, finding related objects by its depth in the tree. The window size and
 * the list of script paths are restored at startup and saved on closing. Files dropped on the text
 * box open as scripts, and files dropped on the tree join the folder under the pointer.
 */
#region using

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion using

namespace SyriLio
{
    public partial class frmSyriLio : Form
    {
        #region Fields

        /// <summary>
        /// Set by every node mouse click; the context-menu handlers assume it is the node whose
        /// menu was opened.
        /// </summary>
        private TreeNode CurrentNode;
        /// <summary>
        /// Node under the pointer during the last DragOver, read by the drop handler and cleared on
        /// DragLeave.
        /// </summary>
        private TreeNode DragNode;

        #endregion Fields

		#region constructor

	    public frmSyriLio()
	    {
            InitializeComponent();

		    // The designer size becomes the floor, so a smaller saved size is raised to it.
		    MinimumSize=this.Size;

		    // Load the settings
		    if(Properties.Settings.Default.Size.Height!=0 && 
			    Properties.Settings.Default.Size.Width!=0)
		    {
			    // A saved size with a zero dimension counts as none, and the designer size is
			    // kept.
			    Size = Properties.Settings.Default.Size;
		    }

		    this.tvScripts.ImageList = new ImageList();
		    this.tvScripts.ImageList.ImageSize = new Size(20,20);
		    this.tvScripts.ImageList.ColorDepth = ColorDepth.Depth32Bit;
                        // Insertion order fixes the image indexes used below: 0 folder, 1 file, 2
                        // script.
                        this.tvScripts.ImageList.Images.Add(Properties.Resources.FolderImg);
                        this.tvScripts.ImageList.Images.Add(Properties.Resources.FileImg);
                        this.tvScripts.ImageList.Images.Add(Properties.Resources.ScriptFileImg);
                        
		    // Null until the closing handler has created and saved the collection.
		    if(Properties.Settings.Default.ScriptFiles!=null)
		    {
                foreach(string filename in Properties.Settings.Default.ScriptFiles)
			    {
				    // Paths that no longer exist make AddScriptFile return null, so they are left
				    // out of the tree and out of the list saved at close.
				    AddScriptFile(filename);
			    }
		    }

		    tvScripts.Sort();
            }	
		#endregion constructor

        #region Property Members

            public ContextMenuStrip FolderMenu
            {
                get
                {
                    return this.ctxFolder;
                }
            }

            public ContextMenuStrip FileMenu
            {
                get
                {
                    return this.ctxFile;
                }
            }

            public ImageList Images
            {
                get
                {
                    return this.tvScripts.ImageList;
                }
            }

            public TreeNode SelectedNode
            {
                get
                {
                    return this.tvScripts.SelectedNode;
                }
            }

            /// <summary>
            /// Returns null for a missing file; otherwise builds a root node tagged with a new
            /// ScriptFile and lets LoadFile work on the node before the node is added to the tree.
            /// </summary>
            public TreeNode AddScriptFile(string FileName)
            {
			    System.IO.FileInfo fi = new System.IO.FileInfo(FileName);
			    if(!fi.Exists)
				    return null;

                ScriptFile sf = new ScriptFile(fi.FullName, this);
                TreeNode tn = new TreeNode(fi.Name);
                tn.ContextMenuStrip = this.ctxScript;
                tn.Tag = sf;
                tn.ImageIndex = 2;
                tn.SelectedImageIndex = tn.ImageIndex;
			    tn.ToolTipText=fi.FullName;
			    sf.LoadFile(tn);
                tvScripts.Nodes.Add(tn);

			    return tn;
            }

            #endregion Property Members

        #region script buttons

        private void btnSelectScriptFile_Click(object sender, EventArgs e)
        {
            DialogResult dr= this.openScriptFile.ShowDialog();
            if(dr!=DialogResult.OK)
                return;

            this.txtScriptFile.Text = this.openScriptFile.FileName;
            this.AddScriptFile(this.openScriptFile.FileName);
        }

        #endregion script buttons

        #region TreeNode Events

        /// <summary>
        /// Expects a file node whose parent is a folder and whose grandparent is a script; the
        /// parent's Text is passed as the folder name.
        /// </summary>
        private void ExtractFileNode(TreeNode filenode)
        {
            File file = filenode.Tag as File;
            ScriptFile sf = filenode.Parent.Parent.Tag as ScriptFile;
            file.ExtractFile(sf.FileName, filenode.Parent.Text);
        }

        /// <summary>
        /// The script node's children are folders and their children are files, so the files are
        /// reached two levels down.
        /// </summary>
        private void extractAllFIlesToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            foreach (TreeNode node in this.CurrentNode.Nodes)
            {
		        foreach(TreeNode filenode in node.Nodes)
                {
                    ExtractFileNode( filenode );
                }
            }
        }

        private void extractFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
	        ExtractFileNode(CurrentNode);
        }

        
        private void tvScripts_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            CurrentNode = e.Node;
        }

        private void extractAllFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (TreeNode filenode in this.CurrentNode.Nodes)
            {
                ExtractFileNode(filenode);
            }
        }

        private void deleteFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
	        DeleteFileNode(CurrentNode);
        }

        private void DeleteFileNode(TreeNode filenode)
        {
		    File file=filenode.Tag as File;
		    ScriptFile sf=filenode.Parent.Parent.Tag as ScriptFile;
            file.DeleteFile(sf.FileName, filenode.Parent.Text);
            filenode.Parent.Nodes.Remove(filenode);
        }

	    private void deleteFolderToolStripMenuItem_Click(object sender, EventArgs e)
	    {
		    DeleteFolderNode(CurrentNode);
	    }

	    /// <summary>
	    /// The child nodes are copied to an array first because DeleteFolderNode removes each one
	    /// from CurrentNode.Nodes during the loop.
	    /// </summary>
	    private void deleteAllFoldersToolStripMenuItem_Click(object sender, EventArgs e)
	    {
		    TreeNode[] folderNodes = new TreeNode[CurrentNode.Nodes.Count];
		    CurrentNode.Nodes.CopyTo(folderNodes, 0);
		    foreach(TreeNode node in folderNodes)
		    {
			    DeleteFolderNode(node);
		    }
	    }

	    private void DeleteFolderNode(TreeNode foldernode)
	    {
		    Folder folder=foldernode.Tag as Folder;
		    ScriptFile sf = foldernode.Parent.Tag as ScriptFile;

            // Remove the files first
		    TreeNode[] fileNodes = new TreeNode[foldernode.Nodes.Count];
		    foldernode.Nodes.CopyTo(fileNodes, 0);
		    foreach(TreeNode node in fileNodes)
		    {
			    DeleteFileNode(node);
		    }

		    // The folder named by InterfaceEncoded, matched case-insensitively, is not deleted
		    // through Folder and does not count toward EncodedFolderCount; every other folder
		    // decrements the count.
		    if(string.Compare(foldernode.Name,ScriptFile.InterfaceEncoded, true)!=0)
		    {
			    folder.DeleteFolder(sf.FileName);
			    sf.EncodedFolderCount--;
		    }

		    sf.DeleteFolder(foldernode.Name);

		    foldernode.Parent.Nodes.Remove(foldernode);
	    }

        #endregion TreeNode Events

        #region Folder Events

        /// <summary>
        /// The parameter hides the CurrentNode field. A name matching AuthorEncoded returns null,
        /// an existing child found under the lowercased key is returned unchanged, and otherwise
        /// the new folder node becomes the selection and is returned.
        /// </summary>
        public TreeNode AddFolder(TreeNode CurrentNode, string FolderName)
        {
	        if(string.Compare(FolderName,ScriptFile.AuthorEncoded,true)==0)
		        return null;

            TreeNode[] existingNodes = CurrentNode.Nodes.Find(FolderName.ToLower(), false);
            if (existingNodes.Length > 0)
            {
                return existingNodes[0];
            }

            ScriptFile sf = CurrentNode.Tag as ScriptFile;
            TreeNode node = sf.AddFolder(FolderName);
            Folder folder = node.Tag as Folder;
            CurrentNode.ExpandAll();
		    if(string.Compare(FolderName,ScriptFile.InterfaceEncoded, true)!=0)
		    {
			    // The count before the increment is the new folder's index. For example, with 2
			    // encoded folders, the new one gets 2 and the count becomes 3.
			    folder.CreateFolder(sf.FileName, sf.EncodedFolderCount);
			    sf.EncodedFolderCount++;
		    }

            tvScripts.SelectedNode = node;
            return tvScripts.SelectedNode;
        }

        private void addFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            NewFolder dlg = new NewFolder();
            DialogResult dr= dlg.ShowDialog(this);
            // A cancelled dialog or an empty name adds nothing.
            if(dr!=DialogResult.OK || dlg.FolderName.Length==0)
                return;

            AddFolder(CurrentNode, dlg.FolderName); 
        }
        #endregion Folder Events

        #region File Events

        /// <summary>
        /// Derives the script from the folder node's parent, then uses the overload below.
        /// </summary>
        public void AddFileToFolder(TreeNode FolderNode, string FileName, bool isLogo)
        {            
            ScriptFile sf = FolderNode.Parent.Tag as ScriptFile;
            AddFileToFolder(sf, FolderNode, FileName, isLogo);
        }

        void AddFileToFolder(ScriptFile sf, TreeNode FolderNode, string FileName, bool isLogo)
        {
            Folder folder = FolderNode.Tag as Folder;
            // Add new file to current folder

            System.IO.FileInfo fi = new System.IO.FileInfo(FileName);
            // A path that does not exist is skipped without a message.
            if (!fi.Exists)
            {
                return;
            }

            string LoweredFilename = fi.Name.ToLower();
            // Node keys are lowercased file names, so a file already in the folder under any
            // letter case is deleted first and then replaced.
            if (FolderNode.Nodes.ContainsKey(LoweredFilename))
            {
                TreeNode matchingFile = FolderNode.Nodes[LoweredFilename];
                DeleteFileNode(matchingFile);
            }

            File file = new File(fi.Name);
            // The index comes from the node count after any replacement. For example, a folder
            // holding a.exe and b.dll that receives A.EXE drops a.exe first, so 1 is passed.
            file.AddFile(sf.FileName, folder.Name, fi.FullName, FolderNode.Nodes.Count, isLogo);
            TreeNode node = new TreeNode(fi.Name);
            node.Name = fi.Name.ToLower();
            node.ContextMenuStrip = this.ctxFile;
            node.Tag = file;
            node.ImageIndex = 1;
            node.SelectedImageIndex = node.ImageIndex;
            FolderNode.Nodes.Add(node);
        }

        private void addFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
	        DialogResult dr=addFile.ShowDialog();
	        if(dr!=DialogResult.OK)
		        return;

	        // CurrentNode is a folder here, so its parent holds the script.
	        ScriptFile sf=CurrentNode.Parent.Tag as ScriptFile;
	        for(int i=0;i<addFile.FileNames.Length;i++)
	        {
		        AddFileToFolder(sf, CurrentNode, addFile.FileNames[i], false);
	        }
	        CurrentNode.Expand();
        }

	    /// <summary>
	    /// Only Size is copied here because the designer binds Location to the settings directly.
	    /// The script list is rebuilt from the root nodes in tree order, so removed or unloaded
	    /// scripts drop out.
	    /// </summary>
	    public void frmSyriLio_FormClosing(object sender, FormClosingEventArgs e)
	    {
		    // Save the Current Size
		    Properties.Settings.Default.Size=Size;

		    // Delete all the references
		    if(Properties.Settings.Default.ScriptFiles ==null)
			    Properties.Settings.Default.ScriptFiles = new System.Collections.Specialized.StringCollection();
		    Properties.Settings.Default.ScriptFiles.Clear();
		    foreach(TreeNode node in tvScripts.Nodes)
		    {
			    ScriptFile sf = node.Tag as ScriptFile;
			    Properties.Settings.Default.ScriptFiles.Add(sf.FileName);
		    }

		    Properties.Settings.Default.Save();
	    }

        #endregion File Events

        private void tvScripts_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag is ScriptFile)
            {
                this.txtScriptFile.Text = (e.Node.Tag as ScriptFile).FileName;
            }
        }

        private void removeScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only the tree node is removed; the script's path is no longer saved at the next
            // close.
            tvScripts.Nodes.Remove(this.CurrentNode);
        }

        /// <summary>
        /// Compares the extension, dot included, without regard to case. For example, ".SCRIPT"
        /// matches, while ".txt" does not.
        /// </summary>
        public bool IsScriptFile(string Extension)
        {
            string[] extensions = new string[]{".script", ".project"};
            Extension = Extension.ToLower();
            for (int i = 0; i < extensions.Length; i++)
            {
                if (extensions[i] == Extension)
                {
                    return true;
                }
            }
            return false;
        }

        private void txtScriptFile_DragDrop(object sender, DragEventArgs e)
        {
            // If the drag data comes with a filedrop event, grab that data
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Missing paths and non-script extensions are skipped, and an exception stops the
                // rest of the batch and is shown in a message box.
                string[] data = (string[])e.Data.GetData(DataFormats.FileDrop);
                try
                {
                    foreach (string filename in data)
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                        if (!fi.Exists || !IsScriptFile(fi.Extension))
                            continue;
                        AddScriptFile(filename);
                    }
                }
                catch (Exception exp)
                {
                    CodeProject.Dialog.MsgBox.Show(exp.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void txtScriptFile_DragEnter(object sender, DragEventArgs e)
        {
            // If the drag data comes with a filedrop event, that data will be acceptable
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Drops with no target node or on a script node are ignored. A file node sends the files
        /// to its parent folder, and each dropped path is added as a non-logo file.
        /// </summary>
        private void tvScripts_DragDrop(object sender, DragEventArgs e)
        {
            if (this.DragNode == null)
                return;
            if (this.DragNode.Tag is ScriptFile)
                return;

            TreeNode dragFolder = this.DragNode;
            if (this.DragNode.Tag is File)
                dragFolder = this.DragNode.Parent;

            // If the drag data comes with a filedrop event, grab that data
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] data = (string[])e.Data.GetData(DataFormats.FileDrop);
                try
                {
                    ScriptFile sf = dragFolder.Parent.Tag as ScriptFile;
                    foreach (string filename in data)
                    {
                        this.AddFileToFolder(sf, dragFolder, filename, false);
                    }
                    dragFolder.ExpandAll();
                }
                catch (Exception exp)
                {
                    CodeProject.Dialog.MsgBox.Show(exp.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void tvScripts_DragOver(object sender, DragEventArgs e)
        {
            // If the drag data comes with a filedrop event, that data will be acceptable
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            // The event gives screen coordinates, which HitTest needs in client coordinates.
            Point pt = tvScripts.PointToClient(new Point(e.X, e.Y));
            TreeViewHitTestInfo testInfo = tvScripts.HitTest(pt);
            this.DragNode = testInfo.Node;
            // Refuses the drop over empty space or a script node, since files belong in folders.
            if (DragNode == null || DragNode.Tag is ScriptFile)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            System.Diagnostics.Trace.WriteLine(testInfo.Node.Text);
        }

        private void tvScripts_DragLeave(object sender, EventArgs e)
        {
            // Forgets the target so that a later drop uses the node found by a fresh DragOver.
            this.DragNode = null;
            System.Diagnostics.Trace.WriteLine("Leaving");
        }

        /// <summary>
        /// Accepts only JPEG, GIF, icon, EMF, WMF and BMP content, going by the decoded format
        /// rather than the extension. Any other format, or a file that Bitmap cannot load, shows a
        /// message and returns null; otherwise the caller receives the open bitmap.
        /// </summary>
        private Bitmap ValidateImage(string filename)
        {
            try
            {
                Bitmap bmp = new Bitmap(filename);
                Guid format = bmp.RawFormat.Guid;
                if (format == System.Drawing.Imaging.ImageFormat.Jpeg.Guid ||
                        format == System.Drawing.Imaging.ImageFormat.Gif.Guid ||
                        format == System.Drawing.Imaging.ImageFormat.Icon.Guid ||
                        format == System.Drawing.Imaging.ImageFormat.Emf.Guid ||
                        format == System.Drawing.Imaging.ImageFormat.Wmf.Guid ||
                        format == System.Drawing.Imaging.ImageFormat.Bmp.Guid)
                    return bmp;
                bmp.Dispose();
            }
            catch (Exception)
            {
            }
            System.IO.FileInfo fi = new System.IO.FileInfo(filename);
            CodeProject.Dialog.MsgBox.Show(this, "Invalid picture type(" + fi.Extension + ")", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return null;
        }

        /// <summary>
        /// The order matters: the old icon is removed, the author folder node and folder are
        /// created, the image is stored as a logo file, and only then is the bitmap handed to the
        /// script.
        /// </summary>
        private void addLogoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult dr = this.addLogo.ShowDialog();
            if (dr != DialogResult.OK)
                return;

            Bitmap bmp = this.ValidateImage(addLogo.FileName);
            if (bmp == null)
                return;

            ScriptFile sf = this.CurrentNode.Tag as ScriptFile;
            sf.DeleteAuthorIcon();
            TreeNode authorNode = sf.AddAuthorFolder();
            Folder folder = authorNode.Tag as Folder;
            folder.CreateAuthorFolder(sf.FileName);
            this.AddFileToFolder(sf, authorNode, this.addLogo.FileName, true);
            sf.AddAuthorIcon(bmp);
        }

        private void deleteLogoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CurrentNode is the script node whose menu was used.
            ScriptFile sf = this.CurrentNode.Tag as ScriptFile;
            sf.DeleteAuthorIcon();
        }

        private void extractLogoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ScriptFile sf = this.CurrentNode.Tag as ScriptFile;
            sf.ExtractAuthorIcon();
        }
    }

}
