using System.Globalization;
using System.Text;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes values as PDF text.
	/// </summary>
	internal static class PdfNumber
	{
		/// <summary>
		/// Returns the numbers separated by spaces, between brackets when <paramref name="brackets"/> is true.
		/// </summary>
		internal static string GetArray(double[] values, bool brackets)
		{
			StringBuilder sb = new StringBuilder();
			if (brackets) sb.Append(PdfName.Map(TPdfToken.OpenArray));
			for (int i = 0; i < values.Length; i++)
			{
				if (i > 0) sb.Append(' ');
				sb.Append(GetNumber(values[i]));
			}
			if (brackets) sb.Append(PdfName.Map(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Returns a number the way PDF writes it: no exponent, at most 4 decimals.
		/// </summary>
		internal static string GetNumber(double value)
		{
			return value.ToString("0.####", CultureInfo.InvariantCulture);
		}
	}
}
