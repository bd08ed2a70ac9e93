/*
 * LocalVariable subclass that adds one public Tokens array, LineDirty.
 */
namespace FlexCel.Pdf
{
    internal class KeyComparer : LocalVariable
    {
        public Tokens[] LineDirty;
    }
}
