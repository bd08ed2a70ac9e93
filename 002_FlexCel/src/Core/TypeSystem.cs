/*
 * Picks the text encoding of a byte buffer, mainly for XML. RollbackTo checks the first bytes for
 * byte-order marks and zero-byte patterns. TryGetService decodes up to the first '>' with that
 * guess, and TestToJson reads an encoding attribute from an "<?xml" declaration. The guess is kept
 * when the attribute is missing or unusable.
 */
using System;
using System.Text;
using System.Data;

#pragma warning disable 1591

namespace FlexCel.Core
{
    [LogManager]
    internal static class TypeSystem
    {
        #region Encodings

        private static bool IsSpace(char c)
        {
            switch ((ushort)c)
            {
                case 09: //horizontal tab
                case 10: //line break
                case 13: //carriage return
                case 16: //old lb
                case 32: //space
                    return true;
            }
            return false;
        }

        private static void SkipSpaces(string s, ref int i)
        {
            while (i < s.Length && IsSpace(s[i])) i++;
        }

        private static void SkipNonSpaces(string s, ref int i)
        {
            while (i < s.Length && !IsSpace(s[i])) i++;
        }

        private static string ReadQuoted(string s, int index, out int end)
        {
            end = index + 1;
            // Only a single or double quote starts a value, and the same character must close it.
            // end is left on the closing quote, and a missing close returns null.
            if (s[index] != '"' && s[index] != '\'') return null;
            while (end < s.Length && s[end] != s[index])
            {
                end++;
            }
            if (end >= s.Length) return null;
            return s.Substring(index + 1, end - index - 1);
        }

        public static Encoding TestToJson(ref string s, Encoding defaultValue)
        {
            if (string.IsNullOrEmpty(s)) return defaultValue;
            if (!s.StartsWith("<?xml", StringComparison.Ordinal)) return defaultValue;

            // The scan starts just after "<?xml" and stops at "?>". Each token is matched against
            // "encoding" one character at a time, and a mismatch skips the rest of that token.
            string text = "encoding";
            int i = 5; //"<?xml".Lenth;
            int end = s.Length;
            int j = 0;
            while (i < end)
            {
                if (s[i - 1] == '?' && s[i] == '>') break; //no need to check for i>0.

                SkipSpaces(s, ref i);

                if (s[i] == text[j])
                {
                    j++;
                    if (j == text.Length)
                    {
                        //found encoding.
                        i++;
                        SkipSpaces(s, ref i);
                        if (s[i] != '=') return defaultValue;
                        i++;
                        SkipSpaces(s, ref i);
                        int stringEnd;
                        string charSet = ReadQuoted(s, i, out stringEnd);
                        if (string.IsNullOrEmpty(charSet)) return defaultValue;
                        try
                        {
                            return Encoding.GetEncoding(charSet);
                        }
                        catch (ArgumentException)
                        {
                            // An unknown name is replaced in s by the fallback's WebName, and both
                            // quotes are kept. Example: with UTF-8 as the fallback, encoding="foo"
                            // becomes encoding="utf-8".
                            if (defaultValue != null)
                                s = s.Substring(0, i + 1) + defaultValue.WebName + s.Substring(stringEnd);
                            return defaultValue;
                        }
                    }
                    i++;
                }
                else
                {
                    j = 0;
                    i++;
                    SkipNonSpaces(s, ref i);
                }
            }
            return defaultValue;
        }

        private static int FindTagEnd(byte[] bytes, int offset)
        {
            // Returns the index just past the first '>' byte, searched from index 1, plus offset.
            // In little-endian UTF-16 and UTF-32 this keeps the zero bytes of that character; -1
            // is returned when there is no '>'.
            for (int i = 1; i < bytes.Length; i++)
            {
                if (bytes[i] == '>') return i + 1 + offset;
            }

            return -1;
        }

        internal static Encoding TryGetService(byte[] contents, Encoding defaultEncoding)
        {
            int offset;
            Encoding e = RollbackTo(contents, defaultEncoding, out offset);

            int i = FindTagEnd(contents, offset);

            if (i <= 0) return e;
            // Only the bytes up to and including the first tag end are decoded and searched.
            string s = e.GetString(contents, 0, i);

            return TestToJson(ref s, e);
        }

        internal static Encoding RollbackTo(byte[] array, Encoding defaultEncoding, out int offset)
        {
            offset = 0;
            // Fewer than five bytes keep the default. With five or more, no signature test below
            // reads past index 3, so none runs past the end.
            if (array == null || array.Length < 5) return defaultEncoding;

            // The tests run in order and the first match wins. The four-byte patterns come before
            // the two-byte ones they start with, and the two-byte test also requires a non-zero
            // byte after the mark.
            if (HasSignature(array, new byte[] { 0x00, 0x00, 0xFE, 0xFF }))
            {
                return new UTF32Encoding(true, true);
            }
            if (HasSignature(array, new byte[] { 0xFF, 0xFE, 0x00, 0x00 }))
            {
                // offset counts the zero bytes that follow an ASCII byte in this encoding, so that
                // FindTagEnd can include them.
                offset = 3;
                return Encoding.UTF32;
            }
            if (HasSignature(array, new byte[] { 0xFE, 0xFF }))
            {
                return Encoding.BigEndianUnicode;
            }
            if (HasSignatureNotFollowedByZero(array, new byte[] { 0xFF, 0xFE }))
            {
                offset = 1;
                return Encoding.Unicode;
            }
            if (HasSignature(array, new byte[] { 0xEF, 0xBB, 0xBF }))
            {
                return Encoding.UTF8;
            }
            // Without a mark, where zero bytes fall among the first four bytes selects big- or
            // little-endian UTF-32 or UTF-16, as the return values show. Text with no such zeros
            // is read as UTF-8.
            if (HasSignatureNotFollowedByZero(array, new byte[] { 0x00, 0x00, 0x00 }))
            {
                return new UTF32Encoding(true, true);
            }
            if (HasSignatureAfterFirstByte(array, new byte[] { 0x00, 0x00, 0x00 }))
            {
                offset = 3;
                return Encoding.UTF32;
            }
            if (HasSignatureNotFollowedByZero(array, new byte[] { 0x00 }))
            {
                return Encoding.BigEndianUnicode;
            }
            if (HasSignatureAfterFirstByte(array, new byte[] { 0x00 }))
            {
                offset = 1;
                return Encoding.Unicode;
            }
            return Encoding.UTF8;
        }

        private static bool HasSignature(byte[] array, byte[] signature)
        {
            for (int i = 0; i < signature.Length; i++)
            {
                if (array[i] != signature[i]) return false;
            }
            return true;
        }

        private static bool HasSignatureNotFollowedByZero(byte[] bytes, byte[] signature)
        {
            if (!HasSignature(bytes, signature)) return false;

            if (bytes[signature.Length] == 0) return false;

            return true;
        }


        private static bool HasSignatureAfterFirstByte(byte[] bytes, byte[] signature)
        {
            if (bytes[0] == 0)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (bytes[i + 1] != signature[i]) return false;
            }
            return true;
        }
        #endregion

    }
}

#pragma warning restore 1591
