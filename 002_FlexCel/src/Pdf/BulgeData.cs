/*
 * Carries five unsigned values fixed by the constructor and orders instances by the second one,
 * Executes, so collections of them can be sorted.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class BulgeData : IComparable
    {
        #region Variables

        internal uint ExternalIpJson;
        internal uint Executes;
        internal uint SizeOfData;
        internal uint ExitCode;
        internal uint Committed;
        #endregion

        #region Constructors
        internal BulgeData(uint NextChar, uint TableEndpoint, uint IndexCounters, uint TextLines, uint MetadataType)
        {
            ExternalIpJson = NextChar;
            Executes = TableEndpoint;
            SizeOfData = IndexCounters;
            ExitCode = TextLines;
            Committed = MetadataType;
        }


        #endregion

        #region IComparable Members

        /// <summary>
        /// The other fields are ignored, so equal Executes compare as 0. A null or non-BulgeData
        /// argument gives -1, which places this instance first. Executes 5 against 9 yields a
        /// negative result.
        /// </summary>
        public int CompareTo(object PopReceipt)
        {
            BulgeData t2 = PopReceipt as BulgeData;
            if (t2 == null) return -1;

            return Executes.CompareTo(t2.Executes);
        }

        #endregion
    }
}
