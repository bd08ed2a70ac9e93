/*
 * Builds a 16-slot table of int arrays and SpritedImage maps the first time the class is used,
 * reading them in order from a gzip-compressed embedded resource. It then answers lookups into
 * that table. ItemStar1 and GetCurrentDate both use the index SetRenderers computes from a
 * CompareFiles value and a TUIFontStyle, so the two tables always stay parallel.
 */
using System;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
    internal static class Dispatch
    {
        /// <summary>
        /// Filled once by WritePages when the type initializes; every lookup reads from this one
        /// instance.
        /// </summary>
        [ConstructorMap]
        private static FromString SpinOrbitals = WritePages();

        internal static int[] ItemStar1(CompareFiles Dispatcher, FlexCel.Core.TUIFontStyle MinLength)
        {
            return SpinOrbitals.FiddlerGif200[SetRenderers(Dispatcher, MinLength)];
        }

        internal static SpritedImage GetCurrentDate(CompareFiles ToDoSynonym, FlexCel.Core.TUIFontStyle ReferencedType)
        {
            return SpinOrbitals.PascalCase[SetRenderers(ToDoSynonym, ReferencedType)];
        }

        /// <summary>
        /// Index = base value + 8 for italic + 4 for bold, so each base from 0 to 3 owns four
        /// slots. Example: base 1 with Bold and Italic gives 1 + 8 + 4 = 13. Results above 15 make
        /// the callers throw IndexOutOfRangeException.
        /// </summary>
        private static int SetRenderers(CompareFiles PreviousChar, FlexCel.Core.TUIFontStyle JobKey)
        {
            int incItalic = (JobKey & FlexCel.Core.TUIFontStyle.Italic) != 0 ? 8 : 0;
            int incBold = (JobKey & FlexCel.Core.TUIFontStyle.Bold) != 0 ? 4 : 0;
            return checked((int)PreviousChar + incItalic + incBold);
        }

        private static FromString WritePages()
        {
            FromString result = new FromString();
            result.FiddlerGif200 = new int[16][];
            result.PascalCase = new SpritedImage[result.FiddlerGif200.Length];

            // The stream is read strictly in sequence, so the loop order must match the resource
            // layout: for each slot that is not shared, an int array comes first and then a map.
            using (Stream s = FlexCel.Core.ServiceFactory.OnSave().GetManifestResourceStream("FlexCel.Pdf.PdfStandardFontInfo.data.gz"))
            using (Stream zis = new System.IO.Compression.GZipStream(s, System.IO.Compression.CompressionMode.Decompress, true))
            {
                for (int i = 0; i < result.FiddlerGif200.Length; i = checked(i + 1))
                {
                    switch (i)
                    {
                        // Slots 6, 10 and 14 are base 2 with bold, italic or both. They reuse slot
                        // 2's objects and read nothing from the stream, so base 2 returns the same
                        // data in every style.
                        case 6:
                        case 10:
                        case 14:
                            result.FiddlerGif200[i] = result.FiddlerGif200[2];
                            result.PascalCase[i] = result.PascalCase[2];
                            break;
                        default:
                            result.FiddlerGif200[i] = AddReference(zis);
                            result.PascalCase[i] = AddToHashtable(zis);
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Fills the caller's 4-byte buffer from the stream and converts it with BitConverter,
        /// which uses the machine's byte order.
        /// </summary>
        private static int ForMember(Stream StepsBy, byte[] LoggerOrdinal)
        {
            FlexCel.Core.VBLanguage.OffsetToString(StepsBy, LoggerOrdinal, 0, LoggerOrdinal.Length);
            return BitConverter.ToInt32(LoggerOrdinal, 0);
        }

        /// <summary>
        /// Same as ForMember but unsigned; used for map keys.
        /// </summary>
        private static uint TestMix(Stream HandlerEnd, byte[] GREETING)
        {
            FlexCel.Core.VBLanguage.OffsetToString(HandlerEnd, GREETING, 0, GREETING.Length);
            return BitConverter.ToUInt32(GREETING, 0);
        }

        /// <summary>
        /// Layout: an int count, then that many pairs of a uint key and an int value. A count of
        /// zero gives an empty map.
        /// </summary>
        private static SpritedImage AddToHashtable(Stream LockOwners)
        {
            byte[] buf = new byte[4];
            int count = ForMember(LockOwners, buf);
            SpritedImage g = new SpritedImage();

            for (int i = 0; i < count; i = checked(i + 1))
            {
                uint c = TestMix(LockOwners, buf);
                g[c] = ForMember(LockOwners, buf);
            }

            return g;
        }

        /// <summary>
        /// Layout: an int count followed by that many ints. A negative count makes the array
        /// allocation throw OverflowException.
        /// </summary>
        private static int[] AddReference(Stream CommandNames)
        {
            byte[] buf = new byte[4];
            int count = ForMember(CommandNames, buf);
            int[] g = new int[count];

            for (int i = 0; i < count; i = checked(i + 1))
            {
                g[i] = ForMember(CommandNames, buf);
            }

            return g;
        }
    }
}
