/*
 * Implements a report tag that chooses between two values by a condition. GetJsonText splits the
 * tag's text into condition, then and else parts. It compiles the condition into a formula and
 * parses both branches into cell values. At evaluation, FindAllValues tests the condition and
 * returns one branch. DoEvaluate records that choice on the formula context and then evaluates the
 * chosen branch into the report value.
 */
using System;
using FlexCel.Core;
#nullable disable
#pragma warning disable CS1591

namespace FlexCel.Report
{
	/// <summary>
	/// Represents an If function that receives the whole function as a text. It will receive, condition, then-value and else-value as text.
	/// </summary>
	internal class AssetLink: TTagValue
	{
		/// <summary>
		/// Raw condition text, kept so DoEvaluate can hand it to the formula context together with
		/// which branch was taken.
		/// </summary>
		private readonly string ConditionText;
		private readonly TReportFormula Condition;
		private readonly TOneCellValue ThenValue;
		private readonly TOneCellValue ElseValue;

		internal AssetLink(string name, TOneCellValue parentName, string conditionText, TReportFormula condition, TOneCellValue thenValue, TOneCellValue elseValue)
			: base(name, TValueType.IF, -1)
		{
			Condition = condition;
			ThenValue = thenValue;
			ElseValue = elseValue;
			ConditionText = conditionText;
		}

		internal static AssetLink GetJsonText(ExcelFile xls, TLevelExpressions previousResult, int c, TBand newTestRefAssignment, FlexCelReport parent, TOneCellValue parentName, TRichString ruleName, TRichString args)
		{
			TRichString[] ifArgs = new TRichString[3];
			TTagParser.GetActiveFrame(ruleName, args, ifArgs, true);
			// Only the condition slot must be present and non-blank; the then and else parts are
			// not checked here.
			if (ifArgs[0] == null || string.IsNullOrEmpty(ifArgs[0].ToString().Trim()))
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ruleName.ToString());

			// Each branch starts from its own copy of c, because AsSingleLine takes the index by
			// ref and SetFieldValue then reads the possibly changed value.
			int idx = c;
			int itf = c;
			TOneCellValue thenValue = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, ifArgs[1], ref idx), xls, previousResult, idx, newTestRefAssignment, parent);
			TOneCellValue elseValue = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, ifArgs[2], ref itf), xls, previousResult, itf, newTestRefAssignment, parent);


			return new AssetLink(ruleName.ToString(), parentName, ifArgs[0].ToString(), new TReportFormula(ifArgs[0].ToString(), xls, newTestRefAssignment, parent, previousResult), thenValue, elseValue);

		}

		/// <summary>
		/// Disposes both branch values; the finally block makes base disposal run even if one of
		/// them throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (ThenValue != null)
						ThenValue.Dispose();
					if (ElseValue != null)
						ElseValue.Dispose();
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

			var valToRun = FindAllValues(workbook, worksheet, row, column, v.FormulaContext, v.ExpandColOffset);
			// The second argument is true only when the condition selected ThenValue.
			if (v.FormulaContext != null)
				v.FormulaContext.GetChars(ConditionText, valToRun == ThenValue);

			valToRun.Evaluate(workbook, worksheet, row, column, v);
		}

		internal override TOneCellValue FindAllValues(int workbook, int worksheet, int row, int column, NewTypeContext v, int referenced)
		{
			// A true result from DropsDatabase selects ThenValue; anything else falls to
			// ElseValue.
			if (Condition.DropsDatabase(workbook, worksheet, row, column, v, referenced)) return ThenValue;
			return ElseValue;
		}
	}
}
