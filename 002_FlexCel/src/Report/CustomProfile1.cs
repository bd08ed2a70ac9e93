/*
 * Stores a fixed value when built and hands it back unchanged on every evaluation, along with the
 * base tag's Event3.
 */
using System;

namespace FlexCel.Report
{
    internal class CustomProfile1 : MarshalInfo
    {
        internal object TabFocus;
        internal CustomProfile1(string FidOrder, TOneCellValue SourceColumn, object StickyVisible, int Mention)
            : base(FidOrder, TValueType.Property, Mention)
        {
            object r = StickyVisible;
            string text = r as string;
            // Carriage returns in string values become spaces, so "a\r\nb" is stored as "a \nb";
            // values that are not strings are stored as they are.
            if (text != null && text.IndexOf('\r') >= 0) r = text.Replace('\r', ' ');
            TabFocus = r;
        }

        protected override void TraceTest(int Jobtype, int MatcherNames, int Editing, int PostField, CaseStatement EmployeeId)
        {
            EmployeeId.ToolbarTop = TabFocus;
            EmployeeId.TakeWhile = Event3;
        }
    }
}
