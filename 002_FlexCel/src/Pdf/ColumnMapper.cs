/*
 * Adds one public SortTypeFlag field to the AssetFinder base.
 */
namespace FlexCel.Pdf
{
    internal class ColumnMapper : AssetFinder
    {
        public SortTypeFlag ClientCallback;
    }
}
