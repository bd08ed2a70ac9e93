/*
 * Adds a public SortTypeFlag array to the AssetFinder base.
 */
namespace FlexCel.Pdf
{
    internal class StubAsset : AssetFinder
    {
        public SortTypeFlag[] ProcessEvent;
    }
}
