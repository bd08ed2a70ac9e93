using System;
using System.Globalization;
using System.Resources;

namespace FlexCel.Core
{
	/// <summary>
	/// The FunctionNames resources: the name that formula text uses for each function key. The
	/// names come from the table in <see cref="global::FlexCel.Resources.FunctionNameTexts"/>, and they are the same in every
	/// culture, so formulas read and write alike everywhere.
	/// </summary>
	internal sealed class FunctionNamesResourceManager : ResourceManager
	{
		private readonly global::FlexCel.Resources.FunctionNameTexts Names = new global::FlexCel.Resources.FunctionNameTexts();

		/// <summary>
		/// Returns the name of a function key. Keys that the table doesn't hold follow its rule:
		/// the name is the key, with "." where the key has "_" (CHISQ_DIST_RT gives CHISQ.DIST.RT).
		/// </summary>
		public override string GetString(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			try
			{
				return Names.GetText(name);
			}
			catch (Exception)
			{
				return name.Replace('_', '.');
			}
		}

		/// <summary>
		/// Returns the name of a function key; the culture is not used.
		/// </summary>
		public override string GetString(string name, CultureInfo culture)
		{
			return GetString(name);
		}
	}
}
