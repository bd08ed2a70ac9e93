/*
 * Writes a link annotation that jumps to a point on a target page. It stores the page number and
 * the x and y coordinates. TestGetIndexes puts its own entries between the base calls GetNextState
 * and TryFindColumn. CanSubstitute builds the destination array from the page's object number,
 * which it looks up in the table passed in.
 */
using System.Globalization;

namespace FlexCel.Pdf;

internal class BulkUpdater : ProcSymIa64
{
    private readonly int Refanyval;
    private readonly double ProxyModule;
    private readonly double IntervalUnit;

    internal BulkUpdater(double left, double right, double top, double bottom, int pageNo, double x, double y)
            : base(left, right, top, bottom)
    {
        Refanyval = pageNo;
        ProxyModule = x;
        IntervalUnit = y;
    }

    internal override void TestGetIndexes(SecondChrome x, PopType xref, IntHashTable ShadowRoot)
    {
        GetNextState(x, xref, ShadowRoot);
        // The subtype, destination and contents entries are written only when OnValueChanged
        // returns false for the target page number; the contents text uses invariant digits, so
        // page 12 gives "Page 12" on any locale.
        if (!ShadowRoot.OnValueChanged(Refanyval))
        {
            NLogApiMerger.HandleCreated(x, TPdfToken.SubtypeName, TPdfToken.LinkName);
            NLogApiMerger.Intercept(x, TPdfToken.DestName, CanSubstitute(ShadowRoot));
            NLogApiMerger.ScanGetter(x, TPdfToken.ContentsName, "Page " + Refanyval.ToString(CultureInfo.InvariantCulture));
        }
        TryFindColumn(x, xref);
    }

    string CanSubstitute(IntHashTable Render)
    {
        string pageObj = BodyExpr.NameContains(Render.MultiPoint(Refanyval));
        // Builds an explicit destination of page reference, XYZ name, x, y and null.
        return TPdfTokens.GetString(TPdfToken.OpenArray) + pageObj + TPdfTokens.GetString(TPdfToken.XYZName) + " " + PdfConvert.CoordToString(ProxyModule) + " " + PdfConvert.CoordToString(IntervalUnit) + " null" +
                    TPdfTokens.GetString(TPdfToken.CloseArray);
    }
}
