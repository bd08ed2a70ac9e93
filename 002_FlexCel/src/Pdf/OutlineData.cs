/*
 * Pairs an array of StreamMetadata with a jagged integer array in one value-type struct.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct OutlineData
    {
        public StreamMetadata[] Vshape;
        public int[][] SetOnly;
    }
}
