/*
 * Loads a 16-slot lookup table once from a gzip-compressed embedded resource and serves entries by
 * a type value combined with bold and italic flags. Each slot holds an int array and a
 * PosterizePixel map from uint keys to int values. The static initializer reads them in slot
 * order, with records laid out as counted little runs of 4-byte values. Slots 6, 10 and 14 are not
 * read from the stream and instead share slot 2's objects. FindInContext and WithContext both use
 * the same index computed by CreateEndNode.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Reflection;
using System.IO.Compression;

#pragma warning disable 1591
namespace FlexCel.Pdf
{
    internal static class Deleted
    {
        /// <summary>
        /// Built by the static initializer on first use of the class, so the resource is read at
        /// most once; a missing or truncated resource surfaces as a TypeInitializationException on
        /// that first call.
        /// </summary>
        private static TableRequest Contents = TransformName();

        internal static int[] FindInContext(DerivedType IsSentinel, TUIFontStyle PapePolicies)
        {
            return Contents.KnownTypes[CreateEndNode(IsSentinel, PapePolicies)];
        }

        internal static PosterizePixel WithContext(DerivedType ScheduledAt, TUIFontStyle VerifiedEmail)
        {
            return Contents.AcceptCharset[CreateEndNode(ScheduledAt, VerifiedEmail)];
        }

        private static int CreateEndNode(DerivedType CommitStampEnd, TUIFontStyle Preferred)
        {
            // Italic adds 8 and bold adds 4 to the type value. For example, type 1 with bold gives
            // 5, and type 3 with bold and italic gives 15. The result indexes a 16-slot table, so
            // any sum outside 0..15 makes the lookup throw.
            int ItalicStyle = (Preferred & TUIFontStyle.Italic) != 0 ? 8 : 0;
            int BoldStyle = (Preferred & TUIFontStyle.Bold) != 0 ? 4 : 0;
            return (int)CommitStampEnd + ItalicStyle + BoldStyle;
        }

        private static TableRequest TransformName()
        {
            TableRequest Result = new TableRequest();
            Result.KnownTypes = new int[16][];
            Result.AcceptCharset = new PosterizePixel[Result.KnownTypes.Length];

            // If the resource is absent, GetManifestResourceStream returns null and the GZipStream
            // constructor throws. The gzip stream is opened with leaveOpen set because the outer
            // using already disposes the base stream.
            using (Stream baseStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("FlexCel.Pdf.PdfStandardFontInfo.data.gz"))
            using (Stream Reader = new GZipStream(baseStream, CompressionMode.Decompress, true))
                for (int i = 0; i < Result.KnownTypes.Length; i++)
                {
                    switch (i)
                    {
                        // These are type 2 with bold, italic, or both, so all styles of type 2
                        // share slot 2's objects. The stream therefore holds only 13 records. Slot
                        // 2 is always filled first because the loop runs upward.
                        case 6:
                        case 10:
                        case 14:
                            Result.KnownTypes[i] = Result.KnownTypes[2];
                            Result.AcceptCharset[i] = Result.AcceptCharset[2];
                            break;

                        default:
                            // Each record is the array first, then the map, and both are read in
                            // that order from the same stream.
                            Result.KnownTypes[i] = GetExpectedSet(Reader);
                            Result.AcceptCharset[i] = GetModel(Reader);
                            break;
                    }
                }

            return Result;
        }

        /// <summary>
        /// Values are read in machine byte order through BitConverter. A single Read on a
        /// GZipStream may return fewer than 4 bytes, so reads repeat until the buffer is full.
        /// </summary>
        private static int ReadUInt(Stream Reader, byte[] Buffer)
        {
            ReadFull(Reader, Buffer);
            return BitConverter.ToInt32(Buffer, 0);
        }

        /// <summary>
        /// Throws EndOfStreamException when the stream ends before the buffer is full, so a short
        /// resource fails instead of yielding a partly stale buffer.
        /// </summary>
        private static void ReadFull(Stream Reader, byte[] Buffer)
        {
            int Offset = 0;
            while (Offset < Buffer.Length)
            {
                int Read = Reader.Read(Buffer, Offset, Buffer.Length - Offset);
                if (Read <= 0) throw new EndOfStreamException();
                Offset += Read;
            }
        }

        private static uint ReadUInt32(Stream Reader, byte[] Buffer)
        {
            ReadFull(Reader, Buffer);
            return BitConverter.ToUInt32(Buffer, 0);
        }

        private static PosterizePixel GetModel(Stream Reader)
        {
            byte[] Buffer = new byte[4];

            int Count = ReadUInt(Reader, Buffer);
            PosterizePixel Result = new PosterizePixel();

            // A zero or negative count yields an empty map. A repeated key overwrites the earlier
            // value through the indexer instead of throwing.
            for (int i = 0; i < Count; i++)
            {
                uint key = ReadUInt32(Reader, Buffer);
                Result[key] = ReadUInt(Reader, Buffer);
            }

            return Result;
        }


        private static int[] GetExpectedSet(Stream Reader)
        {
            byte[] Buffer = new byte[4];
            int Count = ReadUInt(Reader, Buffer);
            // A negative count makes this allocation throw.
            int[] Result = new int[Count];
            for (int i = 0; i < Count; i++)
            {
                Result[i] = ReadUInt(Reader, Buffer);
            }
            return Result;
        }
    }
}
#pragma warning restore 1591
