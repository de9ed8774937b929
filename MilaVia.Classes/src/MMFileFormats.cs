using System;
using System.Collections.Generic;
using System.Text;
using MilaVia.Types;

namespace MilaVia.Classes
{
	/// <summary>
	/// File extensions (without the dot) and their descriptions, in the order they were added.
	/// </summary>
	public class MMFileFormats : Dictionary<string, string>
	{
		public MMFileFormats() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		/// <summary>
		/// Takes an extension as Path.GetExtension gives it (".ext"); null when it is not listed.
		/// </summary>
		public string GetFileFormatFromExtension(string extension)
		{
			string description;
			if (extension != null && TryGetValue(extension.TrimStart('.'), out description))
				return description;
			return null;
		}

		/// <summary>
		/// "description (*.ext)|*.ext|..." for the file dialogs.
		/// </summary>
		public string GetFileDialogFilter(MMFileOperationSupported operation)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> format in this)
			{
				if (sb.Length > 0)
					sb.Append("|");
				sb.Append(format.Value + " (*." + format.Key + ")|*." + format.Key);
			}
			return sb.ToString();
		}
	}
}
