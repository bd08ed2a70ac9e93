/*
 * Pairs a shadow mode with an integer, both set from the constructor's two arguments.
 */
#pragma warning disable 1591
namespace FlexCel.Render
{
    internal class FromDouble
    {
        internal TShadowMode IndexSize;
        internal int IfKeywordRole;

        internal FromDouble(TShadowMode SelectLambda, int OldNode)
        {
            IndexSize = SelectLambda;
            IfKeywordRole = OldNode;
        }
    }
}
