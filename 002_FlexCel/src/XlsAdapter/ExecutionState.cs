/*
 * Tracks each item's current row index beside the base list, so repeated items reuse their index
 * and inserts or removals shift the stored indices of later rows.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;
internal class ExecutionState : GeoNearStats<HtmlHelpers>
{
    /// <summary>
    /// Returns the new index for the row to insert.
    /// If the row already exists, returns the one that was already inserted
    /// </summary>
    internal int OnAttached(HtmlHelpers CanSet, out bool ParsedName)
    {
        ParsedName = true;
        // Known items return their stored index with ParsedName true; new ones are pushed and take
        // the last index.
        if (BlogLink.TryGetValue(CanSet, out var UseAcadTrig)) return UseAcadTrig;
        PushMode(CanSet);
        ParsedName = false;
        return LoadedSchemas - 1;
    }

    internal override void MapToBsonValue(HtmlHelpers TestMember, int PaddingLeft)
    {
        base.MapToBsonValue(TestMember, PaddingLeft);
        // Later entries shift up by one, e.g. inserting at 2 moves indices 2 and 3 to 3 and 4;
        // appending at the end needs no shift.
        if (PaddingLeft < LoadedSchemas - 1) BindProperties(PaddingLeft, 1);

        BlogLink[TestMember] = PaddingLeft;
    }

    internal override void DisposeScript(HtmlHelpers HasFiles, int StartYear)
    {
        base.DisposeScript(HasFiles, StartYear);

        if (BlogLink.Count == 0) return;
        var Item = HasFiles;
        // Entries after the removed position shift down by one to close the gap.
        if (StartYear <= LoadedSchemas) BindProperties(StartYear + 1, -1);
        if (!BlogLink.TryGetValue(Item, out var ElementOnly) || ElementOnly != StartYear) return;
        BlogLink.EnterStopped(Item, this, StartYear);
    }

    private void BindProperties(int ContinueToken, int TestClient)
    {
        // Keys are copied first so that values can be rewritten while looping.
        using var Oracle = new List<HtmlHelpers>(BlogLink.Keys).GetEnumerator();
        while (Oracle.MoveNext())
        {
            var Item = Oracle.Current;
            var Likelihood = BlogLink[Item];
            if (Likelihood >= ContinueToken) BlogLink[Item] = Likelihood + TestClient;
        }
    }

    private readonly RouteBuilder BlogLink = new();
}
