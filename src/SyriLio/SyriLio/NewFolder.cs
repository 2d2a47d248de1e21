/*
 * A fixed-size dialog that asks for a folder name; OK and Cancel close it with their results, and
 * FolderName gives back the typed text.
 */
#region using

using System.Windows.Forms;

#endregion using

namespace SyriLio
{
    public partial class NewFolder : Form
    {
		#region constructor

        public NewFolder()
        {
            InitializeComponent();
        }

		#endregion constructor

        #region Property Members

        public string FolderName
        {
            get
            {
                // Read as typed: not trimmed or checked, and empty if nothing was entered.
                return this.txtFolderName.Text;
            }
        }

        #endregion Property Members
    }
}
