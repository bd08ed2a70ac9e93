using System;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Entry of <see cref="TSheetRangeReferenceList"/> for a range of sheets of another workbook, kept by book and
    /// sheet names until the external sheet table is known.
    /// </summary>
    internal sealed class RegRel32 : OrderSeat
    {
        private readonly string BookName;
        private readonly string FirstSheet;
        private readonly string LastSheet;

        internal RegRel32(string bookName, string firstSheet, string lastSheet)
        {
            BookName = bookName;
            FirstSheet = firstSheet;
            LastSheet = lastSheet;
        }

        internal override bool GetTypeKind(int first, int second)
        {
            return false;
        }

        internal override bool ClusterCheckIn(string first, string second, string third)
        {
            return String.Equals(BookName, first, StringComparison.Ordinal)
                && String.Equals(FirstSheet, second, StringComparison.Ordinal)
                && String.Equals(LastSheet, third, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the external sheet index of the range, adding the book and range when missing.
        /// </summary>
        internal override int BindNull(int index, TExternalReferences router)
        {
            return router.CreatePopup(BookName, FirstSheet, LastSheet);
        }
    }
}
