/*
 * Keeps one shared instance of each distinct string, with or without formatting runs. Loading
 * fills two structures: UserStringHeap maps every string to its single instance, and
 * ContainerStack lists instances in file order so that OnNameChanged can resolve a stored index.
 * For writing, Serialize returns the stored instance and marks each request through Concatenate,
 * and PutBuffer drops entries whose lb38e229b60ef46a78d006d0b283397ac count is zero or less.
 * GetSpan numbers the rest, ResolveAlias writes them followed by the bucket index from IsBranch,
 * and NameConflict2 predicts the written size without a writer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

#nullable enable

namespace FlexCel.XlsAdapter
{
	internal class TSharedStringTable
	{
        internal TKeptXmlElementList InsertLock;

        #region Variables
        /// <summary>
        /// Maps each string to itself, so a lookup with a fresh, equal TSharedString returns the
        /// instance already stored; every Add passes the same object as key and value.
        /// </summary>
        private Dictionary<TSharedString, TSharedString> UserStringHeap;
		/// <summary>
		/// Maps a file index to its instance, in file order; duplicates point at one shared
		/// instance. It is null until a block is loaded and again after GetTPForType.
		/// </summary>
		internal List<TSharedString> ContainerStack;
		#endregion

        internal TSharedStringTable()
        {
            UserStringHeap = Simplify(16);
        }

        private static Dictionary<TSharedString, TSharedString> Simplify(int capacity)
        {
            return new Dictionary<TSharedString, TSharedString>(capacity);
        }

        internal void StartBlock(DateRequest record)
        {
            // Strings start at offset 8, past the count that UniqueCount reads at offset 4.
            int position = 8;

            TXlsRecord current = record;

            // The declared count comes from the file, so it is capped by the record's own size and
            // floored at 0 before it is used as a capacity. Example: a declared 1,000,000 strings
            // in a 500-byte record gives a capacity of 500.
            int capacity = (int)Math.Max(0L, Math.Min(record.UniqueCount, (long)record.OwnDataSize));

            UserStringHeap = Simplify(capacity);
            ContainerStack =  new List<TSharedString>(capacity);

            // Runs while bytes remain in the current record or a continue record follows; the
            // TSharedString constructor advances current and position by reference, which is what
            // ends the loop.
            for (; current.NextContinue != null || position < current.OwnDataSize; )
            {
                TSharedString entry = new TSharedString(ref current, ref position);
                if (UserStringHeap.TryGetValue(entry, out TSharedString? existing))
                {
                    // A repeated string keeps its own index but shares the first instance, so uses
                    // through either index add to one entry.
                    ContainerStack.Add(existing);
                }
                else
                {
					UserStringHeap.Add(entry, entry);
					ContainerStack.Add(entry);
                }
            }
        }

        internal void TestBsonSymbol(TXlsxRichStringReader match)
		{
            // Reading xlsx strings one at a time creates the list on first use; UserStringHeap is
            // not reset here, so strings already in it are reused.
            if (ContainerStack == null)
            {
                ContainerStack = new List<TSharedString>();
            }
            TSharedString entry = new TSharedString(match.LoRange, match.HtmlRe, false);
            if (UserStringHeap.TryGetValue(entry, out TSharedString? existing))
            {
                ContainerStack.Add(existing);
            }
            else
            {
                ContainerStack.Add(entry);
                UserStringHeap.Add(entry, entry);
            }
        }

        internal void GetTPForType()
        {
            // After this, every OnNameChanged call reports an invalid file until StartBlock or
            // TestBsonSymbol creates a list again.
            ContainerStack = null;
        }

        internal static TSharedString MultipleDots(TSharedStringTable stringTable, IFlexCelFontList fontList, object value)
		{
			TRichString? richString = value as TRichString;
			// A rich string with no runs is stored as plain text, so it matches the same
			// unformatted string.
			if (richString != null && richString.RTFRunCount > 0)
			{
				return stringTable.AssertEquality(richString, fontList);
			}

			string text = FlexCel.Core.ReactiveList.ArrayToText(value);
			return stringTable.Serialize(text, ValidateResult.GetStringIndex<TRTFRun>());
		}

        internal void ResolveAlias(IXlsStreamWriter writer, TSaveData saveData)
        {
            long streamPosition = writer.yb6f990049d2e49088d77bc784cedeed5;

            // One 8227-byte buffer holds the record being built. Its first four bytes are two
            // 16-bit header values, and ImportScope appends after them, receiving the writer,
            // buffer position and stream position by reference.
            byte[] buffer = new byte[8227];
            FlexCel.Core.ByteArrayConverter.SetUInt16(buffer, 0, 252);

            bool sorted = saveData.BodyResult;

            // GetSpan must run before the write: it numbers entries through InitObj and sums the
            // totals. In unsorted mode it hands back the enumerator it used, so the loop below
            // follows the same order.
            GetSpan(sorted, out uint totalReferences, out IEnumerator<TSharedString>? enumerator, out TSharedString[] sortedEntries);
            FlexCel.Core.ByteArrayConverter.SetUInt32(buffer, 4, totalReferences);
            // Offsets 4 and 8 receive the total and the unique count, and string data starts at
            // 12.
            FlexCel.Core.ByteArrayConverter.SetUInt32(buffer, 8, UserStringHeap.Count);

            int bufferPosition = 12;
            long totalSize = 0;

            if (sorted)
            {
                foreach (TSharedString entry in sortedEntries)
                {
                    entry.ImportScope(writer, buffer, ref bufferPosition, ref streamPosition, ref totalSize);
                }
            }
            else
            {
                enumerator.Reset();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.ImportScope(writer, buffer, ref bufferPosition, ref streamPosition, ref totalSize);
                }
            }

            // Length of everything after the four-byte header; example: with no strings,
            // bufferPosition stays 12 and the length is 8.
            FlexCel.Core.ByteArrayConverter.SetUInt16(buffer, 2, bufferPosition - 4);
            // The header values are read back from the buffer as little-endian 16-bit numbers and
            // passed to MakeVariable before the body bytes.
            writer.MakeVariable((ushort)(buffer[0] + (buffer[1] << 8)), (ushort)(buffer[2] + (buffer[3] << 8)));
            writer.ResetVisited(buffer, 4, bufferPosition - 4);

            totalSize += bufferPosition;
            // The bucket index is written last, after every entry has gone through ImportScope.
            IsBranch(writer, sorted);
        }

        internal void GetSpan(bool sorted, out uint totalReferences, out IEnumerator<TSharedString>? enumerator, out TSharedString[] sortedEntries)
        {
            uint index = 0;
            totalReferences = 0;
            enumerator = null;
            sortedEntries = null;

            if (sorted)
            {
                sortedEntries = new TSharedString[UserStringHeap.Count];
                UserStringHeap.Keys.CopyTo(sortedEntries, 0);
                // Sorting uses TSharedString's own comparison; IsBranch and AddReader sort the
                // same way, so their order matches these numbers.
                Array.Sort(sortedEntries);

                foreach (TSharedString entry in sortedEntries)
                {
                    entry.InitObj = index;
                    totalReferences += (uint)entry.lb38e229b60ef46a78d006d0b283397ac;
                    index++;
                }
                return;
            }

            enumerator = UserStringHeap.Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                TSharedString entry = enumerator.Current;
                entry.InitObj = index;
                totalReferences += (uint)entry.lb38e229b60ef46a78d006d0b283397ac;
                index++;
            }
        }

        internal void IsBranch(IXlsStreamWriter writer, bool sorted)
        {
            // One index entry per bucket of strings; the bucket size is Count/128 + 1 but never
            // below 8. Example: 100 strings give size 8 and 13 buckets, and 2000 strings give size
            // 16 and 125 buckets.
            ushort bucketSize = (ushort)(UserStringHeap.Count / 128 + 1);
            if (bucketSize < 8) { bucketSize = 8; }

            int bucketCount = 0;
            if (UserStringHeap.Count == 0)
            {
                bucketCount = 0;
            }
            else
            {
                bucketCount = (UserStringHeap.Count - 1) / bucketSize + 1;
            }

            // The length is 2 bytes plus 8 per bucket; example: 13 buckets give 106.
            writer.MakeVariable(0xff, (ushort)(2 + 8 * bucketCount));

            writer.ExpandNodes(bucketSize);

            if (sorted)
            {
                TSharedString[] entries = new TSharedString[UserStringHeap.Count];
                UserStringHeap.Keys.CopyTo(entries, 0);
                Array.Sort(entries);

                // Only the first entry of each bucket is recorded.
                for (int i = 0; i < entries.Length; i += bucketSize)
                {
                    TSharedString entry = entries[i];
                    writer.SetReadRole((uint)entry.Newobj);
                    writer.AddToTextView(entry.LastFlushSize);
                }
                return;
            }

            using (IEnumerator<TSharedString> enumerator = UserStringHeap.Keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TSharedString entry = enumerator.Current;
                    writer.SetReadRole((uint)entry.Newobj);
                    writer.AddToTextView(entry.LastFlushSize);

                    // Skips the other bucketSize − 1 entries of the bucket; a short last bucket
                    // simply ends the enumeration.
                    for (int i = 0; i < bucketSize - 1; i++)
                    { if (!enumerator.MoveNext()) { break; } }
                }
            }
        }

        internal static TRTFRun[] EvaluateImage(TRichString? richString, IFlexCelFontList fontList)
        {
            if (richString == null || richString.RTFRunCount == 0)
            {
                return ValidateResult.GetStringIndex<TRTFRun>();
            }

            TRTFRun[] runs = new TRTFRun[richString.RTFRunCount];
            for (int i = 0; i < richString.RTFRunCount; i++)
            {
                runs[i].FirstChar = richString.RTFRun(i).FirstChar;
                // Fonts are re-added through fontList.AddFont, so each run carries the index that
                // list returns instead of the source string's own font index.
                runs[i].FontIndex = fontList.AddFont(richString.GetFont(richString.RTFRun(i).FontIndex));
            }
            return runs;
        }

        internal TSharedString AssertEquality(TRichString richString, IFlexCelFontList fontList)
        {
            return Serialize(richString.Value, EvaluateImage(richString, fontList));
        }

        internal TSharedString Serialize(string text, TRTFRun[] runs)
		{
            UserStringHeap ??= Simplify(16);
            TSharedString entry = new TSharedString(text, runs, false);
            // Either way Concatenate is called once on the instance that is returned, so callers
            // get the stored object and not the one just built.
            if (UserStringHeap.TryGetValue(entry, out TSharedString? existing))
            {
                entry = existing;
                entry.Concatenate();
            }
            else
            {
                entry.Concatenate();
                UserStringHeap.Add(entry, entry);
            }

            return entry;
		}

        internal void PutBuffer()
        {
            List<TSharedString> unused = new List<TSharedString>();
            // Entries are gathered first and removed afterwards, so the key collection is not
            // changed while it is being enumerated.
            foreach (TSharedString entry in UserStringHeap.Keys)
            {
                if (entry.lb38e229b60ef46a78d006d0b283397ac <= 0) { unused.Add(entry); }
            }

            for (int i = 0; i < unused.Count; i++)
            {
                UserStringHeap.Remove(unused[i]);
            }
        }

		private long BuildList()
        {
            // Uses the same bucket rule as IsBranch; the result is that record's length plus 4,
            // e.g. 106 + 4 = 110 for 100 strings and 6 for an empty table.
            int bucketSize = UserStringHeap.Count / 128 + 1;
            if (bucketSize < 8) { bucketSize = 8; }
            
            int bucketCount = 0;
            if (UserStringHeap.Count == 0)
            {
                bucketCount = 0;
            }
            else
            {
                bucketCount = ((UserStringHeap.Count - 1) / bucketSize) + 1;
            }
            return 2 + 8 * bucketCount + 4;
        }

		private long AddReader(bool sorted)
        {
            // Dry run of the ResolveAlias write with a null writer, starting from stream position
            // 0, to measure the bytes the strings take.
            long streamPosition = 0;
            byte[] buffer = new byte[8227];

            int bufferPosition = 12;
            long totalSize = 0;

            if (sorted)
            {
                TSharedString[] entries = new TSharedString[UserStringHeap.Count];
                UserStringHeap.Keys.CopyTo(entries, 0);
                Array.Sort(entries);
                foreach (TSharedString entry in entries)
                {
                    entry.ImportScope(null, buffer, ref bufferPosition, ref streamPosition, ref totalSize);
                }
            }
            else
            {
                foreach (TSharedString entry in UserStringHeap.Keys)
                {
                    entry.ImportScope(null, buffer, ref bufferPosition, ref streamPosition, ref totalSize);
                }
            }

            totalSize += bufferPosition;

            return totalSize;
        }

        internal long NameConflict2(bool sorted)
		{
			return AddReader(sorted) + BuildList();
		}

        internal int Count
        {
            get { return UserStringHeap.Count; }
        }

        /// <summary>Number of unique strings (<see cref="Count"/>), as the xlsx writer writes uniqueCount.</summary>
        internal int s42c4b15053324256b9aa4eb0b731f6c1 { get { return Count; } }

        internal TSharedString this[TSharedString key]
        {
            get
            {
                // A string missing from the table raises the Dictionary indexer's
                // KeyNotFoundException.
                return UserStringHeap[key];
            }
        }

        internal void GetHandleType(TKeptXmlElement encoder)
        {
            // InsertLock is passed by reference, so ForProperty can replace the list itself.
            TKeptXmlElementList.ForProperty(ref InsertLock, encoder);
        }

        /// <summary>
        /// Index comes from the file, so an out-of-range value (or any index when the file has no
        /// shared strings) is reported as an invalid file; each lookup counts as one use.
        /// </summary>
        internal TSharedString OnNameChanged(long index)
        {
            if (ContainerStack == null || index < 0 || index >= ContainerStack.Count) {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); }

            // Because duplicates share one instance, the use counted here lands on the entry that
            // every equal index returns.
            ContainerStack[(int)index].Concatenate();
            return ContainerStack[(int)index];
        }
    }


	#region DataClasses
	internal class DateRequest : TXlsRecord
	{
        internal DateRequest(int id, byte[] data, TContinueRecord owner)
            : base(id, data, owner)
		{
		}

        /// <summary>
        /// Read from the file as an unsigned 32-bit value; StartBlock clamps it before using it as
        /// a capacity.
        /// </summary>
        internal long UniqueCount { get { return FlexCel.Core.ByteArrayConverter.GetUInt32(RecordData, 4); } }
	}
	#endregion
}
