/*
 * Supplies an OpenFileDialog, created with the object, as this MMFileDialog subclass's file
 * dialog.
 */
namespace MilaVia.Dialogs
{
	/// <summary>
	/// Summary description for MMFileDialogOpen.
	/// </summary>
    public class MMFileDialogOpen : MMFileDialog
	{
		private System.Windows.Forms.OpenFileDialog opf = new System.Windows.Forms.OpenFileDialog();
		public MMFileDialogOpen()
		{
		}

		public override System.Windows.Forms.FileDialog FileDialog
		{
			get
			{
				return opf;
			}
		}

	}
}
