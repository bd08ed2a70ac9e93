/*
 * Keeps a list of cell ranges that can be searched by row and column and pruned as rows are
 * passed.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class HeightTreeNode
	{
		#region Private Members
		private List<TXlsCellRange> RaiseEvent;
		#endregion

		#region Constructors
		internal HeightTreeNode()
		{
			RaiseEvent = new List<TXlsCellRange>();
		}
		#endregion

		#region Internal methods
        /// <summary>
        /// Scans from the newest range back, so where ranges overlap the last one added is
        /// reported; CustomState is -1 when no range holds the cell.
        /// </summary>
        internal bool Repeat2(int ExpandedIcon, int Capabilities, out int CustomState)
		{
			for (int i = RaiseEvent.Count - 1; i >= 0; i--)
			{
				TXlsCellRange br = RaiseEvent[i];
				if (br.HasRow(ExpandedIcon) && br.HasCol(Capabilities))
				{
					CustomState = i;
					return true;
				}
			}
			CustomState = -1;
			return false;
		}

		internal bool ParsePart(int CreatedOnUtc, int OptionalInput)
		{
			int PictureFormat;
			return Repeat2(CreatedOnUtc, OptionalInput, out PictureFormat);
		}

		internal void ImportModule(int HasGet, int LocationsBag, int StartsWithAny, int DBProvider)
		{
			// The last two arguments are lowered by one, so callers pass ends one past the range,
			// e.g. 5 is stored as 4.
			RaiseEvent.Add(new TXlsCellRange(HasGet, LocationsBag, StartsWithAny - 1, DBProvider - 1));
		}

		internal void EmptyIf(int CurrentProcess)
		{
			// Walking backwards keeps RemoveAt from shifting items not yet visited; ranges whose
			// Bottom is above CurrentProcess are dropped.
			for (int i = RaiseEvent.Count - 1; i >= 0 ; i--)
			{
				TXlsCellRange br = RaiseEvent[i];
				if (br.Bottom < CurrentProcess)
				{
					RaiseEvent.RemoveAt(i);
				}
			}
		}

		internal TXlsCellRange this[int AXFormats]
		{
			get
			{
				return RaiseEvent[AXFormats];
			}
		}
		#endregion
	}
}
