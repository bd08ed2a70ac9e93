/*
 * Implements a container record that registers as its context's only picture store (FIsAliased) on
 * construction or copy and releases that slot on Close2. Callers address pictures by a 1-based
 * key, which is checked against the list size before the matching TBseRecord's reference count is
 * raised or lowered. StartNew writes each entry's 1-based position into its ProjectionRole.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
internal class TPictureStoreRecord : TContainerRecord
{
    internal TPictureStoreRecord (TDrawingRecordHeader fieldsInitSettings, TDrawingGroupCache nonVirtMethod, TDrawingContext methodRefEntity, TContainerRecord constructorOwner): 
        base(fieldsInitSettings, nonVirtMethod, methodRefEntity, constructorOwner)
    {
        ParseOnUnix();
    }

    /// <summary>
    /// Allows at most one store per context: a second store raises ErrBStoreDuplicated.
    /// </summary>
    private void ParseOnUnix()
    {
        if (NullRoleId.FIsAliased == null)
            NullRoleId.FIsAliased = this;
        else
            XlsMessages.ThrowException(XlsErr.ErrBStoreDuplicated, new object[] {});
    }

    protected override TDrawingRecord GetTestBitmap(int hashCode, int cS, TDrawingContext mClassNames, TDrawingGroupCache lastCreated, TCopyContext method)
    {
        TPictureStoreRecord al = (TPictureStoreRecord) base.GetTestBitmap(hashCode, cS, mClassNames, lastCreated, method);
        al.ParseOnUnix();

        return al;
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal override void Close2()
    {
        base.Close2();
        // The slot is cleared after the base close, so a later store can register.
        NullRoleId.FIsAliased = null;
    }

    /// <summary>
    /// Number of pictures in the store, those without data included (the xlsx writer numbers image parts by it).
    /// </summary>
    internal int rbe082e2e74f8485a939a1a3749d33754 => CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89;

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal void TestHashed(int versionKey)
    {
        // Keys run from 1 to the list size. With 3 pictures, key 1 picks index 0, and keys 0 and 4
        // raise ErrExcelInvalid.
        if (versionKey < 1 || versionKey > CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89)
            XlsMessages.ThrowException(XlsErr.ErrExcelInvalid, new object[] {});

        ((TBseRecord)CommandCaches[versionKey - 1]).ApiTaskAsync();
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal void ResetContents(int versionKey)
    {
        // Same 1-based range as TestHashed. When the decremented count reaches zero, the entry's
        // WriteLong passes it back to this store's list.
        if (versionKey < 1 || versionKey > CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89)
            XlsMessages.ThrowException(XlsErr.ErrExcelInvalid, new object[] {});

        ((TBseRecord)CommandCaches[versionKey - 1]).WriteLong();
    }

    internal void StartNew()
    {
        // Numbers entries by their current list order, so they must be renumbered after the list
        // changes.
        for (int i = 0; i < CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
            ((TBseRecord)CommandCaches[i]).ProjectionRole = i + 1;
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal override void TestAddGet(IXlsStreamWriter fixedFiles, TSaveData fakeDnsRequestOutcome, DummyTool allCommands)
    {
        base.TestAddGet(fixedFiles, fakeDnsRequestOutcome, allCommands);
    }

    /// <summary>
    /// The pictures of the store, the list that is sorted by picture hash to look pictures up.
    /// </summary>
    internal InfoNode Shapes => CommandCaches;

    /// <summary>
    /// The number of pictures in the store.
    /// </summary>
    internal int ImageCount => BlipCount;

    public int BlipCount
    {
        get
        {
            return CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89;
        }
    }

}
}
