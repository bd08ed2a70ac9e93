/*
 * Loads sixteen slots of per-font data from a gzip resource once, at type initialization, and
 * serves them by font and style. Each slot holds an int array and a TLayoutTable. GetIndex adds 4
 * for Bold and 8 for Italic to the font number, and LoadData reads the slots from the stream in
 * that same index order.
 */
using System;
using FlexCel.Core;
using System.IO;
using System.IO.Compression;

namespace FlexCel.Pdf
{
    internal static class ModuleForNancy
    {
        internal static int[] GenConstant(Candidate fontId, TUIFontStyle fontStyle)
        {
            return FData.SpinInHigh[GetIndex(fontId, fontStyle)];
        }

        internal static TLayoutTable UnmapMember(Candidate fontId, TUIFontStyle fontStyle)
        {
            return FData.BaseDictionary[GetIndex(fontId, fontStyle)];
        }

        private static int GetIndex(Candidate fontId, TUIFontStyle fontStyle)
        {
            // Example: font number 1 with Bold and Italic gives 1 + 8 + 4 = 13. Any result outside
            // 0 to 15 makes the getters throw IndexOutOfRangeException.
            int s = (fontStyle & TUIFontStyle.Italic) != 0 ? 8 : 0;
            int b = (fontStyle & TUIFontStyle.Bold) != 0 ? 4 : 0;

            return (int)fontId + s + b;
        }

        private static SparkleSetup FData = LoadData();
        
        private static SparkleSetup LoadData()
        {
            SparkleSetup retVal;

            retVal = new SparkleSetup();
            retVal.SpinInHigh = new int[16][];
            retVal.BaseDictionary = new TLayoutTable[retVal.SpinInHigh.Length];

            using (Stream stream = FlexCel.Core.PropertyRule.OnShutdown().GetManifestResourceStream("FlexCel.Pdf.PdfStandardFontInfo.data.gz"))
            {
                using (Stream inStm = new GZipStream(stream, CompressionMode.Decompress, true))
                {
                    for (int i = 0; i < retVal.SpinInHigh.Length; i++)
                    {
                        // Slots 6, 10 and 14 (font number 2 with Bold, Italic or both) share the
                        // slot 2 tables and read nothing. The stream is consumed only for the
                        // other thirteen slots, in order.
                        if (i == 6 || i == 10 || i == 14)
                        {
                            retVal.SpinInHigh[i] = retVal.SpinInHigh[2];
                            retVal.BaseDictionary[i] = retVal.BaseDictionary[2];
                        }
                        else
                        {
                            retVal.SpinInHigh[i] = ReadIntArray(inStm);
                            retVal.BaseDictionary[i] = ReadDictionary(inStm);
                        }
                    }

                }
            }
            return retVal;
        }

        private static int ReadInt32(Stream stream, byte[] buffer)
        {
            // Sh.Read repeats until the buffer is full. Byte order is the platform's own order.
            Sh.Read(stream, buffer, 0, buffer.Length);
            return BitConverter.ToInt32(buffer, 0);
        }

        private static uint ReadUInt32(Stream stream, byte[] buffer)
        {
            Sh.Read(stream, buffer, 0, buffer.Length);
            return BitConverter.ToUInt32(buffer, 0);
        }

        /// <summary>
        /// Format: an int count, then count pairs of a uint key and an int value, all read through
        /// one shared 4-byte buffer.
        /// </summary>
        private static TLayoutTable ReadDictionary(Stream stream)
        {
            byte[] iData = new byte[sizeof(int)];
            int count = ReadInt32(stream, iData);

            TLayoutTable retVal = new TLayoutTable();

            for (int i = 0; i < count; i++)
            {
                uint key = ReadUInt32(stream, iData);
                retVal[key] = ReadInt32(stream, iData);
            }

            return retVal;
        }

        /// <summary>
        /// Format: an int count, then count ints. A negative count makes the array allocation
        /// throw.
        /// </summary>
        private static int[] ReadIntArray(Stream stream)
        {
            byte[] iData = new byte[sizeof(int)];
            int count = ReadInt32(stream, iData);

            int[] retVal = new int[count];

            for (int i = 0; i < count; i++)
            {
                retVal[i] = ReadInt32(stream, iData);
            }

            return retVal;
        }



    }
}
