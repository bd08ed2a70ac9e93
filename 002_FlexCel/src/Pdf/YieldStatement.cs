/*
 * Writes the start of a PDF file: a version header picked from the TPdfVersion, a line of high
 * bytes, then the header comment token.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Marks
	internal static class YieldStatement
	{
		internal static void GetWriter(RefundStatus DisplayText, TPdfVersion AlwaysVisible)
		{
			// DropDatabase forces the 1.7 header; versions other than v16 and v17 get the 1.4
			// header.
			if (DisplayText.DropDatabase || AlwaysVisible == TPdfVersion.v17)
			{
				XmlExtensions.NullCoalescing(DisplayText, TPdfTokens.GetString(TPdfToken.Header17));
			}
			else if (AlwaysVisible == TPdfVersion.v16)
			{
				XmlExtensions.NullCoalescing(DisplayText, TPdfTokens.GetString(TPdfToken.Header16));
			}
			else
			{
				XmlExtensions.NullCoalescing(DisplayText, TPdfTokens.GetString(TPdfToken.Header14));
			}

			byte[] HeaderAnalizer = { 0x25, 0xE0, 0xE1, 0xE8, 0xE9, 0x0A, 0x25 }; //%àáèé\n%
			DisplayText.WordBoundary5(HeaderAnalizer);

			MisfireJob.AddJobListener(DisplayText, TPdfTokens.GetString(TPdfToken.HeaderComment));
		}
	}

	#endregion
}
