/*
 * Pairs a cell-range record, built from four integers passed to the base constructor, with an
 * array of conditional-format rules.
 */
namespace FlexCel.XlsAdapter
{
    internal class Accent : TCellRangeRecord
 {
        public TCondFmtRule[] ExtraEmpty;
    public Accent(int first, int second, int third, int fourth, TCondFmtRule[] entries) :
    base(first, second, third, fourth)
    {
        ExtraEmpty = entries;
    }
    }
}
