/*
 * Keeps the largest numeric value among the cells passed to ClearRules and returns it from
 * WriteToSync; cells the scan never visits need no handling here.
 */
namespace FlexCel.Core
{
	internal class CV_DISCARDED: Direction
	{
		internal CV_DISCARDED(int IsAppHarbor, TParsedTokenKind cuAllowed, TFunctionAndCache GuardedSerializedArgs)
			: base(IsAppHarbor, cuAllowed, GuardedSerializedArgs, 1)
		{
		}

		protected override void ClearRules(double lineWidth, bool scaleType, ref TValueAndCount consolidatedIndex)
		{
			if (scaleType)
			{
				// Count 0 means no number has been seen yet, so the first one is taken even if it
				// is negative: -3 then -7 leaves -3.
				if (lineWidth > consolidatedIndex.Value || consolidatedIndex.Count == 0)
				{
					consolidatedIndex.Value = lineWidth;
					consolidatedIndex.Count = 1;
				}
			}
		}

		protected override void UnloadModule(long optionCode2, long newValIndex, ref TValueAndCount length, int IsSolid, int wheel, ParameterType calloutArea)
		{
			
		}

		protected override object WriteToSync(TValueAndCount UPPER)
		{
			return UPPER.Value;
		}
	}
}
