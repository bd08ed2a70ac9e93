/*
 * Keeps a list of T records with two flags. TheInput is set by adds, inserts, replacements, sorts
 * and successful removals. RunOnce is set by AfterMap, which sorts with StringField3, and cleared
 * by SendPut. PauseAll and SendAsync pass the same cell range and counts to each record, from
 * first to last.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Contains a collection of objects sorted alphabetically.
    /// This class is thread safe for multiple threads only reading. It is not thread safe if we are writing.
    /// </summary>
    internal class TypeCast<T> where T: ShortParser
    {

		#region Properties

        protected List<T> CallSetter;
        /// <summary>
        /// Used by AfterMap; List.Sort falls back to the default comparer of T when this is null.
        /// </summary>
        protected IComparer<T> StringField3;
        protected bool RunOnce;
        /// <summary>
        /// Set by every change.
        /// </summary>
        protected bool TheInput;

        internal TypeCast()
        {
            RunOnce = false;
            CallSetter = new List<T>();
        }

        internal void SendPut(T item)
        {
            CallSetter.Add(item);
            RunOnce = false;
            TheInput = true;
        }

        internal void TestTrueTrue(int index, T item)
        {
            // Inserting does not clear RunOnce.
            CallSetter.Insert(index, item);
            TheInput = true;
        }

        protected void Test1Chunk(T item, int index)
        {
            CallSetter[index] = item;
            TheInput = true;
        }

        internal T this[int index]
        {

            get
            {
                return CallSetter[index];
            }

            set
            {
                Test1Chunk(value, index);
            }
        }

        internal int IsExpired
        {
            get { return CallSetter.Count; }
        }
		#endregion

        #region Range Methods
        internal void PauseAll(TXlsCellRange range, int rowCount, int colCount, ControlColor info, bool flag)

        {
            for (int i = 0; i < IsExpired; i++)
            {
                T tmpRec = this[i];
                tmpRec.BeforeInstall(range, rowCount, colCount, info, flag);
            }
        }

        internal void SendAsync(TXlsCellRange range, int rowCount, int colCount, ControlColor info)
        {
            for (int i = 0; i < IsExpired; i++)
            {
                T tmpRec = this[i];
                tmpRec.HighlightUpTo(range, rowCount, colCount, info);
            }
        }

        #endregion

        #region Protected methods
        internal void AfterMap()
        {
            CallSetter.Sort(StringField3);
            RunOnce = true;
            TheInput = true;
        }

        internal void FromServiceXml(int index)
        {
            CallSetter.RemoveAt(index);
            TheInput = true;
        }

        internal void ReplaceChar2(T item)
        {
            // TheInput is set only when item was found and removed.
            if (CallSetter.Remove(item)) TheInput = true;
        }

       

		#endregion

    }
}
