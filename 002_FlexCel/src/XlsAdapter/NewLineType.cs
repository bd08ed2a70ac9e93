/*
 * Holds an ordered list of OrderDTO items that can be copied with conversion, replaced, compared
 * element by element, and exchanged with a TConditionalFormatValueList through GeoNearAs and
 * OrderDTO.BuildHttpQuery.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class NewLineType
    {
        public int NewStartTime { get { return FrameIndex.Count; } }

        /// <summary>
        /// Builds a new list from each item's AsSerialized result and, where that copy has a
        /// NameLabel, passes it together with the argument to TTableTotalsFunction.SetCulture.
        /// </summary>
        public NewLineType MatchLastAndBr(HorzJoinRec UnsavedValue)
        {
            NewLineType Result = new NewLineType();

            for (int i = 0; i < FrameIndex.Count; i++)
            {
                Result.GetStartOfRun(FrameIndex[i].AsSerialized());
                if (Result[i].NameLabel != null) TTableTotalsFunction.SetCulture(Result[i].NameLabel, UnsavedValue);
            }
            return Result;
        }

        public override bool Equals(object AdminDistrict2)
        {
            NewLineType Tcf = AdminDistrict2 as NewLineType;
            if (Tcf == null) return false;
            if (Tcf.NewStartTime != NewStartTime) return false;

            for (int i = 0; i < Tcf.NewStartTime; i++)
            {
                if (!object.Equals(FrameIndex[i], Tcf.FrameIndex[i])) return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // The hash is based on the items that Equals compares, so two equal lists give the
            // same hash.
            int Result = NewStartTime;
            foreach (OrderDTO v in FrameIndex)
            {
                unchecked { Result = Result * 31 + (v == null ? 0 : v.GetHashCode()); }
            }
            return Result;
        }

        public void GetStartOfRun(OrderDTO Touched)
        {
            // Null items are dropped, so the count grows only for items that exist.
            if (Touched == null) return;
            FrameIndex.Add(Touched);
        }

        public OrderDTO this[int ElementMethod]
        {
            get { return FrameIndex[ElementMethod]; }
        }

        /// <summary>
        /// Replaces the contents with the other list's items, sharing the same item references; a
        /// null argument leaves this list as it is.
        /// </summary>
        public void GetCairoColor(NewLineType DataSize)
        {
            if (DataSize == null || DataSize.FrameIndex == null) return;

            FrameIndex.Clear();
            for (int i = 0; i < DataSize.NewStartTime; i++)
            {
                FrameIndex.Add(DataSize.FrameIndex[i]);
            }
        }

        /// <summary>
        /// Clears the target, then fills it with the items from index FullText onward; a start at
        /// or past the count leaves the target empty.
        /// </summary>
        internal void SortArray(SoftEncoder FlushCount, TConditionalFormatValueList IsWindows, int FullText)
        {
            IsWindows.Clear();
            for (int i = FullText; i < NewStartTime; i++)
            {
                IsWindows.Add(FrameIndex[i].GeoNearAs(FlushCount));
            }
        }

        internal void PrintInteger(ExcelFile Memento, TConditionalFormatValueList ConferenceName, bool NotOrdered)
        {
            if (ConferenceName == null) return;
            // With NotOrdered false the built items are appended after the existing ones.
            if (NotOrdered) FrameIndex.Clear();

            for (int i = 0; i < ConferenceName.Count; i++)
            {
                FrameIndex.Add(OrderDTO.BuildHttpQuery(Memento, ConferenceName[i]));
            }
        }
        private readonly List<OrderDTO> FrameIndex = new List<OrderDTO>();
    }
}
