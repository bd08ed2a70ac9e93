/*
 * Turns one argument into a number, element by element when it is an array. Strings are parsed
 * first as numbers in the current culture and then as dates. Empty strings, bools and values that
 * cannot be converted become #VALUE!.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	#region Nested

	internal sealed class DatabaseOpener : TFunctionToken
	{
		internal DatabaseOpener(TParsedTokenKind node, TFunctionAndCache info)
			: base(1, node, info)
		{
		}

		internal override object Evaluate(TParsedTokenList tokens,
			TFormulaCellContext context, TRangeAggregator address,
			TEvalState state, TEvaluationId stack)
		{
			object obj = tokens.EvaluateNext(context, state, stack);
			if (obj is TFlxFormulaErrorValue) return obj;

			// When RegisterSkills splits the argument into two arrays, each converted cell of
			// resArr is written into objArr, which SetFullName then wraps as the result.
			if (TParsedToken.RegisterSkills(obj, out object[,] objArr, out object[,] resArr))
			{
				for (int r = 0; r < objArr.GetLength(0); r++)
				{
					for (int c = 0; c < objArr.GetLength(1); c++)
					{
						objArr[r, c] = ToValue(resArr[r, c], context.Dates1904);
					}
				}
				return TParsedToken.SetFullName(objArr);
			}
			else
			{
				return ToValue(obj, context.Dates1904);
			}
		}

		private static object ToValue(object value, bool dates1904)
		{
			if (value is string s)
			{
				// An empty string is an error here rather than zero.
				if (s.Length == 0) return TFlxFormulaErrorValue.ErrValue;
				double a = 0;
				if (BaseType.TryParseNumber(s, CultureInfo.CurrentCulture, out a))
				{
					return a;
				}

				// A date string becomes its serial number in the workbook's 1900 or 1904 date
				// system.
				if (BaseType.TryParseDate(s, dates1904, out DateTime d))
				{
					return FlxDateTime.ToOADate(d, dates1904);
				}

				return TFlxFormulaErrorValue.ErrValue;
			}

			// Bools are rejected before the general TryHandleChar conversion is tried.
			if (value is bool) return TFlxFormulaErrorValue.ErrValue;
			if (value is DateTime) return FlxDateTime.ToOADate((DateTime)value, dates1904);

			double ad = 0;
			if (TParsedToken.TryHandleChar(value, out ad, dates1904))
				return ad;
			
			return TFlxFormulaErrorValue.ErrValue;
		}
	}
	#endregion

}
