/*
 * A plain record; ScriptNames stores the given array reference without copying it.
 */
namespace FlexCel.Pdf
{
    internal class TypeExpression
    {
        public uint ContentLength;
        internal ushort ShuttingDown;

        private ushort[] GenericMi;

        internal void ScriptNames(ushort[] Visibility)
        {
            GenericMi = Visibility;
        }
    }
}
