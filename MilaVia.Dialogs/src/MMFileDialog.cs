using System.Windows.Forms;

namespace MilaVia.Dialogs
{
    public enum AddonWindowLocation
    {
        None,
        Right,
        Bottom,
    }
    /// <summary>
    /// Numeric IDs of the file dialog's own child controls. The values must match those IDs, so
    /// they cannot be renumbered.
    /// </summary>
    public enum ControlsID
    {
        ButtonOpen = 1,
        ButtonCancel = 2,
        ButtonHelp = 1038,
        GroupFolder = 1088,
        LabelFileType = 1089,
        LabelFileName = 1090,
        LabelLookIn = 1091,
        DefaultView = 1121,
        LeftToolBar = 1184,
        ComboFileName = 1148,
        ComboFileType = 1136,
        ComboFolder = 1137,
        CheckBoxReadOnly = 1040,
    }
    /// <summary>
    /// Base of the open and save file dialog wrappers; each gives its own dialog.
    /// </summary>
    public abstract class MMFileDialog
    {
        public abstract FileDialog FileDialog { get; }
    }
}
