/*
 * Bundles an ExcelFile, a name string, an int, an array of cell ranges, an AsyncHelpers and a
 * flag, all fixed by the constructor, and builds text outputs around caller-supplied writers.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Credentials
	{
		internal ExcelFile LChevron;
		internal int LineNumber;
		internal TXlsCellRange[] Occurs;
		internal AsyncHelpers Exceptions;
		internal string FinallyScope;
		internal bool Artists;

		/// <summary>
		/// Arguments are stored exactly as given, with no null or range checks here.
		/// </summary>
		internal Credentials(ExcelFile StateStack, string TokenEndpoint, int ValidatorType, TXlsCellRange[] Lowercase, AsyncHelpers SegmentsCount, bool Deletions)
		{
			LChevron = StateStack;
			FinallyScope = TokenEndpoint;
			LineNumber = ValidatorType;
			Occurs = Lowercase;
			Exceptions = SegmentsCount;
			Artists = Deletions;
		}

		/// <summary>
		/// Each call makes a new TTextExportOutput over the given writer, tagged with FinallyScope.
		/// </summary>
		internal TTextExportOutput MetaWraps2(System.IO.TextWriter ErrorContext)
		{
			// Disposing the writer is left to the returned object's HasClaims, not to this class.
			TTextExportOutput Res = new TTextExportOutput(ErrorContext, FinallyScope);
			return Res;
		}
	}
}
