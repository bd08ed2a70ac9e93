/*
 * Reads sixteen pairs of tables from a gzip-compressed embedded resource once, when the type is
 * first used. It returns the int array of a slot through SetItemsSource or its MINMAXINFO map
 * through WriteAsXml.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class RequestTrace
    {
        #region Characterwidths and Kernpairs
        private static MessageOpcode Indigo = EncryptWith();
        internal static int[] SetItemsSource(InstallBuilder TimeStamp, TUIFontStyle OrderBy)
        {
            return Indigo.AlphaUpper[TestPullTwice(TimeStamp, OrderBy)];
        }

        internal static MINMAXINFO WriteAsXml(InstallBuilder ValueOne, TUIFontStyle StrokeText)
        {
            return Indigo.ControlCTrap[TestPullTwice(ValueOne, StrokeText)];
        }

        private static int TestPullTwice(InstallBuilder StateUrl, TUIFontStyle BrushWidth)
        {
            // Slot is the InstallBuilder value plus 8 for italic and 4 for bold. For example,
            // value 1 with both styles gives slot 13; anything above 15 is out of range.
            int pitalics = (BrushWidth & TUIFontStyle.Italic) != 0 ? 8 : 0;
            int pbold = (BrushWidth & TUIFontStyle.Bold) != 0 ? 4 : 0;

            return (int)StateUrl + pitalics + pbold;
        }

        private static MessageOpcode EncryptWith()
        {
            MessageOpcode m = new MessageOpcode();
            m.AlphaUpper = new int[16][];
            m.ControlCTrap = new MINMAXINFO[m.AlphaUpper.Length];

            using (Stream r = CheckedExpr.FindPlugin().GetManifestResourceStream("FlexCel.Pdf.PdfStandardFontInfo.data.gz"))
            using (Stream s = new System.IO.Compression.GZipStream(r, System.IO.Compression.CompressionMode.Decompress, true))
            {
                for (int i = 0; i < m.AlphaUpper.Length; i++)
                {
                    switch (i)
                    {
                        // Slots 6, 10 and 14 reuse slot 2's tables and read nothing, so the
                        // resource holds thirteen records in slot order.
                        case 6:
                        case 10:
                        case 14:

                            m.AlphaUpper[i] = m.AlphaUpper[2];
                            m.ControlCTrap[i] = m.ControlCTrap[2];
                            continue;

                        default:
                            m.AlphaUpper[i] = AsyncNewArray(s);
                            m.ControlCTrap[i] = AddPlugin(s);
                            break;
                    }
                }
            }

            return m;
        }


        /// <summary>
        /// Sh.Read repeats until the buffer is full. The byte order is the machine's own.
        /// </summary>
        private static int CreateJToken(Stream AnimalProperty, byte[] VaryByType)
        {
            Sh.Read(AnimalProperty, VaryByType, 0, VaryByType.Length);
            return BitConverter.ToInt32(VaryByType, 0);
        }
        private static uint RunAction(Stream SeatName, byte[] ContentLength)
        {
            Sh.Read(SeatName, ContentLength, 0, ContentLength.Length);
            return BitConverter.ToUInt32(ContentLength, 0);
        }

        /// <summary>
        /// Record layout is a count followed by that many pairs of uint key and int value, all read
        /// into one reused 4-byte buffer.
        /// </summary>
        private static MINMAXINFO AddPlugin(Stream IsComplex)
        {
            byte[] b = new byte[4];

            int cw = CreateJToken(IsComplex, b);

            MINMAXINFO pw = new MINMAXINFO();
            for (int i = 0; i < cw; i++)
            {
                uint key = RunAction(IsComplex, b);
                pw[key] = CreateJToken(IsComplex, b);
            }
            return pw;
        }

        /// <summary>
        /// Record layout is a count followed by that many ints.
        /// </summary>
        private static int[] AsyncNewArray(Stream SupportedTypes)
        {
            byte[] b = new byte[4];

            int cw = CreateJToken(SupportedTypes, b);

            int[] pw = new int[cw];
            for (int i = 0; i < cw; i++)
            {
                pw[i] = CreateJToken(SupportedTypes, b);
            }
            return pw;
        }
        #endregion
    }
}
