/*
 * Maps a ushort to a result through sorted ranges. MemberMap holds a range from FieldNames to
 * UserState plus the result. Unwrap treats overlapping ranges as equal. StructData searches with a
 * one-value range, so it finds the range containing the tag and returns 0 when there is none.
 */
using System;

using System.Collections.Generic;



using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal struct MemberMap
    {
        public UInt16 FieldNames;
        public UInt16 UserState;
        public UInt16 CurrentResult;



        public MemberMap(UInt16 Ascending, UInt16 SpanColor, UInt16 MTA2STA)

        {

            FieldNames = Ascending;

            UserState = SpanColor;

            CurrentResult = MTA2STA;



        }

    }



    internal class Unwrap : IComparer<MemberMap>

    {

        public int Compare(MemberMap IsLinkMetaData, MemberMap RunTrotterStep)
        {
            // A sorts first only when its end is below B's start, so a range containing the key
            // compares equal to it.
            if (IsLinkMetaData.UserState < RunTrotterStep.FieldNames) { return -1; }
            if (RunTrotterStep.UserState < IsLinkMetaData.FieldNames) { return 1; }
            return 0;
        }

        public static Unwrap Restore = new Unwrap();
    }



    internal class StructData : ReactiveList

    {

        /// <summary>
        /// Must be sorted by range and free of overlaps for BinarySearch to work.
        /// </summary>
        private MemberMap[] ShowPins;
        internal void GetStreamQueue(int InnerScheduler)
        {
            ShowPins = new MemberMap[InnerScheduler];
        }

        internal void GetFakeUsers(int ScanAndOrder, UInt16 ExcludedDates, UInt16 NonceStrength, UInt16 RoleId)
        {
            ShowPins[ScanAndOrder] = new MemberMap(ExcludedDates, NonceStrength, RoleId);
        }

        internal override UInt16 GetTableOk(UInt16 ExpectedTag)

        {

            // Key range [tag, tag]. With ranges [5,9]→2 and [20,25]→3, tag 7 gives 2 and tag 12
            // gives 0.
            MemberMap key = new MemberMap(ExpectedTag, ExpectedTag, 0);

            int pos = System.Array.BinarySearch(ShowPins, key, Unwrap.Restore);

            if (pos < 0) { return 0; }



            return ShowPins[pos].CurrentResult;

        }

    }

}
