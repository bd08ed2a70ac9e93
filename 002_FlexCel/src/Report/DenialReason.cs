/*
 * Implements an evaluate tag: an expression, optionally re-run a set number of times, where text
 * produced by one pass is parsed and evaluated as a new expression. Receive compiles the
 * expression and the optional loop count as GetFreshStats. It also records a generation one deeper
 * than the cursor's OutIdx. TraceTest checks the loop count and the generation against limits,
 * then writes the final result to state.ToolbarTop.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Evaluate

	internal class DenialReason: MarshalInfo
	{
		/// <summary>
		/// The expression as written; GetSqlName exposes this form, never a re-parsed one.
		/// </summary>
		private readonly GetFreshStats evalExpr;
		private readonly GetFreshStats loopCount;
		[Borrower] private readonly ExcelFile Workbook;
		[Borrower] private readonly ConstantCast VariableCast;
		[Borrower] private readonly FlexCelReport report;
		/// <summary>
		/// Nesting depth, checked against ExpressionRecursionLimit and given to the cursor used for
		/// re-parsed expressions.
		/// </summary>
		readonly int Generation;

		internal DenialReason(string source, TOneCellValue formulaBarValue, GetFreshStats evalExpr, GetFreshStats loopCount, ExcelFile Workbook, ConstantCast VariableCast, 
			FlexCelReport report, int Generation):
			base(source, TValueType.Evaluate, -1)
		{
			this.evalExpr = evalExpr;
			this.loopCount = loopCount;

			this.Workbook = Workbook;
			this.VariableCast = VariableCast;
			this.report = report;
			this.Generation = Generation;
		}

		internal static DenialReason Receive(string source, TRichString parameters, TOneCellValue formulaBarValue, ExcelFile Workbook, ConstantCast VariableCast, FlexCelReport report, FileActions CurPtr)
		{
			List<TRichString> args = new List<TRichString>();
			Js1Exception.CreateComplete((TRichString)source, parameters, args);

			// Accepts one or two arguments: the expression and an optional loop count.
			if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs,  source);
			if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs,  source);
			GetFreshStats loopCount = null;
			if (args.Count > 1) loopCount = new GetFreshStats(args[1].ToString(), Workbook, VariableCast, report, CurPtr);
			GetFreshStats evalExpr = new GetFreshStats(args[0].ToString(), Workbook, VariableCast, report, CurPtr);

			return new DenialReason(source, formulaBarValue, evalExpr, loopCount, Workbook, VariableCast, report, CurPtr.OutIdx + 1);
		}

		protected override void TraceTest(int row, int col, int rowOffset, int colOffset, CaseStatement state)
		{
			int loop = 1;
			if (loopCount != null)
			{
				object count = loopCount.StateUpdated(row, col, rowOffset, colOffset, state.ShowNextEvent, state.CallbackSwitch);
				if (!(count is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", JsonException.IdentityTest1(count));
				// The count must evaluate to a double, and the cast truncates, so 2.9 becomes 2;
				// the truncated value must lie in 0..20.
				loop = (int)(double)count;
				if (loop < 0 || loop > 20) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", loop, 0, 20);
			}
			if (Generation > this.report.ExpressionRecursionLimit)
				FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");

			FileActions CurPtr = new FileActions(Generation, null);


			GetFreshStats newExpression = this.evalExpr;

			// Runs loop - 1 re-parse passes: with loop 3 there are two passes and then a third
			// evaluation below, while 0 and 1 both evaluate the original once.
			for(int i = 0; i < loop - 1; i++)
			{
				newExpression = new GetFreshStats(JsonException.IdentityTest1(newExpression.StateUpdated(row, col, rowOffset, colOffset, state.ShowNextEvent,
					state.CallbackSwitch)), this.Workbook, this.VariableCast, this.report, CurPtr);
			}

			state.ToolbarTop = newExpression.StateUpdated(row, col, rowOffset, colOffset, state.ShowNextEvent, state.CallbackSwitch);
			state.TakeWhile = Event3;

		}

		/// <summary>
		/// Returns CreateHmac of the original expression, regardless of the loop count.
		/// </summary>
		internal override TOneCellValue GetSqlName()
		{
			return this.evalExpr.CreateHmac();
		}
	}

	#endregion

}
