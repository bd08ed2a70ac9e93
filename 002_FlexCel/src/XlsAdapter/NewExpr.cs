namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Entry of <see cref="TSheetRangeReferenceList"/> for a range of sheets of this workbook, kept by sheet index
    /// until the external sheet table is known.
    /// </summary>
    internal sealed class NewExpr : OrderSeat
    {
        private readonly int FirstSheet;
        private readonly int LastSheet;

        internal NewExpr(int firstSheet, int lastSheet)
        {
            FirstSheet = firstSheet;
            LastSheet = lastSheet;
        }

        internal override bool GetTypeKind(int first, int second)
        {
            return FirstSheet == first && LastSheet == second;
        }

        internal override bool ClusterCheckIn(string first, string second, string third)
        {
            return false;
        }

        /// <summary>
        /// Returns the external sheet index of the range, adding it to the table when missing.
        /// </summary>
        internal override int BindNull(int index, TExternalReferences router)
        {
            return router.FindRoot(index, FirstSheet, LastSheet);
        }
    }
}
