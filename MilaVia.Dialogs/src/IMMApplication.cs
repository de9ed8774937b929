using System;
using System.Drawing;
using MilaVia.Classes;
namespace MilaVia.Dialogs
{
    /// <summary>
    /// Services the host application gives to the dialogs: identity, logging, translation, images,
    /// settings and its main form. Translate expects a two-element array with the ID first and the
    /// default text second. It returns the argument unchanged when it cannot translate, so callers
    /// still get something they can display. SettingsDirectory already ends in a backslash, so a
    /// file name can be appended to it directly.
    /// </summary>
    public interface IMMApplication
    {
        /// <summary>
        /// Return application version as string
        /// </summary>
        string VersionString { get; }
        /// <summary>
        /// Return application name.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Adds message to the log.
        /// </summary>
        /// <param name="name">Name of this message, usualy name of the object.</param>
        /// <param name="message">The message itself.</param>
        /// <param name="messageType">Message type.</param>
        void AddLogMessage(string name, string message, MilaVia.Types.MMLogMessageType messageType);

        /// <summary>
        /// Returns application command line.
        /// </summary>
        string[] CmdLineArgs { get; }
        /// <summary>
        /// Translates sos as string[2] with translation id[0] and default string[1]
        /// to the actual text in current language
        /// </summary>
        /// <param name="sender">Object[2] that holds the strings</param>
        /// <returns>Object[] with translated string. Returns param if str woul not convert</returns>
        object Translate(object sender);
        /// <summary>
        /// Opens translation form in auto visibility mode.
        /// </summary>
        void ShowTranslationForm();
        /// <summary>
        /// Loads and returns image from image list based on image name.
        /// </summary>
        /// <param name="imageName">Image name to load.</param>
        /// <returns>Desired image.</returns>
        Image GetImage(string imageName);
        /// <summary>
        /// Loads and returns icon from image list based on icon name.
        /// </summary>
        /// <param name="iconName">Icon name to load.</param>
        /// <returns>Desired icon.</returns>
        Icon GetIcon(string iconName);
        /// <summary>
        /// Current language id: us, cs.
        /// </summary>
        string Language { get; set; }
        /// <summary>
        /// Array of avaliable languages.
        /// </summary>
        string[] Languages { get; }
        /// <summary>
        /// Returns translation sting.
        /// </summary>
        /// <param name="stringName">Name of desired string.</param>
        /// <returns>Translation string in current language.</returns>
        string GetString(string stringName);
        /// <summary>
        /// Updates all controls in the application.
        /// </summary>
        void UpdateControls();
        /// <summary>
        /// Directory where user setting files are stored. Ends with backslash.
        /// </summary>
        string SettingsDirectory { get; }
        /// <summary>
        /// Returns users settings, mostly to use "subsection" method.
        /// </summary>
        MilaVia.Classes.IMMSettingsHolder Settings { get; }
        
        /// <summary>
        /// Main form related to the application.
        /// </summary>
        System.Windows.Forms.Form MainForm { get; }


    }
}
