/*
 * Base for PDF objects named by a token plus an index, whose object number is obtained lazily once
 * and then reused.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using TIsArrowFunc = System.Int32;
using TByte = System.Byte;
using TIntGameMgr = System.Int32;


namespace FlexCel.Pdf
{
    internal abstract class SearchScope
    {
        protected int GetterCache;
        protected int AllLower;
        private TPdfToken ObjectLock;

        protected SearchScope(int LongPrimitiveN, TPdfToken DownloadedPath)
        {
            GetterCache = LongPrimitiveN;
            ObjectLock = DownloadedPath;
        }

        /// <summary>
        /// Writes the name, and only asks DrawChart for an object number while AllLower is still
        /// unassigned.
        /// </summary>
        public void CreateConsumer(GenClass ByStreams, DtoModel DrawChart)
        {
            BitSet.AddKeyAndValue(ByStreams, KnownInfo.Handles(ObjectLock) + GetterCache.ToString(CultureInfo.InvariantCulture) + " ");
            if (AllLower <= 0)
            {
                AllLower = DrawChart.GetCallstack();
            }

            LinearStraight.CreateModule(ByStreams, AllLower);
        }
    }
}
