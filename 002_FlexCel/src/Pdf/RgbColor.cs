/*
 * Abstract base with a single ushort-to-int mapping method.
 */
namespace FlexCel.Pdf
{
	internal abstract class RgbColor
    {
        public abstract int PutBlobImpl(ushort CodeColumn);
    }
}
