/*
 * Supplies a SaveFileDialog as this MMFileDialog subclass's file dialog. The dialog is created
 * lazily on first access and then reused.
 */
namespace MilaVia.Dialogs
{
    public class MMFileDialogSave : MMFileDialog
    {
        private System.Windows.Forms.SaveFileDialog sfd;
        public MMFileDialogSave()
        {
        }

        public override System.Windows.Forms.FileDialog FileDialog
        {
            get
            {
                // The dialog is built only on the first read, so later reads return the same
                // instance with AutoUpgradeEnabled already off.
                if (sfd == null)
                {
                    sfd = new System.Windows.Forms.SaveFileDialog();
                    //Need this because of Visual Studio 2015,
                    //you don't handle that thing like VS2013
                    //envoque: http://stackoverflow.com/questions/28924044/savefiledialog-in-visual-studio-2015-throws-an-invalidoperationexception-after-u
                    sfd.AutoUpgradeEnabled = false;
                }
                return sfd;
            }
        }

    }
}
