using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	#region Using Directives

	#endregion //Using Directives

	/// <summary>
	/// The sheet references of the workbook (the EXTERNSHEET record): each entry names an external book of
	/// <see cref="TSupBookList"/> by index and a range of its sheets (<see cref="TriggerUtils"/>). Formulas
	/// refer to the entries by position, so entries are only added at the end.
	/// </summary>
	internal class TExternSheetRecord
	{
		/// <summary>Most entries one record holds: 8220 bytes of 6-byte entries.</summary>
		private const int EntriesPerRecord = 8220 / 6;

		private readonly List<TriggerUtils> entries;

		internal TExternSheetRecord()
		{
			entries = new List<TriggerUtils>();
		}

		/// <summary>The number of entries.</summary>
		internal int baa65fe8a0d5d463cac8eb7fd1d049b5c
		{
			get { return entries.Count; }
		}

		internal TriggerUtils this[int index]
		{
			get { return entries[index]; }
		}

		/// <summary>
		/// Adds an entry at the end and returns its index.
		/// </summary>
		internal int CodeFor(TriggerUtils entry)
		{
			entries.Add(entry);
			return entries.Count - 1;
		}

		/// <summary>
		/// Reads the entries of an EXTERNSHEET record: a 2-byte count, then the book index, first and last
		/// sheet of each entry as 2-byte values, which may go on in the CONTINUE records that follow it.
		/// </summary>
		internal void AssetPaths(CheckIdWindow record)
		{
			int count = record.GenericEnum(0);
			int pos = 2;
			TXlsRecord current = record;
			byte[] entry = new byte[6];
			for (int i = 0; i < count; i++)
			{
				TContinuedRecordData.ReadAll(ref current, ref pos, entry);
				entries.Add(new TriggerUtils(System.BitConverter.ToUInt16(entry, 0), System.BitConverter.ToUInt16(entry, 2), System.BitConverter.ToUInt16(entry, 4)));
			}
		}

		/// <summary>
		/// Writes the EXTERNSHEET record, with as many CONTINUE records as the entries need; nothing when
		/// there are no entries. Only the first record holds the count.
		/// </summary>
		internal void TestDownload(IXlsStreamWriter writer, TSaveData data)
		{
			int count = entries.Count;
			if (count == 0) return;

			int lastRecord = (6 * count - 1) / 8220;
			for (int r = 0; r <= lastRecord; r++)
			{
				int n = r < lastRecord ? EntriesPerRecord : ((6 * count - 1) % 8220 + 1) / 6;
				int recordSize = n * 6;
				int recordId = 0x3C; //CONTINUE
				if (r == 0)
				{
					recordId = 0x17; //EXTERNSHEET
					recordSize += 2;
				}

				writer.MakeVariable((ushort)recordId, (ushort)recordSize);
				if (r == 0) writer.ExpandNodes(checked((ushort)count));

				int first = r * EntriesPerRecord;
				for (int i = first; i < first + n; i++)
					entries[i].TimerTick(writer, data);
			}
		}

		/// <summary>
		/// The bytes <see cref="TestDownload"/> writes: the count, a 4-byte header for each record and 6 bytes
		/// for each entry (for example 1371 entries make 2 + 2 * 4 + 8226 = 8236); 0 when there are no entries.
		/// </summary>
		internal long InitToolbar()
		{
			int count = entries.Count;
			if (count == 0) return 0;
			return 2 + ((6L * count - 1) / 8220 + 1) * 4 + 6L * count;
		}

		/// <summary>
		/// Moves the sheet indexes of the entries that refer to this workbook after <paramref name="count"/>
		/// sheets were inserted (count &gt; 0) or deleted (count &lt; 0) at <paramref name="position"/>:
		/// a deleted sheet becomes 65535 (an invalid reference) unless it is one end of a range of sheets whose other
		/// end stays (the range then shrinks), later sheets move by count. 65534 (the
		/// workbook itself) and 65535 stay as they are.
		/// </summary>
		internal void ErrorInImport(int position, int count, TSupBookList books)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				TriggerUtils entry = entries[i];
				int book = entry.FirstValue;
				if (book < 0 || book >= books.h3afd4e0c73584368a0ef42f3ce351f21 || !books[book].nca9f3a528689418c82465a9eb790985e)
					continue;

				// A range of sheets that keeps one of its ends shrinks to the sheets left; with both ends gone it is invalid.
				bool firstGone = entry.SecondValue >= position && entry.SecondValue < position - count;
				bool lastGone = entry.ThirdValue >= position && entry.ThirdValue < position - count;
				if (firstGone) entry.SecondValue = lastGone ? 65535 : position - count;
				if (lastGone) entry.ThirdValue = firstGone ? 65535 : position - 1;

				if (entry.SecondValue < 65534 && entry.SecondValue >= position) TContinuedRecordData.AdvancePosition(ref entry.SecondValue, count, 65530, XlsErr.ErrTooManySheets);
				if (entry.ThirdValue < 65534 && entry.ThirdValue >= position) TContinuedRecordData.AdvancePosition(ref entry.ThirdValue, count, 65530, XlsErr.ErrTooManySheets);
			}
		}
	}
}
