/*
 * Loads a string for every TPdfToken value from the pdftokens resource once, and returns a token's
 * string by using its numeric value as an index into that table.
 */
using System;
using System.Resources;
using FlexCel.Core;
namespace FlexCel.Pdf
{
	/// <summary>
	/// Backend storage for all the PdfTokens Enum.
	/// </summary>
	internal static class ChromeContent
	{
		private static readonly string[] BirthDateRaw = Discover();
        internal static readonly string InvalidScope = '\n'.ToString();

		public static string Populate(TPdfToken CausedByTag)
		{
			return BirthDateRaw[(int)CausedByTag];
		}

		private static string[] Discover()
		{
			ResourceManager r = new ResourceManager("FlexCel.Pdf.pdftokens", TypeSpecTable.IsLabel());
			Array names = RouteInput.SpecAbsTests(typeof(TPdfToken));
			// The table has a fixed length of 324, so every TPdfToken value must be below 324 or
			// the store into ret throws.
			string[] ret = new string[324];

			foreach (TPdfToken t in names)
			{
				string s = r.GetString(t.ToString());
                ret[(int)t] = s;
			}

			return ret;
		}

	}
}
