/*
 * Holds a list of AlwaysTrue collections and fans cell-range operations out to them. EvenHourDate,
 * TestMapReduce and WriteBlock call FindParents, ForAllSettings and TestOfTypeB on each non-null
 * collection in index order, and each collection then reaches every item inside it. LastCheckpoint
 * exposes the live list itself, so callers add and remove collections through it.
 */
using System.Collections.Generic;
using FlexCel.Core;


using System.Runtime.CompilerServices;


namespace FlexCel.XlsAdapter
{
    internal class SeqReadResult<K, T> where K : MockSmtpClient where T : AlwaysTrue<K>
    {
        private List<T> FItems;

        internal SeqReadResult()
        {
            FItems = new List<T>();
        }

        internal List<T> LastCheckpoint
        {
            get
            {
                return FItems;
            }
        }

        internal void EvenHourDate(TXlsCellRange cellRange, int rowCount, int colCount, ControlColor copyData)
        {
            for (int i = 0; i < LastCheckpoint.Count; i++)
            {
                T item = LastCheckpoint[i];
                if (item != null)
                {
                    item.FindParents(cellRange, rowCount, colCount, copyData);
                }
            }
        }

        internal void TestMapReduce(TXlsCellRange cellRange, int rowCount, int colCount, ControlColor copyData)
        {
            for (int i = 0; i < LastCheckpoint.Count; i++)
            {
                T item = LastCheckpoint[i];
                if (item != null)
                {
                    item.ForAllSettings(cellRange, rowCount, colCount, copyData);
                }
            }
        }

        /// <summary>
        /// Empty in this class; subclasses may override it.
        /// </summary>
        internal virtual void IsIPv6Loopback(SeqReadResult<K, T> source, StringSeq loader)
        {
        }

        internal void WriteBlock(int row, int col, CapturedKind info)
        {
            for (int i = 0; i < LastCheckpoint.Count; i++)
            {
                T item = LastCheckpoint[i];
                if (item != null)
                {
                    item.TestOfTypeB(row, col, info);
                }
            }
        }
    }
}
