/*
 * Internal value type pairing a jagged int array with a JobDataMap array.
 */
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Pdf
{
    internal struct SourceClass
    {
        public int[][] Instance;
        public JobDataMap[] TsmapSize;
    }
}
