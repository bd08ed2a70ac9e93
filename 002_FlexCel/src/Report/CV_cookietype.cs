/*
 * Holds a cell format in one of two forms, an index into a workbook's format list or a format
 * object, and converts between them only when asked. LoadSymbols adds the object to the workbook
 * on first use and caches the index it gets back. IfUrlContains fetches the object by index and
 * caches it. Besides the format, it carries apply flags and two booleans.
 */
namespace FlexCel.Report
{
    internal class CV_cookietype
    {
        internal int LastTotalTime; //only valid is CurrentOS is null.
        internal Core.TFlxFormat CurrentOS;

        internal Core.TFlxApplyFormat S2dLookupY;
        internal bool ShiftLeftRole;
        internal bool CurrentLine;

        internal CV_cookietype(int NamespaceUri, Core.TFlxApplyFormat LifetimeEvent, bool ILRanges)
        {
            LastTotalTime = NamespaceUri;
            CurrentOS = null;
            S2dLookupY = LifetimeEvent;
            ShiftLeftRole = ILRanges;
            CurrentLine = false;
        }

        internal CV_cookietype(Core.TFlxFormat IsCheckable, Core.TFlxApplyFormat ControllerType, bool RootUsingScope, bool MapFunction)
        {
            LastTotalTime = -1;
            CurrentOS = IsCheckable;
            S2dLookupY = ControllerType;
            ShiftLeftRole = RootUsingScope;
            CurrentLine = MapFunction;
        }


        internal int LoadSymbols(Core.ExcelFile TriggerKey)
        {
            // A negative index means the object has not been added yet. After one AddFormat call
            // the index is kept, so repeated calls return the same index without adding
            // duplicates.
            if (LastTotalTime < 0)
            {
                LastTotalTime = TriggerKey.AddFormat(CurrentOS);
            }
            return LastTotalTime;
        }

        internal Core.TFlxFormat IfUrlContains(Core.ExcelFile StreetNumber)
        {
            if (CurrentOS == null)
            {
                CurrentOS = StreetNumber.GetFormat(LastTotalTime);
            }
            return CurrentOS;
        }

        internal bool MatchString()
        {
            // The first constructor given a negative index leaves both forms empty, so this
            // returns false.
            return CurrentOS != null || LastTotalTime >= 0;
        }
    }
}
