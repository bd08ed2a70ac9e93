/*
 * Describes an optional adjustment to a Wrapper3 value. MinPosition flags choose which of the four
 * Int16 deltas ReadFromQueue adds to the value read at a position, and the result is stored back.
 * RemoveSection counts two per set flag among the low eight bits.
 */
using System;

using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal struct FormatterBase

    {



        /// <summary>
        /// Flags: MyType enables RadiusInt, ResponseCache TextViewList, DbMutex IntervalUnit, and
        /// SassOption DataStore.
        /// </summary>
        internal ExecuteMethod MinPosition;

        internal Int16 RadiusInt;
        internal Int16 TextViewList;
        internal Int16 IntervalUnit;
        internal Int16 DataStore;

        public bool SafePaths { get { return (MinPosition & ExecuteMethod.MyType) != 0; } }
        public bool IsEndTag { get { return (MinPosition & ExecuteMethod.ResponseCache) != 0; } }
        public bool NestingLevel { get { return (MinPosition & ExecuteMethod.DbMutex) != 0; } }
        public bool MaxLevel { get { return (MinPosition & ExecuteMethod.SassOption) != 0; } }

        internal static int RemoveSection(ExecuteMethod Jobname)

        {

            int paramCount = 0;



            uint flagValue = 1;



            for (int i = 0; i < 8; i++)

            {

                // Each set flag adds 2, so flags 0b101 give 4. Bits above the eighth are ignored.
                if (((uint)Jobname & flagValue) != 0) paramCount += 2;

                flagValue *= 2;

            }

            return paramCount;

        }



        internal void ReadFromQueue(MatcherHelpers Deletejob, int IsForwardRef)
        {
            Wrapper3 placement = Deletejob.DownloadItem(IsForwardRef);
            // With no flags the value is neither changed nor written back.
            if ((int)MinPosition == 0) { return; }
            if (SafePaths) { placement.TotalBytes += RadiusInt; }
            if (IsEndTag) { placement.TimeRemaining += TextViewList; }
            if (NestingLevel) { placement.AllUpper += IntervalUnit; }
            if (MaxLevel) { placement.Hypotheses += DataStore; }
            // The adjusted value only takes effect once it is passed back through Accepts.
            Deletejob.Accepts(IsForwardRef, placement);
        }

    }

}
