using System;

namespace FlexCel.Core
{
    #region Internal Classes

    /// <summary>
    /// Helpers for Windows-1252 text and for keeping surrogate pairs whole when a string is cut at
    /// a character count.
    /// </summary>
    static class InsertedNode
    {
        #region Consts
        const int rangeMax = 0X10FFFF;

        internal const int hiSurrogateStart = 0xD800;
        internal const int lowSurrogateStart = 0xDC00;
        internal const int lowSurrogateEnd = 0xDFFF;
        const byte defaultChar = (byte)' ';
        #endregion

        #region Private Fields
        /// <summary>
        /// Unicode code points for bytes 0x80 to 0x9F, indexed by byte minus 0x80. Bytes 0x81,
        /// 0x8D, 0x8F, 0x90 and 0x9D map to themselves.
        /// </summary>
        private static readonly int[] ToUnicodeWindows1252 =
        {
	        0x20AC, '\x81', 0x201A, 0x0192, 0x201E, 0x2026, 0x2020, 0x2021, 0x02C6, 0x2030, 0x0160,
	        0x2039, 0x0152, '\x8D', 0x017D, '\x8F', '\x90', 0x2018, 0x2019, 0x201C, 0x201D, 0x2022,
	        0x2013, 0x2014, 0x02DC, 0x2122, 0x0161, 0x203A, 0x0153, '\x9D', 0x017E, 0x0178
        };

        /// <summary>
        /// Same table as ToUnicodeWindows1252, except the five bytes that map to themselves become
        /// a space, for display only.
        /// </summary>
        private static readonly int[] ToUnicodeWindows1252Display =
        {
	        0x20AC, 0x20, 0x201A, 0x0192, 0x201E, 0x2026, 0x2020, 0x2021, 0x02C6, 0x2030, 0x0160,
	        0x2039, 0x0152, 0x20, 0x017D, 0x20, 0x20, 0x2018, 0x2019, 0x201C, 0x201D, 0x2022,
	        0x2013, 0x2014, 0x02DC, 0x2122, 0x0161, 0x203A, 0x0153, 0x20, 0x017E, 0x0178
        };

        /// <summary>
        /// If a cut of lastPos chars from firstPos would end on a high surrogate, shortens lastPos
        /// by one so the pair is not split. For example, with firstPos 0 and lastPos 3, when s[2]
        /// and s[3] form a pair, lastPos becomes 2.
        /// </summary>
        public static void PeekTriggers(string s, int firstPos, ref int lastPos)
        {
			int c = firstPos + lastPos - 1;
			if (s == null) return;
			if (c < 1 || c >= s.Length) return;

			if (InsertedNode.SetUiManager(s, c))
			{
				lastPos -= 1;
			}
		}

		/// <summary>
		/// The opposite of PeekTriggers: if the last kept char starts a surrogate pair, lengthens
		/// lastPos by one so the low half is kept too.
		/// </summary>
		public static void ToRgbColor(string s, int firstPos, ref int lastPos)
		{
			int c = firstPos + lastPos - 1;
			// c + 1 must be inside the string, because a pair needs a second char after c.
			if (s == null || c < 0 || c + 1 >= s.Length) return;
		
			if (InsertedNode.SetUiManager(s, c))
			{
				lastPos += 1;
			}
		}
	
		/// <summary>
		/// True when the char before lastPos starts a surrogate pair, meaning position lastPos
		/// holds its low half. The pair must begin at or after minPos.
		/// </summary>
		public static bool GetRealName(string s, int lastPos, int minPos)
		{
			if (s == null || lastPos < minPos + 1 || lastPos >= s.Length)
				return false;

			return InsertedNode.SetUiManager(s, lastPos - 1);
		}

		public static bool SetUiManager(string s, int surStart)
		{
			if (surStart < 0 || surStart >= s.Length)
				return false;

			return char.IsSurrogatePair(s, surStart);
		}
        #endregion

        #region Internal Methods
		/// <summary>
		/// Returns how many chars to take from start so that at most minPos are kept. When the text
		/// is too long, it prefers to break just after whitespace, looking back at most 500 chars.
		/// Otherwise it cuts at minPos without splitting a surrogate pair.
		/// </summary>
		public static int ParseHundreds(string s, int start, int lastPos, int minPos)
		{
			// The whole remainder fits, so no cut is needed.
			if (lastPos - start <= minPos)
				return lastPos - start;

			for (int surStart = minPos - 1; surStart >= Math.Max(0, minPos - 500); surStart -= 1)
			{
				if (char.IsWhiteSpace(s[start + surStart])) 
					return surStart + 1;
			} 

			int ret = minPos;
			InsertedNode.PeekTriggers(s, start, ref ret);
			return ret;
		}

        /// <summary>
        /// Reads the code point at surStart, joining a surrogate pair into one value above 0xFFFF.
        /// A lone surrogate comes back as its own value.
        /// </summary>
        public static int FinilizeStatus(string s, int surStart)
        {
            if (char.IsSurrogatePair(s, surStart))
                return char.ConvertToUtf32(s, surStart);

            return (int)s[surStart];
        }
        #endregion

        #region Public Methods

		/// <summary>
		/// Converts a int to a unicode char string. 
		/// </summary>
		/// <param name="utf32">A unicode char in utf32 format</param>
		/// <returns></returns>
		internal static string RemoveListener(int utf32)
		{
			// Values outside the Unicode range, and the surrogate block itself, cannot become a
			// string, so "?" is returned instead.
			if (utf32 < 0 || utf32 > rangeMax || (utf32 >= hiSurrogateStart && utf32 <= lowSurrogateEnd)) return "?";
			return char.ConvertFromUtf32(utf32);
		}				

        /// <summary>
        /// Check if the string is a printable Ansi char.
        /// </summary>
        /// <param name="c">Character as an integer.</param>
        /// <returns>True if c is printable, false if is a non printable character.</returns>
        public static bool AddPInvokeInfo(int c)
        {
            // Control characters below space are never printable. 0x80 to 0x9F fail at the next
            // step because in Unicode they are C1 controls.
            if (c < defaultChar)
                return false;

            if (c <= 0x7f) //ASCII standard
                return true;

            if (c < 0xa0)
                return false;

            if (c <= 0xff) //Rest of ansi standard
                return true;

            // Above 0xFF, only the code points that Windows-1252 places in 0x80 to 0x9F count as
            // printable.
            switch (c)
            {
                //Rest of Windows1252 
                case 0x0152:

                case 0x0160:
                case 0x0161:
                case 0x0178:
                case 0x017D:
                case 0x017E:
                case 0x0192:
                case 0x02c6:
                case 0x02dc:
                case 0x2018:
                case 0x2019:
                case 0x201A:
                case 0x201C:
                case 0x201D:
                case 0x201E:
                case 0x2020:
                case 0x2021:
                case 0x2022:
                case 0x2026:
                case 0x2030:
                case 0x2039:
                case 0x203A:
                case 0x20AC:
                case 0x2122:
                case 0x0153:

                case 0x2013:
                case 0x2014:
                    return true;
                default:
                    return false; //Could be convertible...
            }
        }

		/// <summary>
		/// Returns a 1252 integer for an unicode char
		/// </summary>
		/// <param name="unicode">A unicode char</param>
		/// <returns></returns>
		public static byte MergeLiterals(int unicode)
		{
			// Characters the code page has no byte for, plus DEL and the undefined 0x81, 0x8D,
			// 0x8F, 0x90 and 0x9D, all become a space.
			switch (unicode)
			{
				case 0x7F:
					return 0x20;
				case 0x20AC:
					return 0x80;
				case 0x81:
					return 0x20;
				case 0x201A:
					return 0x82;
				case 0x192:
					return 0x83;
				case 0x201E:
					return 0x84;
				case 0x2026:
					return 0x85;
				case 0x2020:
					return 0x86;
				case 0x2021:
					return 0x87;
				case 0x2C6:
					return 0x88;
				case 0x2030:
					return 0x89;
				case 0x160:
					return 0x8A;
				case 0x2039:
					return 0x8B;
				case 0x152:
					return 0x8C;
				case 0x8D:
					return 0x20;
				case 0x17D:
					return 0x8E;
				case 0x8F:
					return 0x20;
				case 0x90:
					return 0x20;
				case 0x2018:
					return 0x91;
				case 0x2019:
					return 0x92;
				case 0x201C:
					return 0x93;
				case 0x201D:
					return 0x94;
				case 0x2022:
					return 0x95;
				case 0x2013:
					return 0x96;
				case 0x2014:
					return 0x97;
				case 0x2DC:
					return 0x98;
				case 0x2122:
					return 0x99;
				case 0x161:
					return 0x9A;
				case 0x203A:
					return 0x9b;
				case 0x153:
					return 0x9c;
				case 0x9D:
					return 0x20;
				case 0x17e:
					return 0x9e;
				case 0x178:
					return 0x9f;
			}

            // Latin-1 code points 0x20 to 0xFF keep their own byte value. Anything else, such as
            // control characters or a code point like 0x4E00, becomes a space.
            if (unicode < (int)defaultChar || unicode > 0xFF)
                return defaultChar;
            else
                return (byte)(unicode);
		}

        
		/// <summary>
		/// Encodes charCount UTF-16 chars from firstPos, one byte each. Each half of a surrogate
		/// pair is converted separately, so a pair becomes two spaces.
		/// </summary>
		public static byte[] PopMode(string s, int firstPos, int charCount)
		{
			byte[] b = new byte[charCount];
			for (int i = firstPos; i < firstPos + charCount; i++)
			{
				int unicode = (int)s[i];
				b[i - firstPos] = InsertedNode.MergeLiterals(unicode);
			}

			return b;
		}
		
		/// <summary>
		/// Returns UNICODE value of ansi code point or the same ansi point if undefined.
		/// </summary>
		/// <param name="ansi"></param>
		/// <returns></returns>
		public static char ReadOperator(byte ansi)
		{
			// Only 0x80 to 0x9F need the table. Every other byte has the same value in Latin-1 and
			// Unicode.
			if (ansi >= 128 && ansi - 128 < ToUnicodeWindows1252.Length)
				return (char)ToUnicodeWindows1252[ansi - 128];

			return (char)ansi;
		}

        /// <summary>
        /// Returns UNICODE value of ansi code point, a space if undefined, or a fixed placeholder if it is a control character (use only for displaying).
        /// </summary>
        /// <param name="ansi"></param>
        /// <returns></returns>
        public static char GetNextReply(byte ansi)
        {
            // Control bytes are shown as 0x1F so that they are not rendered literally.
            if (ansi < defaultChar)
                return '\u001F';

            if (ansi >= 128 && ansi - 128 < ToUnicodeWindows1252Display.Length)
                return (char)ToUnicodeWindows1252Display[ansi - 128];

            return (char)ansi;
        }
		#endregion

	}

	#endregion
}
