/*
 * Carries the results of TPdfPng.GetConfigFile back to Composer. It is built around the stream
 * that receives the decoded sample bytes, and Composer then reads the size, bit depth, colour
 * type, palette, transparency and mask bytes from these fields.
 */
using System.IO;

namespace FlexCel.Pdf
{
    internal sealed class CaretData
    {
        internal long OriginalBounds;
        internal long RpAssociations;
        internal byte VarArg;
        internal byte SendingLock;
        internal byte FiddlerGif200;
        internal byte Temporary;
        internal byte HasCancelled;
        internal MemoryStream EtagElement;
        internal byte[] NotStarted;
        internal byte[] Setupv2;
        internal byte[] ArithmeticMask;
        internal byte[] SampleCount;

        internal CaretData(MemoryStream EtagElement)
        {
          this.EtagElement = EtagElement;
        }
    }
}
