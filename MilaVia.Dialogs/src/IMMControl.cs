using System.Windows.Forms;

namespace MilaVia.Dialogs
{
    /// <summary>
    /// Implement this interface when want to use control in
    /// <see cref="MilaVia.Dialogs.MMForm">MMForm</see>
    /// </summary>
    public interface IMMControl
    {
        /// <summary>
        /// Control assigned to this interface
        /// </summary>
        System.Windows.Forms.Control Control { get; }
        /// <summary>
        /// Set this property only if you dont want to have it set by
        /// <see cref="MilaVia.Dialogs.MMForm">MMForm</see>
        /// </summary>
        string Error { set; }
        /// <summary>
        /// Text of the control, or before it.
        /// </summary>
        string Text { get; set; }
        /// <summary>
        /// Name of the control. Use "LABEL:" for control that
        /// has no name, only stays as label. Use "*" for undefined controls
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Indicates if control should be ReadOnly.
        /// </summary>
        bool ReadOnly { get; set; }
    }
}
