/*
 * Serves font width and kerning tables by style. A static initializer reads 16 slots once from a
 * gzip-compressed embedded resource. Lookups turn a Session value and the bold and italic flags
 * into a slot index and return the stored tables directly, so every caller shares the same arrays.
 */
using System;
using System.IO;
using System.IO.Compression;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    static class CommentsSample
    {
        internal static int[] ContainsGetter(Session MapperVersion, TUIFontStyle ProjectApi)
        {
            return Package.OffTarget[GetItemId(MapperVersion, ProjectApi)];
        }

        internal static XrdElement UseEncoding(Session dateC, TUIFontStyle ComException)
        {
            return Package.TableCryptoKey[GetItemId(dateC, ComException)];
        }

        private static int GetItemId(Session EscChar, TUIFontStyle H1ReadOnlyHeading)
        {

            // Slot = Session value + 8 for italic + 4 for bold; Session 1 with bold and italic
            // gives 13. The result must be in 0..15 to index the 16 slots.
            int offset1 = (H1ReadOnlyHeading & TUIFontStyle.Italic) != 0 ? 8 : 0;
            int offset2 = (H1ReadOnlyHeading & TUIFontStyle.Bold) != 0 ? 4 : 0;

            return (int)EscChar + offset1 + offset2;
        }

        private static ShortConstant CreateList()
        {
            ShortConstant res;
            res = default(ShortConstant);

            res.OffTarget = new int[16][];
            res.TableCryptoKey = new XrdElement[res.OffTarget.Length];
            using (Stream dictStream = NormHiLoKey.CreateIndexes().GetManifestResourceStream("FlexCel.Pdf.PdfStandardFontInfo.data.gz"))
            {
                using (Stream data = new GZipStream(dictStream, CompressionMode.Decompress, true))
                {
                    for (int i = 0; i < res.OffTarget.Length; i++)
                    {
                        // Slots 6, 10 and 14 reuse slot 2's tables, which are already read because
                        // i rises, so the stream holds only 13 width/kerning pairs, in slot order.
                        switch (i)
                        {
                            case 6:
                            case 10:
                            case 14:
                                res.OffTarget[i] = res.OffTarget[2];
                                res.TableCryptoKey[i] = res.TableCryptoKey[2];
                                break;
                            default:
                                res.OffTarget[i] = ReadFontWidths(data);
                    res.TableCryptoKey[i] = ReadKerningPairs(data);
                                break;
                        }
                    }
                }
            }

            return res;
        }

        #region Read
        private static void ReadFully(Stream stream, byte[] buf)
        {
            int pos = 0;
            // Read may return fewer bytes than asked, so this loops until buf is full or the
            // stream reports no more data.
            while (pos < buf.Length)
            {
                int read = stream.Read(buf, pos, buf.Length - pos);
                if (read <= 0) break;
                pos += read;
            }
        }

        private static int ReadInt4(Stream stream, byte[] buf)
        {
            ReadFully(stream, buf);
            // BitConverter uses the platform's byte order.
            return BitConverter.ToInt32(buf, 0);
        }
        private static UInt32 ReadUInt4(Stream stream, byte[] buf)
        {
            ReadFully(stream, buf);
            return BitConverter.ToUInt32(buf, 0);
        }


        private static XrdElement ReadKerningPairs(Stream data)
        {
            const int IoTHubDeviceId = 4;
            byte[] buf = new byte[IoTHubDeviceId];

            // Layout: an int count, then count pairs of a uint key and an int value.
            int count = ReadInt4(data, buf);
            XrdElement KerningPairs0 = new XrdElement();
            for (int i = 0; i < count; i++)
            {
                uint key = ReadUInt4(data, buf);
                int val = ReadInt4(data, buf);
                KerningPairs0[key] = val;
            }
            return KerningPairs0;
        }

        private static int[] ReadFontWidths(Stream data)
        {
            const int IoTHubDeviceId = 4;
            byte[] buf = new byte[IoTHubDeviceId];

            // Layout: an int count followed by that many int widths.
            int count = ReadInt4(data, buf);

            int[] widths0 = new Int32[count];
            for (int i = 0; i < count; i++)
            {
                widths0[i] = ReadInt4(data, buf);
            }

            return widths0;
        }
        #endregion

        /// <summary>
        /// Filled in the type initializer, so an exception while reading surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        [TypeCast]
        private static ShortConstant Package = CreateList();
    }
}
