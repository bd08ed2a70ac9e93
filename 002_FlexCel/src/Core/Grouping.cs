/*
 * Sums the numeric values passed to ClearRules and counts them, so WriteToSync can return their
 * mean; values that are not numbers add nothing.
 */
namespace FlexCel.Core
{
	internal class Grouping: ProactiveModel
	{
		internal Grouping(int args, TParsedTokenKind loginTime, TFunctionAndCache otherTime)
			: base(args, loginTime, otherTime)
		{
		}

		protected override void ClearRules(double first, bool infoTargetDependent, ref TValueAndCount second)
		{
			if (infoTargetDependent)
			{
				second.Value += (double)first;
				second.Count++;
			}
		}

		protected override void GetPopReceipt(long input, long include, ref TValueAndCount clockId, SpecBaseBase surrender)
		{
			//Nothing to do on grouping.
		}
		
		protected override object WriteToSync(TValueAndCount GuidStr)
		{
			// With no numbers the result is a division-by-zero error; otherwise 2, 4 and 9 give
			// 15/3 = 5.
			if (GuidStr.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return GuidStr.Value/GuidStr.Count;
		}
	}
}
