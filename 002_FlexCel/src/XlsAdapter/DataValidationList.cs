using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The data validation rules of a sheet, with the settings of the data validation window
	/// (DVAL record in xls, attributes of dataValidations in xlsx).
	/// </summary>
	internal class DataValidationList
	{
		private readonly List<TDataValidationRule> FList = new List<TDataValidationRule>();

		/// <summary>Horizontal position of the input window.</summary>
		internal int l0803d05b283f4b6bb5f7ad090b9316b7;

		/// <summary>Vertical position of the input window.</summary>
		internal int j6b9a25d2bf4549c586ea2f8af8740210;

		/// <summary>True when the input messages are not shown.</summary>
		internal bool pea58d36b7325437d9f013f3723a1f18d;

		internal int i2dde6c8432914d2b8a09099adb03d7a9 => FList.Count;

		internal TDataValidationRule this[int index] => FList[index];

		/// <summary>
		/// Reads a DVAL record: option flags (bit 0: prompts off), then the window position.
		/// </summary>
		internal void AddChange(HostArg record)
		{
			byte[] data = record.RecordData;
			int flags = FlexCel.Core.HexFixture.ApplyWith(data, 0);
			pea58d36b7325437d9f013f3723a1f18d = (flags & 1) != 0;
			l0803d05b283f4b6bb5f7ad090b9316b7 = BitConverter.ToInt32(data, 2);
			j6b9a25d2bf4549c586ea2f8af8740210 = BitConverter.ToInt32(data, 6);
		}

		/// <summary>
		/// Adds a rule and returns its index.
		/// </summary>
		internal int ReadBson(TDataValidationRule item)
		{
			FList.Add(item);
			return FList.Count - 1;
		}

		/// <summary>
		/// This empty list takes the window settings of source and a copy of each of its rules, made for the
		/// sheet copy of context.
		/// </summary>
		internal void CopyFrom(DataValidationList source, TCopyContext context)
		{
			l0803d05b283f4b6bb5f7ad090b9316b7 = source.l0803d05b283f4b6bb5f7ad090b9316b7;
			j6b9a25d2bf4549c586ea2f8af8740210 = source.j6b9a25d2bf4549c586ea2f8af8740210;
			pea58d36b7325437d9f013f3723a1f18d = source.pea58d36b7325437d9f013f3723a1f18d;
			for (int i = 0; i < source.FList.Count; i++) FList.Add(source.FList[i].CopyFor(context));
		}

		/// <summary>
		/// Adds a range read for a validation. Ranges read for the same validation object join the
		/// rule made for the first of them.
		/// </summary>
		internal void SetSummary(TXlsCellRange range, TDataValidationInfo info, TCellList cells, bool isBiff8, bool absoluteR1C1, TCellRef firstCell)
		{
			if (FList.Count > 0 && FList[FList.Count - 1].CameFrom(info))
			{
				FList[FList.Count - 1].AddRange(range);
				return;
			}
			FList.Add(TDataValidationRule.FromInfo(info, range, isBiff8, firstCell));
		}

		/// <summary>
		/// True when rule index belongs to the pass asked for: the extension list pass
		/// (isExtension) takes the rules that refer to other sheets, the plain pass the others.
		/// </summary>
		internal bool AskForDate(int index, bool isExtension)
		{
			return FList[index].NeedsExtension() == isExtension;
		}

		/// <summary>
		/// Number of rules saved in the given pass.
		/// </summary>
		internal int AwaitAwait(bool isExtension)
		{
			int result = 0;
			for (int i = 0; i < FList.Count; i++)
			{
				if (AskForDate(i, isExtension)) result++;
			}
			return result;
		}

		/// <summary>
		/// True when some rule has to go in the extension list.
		/// </summary>
		internal bool ConfigureJoin()
		{
			return AwaitAwait(true) > 0;
		}

		internal TDataValidationInfo NodeToEnd(int index, TCellList cells, bool showRelatives, FermionTerm options)
		{
			return FList[index].GetInfo(cells, showRelatives, options);
		}

		/// <summary>
		/// The ranges of rule index; with ignoreEmpty, an empty rule gives null.
		/// </summary>
		internal TXlsCellRange[] CancelAsync(int index, bool ignoreEmpty)
		{
			TXlsCellRange[] result = FList[index].GetRanges();
			if (ignoreEmpty && result.Length == 0) return null;
			return result;
		}


		#region Cells inserted, deleted or moved
		/// <summary>
		/// Range (0 based) is inserted rowCount times down and colCount times across at (destRow, destCol), and copied
		/// there as copyMode says: every rule moves with the inserted cells, and its ranges inside range are copied into
		/// the new cells.
		/// </summary>
		internal void InsertAndCopy(TXlsCellRange range, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, TCopyContext builder)
		{
			foreach (TDataValidationRule rule in FList) rule.InsertAndCopy(range, destRow, destCol, rowCount, colCount, copyMode, insertMode, builder);
		}

		/// <summary>
		/// Range (0 based) is deleted rowCount times down and colCount times across: the rules move up or left, and a
		/// rule left with no range is removed.
		/// </summary>
		internal void Delete(TXlsCellRange range, int rowCount, int colCount, TCopyContext builder)
		{
			for (int i = FList.Count - 1; i >= 0; i--)
			{
				FList[i].Shift(range, -rowCount, -colCount, builder);
				if (FList[i].GetRanges().Length == 0) FList.RemoveAt(i);
			}
		}

		/// <summary>
		/// Range (0 based) moves so that its top left cell lands on (destRow, destCol): the ranges inside it move with it.
		/// </summary>
		internal void Move(TXlsCellRange range, int destRow, int destCol, TCopyContext builder)
		{
			for (int i = FList.Count - 1; i >= 0; i--)
			{
				FList[i].Move(range, destRow, destCol, builder);
				if (FList[i].GetRanges().Length == 0) FList.RemoveAt(i);
			}
		}

		/// <summary>
		/// Cells were inserted (positive counts) or deleted (negative counts) on another sheet: the formulas that refer to
		/// them follow.
		/// </summary>
		internal void ShiftOnOtherSheet(TXlsCellRange range, int rowCount, int colCount, TCopyContext builder)
		{
			foreach (TDataValidationRule rule in FList) rule.ShiftOnOtherSheet(range, rowCount, colCount, builder);
		}

		/// <summary>
		/// Range of another sheet moved to (destRow, destCol): the formulas that refer to it follow.
		/// </summary>
		internal void MoveOnOtherSheet(TXlsCellRange range, int destRow, int destCol, TCopyContext builder)
		{
			foreach (TDataValidationRule rule in FList) rule.MoveOnOtherSheet(range, destRow, destCol, builder);
		}
		#endregion

		#region Save as xls
		/// <summary>
		/// The number of DV records the rules give for the ranges inside range (0-based), or for
		/// all ranges when range is null.
		/// </summary>
		private int XlsRecordCount(TXlsCellRange range)
		{
			int result = 0;
			foreach (TDataValidationRule rule in FList) result += rule.XlsRecordCount(range);
			return result;
		}

		/// <summary>
		/// The size of the records <see cref="WriteXls"/> writes.
		/// </summary>
		internal long XlsSize(TWorkbookGlobals globals, TXlsCellRange range)
		{
			if (XlsRecordCount(range) == 0) return 0;
			long result = 4 + 18;
			foreach (TDataValidationRule rule in FList) result += rule.XlsSize(globals, range);
			return result;
		}

		/// <summary>
		/// Writes the DVAL record (0x1B2: the flags <see cref="AddChange"/> reads, the window
		/// position, no drop-down object and the number of DV records), then the DV records of
		/// the rules, for the ranges inside range (0-based), or for all when range is null.
		/// Nothing is written when no rule has a range there.
		/// </summary>
		internal void WriteXls(IXlsStreamWriter writer, TSaveData data, TXlsCellRange range)
		{
			int records = XlsRecordCount(range);
			if (records == 0) return;
			writer.MakeVariable(434, 18);
			writer.ExpandNodes((ushort)(pea58d36b7325437d9f013f3723a1f18d ? 1 : 0));
			writer.AddToTextView(l0803d05b283f4b6bb5f7ad090b9316b7);
			writer.AddToTextView(j6b9a25d2bf4549c586ea2f8af8740210);
			writer.AddToTextView(-1);
			writer.AddToTextView(records);
			foreach (TDataValidationRule rule in FList) rule.WriteXls(writer, data, range);
		}
		#endregion
	}
}
