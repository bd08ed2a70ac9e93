/*
 * Caches doubles and TValueAndCount results per kind, keyed by Client1. InflateMembers must run
 * first to turn caching on. Before that, and after Route7, every lookup misses and every store is
 * dropped. Slot dictionaries are created on first store.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Per-kind caches of doubles and of TValueAndCount values, indexed by casting the kind enum to
	/// int.
	/// </summary>
	internal class FilterAdded
	{
		/// <summary>
		/// Per-slot cap. When a slot already holds 2000 entries, every further store is skipped,
		/// even one that would only replace an existing key's value.
		/// </summary>
		private const int PixelPerPoint = 2000;

		private System.Collections.Generic.Dictionary<Client1, double>[] ETagSeparator;
		private System.Collections.Generic.Dictionary<Client1, TValueAndCount>[] PollDelay;

		internal void InflateMembers()
		{
			// Six double slots and seven TValueAndCount slots; an enum value at or past these
			// counts would throw when indexed.
			ETagSeparator = new System.Collections.Generic.Dictionary<Client1, double>[6];
			PollDelay = new System.Collections.Generic.Dictionary<Client1, TValueAndCount>[7];
		}
		internal void Route7()
		{
			// Turns caching off and drops all cached entries.
			ETagSeparator = null;
			PollDelay = null;
		}

		internal bool NoLevelsTest(SimpleFactory Func, Client1 AllSchedulers, out double ShowLogo)
		{
			// Keys flagged Unescape are never looked up. A miss yields 0 and false.
			if (!AllSchedulers.Unescape && ETagSeparator != null && ETagSeparator[(int)Func] != null)
				return ETagSeparator[(int)Func].TryGetValue(AllSchedulers, out ShowLogo);

			ShowLogo = 0;
			return false;
		}

		internal bool BoolToInt(SequencePoint Func, Client1 MailService, out TValueAndCount ValueIndex)
		{
			// As above, but a miss yields null.
			if (!MailService.Unescape && PollDelay != null && PollDelay[(int)Func] != null)
				return PollDelay[(int)Func].TryGetValue(MailService, out ValueIndex);

			ValueIndex = null;
			return false;
		}

		internal void Forward3(SimpleFactory Func, Client1 Properties, double ZoomCollection)
		{
			if (!Properties.Unescape && ETagSeparator != null)
			{
				// The slot is created lazily on its first store.
				if (ETagSeparator[(int) Func] == null)
					ETagSeparator[(int) Func] = new System.Collections.Generic.Dictionary<Client1, double>();

				// Checked before every write, so at 2000 entries the dictionary stays frozen.
				if (ETagSeparator[(int)Func].Count < PixelPerPoint)
					ETagSeparator[(int)Func][Properties] = ZoomCollection;
			}
		}

		internal void TestUpdateInfo(SequencePoint Func, Client1 ResponseType, TValueAndCount IsNestedFamily)
		{
			if (!ResponseType.Unescape && PollDelay != null)
			{
				if (PollDelay[(int)Func] == null)
					PollDelay[(int)Func] = new System.Collections.Generic.Dictionary<Client1, TValueAndCount>();

				if (PollDelay[(int)Func].Count < PixelPerPoint)
					PollDelay[(int)Func][ResponseType] = IsNestedFamily;
			}
		}

	}
}
