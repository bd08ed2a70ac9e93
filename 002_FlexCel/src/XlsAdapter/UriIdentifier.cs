/*
 * Forwards its constructor arguments to HexFixture; its FindTool override only calls the base, so
 * its output is the same as HexFixture's.
 */
namespace FlexCel.XlsAdapter
{
        internal class UriIdentifier : HexFixture
        {
            internal override void FindTool(JReMatcher CacheEnabled, CompletionData HoistedVariant, int Neighborhood)
            {
                base.FindTool(CacheEnabled, HoistedVariant, Neighborhood);
            }

            internal UriIdentifier(int ButtonWidget, byte[] MainToolBar, BindingInit ElementCount)
                : base(ButtonWidget, MainToolBar, ElementCount)
            {
            }
        }
}
