using System;
using System.IO;

namespace MilaVia.Classes
{
	public class MMIO
	{
		/// <summary>
		/// Copies the file to "name.bak" beside it, replacing an older backup.
		/// </summary>
		public static bool CreateBackupFile(string path, ref string error)
		{
			try
			{
				File.Copy(path, path + ".bak", true);
				return true;
			}
			catch (Exception ex)
			{
				error = "Unable to create backup of '" + path + "', " + ex.Message;
				return false;
			}
		}
	}
}
