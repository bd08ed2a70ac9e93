/*
 * Works out which text encoding a block of XML uses. It first checks the leading bytes for a byte
 * order mark or for the zero-byte pattern that a leading ASCII character leaves in UTF-16 or
 * UTF-32, and then reads the encoding attribute of the XML declaration. Rename drives the whole
 * sequence: ShouldBe guesses from the bytes, FindTagEnd cuts out the bytes up to the first '>',
 * and TestDateOnly decodes and parses that declaration. Every member is static and they share no
 * state, so each call stands alone.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal static class CodeValueDto
    {

        #region Encoding Detection
        private static bool IsXmlWhitespace(char c)
        {
            ushort ucs4 = (ushort)c;
            switch (ucs4)
            {
                case 0x9:
                case 0xA:
                case 0xD:
                case 0x10:
                case 0x20:
                    return true;
            }
            return false;
        }

        private static void SkipWhitespace(string Content, ref int Pos)
        {
            while (Pos < Content.Length && IsXmlWhitespace(Content[Pos])) Pos++;
        }

        private static void SkipToWhitespace(string Content, ref int Pos)
        {
            while (Pos < Content.Length && !IsXmlWhitespace(Content[Pos])) Pos++;
        }

        /// <summary>
        /// Returns the data on a quoted attribute and the position of the end of the atttibute. The position will be after the quote close, or -1 on error.
        /// </summary>
        private static string FetchAttribute(string Content, int Start, out int EndPos)
        {

            // On success EndPos stays on the closing quote, which must be the same quote character
            // that opened the value, so the value may contain the other kind of quote.
            EndPos = Start + 1;

            //Attribute must start with a quote.
            if (Content[Start] != '"' && Content[Start] != '\'')
                return null;

            while (true)
            {
                //If no more space in the string it is an invalid xml.
                if (EndPos >= Content.Length) { return null; }

                if (Content[EndPos] == Content[Start]) return Content.Substring(Start + 1, EndPos - Start - 1);

                EndPos++;
            }
        }


        /// <summary>
        /// Updates the content string to detect the encoding from the XML declaration. Returns the detected encoding or the default encoding if no encoding was detected.
        /// </summary>
        /// <param name="Content">Content string to update.</param>
        /// <param name="DefaultEncoding">Default encoding to use.</param>
        /// <returns>Detected encoding.</returns>
        public static System.Text.Encoding TestDateOnly(ref string Content, System.Text.Encoding DefaultEncoding)
        {
            System.Text.Encoding Result = DefaultEncoding;
            if (string.IsNullOrEmpty(Content)) return Result;

            // A byte order mark that survived decoding has to be stripped here, or the "<?xml"
            // prefix test below would fail.
            DetectBomInString(ref Content, ref Result);

            if (!Content.StartsWith("<?xml", StringComparison.Ordinal)) return Result;

            int i = 5;
            int Count = Content.Length;

            int j = 0;
            // The loop is a small matcher for "encoding": j counts how many of its letters have
            // matched so far, and the loop stops at "?>".
            while (i < Count)
            {
                // Content[i - 1] is always inside the string, because i starts at 5, just past
                // "<?xml".
                if (Content[i - 1] == '?' && Content[i] == '>') break;
                SkipWhitespace(Content, ref i);

                // A wrong letter resets j and skips the rest of that token. For example, in
                // version="1.0" the 'v' fails, so the scan jumps to the next space.
                if (Content[i] == "encoding"[j])
                {
                    j++;
                    if (j == "encoding".Length)
                    {
                        i++;

                        //Whitespace is not allowed here, but Excel sometimes saves the whitespace at the beginning
                        SkipWhitespace(Content, ref i);

                        // Without '=' after the name, the default or BOM-derived encoding is kept.
                        if (Content[i] != '=') return Result;

                        i++;

                        //Whitespace is not allowed here, but Excel sometimes saves the whitespace at the beginning
                        SkipWhitespace(Content, ref i);

                        int ICopy;
                        string theEncoding = FetchAttribute(Content, i, out ICopy);
                        if (string.IsNullOrEmpty(theEncoding)) return Result;

                        try
                        {
                            return System.Text.Encoding.GetEncoding(theEncoding);
                        }
                        catch (System.ArgumentException)
                        {
                            // If the name is not a known encoding, the text between the quotes is
                            // replaced with the fallback's WebName, so the caller's string
                            // declares an encoding that can be used. For example, encoding="foo"
                            // with a UTF-8 fallback becomes encoding="utf-8".
                            Content = Content.Substring(0, i + 1) + Result.WebName + Content.Substring(ICopy);
                            return Result;
                        }
                    }
                    i++;
                }
                else
                {
                    j = 0;
                    i++;
                    SkipToWhitespace(Content, ref i);
                }
            }

            return Result;
        }

        private static void DetectBomInString(ref string Content, ref System.Text.Encoding Enc)
        {
            if (Content == null || Content.Length < 5) return;

            // The UTF-32 patterns are tested first because the single 0xfffe test below would also
            // match them.
            if (Content[0] == 0x0 && Content[1] == 0xfffe)
            {
                Enc = new System.Text.UTF32Encoding(true, true);
                Content = Content.Substring(2);
                return;
            }
            if (Content[0] == 0xfffe && Content[1] == 0x0)
            {
                Enc = (System.Text.Encoding.UTF32);
                Content = Content.Substring(2);
                return;
            }
            if (Content[0] == 0xfffe)
            {
                Enc = (System.Text.Encoding.BigEndianUnicode);
                Content = Content.Substring(1);
                return;
            }
            // U+FEFF at the start means the text was decoded in its own byte order, so it is taken
            // as little-endian UTF-16. A reversed mark (0xfffe) is taken as big-endian.
            if (Content[0] == 0xfeff)
            {
                Enc = (System.Text.Encoding.Unicode);
                Content = Content.Substring(1);
                return;
            }
        }


        /// <summary>
        /// Scanning starts at index 1 and stops at the first 0x3E byte, the '&gt;' character.
        /// </summary>
        private static int FindTagEnd(byte[] Data, int ExtraBytes)
        {
            for (int i = 1; i < Data.Length; i++)
                if (Data[i] == 0x3E)
                {
                    // ExtraBytes takes in the zero bytes that follow '>' in little-endian forms.
                    // For example, UTF-16LE stores 3E 00, so a '>' found at i gives i + 2, and
                    // UTF-32LE gives i + 4.
                    return i + 1 + ExtraBytes;
                }
            return -1;
        }

        internal static System.Text.Encoding Rename(byte[] Data, System.Text.Encoding DefaultEncoding, out int BomLength)
        {
            int ExtraBytes;

            System.Text.Encoding Result = ShouldBe(Data, DefaultEncoding, out ExtraBytes, out BomLength);

            int DeclEnd = FindTagEnd(Data, ExtraBytes);
            // A return of -1 means no '>' was found, so only the byte-based guess is available.
            if (DeclEnd <= 0) return Result;

            // The byte order mark is skipped, so the decoded declaration starts at "<?xml".
            string Decl = Result.GetString(Data, BomLength, DeclEnd - BomLength);

            // Decl is a local copy, so any rewrite of an unknown encoding name is thrown away here
            // and only the returned encoding matters.
            return TestDateOnly(ref Decl, Result);
        }

        internal static System.Text.Encoding ShouldBe(byte[] Data, System.Text.Encoding DefaultEncoding, out int ExtraBytes, out int BomLength)
        {
            ExtraBytes = 0;
            // At least five bytes are required because the pattern checks below read as far as
            // index 3.
            if (Data == null || Data.Length < 5)
            {
                BomLength = 0;
                return DefaultEncoding;
            }

            if (StartsWithBytes(Data, new byte[] { 0x0, 0x0, 0xfe, 0xff }))
            {
                BomLength = 4;
                return new System.Text.UTF32Encoding(true, true);
            }
            if (StartsWithBytes(Data, new byte[] { 0xff, 0xfe, 0x0, 0x0 }))
            {
                ExtraBytes = 3;
                BomLength = 4;
                return (System.Text.Encoding.UTF32);
            }
            if (StartsWithBytes(Data, new byte[] { 0xfe, 0xff }))
            {
                BomLength = 2;
                return (System.Text.Encoding.BigEndianUnicode);
            }
            // The check that the next byte is not zero keeps FF FE 00 from being read as UTF-16LE.
            if (StartsWithBytesNotFollowedByZero(Data, new byte[] { 0xff, 0xfe }))
            {
                ExtraBytes = 1;
                BomLength = 2;
                return (System.Text.Encoding.Unicode);
            }
            if (StartsWithBytes(Data, new byte[] { 0xef, 0xbb, 0xbf }))
            {
                BomLength = 3;
                return (System.Text.Encoding.UTF8);
            }
            BomLength = 0;
            // From here on there is no mark, and the guess relies on '<' being an ASCII character.
            // In UTF-16LE "<?" gives 3C 00 3F 00: it fails the three-zero tests and the
            // leading-zero test, and matches the nonzero-then-zero test.
            if (StartsWithBytesNotFollowedByZero(Data, new byte[] { 0x0, 0x0, 0x0 }))
            {
                return new System.Text.UTF32Encoding(true, true);
            }
            if (NonZeroFollowedByBytes(Data, new byte[] { 0x0, 0x0, 0x0 }))
            {
                ExtraBytes = 3;
                return (System.Text.Encoding.UTF32);
            }
            if (StartsWithBytesNotFollowedByZero(Data, new byte[] { 0x0 }))
            {
                return (System.Text.Encoding.BigEndianUnicode);
            }
            if (NonZeroFollowedByBytes(Data, new byte[] { 0x0 }))
            {
                ExtraBytes = 1;
                return (System.Text.Encoding.Unicode);
            }
            // UTF-8 is the fallback when no mark and no zero pattern matches.
            return (System.Text.Encoding.UTF8);
        }

        private static bool StartsWithBytes(byte[] Data, byte[] Prefix)
        {
            for (int i = 0; i < Prefix.Length; i++)
                if (Data[i] != Prefix[i])
                    return false;
            return true;
        }

        private static bool StartsWithBytesNotFollowedByZero(byte[] Data, byte[] Prefix)
        {
            if (!StartsWithBytes(Data, Prefix)) return false;
            if (Data[Prefix.Length] == 0x0) return false;
            return true;
        }

        /// <summary>
        /// Matches a nonzero first byte followed by Pattern, which is how a little-endian ASCII
        /// character looks.
        /// </summary>
        private static bool NonZeroFollowedByBytes(byte[] Data, byte[] Pattern)
        {
            if (Data[0] == 0x0) return false;

            for (int i = 0; i < Pattern.Length; i++)
                if (Data[i + 1] != Pattern[i])
                    return false;

            return true;
        }
        #endregion //Encoding Detection
    }
}
