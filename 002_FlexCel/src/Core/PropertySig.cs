using System;
using System.Collections.Generic;
using System.Globalization;


namespace FlexCel.Core
{
	/// <summary>
	/// We use this class to store the shapes that are included in the excel file.
	/// </summary>
	/// <remarks>In order to avoid loading the entire shape advanced dll(we might not use that says), we create a subset of the most usual shapes here.</remarks>
	internal static class PropertySig
	{
		/// <summary>
		/// One entry per preset guide type, keyed by the enum name without its first three
		/// characters, each with factors 1 and 1. Two names that collided after trimming would make
		/// Add throw.
		/// </summary>
		private static Dictionary<string, SubDest> SetupBase()
		{
            Dictionary<string, SubDest> ret =
				new Dictionary<string, SubDest>();

			foreach (TShapePresetGuideType sp in BaseType.EnumGetValues<TShapePresetGuideType>())
			{
				string nm = TestHelp(sp);
				ret.Add(nm, new SubDest(nm, new TokenHelpers(sp, 1, 1)));
			}
			return ret;
		}

		private static string TestHelp(TShapePresetGuideType WindowCommands)
		{
			return BaseType.EnumGetName(WindowCommands).Substring(3);
		}

		private static readonly Dictionary<string, SubDest> Expiry = SetupBase();

		/// <summary>
		/// Resolves names like "3ss4" into the preset "ss" scaled by 3/4. A fresh entry is built
		/// only when a factor differs from 1, so plain names share the cached one.
		/// </summary>
		internal static bool WrapNode(string YadisLocation, out SubDest UseModalUi)
		{
			double fy, fx;
			string gd;

			DropTable(YadisLocation, out gd, out fx, out fy);

			if (!Expiry.TryGetValue(gd, out UseModalUi)) return false;
			if (fy != 1 || fx != 1) UseModalUi = new SubDest(YadisLocation, new TokenHelpers(((TokenHelpers)UseModalUi.SignedRequest).AuthOffset, fx, fy));

			return true;
		}

		/// <summary>
		/// Splits an optional sign and leading digits off as the multiplier and trailing digits as
		/// the divisor. "-2wd5" gives -2, "wd", 5. If the name is all digits or nothing, it returns
		/// an empty name and factors of 1.
		/// </summary>
		private static void DropTable(string IsPaused, out string IconFile, out double ExpiresColumn, out double CurrentView)
		{
			ExpiresColumn = 1;
			CurrentView = 1;
			IconFile = string.Empty;
			int st = 0;
			if (IsPaused.Length > 0 && (IsPaused[0] == '-' || IsPaused[0] == '+')) st++;
			while (st < IsPaused.Length && char.IsDigit(IsPaused[st])) st++;
			if (st >= IsPaused.Length) return;

			int end = IsPaused.Length - 1;
			while (end >= 0)
			{
				if (!char.IsDigit(IsPaused[end])) break;
				end--;
			}

			if (end < st) return;

			// A lone sign with no digits reaches Convert.ToInt32, which throws a FormatException.
			if (st > 0) ExpiresColumn = Convert.ToInt32(IsPaused.Substring(0, st), CultureInfo.InvariantCulture);
			if (end < IsPaused.Length - 1) CurrentView = Convert.ToInt32(IsPaused.Substring(end + 1), CultureInfo.InvariantCulture);

			IconFile = IsPaused.Substring(st, 1 + end - st);
		}
	}
}
