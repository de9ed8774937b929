/*
 * Applies the version settings to each checked entry in a VersionChangerForm's list and shows
 * progress in the please-wait dialog. DoWork stores the form in a static field and then calls the
 * parameterless ChangeVersion, which runs the per-item ChangeVersion for each checked entry it
 * reaches. That method handles read-only files and backups around VersionFile.SetFileInfo.
 */
using System.IO;
using MilaVia.Classes;
using MilaVia.Types;
using MilaVia.Dialogs;
using System.Windows.Forms;
namespace AlbeFen
{
    public class VersionChangerWorkerThread
    {
        /// <summary>
        /// DoWork sets this and the parameterless ChangeVersion reads it; while it is null, that
        /// method does nothing.
        /// </summary>
        static VersionChangerForm workerForm = null;
        public VersionChangerWorkerThread()
        {
        }
        /// <summary>
        /// Entries with no version file are skipped. A read-only file is skipped with a warning,
        /// unless ModifyReadOnlyFiles allows it, in which case it is made writable for the write
        /// and set read-only again afterwards.
        /// </summary>
        public static void ChangeVersion(VersionFile item,VersionChangerMappings entries)
        {
            if(item.versionFileInfo == null)
            {
                return;
            }
            bool bWasReadOnly = false;
            FileAttributes attrs = File.GetAttributes(item.versionFileInfo.FullName);
            if((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                if(!entries.ModifyReadOnlyFiles)
                {
                    MMApplication.DoAddLogMessage("VersionChanger","Skipping read only file '"+item.versionFileInfo.FullName+"'.",MMLogMessageType.Warning);
                    return;
                }
                // Subtracting equals clearing the bit because the bit is known to be set; e.g.
                // ReadOnly|Archive is 1+32=33 and becomes 32.
                attrs -= FileAttributes.ReadOnly;
                File.SetAttributes(item.versionFileInfo.FullName,attrs);
                bWasReadOnly = true;
            }
            string error;
            if(entries.MakeBackupFiles)
            {
                error = null;
                // No file is touched if the backup fails, so the original is never left changed
                // without a copy, and a cleared ReadOnly is set back.
                if(!MMIO.CreateBackupFile(item.versionFileInfo.FullName,ref error))
                {
                    if(bWasReadOnly)
                        File.SetAttributes(item.versionFileInfo.FullName,attrs | FileAttributes.ReadOnly);
                    MMApplication.DoAddLogMessage("VersionChanger",error,MMLogMessageType.Error);
                    return;
                }
            }
            bool bChanged = item.SetFileInfo();
            if(bWasReadOnly)
            {
                // Attributes are read again, so changes made by the write are kept when ReadOnly
                // is restored.
                attrs = File.GetAttributes(item.versionFileInfo.FullName);
                attrs |= FileAttributes.ReadOnly;
                File.SetAttributes(item.versionFileInfo.FullName,attrs);
            }
            if(bChanged)
            {
                MMApplication.DoAddLogMessage("VersionChanger","Successfully updated file '"+item.versionFileInfo.FullName+"'.", MMLogMessageType.Info);
            }
        }
        public static void ChangeVersion()
        {
            if(workerForm != null)
            {
                workerForm.BeginUpdate();
                try
                {
                    MMPleaseWaitDialog.WaitDialog.ProgressMin = 0;
                    MMPleaseWaitDialog.WaitDialog.ProgressPos = 0;
                    // Every item takes a step, checked or not, so an uncancelled run ends with a
                    // full bar.
                    MMPleaseWaitDialog.WaitDialog.ProgressMax = workerForm.listView.Items.Count;
                    foreach(VersionFile item in workerForm.listView.Items)
                    {
                        // Cancellation is checked before each item; files already changed stay
                        // changed.
                        if(MMPleaseWaitDialog.Canceled)
                        {
                            break;
                        }
                        MMPleaseWaitDialog.WaitDialog.DoProgressStep();
                        string text = "Processing '"+item.versionFileInfo.FullName+"'";
                        MMPleaseWaitDialog.WaitDialog.ProgressText = text;
                        workerForm.StatusBarMessage = text;
                        if(item.Checked)
                        {
                            ChangeVersion(item,workerForm.Mappings);
                        }
                    }
                }
                finally
                {
                    workerForm.EndUpdate();
                }
            }
        }

        public static void DoWork(VersionChangerForm form)
        {
            workerForm = form;
            ChangeVersion();
        } 
    }
}
