/*
 * Implements Evaluate: an expression's result is turned back into expression text and evaluated
 * again, repeated a chosen number of times. The factory accepts one or two arguments, compiles the
 * value expression and the optional loop-count expression, and records a nesting level one deeper
 * than the caller's. At evaluation the loop count is checked, the depth is checked against the
 * report's recursion limit, and each pass re-parses the previous result before the final
 * evaluation is stored.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	///<summary>
	/// Evaluate(expression [, loop_count])
	/// Evaluates the result of an expression again as an expression, loop_count times.
	///</summary>
	internal class SsaBlock: ResolveOptions
	{
		private readonly FakeScheduler Strength;
		private readonly FakeScheduler Expanded;
		[Borrower] private readonly ExcelFile TextLayer;
		[Borrower] private readonly Sprite Intersection;
		[Borrower] private readonly FlexCelReport FakeDnsEnv;
		/// <summary>
		/// Nesting depth for expressions re-parsed by this node: the caller's depth plus one.
		/// </summary>
		private readonly int TooFarBack;

		internal SsaBlock(string MessageList, TOneCellValue XrdsAutoAnswer, FakeScheduler CanToggle, FakeScheduler DrawFrame, ExcelFile AuthorAge, Sprite AsBoolean, FlexCelReport Decorator, int NewLine): base(MessageList, TValueType.Evaluate, -1)
		{
			Strength = CanToggle;
			Expanded = DrawFrame;
			TextLayer = AuthorAge;
			Intersection = AsBoolean;
			FakeDnsEnv = Decorator;
			TooFarBack = NewLine;
		}

		internal static SsaBlock LoadMenu(string ProgressSpeed, TRichString CompletedTask, TOneCellValue NamedProperty, ExcelFile CustomProperty, Sprite CompensationId, FlexCelReport UtcIssued, CInt32Id VolumeInfo)
		{
			var Params = new List<TRichString>();
			TextboxHelper.DelayedRaise((TRichString)ProgressSpeed, CompletedTask, Params);

			if (Params.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ProgressSpeed);
			if (Params.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ProgressSpeed);

			FakeScheduler LoopCountExpr = null;
			if (Params.Count > 1) LoopCountExpr = new FakeScheduler(Params[1].ToString(), CustomProperty, CompensationId, UtcIssued, VolumeInfo);

			FakeScheduler ValueExpr = new FakeScheduler(Params[0].ToString(), CustomProperty, CompensationId, UtcIssued, VolumeInfo);
			// The depth is fixed here from VolumeInfo, so each nested Evaluate adds one level.
			return new SsaBlock(ProgressSpeed, NamedProperty, ValueExpr, LoopCountExpr, CustomProperty, CompensationId, UtcIssued, VolumeInfo.IsScavenged + 1);
		}

		protected override void DumpOptions(int Resident, int Buttons, int OutputFiles, int EventNumber, ExecutionState Nester)
		{
			int LoopCount = 1;
			if (Expanded != null)
			{
				object LoopValue = Expanded.AsNamespaced(Resident, Buttons, OutputFiles, EventNumber, Nester.GraphBaseUrl, Nester.Ovlops);
				// The loop count must evaluate to a number; any other value raises an
				// invalid-value error.
				if (!(LoopValue is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", LoopValue.LastSearch2());
				// The cast truncates, so 2.7 becomes 2. Counts outside 0 to 20 are rejected.
				LoopCount = (int)(double)LoopValue;
				if (LoopCount < 0 || LoopCount > 20) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", LoopCount, 0, 20);
			}

			// The depth check runs at every evaluation, so nesting beyond the report's limit is
			// reported as a circular reference.
			if (TooFarBack > FakeDnsEnv.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");

			CInt32Id Level = new CInt32Id(TooFarBack, null);
			FakeScheduler Current = Strength;
			// The loop runs LoopCount - 1 times. With 3, the value is evaluated and re-parsed
			// twice, and the third expression gives the result. Counts 0 and 1 both skip the loop,
			// so the expression is evaluated just once.
			for (int i = 0; i < LoopCount - 1; i++)
			{
				Current = new FakeScheduler(Current.AsNamespaced(Resident, Buttons, OutputFiles, EventNumber, Nester.GraphBaseUrl, Nester.Ovlops).LastSearch2(), TextLayer, Intersection, FakeDnsEnv, Level);
			}

			Nester.OnesComplement = Current.AsNamespaced(Resident, Buttons, OutputFiles, EventNumber, Nester.GraphBaseUrl, Nester.Ovlops);
			Nester.ConstantsID = AzureAccess;
		}

		/// <summary>
		/// Delegates to the value expression, not to the loop count.
		/// </summary>
		override internal TOneCellValue PeekOrDefault()
		{
			return Strength.ModulusTest();
		}
	}
}
