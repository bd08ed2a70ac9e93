/*
 * Keeps a list of fixed-size keyed entries, sorted lazily, and serializes up to LayoutDvorak of
 * them as one record whose id is CtorDef. Replacing an entry through the indexer marks the list
 * unsorted; ParseFloat and the write paths call PrintTokenList first, so lookups and output see
 * sorted order. RemoveAt writes either all entries or, for a range, the slice chosen by
 * StoreResult, and ParameterTest returns the matching byte size by taking the same branch.
 * Exceeding the limit is reported through SparkleGit when saveData.TraceEventType is set, and
 * traced when FlexCelTrace is enabled.
 */
using System;

using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class BsonTrie<T> : RedFunction where T : CommandHelper
    {
        /// <summary>
        /// Maximum number of entries one record may hold, taken from the constructor's maxCount.
        /// </summary>
        protected int LayoutDvorak;
        /// <summary>
        /// Record id passed to the header in WriteRecords; this class only reads it.
        /// </summary>
        protected int CtorDef;
        /// <summary>
        /// True while Layers is known to be sorted; SaveTextAs clears it and PrintTokenList sets
        /// it.
        /// </summary>
        protected bool NotIntercepted;
        protected List<T> Layers;

        public abstract void PeekUpperChar(int start, int count, int offset, bool forced);

        /// <summary>
        /// Probe entry whose DroppedDups is overwritten with the search key on each ParseFloat
        /// call; it starts as default(T).
        /// </summary>
        protected T REFVALUE = default(T);

        internal BsonTrie(int maxCount)
        {
            LayoutDvorak = maxCount;
            NotIntercepted = false;
            Layers = new List<T>();
        }

        protected void SaveTextAs(T value, int index)
        {
            Layers[index] = value;
            NotIntercepted = false;
        }

        internal T this[int index]
        {
            get
            {
                return Layers[index];
            }
            set
            {
                SaveTextAs(value, index);
            }
        }

        public CommandHelper ConvertTypeIs(int index)
        {
            return Layers[index];
        }

        public int AddKeyToIndex()
        {
            return Layers.Count;
        }

        /// <summary>
        /// Entry count capped at LayoutDvorak: with a limit of 10 and 12 entries it returns 10.
        /// </summary>
        internal int Responses
        {
            get
            {
                if (Layers.Count >= LayoutDvorak)
                {
                    return LayoutDvorak;
                }
                return Layers.Count;
            }
        }

        internal void EndSetMetadata()
        {
            Layers.Clear();
        }

        internal void PrintTokenList()
        {
            Layers.Sort();
            NotIntercepted = true;
        }

        /// <summary>
        /// Binary-searches Layers by key with the default comparer of T, sorting first if needed.
        /// index receives the match position or, on a miss, the insertion point: for keys 2, 5, 9
        /// and key 6, BinarySearch returns ~2 (that is -3), index becomes 2 and the result is
        /// false.
        /// </summary>
        internal bool ParseFloat(int key, ref int index)
        {
            if (!NotIntercepted)
            {
                PrintTokenList();
            }
            REFVALUE.DroppedDups = key;
            index = Layers.BinarySearch(0, Layers.Count, REFVALUE, null);
            bool found = index >= 0;
            if (index < 0)
            {
                index = ~index;
            }
            return found;
        }

        /// <summary>
        /// Emits nothing when count is zero. Otherwise it sorts, then writes a header with CtorDef
        /// and a body length of 2 + count * CommandHelper.CryptoKeyStore, then the count, then the
        /// raw bytes of entries start through start + count - 1.
        /// </summary>
        private void WriteRecords(WithType writer, ComplexItem saveData, int start, int count)
        {
            if (count > 0)
            {
                PrintTokenList();
                writer.IsUnresolved((ushort)CtorDef, (ushort)(2 + count * CommandHelper.CryptoKeyStore));
                writer.OnCompleted((ushort)count);
                for (int i = start; i < start + count; i++)
                {
                    writer.ClearWith(Layers[i].TestInt64RefId(), CommandHelper.CryptoKeyStore);
                }
            }
        }

        /// <summary>
        /// Subclasses choose which slice of entries belongs to the range. This default sorts and
        /// sets first to -1 but leaves count unchanged, so with the callers' zero count nothing is
        /// written and the size is 0.
        /// </summary>
        protected virtual void StoreResult(TXlsCellRange range, ref int first, ref int count)
        {
            PrintTokenList();
            first = -1;
        }

        /// <summary>
        /// Byte size of the record WriteRecords emits: zero for no entries, otherwise 6 + count *
        /// CryptoKeyStore, which is 4 more than the body length passed to IsUnresolved. With count
        /// 3 it is 6 + 3 * CryptoKeyStore.
        /// </summary>
        internal static long GetJsonPath(int count)
        {
            if (count == 0)
            {
                return 0;
            }
            return 6 + count * CommandHelper.CryptoKeyStore;
        }

        /// <summary>
        /// A null range means the whole list; ParameterTest makes the same choice, so measured and
        /// written sizes agree.
        /// </summary>
        internal void RemoveAt(WithType writer, ComplexItem saveData, TXlsCellRange range)
        {
            if (range == null)
            {
                ResetCache(writer, saveData);
                return;
            }
            AddChunk(writer, saveData, range);
        }

        internal void ResetCache(WithType writer, ComplexItem saveData)
        {
            // Overflow is checked against the uncapped count, but WriteRecords below still
            // receives Responses, which is at most LayoutDvorak.
            if (AddKeyToIndex() > LayoutDvorak)
            {
                if (saveData.TraceEventType)
                {
                    SparkleGit.ImplicitGrant(XlsErr.ErrTooManyPageBreaks);
                }
                if (FlexCelTrace.Enabled)
                {
                    FlexCelTrace.AssertHelper(new TXlsTooManyPageBreaksError(SparkleGit.GetTypeSpec(XlsErr.ErrTooManyPageBreaks), writer.DownVotes));
                }
            }
            WriteRecords(writer, saveData, 0, Responses);
        }

        internal void AddChunk(WithType writer, ComplexItem saveData, TXlsCellRange range)
        {
            int first = 0;
            int count = 0;
            StoreResult(range, ref first, ref count);
            // Here count is cut to the limit only when saveData.TraceEventType is false, while
            // GetBindings always cuts it, so the written and measured sizes match on that path.
            if (count > LayoutDvorak)
            {
                if (saveData.TraceEventType)
                {
                    SparkleGit.ImplicitGrant(XlsErr.ErrTooManyPageBreaks);
                }
                else
                {
                    count = LayoutDvorak;
                }
                if (FlexCelTrace.Enabled)
                {
                    FlexCelTrace.AssertHelper(new TXlsTooManyPageBreaksError(SparkleGit.GetTypeSpec(XlsErr.ErrTooManyPageBreaks), writer.DownVotes));
                }
            }
            WriteRecords(writer, saveData, first, count);
        }

        internal long ParameterTest(TXlsCellRange range)
        {
            if (range == null)
            {
                return VerifyMatch();
            }
            return GetBindings(range);
        }

        internal long VerifyMatch()
        {
            return GetJsonPath(Responses);
        }

        internal long GetBindings(TXlsCellRange range)
        {
            int first = 0;
            int count = 0;
            StoreResult(range, ref first, ref count);
            if (count > LayoutDvorak)
            {
                count = LayoutDvorak;
            }
            return GetJsonPath(count);
        }
    }
}
