/*
 * List of Association items with no comparer set. DoMaxima swaps two items and clears the sorted
 * flag, and ScrollTo returns its argument unchanged.
 */
namespace FlexCel.XlsAdapter;

internal class ListDependency : ServiceEvent<Association>
{
    internal ListDependency()
    {
    }

    internal void DoMaxima(int Index1, int Index2)
    {
        var temp = this.NameSymbolPat[Index1];
        this.NameSymbolPat[Index1] = NameSymbolPat[Index2];
        NameSymbolPat[Index2] = temp;
        RealmLabel = false;
    }

    internal int ParseGetAcl()
    {
        return NameSymbolPat.Count;
    }

    internal Association EmitToField(int Index)
    {
        return this[Index];
    }

    internal int ScrollTo(int Index)
    {
        return Index;
    }
}
