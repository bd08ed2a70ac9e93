/*
 * Wraps a List<T> with two flags: TState turns true after RemoveApiKey sorts with the StringCache
 * comparer and is set back to false only by AssignSeats, while Consumer turns true on every change
 * and nothing here clears it. TestEmpty and GetWindowTitle pass the same range, counts and
 * EpochRecordDto to each item in index order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ThingTwo<T>
        where T: ListDependency
    {
        protected List<T> RecurSym;
        protected IComparer<T> StringCache;
        protected bool TState;
        protected bool Consumer;

        internal ThingTwo()
        {
            TState = false;
            RecurSym = new List<T>();
        }

        internal void AssignSeats(T item)
        {
            RecurSym.Add(item);
            TState = false;
            Consumer = true;
        }

        internal void MoreSpecific(int index, T item)
        {
            RecurSym.Insert(index, item);
            Consumer = true;
        }

        protected void GetGacPath(T value, int index)
        {
            RecurSym[index] = value;
            Consumer = true;
        }

        /// <summary>
        /// Both accessors throw for an index outside 0 to BlockStack - 1, as List does; writing
        /// goes through GetGacPath so a replacement also sets Consumer.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        internal T this[int index]
        {
            get { return RecurSym[index]; }
            set { GetGacPath(value, index); }
        }

        internal int BlockStack
        {
            get { return RecurSym.Count; }
        }

        internal void TestEmpty(TXlsCellRange combinedRange, int rowCount, int colCount, EpochRecordDto db, bool option)
        {
            for (int i = 0; i < BlockStack; i++)
            {
                T item = this[i];
                item.GetFloatValue(combinedRange, rowCount, colCount, db, option);
            }
        }

        internal void GetWindowTitle(TXlsCellRange combinedRange, int rowCount, int colCount, EpochRecordDto db)
        {
            for (int i = 0; i < BlockStack; i++)
            {
                T item = this[i];
                item.ReadMetadata(combinedRange, rowCount, colCount, db);
            }
        }

        internal void RemoveApiKey()
        {
            // List.Sort with a null comparer falls back to the default comparison of T.
            RecurSym.Sort(StringCache);

            TState = true;
            Consumer = true;
        }

        internal void OpenMethod(int index)
        {
            RecurSym.RemoveAt(index);
            Consumer = true;
        }

        /// <summary>
        /// Consumer is set even when target is not in the list and nothing is removed.
        /// </summary>
        internal void FieldAttr(T target)
        {
            // Like the other mutators, removal by value sets Consumer.
            RecurSym.Remove(target);
            Consumer = true;
        }

    }

}
