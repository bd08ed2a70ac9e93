/*
 * Turns a value or an array into text. An optional format argument, read first when Location
 * exceeds 1, must be 0 or 1. Array elements are rendered by ConfigA.GetRoutes and joined row by
 * row, and format 1 wraps the whole result in the formula's open and close array tokens.
 */
using System.Globalization;

namespace FlexCel.Core
{
	internal sealed class SByteConstant: TFunctionToken
	{

		internal SByteConstant(int NewIntent, TParsedTokenKind PropertyFunc, TFunctionAndCache Contrast): base(NewIntent, PropertyFunc, Contrast)
		{
			
		}

		internal override object Evaluate(TParsedTokenList ElementCount, TFormulaCellContext Values4, TRangeAggregator OrderBy, TEvalState ToPath, TEvaluationId Command2)
		{
			double Headerlabel3 = 0;
			if (Location > 1)
			{
				object Prefilled = ElementCount.EvaluateNext(Values4, ToPath, Command2);
				if (Prefilled is TFlxFormulaErrorValue) return Prefilled;
				if (!TParsedToken.TryHandleChar(Prefilled, out Headerlabel3, Values4.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
				if (Headerlabel3 != 0 && Headerlabel3 != 1) return TFlxFormulaErrorValue.ErrValue;
			}

			// A next token that is an IndexHelper is refused with #VALUE! before the value is
			// evaluated.
			if (ElementCount.CreateCommand() is IndexHelper) return TFlxFormulaErrorValue.ErrValue;

			object CreateProcessCommand1_7 = ElementCount.EvaluateNextWith(Values4, PositionMode.TheDescription, ToPath, Command2);
			if (CreateProcessCommand1_7 is TFlxFormulaErrorValue) return CreateProcessCommand1_7;

			string Expiration;
			if (CreateProcessCommand1_7 is object[,] Item)
			{
				var TabRowListStr2 = new System.Text.StringBuilder();
				for (int MethodInfo = 0; MethodInfo < Item.GetLength(0); MethodInfo++)
					for (int RequestMessage = 0; RequestMessage < Item.GetLength(1); RequestMessage++)
					{
						// Every element except the first is preceded by a separator chosen from
						// its column index and the format.
						if (RequestMessage != 0 || MethodInfo != 0)
							TabRowListStr2.Append(LessOrEqual(RequestMessage, Headerlabel3));

						string Options64 = ConfigA.GetRoutes(Values4, Item[MethodInfo, RequestMessage], Headerlabel3);
						TabRowListStr2.Append(Options64);
					}
				Expiration = TabRowListStr2.ToString();
			}
			else
				Expiration = ConfigA.GetRoutes(Values4, CreateProcessCommand1_7, Headerlabel3);

			if (Headerlabel3 == 0) return Expiration;
			return string.Concat(TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray), Expiration, TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray));
		}

		
		/// <summary>
		/// Picks a separator that cannot be confused with the culture's decimal separator. Format 0
		/// uses "; " when decimals are written with a comma, else ", ". Format 1 uses ";" before a
		/// new row and "," inside a row, each replaced by a backslash when it equals the decimal
		/// separator. So with "." decimals, a 2x2 array reads a,b;c,d inside the array tokens.
		/// </summary>
		private static string LessOrEqual(int FireCount, double Calendarname)
		{
			bool UsesDecimalComma = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
			bool UsesDecimalSemicolon = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ";";

			if (Calendarname == 0)
			{
				if (UsesDecimalComma)
					return "; ";

				return ", ";

			}

			if (FireCount == 0)
			{
				if (UsesDecimalSemicolon)
					return "\\";
				return ";";
			}

			if (UsesDecimalComma)
				return "\\";

			return ",";
		}
	}
}
