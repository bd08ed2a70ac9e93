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

		internal InnerDest(int Expando, Sentinel DigitsValue, MiniObject Visibility)
			: base(Expando, DigitsValue, Visibility)
		{}

		#endregion

		internal override object PasswordPrompt(Resume ClosingBracket, PrepareAck DayData, EventsStream GivenName, HttpSendPart Placement, XshdRegexType DeleteAllTasks)
		{
			int allGroupsToken = ClosingBracket.AllTaskGroups();
			SomeRegistry r1 = ToInt32LE(LargerSize, ClosingBracket, DayData, CustomLock.CorThread, Placement, DeleteAllTasks, false);
			if (r1.NumFails) return r1.SchedName;
			if (r1.HasCurrent <= 2) return TFlxFormulaErrorValue.ErrDiv0;

			double mean = r1.CreatedAt / r1.HasCurrent;
			double n = r1.HasCurrent;
			ClosingBracket.Prefers(allGroupsToken);
			SomeRegistry r2 = ToInt32LE(LargerSize, ClosingBracket, DayData, new IntervalUnit(mean, false), Placement, DeleteAllTasks, false);
			if (r2.NumFails) return r2.SchedName;

			if (r2.HasCurrent <= 1) return TFlxFormulaErrorValue.ErrDiv0;
			if (r2.CreatedAt == 0) return TFlxFormulaErrorValue.ErrDiv0;
			double stdev = Math.Sqrt(r2.CreatedAt / (r2.HasCurrent - 1));

			ClosingBracket.Prefers(allGroupsToken);
			SomeRegistry r3 = ToInt32LE(LargerSize, ClosingBracket, DayData, new RectangleTool(mean, false, 3), Placement, DeleteAllTasks, false);
			if (r3.NumFails) return r3.SchedName;

			return n / (n - 1) / (n - 2) * r3.CreatedAt / (stdev * stdev * stdev);
		}
	}
}
