/*
 * Static helper methods for tolerant conversion of objects to strings and ints, DataTable copying,
 * registry access, setting the desktop wallpaper, measuring and shortening text, Base64 binary
 * serialization, and parsing command lines and identifiers. The methods keep no state between
 * calls, apart from the two character sets read by IsValidFieldName, and need no call order.
 * GetAsInt relies on IsEmptyString, and SetAsWallpaper builds on CheckOrCreateDirectory and
 * SaveToRegistry. The text methods each create a temporary Label only to get a Graphics and a
 * default font, and dispose both before returning. CreateConsoleOutput changes Console output for
 * the whole process.
 */
using System;
using System.Drawing;
using System.Data;
using Microsoft.Win32;
using System.Windows.Forms;
using MilaVia.Types;
using System.IO;
using System.Drawing.Imaging;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32.SafeHandles;
using System.CodeDom;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Security;
using System.IO.Compression;
using System.Text;


namespace MilaVia.Classes
{
	public class MMUtils
	{
		/// <summary>
		/// Counts both null and any object whose ToString gives an empty string as empty, so a
		/// DBNull value or an empty StringBuilder also returns true.
		/// </summary>
		public static bool IsEmptyString(object str)
		{
			if (str == null)
				return true;

			if (string.IsNullOrEmpty(str.ToString()))
				return true;

			return false;
		}

		/// <summary>
		/// Differs from GetAsString only for null input: this returns an empty string, GetAsString
		/// returns null.
		/// </summary>
		public static string ToString(object str)
		{
			if (str == null)
				return ("");
			return (str.ToString());
		}

		public static string GetAsString(object str)
		{
			if (str == null)
				return (null);
			return (str.ToString());
		}

		/// <summary>
		/// Null, empty text and anything Convert.ToInt32 rejects all give the default: "12" gives
		/// 12, while "abc" throws FormatException and gives iDefaultValue.
		/// </summary>
		public static int GetAsInt(object Object, int iDefaultValue)
		{
			int iResult = iDefaultValue;

			if (!MMUtils.IsEmptyString(Object))
			{
				try
				{
					iResult = Convert.ToInt32(Object);
				}
				catch
				{
					iResult = iDefaultValue;
				}
			}

			return (iResult);
		}

		public static DataTable CopyDataTable(DataTable source)
		{
			DataTable dtResult = null;
			if (source != null)
			{
				// Clone copies only the schema, so each row is imported separately, keeping its
				// values and row state.
				dtResult = source.Clone();
				foreach (DataRow dr in source.Rows)
				{
					dtResult.ImportRow(dr);
				}
			}
			return dtResult;
		}

		public static void ReplaceValues(ref float value1, ref float value2)
		{
			float x = value1;
			value1 = value2;
			value2 = x;
		}

		public static bool CheckOrCreateDirectory(string sDirectory)
		{
			if (!Directory.Exists(sDirectory))
			{
				Directory.CreateDirectory(sDirectory);
			}
			return (Directory.Exists(sDirectory));
		}

		/// <summary>
		/// Convert.ToInt32 rounds to nearest with ties to even, so 1.4 and 0.6 compare equal (both
		/// 1), and 2.5 becomes 2 while 3.5 becomes 4.
		/// </summary>
		public static bool CompareAsInt(float x1, float x2)
		{
			return (Convert.ToInt32(x1) == Convert.ToInt32(x2));
		}

		public static bool SetAsWallpaper(Image img, string imagePath, string tile, string style)
		{
			if (img != null)
			{
				String path = Path.GetDirectoryName(Path.GetFullPath(imagePath));
				// CheckOrCreateDirectory lets exceptions from CreateDirectory escape, so an
				// uncreatable folder throws rather than returning false.
				if (MMUtils.CheckOrCreateDirectory(path))
				{
					img.Save(imagePath, ImageFormat.Bmp);
					// The tile and style values are written before the SystemParametersInfo call
					// so they are already in place when the wallpaper change is applied.
					SaveToRegistry(tile, Registry.CurrentUser, "Control Panel\\Desktop", "TileWallpaper");
					SaveToRegistry(style, Registry.CurrentUser, "Control Panel\\Desktop", "WallpaperStyle");
					MMWin32.SystemParametersInfo(MMWin32.SPI_SETDESKWALLPAPER, 0, imagePath, (MMWin32.SPIF_SENDCHANGE | MMWin32.SPIF_UPDATEINIFILE));
					return (true);
				}
			}

			return (false);
		}

		/// <summary>
		/// The reference is passed by ref so the caller's variable is set to null; a full
		/// collection is then forced and finalizers are awaited before returning.
		/// </summary>
		public static void DisposeImage(ref Image disposableObject)
		{
			if (disposableObject != null)
			{
				disposableObject.Dispose();
				disposableObject = null;

				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
		}

		public static void DisposeBitmap(ref Bitmap disposableObject)
		{
			if (disposableObject != null)
			{
				disposableObject.Dispose();
				disposableObject = null;

				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
		}

		public static void DisposeBrush(ref Brush disposableObject)
		{
			if (disposableObject != null)
			{
				disposableObject.Dispose();
				disposableObject = null;

				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
		}

		public static bool IsEmpty(object[] array)
		{
			if (array == null)
				return (true);

			if (array.Length == 0)
				return (true);

			return (false);
		}

		/// <summary>
		/// IsValidFieldName upper-cases its input before checking it against these sets, so
		/// lowercase ASCII letters pass, while other letters such as accented ones fail.
		/// </summary>
		static string numbers = "1234567890";
		static string validChars = "_QWERTYUIOPASDFGHJKLZXCVBNM" + numbers;

		public static int NWD(float a, float b)
		{
			return (NWD(Convert.ToInt32(a), Convert.ToInt32(b)));
		}

		/// <summary>
		/// Euclid's algorithm: for NWD(12, 18) the pairs go (18,12), (12,6), (6,0), giving 6.
		/// </summary>
		public static int NWD(int a, int b)
		{
			while (b != 0)
			{
				int c = a%b;
				a = b;
				b = c;
			}
			return (a);
		}

		public static void DeleteRegistry(RegistryKey mainRegistryKey, string SubKey)
		{
			if (mainRegistryKey == null)
				return;

			// With throwOnMissingSubKey set to false, a missing subkey is not an error.
			mainRegistryKey.DeleteSubKey(SubKey, false);
		}

		public static object ReadFromRegistry(RegistryKey mainRegistryKey, string SubKey, string Key)
		{
			object setting;

			if (mainRegistryKey == null)
				return (null);

			// Opened read-only; null comes back when the base key is null, the subkey is missing,
			// or the value is absent.
			RegistryKey root = mainRegistryKey.OpenSubKey(SubKey);
			if (root != null)
			{
				setting = root.GetValue(Key);
				root.Close();
				return (setting);
			}
			return (null);
		}

		public static void SaveToRegistry(object value, RegistryKey mainRegistryKey, string SubKey, string Key)
		{
			if (mainRegistryKey == null)
				return;

			// Opened writable; a missing subkey is created and then written to, while a null value
			// on an existing subkey deletes the value instead.
			RegistryKey root = mainRegistryKey.OpenSubKey(SubKey, true);
			if (root == null)
			{
				root = mainRegistryKey.CreateSubKey(SubKey);
			}
			else if (value == null)
			{
				root.DeleteValue(Key, false);
				root.Close();
				return;
			}

			if (root != null)
			{
				if (value != null)
					root.SetValue(Key, value);
				root.Close();
			}
		}

		public static ImageCodecInfo GetEncoder(ImageFormat format)
		{
			ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

			// Matches on the codec's FormatID against the format's Guid and returns null when
			// nothing matches.
			foreach (ImageCodecInfo codec in codecs)
			{
				if (codec.FormatID == format.Guid)
				{
					return (codec);
				}
			}

			return (null);
		}

	public static void CreateConsoleOutput(string title)
		{
		const int STD_OUTPUT_HANDLE = -11;
		const int CP_CONSOLEOUTPUTCP = 437;
		MMWin32.AllocConsole();
		Console.Title = title;
		IntPtr stdHandle = MMWin32.GetStdHandle(STD_OUTPUT_HANDLE);
		// Wrapping the new console's handle lets a normal FileStream and StreamWriter write to it;
		// AutoFlush makes each write appear at once.
		SafeFileHandle safeFileHandle = new SafeFileHandle(stdHandle, true);
		FileStream fileStream = new FileStream(safeFileHandle, FileAccess.Write);
		Encoding encoding = Encoding.GetEncoding(CP_CONSOLEOUTPUTCP);
		StreamWriter standardOutput = new StreamWriter(fileStream, encoding);
		standardOutput.AutoFlush = true;
		Console.SetOut(standardOutput);
		}

		public static string[] SplitIntoLines(string text)
		{
			char[] splitter = { '\r', '\n' };
			// Both CR and LF act as separators and empty entries are dropped, so blank lines
			// disappear and "a\r\n\r\nb" gives two lines.
			string[] lines = text.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
			return (lines);
		}

		public static Size MeasureText(string text, System.Drawing.Font font)
		{
			Label lbl = new Label();
			Graphics graphics = lbl.CreateGraphics();
			if (font == null)
				font = lbl.Font;
			SizeF size = graphics.MeasureString(text, font);
			graphics.Dispose();
			lbl.Dispose();
			return (new Size(Convert.ToInt32(size.Width), Convert.ToInt32(size.Height)));
		}

		/// <summary>
		/// Width is the widest line and height the sum of line heights: lines measuring 40x15 and
		/// 60x15 give 60x30.
		/// </summary>
		public static Size MeasureLines(string[] text, System.Drawing.Font font)
		{
			Label lbl = new Label();
			Graphics graphics = lbl.CreateGraphics();
			SizeF totalSize = new SizeF(0, 0);
			if (font == null)
				font = lbl.Font;
			foreach (string s in text)
			{
				SizeF size = graphics.MeasureString(s, font);
				if (size.Width > totalSize.Width)
					totalSize.Width = size.Width;
				totalSize.Height += size.Height;
			}
			graphics.Dispose();
			lbl.Dispose();
			return (new Size(Convert.ToInt32(totalSize.Width), Convert.ToInt32(totalSize.Height)));
		}

		/// <summary>
		/// addAfter must not be null because it is trimmed. The budget is pixels minus one, minus
		/// the width of the trimmed suffix; if that is not positive an empty string is returned.
		/// </summary>
		public static string FitText(string text, int pixels, Font thisFont, string addAfter, out bool modified)
		{
			modified = false;
			string resultText = String.Empty;
			Label lb = new Label();
			Graphics g = lb.CreateGraphics();
			SizeF size;
			float fsize = pixels - 1;
			bool spaceModified = false;

			if (thisFont == null)
				thisFont = lb.Font;

			if (addAfter.Trim().Length > 0)
				fsize -= g.MeasureString(addAfter.Trim(), thisFont).Width;

			if (fsize > 0)
			{
				resultText = text;

				do
				{
					size = g.MeasureString(resultText, thisFont);
					if (size.Width > fsize)
					{
						// Cuts the text in proportion to the overflow: 20 characters measuring 200
						// against a budget of 100 keep 10 characters, then the loop measures again
						// until the text fits.
						resultText = resultText.Substring(0, (int)(resultText.Length * fsize / size.Width));
						spaceModified = true;
					}
				}
				while (size.Width > fsize);

				// The suffix is added, and modified set, only when text was actually cut.
				if (spaceModified && addAfter.Trim().Length > 0)
				{
					resultText += addAfter.Trim();
					modified = true;
				}
			}
			g.Dispose();
			lb.Dispose();
			return (resultText);
		}

		/// <summary>
		/// Serializes a <see cref="Object"/> instance plus all its (referenced) children into
		/// a <see cref="String"/> instance representing all Base64.
		/// </summary>
		/// <exception cref="SerializationException">
		/// thrown if <paramref name="objectToSerialize"/> is not marked as Serializable.
		/// </exception>
		public static string Object2Str(object objectToSerialize)
		{
			MemoryStream output = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(output, objectToSerialize);

			byte[] bytes = output.ToArray();
			string result = Convert.ToBase64String(bytes);

			output.Close();

			return (result);
		}

		/// <summary>
		/// Deserializes a Base64 <see cref="String"/> into an <see cref="Object"/> instance.
		/// </summary>
		public static object Str2Object(string str)
		{
			object retval;

			byte[] bytes = Convert.FromBase64String(str);
			MemoryStream input = new MemoryStream(bytes);
			BinaryFormatter formatter = new BinaryFormatter();
			retval = formatter.Deserialize(input);

			input.Close();

			return (retval);
		}

		/// <summary>
		/// Produces the C# source form of the string, quoted and escaped, so a string holding a tab
		/// comes back with the \t escape.
		/// </summary>
		public static string ToLiteral(string input)
		{
			StringWriter writer = new StringWriter();
			CSharpCodeProvider provider = new CSharpCodeProvider();
			provider.GenerateCodeFromExpression(new CodePrimitiveExpression(input), writer, null);
			return writer.GetStringBuilder().ToString();
		}

		public static bool IsValidFieldName(string txt, out string explanationText, string fieldName)
		{
			explanationText = null;
			if (string.IsNullOrEmpty(txt))
			{
				explanationText = fieldName + " can't be empty.";
				return (false);
			}

			// This message can be replaced by a later illegal-character message; either way the
			// result is false, since it depends only on whether any message was set.
			if ((txt.Length) > 0 && numbers.IndexOf(txt[0]) >= 0)
			{
				explanationText = fieldName + " can't start with digit ('" + txt[0] + "').";
			}

			string ntxt = txt.ToUpper();
			for (int i = 0; i < ntxt.Length; i++)
			{
				if (validChars.IndexOf(ntxt[i]) < 0)
				{
					explanationText = fieldName + " contains illegal character ('" + txt[i] + "').";
					break;
				}
			}
			return (string.IsNullOrEmpty(explanationText));
		}

		public static string MMLogMessageType2String(MMLogMessageType type)
		{
			// Error and Exception share one label; any other value gives an empty string.
			if ((type == MMLogMessageType.Error) || (type == MMLogMessageType.Exception))
			{
				return ("Error");
			}
			
			if (type == MMLogMessageType.Info)
			{
				return ("Info");
			}

			if (type == MMLogMessageType.Warning)
			{
				return ("Warning");
			}

			return ("");
		}

		/// <summary>
		/// Quote characters and spaces outside quotes become newlines, which then split the text: a
		/// "b c" 'd' gives a, b c and d. A double quote inside single quotes, or the reverse, stays
		/// as a literal character.
		/// </summary>
		public static string[] SplitArguments(string commandLine)
		{
			char[] parmChars = commandLine.ToCharArray();
			bool inSingleQuote = false;
			bool inDoubleQuote = false;
			for (int index = 0; index < parmChars.Length; index++)
			{
				if (parmChars[index] == '"' && !inSingleQuote)
				{
					inDoubleQuote = !inDoubleQuote;
					parmChars[index] = '\n';
				}
				if (parmChars[index] == '\'' && !inDoubleQuote)
				{
					inSingleQuote = !inSingleQuote;
					parmChars[index] = '\n';
				}
				if (!inSingleQuote && !inDoubleQuote && parmChars[index] == ' ')
				{
					parmChars[index] = '\n';
				}
			}
			return (new string(parmChars).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// True only when the folder that would hold the file exists; the file itself need not
		/// exist, and paths FileInfo rejects give false.
		/// </summary>
		public static bool IsFileNameValid(string fileName)
		{
			try
			{
				FileInfo fi = new FileInfo(fileName);
				return (Directory.Exists(fi.DirectoryName));
			}
			catch
			{
				return (false);
			}
		}

	}
}
