/*
 * Keeps the largest value passed to ClearRules with the flag set, holding it in a TValueAndCount
 * that FetchPage returns; WriteDelete leaves it unchanged.
 */
namespace FlexCel.Core
{
	internal class SetterBinder: BsonInfo
	{
		internal SetterBinder(int timeSeconds, TParsedTokenKind errorReporting, TFunctionAndCache sharing)
			: base(timeSeconds, errorReporting, sharing, 1)
		{
		}

		protected override void ClearRules(double messageId, bool innerContent, ref TValueAndCount result)
		{
			if (innerContent)
			{
				// Count zero means nothing is stored yet, so the first flagged value is taken even
				// if it is below the stored Value; -5 then 3 leaves 3.
				if (messageId > result.Value || result.Count == 0)
				{
					result.Value = messageId;
					result.Count = 1;
				}
			}
		}

		protected override void WriteDelete(long maxTimeToLive, long projects, ref TValueAndCount resolveType, int copyState, int defaultVisible, ObservedChange returnTableName)
		{
		}

		protected override object FetchPage(TValueAndCount asTask)
		{
			return asTask.Value;
		}
	}
}
