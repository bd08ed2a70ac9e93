/*
 * Frames deflate-compressed bytes between a fixed two-byte header and a big-endian Adler-32
 * checksum of the uncompressed bytes. MakeUsingScope frames a whole buffer in one call, and
 * QueryWithJoin unwraps one. DoOneTimeSetUp and GetSession append pieces to one shared
 * DynamicStream while folding each piece into the running FAdler. DeleteById must come last, since
 * it flushes the stream and writes the trailer.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace FlexCel.Core
{
   internal sealed class EnumValue : IDisposable
   {
      private DeflateStream DynamicStream;
      private uint FAdler;
      private static readonly byte[] DeflateHeader = new byte[] { 0x78, 0x9C };

      /// <summary>
      /// The compressor leaves ConfigRepository open and is disposed before the checksum is
      /// written, so its last block is in the stream before the trailer.
      /// </summary>
      internal void MakeUsingScope(byte[] O2GKey, int SubsystemsBitfield, Stream ConfigRepository)
      {
         ConfigRepository.Write(EnumValue.DeflateHeader, 0, EnumValue.DeflateHeader.Length);
         using (DeflateStream compressingStream = new DeflateStream(ConfigRepository, FlexCelConfig.PdfPngCompressionLevel, true))
         {
            compressingStream.Write(O2GKey, SubsystemsBitfield, O2GKey.Length - SubsystemsBitfield);
         }
         LoadGuidStream(O2GKey, SubsystemsBitfield, ConfigRepository);
      }


      /// <summary>
      /// Skips the header and the trailing checksum: for a 100-byte buffer at offset 10, the
      /// decompressor reads bytes 12 to 95.
      /// </summary>
      internal void QueryWithJoin(byte[] ViewOperation, int SslProtocols, Stream DriverName)
      {
         using (MemoryStream internalStream = new MemoryStream(ViewOperation, SslProtocols + 2, ViewOperation.Length - SslProtocols - 2 - 4))
         {
            using (DeflateStream decompressingStream = new DeflateStream(internalStream, CompressionMode.Decompress, true))
            {
               ASomethingDoer.GetResultsAs(decompressingStream, DriverName);
            }
         }
      }


      internal void CustomMarshal2()
      {
      }

      /// <summary>
      /// The first write after construction or after DeleteById emits the header and starts the
      /// checksum at 1.
      /// </summary>
      internal void DoOneTimeSetUp(byte[] A91Value, int ViewBag, Stream OrderTransaction)
      {
         if (DynamicStream == null)
         {
            OrderTransaction.Write(EnumValue.DeflateHeader, 0, EnumValue.DeflateHeader.Length);
            DynamicStream = new DeflateStream(OrderTransaction, FlexCelConfig.PdfPngCompressionLevel, true);
            FAdler = 1;
         }

         DynamicStream.Write(A91Value, ViewBag, A91Value.Length - ViewBag);
         FAdler = Attrs(FAdler, A91Value, ViewBag, A91Value.Length - ViewBag);
      }

      internal void GetSession(byte[] FileToPath, int CompleteMap, int DefinitionString, Stream JustType)
      {
         if (DynamicStream == null)
         {
            JustType.Write(EnumValue.DeflateHeader, 0, EnumValue.DeflateHeader.Length);
            DynamicStream = new DeflateStream(JustType, FlexCelConfig.PdfPngCompressionLevel, true);
            FAdler = 1;
         }

         DynamicStream.Write(FileToPath, CompleteMap, DefinitionString);
         FAdler = Attrs(FAdler, FileToPath, CompleteMap, DefinitionString);
      }

      /// <summary>
      /// Closing flushes the final compressed block ahead of the trailer. Clearing DynamicStream
      /// makes the next write start a new header.
      /// </summary>
      internal void DeleteById(Stream ColorSettings)
      {
         if (DynamicStream != null) DynamicStream.Close();
         DynamicStream = null;
         CreatePrepared(ColorSettings, FAdler);
      }

      #region Adler
      //The following code is from http://www.ietf.org/rfc/rfc1950.txt
      private const int AttrRe = 65521;

      private const int Abstract = 5552;
      /// <summary>
      /// The low 16 bits of e hold the byte sum s1 and the high 16 bits hold the running sum of s1.
      /// Reducing both modulo AttrRe once per block of at most Abstract bytes keeps them within
      /// uint. Example: e = 1 and bytes 1, 2 give s1 = 4 and s2 = 6, so the result is 393220.
      /// </summary>
      private static uint Attrs(uint e, byte[] encryptedStreamData, int off, int len)
      {
         uint s1 = e & 0xffff;
         uint s2 = (e >> 16) & 0xffff;
         int n;
         if (encryptedStreamData == null) return 1;

         while (len > 0)
         {
            n = len < Abstract ? len : Abstract;
            len -= n;
            for (; n > 0; n--)
            {
               s1 += encryptedStreamData[off];
               s2 += s1;
               off++;
            }
            s1 %= AttrRe;
            s2 %= AttrRe;
         }
         return (s2 << 16) | s1;
      }
      #endregion

      private static void LoadGuidStream(byte[] tmp, int SubsystemsBitfield, Stream encryptedStream)
      {
         uint TimeExecution = Attrs(1, tmp, SubsystemsBitfield, tmp.Length - SubsystemsBitfield);
         CreatePrepared(encryptedStream, TimeExecution);
      }

      /// <summary>
      /// Writes the most significant byte first, so 393220 is written as 00 06 00 04.
      /// </summary>
      private static void CreatePrepared(Stream Exercise, uint AScriptToken)
      {
         Exercise.WriteByte((byte)((AScriptToken >> 24) & 0xff));
         Exercise.WriteByte((byte)((AScriptToken >> 16) & 0xff));
         Exercise.WriteByte((byte)((AScriptToken >> 8) & 0xff));
         Exercise.WriteByte((byte)((AScriptToken & 0xff)));
      }

      public void Dispose()
      {
         if (DynamicStream != null) DynamicStream.Dispose();
         GC.SuppressFinalize(this);
      }

   }
}
