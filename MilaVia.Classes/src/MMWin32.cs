/*
 * Declares the user32 and kernel32 functions, the constants and the COPYDATASTRUCT layout that the
 * libraries call through P/Invoke. Window and menu handles are typed as int in some signatures and
 * as IntPtr in others.
 */
using System;
using System.Runtime.InteropServices;

namespace MilaVia.Classes
{
	/// <summary>
	/// Win32 (user32/kernel32) declarations used by the MilaVia libraries.
	/// </summary>
	public class MMWin32
	{
		/// <summary>
		/// SystemParametersInfo action that sets the desktop wallpaper. The SPIF flags below are
		/// combined with it to write the user profile and to broadcast the change.
		/// </summary>
		public const int SPI_SETDESKWALLPAPER = 20;
		public const int SPIF_UPDATEINIFILE = 0x01;
		public const int SPIF_SENDCHANGE = 0x02;
		/// <summary>
		/// Sent with SendMessage and a COPYDATASTRUCT to pass a block of data to another window.
		/// </summary>
		public const int WM_COPYDATA = 0x004A;

		/// <summary>
		/// Sequential layout keeps the fields in the order Win32 expects: an application value, the
		/// byte count and the data pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			public IntPtr lpData;
		}

		/// <summary>
		/// Return nonzero to continue EnumWindows, zero to stop it.
		/// </summary>
		public delegate int EnumWindowsProc(IntPtr hWnd, int lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

		[DllImport("kernel32.dll")]
		public static extern bool AllocConsole();

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetStdHandle(int nStdHandle);

		[DllImport("user32.dll")]
		public static extern int GetSystemMenu(int hWnd, int bRevert);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool AppendMenu(int hMenu, uint uFlags, int uIDNewItem, string lpNewItem);

		[DllImport("user32.dll", EntryPoint = "CreatePopupMenu")]
		private static extern int CreatePopupMenuNative();

		/// <summary>
		/// The window and flags are not passed on: the Win32 function takes no arguments.
		/// </summary>
		public static int CreatePopupMenu(int hWnd, int flags)
		{
			return CreatePopupMenuNative();
		}

		[DllImport("user32.dll")]
		public static extern int CheckMenuItem(int hMenu, int uIDCheckItem, uint uCheck);

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr GetProp(IntPtr hWnd, string lpString);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int SetProp(IntPtr hWnd, string lpString, int hData);

		[DllImport("user32.dll")]
		public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, int lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
	}
}
