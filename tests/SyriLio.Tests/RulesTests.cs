/*
 * Checks the text edits that adding, deleting and extracting make on a script, through the same
 * form handlers as FormTests. Deleted sections must leave the lines around them as they were,
 * whether they sat in the middle or at the end. Added lines must go in before the following blank
 * line or be appended. Extraction must write plain base64 data unchanged and refuse a name that
 * leads out of the folders beside the script.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SyriLio.Tests
{
    /// <summary>
    /// The rules that the program's work rests on: MemoryFile's ways of cutting and adding lines, and what extraction writes
    /// </summary>
    public class RulesTests : ScriptTest
    {
        [Fact]
        public void ASectionDeletedInTheMiddleOrAtTheEndLeavesTheRestAsItWas()
        {
            string path = Script("[EncodedFolders]\nFolder\n\n[Folder]\n");
            frmSyriLio frm;
            TreeNode folder = Open(path, out frm).Nodes["folder"];
            frm.AddFileToFolder(folder, Input("a.txt", Bytes("a")), false);
            frm.AddFileToFolder(folder, Input("b.txt", Bytes("b")), false);
            // The part of the script that every step must leave as it was.
            string head = @"^\[EncodedFolders\]\nFolder\n\n\[Folder\]\n";

            Menu(frm, "deleteFileToolStripMenuItem_Click", folder.Nodes["a.txt"]);
            // a.txt sat in the middle: its line and section go, and b.txt's section follows its
            // blank line as before.
            Assert.Matches(head + @"b\.txt=\d+,\d+\n\n\[EncodedFile-Folder-b\.txt\]\nlines=0\n0=\S+\n$", Text(path));

            Menu(frm, "deleteFileToolStripMenuItem_Click", folder.Nodes["b.txt"]);
            // With the last section gone, the script ends right after the [Folder] header, with no
            // blank line left over.
            Assert.Matches(head + "$", Text(path));
        }

        [Fact]
        public void ALineIsInsertedBeforeTheLinesThatFollowOrAppendedAtTheEnd()
        {
            string path = Script("[EncodedFolders]\nFolder\n");
            frmSyriLio frm;
            TreeNode tn = Open(path, out frm);
            frm.AddFolder(tn, "New");
            // With no blank line after Folder, New is appended, and [New] is added after a blank
            // line.
            Assert.Equal("[EncodedFolders]\nFolder\nNew\n\n[New]\n", Text(path));

            path = Script("[Main]\nTitle=T\n\n[EncodedFolders]\nFolder\n\n[Folder]\nb.txt=1,1\n");
            tn = Open(path, out frm);
            frm.AddFolder(tn, "New");
            frm.AddFileToFolder(tn.Nodes["folder"], Input("a.txt", Bytes("a")), false);
            // a.txt's line comes before the existing b.txt=1,1, [New] follows [Folder], and the
            // encoded section comes last.
            Assert.Matches(@"^\[Main\]\nTitle=T\n\n\[EncodedFolders\]\nFolder\nNew\n\n\[Folder\]\na\.txt=\d+,\d+\nb\.txt=1,1\n\n\[New\]\n\n\[EncodedFile-Folder-a\.txt\]", Text(path));
        }

        [Fact]
        public void DataThatIsNotCompressedIsExtractedAsItIs()
        {
            frmSyriLio frm;
            // Base64 with no zlib header, which extraction must write out as it is.
            TreeNode tn = Open(Script("[EncodedFolders]\nF\n\n[F]\nplain.txt=1,1\n\n" + Encoded("F", "plain.txt", Bytes("plain text"), false)), out frm);
            Menu(frm, "extractFileToolStripMenuItem_Click", tn.Nodes["f"].Nodes["plain.txt"]);
            Assert.Equal("plain text", System.IO.File.ReadAllText(Path.Combine(Dir, "F", "plain.txt")));
        }

        [Fact]
        public void AFileNameLeadingOutsideTheScriptsFolderIsRefused()
        {
            // Dir/F/../../ resolves to the temp folder, so this name would write beside the test's
            // folder.
            string name = "../../" + Path.GetFileName(Dir) + "-evil.txt";
            frmSyriLio frm;
            TreeNode tn = Open(Script("[EncodedFolders]\nF\n\n[F]\n" + name + "=1,1\n\n" + Encoded("F", name, Bytes("evil"), false)), out frm);
            // Extraction throws InvalidDataException, and nothing is written where the name
            // points.
            Assert.Throws<InvalidDataException>(() => Menu(frm, "extractFileToolStripMenuItem_Click", tn.Nodes["f"].Nodes[name.ToLower()]));
            Assert.False(System.IO.File.Exists(Path.Combine(Dir, "F", name)));
        }
    }
}
