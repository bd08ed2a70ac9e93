/*
 * Carries the results of reading one PNG. SparklePlugin.LoadPng hands it, with the stream in
 * After, to TPdfPng.TestAssignment. It then reads the output bytes, width (DLeftToRight), height
 * (WriteConcern), bit depth, colour type, palette, transparency bytes, alpha and bit-mask data,
 * and NoMatch, which must be zero.
 */
using System.IO;

namespace FlexCel.Pdf
{
    internal sealed class FindAllCommand
    {
        internal long WriteConcern;
        internal long DLeftToRight;
        internal byte ChainConfigs;
        internal byte ShowNextEvent;
        internal byte IntoAttribute;
        internal byte RxObject;
        internal byte NoMatch;
        internal double ClassPattern;
        internal double AngleValue;
        internal MemoryStream After;
        internal byte[] BlockCaretRaw;
        internal byte[] IsInitialized;
        internal byte[] Thisadjust;
        internal byte[] QnaMsgEvent;

        internal FindAllCommand(MemoryStream output)
        {
            After = output;
        }
    }
}
