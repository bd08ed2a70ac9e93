/*
 * Static helpers that convert cell values. They turn values into text using formula token strings
 * for booleans and arrays, and parse text or boxed values to double in the current culture. They
 * also read unsigned decimal digit strings and map on/off words to booleans.
 */
namespace FlexCel.Core 
{
	internal static class ReturnSym
	{

		public static string SendPlotPoints(object IsWildcard)
		{
			// A null value becomes an empty string rather than text.
			if (IsWildcard == null) return string.Empty;
			// Booleans use the formula true/false token text instead of the text from Convert.
			if (IsWildcard is bool) return (bool)IsWildcard ? TFormulaMessages.TokenString(TFormulaToken.fmTrue) :
				TFormulaMessages.TokenString(TFormulaToken.fmFalse);

			return System.Convert.ToString(IsWildcard, System.Globalization.CultureInfo.CurrentCulture);
		}



		internal static string Test3x3(object PressAnyKey)
		{
			// An object[] is written as the open-array token, then each element (recursing into
			// nested arrays), then the close token. For example, two elements 1 and 2 become open,
			// "1", separator, "2", close.
			object[] MyArray = PressAnyKey as object[];
			if (MyArray != null)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append(TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray));
				string sep = string.Empty;
				foreach (object o in MyArray)
				{
					sb.Append(sep);
					sb.Append(Test3x3(o));
					// The separator is set only after the first element is written, so no
					// separator precedes it.
					sep = TFormulaMessages.TokenString(TFormulaToken.fmArrayColSep);
				}
				sb.Append(TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray));
				return sb.ToString();
			}
			else 
			{ 
				return PressAnyKey.ToString(); 
			}
		}


		public static bool LongStringTest(object HasCoordinates, out double SemicolonToken)
		{
			// Zero is the result whenever parsing fails.
			SemicolonToken = 0;
			try
			{
				string s = null;
				// A TRichString is parsed through its text. Plain strings go straight to
				// StatsStorage.AppendTo in the current culture.
				if (HasCoordinates is TRichString)
				{
					s = HasCoordinates.ToString();
				}
				else
				{
					s = HasCoordinates as string;
				}
				if (s != null) return StatsStorage.AppendTo(s, System.Globalization.CultureInfo.CurrentCulture, out SemicolonToken);

				if (HasCoordinates is object[,]) return false;
				if (HasCoordinates is PinvokeMap) return false;
				if (HasCoordinates is PayBillDialog) return true;
				SemicolonToken = System.Convert.ToDouble(HasCoordinates, System.Globalization.CultureInfo.CurrentCulture);

			}
			catch (System.InvalidCastException)
			{
				return false;
			}
			return true;
		}

		public static bool VerifyAssigned(string WhileToken, out int ParamType)
		{
			ParamType = 0;
			// Null or empty text is rejected.
			if (WhileToken == null || WhileToken.Length <= 0) return false;
			for (int i = 0; i < WhileToken.Length; i++)
			{
				// Only ASCII digits are accepted, so a sign or a space fails. For "42": 0*10+4
				// gives 4, then 4*10+2 gives 42.
				if (WhileToken[i] < '0' || WhileToken[i] > '9') return false;
				ParamType = ParamType * 10 + WhileToken[i] - (int)'0';
			}
			return true;
		}
		internal static bool CreateIsFalse(string ChildRules)
		{
			// Matching is exact and case-sensitive, so "TRUE" or "On" fall through to the
			// exception.
			switch (ChildRules)
			{
				case "1":
				case "on":
				case "true":
					return true;
				case "0":
				case "off":
				case "false":
					return false;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, ChildRules);
					return false;
			}
		}
	}
}
