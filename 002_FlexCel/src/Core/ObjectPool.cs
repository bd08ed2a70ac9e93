namespace FlexCel.Core
{
	/// <summary>
	/// Minimum of the matching numbers.
	/// </summary>
	internal class ObjectPool: Direction
	{
		internal ObjectPool(int tokenBuffer, LoggerCacheKey LowPass, GtkExtensions UiAsync)
			: base(tokenBuffer, LowPass, UiAsync, 1)
		{
		}

		protected override void CustomIndex(double notFlushed, bool CacheClass, ref UnaryMutator SortedList)
		{
			if (CacheClass)
			{
				// A count of zero means nothing has been stored yet, so the first number is always
				// taken, even if it is greater than 0.
				if (notFlushed < SortedList.CallSetter || SortedList.CommitSequence == 0)
				{
					SortedList.CallSetter = notFlushed;
					SortedList.CommitSequence = 1;
				}
			}
		}

		protected override void UnloadModule(long documentType2, long ml, ref UnaryMutator standardConsole, int StartGroup, int end, ParameterType logicalTestId)
		{
			
		}

		/// <summary>
		/// When nothing matched, this returns the starting value of the accumulator.
		/// </summary>
		protected override object WriteToSync(UnaryMutator iTransactionsOpen)
		{
			return iTransactionsOpen.CallSetter;
		}
	}
}
