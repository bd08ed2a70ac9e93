/*
 * Holds the memory stream passed to the constructor plus plain count, byte, double and byte-array
 * fields; only the stream is set here, so every other field starts at zero or null.
 */
using System.IO;

namespace FlexCel.Pdf
{
    internal sealed class GuyWithService
    {
        internal MemoryStream ResultExpr;
        internal long InEmacs;
        internal long TypeLoaded;
        internal byte NewSegments;
        internal byte IsConvertable;
        internal byte JtMiter;
        internal byte FINALLY;
        internal byte WaitTime;
        internal double NextMarker;
        internal double Mobile;
        internal byte[] DwSubBuild;
        internal byte[] KeyboardMap;
        internal byte[] Wheres;
        internal byte[] LastReadCount;

        /// <summary>
        /// The stream reference is stored, not copied, so the caller and readers of ResultExpr
        /// share one buffer.
        /// </summary>
        internal GuyWithService(MemoryStream inputbuf)
        {
            ResultExpr = inputbuf;
        }
    }
}
