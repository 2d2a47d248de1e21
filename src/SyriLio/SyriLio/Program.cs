/*
 * Runs the main form, or, given arguments, adds the script in the first argument, a folder named
 * by the second and the file in the third, then runs the form's closing handler and exits without
 * showing it. If any of those steps fails, the form opens as usual.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace SyriLio
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            frmSyriLio frm;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0)
            {
                if (Properties.Settings.Default.ScriptFiles != null)
                {
                    Properties.Settings.Default.ScriptFiles.Clear();
                }
                frm = new frmSyriLio();
                FileInfo fi = new FileInfo(args[0]);
                if (fi.Exists && frm.IsScriptFile(fi.Extension))
                {
                    TreeNode tn = frm.AddScriptFile(fi.FullName);
                    if (tn != null && args.Length > 1)
                    {
                        TreeNode tf = frm.AddFolder(tn, args[1]);
                        if (tf != null && args.Length > 2)
                        {
                            frm.AddFileToFolder(tf, args[2], false);
                            // Called directly with null sender and arguments, because
                            // Application.Run is never reached on this path, so the form's closing
                            // steps would otherwise not run.
                            frm.frmSyriLio_FormClosing(null, null);
                            return;
                        }
                    }
                }
            }
            else
            {
                frm = new frmSyriLio();
            }
            Application.Run(frm);
        }
    }
}
