using MilaVia.Classes;
using MilaVia.Dialogs;
using System.Windows.Forms;
namespace AlbeFen
{
    /// <summary>
    /// Versoin changer interface for abstraction.
    /// </summary>
    public interface VersionChangerInterface
    {
        /// <summary>
        /// Holds the saved selections and the options read by the scan and the update.
        /// </summary>
        VersionChangerMappings Mappings{get;}
        VersionFile ExampleForFormating{get;}        
    }
}
