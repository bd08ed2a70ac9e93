/*
 * Implements a report tag that tests a list of conditions in order and yields the value paired
 * with the first one that holds. HasField requires an even, non-zero number of arguments and turns
 * each pair into a compiled condition formula plus a parsed result value. FindAllValues returns
 * the first matching result and logs its condition text to the formula context. DoEvaluate
 * evaluates that result, or writes #N/A when no condition held.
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
    /// Represents an Ifs function that receives the whole function as a text. It will receive pairs of conditions and values as text
    /// </summary>
    internal class NullCaseClause: TTagValue
	{
		private readonly FakeSkillLU[] Args;

		internal NullCaseClause(string name, TOneCellValue parentName, FakeSkillLU[] args)
			: base(name, TValueType.IFS, -1)
		{
			Args = args;
		}

		internal static NullCaseClause HasField(ExcelFile xls, TLevelExpressions previousResult, int c, TBand newTestRefAssignment, FlexCelReport parent, TOneCellValue parentName, TRichString ruleName, TRichString args)
		{
			List<TRichString> ruleArgs = new List<TRichString>();
			TTagParser.RuleTypeFor(ruleName, args, ruleArgs);
			// Two arguments, one condition and its value, form the smallest valid call; an odd
			// count is rejected next because the last condition would have no value.
			if (ruleArgs.Count < 2)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ruleName.ToString());
			if (ruleArgs.Count % 2 != 0)
				FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, ruleName.ToString());

			// Condition i sits at index 2i and its value at 2i+1, so 6 arguments give 3 entries.
			FakeSkillLU[] newArgs = new FakeSkillLU[ruleArgs.Count / 2];
			for (int i = 0; i < newArgs.Length; i++)
			{
				newArgs[i].ConfigsDefault = ruleArgs[i * 2].ToString();
				newArgs[i].SectionRegex = new TReportFormula(ruleArgs[i * 2].ToString(), xls, newTestRefAssignment, parent, previousResult);

				// Each value parse starts from its own copy of c, since AsSingleLine can change
				// the index passed by ref.
				int iA = c;
				newArgs[i].PQTermType = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, ruleArgs[i * 2 + 1], ref iA), xls, previousResult, iA, newTestRefAssignment, parent);
			}

			return new NullCaseClause(ruleName.ToString(), parentName, newArgs);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Only the result values are disposed here; base disposal still runs in finally.
				if (disposing && Args != null)
				{
					for (int i = 0; i < Args.Length; i++)
					{
						if (Args[i].PQTermType != null)
							Args[i].PQTermType.Dispose();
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

            if (efv != null)
            {
                efv.Evaluate(workbook, worksheet, row, column, v);
            }
            else
                v.Value = TFlxFormulaErrorValue.ErrNA;
		}

		internal override TOneCellValue FindAllValues(int workbook, int worksheet, int row, int column, NewTypeContext v, int referenced)
		{
			for (int i = 0; i < Args.Length; i++)
			{
				// Conditions are tested in order and the loop stops at the first true one, so
				// later conditions are not evaluated.
				if (Args[i].SectionRegex.DropsDatabase(workbook, worksheet, row, column, v, referenced))
				{
                    if (v != null)
                        v.GetChars(Args[i].ConfigsDefault, true);

					return Args[i].PQTermType;
				}
			}
			return null;
		}
	}
}
