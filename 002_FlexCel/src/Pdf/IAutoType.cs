/*
 * Writes the PDF file header: the version token, then a fixed byte sequence and the header comment
 * token.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CV_ptrtype
	{
	}

	static internal class ExportedType
	{
		internal static void AddAssembly(FloatParser s, TPdfVersion v)
		{
			// BasePath forces the 1.7 header whatever the version. Any version other than 1.6 or
			// 1.7 gets the 1.4 header.
			if (s.BasePath || v == TPdfVersion.v17)
			{
				DebugType.SetRowCells(s, Output1.FullUrl(TPdfToken.Header17));
			} else if (v == TPdfVersion.v16)
			{
				DebugType.SetRowCells(s, Output1.FullUrl(TPdfToken.Header16));
			} else
			{
				DebugType.SetRowCells(s, Output1.FullUrl(TPdfToken.Header14));
			}

			// These bytes are written raw through TestWithin, not as a token.
			byte[] hdr = new byte[] { 0x25, 0xE0, 0xE1, 0xE8, 0xE9, 0x0A, 0x25 };
			s.TestWithin(hdr);
			LineCurveTool.RemoveChild(s, Output1.FullUrl(TPdfToken.HeaderComment));
		}
	}
}
