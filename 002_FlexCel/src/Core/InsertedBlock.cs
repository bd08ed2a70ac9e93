using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Contains methods related to System.String (Used for flexcelvcl).
    /// This class is for internal use of FlexCel only, it might change in a future version. 
    /// </summary>
    static class InsertedBlock
    {
        private const int MaxUnicode = 0x10ffff;
        internal const int LowSurrogateStart = 0xD800;
        internal const int HighSurrogateStart = 0xDC00;
        internal const int HighSurrogateEnd = 0xDFFF;
        private const byte SpaceChar = 32;

        /// <summary>
        /// Moves aPos back by one when the cut at 1-based position i+aPos-1 would fall between the
        /// two halves of a surrogate pair, so the pair is never split.
        /// </summary>
        public static void GetPoints6(String str, int i, ref int aPos)
		{
			int pos = i + aPos - 1; //i is 1 indexed.
			if (str == null || pos < 1 || pos >= str.Length) return;
			if (PutBuffer(str, pos, i))  
				aPos--; // -- because in Pascal we're taking the char that splits the characters at pos-1 (The character pos)
		}

        /// <summary>
        /// Grows aPos by one when the character at 0-based i+aPos-1 starts a surrogate pair, so
        /// both halves are taken together.
        /// </summary>
        public static void AssociateDH(String str, int i, ref int aPos)
        {
            int pos = i + aPos - 1; //pos is 0 indexed for this method.
            if (str == null || pos < 0 || pos + 1 >= str.Length) return;
            if (BuildRoutes(str, pos))
                aPos++; //We're taking two characters.
        }

        /// <summary>
        /// True when the two characters ending at pos form a surrogate pair; pos must be at least
        /// start+1 so pos-1 stays inside the range.
        /// </summary>
        public static bool PutBuffer(String str, int pos, int start)
        {
            if (str == null || pos < start + 1 || pos >= str.Length) return false;
            return BuildRoutes(str, pos - 1);
        }

        public static bool BuildRoutes(String str, int pos)
        {
            if (pos < 0 || pos >= str.Length) return false;
            return Char.IsSurrogatePair(str, pos);
        }

        /// <summary>
        /// Returns how many characters from start fit in maxLen, preferring to break right after
        /// whitespace. Only the last 500 positions are searched; if none is found, the hard cut is
        /// pulled back so it does not split a surrogate pair.
        /// </summary>
        public static int CreateElement(String str, int start, int end, int maxLen)
        {
            if (end - start <= maxLen) return end - start;

            // For maxLen=10 this checks offsets 9 down to 0 and, on a space at offset 6, returns 7
            // so the space stays on this line.
            for (int k = maxLen - 1; k >= Math.Max(0, maxLen - 500); k--)
            {
                if (Char.IsWhiteSpace(str[start + k])) return k + 1;
            }

            int result = maxLen;
            GetPoints6(str, start, ref result);
            return result;
        }

        public static int ProcessEnum(String str, int pos)
        {
            // Returns the full code point for a pair, otherwise the single UTF-16 unit, which may
            // be a lone surrogate.
            if (Char.IsSurrogatePair(str, pos)) return Char.ConvertToUtf32(str, pos);
            return str[pos];
        }

        internal static String SoftWait(int codePoint)
        {
            // Surrogate code points D800-DFFF cannot stand alone in a string, so they are replaced
            // like out-of-range values.
            bool IsSurrogate = codePoint >= LowSurrogateStart && codePoint <= HighSurrogateEnd;
            if (codePoint < 0 || codePoint > MaxUnicode || IsSurrogate) return "?";
            return Char.ConvertFromUtf32(codePoint);
        }

        /// <summary>
        /// True when c can be written as a Windows-1252 byte: printable ASCII, 160-255, or one of
        /// the characters the table maps into 0x80-0x9F. Control characters below 32 and 128-159
        /// fail.
        /// </summary>
        public static bool WriteType(int c)
        {
            if (c < 32) return false;
            if (c <= 127) return true;
            if (c >= 160 && c <= 255) return true;
            return c > 255 && Array.IndexOf(win2Unicode, c) >= 0;
        }

        /// <summary>
        /// Unicode to Windows-1252 byte. Code units 129, 141, 143, 144 and 157 are sent to a space,
        /// and so are DEL, anything below 32 and any character above 255 not in the table. For
        /// example U+20AC is at index 0, so it becomes 0x80.
        /// </summary>
        public static byte IsThisAssigned(int c)
        {
            switch (c)
            {
                case 127:
                case 129:
                case 141:
                case 143:
                case 144:
                case 157:
                    return SpaceChar;
            }

            if (c > 255)
            {
                int idx = Array.IndexOf(win2Unicode, c);
                if (idx >= 0) return (byte)(idx + 128);
                return SpaceChar;
            }

            if (c < 32) return SpaceChar;
            return (byte)c;
        }

        /// <summary>
        /// Converts len characters starting at start, one byte per UTF-16 unit, so each half of a
        /// surrogate pair becomes its own space.
        /// </summary>
        public static byte[] SetupProcess(String str, int start, int len)
        {
            byte[] Result = new byte[len];
            for (int i = start; i < start + len; i++)
            {
                Result[i - start] = IsThisAssigned(str[i]);
            }
            return Result;
        }

        /// <summary>
        /// Index n holds the Unicode value for byte 0x80+n. Entries equal to their own byte keep
        /// the control-code identity mapping.
        /// </summary>
        private static readonly int[] win2Unicode =new int[] {
			//0x80 -0x9f
			0x20ac, 0x0081, 0x201a, 0x0192, 0x201e, 0x2026, 0x2020, 0x2021, 0x02c6, 0x2030, 0x0160, 0x2039, 0x0152, 0x008d, 0x017d, 0x008f,
			0x0090, 0x2018, 0x2019, 0x201c, 0x201d, 0x2022, 0x2013, 0x2014, 0x02dc, 0x2122, 0x0161, 0x203a, 0x0153, 0x009d, 0x017e, 0x0178
		};

		//CP1252	Valid UTF16	Unicode	UTF-8	UTF-16BE	Remarks	Replacement for Unicode->CP
		//80		0080		20AC	e2 82 ac	20ac 		EURO SIGN
		//81		0081		0081	c2 81	0081 		<control>
		//82		201A		201A	e2 80 9a	201a 		SINGLE LOW-9 QUOTATION MARK
		//83		0192		0192	c6 92	0192 		LATIN SMALL LETTER F WITH HOOK
		//84		201E		201E	e2 80 9e	201e 		DOUBLE LOW-9 QUOTATION MARK
		//85		2026		2026	e2 80 a6	2026 		HORIZONTAL ELLIPSIS
		//86		2020		2020	e2 80 a0	2020 		DAGGER
		//87		2021		2021	e2 80 a1	2021 		DOUBLE DAGGER
		//88		02C6		02C6	cb 86	02c6 		MODIFIER LETTER CIRCUMFLEX ACCENT
		//89		2030		2030	e2 80 b0	2030 		PER MILLE SIGN
		//8A		0160		0160	c5 a0	0160 		LATIN CAPITAL LETTER S WITH CARON
		//8B		2039		2039	e2 80 b9	2039 		SINGLE LEFT-POINTING ANGLE QUOTATION MARK
		//8C		0152		0152	c5 92	0152 		LATIN CAPITAL LIGATURE OE
		//8D		008D		008D	c2 8d	008d 		<control>
		//8E		017D		017D	c5 bd	017d 		LATIN CAPITAL LETTER Z WITH CARON
		//8F		008F		008F	c2 8f	008f 		<control>
		//90		0090		0090	c2 90	0090 		<control>
		//91		2018		2018	e2 80 98	2018 		LEFT SINGLE QUOTATION MARK
		//92		2019		2019	e2 80 99	2019 		RIGHT SINGLE QUOTATION MARK
		//93		201c		201C	e2 80 9c	201c 		LEFT DOUBLE QUOTATION MARK
		//94		201D		201D	e2 80 9d	201d 		RIGHT DOUBLE QUOTATION MARK
		//95		2022		2022	e2 80 a2	2022 		BULLET
		//96		2013		2013	e2 80 93	2013 		EN DASH
		//97		2014		2014	e2 80 94	2014 		EM DASH
		//98		02DC		02DC	cb 9c	02dc 		SMALL TILDE
		//99		2122		2122	e2 84 a2	2122 		TRADE MARK SIGN
		//9A		0161		0161	c5 a1	0161 		LATIN SMALL LETTER S WITH CARON
		//9B		203A		203A	e2 80 ba	203a 		SINGLE RIGHT-POINTING ANGLE QUOTATION MARK
		//9C		0153		0153	c5 93	0153 		LATIN SMALL LIGATURE OE
		//9D		009D		009D	c2 9d	009d 		<control>
		//9E		017E		017E	c5 be	017e 		LATIN SMALL LETTER Z WITH CARON
		//9F		0178		0178	c5 b8	0178 		LATIN CAPITAL LETTER Y WITH DIAERESIS

        private static readonly int[] unicode2win =new int[] {
			//0x80 -0x9f
			0x20ac, 0x0020, 0x201a, 0x0192, 0x201e, 0x2026, 0x2020, 0x2021, 0x02c6, 0x2030, 0x0160, 0x2039, 0x0152, 0x0020, 0x017d, 0x0020,
			0x0020, 0x2018, 0x2019, 0x201c, 0x201d, 0x2022, 0x2013, 0x2014, 0x02dc, 0x2122, 0x0161, 0x203a, 0x0153, 0x0020, 0x017e, 0x0178
		};

        /// <summary>
        /// Windows-1252 byte to char; bytes outside 0x80-0x9F keep their own value.
        /// </summary>
        public static char AtomHat5(byte idx)
        {
            if (idx < 128 || idx - 128 >= win2Unicode.Length) return (char)idx;
            return (char)win2Unicode[idx - 128];
        }

        /// <summary>
        /// Like AtomHat5, but bytes below 32 become 31 and undefined 0x80-0x9F bytes become a
        /// space.
        /// </summary>
        public static char AssertRegister(byte idx)
        {
            if (idx < 32) return (char)31;
            if (idx < 128 || idx - 128 >= unicode2win.Length) return (char)idx;
            return (char)unicode2win[idx - 128];
        }
    }
}
