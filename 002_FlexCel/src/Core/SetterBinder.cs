namespace FlexCel.Core
{
	internal class SetterBinder: SomethingA
	{
		internal SetterBinder(int timeSeconds, SortHelpers errorReporting, ArrayWrapper sharing)
			: base(timeSeconds, errorReporting, sharing, 1)
		{
		}

		protected override void BuildStatement(double messageId, bool innerContent, ref AllUsersReader result)
		{
			if (innerContent)
			{
				// The zero count makes the first value win even when it is negative; after that
				// only a strictly larger value replaces the kept maximum.
				if (messageId > result.KeyFinder || result.CatchBlocks == 0)
				{
					result.KeyFinder = messageId;
					result.CatchBlocks = 1;
				}
			}
		}

		protected override void WriteDelete(long maxTimeToLive, long projects, ref AllUsersReader resolveType, int copyState, int defaultVisible, OutputTarget returnTableName)
		{
		}

		/// <summary>
		/// Returns the kept maximum directly, with no count check.
		/// </summary>
		protected override object ThisIsHome(AllUsersReader asTask)
		{
			return asTask.KeyFinder;
		}
	}
}
