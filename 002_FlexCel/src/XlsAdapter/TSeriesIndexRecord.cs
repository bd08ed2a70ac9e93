using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The series index record (id 4197) of a chart, with the cell records (blank, number, label,
	/// bool/error) that follow it and hold the cached values of the series data it names.
	/// </summary>
	internal class TSeriesIndexRecord : TBaseRecord
	{
		#region Variables
		/// <summary>
		/// Which series data the cells cache: 1 for the values, 2 for the categories, 3 for the bubble sizes.
		/// </summary>
		internal int SeriesKind;

		private readonly List<TCellEntry> Cells;
		private readonly List<int> Rows;
		#endregion

		#region Constructors
		internal TSeriesIndexRecord(int seriesKind)
		{
			SeriesKind = seriesKind;
			Cells = new List<TCellEntry>();
			Rows = new List<int>();
		}

		/// <summary>
		/// The record as read: its data is the series kind, a 16-bit value. The cells are read after it
		/// with <see cref="RawChildValues"/>.
		/// </summary>
		internal TSeriesIndexRecord(int recordId, byte[] data)
			: this(ByteArrayConverter.GetUInt16(data, 0))
		{
		}
		#endregion

		#region Cells
		private void Add(TCellEntry cell, int row)
		{
			Cells.Add(cell);
			Rows.Add(row);
		}

		/// <summary>
		/// Reads the cell records that follow the series index record, as long as the next record is
		/// one of blank (513), number (515), label (516) or bool/error (517).
		/// </summary>
		internal void RawChildValues(TSheet sheet, OptionsRoute route, TRecordLoader loader)
		{
			while (IsCachedCell(loader.Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1))
			{
				TCellValueRecord value = loader.HandleInput(route);
				Add(new TCellEntry(route.Orbital, route.Captures, value), route.StatsPeriod);
			}
		}

		private static bool IsCachedCell(int recordId)
		{
			switch (recordId)
			{
				case 513:
				case 515:
				case 516:
				case 517:
					return true;
				default:
					return false;
			}
		}
		#endregion

		#region Record
		protected override TBaseRecord DoCopy(TCopyContext copyFrom)
		{
			// The copy gets its own list, with each cell copied.
			TSeriesIndexRecord Result = new TSeriesIndexRecord(SeriesKind);
			for (int i = 0; i < Cells.Count; i++)
			{
				Result.Add(Cells[i].TestFindOne(copyFrom), Rows[i]);
			}
			return Result;
		}

		internal override void SaveToStream(IXlsStreamWriter writer, TSaveData data, int row)
		{
			writer.MakeVariable(4197, 2);
			writer.ExpandNodes(checked((ushort)SeriesKind));
			for (int i = 0; i < Cells.Count; i++)
			{
				Cells[i].GetProxy(writer, data, Rows[i], 1);
			}
		}

		/// <summary>
		/// The size of the record and of the cell records written after it.
		/// </summary>
		internal override int TotalStreamSize()
		{
			int Result = 6;
			foreach (TCellEntry cell in Cells)
			{
				Result = checked(Result + cell.GetAllMethods());
			}
			return Result;
		}

		internal override int TotalDataSize()
		{
			return 2;
		}

		internal override int RecordId { get { return 4197; } }
		#endregion
	}
}
