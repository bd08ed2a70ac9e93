/*
 * Reads and writes length-prefixed strings in byte buffers. A record holds a character count (one
 * byte, two bytes, or supplied by the caller) and an option byte whose bit 0 picks one or two
 * bytes per character. The option byte may be followed by a two-byte count when bit 3 is set and a
 * four-byte field when bit 2 is set, and the text comes after these. The methods measure such
 * records, decode them, follow text across chained TagsSample chunks, and write or test strings as
 * single bytes.
 */
using FlexCel.Core;
using System;
using System.Text;

namespace FlexCel.XlsAdapter
{
    internal static class HeightTree
    {
        /// <summary>
        /// Returns the record's total size in bytes: the header bytes read, plus the count shifted
        /// by the character width, plus four bytes per unit of the bit 3 count, plus the bit 2
        /// value. A two-byte count of 5 with option byte 1 and no other flags gives 3 + (5 &lt;&lt;
        /// 1) = 13.
        /// </summary>
        internal static long EncryptMessage(bool IsPrimaryBlob, byte[] HeaderView, int HasGet, bool TopExpression, long TrueBool)
        {
            int FirstReceived = HasGet;
            long PlaceState = 0;
            // With TopExpression set, the count comes from TrueBool and no count bytes are read.
            if (TopExpression)
                PlaceState = TrueBool;
            else
            {
                if (IsPrimaryBlob)
                {
                    PlaceState = OpenInput.MarkAsReserved(HeaderView, FirstReceived);
                    FirstReceived += 2;
                }
                else
                {
                    PlaceState = HeaderView[FirstReceived];
                    FirstReceived++;
                }
            }

            byte BackColor = HeaderView[FirstReceived]; FirstReceived++;
            byte CountEntries = (byte)(BackColor & 0x1);
            long Diviner = 0L;
            if ((BackColor & 0x8) == 0x8)
            {
                Diviner = OpenInput.MarkAsReserved(HeaderView, FirstReceived);
                FirstReceived += 2;
            }
            long NbrLoaded = 0L;
            if ((BackColor & 0x4) == 0x4)
            {
                NbrLoaded = OpenInput.IsTestMethod(HeaderView, FirstReceived);
                FirstReceived += 4;
            }

            return FirstReceived - (long)HasGet + (PlaceState << CountEntries) + (Diviner << 2) + NbrLoaded;
        }

        /// <summary>
        /// Writes each character as one byte at RoomId + i. At the first character above 255 it
        /// stops and returns false, leaving the earlier bytes already written.
        /// </summary>
        internal static bool TestTryCatch(string FastMod, byte[] IsAbsoluteUri, int RoomId)
        {
            for (int i = 0; i < FastMod.Length; i++)
            {
                if (FastMod[i] <= 255)
                    IsAbsoluteUri[i + RoomId] = (byte)FastMod[i];
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Never stops early: characters above 255 become '?', and the result is true only when no
        /// character was replaced.
        /// </summary>
        internal static bool TransSt(string IsAutoLayout, byte[] FacebookName, int JobHasFired)
        {
            bool hasUnicode = true;

            for (int i = 0; i < IsAutoLayout.Length; i++)
            {
                if (IsAutoLayout[i] <= 255)
                    FacebookName[i + JobHasFired] = (byte)IsAutoLayout[i];
                else
                {
                    FacebookName[i + JobHasFired] = (byte)'?';
                    hasUnicode = false;
                }
            }

            return hasUnicode;
        }

        /// <summary>
        /// True when any character needs more than one byte; an empty string gives false.
        /// </summary>
        internal static bool SetCapped(string TabStrip)
        {
            for (int i = 0; i < TabStrip.Length; i++)
            {
                if (TabStrip[i] > 255)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Maps each byte to the char with the same code. The count is clipped to the buffer end,
        /// so start 8 and count 5 on a 10-byte array read 2 bytes.
        /// </summary>
        internal static string AddStatement(byte[] Representation, int Databases, int MapBsonArrayTo)
        {
            if (MapBsonArrayTo + Databases > Representation.Length) MapBsonArrayTo = Representation.Length - Databases;

            StringBuilder TempStr = new StringBuilder(MapBsonArrayTo);
            TempStr.Length = MapBsonArrayTo;
            for (int i = 0; i < MapBsonArrayTo; i++)
                TempStr[i] = (char)Representation[i + Databases];

            return TempStr.ToString();
        }

        /// <summary>
        /// Measures like EncryptMessage and also decodes the text. If the buffer ends right after
        /// the count, it returns an empty string with the count's size. Each flag field is read
        /// only when at least two bytes remain.
        /// </summary>
        internal static void ReadFooter(bool RotationY, byte[] ScopeVariables, int IsBuffering, bool LabelText, long DefaultCursor, out string XrdElements, out long AutoIndexId)
        {
            int FirstReceived = IsBuffering;
            long PlaceState = 0L;
            if (LabelText)
                PlaceState = DefaultCursor;
            else
            {
                if (RotationY)
                {
                    PlaceState = OpenInput.MarkAsReserved(ScopeVariables, FirstReceived);
                    FirstReceived += 2;
                }
                else
                {
                    PlaceState = ScopeVariables[FirstReceived];
                    FirstReceived++;
                }
            }

            if (FirstReceived >= ScopeVariables.Length)
            {
                XrdElements = "";
                AutoIndexId = FirstReceived - IsBuffering;
                return;
            }

            byte BackColor = ScopeVariables[FirstReceived]; FirstReceived++;
            byte CountEntries = (byte)(BackColor & 0x1);
            long Diviner = 0L;
            if ((BackColor & 0x8) == 0x8 && ScopeVariables.Length > FirstReceived + 1)
            {
                Diviner = OpenInput.MarkAsReserved(ScopeVariables, FirstReceived);
                FirstReceived += 2;
            }
            long NbrLoaded = 0L;
            if ((BackColor & 0x4) == 0x4 && ScopeVariables.Length > FirstReceived + 1)
            {
                NbrLoaded = OpenInput.IsTestMethod(ScopeVariables, FirstReceived);
                FirstReceived += 4;
            }

            // The size is computed before decoding, and the text begins after the flag fields.
            AutoIndexId = FirstReceived - (long)IsBuffering + (PlaceState << CountEntries) + (Diviner << 2) + NbrLoaded;

            if (CountEntries == 0)
                XrdElements = HeightTree.AddStatement(ScopeVariables, FirstReceived, (int)PlaceState);
            else
                XrdElements = Encoding.Unicode.GetString(ScopeVariables, FirstReceived, (int)PlaceState * 2);
        }

        /// <summary>
        /// Appends to IsPublished until it holds Descrption characters, reading from Navigate at
        /// OtherSub; both are advanced by ref, so the caller can continue after the string.
        /// </summary>
        internal static void GetShowCmd(ref TagsSample Navigate, ref int OtherSub, StringBuilder IsPublished, byte IsMissing, ref byte Tenant, int Descrption)
        {
            byte StencilNumber = IsMissing;
            // TempSize is the number of bytes left in the current chunk.
            int TempSize = Navigate.VisualTop - OtherSub; if (TempSize < 0) MapReader.JobsPaused(XlsErr.ErrReadingRecord); //This SHOULD never happen. We don't use UNC ctlseqs...
            // When the chunk is exhausted and text remains, moving to CancelMessage skips its
            // first byte, which is re-read as the option byte. If that byte switches to two-byte
            // characters, bit 0 is also set on Tenant.
            if (TempSize == 0 && Descrption > 0)
            {
                OtherSub = 1; //skip unc code
                if (Navigate.CancelMessage == null) MapReader.JobsPaused(XlsErr.ErrReadingRecord); //Same as above.
                Navigate = Navigate.CancelMessage;
                StencilNumber = Navigate.TypeInfos[0];
                if ((StencilNumber & 1) == 1 && (Tenant & 1) == 0) Tenant = (byte)(Tenant | 1);
            }
            TempSize = Navigate.VisualTop - OtherSub;

            int KeywordChars = 0;
            int MinChar = 0;
            if ((StencilNumber & 1) == 0) //Latin 1
                MinChar = 1;
            else //Unicode
                MinChar = 2;
            // Bytes still needed are the remaining characters times the width. With 10 Latin-1
            // characters wanted and 4 bytes left, 4 are read and the call recurses; if the next
            // chunk is two-byte, it then needs 12 bytes for the 6 characters left.
            KeywordChars = (Descrption - IsPublished.Length) * MinChar;

            int BufferSize = 0;
            if (KeywordChars <= TempSize)
                BufferSize = KeywordChars;
            else
                BufferSize = TempSize;

            if ((StencilNumber & 1) == 0) //Latin 1
                IsPublished.Append(HeightTree.AddStatement(Navigate.TypeInfos, OtherSub, BufferSize));
            else
                IsPublished.Append(Encoding.Unicode.GetString(Navigate.TypeInfos, OtherSub, BufferSize));

            OtherSub = OtherSub + BufferSize;
            if (KeywordChars > TempSize)
                GetShowCmd(ref Navigate, ref OtherSub, IsPublished, StencilNumber, ref Tenant, Descrption);
        }

        /// <summary>
        /// With an encoding, reads a one- or two-byte count and decodes that many bytes with it;
        /// without one, ReadFooter parses the count and option byte.
        /// </summary>
        internal static string ExecuteScalar(bool AuthorAge, byte[] PrefixString, int IsConnecting, Encoding HasBeenFlushed)
        {
            if (HasBeenFlushed != null)
            {
                int CharNums;
                int CharPos;
                if (AuthorAge)
                {
                    CharNums = OpenInput.MarkAsReserved(PrefixString, IsConnecting);
                    CharPos = IsConnecting + 2;
                }
                else
                {
                    CharNums = PrefixString[IsConnecting];
                    CharPos = IsConnecting + 1;
                }

                return HasBeenFlushed.GetString(PrefixString, CharPos, CharNums);
            }
            ReadFooter(AuthorAge, PrefixString, IsConnecting, false, 0L, out string x, out long _);
            return x;
        }

        /// <summary>
        /// The caller supplies the count. With an encoding it is a byte count starting at
        /// IsWarning; without one, ReadFooter reads the option byte at IsWarning.
        /// </summary>
        internal static string GetScopeUri(bool TheGuid2, byte[] ClientMode, int IsWarning, int IconSize, Encoding ArchiveEvery)
        {
            if (ArchiveEvery != null)
            {
                return ArchiveEvery.GetString(ClientMode, IsWarning, IconSize);
            }
            ReadFooter(TheGuid2, ClientMode, IsWarning, true, IconSize, out string x, out long _);
            return x;
        }

        /// <summary>
        /// The same offset serves as both the kept prefix length and the string start.
        /// </summary>
        internal static byte[] CreatePoints(bool IsMethodOwned, byte[] TypeRequested, int OutputFiles, Encoding ReplyEmails)
        {
            return ConvertArray(IsMethodOwned, TypeRequested, OutputFiles, OutputFiles, ReplyEmails);
        }

        /// <summary>
        /// Keeps the first FooValueBar bytes, decodes the string at HasWarnings, and appends what
        /// CacheHelpers produces from it; the new array's size is the prefix plus TranslatedAdd().
        /// An empty input is returned as the same array.
        /// </summary>
        internal static byte[] ConvertArray(bool MailService, byte[] TestProperty1, int FooValueBar, int HasWarnings, Encoding InLock)
        {
            if (TestProperty1.Length == 0) return TestProperty1;

            string Provider = ExecuteScalar(MailService, TestProperty1, HasWarnings, InLock);
            CacheHelpers TranslatorList =
                new CacheHelpers(PpidGeneration.Personal, Provider, null, false);
            byte[] Suffix = new byte[FooValueBar + TranslatorList.TranslatedAdd()];
            Array.Copy(TestProperty1, 0, Suffix, 0, FooValueBar);
            TranslatorList.NewTestEvent(Suffix, FooValueBar);

            return Suffix;
        }
    }
}
