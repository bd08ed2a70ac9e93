/*
 * Works out the text encoding of an XML document, first from a byte order mark or the byte pattern
 * of its first char, then from the encoding attribute of its XML declaration. CanSetIP is the byte
 * entry point. FindSetting picks an encoding and reports the BOM length and how many bytes trail
 * the low byte of each code unit. GetSpans8 finds where the first '>' code unit ends, and that
 * slice is decoded and handed to Command2. Command2 also works on a string directly: ClearSetting
 * strips a BOM char, then the declaration is scanned with the separator and quote helpers.
 */
using System;
using System.Text;

namespace FlexCel.Core
{
    internal static class AcceptElement
    {
        /// <summary>
        /// Returns true for the separator chars the scanners skip: space, tab, CR, LF and char code
        /// 16.
        /// </summary>
        private static bool LoadWordList(char StartKey)
        {
            switch ((ushort)StartKey)
            {
                case 32: //space
                case 9: //tab
                case 13: //cr
                case 10: //lf
                case 16:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Advances the index past a run of separators, stopping at the first other char or at the
        /// string length, so on return the index can equal Length.
        /// </summary>
        private static void OnErrorMessage(string NewListName, ref int EventStreamId)
        {
            while (EventStreamId < NewListName.Length && LoadWordList(NewListName[EventStreamId])) EventStreamId++;
        }

        /// <summary>
        /// Counterpart of OnErrorMessage that advances past a run of non-separators. This lets the
        /// scanner jump a whole word such as version="1.0" once its first char fails to match.
        /// </summary>
        private static void OnTextEntered(string Reputation, ref int MaxPoolSize)
        {
            while (MaxPoolSize < Reputation.Length && !LoadWordList(Reputation[MaxPoolSize])) MaxPoolSize++;
        }



        /// <summary>
        /// Reads a quoted value at IsBound, which must be a ' or " char, and requires the same char
        /// to close it. Protection returns the index of the closing quote. For "utf-8" starting at
        /// index 30, the result is utf-8 and Protection is 36. The method returns null when IsBound
        /// is not a quote or the quote is never closed, and returns an empty string for an empty
        /// value.
        /// </summary>
        private static string CtorNullType(string IsSynthetic, int IsBound, out int Protection)
        {
            Protection = IsBound + 1;
            if (IsSynthetic[IsBound] != '"' && IsSynthetic[IsBound] != '\'') return null;

            while (true)
            {
                if (Protection >= IsSynthetic.Length) return null;
                if (IsSynthetic[Protection] == IsSynthetic[IsBound]) return IsSynthetic.Substring(IsBound + 1, Protection - IsBound - 1);

                Protection++;
            }
        }

        /// <summary>
        /// Returns the encoding named by the declaration's encoding attribute, or the fallback when
        /// there is no declaration, attribute or usable value. The scan starts right after
        /// "&lt;?xml" and stops at "?&gt;". Calendarname counts how many chars of "encoding" have
        /// matched so far, with separators between them skipped.
        /// </summary>
        public static Encoding Command2(ref string AssertMessage, Encoding AppInfo)
        {
            Encoding Result = AppInfo;
            if (string.IsNullOrEmpty(AssertMessage)) return Result;
            // Runs before the <?xml test because a leading BOM char would hide the declaration; an
            // encoding found here replaces AppInfo as the fallback for every later return.
            ClearSetting(ref AssertMessage, ref Result);

            if (!AssertMessage.StartsWith("<?xml", StringComparison.Ordinal)) return Result;

            int IsValueAsMatrix = 5;
            const string AbstractView = "encoding";
            int FalseBool = AssertMessage.Length;
            int Calendarname = 0;
            while (IsValueAsMatrix < FalseBool)
            {
                if (AssertMessage[IsValueAsMatrix - 1] == '?' && AssertMessage[IsValueAsMatrix] == '>') break;

                OnErrorMessage(AssertMessage, ref IsValueAsMatrix);
                // A matching char advances Calendarname, while a mismatch resets it and skips the
                // rest of that word. In <?xml version="1.0" encoding="utf-8"?> the whole of
                // version="1.0" is passed over, and matching restarts at the next word.
                if (AssertMessage[IsValueAsMatrix] == AbstractView[Calendarname])
                {
                    Calendarname++;
                    if (Calendarname == AbstractView.Length)
                    {
                        // Once all eight chars match, the scan expects optional separators, '=',
                        // optional separators, then a quoted name; anything else returns Result.
                        IsValueAsMatrix++;
                        OnErrorMessage(AssertMessage, ref IsValueAsMatrix);
                        if (AssertMessage[IsValueAsMatrix] != '=') return Result;

                        IsValueAsMatrix++;
                        OnErrorMessage(AssertMessage, ref IsValueAsMatrix);
                        int LetKeyword;
                        var SmtpServer = CtorNullType(AssertMessage, IsValueAsMatrix, out LetKeyword);
                        if (string.IsNullOrEmpty(SmtpServer)) return Result;

                        try
                        {
                            return Encoding.GetEncoding(SmtpServer);
                        }
                        catch (ArgumentException)
                        {
                            // Encoding.GetEncoding throws ArgumentException for a name it does not
                            // know. In that case the text between the quotes is replaced by
                            // Result.WebName, keeping both quotes, because IsValueAsMatrix points
                            // at the opening quote and LetKeyword at the closing one. The string
                            // returned through ref then names the encoding actually used.
                            AssertMessage = AssertMessage.Substring(0, IsValueAsMatrix + 1) + Result.WebName + AssertMessage.Substring(LetKeyword);
                            return Result;
                        }
                    }
                    IsValueAsMatrix++;
                }
                else
                {
                    Calendarname = 0;
                    IsValueAsMatrix++;
                    OnTextEntered(AssertMessage, ref IsValueAsMatrix);
                }
            }
            return Result;
        }

        /// <summary>
        /// Strips a byte order mark seen as the first one or two chars and sets BuilderStack to the
        /// encoding named in that case's comment. Strings under 5 chars are left alone. The
        /// two-char checks run before the single 0xFFFE check, which would otherwise also catch a
        /// string starting 0xFFFE, 0x0000.
        /// </summary>
        private static void ClearSetting(ref string Filepath, ref Encoding BuilderStack)
        {
            if (Filepath == null || Filepath.Length < 5) return;

            if (Filepath[0] == 0 && Filepath[1] == 0xFFFE) //big endian UTF32
            {
                BuilderStack = new UTF32Encoding(true, true);
                Filepath = Filepath.Substring(2);
                return;
            }

            if (Filepath[0] == 0xFFFE && Filepath[1] == 0x0000) //little endian UTF32.
            {
                BuilderStack = Encoding.UTF32;
                Filepath = Filepath.Substring(2);
                return;
            }

            if (Filepath[0] == 0xFFFE) //big endian UTF16
            {
                BuilderStack = Encoding.BigEndianUnicode;
                Filepath = Filepath.Substring(1);
                return;
            }

            if (Filepath[0] == 0xFEFF) //little endian UTF16
            {
                BuilderStack = Encoding.Unicode;
                Filepath = Filepath.Substring(1);
                return;
            }
        }

        /// <summary>
        /// Returns the index just past the code unit that holds the first '&gt;' byte, searching
        /// from index 1. CorObjectValue is the number of bytes that follow that byte within its
        /// unit. For UTF-16 LE, a '&gt;' at byte 40 gives 40 + 1 + 1 = 42, which covers its zero
        /// high byte. The method returns -1 when there is no '&gt;'.
        /// </summary>
        private static int GetSpans8(byte[] ResponseCodec, int CorObjectValue)
        {
            for (int i = 1; i < ResponseCodec.Length; i++)
            {
                if (ResponseCodec[i] == (byte)'>') return i + 1 + CorObjectValue;
            }

            return -1;
        }

        /// <summary>
        /// UniqueKey returns the BOM length, which is where decoding starts. Only the bytes up to
        /// the end of the first '&gt;' unit are decoded, and when there is no '&gt;' the BOM-based
        /// guess is returned unchanged.
        /// </summary>
        internal static Encoding CanSetIP(byte[] NetworkWrites, Encoding ShowModifiers, out int UniqueKey)
        {
            int FunctionName;
            Encoding Result = FindSetting(NetworkWrites, ShowModifiers, out FunctionName, out UniqueKey);

            int Resume = GetSpans8(NetworkWrites, FunctionName);
            if (Resume <= 0) return Result;

            var s = Result.GetString(NetworkWrites, UniqueKey, Resume - UniqueKey);
            return Command2(ref s, Result);
        }

        /// <summary>
        /// GoBack reports the bytes after the low byte of each code unit: 3 for UTF-32 LE, 1 for
        /// UTF-16 LE, 0 otherwise. TokenPosition is the BOM length to skip. Null input or fewer
        /// than 5 bytes returns Stacktrace; at least 5 bytes also keeps every index the helpers
        /// read in range.
        /// </summary>
        internal static Encoding FindSetting(byte[] AutoHideSize, Encoding Stacktrace, out int GoBack, out int TokenPosition)
        {
            GoBack = 0;
            if (AutoHideSize == null || AutoHideSize.Length < 5)
            {
                TokenPosition = 0;
                return Stacktrace;
            }

            if (UriToNameTest(AutoHideSize, new byte[] { 0, 0, 0xfe, 0xff })) //big endian UTF32
            {
                TokenPosition = 4;
                return new UTF32Encoding(true, true);
            }

            // Must be tested before the UTF-16 LE mark, since this mark starts with those same two
            // bytes.
            if (UriToNameTest(AutoHideSize, new byte[] { 0xff, 0xfe, 0, 0 })) //little endian UTF32.
            {
                GoBack = 3;
                TokenPosition = 4;
                return Encoding.UTF32;
            }

            if (UriToNameTest(AutoHideSize, new byte[] { 0xfe, 0xff })) //big endian UTF16
            {
                TokenPosition = 2;
                return Encoding.BigEndianUnicode;
            }

            // PrecedenceTest also requires the byte after the mark to be nonzero.
            if (PrecedenceTest(AutoHideSize, new byte[] { 0xff, 0xfe })) //little endian UTF16
            {
                GoBack = 1;
                TokenPosition = 2;
                return Encoding.Unicode;
            }

            if (UriToNameTest(AutoHideSize, new byte[] { 0xef, 0xbb, 0xbf })) //UTF8
            {
                TokenPosition = 3;
                return Encoding.UTF8;
            }

            //No BOM, try without it.
            TokenPosition = 0;

            // With no BOM, an ASCII first char leaves zero bytes that show the width and order.
            // Three zeros then a nonzero byte means UTF-32 BE, and a nonzero byte then three zeros
            // means UTF-32 LE. One zero then a nonzero byte means UTF-16 BE, nonzero then zero
            // means UTF-16 LE, and anything else is UTF-8. The four-byte patterns go first because
            // a UTF-32 LE start also passes the UTF-16 LE test.
            if (PrecedenceTest(AutoHideSize, new byte[] { 0, 0, 0 })) return new UTF32Encoding(true, true); //big endian UTF32
            if (TestUndefined(AutoHideSize, new byte[] { 0, 0, 0 }))
            {
                GoBack = 3;
                return Encoding.UTF32; //little endian UTF32.
            }
            if (PrecedenceTest(AutoHideSize, new byte[] { 0 })) return Encoding.BigEndianUnicode; //big endian UTF16
            if (TestUndefined(AutoHideSize, new byte[] { 0 }))
            {
                GoBack = 1;
                return Encoding.Unicode; //little endian UTF16
            }
            return Encoding.UTF8;
        }

        /// <summary>
        /// True when LastName starts with the given bytes; callers keep LastName at least that
        /// long.
        /// </summary>
        private static bool UriToNameTest(byte[] LastName, byte[] UriElements)
        {
            for (int i = 0; i < UriElements.Length; i++)
            {
                if (LastName[i] != UriElements[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// Prefix match that also needs a nonzero byte right after the prefix.
        /// </summary>
        private static bool PrecedenceTest(byte[] Adapter, byte[] Entity)
        {
            if (!UriToNameTest(Adapter, Entity)) return false;
            if (Adapter[Entity.Length] == 0) return false;

            return true;
        }

        /// <summary>
        /// Needs a nonzero first byte followed by the given bytes, that is, the pattern shifted by
        /// one.
        /// </summary>
        private static bool TestUndefined(byte[] Decorator, byte[] AppSecret)
        {
            if (Decorator[0] == 0) return false;
            for (int i = 0; i < AppSecret.Length; i++)
            {
                if (Decorator[i + 1] != AppSecret[i]) return false;
            }

            return true;
        }
    }
}
