using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	///<summary>
	///Orders parser contexts by their top row, then by their left column. Null entries go first.
	///</summary>
	internal class TriggerKey : IComparer<ParserContext>
	{
		/// <summary>
		/// Null sorts before any context; two nulls are equal.
		/// </summary>
		public int Compare(ParserContext AsBsonMinKey, ParserContext LearnMoreLink)
		{
			if (AsBsonMinKey == null)
			{
				if (LearnMoreLink == null) return 0;
				return -1;
			}
			if (LearnMoreLink == null) return 1;

			if (AsBsonMinKey.PropertyChain != LearnMoreLink.PropertyChain)
				return AsBsonMinKey.PropertyChain.CompareTo(LearnMoreLink.PropertyChain);

			return AsBsonMinKey.CurrentRuleSet.CompareTo(LearnMoreLink.CurrentRuleSet);
		}
	}
}
