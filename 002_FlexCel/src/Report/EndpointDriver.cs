/*
 * Inserts a vertical page break when the tag is evaluated, then lets the base class fill the
 * CaseStatement.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class EndpointDriver : MarshalInfo
    {
        internal EndpointDriver(string FindAppData, TOneCellValue Machine)
            : base(FindAppData, TValueType.VPageBreak, -1)
        {
        }

        protected override void TraceTest(int OAuthVersion, int InnerContent, int EmptySubject, int ContentFormat, CaseStatement TheBool2)
        {
            if (TheBool2.InsertMarker != null)
            {
                // Position is InnerContent + 1 + ContentFormat, so 3 and 2 give 6; nothing is
                // inserted without an InsertMarker.
                TheBool2.InsertMarker.InsertVPageBreak(InnerContent + 1 + ContentFormat, true);
            }

            base.TraceTest(OAuthVersion, InnerContent, EmptySubject, ContentFormat, TheBool2);
        }
    }
}
