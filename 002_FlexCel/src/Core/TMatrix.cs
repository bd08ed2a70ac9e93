/*
 * Turns values into text. CSharp542 converts a value, or each element of an array in place, using
 * the "general" format. AReference joins an array into a single string built from these
 * conversions. In format 1, text is quoted, and AReference writes array-literal separators and
 * wraps the result in array brackets; format 0 gives plain text joined with list separators.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	#region Nested

	internal sealed class CSharp542 : TFunctionToken
	{
		internal CSharp542(int argCount, TParsedTokenKind node, TFunctionAndCache info)
			: base(argCount, node, info)
		{
		}

		internal override object Evaluate(TParsedTokenList tokens, TFormulaCellContext context,
			TRangeAggregator address, TEvalState state, TEvaluationId stack)
		{
			double format = 0;
			// The optional format argument must convert to exactly 0 or 1; anything else is
			// #VALUE!.
			if (ArgCount > 1)
			{
				object formatArg = tokens.EvaluateNext(context, state, stack);
				if (formatArg is TFlxFormulaErrorValue) return formatArg;

				if (!TParsedToken.TryHandleChar(formatArg, out format, context.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
				if (format != 0 && format != 1)
					return TFlxFormulaErrorValue.ErrValue;
			}

			var res = tokens.EvaluateNext(context, state, stack);

			if (res is object[,] resArr)
			{
				for (int ir = 0; ir < resArr.GetLength(0); ir++)
				{
					for (int ic = 0; ic < resArr.GetLength(1); ic++)
					{
						resArr[ir, ic] = UnbindRoot(context, resArr[ir, ic], format);
					}
				}
				return resArr;
			}
			return UnbindRoot(context, res, format);
		}

		/// <summary>
		/// Formats the value with "general". Only string and TRichString values are quoted, and
		/// only when format is nonzero; for example He said "hi" becomes "He said ""hi""".
		/// </summary>
		public static string UnbindRoot(TFormulaCellContext context, object cellValue, double format)
		{
			TUIColor color = TUIColor.Empty;
			var s = TFlxNumberFormat.NewLines1(cellValue, "general", ref color, context.Workbook, new Disable(15, 20), false, true).ToString();

			if (format != 0 && IsText(cellValue))
			{
				return Quote(s);
			}
			else
			{
				return s;
			}
		}

		private static bool IsText(object value)
		{
			return value is string || value is TRichString;
		}

		private static string Quote(string s)
		{
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}
	}
	#endregion

	#region Nested

	internal sealed class AReference : TFunctionToken
	{
		internal AReference(int argCount, TParsedTokenKind node, TFunctionAndCache info)
			: base(argCount, node, info)
		{
		}

		internal override object Evaluate(TParsedTokenList tokens, TFormulaCellContext context,
			TRangeAggregator address, TEvalState state, TEvaluationId stack)
		{
			double format = 0;
			if (ArgCount > 1)
			{
				object formatArg = tokens.EvaluateNext(context, state, stack);
				if (formatArg is TFlxFormulaErrorValue) return formatArg;

				if (!TParsedToken.TryHandleChar(formatArg, out format, context.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
				if (format != 0 && format != 1)
					return TFlxFormulaErrorValue.ErrValue;
			}
			// A DelayAction result of type UIUtilities makes the whole call #VALUE!.
			if (tokens.DelayAction() is UIUtilities) return TFlxFormulaErrorValue.ErrValue;

			object res = tokens.EvaluateNextWith(context, PositionMode.TheDescription, state, stack);
			if (res is TFlxFormulaErrorValue) return res;

			string s;


			if (res is object[,] resArr)
			{
				var z = new System.Text.StringBuilder();
				for (int ir = 0; ir < resArr.GetLength(0); ir++)
				{
					for (int ic = 0; ic < resArr.GetLength(1); ic++)
					{
						// A separator goes before every element except the first. In format 1 with
						// "." as decimal separator, a 2x2 array gives "1,2;3,4", because column 0
						// gets the row separator.
						if (ic != 0 || ir != 0) z.Append(GetSeparator(ic, format));
						string sr = CSharp542.UnbindRoot(context, resArr[ir, ic], format);
						z.Append(sr);
					}
				}
				s = z.ToString();
			}
			else
			{
				s = CSharp542.UnbindRoot(context, res, format);
			}

			if (format == 0)
				return s;
			else
				return TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray) + s + TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray);
		}

		/// <summary>
		/// When the decimal separator is ",", format 0 uses "; " and format 1 uses "\\" between
		/// columns. When it is ";", format 1 uses "\\" between rows.
		/// </summary>
		private static string GetSeparator(int col, double format)
		{
			bool semicolon = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
			bool backSlash = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ";";
			if (format == 0)
			{
				if (semicolon) return "; ";
				return ", ";
			}

			if (col == 0)
			{
				if (backSlash) return "\\";
				return ";";
			}
			if (semicolon) return "\\";
			return ",";
		}
	}
	#endregion

}
