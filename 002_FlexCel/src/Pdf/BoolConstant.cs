#region Using directives

using FlexCel.Core;
#endregion

namespace FlexCel.Pdf
{
	internal static class BoolConstant
	{
		/// <summary>
		/// The header version follows the chosen PDF version, except that the writer flag forces
		/// the 1.7 header for every version below 2.0.
		/// </summary>
		internal static void GetInt16(SecondChrome writer, TPdfVersion version)
		{
			if (version == TPdfVersion.v20)
			{
				LessServices.XmlOnly(writer, TPdfTokens.GetString(TPdfToken.Header20));
			}
			else if (writer.h77269a9642744dc8a5f19d8d876ad302 || version == TPdfVersion.v17)
			{
				LessServices.XmlOnly(writer, TPdfTokens.GetString(TPdfToken.Header17));
			}
			else if (version == TPdfVersion.v16)
			{
				LessServices.XmlOnly(writer, TPdfTokens.GetString(TPdfToken.Header16));
			}
			else
			{
				LessServices.XmlOnly(writer, TPdfTokens.GetString(TPdfToken.Header14));
			}
			// Fixed bytes written right after the version line, followed by the header comment
			// token.
			byte[] header = new byte[]
			{
				37, 224, 225, 232, 233, 10, 37
			};
			writer.TryGetBySecond(header);
			HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.HeaderComment));
		}
	}
}
