/*
 * Writes the start of a PDF file: a header token chosen by version, then a fixed byte sequence,
 * then a header comment token.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    internal static class FromUnixTime
	{

		#region Internal Methods


		internal static void ReadMetadata(Factory pdfWriter, TPdfVersion PdfVersion)
		{

			// CommandScript forces the Header16 token even when v16 was not requested; every other
			// case gets Header14.
			if (pdfWriter.CommandScript || PdfVersion == TPdfVersion.v16)
			{
				IndexBased.TraceData(pdfWriter, ParameterUtils.GenLocal(TPdfToken.Header16));
			}
			else
			{
				IndexBased.TraceData(pdfWriter, ParameterUtils.GenLocal(TPdfToken.Header14));
			}

			byte[] headerComment = new byte[] {0x25, 0xE0, 0xE1, 0xE8, 0xE9, 0x0A, 0x25};

			pdfWriter.ToHumanCase(headerComment);
			SimpleNode.QueryWithJoin(pdfWriter, ParameterUtils.GenLocal(TPdfToken.HeaderComment));

		}

		#endregion

	}
}
