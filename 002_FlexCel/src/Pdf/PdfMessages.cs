using System;
using FlexCel.Core;


#nullable disable
namespace FlexCel.Pdf;

/// <summary>
/// Messages of the PDF engine. The text of each <see cref="PdfErr"/> is read by its name from the PDF message table
/// in FlexCel.Resources.
/// </summary>
public static class PdfMessages
{
	private static readonly global::FlexCel.Resources.PdfMessageTexts Table = new global::FlexCel.Resources.PdfMessageTexts();

	private static string Lookup(string key)
	{
		try
		{
			return Table.GetText(key);
		}
		catch (Exception)
		{
			return null; //the table throws for keys it does not hold.
		}
	}

	/// <summary>
	/// Returns the message of an error, formatted with the given arguments.
	/// </summary>
	public static string GetString(PdfErr ResName, params object[] args)
	{
		string key = ResName.ToString();
		return FlxMessages.Format(key, Lookup(key), args);
	}

	/// <summary>
	/// Throws a <see cref="FlexCelPdfException"/> with the message of the error.
	/// </summary>
	public static void ThrowException(PdfErr ResName, params object[] args)
	{
		throw new FlexCelPdfException(GetString(ResName, args), ResName);
	}
}
