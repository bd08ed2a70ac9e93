/*
 * Tables that are first sized by a count method and then filled by index. FakeInputModel finds
 * index arrays by tag, and LabelsRange holds AddSeats, each with its entries and flags.
 */
namespace FlexCel.Pdf
{
	internal class ReactiveObject
	{
		private HtmlHelpers[] AChain;

		/// <summary>
		/// Every slot is filled, so the indexer never returns null after this call.
		/// </summary>
		internal void CreateElement(int count)
		{
			AChain = new HtmlHelpers[count];
			for (int i = 0; i < AChain.Length; i++)
				AChain[i] = new HtmlHelpers();
		}

		public HtmlHelpers this[int index]
		{
			get 
			{
				return AChain[index]; 
			}
		}
	}

	internal class HtmlHelpers
	{
		public uint OverlayStatic;
		internal ushort NdProperty;

		private ushort[] JoinSelector;

		internal void TimeInsert(ushort[] values)
		{
			JoinSelector = values;
		}
	}

	internal class FakeInputModel
	{
		private Attributable[] PullRequest;
		public int k872c4a9752a449ac93315a2a930e5927
		{
			get
			{
				// Returns 0 before NotExists runs, so SetSaveContext's loop does nothing and it
				// returns null.
				if (PullRequest == null) return 0;
				return PullRequest.Length;
			}
		}

		internal void NotExists(int count)
		{
			PullRequest = new Attributable[count];
			for (int i = 0; i < count; i++)
				PullRequest[i] = new Attributable();
		}

		public Attributable this[int index]
		{
			get
			{ return PullRequest[index]; }
		}

		public ushort[] SetSaveContext(ParseException tag)
		{
			// Linear search: with duplicate KeyFilter values the first wins; no match returns
			// null, which callers skip.
			for (int i = 0; i < k872c4a9752a449ac93315a2a930e5927; i++)
			{
				if (PullRequest[i].KeyFilter == (uint)tag)
					return PullRequest[i].NestedMask;
			}
			return null;
		}
	}

	internal class Attributable
	{
		internal uint KeyFilter;
		internal ushort[] NestedMask;
		internal void StartThread(ushort[] indexes)
		{
			NestedMask = indexes;
		}
	}

	internal class LabelsRange
	{
		private AddSeats[] IncludeRoot;
		public void AssertError(int count)
		{
			IncludeRoot = new AddSeats[count];
			for (int i = 0; i < count; i++)
				IncludeRoot[i] = new AddSeats();
		}

		public int mc329664c3c2348eebaf266fc2942277a
		{
			get
			{
				if (IncludeRoot == null) return 0;
				return IncludeRoot.Length;
			}
		}
		public AddSeats this[int index]
		{
			get
			{return IncludeRoot[index];}
		}
	}

	internal class AddSeats
	{
		internal ushort LineStartPos;
		internal ushort LabelOutput;

		internal FileMetadata[] Greater;

		/// <summary>
		/// Slots left unset stay null, and callers skip them.
		/// </summary>
		public void CreateOptional(int count)
		{
			Greater = new FileMetadata[count];
		}

		public void FindMemberRef(int index, FileMetadata value)
		{
			Greater[index] = value;
		}

		public bool ForUpdate(bool allowed)
		{
			// True only when allowed is true and LineStartPos is 8; QueryOperator picks its walk
			// from this.
			return allowed && LineStartPos == 8;
		}
	}
}
