namespace FlexCel.Core
{
	/// <summary>
	/// Average of the matching numbers.
	/// </summary>
	internal class Grouping: ProactiveModel
	{
		internal Grouping(int args, LoggerCacheKey loginTime, GtkExtensions otherTime)
			: base(args, loginTime, otherTime)
		{
		}

		protected override void CustomIndex(double first, bool infoTargetDependent, ref UnaryMutator second)
		{
			// Values that are not numbers are ignored, so they count toward neither the sum nor
			// the divisor.
			if (infoTargetDependent)
			{
				second.CallSetter += (double)first;
				second.CommitSequence++;
			}
		}

		protected override void GetPopReceipt(long input, long include, ref UnaryMutator clockId, SubModule2 surrender)
		{
			//Nothing to do on grouping.
		}
		
		protected override object WriteToSync(UnaryMutator GuidStr)
		{
			// When no matching number was found the result is #DIV/0!. For example, 2, 4 and 9
			// give 5.
			if (GuidStr.CommitSequence <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return GuidStr.CallSetter/GuidStr.CommitSequence;
		}
	}
}
