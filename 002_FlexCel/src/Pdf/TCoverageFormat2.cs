using FlexCel.Core;
using System;
using System.Collections;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Maps ranges of codes to ids.
	/// </summary>
	internal class TCoverageFormat2 : TCoverage
	{
		private TCoverageRange[] Ranges;

        public void SetRangeCount(int Mapped3)
        {
            Ranges = new TCoverageRange[Mapped3];
        }

		#region TCoverage Members

        public override int GetCoverageIndex(ushort AllStreams)
        {
            // The key is a one-code range, so the comparer has to treat a code inside a stored
            // range as a match.
            TCoverageRange toSearch = new TCoverageRange(AllStreams, AllStreams, 0);
            // Ranges has to be filled in sorted order with no overlaps for the search to
            // work.
            int id = Array.BinarySearch(Ranges, toSearch, TCoverageRangeComparer.NextPos);
            if (id < 0) return -1;

            // Ids run on inside a range. Example: range 100..120 starting at id 7 maps code 105 to
            // 12.
            return Ranges[id].StartCoverageIndex + (AllStreams - Ranges[id].StartGlyph);
        }

        internal void SetRange(int LogUserName, ushort PropertyA, ushort NewNode, ushort AllFolders)
        {
            // Slots that are never filled stay all-zero and still take part in the search.
            Ranges[LogUserName] = new TCoverageRange(PropertyA, NewNode, AllFolders);
        }
		#endregion
	}

    /// <summary>
    /// A list of ushort keys.
    /// </summary>
    internal class HistoryPad : System.Collections.Generic.List<ushort>
    {
        internal HistoryPad(System.Collections.Generic.ICollection<ushort> ModulePath)
            : base(ModulePath)
        {
        }
    }
}
