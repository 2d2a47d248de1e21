/*
 * Drives frmSyriLio as a user would, with one test per feature. Script writes each script into the
 * test's own folder, and Open loads it through AddScriptFile. Menu runs a menu handler on a chosen
 * node by setting CurrentNode first, as a right click does. Results are checked in the tree's node
 * texts, in the script's text with its line ends turned to \n, and often again by reopening the
 * script in a new form. Extraction writes into folders under Dir that are named after the script's
 * folders, and Extracted reads the files back from there.
 */
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SyriLio.Tests
{
    /// <summary>
    /// One test for each thing the program does, through the form as its menus and the start join the classes
    /// </summary>
    public class FormTests : ScriptTest
    {
        /// <summary>
        /// Node texts in tree order, so assertions also check the order of folders and files.
        /// </summary>
        static string[] Names(TreeNode node)
        {
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        /// <summary>
        /// Extraction puts a folder's files in a directory named after the folder beside the
        /// script, which Script places in Dir.
        /// </summary>
        byte[] Extracted(string folder, string name)
        {
            return System.IO.File.ReadAllBytes(Path.Combine(Dir, folder, name));
        }

        /// <summary>
        /// An 8 by 8 BMP, small enough to encode quickly; the logo tests need a BMP because a PNG
        /// is refused.
        /// </summary>
        static byte[] Bmp()
        {
            var ms = new MemoryStream();
            new Bitmap(8, 8).Save(ms, ImageFormat.Bmp);
            return ms.ToArray();
        }

        /// <summary>A script with files in two folders: a.txt and b.txt in Folder, c.txt in Other</summary>
        TreeNode TwoFolders(out frmSyriLio frm)
        {
            // Folder nodes are keyed by the folder name in lower case, hence "folder" for Folder.
            TreeNode tn = Open(Script("[EncodedFolders]\nFolder\nOther\n\n[Folder]\n\n[Other]\n"), out frm);
            frm.AddFileToFolder(tn.Nodes["folder"], Input("a.txt", Bytes("text a")), false);
            frm.AddFileToFolder(tn.Nodes["folder"], Input("b.txt", Bytes("text b")), false);
            frm.AddFileToFolder(tn.Nodes["other"], Input("c.txt", Bytes("text c")), false);
            return tn;
        }

        string LogoScript(byte[] logo, bool compressed)
        {
            // Only logo.bmp gets an encoded section; opening lists a.txt, b.txt and c.dat from
            // their listing lines alone.
            return Script("[EncodedFolders]\nFolder\nOther\n\n[Folder]\na.txt=10,16\nb.txt=10,16\n\n[Other]\nc.dat=5,8\n\n" +
                "[AuthorEncoded]\nLogo=logo.bmp\nlogo.bmp=1,1\n\n" + Encoded("AuthorEncoded", "logo.bmp", logo, compressed));
        }

        [Fact]
        public void StartReopensTheRememberedScriptsInTheSavedSize()
        {
            // Set before the form is built, because its constructor reads ScriptFiles and Size to
            // reopen the scripts and to size itself.
            Properties.Settings.Default.ScriptFiles = new StringCollection { Script("[EncodedFolders]\nFolder\n\n[Folder]\na.txt=10,16\n") };
            Properties.Settings.Default.Size = new Size(900, 600);
            var frm = new frmSyriLio();
            var tree = (TreeView)frm.Controls["tvScripts"];
            Assert.Equal("Manage Winbuilder Script File Attachments", frm.Text);
            Assert.Equal(new Size(900, 600), frm.Size);
            // The root node is named after the script's file, and its folders below are keyed in
            // lower case.
            Assert.Equal("test.script", tree.Nodes[0].Text);
            Assert.Equal(new[] { "a.txt" }, Names(tree.Nodes[0].Nodes["folder"]));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OpenListsFoldersFilesAndTheLogo(bool compressed)
        {
            frmSyriLio frm;
            // Both the zlib and the plain encodings of the logo must give an image the form can
            // show.
            TreeNode tn = Open(LogoScript(Bmp(), compressed), out frm);
            Assert.Equal(new[] { "Folder", "Other" }, Names(tn));
            Assert.Equal(new[] { "a.txt", "b.txt" }, Names(tn.Nodes["folder"]));
            Assert.Equal(new[] { "c.dat" }, Names(tn.Nodes["other"]));
            // Four images with the logo added last, so its index is 3 and the script's node shows
            // it.
            Assert.Equal(4, frm.Images.Images.Count);
            Assert.Equal(3, tn.ImageIndex);
        }

        [Fact]
        public void AddFolderListsItAndAddsItsSection()
        {
            string path = Script("[Main]\nTitle=T\n\n[EncodedFolders]\nFolder\n\n[Folder]\n");
            frmSyriLio frm;
            TreeNode tn = Open(path, out frm);
            // A name that differs only in case gives back the existing node, not a second folder.
            TreeNode node = frm.AddFolder(tn, "New");
            Assert.Same(node, frm.AddFolder(tn, "new"));
            // AuthorEncoded is refused as an ordinary folder with null.
            Assert.Null(frm.AddFolder(tn, "AuthorEncoded"));
            Assert.Equal(new[] { "Folder", "New" }, Names(tn));
            // New goes after the last [EncodedFolders] line, before its blank line, and its empty
            // section is appended at the end.
            Assert.Equal("[Main]\nTitle=T\n\n[EncodedFolders]\nFolder\nNew\n\n[Folder]\n\n[New]\n", Text(path));

            // a script that is empty, or gone since it was opened, is refused with an IOException
            System.IO.File.WriteAllText(path, "");
            Assert.Throws<IOException>(() => frm.AddFolder(tn, "Empty"));
            System.IO.File.Delete(path);
            // A file that no longer exists gives an IOException whose message starts with "File
            // open error".
            Assert.StartsWith("File open error", Assert.Throws<IOException>(() => frm.AddFolder(tn, "Gone")).Message);
        }

        [Fact]
        public void AddFileEncodesItAndReplacesOneOfTheSameName()
        {
            string path = Script("[EncodedFolders]\nFolder\n\n[Folder]\n");
            frmSyriLio frm;
            TreeNode folder = Open(path, out frm).Nodes["folder"];
            frm.AddFileToFolder(folder, Input("a.txt", Bytes("first")), false);
            frm.AddFileToFolder(folder, Input("b.bin", new byte[3000]), false);
            // Adding a.txt again replaces it. Its listing line keeps its place, but its encoded
            // section is written again after b.bin's, so the sections come in the order of their
            // last write: b.bin, then a.txt.
            frm.AddFileToFolder(folder, Input("a.txt", Bytes("second")), false);
            // Each encoded section here holds lines=0 and a single 0= line of base64, even for
            // 3000 bytes.
            Assert.Matches(@"^\[EncodedFolders\]\nFolder\n\n\[Folder\]\na\.txt=\d+,\d+\nb\.bin=\d+,\d+\n\n" +
                @"\[EncodedFile-Folder-b\.bin\]\nlines=0\n0=\S+\n\n\[EncodedFile-Folder-a\.txt\]\nlines=0\n0=\S+\n$", Text(path));
            // Reopening lists a.txt once, so the replacement left no duplicate line.
            Assert.Equal(new[] { "a.txt", "b.bin" }, Names(Open(path, out frm).Nodes["folder"]));
        }

        [Fact]
        public void ExtractFileWritesItByteForByte()
        {
            // A seeded generator repeats the same data on every run, and random bytes barely
            // compress, so the round trip is checked on data unlike text.
            var data = new byte[5000];
            new System.Random(5).NextBytes(data);
            frmSyriLio frm;
            TreeNode folder = Open(Script("[EncodedFolders]\nFolder\n\n[Folder]\n"), out frm).Nodes["folder"];
            frm.AddFileToFolder(folder, Input("r.bin", data), false);
            // Menu makes the file's node the current node before the handler runs.
            Menu(frm, "extractFileToolStripMenuItem_Click", folder.Nodes["r.bin"]);
            Assert.Equal(data, Extracted("Folder", "r.bin"));
        }

        [Fact]
        public void ExtractAllFilesOfAFolder()
        {
            frmSyriLio frm;
            TreeNode tn = TwoFolders(out frm);
            Menu(frm, "extractAllFilesToolStripMenuItem_Click", tn.Nodes["folder"]);
            Assert.Equal(Bytes("text a"), Extracted("Folder", "a.txt"));
            Assert.Equal(Bytes("text b"), Extracted("Folder", "b.txt"));
            // Only the chosen folder is written; Other gets no directory.
            Assert.False(Directory.Exists(Path.Combine(Dir, "Other")));
        }

        [Fact]
        public void ExtractAllFilesOfAScript()
        {
            frmSyriLio frm;
            TreeNode tn = TwoFolders(out frm);
            // Run on the script's root node, so every folder is extracted, each into its own
            // directory.
            Menu(frm, "extractAllFIlesToolStripMenuItem1_Click", tn);
            Assert.Equal(Bytes("text a"), Extracted("Folder", "a.txt"));
            Assert.Equal(Bytes("text b"), Extracted("Folder", "b.txt"));
            Assert.Equal(Bytes("text c"), Extracted("Other", "c.txt"));
        }

        [Fact]
        public void DeleteFileTakesItsLineAndSectionOut()
        {
            frmSyriLio frm;
            TreeNode tn = TwoFolders(out frm);
            Menu(frm, "deleteFileToolStripMenuItem_Click", tn.Nodes["folder"].Nodes["a.txt"]);
            Assert.Equal(new[] { "b.txt" }, Names(tn.Nodes["folder"]));
            // Neither the listing line nor the [EncodedFile-Folder-a.txt] section is left.
            Assert.DoesNotContain("a.txt", Text(((ScriptFile)tn.Tag).FileName));
            // Reopening in a new form shows that the change was written to disk, not only to the
            // tree.
            Assert.Equal(new[] { "b.txt" }, Names(Open(((ScriptFile)tn.Tag).FileName, out frm).Nodes["folder"]));
        }

        [Fact]
        public void DeleteFolderTakesItsFilesLineAndSectionOut()
        {
            frmSyriLio frm;
            TreeNode tn = TwoFolders(out frm);
            string path = ((ScriptFile)tn.Tag).FileName;
            Menu(frm, "deleteFolderToolStripMenuItem_Click", tn.Nodes["folder"]);
            Assert.Equal(new[] { "Other" }, Names(tn));
            // Folder's line in [EncodedFolders], its section and its files' encoded sections are
            // all gone, while Other is left as it was.
            Assert.Matches(@"^\[EncodedFolders\]\nOther\n\n\[Other\]\nc\.txt=\d+,\d+\n\n\[EncodedFile-Other-c\.txt\]\nlines=0\n0=\S+\n$", Text(path));

            // InterfaceEncoded has no [EncodedFolders] line: its files go, its section stays
            path = Script("[InterfaceEncoded]\n");
            tn = Open(path, out frm);
            // The section is found by its lower-case key even though [EncodedFolders] does not
            // list it.
            frm.AddFileToFolder(tn.Nodes["interfaceencoded"], Input("i.txt", Bytes("i")), false);
            Menu(frm, "deleteFolderToolStripMenuItem_Click", tn.Nodes["interfaceencoded"]);
            Assert.Empty(Names(tn));
            Assert.Equal("[InterfaceEncoded]\n", Text(path));
        }

        [Fact]
        public void RemoveScriptTakesItOutOfTheTreeOnly()
        {
            frmSyriLio frm;
            TreeNode tn = TwoFolders(out frm);
            string before = Text(((ScriptFile)tn.Tag).FileName);
            Menu(frm, "removeScriptToolStripMenuItem_Click", tn);
            // The tree is empty, but the script text read below is unchanged.
            Assert.Empty(((TreeView)frm.Controls["tvScripts"]).Nodes);
            Assert.Equal(before, Text(((ScriptFile)tn.Tag).FileName));
        }

        /// <summary>What the Add Logo menu item does once its dialog has given the file</summary>
        static void AddLogo(frmSyriLio frm, TreeNode tn, string file)
        {
            // Follows the Add Logo handler's steps in order: the image is checked first, so a
            // refused file changes nothing, then the old icon is deleted, the author folder is
            // made, the file is added and its bitmap becomes the icon.
            var bmp = (Bitmap)Call(frm, "ValidateImage", file);
            // Null means ValidateImage refused the file.
            if (bmp == null)
                return;
            var sf = (ScriptFile)tn.Tag;
            sf.DeleteAuthorIcon();
            TreeNode authorNode = sf.AddAuthorFolder();
            ((Folder)authorNode.Tag).CreateAuthorFolder(sf.FileName);
            Call(frm, "AddFileToFolder", sf, authorNode, file, true);
            sf.AddAuthorIcon(bmp);
        }

        [Fact]
        public void AddLogoReplacesTheLogoAndRefusesOtherImages()
        {
            string path = Script("[EncodedFolders]\nFolder\n\n[Folder]\n");
            frmSyriLio frm;
            TreeNode tn = Open(path, out frm);
            AddLogo(frm, tn, Input("old.bmp", Bmp()));
            AddLogo(frm, tn, Input("new.bmp", Bmp()));
            // The new logo is added last to the image list, and the script's node shows it.
            Assert.Equal(frm.Images.Images.Count - 1, tn.ImageIndex);
            // Only new.bmp is left: its listing line comes before the Logo line, and its encoded
            // section is last; the blank lines before [AuthorEncoded] may be more than one.
            Assert.Matches(@"^\[EncodedFolders\]\nFolder\n\n\[Folder\]\n\n+\[AuthorEncoded\]\nnew\.bmp=\d+,\d+\nLogo=new\.bmp\n\n" +
                @"\[EncodedFile-AuthorEncoded-new\.bmp\]\nlines=0\n0=\S+\n$", Text(path));
            // A reopened script shows the logo at index 3, as in OpenListsFoldersFilesAndTheLogo.
            Assert.Equal(3, Open(path, out frm).ImageIndex);

            // a PNG is refused with a message, which is closed here as a user would
            var png = new MemoryStream();
            new Bitmap(8, 8).Save(png, ImageFormat.Png);
            // The refusal shows a modal message, so the timer, which ticks on the same message
            // loop, closes every open form but the main one and lets the call return.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != frm).ToList()) f.Close(); };
            timer.Start();
            AddLogo(frm, tn, Input("logo.png", png.ToArray()));
            timer.Stop();
            // The refused file leaves no trace in the script.
            Assert.DoesNotContain("logo.png", Text(path));

            // an empty [AuthorEncoded] before other sections gets the logo's lines, which take the script past 64 KB
            path = Script("[Main]\nDescription=" + new string('x', 65448) + "\n\n[AuthorEncoded]\n\n[EncodedFolders]\n");
            tn = Open(path, out frm);
            AddLogo(frm, tn, Input("logo.bmp", Bmp()));
            // The Logo and listing lines go into the existing section, which stays before
            // [EncodedFolders].
            Assert.Matches(@"^\[Main\]\nDescription=x+\n\n\[AuthorEncoded\]\nLogo=logo\.bmp\nlogo\.bmp=\d+,\d+\n\n\[EncodedFolders\]\n", Text(path));
            // Reopening still finds the logo after the script has grown past 64 KB.
            Assert.Equal(3, Open(path, out frm).ImageIndex);
        }

        [Theory]
        [InlineData("", "[Main]\nTitle=T\n\n")]
        [InlineData("\n[EncodedFolders]\n", "[Main]\nTitle=T\n\n[EncodedFolders]\n")]
        public void DeleteLogo(string after, string expected)
        {
            // The logo's sections end the script, or are followed by [EncodedFolders] after a
            // blank line.
            string path = Script("[Main]\nTitle=T\n\n[AuthorEncoded]\nLogo=logo.bmp\nlogo.bmp=1,1\n\n" + Encoded("AuthorEncoded", "logo.bmp", Bmp(), true) + after);
            frmSyriLio frm;
            TreeNode tn = Open(path, out frm);
            Menu(frm, "deleteLogoToolStripMenuItem_Click", tn);
            // The [AuthorEncoded] and encoded sections go with the blank line after them. For
            // example, "\n[EncodedFolders]\n" leaves "[Main]\nTitle=T\n\n[EncodedFolders]\n", and
            // nothing after leaves only [Main] with its blank line.
            Assert.Equal(expected, Text(path));
            // The script's node no longer shows the logo's index.
            Assert.NotEqual(3, tn.ImageIndex);
        }

        [Fact]
        public void ExtractLogo()
        {
            byte[] logo = Bmp();
            frmSyriLio frm;
            TreeNode tn = Open(LogoScript(logo, true), out frm);
            Menu(frm, "extractLogoToolStripMenuItem_Click", tn);
            // The logo is extracted byte for byte into a directory named AuthorEncoded.
            Assert.Equal(logo, Extracted("AuthorEncoded", "logo.bmp"));
        }

        [Fact]
        public void CommandLineAddsTheFileToTheFolderAndExits()
        {
            string path = Script("[Main]\nTitle=T\n");
            string file = Input("a.txt", Bytes("from the command line"));
            string exe = typeof(frmSyriLio).Assembly.Location;
            // Runs the built program under mono with the script, a folder name and a file. The
            // script has no Folder yet, so the command line must also create it.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + path + "\" Folder \"" + file + "\"") { UseShellExecute = false };
            using (Process p = Process.Start(start))
            {
                // The program must end by itself within 60 seconds with exit code 0.
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }
            frmSyriLio frm;
            TreeNode tn = Open(path, out frm);
            // The file is checked by extracting it from the reopened script.
            Menu(frm, "extractFileToolStripMenuItem_Click", tn.Nodes["folder"].Nodes["a.txt"]);
            Assert.Equal(Bytes("from the command line"), Extracted("Folder", "a.txt"));
        }

        [Fact]
        public void ClosingSavesTheSizeLocationAndScriptsForTheNextStart()
        {
            string path = Script("[EncodedFolders]\nFolder\n\n[Folder]\n");
            frmSyriLio frm;
            Open(path, out frm);
            // Shown so that Close goes through the form's closing, where the size, location and
            // scripts are saved.
            frm.Show();
            frm.Size = new Size(1000, 700);
            frm.Location = new Point(50, 60);
            frm.Close();
            // Reload drops the values held in memory, so the next form reads what was saved.
            Properties.Settings.Default.Reload();
            var next = new frmSyriLio();
            Assert.Equal(new Size(1000, 700), next.Size);
            Assert.Equal(new Point(50, 60), next.Location);
            Assert.Equal(path, ((ScriptFile)((TreeView)next.Controls["tvScripts"]).Nodes[0].Tag).FileName);
        }

        [Fact]
        public void DeleteAllFoldersLeavesTheRestOfTheScript()
        {
            string path = Script("[Main]\nTitle=T\n\n[EncodedFolders]\nFolder\nOther\n\n[Folder]\n\n[Other]\n");
            frmSyriLio frm;
            TreeNode tn = Open(path, out frm);
            frm.AddFileToFolder(tn.Nodes["folder"], Input("a.txt", Bytes("text a")), false);
            frm.AddFileToFolder(tn.Nodes["other"], Input("c.txt", Bytes("text c")), false);
            // Run on the root node: every folder's section and encoded file goes, along with its
            // lines.
            Menu(frm, "deleteAllFoldersToolStripMenuItem_Click", tn);
            Assert.Empty(Names(tn));
            // [Main] is untouched, and [EncodedFolders] is kept as a header with no lines.
            Assert.Equal("[Main]\nTitle=T\n\n[EncodedFolders]\n", Text(path));
        }
    }
}
