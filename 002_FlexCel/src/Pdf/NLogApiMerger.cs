/*
 * Helpers, inherited from HtmlOptions, that write PDF dictionary syntax as text. They cover the
 * start and end markers and key–value entries written as the key token, a space and raw value
 * text. They also cover entries whose value goes between string delimiters through Trivial, and
 * integer values converted with PdfConvert.LongToString.
 */
#nullable disable
using System.Text;

namespace FlexCel.Pdf;

internal class NLogApiMerger : HtmlOptions
{
	public static void GetTokenSecret(SecondChrome writer)
	{
		ClearHandlers(writer, TPdfTokens.GetString(TPdfToken.StartDictionary));
	}

	public static void AddFieldLayout(SecondChrome writer)
	{
		AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.EndDictionary));
	}

	public static void Intercept(SecondChrome writer, TPdfToken key, string value)
	{
		ClearHandlers(writer, TPdfTokens.GetString(key) + " " + value);
	}

	public static void ScanGetter(SecondChrome writer, TPdfToken key, string value)
	{
		ClearHandlers(writer, TPdfTokens.GetString(key) + TPdfTokens.GetString(TPdfToken.OpenString));
		Trivial(writer, value);
		ClearHandlers(writer, TPdfTokens.GetString(TPdfToken.CloseString));
	}

	public static void SetEnd(SecondChrome writer, TPdfToken key, int value)
	{
		Intercept(writer, key, PdfConvert.LongToString(value));
	}

	internal static void HandleCreated(SecondChrome writer, TPdfToken key, TPdfToken value)
	{
		string keyText = TPdfTokens.GetString(key);
		string valueText = TPdfTokens.GetString(value);
		// A value token that starts with '/' is a name, which delimits itself, so no space is
		// written before it.
		if (valueText[0] != '/')
		{
			keyText += " ";
		}
		ClearHandlers(writer, keyText + valueText);
	}
}
