/*
 * Loads the text of each TPdfToken once from the FlexCel.Pdf.pdftokens resources and returns it by
 * token value.
 */
using System;
using System.Resources;
using FlexCel.Core;

namespace FlexCel.Pdf;

internal static class ParserState
{
	private static readonly string[] InlineField = ResetColor();

	internal static readonly string IsAnonymous = "\n";

	public static string IsDelegate(TPdfToken CorStepper)
	{
		return InlineField[(int)CorStepper];
	}

	private static string[] ResetColor()
	{
		ResourceManager resourceManager = new ResourceManager("FlexCel.Pdf.pdftokens", LRUCache.Test1x3());
		Array data = ULongLiteral.ExceptionTest2(typeof(TPdfToken));
		// The array is indexed by enum value, so a token value of 338 or more would not fit; a
		// resource key that is missing leaves null.
		string[] array = new string[338];
		foreach (TPdfToken item in data)
		{
			string @string = resourceManager.GetString(item.ToString());
			array[(int)item] = @string;
		}
		return array;
	}
}
