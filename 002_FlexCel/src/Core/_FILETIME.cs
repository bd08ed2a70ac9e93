/*
 * Converts a value to text, as VALUETOTEXT does, with an optional 0/1 format flag read before the
 * value. CreateEventA converts single values, and Runner also calls it for each element it joins.
 */
using System;
namespace FlexCel.Core
{
	/// <summary>
	/// This is an instance for the VALUETOTEXT function.
	/// </summary>
	internal sealed class _FILETIME: TFunctionToken
	{
		internal _FILETIME(int realArgCount, TParsedTokenKind args, TFunctionAndCache function): base(realArgCount, args, function)
		{	
		}

        internal override object Evaluate(TParsedTokenList calcInfo, TFormulaCellContext cell, TRangeAggregator info, TEvalState cellText, TEvaluationId key)
		{
			double useDecSep = 0;
			if (this.ArgCount > 1)
			{
				object oUseDecPoint = calcInfo.EvaluateNext(cell, cellText, key);
				if (oUseDecPoint is TFlxFormulaErrorValue) return oUseDecPoint;
				if (!TParsedToken.Whitespace(oUseDecPoint, out useDecSep, cell.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;

				// The flag must be exactly 0 or 1; any other number gives #VALUE!.
				if (useDecSep != 0 && useDecSep !=1)
					return TFlxFormulaErrorValue.ErrValue;
			}

			// An array operand is converted cell by cell in place, and that same array is
			// returned, so the result keeps its shape.
			object arg = calcInfo.EvaluateNext(cell, cellText, key);
			object[,] arrArg = arg as object[,];
			if (arrArg != null) // this is an array, and if it is, must fill all cells in the array.
			{
				for (int i = 0; i < arrArg.GetLength(0); i++)
					for (int j = 0; j < arrArg.GetLength(1); j++)
						arrArg[i, j] = CreateEventA(cell, arrArg[i, j], useDecSep);

				return arrArg;
			}

			return CreateEventA(cell, arg, useDecSep);
		}

		/// <summary>
		/// Formats the value with the "general" number format. With flag 0, or for anything other
		/// than a string or rich string, the formatted text is returned as is.
		/// </summary>
		public static string CreateEventA(TFormulaCellContext cell, object arg, double useDecSep)
		{
			TUIColor c = TUIColor.Empty;

            string ret = TFlxNumberFormat.ToObservable(arg, "general", ref c, cell.Workbook, new ExplicitBlock(15, 20), false, true).ToString();
			if (useDecSep == 0 || !EndBlock(arg)) return ret;

			return EmitExit(ret);
		}

		private static bool EndBlock(object arg)
		{
			return arg is string || arg is TRichString;
		}
		/// <summary>
		/// Wraps text in double quotes and doubles any quote inside it, so a"b becomes "a""b".
		/// </summary>
		private static string EmitExit(string s)
		{
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}

	}
}
