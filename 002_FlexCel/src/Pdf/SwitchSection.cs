/*
 * Bundles a jagged integer array with an array of NullExpression values in one struct.
 */
namespace FlexCel.Pdf
{
    internal struct SwitchSection
    {
        public int[][] Chains;
        public NullExpression[] Event7prepare;
    }

}
