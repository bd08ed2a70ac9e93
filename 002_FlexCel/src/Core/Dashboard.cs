/*
 * Holds four optional TFChunkWriter slots. Equality requires all four to be equal, with two nulls
 * counting as equal, and the hash combines all four. TestCapacity makes a deep copy by calling
 * ReadImage on each slot that is set and leaving empty slots null.
 */
using FlexCel.Core;


namespace FlexCel.Core
{
	internal class Dashboard
	{
		internal TFChunkWriter Scanned;
		internal TFChunkWriter ColumnPriority;
		internal TFChunkWriter BaseTextSource;
		internal TFChunkWriter HoldItemPrompt;

		public override bool Equals(object Callstack)
		{
			Dashboard t = Callstack as Dashboard;
			if (t == null) return false;
			// Each comparison returns as soon as one slot differs.
			if (!Equals(Scanned, t.Scanned)) return false;
			if (!Equals(ColumnPriority, t.ColumnPriority)) return false;
			if (!Equals(BaseTextSource, t.BaseTextSource)) return false;
			if (!Equals(HoldItemPrompt, t.HoldItemPrompt)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return ReadDirection.Except(Scanned, ColumnPriority, BaseTextSource, HoldItemPrompt);
		}

		public Dashboard TestCapacity(PropertyGetter ListenPrefixes)
		{
			Dashboard t = new Dashboard();
			// A null check on each slot keeps empty slots null in the copy instead of throwing.
			if (Scanned != null) t.Scanned = Scanned.ReadImage(ListenPrefixes);
			if (ColumnPriority != null) t.ColumnPriority = ColumnPriority.ReadImage(ListenPrefixes);
			if (BaseTextSource != null) t.BaseTextSource = BaseTextSource.ReadImage(ListenPrefixes);
			if (HoldItemPrompt != null) t.HoldItemPrompt = HoldItemPrompt.ReadImage(ListenPrefixes);

			return t;
		}
	}
}
