using System.Collections.Generic;

namespace FlexCel.Render
{
    //class to see if a cell is being read for the first time by a render operation.
    //those cells need to call prepare paint to read themselves from file corrrectly.
    class Country
    {
        private readonly List<FlexCel.Core.TXlsCellRange> OptionsRequest;

        internal Country()
        {
            OptionsRequest = new List<FlexCel.Core.TXlsCellRange>();
        }

        /// <summary>
        /// Returns the index of the newest stored range holding the cell, or -1 and false when none
        /// does.
        /// </summary>
        internal bool TestNoArgs(int AppConfig, int HostName, out int LayoutName)
        {
            //Search in reverse order, as we may have added a cell range in the middle
            //whose prepare paint has been called but we may not have commited yet.
            for (int i = OptionsRequest.Count - 1; i >= 0; i--)
            {
                FlexCel.Core.TXlsCellRange c = OptionsRequest[i];
                if (c.HasRow(AppConfig) && c.HasCol(HostName))
                {
                    LayoutName = i;
                    return true;
                }
            }
            LayoutName = -1;
            return false;
        }

        internal bool NotifyExited(int AllTargets, int LastSegment)
        {
            int pos;
            return TestNoArgs(AllTargets, LastSegment, out pos);
        }

        internal void MemberIsHidden(int Maximum, int Posted, int ConditionType, int IsTopLevel)
        {
            // The last two arguments are counts, so one is subtracted to make inclusive end
            // positions; with 1, 1, 3, 2 the range covers rows 1-3 and columns 1-2.
            OptionsRequest.Add(new FlexCel.Core.TXlsCellRange(Maximum, Posted, ConditionType - 1, IsTopLevel - 1));
        }

        /// <summary>
        /// Drops every range ending above the given row; walking backwards keeps indexes valid
        /// while removing.
        /// </summary>
        internal void GetJobDetail(int BoolNull)
        {
            for (int i = OptionsRequest.Count - 1; i >= 0; i--)
            {
                if (OptionsRequest[i].Bottom < BoolNull) OptionsRequest.RemoveAt(i);
            }
        }

        internal FlexCel.Core.TXlsCellRange this[int CartIdReprompt]
        {
            get
            {
                return OptionsRequest[CartIdReprompt];
            }
        }
    }
}
