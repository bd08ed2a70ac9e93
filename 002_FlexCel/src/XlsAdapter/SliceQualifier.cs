using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The conditional formats of a sheet, in the order they were added: each one a set of ranges
	/// with its rules (<see cref="Counted"/>).
	/// </summary>
	internal class SliceQualifier
	{
		private readonly List<Counted> FFormats;

		internal SliceQualifier()
		{
			FFormats = new List<Counted>();
		}

		/// <summary>
		/// The number of conditional formats.
		/// </summary>
		internal int h3e7b7e731a0d429cbe63171117d32988
		{
			get { return FFormats.Count; }
		}

		/// <summary>
		/// Conditional format <paramref name="index"/> (0 based).
		/// </summary>
		internal Counted this[int index]
		{
			get { return FFormats[index]; }
		}

		/// <summary>
		/// Adds a conditional format at the end, as read from a file.
		/// </summary>
		internal void FixUpOldFormat(Counted format)
		{
			FFormats.Add(format);
		}

		/// <summary>
		/// Range (0 based) is inserted rowCount times down and colCount times across at (destRow,
		/// destCol), and copied there as copyMode says: the ranges of every conditional format move with
		/// the inserted cells, and those that touch range are copied into the new cells.
		/// </summary>
		internal void InsertAndCopy(TXlsCellRange range, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, OAuthWorkflow builder)
		{
			for (int i = 0; i < FFormats.Count; i++)
			{
				FFormats[i].RudeAbort(range, destRow, destCol, rowCount, colCount, copyMode, insertMode, builder);
			}
		}

		/// <summary>
		/// Range (0 based) is deleted rowCount times down and colCount times across: the ranges of every
		/// conditional format move up or left, and a format left with no range is removed.
		/// </summary>
		internal void Delete(TXlsCellRange range, int rowCount, int colCount, OAuthWorkflow builder)
		{
			for (int i = FFormats.Count - 1; i >= 0; i--)
			{
				bool isEmpty;
				FFormats[i].ShowPolicy(range, rowCount, colCount, builder, out isEmpty);
				if (isEmpty) FFormats.RemoveAt(i);
			}
		}

		/// <summary>
		/// Range (0 based) moves so that its top left cell lands on (destRow, destCol): the ranges of
		/// the conditional formats inside it move with it.
		/// </summary>
		internal void Move(TXlsCellRange range, int destRow, int destCol, OAuthWorkflow builder)
		{
			for (int i = 0; i < FFormats.Count; i++)
			{
				FFormats[i].FileUpdated(range, destRow, destCol, builder);
			}
		}
	}
}
