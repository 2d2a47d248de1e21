// Stand-in for CodeProject.Dialog.MsgBox, outside code that no package registry serves:
// only the two Show members that frmSyriLio calls, showing the message with Windows Forms' MessageBox.

using System.Windows.Forms;

namespace CodeProject.Dialog
{
    public static class MsgBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
