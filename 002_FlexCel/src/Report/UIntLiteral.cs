/*
 * Implements a report tag that evaluates a formula and can feed its result back in as new formula
 * text a given number of times. TestExplain accepts one or two arguments: the formula and an
 * optional loop count, both compiled up front. DoEvaluate checks the count and the nesting level.
 * It then repeatedly evaluates, converts the result to text and recompiles it, storing the last
 * evaluation in the report value. The workbook, band and report are kept so new formulas can be
 * built during evaluation.
 */
using System.Collections.Generic;
using FlexCel.Core;
#nullable disable
#pragma warning disable CS1591

namespace FlexCel.Report
{
	/// <summary>
	/// Represents an &lt;#evaluate&gt; tag. It will evaluate a text expression as an expression.
	/// </summary>
	internal class UIntLiteral : TTagValue
	{
        [Borrower]
		private readonly ExcelFile Xls;

        [Borrower]
		private readonly TBand RefAssignment;

		[Borrower]
		private readonly FlexCelReport Parent;
		/// <summary>
		/// Nesting depth of this tag, compared with the report's ExpressionRecursionLimit before
		/// anything is evaluated.
		/// </summary>
		private readonly int Level;
		private readonly TReportFormula LoopCount;
		private readonly TReportFormula EvaluationValue;

		internal UIntLiteral(string name, TOneCellValue parentName, TReportFormula evaluationValue, TReportFormula timesToLoop, ExcelFile xls, TBand newTestRefAssignment, FlexCelReport parent, int referenced)
			: base(name, TValueType.Evaluate, -1)
		{
			EvaluationValue = evaluationValue;
			LoopCount = timesToLoop;

            Xls = xls;
			RefAssignment = newTestRefAssignment;
			Parent = parent;
			Level = referenced;
		}

		internal static UIntLiteral TestExplain(string name, TRichString ruleName, TOneCellValue parentName, ExcelFile xls, TBand newTestRefAssignment, FlexCelReport parent, TLevelExpressions previousResult)
		{
			List<TRichString> args = new List<TRichString>();
			TTagParser.RuleTypeFor((TRichString)name, ruleName, args);
			// One argument is required and a second one, the loop count, is optional; more than
			// two are rejected.
			if (args.Count < 1)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, name);
			if (args.Count > 2)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, name);

			TReportFormula timesToLoop = null;
			if (args.Count > 1)
				timesToLoop = new TReportFormula(args[1].ToString(), xls, newTestRefAssignment, parent, previousResult);

			TReportFormula evaluationValue = new TReportFormula(args[0].ToString(), xls, newTestRefAssignment, parent, previousResult);

			// Each nested evaluate sits one level deeper than its parent, which the recursion
			// limit in DoEvaluate checks.
			return new UIntLiteral(name, parentName, evaluationValue, timesToLoop,  xls, newTestRefAssignment, parent, previousResult.Level + 1);
        }

		protected override void DoEvaluate(int workbook, int worksheet, int row, int column, TReportValue v)
		{
			int times = 1;

			if (LoopCount != null)
			{
				var e = LoopCount.TestAll(workbook, worksheet, row, column, v.FormulaContext, v.ExpandColOffset);
				if (!(e is double))
					FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", FlexCel.Core.ReactiveList.ValueToText(e));

				// The cast truncates before the range check, so 2.7 becomes 2 and 20.5 becomes 20,
				// which is then accepted.
				times = (int)(double)e;

				// Counts outside 0..20 are rejected. A count of 0 runs no extra passes and
				// evaluates once.
				if (times < 0 || times > 20)
					FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", times, 0, 20);
			}

			if (Level > Parent.ExpressionRecursionLimit)
				FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");

			// Formulas compiled inside the loop are built with this tag's level as their previous
			// result.
			TLevelExpressions curPreviousResult = new TLevelExpressions(Level, null);

			TReportFormula evalValue = EvaluationValue;
			// Performs times-1 recompilations. With a count of 3, the original formula is
			// evaluated and its text compiled, that formula is evaluated and compiled again, and
			// the last one is evaluated below, giving three evaluations in all.
			for (int i = 0; i < times - 1; i++)
			{
				evalValue = new TReportFormula(FlexCel.Core.ReactiveList.ValueToText(evalValue.TestAll(workbook, worksheet, row, column, v.FormulaContext, v.ExpandColOffset)), Xls, RefAssignment, Parent,
					curPreviousResult);
			}

			v.Value = evalValue.TestAll(workbook, worksheet, row, column, v.FormulaContext, v.ExpandColOffset);
			v.ValueType = ValueType;
		}

		internal override TOneCellValue FieldTypeOf()
		{
			// Reports the content path of the formula as written, not of any formula built during
			// the loop.
			return EvaluationValue.GetContentPath();
		}


	}
}
