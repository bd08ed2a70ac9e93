/*
 * Pairs an integer that starts at zero with a new TExcelObjectList; HasAttribute passes that
 * integer to the list's AddAsMaster.
 */
using FlexCel.Core;

namespace FlexCel.Report
{

    internal struct Accessor
    {
        internal int MissingValue;
        internal TExcelObjectList EncLog;

        internal Accessor(int NewRangeStart)
        {
            this.MissingValue = 0;
            EncLog = new TExcelObjectList(true);
        }

        internal long[] HasAttribute()
        {
            return EncLog.AddAsMaster(MissingValue);
        }
    }
}
