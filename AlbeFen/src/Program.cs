/*
 * Starts the tool. With more than one command-line argument it opens a console shown on errors and
 * runs VersionChangerConsole.UpdateVersions; otherwise it runs VersionChangerForm as the
 * application and passes the arguments on. Any exception escaping either path is shown in an error
 * message box.
 */
using System;
using System.Windows.Forms;
using MilaVia.Classes;
using MilaVia.Dialogs;
using System.Reflection;

namespace AlbeFen
{
    sealed class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try { 
                if (args.Length > 1)
                {
                    MMApplication.RunConsole(MMApplication.ConsoleMode.eCONSOLE_ON_ERROR, "Aim");
                    if (VersionChangerConsole.UpdateVersions(args))
                        return;
                }
                else
                {
                    MMApplication.RunApplication("Aim", typeof(VersionChangerForm), Assembly.GetExecutingAssembly(), args);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Fatal error, unable to continue", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

} // end of namespace
