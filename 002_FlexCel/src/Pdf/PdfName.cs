using System.Text;

namespace FlexCel.Pdf
{
	/// <summary>
	/// The text of each <see cref="TPdfToken"/>, as <see cref="Output1"/> reads it from the embedded pdftokens resource.
	/// </summary>
	internal static class PdfName
	{
		/// <summary>
		/// Returns the PDF text of a token.
		/// </summary>
		internal static string Map(TPdfToken token)
		{
			return Output1.FullUrl(token);
		}

		/// <summary>
		/// Encodes a PDF name: printable ASCII other than delimiters, # and % passes through, other
		/// characters up to 255 become #XX, and higher characters are dropped.
		/// </summary>
		internal static string TestWrite(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return "";
			}
			StringBuilder stringBuilder = new StringBuilder(name.Length);
			for (int i = 0; i < name.Length; i++)
			{
				if (name[i] >= '!' && name[i] <= '~' && name[i] != '/' && name[i] != '(' && name[i] != ')' && name[i] != '<' && name[i] != '>' && name[i] != '[' && name[i] != ']' && name[i] != '{' && name[i] != '}' && name[i] != '/' && name[i] != '%' && name[i] != '#')
				{
					stringBuilder.Append(name[i]);
				}
				else if (name[i] <= 'ÿ')
				{
					stringBuilder.Append("#" + ((int)name[i]).ToString("X2"));
				}
			}
			return stringBuilder.ToString();
		}
	}
}
