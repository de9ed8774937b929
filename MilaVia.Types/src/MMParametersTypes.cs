/*
 * Declares enums for file operation modes and log message kinds, a two-flag struct, and three
 * delegate signatures.
 */
namespace MilaVia.Types
{
    public enum MMFileOperationSupported
    {
        operation_OpenSave,
        operation_Save,
        operation_Open
    }

    public struct UpadateCommandStruct
    {
        public bool enabled;
        public bool visible;
    }

    public enum MMLogMessageType
    {
        Unknown,
        Info,
        Warning,
        Error,
        Error_Debug,
        Exception,
        Debug,
        Control
    }

    public delegate void OnProcessFile(string fileName);
    public delegate void MMOnError(string caption, string errorMessage, object sender);
    /// <summary>
    /// The struct is passed by ref, so whatever a handler sets in enabled and visible reaches the
    /// caller's own copy.
    /// </summary>
    public delegate void OnUpdateCommand(ref UpadateCommandStruct updateCommandStruct);
   
}
