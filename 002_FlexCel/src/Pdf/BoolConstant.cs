#region Using directives

using FlexCel.Core;
#endregion

namespace FlexCel.Pdf
{
	internal static class BoolConstant
	{
		/// <summary>
		/// The header version follows the chosen PDF version, except that a signed file gets at least
		/// the 1.7 header.
		/// </summary>
		internal static void GetInt16(PdfStream writer, TPdfVersion version)
		{
			if (version == TPdfVersion.v20)
			{
				PdfText.WriteLine(writer, TPdfTokens.GetString(TPdfToken.Header20));
			}
			else if (writer.IsSigned || version == TPdfVersion.v17)
			{
				PdfText.WriteLine(writer, TPdfTokens.GetString(TPdfToken.Header17));
			}
			else if (version == TPdfVersion.v16)
			{
				PdfText.WriteLine(writer, TPdfTokens.GetString(TPdfToken.Header16));
			}
			else
			{
				PdfText.WriteLine(writer, TPdfTokens.GetString(TPdfToken.Header14));
			}
			// Fixed bytes written right after the version line, followed by the header comment
			// token.
			byte[] header = new byte[]
			{
				37, 224, 225, 232, 233, 10, 37
			};
			writer.Write(header);
			PdfText.WriteLine(writer, TPdfTokens.GetString(TPdfToken.HeaderComment));
		}
	}
}
