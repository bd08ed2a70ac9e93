/*
 * Declares a tagger type that only forwards its data stream, resources and parent to
 * FileParameter.
 */
namespace FlexCel.Pdf
{
    internal class ArrayProvider: FileParameter, IPdfTeardownTagger, IPdfTagger
    {
        public ArrayProvider(MethodExpr aDataStream, Notify aResources, Counted aParent): base(aDataStream, aResources, aParent)
        {
        }
    }
}
