/*
 * Helpers for package part paths: strip a leading slash, read a file extension, ensure a leading
 * slash, and build the path of a part's relationships file.
 */
using System;

namespace FlexCel.Core
{
	internal static class EmbossEffect
	{
		/// <summary>
		/// The name of the package's content types part.
		/// </summary>
		public const string InlineMethod = "[Content_Types].xml";

		public static string IsErrorHandled(string TokenPosition)
		{
			if (string.IsNullOrEmpty(TokenPosition)) return TokenPosition;
			if (TokenPosition[0] == '/') return TokenPosition.Substring(1);
			else return TokenPosition;
		}

		public static string ConvertToList(string FloatRect)
		{
			if (string.IsNullOrEmpty(FloatRect)) return "";
			int Slastindex = FloatRect.LastIndexOf('/');
			if (Slastindex < 0) Slastindex = 0;
			// The backward search covers only the last path segment. For "a.b/c" it checks indices
			// 4 and 3, so it returns "". For "dir/file.xml" it returns "xml".
			int DotLastindex = FloatRect.LastIndexOf('.', FloatRect.Length - 1, FloatRect.Length - Slastindex);
			if (DotLastindex < 0) return "";
			return FloatRect.Substring(DotLastindex + 1);
		}

		public static string TimeDecode(string Millisecond)
		{
			// A null argument throws here, since StartsWith is called on it.
			if (Millisecond.StartsWith("/", StringComparison.Ordinal)) return Millisecond;
			else return "/" + Millisecond;
		}

		public static string TestNotNull(string Layouts)
		{
			int lsindex = Layouts.LastIndexOf('/');
			if (lsindex < 0) lsindex = -1;

			// "/xl/workbook.xml" becomes "/xl/_rels/workbook.xml.rels", and the leading slash is
			// then removed. "a.xml" becomes "_rels/a.xml.rels".
			return IsErrorHandled(Layouts.Substring(0, lsindex + 1) + "_rels/" + Layouts.Substring(lsindex + 1) + ".rels");
		}
	}
}
