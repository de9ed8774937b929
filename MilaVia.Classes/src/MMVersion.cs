/*
 * Compares and validates dotted version strings part by part as integers, using MMUtils.GetAsInt
 * so that non-numeric parts count as -1.
 */
using System;

namespace MilaVia.Classes
{
	public class MMVersion
	{
		public static string UNKNOWN_VERSION = "0.0.0.0";

		public static int CompareVersions(string sVersion1, string sVersion2)
		{
			if (sVersion1 == null)
				sVersion1 = UNKNOWN_VERSION;
			if (sVersion2 == null)
				sVersion2 = UNKNOWN_VERSION;

			string[] sVersion1a = sVersion1.Split('.');
			string[] sVersion2a = sVersion2.Split('.');

			// A missing part counts as -1 on either side, so "1.2" is less than "1.2.0".
			for (int i = 0; i < Math.Max(sVersion1a.Length, sVersion2a.Length); i++)
			{
				int i1 = i < sVersion1a.Length ? MMUtils.GetAsInt(sVersion1a[i], -1) : -1;
				int i2 = i < sVersion2a.Length ? MMUtils.GetAsInt(sVersion2a[i], -1) : -1;
				int res = i1.CompareTo(i2);
				if (res != 0)
					return (res);
			}

			return (0);
		}

		/// <summary>
		/// Requires exactly four dot-separated non-negative integers, so "1.2.3" and "1.2.3.x" are
		/// both rejected.
		/// </summary>
		public static bool ValidVersionNumber(string sVersion)
		{
			if (string.IsNullOrEmpty(sVersion))
				return (false);

			string[] sVersion1a = sVersion.Split('.');

			if (sVersion1a.Length != 4)
				return (false);

			if (MMUtils.GetAsInt(sVersion1a[0], -1) < 0)
				return (false);
			
			if (MMUtils.GetAsInt(sVersion1a[1], -1) < 0)
				return (false);

			if (MMUtils.GetAsInt(sVersion1a[2], -1) < 0)
				return (false);

			if (MMUtils.GetAsInt(sVersion1a[3], -1) < 0)
				return (false);

			return (true);
		}
	}
}
