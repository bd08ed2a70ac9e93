using System;

namespace FlexCel.Core
{
	#region Uses directives

	#region Fast mode

#if (FRAMEWORK30 && MONOTOUCH) || COMPACTFRAMEWORK
#else
#endif

	#endregion

	#endregion Uses directives

	internal sealed class InnerDest: BuilderContext
	{
		#region InnerDest

		internal InnerDest(int Expando, TParsedTokenKind DigitsValue, TFunctionAndCache Visibility)
			: base(Expando, DigitsValue, Visibility)
		{}

		#endregion

		internal override object Evaluate(TParsedTokenList ClosingBracket, TFormulaCellContext DayData, TRangeAggregator GivenName, TEvalState Placement, TEvaluationId DeleteAllTasks)
		{
			int allGroupsToken = ClosingBracket.AssignTest();
			SomeRegistry r1 = ToInt32LE(FArgCount, ClosingBracket, DayData, Evaluator.CorThread, Placement, DeleteAllTasks, false);
			if (r1.InsideGrip) return r1.SchedName;
			if (r1.Count <= 2) return TFlxFormulaErrorValue.ErrDiv0;

			double mean = r1.Value / r1.Count;
			double n = r1.Count;
			ClosingBracket.FillProperties(allGroupsToken);
			SomeRegistry r2 = ToInt32LE(FArgCount, ClosingBracket, DayData, new IntervalUnit(mean, false), Placement, DeleteAllTasks, false);
			if (r2.InsideGrip) return r2.SchedName;

			if (r2.Count <= 1) return TFlxFormulaErrorValue.ErrDiv0;
			if (r2.Value == 0) return TFlxFormulaErrorValue.ErrDiv0;
			double stdev = Math.Sqrt(r2.Value / (r2.Count - 1));

			ClosingBracket.FillProperties(allGroupsToken);
			SomeRegistry r3 = ToInt32LE(FArgCount, ClosingBracket, DayData, new RectangleTool(mean, false, 3), Placement, DeleteAllTasks, false);
			if (r3.InsideGrip) return r3.SchedName;

			return n / (n - 1) / (n - 2) * r3.Value / (stdev * stdev * stdev);
		}
	}
}
