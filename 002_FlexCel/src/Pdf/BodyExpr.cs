/*
 * Writes the framing of a PDF indirect object. ErrorMessage4 opens one for an object id,
 * SetUnchecked closes it, and ConvertEnum and NameContains format the CallObj token with an id,
 * either writing it or returning the text. The open and the close test the same writer flag, so
 * the two calls must pair up while that flag keeps its value.
 */
#nullable enable
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf;

internal static class BodyExpr
{
	public static void ErrorMessage4(PopType xref, SecondChrome writer, int objectId)
	{
		// With the flag set, the object goes through AddFault and GetEnvVarName instead of getting
		// an Obj header, and SetUnchecked then writes no EndObj either.
		if (writer.z7b6a3243d5f84108a4cf362c029f232b)
		{
			writer.AddFault(xref, objectId);
			xref.GetEnvVarName(objectId, writer.VisitSpan(xref), writer.xff29e68d92fb435ab7573f2cc90291df);
		}
		else
		{
			xref.HasAttribute(objectId, writer);
			HtmlOptions.AddUnwrapper(writer, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), objectId));
		}
	}

	public static void SetUnchecked(SecondChrome writer)
	{
		if (!writer.z7b6a3243d5f84108a4cf362c029f232b)
		{
			HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.EndObj));
		}
	}

	public static void ConvertEnum(SecondChrome writer, int objectId)
	{
		HtmlOptions.AddUnwrapper(writer, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), objectId));
	}

	public static string NameContains(int objectId)
	{
		return string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), objectId);
	}
}
