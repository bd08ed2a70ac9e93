/*
 * An evaluator whose DispatchCommit ignores every input and always returns false as its result.
 */
using System;

namespace FlexCel.Core
{
	#region Predicate
	internal sealed class Predicate :BlockingQueue
	{
		internal Predicate(SeatUpdated HasGetHashCode, Formatting FieldCount)
			: base(0, HasGetHashCode, FieldCount)
		{
		}

		internal override object DispatchCommit(PageType HttpPrefixes, UIModes Builder, TrieUriRouter RegexType,
			VenuesResponse Mechanism, WebParameter FontColor)
		{
			return false;
		}
	}
	#endregion Predicate
}
