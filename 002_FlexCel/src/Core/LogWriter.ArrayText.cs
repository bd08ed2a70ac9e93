/*
 * Writes a value as formula text. An object[] becomes an array constant of open token, elements
 * joined by the column separator, and close token, and nested arrays are written recursively.
 */
using System;

namespace FlexCel.Core
{
internal static partial class LogWriter
{
	internal static string ChildRulesTest(object AllowDropOrder)
	{

		object[] FValue = AllowDropOrder as object[];
		if (FValue != null)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray));
			string sep = string.Empty;
			foreach (object v in FValue)
			{
				sb.Append(sep);
				sb.Append(ChildRulesTest(v));
				// The separator is set after the first append, so it goes only between elements:
				// {1,"a"} gives open, 1, sep, a, close.
				sep = TFormulaMessages.TokenString(TFormulaToken.fmArrayColSep);
			}
			sb.Append(TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray));

			return sb.ToString();
		}

		return AllowDropOrder.ToString();
	}
}
}
