/*
 * Pairs an integer with an array of doubles; the constructor stores the caller's array reference,
 * not a copy.
 */
namespace FlexCel.Render
{
    internal struct SparkleFolder
    {
        public int LineComment;
        public double[] UncachedChunk;
        public SparkleFolder(int Format, double[] Encodings)
        {
            LineComment = Format;
            UncachedChunk = Encodings;
        }
    }
}
