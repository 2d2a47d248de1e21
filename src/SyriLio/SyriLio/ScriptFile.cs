using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using ComponentAce.Compression.Libs.ZLib;

namespace SyriLio
{
    /// <summary>
    /// In-memory view of one script. Folders are keyed by lowercased name and mirrored as tree
    /// nodes named the same way, so lookups by section or Logo= name ignore case.
    /// </summary>
    class ScriptFile
    {
        #region Script Parsing

        private enum SectionState { Idle, EncodedFolders, FileList, Author, File, AuthorFile };

        /// <summary>
        /// The encoded Logo class name
        /// </summary>
        public const string AuthorEncoded = "AuthorEncoded";

        /// <summary>
        /// The encoded Interface section name
        /// </summary>
        
        public const string InterfaceEncoded = "InterfaceEncoded";

        /// <summary>
        /// The script file being represented
        /// </summary>
        
        public string FileName { get; set; }

        /// <summary>
        /// A collection of Folders
        /// </summary>
        private Dictionary<string, Folder> folders;

        /// <summary>
        /// The current folder being processed
        /// </summary>
        private Folder CurrentFolder;

        /// <summary>
        /// The current script node being processed
        /// </summary>
        private TreeNode CurrentScriptNode;

        /// <summary>
        /// The Count of folders in the EncodedFolders Section
        /// </summary>
        public int EncodedFolderCount { get; set; }

        /// <summary>
        /// The current folder Node being processed
        /// </summary>
        private TreeNode CurrentFolderNode;

        /// <summary>
        /// Handle to the main form to allow the processing to reference the ImageList contents
        /// </summary>
        private frmSyriLio Frm;

        /// <summary>
        /// Create a new Script file representation
        /// </summary>
        /// <param name="filename">The script file</param>
        /// <param name="frm">The parent form</param>

        public ScriptFile(string filename, frmSyriLio frm)
        {
            Frm = frm;
            FileName = filename;
            folders = new Dictionary<string, Folder>();
        }

        /// <summary>
        /// Load and parse the script file
        /// </summary>
        /// <param name="tn">The script node to add files and folders to</param>

        public void LoadFile(TreeNode tn)
        {
            // AuthorIndex stays -1 unless a logo image is decoded, and that decides at the end
            // whether the script node's icon changes.
            CurrentScriptNode = tn;
            AuthorIndex = -1;
            AuthorFolder = null;
            using (TextReader sr = new StreamReader(FileName))
            {
                string s;
                SectionState State = SectionState.Idle;

                while ((s = sr.ReadLine()) != null)
                {
                    // Lines are trimmed, so indentation is ignored and a header is recognised by
                    // its brackets alone.
                    s = s.Trim();
                    if (s.Length == 0)
                    {
                        /** skip empty lines **/
                    }
                    else if (s.StartsWith("[") && s.EndsWith("]"))
                    {
                        /** this must be a new section **/
                        string section = s.Substring(1, s.Length - 2);
                        if (string.Compare(section, "EncodedFolders", true) == 0)
                        {
                            State = SectionState.EncodedFolders;
                        }
                        else if (folders.ContainsKey(section.ToLower()))
                        {
                            /** this is a folder section **/
                            State = SectionState.FileList;
                            // Only names already listed in [EncodedFolders] are recognised, so
                            // that section must come before the folder sections.
                            CurrentFolder = folders[section.ToLower()];  // switch to this folder for any subsequent file references
                            // The indexer returns null when no node has this name.
                            CurrentFolderNode = CurrentScriptNode.Nodes[section.ToLower()];
                            if (CurrentFolderNode != null)
                            {
                                CurrentFolderNode.Tag = CurrentFolder;
                            }
                        }
                        else if (section.StartsWith("EncodedFile-"))
                        {
                            // 'EncodedFile-' is 12 characters long. The folder name runs to the
                            // next '-', so it cannot contain one, but the file name can:
                            // EncodedFile-Docs-read-me.txt gives folder Docs and file read-me.txt.
                            int pos = section.IndexOf('-', 12);
                            if (pos >= 0)
                            {
                                string folder = section.Substring(12, pos - 12);
                                string file = section.Substring(pos + 1);
                                // An AuthorEncoded file is the logo when it matches the Logo=
                                // name, or whenever no Logo= line has matched yet. continue keeps
                                // the state from being reset to File.
                                if (string.Compare(folder, AuthorEncoded, true) == 0)
                                {
                                    if (AuthorFile != null)
                                    {
                                        // we have a valid file so compare to see if it is the logo
                                        if (string.Compare(file, AuthorFile.Name, true) == 0)
                                        {
                                            State = SectionState.AuthorFile;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // we don't know the logo file actual name
                                        State = SectionState.AuthorFile;
                                        continue;
                                    }
                                }
                            }
                            // No case handles File, so the body of every other encoded file is
                            // skipped, as is that of a header with no second '-'.
                            State = SectionState.File;
                        }
                        else if (string.Compare(section, AuthorEncoded, true) == 0)
                        {
                            // LoadFile does not attach the returned node to the script node, so
                            // the author files stay out of the tree.
                            AddAuthorFolder();
                            State = SectionState.Author;
                        }
                        else if (string.Compare(section, InterfaceEncoded, true) == 0)
                        {
                            // For scripts that use the InterfaceEncoded Section
                            AddFolder(InterfaceEncoded);
                            State = SectionState.FileList;
                            // A later [InterfaceEncoded] header is already a known folder and
                            // takes the branch above, so AddFolder is reached only for the first
                            // one.
                            CurrentFolder = folders[InterfaceEncoded.ToLower()]; // switch to this folder for any subsequent file references
                            CurrentFolderNode = CurrentScriptNode.Nodes[InterfaceEncoded.ToLower()];
                        }
                        else
                        {
                            // some other section
                            State = SectionState.Idle;
                        }
                    }
                    else
                    {
                        switch (State)
                        {
                            case SectionState.EncodedFolders:
                                // A name listed twice, in any letter case, makes Dictionary.Add
                                // throw and ends the load.
                                AddFolder(s);
                                EncodedFolderCount++;
                                break;
                            case SectionState.FileList:
                                CurrentFolder.AddFile(s, CurrentFolderNode, Frm.FileMenu);
                                break;
                            case SectionState.Author:
                                // Logo= is matched in any case, and the name is lowercased to
                                // match node names. It must follow its file line, otherwise
                                // AuthorFile stays unset.
                                if (s.ToLower().StartsWith("logo="))
                                {
                                    string lname = s.Substring(5).ToLower();
                                    if (!AuthorNode.Nodes.ContainsKey(lname))
                                    {
                                        /** This is an error as the logo must also be in the list of files **/
                                    }
                                    else
                                    {
                                        AuthorFile = AuthorNode.Nodes[lname];
                                    }
                                }
                                else
                                {
                                    CurrentFolder.AddFile(s, AuthorNode, Frm.FileMenu);
                                }
                                break;
                            case SectionState.AuthorFile:
                                // The current line, normally lines=, is not decoded.
                                // ProcessAuthorLine consumes the data lines itself, and the state
                                // then returns to Idle.
                                ProcessAuthorLine(sr, s);
                                State = SectionState.Idle;
                                break;
                        }
                    }
                }
                sr.Close();
                CurrentScriptNode.ExpandAll();
                if (AuthorIndex >= 0)
                {
                    CurrentScriptNode.ImageIndex = AuthorIndex;
                    CurrentScriptNode.SelectedImageIndex = AuthorIndex;
                }
            }
        }

        /// <summary>
        /// Add a new folder to the set of known folders
        /// </summary>

        public TreeNode AddFolder(string line)
        {
            // CurrentScriptNode must already be set by LoadFile. A name already present in any
            // letter case throws, since the key is lowercased.
            Folder nf = new Folder(line);
            folders.Add(line.ToLower(), nf);
            TreeNode newNode = new TreeNode(line);
            newNode.Name = line.ToLower();
            newNode.Tag = nf;
            newNode.ContextMenuStrip = Frm.FolderMenu;
            newNode.ImageIndex = 0;
            newNode.SelectedImageIndex = newNode.ImageIndex;

            CurrentScriptNode.Nodes.Add(newNode);
            return newNode;
        }

        /// <summary>
        /// Extract in-memory image from stream (called by ProcessAuthorLine)
        /// </summary>
        /// <param name="outFileStream">Access to stream in memory</param>
        /// <returns>Image from memory</returns>
        
        private Image ImageFromStream(Stream outFileStream)
        {
            // The data is tried as a GDI+ image, then as an icon. The position is reset before
            // each try because a failed read leaves it moved; null when neither works.
            try
            {
                outFileStream.Position = 0;
                // The stream is left open because Image.FromStream needs it for the life of the
                // image.
                return Image.FromStream(outFileStream);
            }
            catch (Exception) { }

            try
            {
                outFileStream.Position = 0;
                return new Icon(outFileStream).ToBitmap();
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Extract Logo/Icon from Author section
        /// </summary>
        /// <param name="infile"></param>
        /// <param name="line"></param>

        private void ProcessAuthorLine(TextReader infile, string line)
        {
            StringBuilder sb = new StringBuilder();
            // The loop stops before a line beginning with '[', or after the first line with no
            // '=', which is consumed. Only the text after '=' is kept.
            while (infile.Peek() != '[' && (line = infile.ReadLine()) != null)
            {
                if (!line.StartsWith("lines="))
                {
                    int pos = line.IndexOf('=');
                    if (pos < 0)
                    {
                        break;
                    }
                    sb.Append(line.Substring(pos + 1).Trim());
                }
            }
            // Base64 padding is restored to a multiple of 4: 10 characters give (10 + 3) / 4 * 4 =
            // 12, so two '=' are appended.
            int len = (sb.Length + 3) / 4 * 4;
            len -= sb.Length;
            if (len != 0)
            {
                sb.Append('=', len);
            }
            // Malformed data throws FormatException here, which ends LoadFile.
            byte[] Buffer = Convert.FromBase64String(sb.ToString());
            MemoryStream outFileStream = new MemoryStream();
            using (MemoryStream inFileStream = new MemoryStream(Buffer))
            {
                try
                {
                    using (ZInputStream zip = new ZInputStream(inFileStream))
                    {
                        byte[] zipBuffer = new byte[2048];
                        int n;
                        while ((n = zip.Read(zipBuffer, 0, zipBuffer.Length)) != 0)
                        {
                            outFileStream.Write(zipBuffer, 0, n);
                        }
                    }
                }
                catch (ZStreamException)
                {
                    // Data that is not zlib-compressed is taken as the image bytes themselves,
                    // written from the start.
                    outFileStream.Position = 0;
                    outFileStream.Write(Buffer, 0, Buffer.Length);
                }
            }
            // If neither format decodes, the script's current image is copied, so AuthorIndex
            // still points at a real entry.
            Frm.Images.Images.Add(ImageFromStream(outFileStream) ?? Frm.Images.Images[CurrentScriptNode.ImageIndex]);
            AuthorIndex = Frm.Images.Images.Count - 1;
        }

        #endregion

        #region Author Processing

        /// <summary>
        /// The Logo wrapper folder
        /// </summary>

        private Folder AuthorFolder;

        /// <summary>
        /// The Logo wrapper node
        /// </summary>

        private TreeNode AuthorNode;

        /// <summary>
        /// The Logo wrapper file
        /// </summary>

        private TreeNode AuthorFile;

        /// <summary>
        /// The index to the logo in the image list
        /// </summary>

        private int AuthorIndex;

        /// <summary>
        /// Create the Author folder and its node
        /// </summary>

        public TreeNode AddAuthorFolder()
        {
            // Repeat calls return the existing node without touching CurrentFolder.
            if (AuthorFolder != null)
            {
                return AuthorNode;
            }

            /** Add a wrapper Author (AuthorEncoded) folder */
            
            AuthorFolder = new Folder(AuthorEncoded);
            // The first call makes the author folder current for the file lines that follow.
            folders.Add(AuthorEncoded.ToLower(), AuthorFolder);
            CurrentFolder = folders[AuthorEncoded.ToLower()];  // switch to this folder for any subsequent file references
            AuthorNode = new TreeNode(AuthorEncoded);
            AuthorNode.Name = AuthorEncoded.ToLower();
            AuthorNode.Tag = AuthorFolder;
            return AuthorNode;

        }

        /// <summary>
        /// Add an author icon to the logo list
        /// </summary>

        /// <param name="oBitmap"></param>

        public void AddAuthorIcon(Bitmap oBitmap)
        {
            // Each call appends, so earlier logo images stay in the list.
            Frm.Images.Images.Add(oBitmap);
            AuthorIndex = Frm.Images.Images.Count - 1;
            CurrentScriptNode.ImageIndex = AuthorIndex;
            CurrentScriptNode.SelectedImageIndex = AuthorIndex;
        }

        public void DeleteAuthorIcon()
        {
            if (AuthorIndex < 0)
            {
                return;
            }
            // The logo is taken to be the first child. Its entry and encoded section go first,
            // then the [AuthorEncoded] section, then the folder's [EncodedFolders] listing.
            File f = AuthorNode.Nodes[0].Tag as File;
            f.DeleteFile(FileName, AuthorEncoded);
            f.DeleteFolder(FileName, AuthorEncoded);
            AuthorFolder.DeleteFolder(FileName);
            folders.Remove(AuthorFolder.Name.ToLower());
            AuthorFolder = null;
            AuthorNode = null;
            AuthorIndex = -1;
            // Image list entries added for the logo stay; only the node stops using them.
            CurrentScriptNode.ImageIndex = 2;
            CurrentScriptNode.SelectedImageIndex = CurrentScriptNode.ImageIndex;
        }

        public void ExtractAuthorIcon()
        {
            if (AuthorIndex < 0)
            {
                return;
            }
            File f = AuthorNode.Nodes[0].Tag as File;
            // The file is written beside the script into an AuthorEncoded subfolder, which is
            // created if missing.
            f.ExtractFile(FileName, AuthorEncoded);
            }

        #endregion

        #region Folder Processing

        public void DeleteFolder(string FolderName)
        {
            // Only the in-memory entry is removed; the script file and tree node are untouched.
            folders.Remove(FolderName.ToLower());
        }

        #endregion

    }

    /// <summary>
    /// Structure to represent a folder to store files in
    /// </summary>
    class Folder
    {
        /// <summary>
        /// Create a new Folder object
        /// </summary>
        /// <param name="folder">The folder name</param>

        public Folder(string folder)
        {
            Name = folder;
        }
        /// <summary>
        /// Code to convert sizes of the form nnnKB or just nnn
        /// </summary>
        /// <param name="num">The string to convert</param>
        /// <returns>The number of bytes represented</returns>

        private int ConvertSize(string num)
        {
            // 12KB gives 12288, and 500bytes or 500 give 500, with suffixes in any case. Text that
            // is not a whole number throws FormatException, and text beyond the Int32 range throws
            // OverflowException.
            if (num.ToLower().EndsWith("kb"))
            {
                return Convert.ToInt32(num.Substring(0, num.Length - 2)) * 1024;
            }
            else if (num.ToLower().EndsWith("bytes"))
            {
                return Convert.ToInt32(num.Substring(0, num.Length - 5));
            }
            return Convert.ToInt32(num);
        }

        /// <summary>
        /// Add a file to the current folder
        /// </summary>
        /// <param name="filename">The file to add</param>
        /// <param name="script">The scripter node</param>
        /// <param name="ctx">The context menu to be attached t</param>
        
        public void AddFile(string filename, TreeNode script, ContextMenuStrip ctx)
        {
            // Entries are split at the first '=' and the first ','. For example,
            // logo.png=12KB,16384 gives CompressSize 12288 and ScriptSize 16384.
            int brk = filename.IndexOf('=');
            if (brk < 0)
            {
                // not a file entry - the line is skipped
                return;
            }
            string fname = filename.Substring(0, brk);
            string sizes = filename.Substring(brk + 1);
            brk = sizes.IndexOf(',');
            File f = new File(fname);
            if (brk < 0)
            {
                // an error has occurred : unable to find zipsize and unsize sections - the entry is skipped
                return;
            }
            else
            {
                f.CompressSize = ConvertSize(sizes.Substring(0, brk));
                f.ScriptSize = ConvertSize(sizes.Substring(brk + 1));
            }
            TreeNode newNode = new TreeNode(fname);
            // The name is lowercased so Nodes lookups by name ignore case.
            newNode.Name = fname.ToLower();
            newNode.ContextMenuStrip = ctx;
            newNode.Tag = f;
            newNode.ImageIndex = 1;
            newNode.SelectedImageIndex = newNode.ImageIndex;
            script.Nodes.Add(newNode);
        }

        /// <summary>
        /// Get the name of the section containing the file data
        /// </summary>
        
        public string EncodedFolder
        {
            get { return "[" + Name + "]"; }
        }

        /// <summary>
        /// Get the folder name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Remove the folder and its knowledge of the contents - note the script knows about the folder too
        /// </summary>
        /// <param name="FileName"></param>

        public void DeleteFolder(string FileName)
        {
            MemoryFile mf = new MemoryFile(FileName);
            // The listing is removed only on an exact, case-sensitive match before the next
            // header; then the folder's own section is deleted.
            IntPtr line = mf.FindLine("[EncodedFolders]", false);
            if (line != IntPtr.Zero)
            {
                string s;
                do
                {
                    s = mf.ReadLine();
                    if (s == null || s.StartsWith("["))
                    {
                        break;
                    }
                    if (s == this.Name)
                    {
                        mf.DeleteCurrentLine();
                        break;
                    }
                } while (true);
            }
            line = mf.FindLine(EncodedFolder, false);
            if (line == IntPtr.Zero)
            {
                mf.Dispose();
                return;
            }
            IntPtr end = mf.FindLineStartsWith("[");
            if (end == IntPtr.Zero)
            {
                line = mf.FindPreviousNoneBlankLine(line);
            }
            mf.DeleteSection(line, end);
            mf.Dispose();

        }

        /// <summary>
        /// Create a new folder and construct the wrapper phrase for the EncodedFolders section
        /// </summary>
        /// <param name="ScriptFile">The script file name</param>
        /// <param name="SkipFolders">The number of folders to skip in the EncodedFolders section before adding a new one</param>

        public void CreateFolder(string ScriptFile, int SkipFolders)
        {
            // SkipFolders places the name in [EncodedFolders], whose order LoadFile uses for the
            // folder nodes; 0 puts it first. Without that section, a new one is created holding
            // the name.
            MemoryFile mf = new MemoryFile(ScriptFile);
            IntPtr line = mf.FindLine("[EncodedFolders]", false);
            if (line != IntPtr.Zero)
            {
                for (int i = 0; i < SkipFolders; i++)
                {
                    mf.ReadLine();
                }
                if (mf.IsEOF())
                {
                    mf.AppendLine(Name);
                }
                else
                {
                    mf.InsertLine(Name);
                }
            }
            else
            {
                mf.AppendLine("[EncodedFolders]" + "\r\n" + Name);
            }

            // The empty folder section always goes at the end of the file, after a blank line.
            mf.SetFilePointer(0, MemoryFile.MoveMethod.FILE_END);
            mf.AppendLine("\r\n" + EncodedFolder);
            mf.Dispose();
        }

        /// <summary>
        /// Create an Author folder
        /// </summary>
        /// <param name="ScriptFile">The script file name</param>

        public void CreateAuthorFolder(string ScriptFile)
        {
            MemoryFile mf = new MemoryFile(ScriptFile);
            // The author folder is not listed in [EncodedFolders]; LoadFile creates it from its
            // own header.
            IntPtr line = mf.FindLine(EncodedFolder, false);
            mf.SetFilePointer(0, MemoryFile.MoveMethod.FILE_END);
            mf.AppendLine("\r\n" + EncodedFolder);
            mf.Dispose();
        }
    }

    /// <summary>
    /// Encoded file handling functions
    /// </summary>
    
    class File
    {
        public File(string fname)
        {
            Name = fname;
        }

        /// <summary>
        /// Return a formatted encoded file name
        /// </summary>
        /// <param name="FolderName">The folder name</param>
        
        public string EncodedFile(string FolderName)
        {
            // LoadFile reads this back by splitting at the first '-' after the prefix, so a folder
            // name containing '-' does not round-trip.
            return "[EncodedFile-" + FolderName + "-" + Name + "]";
        }

        /// <summary>
        /// Get the file name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The compressed file size
        /// </summary>
        public int CompressSize { get; set; }
        
        /// <summary>
        /// Size of the file in the script
        /// </summary>
        public int ScriptSize { get; set; }

        /// <summary>
        /// Length-prefixed short string used in the archive records
        /// </summary>

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
        struct shortstring
        {
            public byte len;            /* string length + 1                                                      */
            public byte value;          /* memory is allocated so that [255 - value] is the buffer. 'strHigh = len-1 to strLow' */
        };

        /// <summary>
        /// The fields take 27 bytes; Size pads the header to 36, the count Marshal.SizeOf reports
        /// and AddFile appends.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 36)]
        protected struct TZLBArchiveRec2
        {
            public int CRC;             /* cyclical redundancy check for archive excluding CRC and registry       */
            public int FileCount;       /* number of files in archive                                             */
            public int Version;         /* header version                                                         */
            public int RegistrySize;    /* size of registry                                                       */
            public Int64 ArchiveSize;   /* size of archive including this header and not the registry... 3 bytes */

            public byte CompressedRegistry;  /* true when the registry is also compressed                         */
            public byte ArchiveEncrypted;    /* true when the archive encrypted                                   */
            public byte Reserved;
        };

        /// <summary>
        /// Two 256-byte shortstrings, four Int64s, an int and two bytes: 256 + 256 + 32 + 4 + 1 + 1
        /// = 550.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 550)]
        struct TZLBFileRec2
        {
            public shortstring name;    /* the filename (no path)                                                 */
            public shortstring path;    /* only path */
            public Int64 osize;           /* original file size                                                     */
            public Int64 csize;       /* compressed size                                                        */
            public Int64 esize;           /* encrypted size or 0 when not encrypted                                 */
            public Int64 start;           /* in-file start offset                                                   */
            public int CRC;               /* cyclical redundancy check on original file size bytes                  */
            public byte Status;          /* TZLBFileFlagsRec2                                                              */
            public byte CompressionLevel; /* the level of compression for the file used when it was created         */
        };

        /// <summary>
        /// Extract an embedded file from the script file
        /// </summary>
        /// <param name="FileName">The script file</param>
        /// <param name="FolderName">The folder name</param>

        public void ExtractFile(string FileName, string FolderName)
        {
            FileInfo fi = new FileInfo(FileName);
            using (MemoryFile mf = new MemoryFile(FileName))
            {
                mf.FindLine(EncodedFile(FolderName), false);
                // The line after the header must start with lines=, in any case; otherwise nothing
                // is written.
                string s = mf.ReadLine().ToLower();
                if (s.StartsWith("lines="))
                {
                    StringBuilder sb = new StringBuilder();
                    do
                    {
                        // Data ends at end of file or at the first line without '=', such as a
                        // blank line or the next header.
                        s = mf.ReadLine();
                        if (s == null)
                        {
                            break;
                        }
                        int pos = s.IndexOf('=');
                        if (pos < 0)
                        {
                            break;
                        }
                        sb.Append(s.Substring(pos + 1).Trim());
                    } while (true);
                    int len = (sb.Length + 3) / 4 * 4;
                    len -= sb.Length;
                    if (len != 0)
                    {
                        sb.Append('=', len);
                    }
                    byte[] Buffer = Convert.FromBase64String(sb.ToString());
                    string baseDir = Path.GetFullPath(fi.DirectoryName);
                    s = Path.GetFullPath(Path.Combine(baseDir, FolderName));
                    string target = Path.GetFullPath(Path.Combine(s, Name));
                    // Both the folder and the file must resolve inside the script's directory, so
                    // names with .. or a rooted path are rejected before anything is created.
                    if (!IsInsideFolder(baseDir, s) || !IsInsideFolder(baseDir, target))
                    {
                        throw new InvalidDataException("The embedded file '" + Name + "' does not lie within the folder of the script.");
                    }
                    DirectoryInfo fd = new DirectoryInfo(s);   // create folder if it doesn't exist
                    if (!fd.Exists)
                    {
                        fd.Create();
                    }
                    // FileMode.Create truncates an existing file of the same name.
                    using (FileStream outFileStream = new FileStream(target, FileMode.Create))
                    {
                        try
                        {
                            using (MemoryStream inFileStream = new MemoryStream(Buffer))
                            {
                                using (ZInputStream zip = new ZInputStream(inFileStream))
                                {
                                    byte[] zipBuffer = new byte[2048];
                                    int n;
                                    while ((n = zip.Read(zipBuffer, 0, zipBuffer.Length)) != 0)
                                    {
                                        outFileStream.Write(zipBuffer, 0, n);
                                    }
                                }
                                outFileStream.Close();
                            }
                        }
                        catch (ZStreamException)
                        {
                            // the data may not be compressed, so it is written straight to the file
                            outFileStream.Position = 0;
                            outFileStream.Write(Buffer, 0, Buffer.Length);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Check whether a full path lies within the given base folder
        /// </summary>

        private static bool IsInsideFolder(string baseDir, string fullPath)
        {
            // The separator is appended so that a sibling such as C:\data2 does not pass as inside
            // C:\data; case is ignored.
            string root = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Delete a file's portion from the script
        /// </summary>
        /// <param name="FileName">The script file</param>
        /// <param name="FolderName">The folder in the script</param>

        public void DeleteFile(string FileName, string FolderName)
        {
            MemoryFile mf = new MemoryFile(FileName);
            IntPtr line = mf.FindLine("[" + FolderName + "]", false);
            if (line == IntPtr.Zero)
            {
                mf.Dispose();
                return;
            }
            // A missing folder section or list entry leaves the script unchanged.
            IntPtr next = mf.FindLineStartsWith(Name + "=", false);
            if (next == IntPtr.Zero)
            {
                mf.Dispose();
                return;
            }
            mf.DeleteCurrentLine();

            // The search rewinds so the encoded section is found wherever it lies; AddFile appends
            // those at the end of the file.
            mf.SetFilePointer(0, MemoryFile.MoveMethod.FILE_BEGIN);
            line = mf.FindLine(EncodedFile(FolderName), false);
            if (line == IntPtr.Zero)
            {
                mf.Dispose();
                return;
            }
            IntPtr end = mf.FindLineStartsWith("[");
            if (end == IntPtr.Zero)
            {
                line = mf.FindPreviousNoneBlankLine(line);
            }
            mf.DeleteSection(line, end);
            mf.Dispose();
        }

        /// <summary>
        /// Delete an EncodedFolder section
        /// </summary>

        public void DeleteFolder(string FileName, string FolderName)
        {
            // Only the section up to the next header is removed; the [EncodedFolders] listing is
            // left to Folder.DeleteFolder.
            MemoryFile mf = new MemoryFile(FileName);
            IntPtr line = mf.FindLine("[" + FolderName + "]", false);
            if (line == IntPtr.Zero)
            {
                mf.Dispose();
                return;
            }
            IntPtr end = mf.FindLineStartsWith("[");
            mf.DeleteSection(line, end);
            mf.Dispose();
        }

        /// <summary>
        /// Add a file into a script
        /// </summary>
        /// <param name="ScriptFile">The script file name</param>
        /// <param name="FolderName">The folder to put it in</param>
        /// <param name="FilePath">The path to the file being added</param>
        /// <param name="NodeCount">The node count in the treeview to allow us to define the order of the folder in the scriptfile</param>

        public unsafe void AddFile(string ScriptFile, string FolderName, string FilePath, int NodeCount, bool IsLogo)
        {
            // The script gets a Name=compressed,size entry in the folder section and, at the end,
            // an encoded file section holding the data, the file record and the header in base64.
            using (FileStream inFileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
            {
                // compress it
                using (MemoryStream msZipBuffer = new MemoryStream())
                {
                    // Level 9 is recorded below as the record's CompressionLevel.
                    using (ZOutputStream outFileStream = new ZOutputStream(msZipBuffer, 9))
                    {
                        byte[] Buffer = new byte[4096];
                        int bytesRead;
                        while ((bytesRead = inFileStream.Read(Buffer, 0, Buffer.Length)) > 0)
                        {
                            outFileStream.Write(Buffer, 0, bytesRead);
                        }
                        outFileStream.Finish();
                    }
                    TZLBFileRec2 fd2 = new TZLBFileRec2();
                    CRC32 chk = new CRC32();
                    using (ZOutputStream outFileStream = new ZOutputStream(msZipBuffer, 9))
                    {
                        // This is taken before the record is written, so csize counts only the
                        // compressed file data.
                        fd2.csize = msZipBuffer.Length;
                        // The input was read to the end while compressing, so it is rewound before
                        // the CRC and length are taken.
                        inFileStream.Seek(0, SeekOrigin.Begin);
                        fd2.CRC = (int)chk.GetCRC32(inFileStream, 0, 0);
                        fd2.CompressionLevel = 9;
                        fd2.Status = 0;
                        fd2.osize = inFileStream.Length;

                        // Name must fit in 255 ASCII bytes: len is one byte, and the characters
                        // start at value inside a 256-byte shortstring.
                        byte[] str = System.Text.Encoding.ASCII.GetBytes(Name);
                        fd2.name.len = (byte)(str.Length);
                        byte* sptr = (byte*)&fd2.name.value;
                        for (int i = 0; i < str.Length; i++)
                        {
                            sptr[i] = str[i];
                        }
                        byte* ptr = (byte*)(&fd2);
                        Byte[] Buffer = new Byte[Marshal.SizeOf(fd2)];
                        for (int i = 0; i < Marshal.SizeOf(fd2); i++)
                        {
                            Buffer[i] = ptr[i];
                        }
                        outFileStream.Write(Buffer, 0, Buffer.Length);
                        outFileStream.Finish();
                    }
                    TZLBArchiveRec2 ah2 = new TZLBArchiveRec2();

                    ah2.FileCount = 1;
                    // The buffer ends as compressed file data, then the compressed file record,
                    // then the 36-byte header. The registry size is whatever followed the file
                    // data.
                    ah2.RegistrySize = (int)msZipBuffer.Length - (int)fd2.csize;
                    ah2.Version = 2;
                    ah2.ArchiveSize = fd2.csize;
                    ah2.CompressedRegistry = 1;
                    // Reading for the CRC moves the position. Restoring it makes the header bytes
                    // land after the compressed record instead of overwriting the start.
                    long saved = msZipBuffer.Position;
                    msZipBuffer.Position = 0;
                    ah2.CRC = (int)chk.GetCRC32(msZipBuffer, 0, 0);
                    msZipBuffer.Position = saved;
                    byte* aptr = (byte*)(&ah2);
                    for (int i = 0; i < Marshal.SizeOf(ah2); i++)
                    {
                        msZipBuffer.WriteByte(aptr[i]);
                    }
                    /** Update the script and add the folder **/
                    using (MemoryFile mf = new MemoryFile(ScriptFile))
                    {
                        // If the folder section is missing, no entry is written, but the encoded
                        // section below is still appended.
                        IntPtr line = mf.FindLine("[" + FolderName + "]", false);
                        if (line != IntPtr.Zero)
                        {
                            // NodeCount 1 inserts directly under the folder header; each extra
                            // count skips one more existing line.
                            for (int i = 1; i < NodeCount; i++)
                            {
                                mf.ReadLine();
                            }
                            // This is the base64 length of the compressed data: csize 1000 gives
                            // (1000 + 2) / 3 * 4 = 1336. The entry has the name=compressed,size
                            // form that Folder.AddFile parses.
                            long size = (fd2.csize + 2) / 3 * 4;
                            string newentry = Name + "=" + fd2.csize + "," + size;
                            if (mf.IsEOF())
                            {
                                mf.AppendLine(newentry);
                            }
                            else
                            {
                                mf.InsertLine(newentry);
                            }
                            // The Logo line goes straight after its file entry, since LoadFile
                            // only accepts a logo already listed above it.
                            if (IsLogo)
                            {
                                newentry = "Logo=" + Name;
                                if (mf.IsEOF())
                                {
                                    mf.AppendLine(newentry);
                                }
                                else
                                {
                                    mf.InsertLine(newentry);
                                }
                            }
                        }
                    }

                    /** Now we have created the new value also encode it and put it at the end of the file **/

                    unsafe
                    {
                        // GetBuffer may return more bytes than were written, so the loop below is
                        // bounded by Length.
                        byte[] Buffer = msZipBuffer.GetBuffer();

                        // Each line holds 192 bytes, a multiple of 3. Every line but the last
                        // encodes to 256 characters with no '=' padding, so the lines join back
                        // into one valid base64 string.
                        int linelen = 4 * 3 * 16;
                        using (StreamWriter outfile = new StreamWriter(ScriptFile, true, System.Text.Encoding.ASCII))
                        {
                            outfile.WriteLine();
                            outfile.WriteLine(EncodedFile(FolderName));
                            outfile.WriteLine("lines=" + ((msZipBuffer.Length + linelen - 1) / linelen - 1));
                            int offset = 0;
                            int line = 0;
                            while (offset < msZipBuffer.Length)
                            {
                                int len = linelen;
                                Int64 rem = msZipBuffer.Length - offset;
                                if (rem < linelen)
                                {
                                    len = (int)rem;
                                }
                                string base64o = Convert.ToBase64String(Buffer, offset, len, Base64FormattingOptions.None);
                                outfile.WriteLine(line.ToString() + "=" + base64o);
                                offset += linelen;
                                line++;
                            }
                        }
                    }
                }
            }
        }
    }
}
