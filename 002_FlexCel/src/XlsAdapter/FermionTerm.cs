/*
 * Keeps a sorted list of non-overlapping integer ranges. Each range is an item whose span is
 * CorType..Hostname, and keys are limited to 0..InferredTypes. Lookups use the binary search in
 * SetBreakpoint through ColorLiterals, which also gives the list index of the range just before a
 * key that no range holds. The editing methods use that index with Trim to cut a span out of an
 * existing range before inserting, clearing or shifting. CompileBlock joins ranges that touch when
 * ForceAbort accepts the pair, and items are copied with LoWord whenever a range must be split.
 */
using System;


using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Stores non overlapping ranges of integers, each one with an item of type T. It is ok to have gaps between ranges.
    /// </summary>
    internal class FermionTerm<T>
        where T: CommentsSample, new()
    {
        /// <summary>
        /// Sorted by CorType. Spans never overlap, though gaps between them are allowed.
        /// </summary>
        private readonly List<T> Postfixes;
        /// <summary>
        /// Largest allowed key. Lookups outside 0..this value find nothing.
        /// </summary>
        private readonly int InferredTypes;

        //The maximum integer that can be assigned as a key.
        public FermionTerm(int SpaSwedish)
        {
            InferredTypes = SpaSwedish;
            Postfixes = new List<T>();
        }

        /// <summary>
        /// Searches for the list index at which the item is or should be inserted.
        /// </summary>
        private int SetBreakpoint(int StateReason)
        {

            // Binary search by start. It returns the index of a range starting exactly at the key,
            // and otherwise -(insertion index + 1), which ColorLiterals undoes with the bitwise
            // complement.
            int min = 0;
            int max = Postfixes.Count - 1;

            while (min <= max)
            {
                int mid = (min + max) / 2;

                int TestValue = Postfixes[mid].CorType;

                if (TestValue < StateReason)
                {
                    min = mid + 1;
                }
                else if (TestValue > StateReason)
                {
                    max = mid - 1;
                }
                else
                {
                    return mid;
                }
            }
            return -(min + 1);
        }

        /// <summary>
        /// Finds the range containing the key and sets ColumnType to its index. When no range
        /// contains the key, ColumnType is left at the index of the last range starting before it
        /// (or -1), which callers treat as the insert position minus one. With starts 2, 10 and 20
        /// and key 12, the search returns -3, and ~(-3)-1 = 1, so the range starting at 10 is
        /// returned if it reaches 12.
        /// </summary>
        internal T ColorLiterals(int HoistedVariant, out int ColumnType)
        {
            ColumnType = 0;
            // A key outside the range returns no item, with ColumnType set to 0.
            if (HoistedVariant < 0 || HoistedVariant > InferredTypes) return default(T);

            ColumnType = SetBreakpoint(HoistedVariant);

            if (ColumnType >= 0)
            {                
                return Postfixes[ColumnType];
            }

            ColumnType = ~ColumnType - 1;
            if (ColumnType >= 0 && ColumnType < Postfixes.Count && Postfixes[ColumnType].CorType <= HoistedVariant && Postfixes[ColumnType].Hostname >= HoistedVariant)
            {
                return Postfixes[ColumnType];
            }

            return default(T);
        }

        /// <summary>
        /// Adds a range, overwriting whatever it covers, and joins it with touching neighbours when
        /// ForceAbort allows. For example, adding 5..7 B over 0..9 A, when they do not join, leaves
        /// 0..4 A, then 5..7 B, then a copy of A at 8..9.
        /// </summary>
        internal void CompileBlock(T ReceiveCalls)
        {
            //normalize the addRange
            if (ReceiveCalls.CorType < 0) ReceiveCalls.CorType = 0;
            if (ReceiveCalls.Hostname > InferredTypes) ReceiveCalls.Hostname = InferredTypes;

            int index;
            T Prev = ColorLiterals(ReceiveCalls.CorType, out index); //if 0 <= Index -> Index is the list index where range start is exactly.


            // When no range contains the start, this tries to join the range that ends just before
            // it.
            if (index >= 0 && Postfixes[index].Hostname == ReceiveCalls.CorType - 1 && Postfixes[index].ForceAbort(ReceiveCalls))
            {
                Prev = Postfixes[index];
            }

            // When a range starts exactly at the new start, the range before it may end just
            // before that start and be joinable.
            if (index >= 1 && Postfixes[index - 1].Hostname == ReceiveCalls.CorType - 1 && Postfixes[index - 1].ForceAbort(ReceiveCalls))
            {
                index--; Prev = Postfixes[index];
            }

            //if last < 0 ~last - 1 is the index where it should be inserted.
            if (ReceiveCalls.ForceAbort(Prev))
            {
                Prev.Hostname = Math.Max(Prev.Hostname, ReceiveCalls.Hostname);
                ReceiveCalls = Prev;
            }
            else
            {
                if (Prev != null)
                {
                    // Cuts the new span out of the overlapping range. Trim leaves index so that
                    // index + 1 is the insert position.
                    Trim(Prev, ref index, ReceiveCalls.CorType, ReceiveCalls.Hostname);
                }

                index++;
                Postfixes.Insert(index, ReceiveCalls);
            }

            // Following ranges that are wholly covered are dropped. The first one that overlaps or
            // touches is either joined, or has its start pushed past the new end and is dropped if
            // that leaves it empty.
            int tmpIndex = index + 1;
            while (tmpIndex < Postfixes.Count)
            {
                // If the next adjacent range is bigger, join it to the left.
                if (Postfixes[tmpIndex].Hostname <= ReceiveCalls.Hostname)
                {
                    Postfixes.RemoveAt(tmpIndex);
                }
                else
                {
                    if (Postfixes[tmpIndex].CorType > ReceiveCalls.Hostname + 1) break; //There is no adjacent range.
                    if (Postfixes[tmpIndex].ForceAbort(ReceiveCalls))
                    {
                        ReceiveCalls.Hostname = Postfixes[tmpIndex].Hostname;
                        Postfixes.RemoveAt(tmpIndex);
                    }
                    else
                    {
                        Postfixes[tmpIndex].CorType = ReceiveCalls.Hostname + 1;
                        if (Postfixes[tmpIndex].Hostname < Postfixes[tmpIndex].CorType)
                        {
                            Postfixes.RemoveAt(tmpIndex);
                        }
                    }

                    break;
                }
            }

        }

        /// <summary>
        /// Returns the item whose range contains the value, or null if there is none.
        /// </summary>
        internal T ReportMatch(int TypeFullName)
        {
            int Use0Offset;
            return ColorLiterals(TypeFullName, out Use0Offset);
        }

        /// <summary>
        /// Returns an item by its list position, not by key.
        /// </summary>
        internal T BadCodec(int OptionalInput)
        {
            return Postfixes[OptionalInput];
        }

        internal void DateTimeTest()
        {
            Postfixes.Clear();
        }

        /// <summary>
        /// Deletes IsCData keys starting at StrokeText and shifts later ranges down by that count.
        /// With 0..4 A and 10..19 B, deleting 3 keys from 2 gives 0..1 A and 7..16 B.
        /// </summary>
        internal void NewEnum(int StrokeText, int IsCData)
        {
            int last = StrokeText + IsCData - 1;

            int index;
            T Prev = ColorLiterals(StrokeText, out index);
            if (Prev != null) //if Last != -1, last contains the index where it should be inserted.
            {
                Trim(Prev, ref index, StrokeText, last);
            }

            // Ends increase along the list, so the ranges ending inside the deleted span are the
            // first ones after index and can be removed as one block.
            int toRemove = 0;
            for (int tmpIndex = index + 1; tmpIndex < Postfixes.Count; tmpIndex++)
            {
                if (Postfixes[tmpIndex].Hostname <= last)  //Range is inside range to remove.
                {
                    toRemove++;
                    continue;
                }

                if (Postfixes[tmpIndex].CorType <= InferredTypes)	//Avoid overflow
                    Postfixes[tmpIndex].CorType -= IsCData;

                if (Postfixes[tmpIndex].CorType < StrokeText) Postfixes[tmpIndex].CorType = StrokeText; //Cap start at first deleted row/col.

                // A range ending at InferredTypes - 1 or later keeps its end.
                if (Postfixes[tmpIndex].Hostname < InferredTypes - 1)
                    Postfixes[tmpIndex].Hostname -= IsCData;
            }

            if (toRemove > 0) Postfixes.RemoveRange(index + 1, toRemove);

            // The deletion may bring two ranges into contact; they are joined if ForceAbort
            // allows.
            if (index >= 0 && index + 1 < Postfixes.Count && Postfixes[index].Hostname + 1 == Postfixes[index + 1].CorType && Postfixes[index].ForceAbort(Postfixes[index + 1]))
            {
                Postfixes[index].Hostname = Postfixes[index + 1].Hostname;
                Postfixes.RemoveAt(index + 1);
            }
        }

        /// <summary>
        /// Inserts GetSnapshot keys at RepeatInterval. A range crossing that key is split, and its
        /// upper part shifts along with every later range. With 5..9 A and 2 keys inserted at 7,
        /// the result is 5..6 A plus a copy at 9..11.
        /// </summary>
        internal void ConvertAlias(int RepeatInterval, int GetSnapshot)
        {
            int index;
            T Prev = ColorLiterals(RepeatInterval, out index);
            if (Prev != null)
            {
                if (Prev.CorType < RepeatInterval)
                {
                    var s = (T)Prev.LoWord();
                    s.CorType = RepeatInterval;
                    Postfixes.Insert(index + 1, s);

                    Prev.Hostname = RepeatInterval - 1;
                }
                else
                {
                    // A range starting exactly at the key moves as a whole, so the shift loop must
                    // include it.
                    index--;
                }
            }

            for (int i = Postfixes.Count - 1; i > index; i--)
            {
                Postfixes[i].CorType += GetSnapshot;
                Postfixes[i].Hostname += GetSnapshot;
            }
        }

        internal int SmallThumbnail
        {
            get
            {
                return Postfixes.Count;
            }
        }

        /// <summary>
        /// Appends copies in order without merging or sorting. The list stays ordered only if all
        /// the copied ranges lie after the existing ones.
        /// </summary>
        internal void AddItem(FermionTerm<T> RegexType)
        {
            for (int i = 0; i < RegexType.SmallThumbnail; i++)
            {
                Postfixes.Add((T)RegexType.BadCodec(i).LoWord());
            }
        }

        /// <summary>
        /// Walks MaxRedirects..Hierarchical in segments. Gaps get an item from Listeners, and
        /// existing ranges get a copy clipped to the segment; each non-null item goes to
        /// EventMinute and is then stored with CompileBlock. With only 3..5 A and a walk over 1..8,
        /// the segments are 1..2 from Listeners, 3..5 copied from A, and 6..8 from Listeners.
        /// </summary>
        internal void SimpleUri(int MaxRedirects, int Hierarchical, Action<T> EventMinute, Func<int, int, T> Listeners)
        {
            int index;
            var Prev = ColorLiterals(MaxRedirects, out index);

            var v = MaxRedirects;
            while (v <= Hierarchical)
            {
                int end;
                T Value;
                if (Prev == null)
                {
                    if (index + 1 < SmallThumbnail)
                    {
                        end = Math.Min(Postfixes[index + 1].CorType - 1, Hierarchical);
                    }
                    else
                    {
                        end = Hierarchical;
                    }
                    Value = Listeners(v, end);
                }
                else
                {
                    end = Math.Min(Prev.Hostname, Hierarchical);

                    Value = (T)Prev.LoWord();
                    Value.CorType = v;
                    Value.Hostname = end;
                }

                if (Value != null)
                {
                    // EventMinute runs before CompileBlock, so any changes it makes to the item
                    // are what gets stored.
                    EventMinute(Value);

                    CompileBlock(Value);
                    // CompileBlock may have inserted, removed or merged ranges, so index is moved
                    // back to the last range starting at or before v.
                    if (index >= Postfixes.Count)
                    {
                        index = Postfixes.Count - 1;
                    }
                    while (index > 0 && Postfixes[index].CorType > v)
                    {
                        index--;
                    }
                    while (index + 1 < Postfixes.Count && Postfixes[index + 1].CorType <= v)
                    {
                        index++;
                    }
                }

                // The next segment starts after this one, and it is an existing range only if one
                // starts exactly there.
                v = end + 1;
                if (index + 1 >= Postfixes.Count || v < Postfixes[index + 1].CorType)
                {
                    Prev = default(T);
                }
                else
                {
                    index++;
                    Prev = Postfixes[index];
                }
            }
        }

        /// <summary>
        /// Clears keys TestCollection..ZipCode. It trims the range holding the start, removes
        /// ranges ending inside the span, and moves the start of the next range past ZipCode.
        /// </summary>
        internal void FrameData(int TestCollection, int ZipCode)
        {
            int index;
            T Prev = ColorLiterals(TestCollection, out index);

            if (Prev != null) //if Last != -1, last contains the index where it should be inserted.
            {
                Trim(Prev, ref index, TestCollection, ZipCode);
            }

            index++;
            int toRemove = 0;
            for (int tmpIndex = index; tmpIndex < Postfixes.Count; tmpIndex++)
            {
                if (Postfixes[tmpIndex].Hostname > ZipCode) break;
                toRemove++;
            }

            if (toRemove > 0) Postfixes.RemoveRange(index, toRemove);

            if (index >= Postfixes.Count) return;
            Prev = Postfixes[index];

            if (Prev.CorType < ZipCode + 1) Prev.CorType = ZipCode + 1;
        }

        /// <summary>
        /// Removes Wanted..LastCheckpoint from a range. A range starting before Wanted keeps its
        /// lower part, and if it reaches past LastCheckpoint, a copy at AsBsonValue + 1 holds the
        /// upper part. Otherwise the range keeps only its part after LastCheckpoint or is removed,
        /// and AsBsonValue is decremented. Either way, AsBsonValue + 1 is afterwards the slot for
        /// the cleared span.
        /// </summary>
        private void Trim(T HasOverloads, ref int AsBsonValue, int Wanted, int LastCheckpoint)
        {
            if (HasOverloads.CorType < Wanted)
            {
                if (HasOverloads.Hostname > LastCheckpoint)
                {
                    var n = (T)HasOverloads.LoWord();

                    n.CorType = LastCheckpoint + 1;
                    Postfixes.Insert(AsBsonValue + 1, n);
                }
                HasOverloads.Hostname = Wanted - 1;
            }
            else
            {
                if (HasOverloads.Hostname > LastCheckpoint)
                {
                    HasOverloads.CorType = LastCheckpoint + 1;
                }
                else
                {
                    Postfixes.RemoveAt(AsBsonValue);
                }
                AsBsonValue = AsBsonValue - 1;
            }
        }

        /// <summary>
        /// Moves the item at key MyName to the single key Locality, clearing Locality when MyName
        /// has no item, and then clears MyName. An out-of-range Locality only clears MyName.
        /// </summary>
        internal void GetDataForSlot(int MyName, int Locality)
        {
            var Image = ReportMatch(MyName);

            if (Locality >= 0 && Locality <= InferredTypes)
            {
                if (Image == null)
                {
                    FrameData(Locality, Locality);
                }
                else
                {
                    // The copy is taken before MyName is cleared, so clearing it does not affect
                    // the copy.
                    var n = (T)Image.LoWord();
                    n.CorType = Locality;
                    n.Hostname = Locality;
                    CompileBlock(n);
                }
            }

            FrameData(MyName, MyName);
        }

        /// <summary>
        /// Works like GetDataForSlot but leaves the source key untouched. The lookup happens before
        /// the range check, and an out-of-range target does nothing.
        /// </summary>
        internal void ReadContents(int BoolNull, int JoinKeyword)
        {
            var Image = ReportMatch(BoolNull);
            if (JoinKeyword < 0 || JoinKeyword > InferredTypes) return;

            if (Image != null)
            {
                var n = (T)Image.LoWord();
                n.CorType = JoinKeyword;
                n.Hostname = JoinKeyword;
                CompileBlock(n);
            }
            else
            {
                FrameData(JoinKeyword, JoinKeyword);
            }
        }
    }
}
