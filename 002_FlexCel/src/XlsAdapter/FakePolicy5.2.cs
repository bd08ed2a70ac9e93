/*
 * Generic list of records that also carries a change marker. Adding, inserting, replacing,
 * removing, clearing and the three range-forwarding methods each set LoopUntil to 1, and this
 * class never clears it. Saving and size measurement branch the same way, taking the whole list
 * when the range is null and per-range item methods otherwise, so GenerateTime and CreateChannel
 * stay paired. The remaining methods forward cell-range operations to each item in index order.
 */
using System.Collections.Generic;
using FlexCel.Core;




namespace FlexCel.XlsAdapter
{
    internal class FakePolicy5<T> where T : AdHocHandler
    {
        protected List<T> ColEnd;
        internal int LoopUntil;

        internal FakePolicy5()
        {
            ColEnd = new List<T>();
        }

        internal void PrintNode(T item)
        {
            LoopUntil = 1;
            ColEnd.Add(item);
        }

        internal void Calculate(int index, T item)
        {
            LoopUntil = 1;
            ColEnd.Insert(index, item);
        }

        protected void GetCollection(T item, int index)
        {
            ColEnd[index] = item;
            LoopUntil = 1;
        }

        internal T this[int index]
        {
            get
            {
                return ColEnd[index];
            }
            set
            {
                GetCollection(value, index);
            }
        }

        internal int MinimumItems
        {
            get
            {
                return ColEnd.Count;
            }
        }

        internal void WriteEntity()
        {
            LoopUntil = 1;
            ColEnd.Clear();
        }

        internal void CreateTwo(int index)
        {
            LoopUntil = 1;
            ColEnd.RemoveAt(index);
        }

        /// <summary>
        /// Appends a copy of each item of source, made by AdHocHandler.WriteInt32 with copyData.
        /// Copying a collection onto itself is rejected as an internal error, because PrintNode
        /// would grow the very list whose count bounds the loop, so the loop would not end.
        /// </summary>
        internal void UpdateCurrent(FakePolicy5<T> source, ControlColor copyData)
        {
            if (source.ColEnd == ColEnd)
            {
                SparkleGit.ImplicitGrant(XlsErr.ErrInternal);
            }
            LoopUntil = 1;
            for (int i = 0; i < source.MinimumItems; i++)
            {
                PrintNode((T)AdHocHandler.WriteInt32(source[i], copyData));
            }
        }

        /// <summary>
        /// A null range saves every item through ReadChars; a range is passed to each item's
        /// TestEndArray instead.
        /// </summary>
        internal void GenerateTime(WithType writer, ComplexItem saveData, TXlsCellRange range)
        {
            if (range == null)
            {
                SaveAll(writer, saveData);
                return;
            }
            SaveRange(writer, saveData, range);
        }

        private void SaveAll(WithType writer, ComplexItem saveData)
        {
            int count = MinimumItems;
            for (int i = 0; i < count; i++)
            {
                this[i].ReadChars(writer, saveData);
            }
        }

        private void SaveRange(WithType writer, ComplexItem saveData, TXlsCellRange range)
        {
            int count = MinimumItems;
            for (int i = 0; i < count; i++)
            {
                this[i].TestEndArray(writer, saveData, range);
            }
        }

        /// <summary>
        /// Size counterpart of GenerateTime: sums Logical3 over all items for a null range,
        /// otherwise IsTableChain(range), so it must branch the same way as the save path.
        /// </summary>
        internal long CreateChannel(TXlsCellRange range)
        {
            if (range == null)
            {
                return TotalSize();
            }
            return TotalRangeSize(range);
        }

        private long TotalSize()
        {
            long result = 0;
            int count = MinimumItems;
            for (int i = 0; i < count; i++)
            {
                result += this[i].Logical3();
            }
            return result;
        }

        private long TotalRangeSize(TXlsCellRange range)
        {
            long result = 0;
            int count = MinimumItems;
            for (int i = 0; i < count; i++)
            {
                result += this[i].IsTableChain(range);
            }
            return result;
        }

        /// <summary>
        /// ThisParameter, CombineRights and AsUseSetting mark the list changed before forwarding,
        /// even when it is empty.
        /// </summary>
        internal void ThisParameter(TXlsCellRange sourceRange, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, ControlColor copyData)
        {
            LoopUntil = 1;
            int count = MinimumItems;
            for (int i = 0; i < count; i++)
            {
                this[i].WriteToBuffer(sourceRange, destRow, destCol, rowCount, colCount, copyMode, insertMode, copyData);
            }
        }

        internal void CombineRights(TXlsCellRange cellRange, int rowCount, int colCount, ControlColor copyData)
        {
            LoopUntil = 1;
            int count = MinimumItems;
            for (int i = 0; i < count; i++)
            {
                this[i].AssertPaused(cellRange, rowCount, colCount, copyData);
            }
        }

        internal void AsUseSetting(TXlsCellRange cellRange, int newRow, int newCol, ControlColor copyData)
        {
            LoopUntil = 1;
            int count = MinimumItems;
            for (int i = 0; i < count; i++)
            {
                this[i].GetCorrectPath(cellRange, newRow, newCol, copyData);
            }
        }

        /// <summary>
        /// Unlike the other forwarders, UpdateValue leaves LoopUntil untouched.
        /// </summary>
        internal void UpdateValue(CapturedKind info)
        {
            int count = MinimumItems;
            for (int i = 0; i < count; i++)
            {
                this[i].NotJson(info);
            }
        }
    }
}
