/*
 * Holds a fixed value given at construction, with any carriage returns in a string replaced by
 * spaces. Every evaluation hands back that same value, together with the Property value type.
 */
using FlexCel.Core;


using System;


namespace FlexCel.Report
{
    internal class ParseContext: ProcSym32
    {
        internal object AutoHideSize;
        internal ParseContext(string LastEventId, TOneCellValue NamespaceURI, object KindName, int SizeLimit):
        base(LastEventId, TValueType.Property, SizeLimit)
        {
            object Creator = KindName;
            if (Creator is string && ((string)Creator).IndexOf('\r') >= 0)
            {
                Creator = ((string)Creator).Replace('\r', ' ');
            }
            AutoHideSize = Creator;
        }

        protected override void ToLineRange(int Restarted, int IsInitOnly, int HasCoordinates, int Unacknowledged, RootModule ValueString)
        {
            ValueString.ObjectDef = AutoHideSize;
            ValueString.Misuse = NeedsRelayout;
        }
    }
}
