using System;
using System.Resources;

namespace FlexCel.Pdf
{
	/// <summary>
	/// The text of each <see cref="TPdfToken"/>, read once from the embedded pdftokens resource.
	/// </summary>
	internal static class PdfName
	{
		private static readonly string[] Texts = LoadTexts();

		private static string[] LoadTexts()
		{
			ResourceManager rm = new ResourceManager("FlexCel.Pdf.pdftokens", typeof(PdfName).Assembly);
			Array tokens = Enum.GetValues(typeof(TPdfToken));
			int max = 0;
			foreach (TPdfToken t in tokens) max = Math.Max(max, (int)t);

			string[] result = new string[max + 1];
			foreach (TPdfToken t in tokens)
			{
				result[(int)t] = rm.GetString(t.ToString());
			}
			return result;
		}

		/// <summary>
		/// Returns the PDF text of a token.
		/// </summary>
		internal static string Map(TPdfToken token)
		{
			return Texts[(int)token];
		}
	}
}
