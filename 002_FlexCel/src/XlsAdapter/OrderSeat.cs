namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Base entry for TSheetRangeReferenceList; each subclass decides which of the two match checks applies to it.
    /// </summary>
    internal abstract class OrderSeat
    {
        internal abstract bool GetTypeKind(int first, int second);
        internal abstract bool ClusterCheckIn(string first, string second, string third);
        internal abstract int BindNull(int index, TExternalReferences router);
    }
}
