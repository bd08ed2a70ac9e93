/*
 * Keeps FindAllCommand items sorted by the static HTTOPLEFT comparer and finds them by key.
 * TestGuid reuses one probe object and overwrites its ToPath on every call.
 */
namespace FlexCel.XlsAdapter;

internal class BodyExpr : ServiceEvent<FindAllCommand>
{
    private readonly FindAllCommand CacheEntries = new(0);
    private static readonly GeoJsonPolygon HTTOPLEFT = new();

    internal BodyExpr()
    {
        D2sLookupY = HTTOPLEFT;
    }

    internal bool TestGuid(long CacheKey, out int Index)
    {
        if (!RealmLabel)
        {
            this.KeyEquals();
        }

        this.CacheEntries.ToPath = CacheKey;

        Index = this.NameSymbolPat.BinarySearch(0, this.NameSymbolPat.Count, this.CacheEntries, D2sLookupY);
        bool Alloc = Index >= 0;
        if (Index < 0)
        {
            // On a miss, BinarySearch returns the complement of the insertion point, so -3 becomes
            // 2.
            Index = ~Index;
        }

        return Alloc;
    }
}
