/*
 * Keeps the smallest numeric value passed to ClearRules and returns it from WriteToSync; cells the
 * scan never visits need no handling here.
 */
namespace FlexCel.Core
{
	internal class ObjectPool: Direction
	{
		internal ObjectPool(int tokenBuffer, TParsedTokenKind LowPass, TFunctionAndCache UiAsync)
			: base(tokenBuffer, LowPass, UiAsync, 1)
		{
		}

		protected override void ClearRules(double notFlushed, bool CacheClass, ref TValueAndCount SortedList)
		{
			if (CacheClass)
			{
				// Count 0 marks the first number, which is taken whatever the starting Value
				// holds: 8 then 12 leaves 8.
				if (notFlushed < SortedList.Value || SortedList.Count == 0)
				{
					SortedList.Value = notFlushed;
					SortedList.Count = 1;
				}
			}
		}

		protected override void UnloadModule(long documentType2, long ml, ref TValueAndCount standardConsole, int StartGroup, int end, ParameterType logicalTestId)
		{
			
		}

		protected override object WriteToSync(TValueAndCount iTransactionsOpen)
		{
			return iTransactionsOpen.Value;
		}
	}
}
