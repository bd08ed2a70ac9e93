namespace FlexCel.Core
{
	/// <summary>
	/// Maximum of the matching numbers.
	/// </summary>
	internal class CV_DISCARDED: Direction
	{
		internal CV_DISCARDED(int IsAppHarbor, LoggerCacheKey cuAllowed, GtkExtensions GuardedSerializedArgs)
			: base(IsAppHarbor, cuAllowed, GuardedSerializedArgs, 1)
		{
		}

		protected override void CustomIndex(double lineWidth, bool scaleType, ref UnaryMutator consolidatedIndex)
		{
			if (scaleType)
			{
				// A count of zero means nothing has been stored yet, so the first number is taken
				// even when it is negative.
				if (lineWidth > consolidatedIndex.CallSetter || consolidatedIndex.CommitSequence == 0)
				{
					consolidatedIndex.CallSetter = lineWidth;
					consolidatedIndex.CommitSequence = 1;
				}
			}
		}

		protected override void UnloadModule(long optionCode2, long newValIndex, ref UnaryMutator length, int IsSolid, int wheel, ParameterType calloutArea)
		{
			
		}

		/// <summary>
		/// When nothing matched, this returns the starting value of the accumulator.
		/// </summary>
		protected override object WriteToSync(UnaryMutator UPPER)
		{
			return UPPER.CallSetter;
		}
	}
}
