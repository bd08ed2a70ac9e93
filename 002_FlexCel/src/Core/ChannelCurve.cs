/*
 * Computes a straight-line value. Four numbers come from Test2Completed with its flag false, any
 * error it reports is returned unchanged, and the rest goes to AtomHeadOfWord.
 */
namespace FlexCel.Core
{
	#region using


	#endregion

	internal sealed class ChannelCurve: ScriptResult
	{
		internal ChannelCurve
			(OAuthProvider methodAllowsNull, TrampolineSym fromExtra) : base(3, methodAllowsNull, fromExtra)
		{
		}

		internal override object
			TryGetType(ChangePassword windowServices, DoubleOps fullFormNotDefined, MisfireHandler setError, TEvalState sampleProject, CodeTimer registerStrategy)
		{
			double total, noOfMonthsPeriod, level, principal;
			object errorResult = Test2Completed(windowServices, fullFormNotDefined, sampleProject, registerStrategy, false, out total, out noOfMonthsPeriod, out level, out principal);
			if (errorResult != null)
				return errorResult;
			// Straight line: (cost - salvage) / life.
			return AtomHeadOfWord(principal, level, noOfMonthsPeriod);
		}

		private static object
			AtomHeadOfWord(double annuity, double amortizeUntil, double offsetAfter)
		{
			// A zero divisor is reported as ErrDiv0 rather than infinity. For example, annuity
			// 1000, amortizeUntil 100 and offsetAfter 9 give 100.
			return offsetAfter == 0 ? (object)TFlxFormulaErrorValue.ErrDiv0 : (annuity - amortizeUntil) / offsetAfter;
		}
	} //ChannelCurve
}
