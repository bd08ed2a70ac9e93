/*
 * Implements a report tag that evaluates one expression and picks the first result whose match
 * value compares equal to it. TestPushTwice splits the arguments into the expression followed by
 * match/result pairs, with an optional trailing default, and parses each part. FindAllValues
 * evaluates the expression once, walks the pairs in order and logs the chosen case to the formula
 * context. DoEvaluate then evaluates that result, or writes #N/A when nothing matched. DoInvoke
 * compares after converting both values with the workbook's 1904 date setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
#nullable disable
#pragma warning disable CS1591

namespace FlexCel.Report
{
    /// <summary>
    /// Represents a Switch function that receives the whole function as a text. It will compare expression against args in pairs
    /// </summary>
    internal class IntIComparer: TTagValue
	{
		private readonly TOneCellValue Expression;
		private readonly FakeSkillLU[] Args;
		/// <summary>
		/// Copied from the workbook at parse time and passed to the value conversion in DoInvoke.
		/// </summary>
		private readonly bool Dates1904;

		internal IntIComparer(string name, TOneCellValue parentName, TOneCellValue expression, FakeSkillLU[] args, bool dates1904)
			: base(name, TValueType.SWITCH, -1)
		{
			Expression = expression;
			Args = args;
			Dates1904 = dates1904;
		}

		internal static IntIComparer TestPushTwice(ExcelFile xls, TLevelExpressions previousResult, int c, TBand newTestRefAssignment, FlexCelReport parent, TOneCellValue parentName, TRichString ruleName, TRichString args)
		{

			List<TRichString> ruleArgs = new List<TRichString>();
			TTagParser.RuleTypeFor(ruleName, args, ruleArgs);
			// At least the expression plus one match/result pair is required.
			if (ruleArgs.Count < 3)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ruleName.ToString());

			// Count/2 entries: 4 arguments (expression, match, result, default) give 2 entries,
			// the second being the default, while 5 arguments give 2 full pairs. An entry whose
			// match slot would be the last argument gets no match formula and becomes the default.
			FakeSkillLU[] newArgs = new FakeSkillLU[ruleArgs.Count / 2];
			for (int i = 0; i < newArgs.Length; i++)
			{
                int argStart = 1 + i * 2;
                if (argStart < ruleArgs.Count - 1)
				{
					newArgs[i].ConfigsDefault = ruleArgs[argStart].ToString();
					newArgs[i].SectionRegex = new TReportFormula(ruleArgs[argStart].ToString(), xls, newTestRefAssignment, parent, previousResult);
					argStart++;
				}
				else
					newArgs[i].ConfigsDefault = "(default)";
				// Each result parse starts from a fresh copy of c, since AsSingleLine takes the
				// index by ref.
				int iA = c;
				newArgs[i].PQTermType = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, ruleArgs[argStart], ref iA), xls, previousResult, iA, newTestRefAssignment, parent);
			}

			int iE = c;
			return new IntIComparer(ruleName.ToString(), parentName,
				TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, ruleArgs[0], ref iE), xls, previousResult, iE, newTestRefAssignment, parent), newArgs, xls.OptionsDates1904);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (Expression != null)
						Expression.Dispose();

					if (Args != null)
					{
						for (int i = 0; i < Args.Length; i++)
						{
							if (Args[i].PQTermType != null)
							Args[i].PQTermType.Dispose();
						}
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void DoEvaluate(int workbook, int worksheet, int row, int column, TReportValue v)
		{
			base.DoEvaluate(workbook, worksheet, row, column, v);

			var efv = FindAllValues(workbook, worksheet, row, column, v.FormulaContext, v.ExpandColOffset);

            // A null result means no pair matched and there was no default entry.
            if (efv != null)
            {
                efv.Evaluate(workbook, worksheet, row, column, v);
            }
            else
				v.Value = TFlxFormulaErrorValue.ErrNA;
		}


		internal override TOneCellValue FindAllValues(int workbook, int worksheet, int row, int column, NewTypeContext v, int referenced)
		{
			TReportValue eVal = new TReportValue(v);
			// The expression is evaluated once into a separate value and reused for every
			// comparison.
			Expression.Evaluate(workbook, worksheet, row, column, eVal);

			for (int i = 0; i < Args.Length; i++)
			{
                // An entry without a match formula accepts any value, so a trailing default is
                // reached only when no earlier pair matched.
                if (Args[i].SectionRegex == null ||
					DoInvoke(eVal.Value, Args[i].SectionRegex.TestAll(workbook, worksheet, row, column, v, referenced)))
                {
                    if (v != null)
                        v.GetChars("(switch)" + FlexCel.Core.ReactiveList.ValueToText(eVal.Value) + " = " + Args[i].ConfigsDefault, true);

                    return Args[i].PQTermType;
                }
			}

			return null;
		}

		private bool DoInvoke(object t1, object t2)
		{
			TFlxFormulaErrorValue err;
			int r = TParsedToken.Splice(TExcelTypes.ConvertToAllowedObject(t1, Dates1904), TExcelTypes.ConvertToAllowedObject(t2, Dates1904), out err);
			// Any error code from the comparison other than (TFlxFormulaErrorValue)0xFF counts as
			// no match; otherwise a zero result means the two values are equal.
			if (err != (TFlxFormulaErrorValue)0xFF)
				return false;

			return r == 0;
		}

	}
}
