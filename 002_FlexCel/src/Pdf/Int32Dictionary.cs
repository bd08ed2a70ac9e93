/*
 * Maps a ushort to an index through a sorted array of ranges, each holding a first value, a last
 * value and the index assigned to its first value.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal struct JTokenType
	{
		public ushort TimeoutOffset;
		public ushort DelAndC1Table;
		public ushort Project;

		public JTokenType(ushort DocumentLength, ushort OriginalString, ushort EventHour)
		{
			TimeoutOffset = DocumentLength;
			DelAndC1Table = OriginalString;
			Project = EventHour;
		}
	}

	internal class ToolBarLabel: IComparer<JTokenType>
	{
		public static ToolBarLabel ReadType = new ToolBarLabel();

		#region IComparer<JTokenType> Members

		public int Compare(JTokenType EndRegex, JTokenType PathInfo)
		{
			// Overlap counts as equal, so a search with the one-value range [Accept, Accept] finds
			// the range containing Accept; ranges must be sorted and must not overlap.
			if (EndRegex.DelAndC1Table < PathInfo.TimeoutOffset) return -1;
			if (PathInfo.DelAndC1Table < EndRegex.TimeoutOffset) return 1;

			return 0;
		}
		#endregion
	}

	internal class BsonTrie: ExprClass
	{
		private JTokenType[] EnabledToRun;
		/// <summary>
		/// TestBadDivides must fill every slot in ascending order before lookups, since unfilled
		/// slots hold zeroed ranges.
		/// </summary>
		public void Magnitude(int DisplayFlags)
		{
			EnabledToRun = new JTokenType[DisplayFlags];
		}

		#region Overrides
		public override int AddToNamespace(ushort Accept)
		{
			JTokenType SearchToken = new JTokenType(Accept, Accept, 0);
			int ProfileResolved = System.Array.BinarySearch(EnabledToRun, SearchToken, ToolBarLabel.ReadType);
			if (ProfileResolved < 0)
				return -1;

			// E.g. range 10..14 with base 3 and Accept 12 gives 3 + 2 = 5.
			return EnabledToRun[ProfileResolved].Project + (Accept - EnabledToRun[ProfileResolved].TimeoutOffset);
		}

		#endregion

		internal void TestBadDivides(int WebMethod, ushort CorThread, ushort Matches, ushort AStringArray)
		{
			EnabledToRun[WebMethod] = new JTokenType(CorThread, Matches, AStringArray);
		}
	}
}
