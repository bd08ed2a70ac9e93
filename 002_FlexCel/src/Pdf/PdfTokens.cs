/*
 * Provides helpers for PDF output: a table of token strings loaded once from embedded resources, a
 * collector that turns a map of character codes to Unicode values into the bfchar and bfrange
 * sections of a PDF character map, and a box type that rescales four font-unit values to
 * thousandths of an em. DateRequest gathers pairs through TestLengthTwo and renders them all at
 * once in CurriedLambda, which writes each code either alone or as part of a range. The token
 * table is filled by a static initializer before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Resources;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	#region Static Methods
	internal static class ColorFunction
	{
        #region Static Methods
        public static string UnloadAssembly(TPdfToken token)
        {
            // Indexes the table built by LoadTokens by the token's numeric value; a token whose
            // resource was not found holds null, as ResourceManager.GetString returns null for a
            // missing key.
            return Tokens[(int)token];
        }

        private static string[] LoadTokens()
        {
            ResourceManager rm = new ResourceManager("FlexCel.Pdf.pdftokens", ShimExpression.CreateWriter());
            Array arr = FeatureData.Deserialize(typeof(TPdfToken));
            // The table has 324 slots, so every TPdfToken value must lie between 0 and 323 or the
            // store below throws.
            string[] result = new string[324];

            foreach (TPdfToken token in arr)
            {
                // The resource key is the token's enum name.
                string s = rm.GetString(token.ToString());
                result[(int)token] = s;
            }
            return result;
        }
        #endregion

        private static readonly string[] Tokens = LoadTokens();
        internal static readonly string PtMaxSize = "\n";
	}
	#endregion

    /// <summary>
    /// A list of ints copied from a collection, so dictionary keys can be sorted.
    /// </summary>
    internal class HostArg : List<int>
    {        
        internal HostArg(ICollection<int> values) : base(values) {}      
    }

	internal class DateRequest
	{
		private Dictionary<int, int> Map;

		public DateRequest()
		{
			Map = new Dictionary<int, int>();
		}

		public void TestLengthTwo(int key, int value)
		{
			// Key 0 is always forced to map to 0, whatever value is passed.
			if (key == 0)
			{
				Map[0] = 0;
				return;
			}
			// For any other key the first value wins and later duplicates are ignored.
			if (Map.ContainsKey(key)) return;
			Map[key] = value;
		}

		private static string HexCode(int value)
		{
			// X4 pads to at least four hex digits but prints more when needed, so a surrogate pair
			// from ToUtf16 comes out as eight digits.
			return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", value);
		}


        /// <summary>
        /// Sorts the keys and walks them once, growing a run while keys rise by one and closing it
        /// when they stop. A run of one key goes to bfchar; a longer run goes to bfrange, either as
        /// its start value when the mapped values also rise by one, or as an explicit array.
        /// Example: keys 65, 66, 67 mapping to 65, 66, 67 give the single range
        /// &lt;0041&gt;&lt;0043&gt;&lt;0041&gt;. An empty map gives an empty string, and each
        /// section is preceded by its entry count.
        /// </summary>
        public string CurriedLambda()
        {
            StringBuilder bfChars = new StringBuilder();
            StringBuilder bfRanges = new StringBuilder();

            HostArg keys = new HostArg(Map.Keys);
            keys.Sort();

            if (keys.Count <= 0)
                return string.Empty;

            int charCount = 0;
            int rangeCount = 0;
            int rangeStart = Convert.ToInt32(keys[0], CultureInfo.InvariantCulture);            
            int rangeEnd = rangeStart;
            int iLastValue = ToUtf16(Map[rangeStart]);
            bool consecutive = true;

            // The loop runs one step past the last key; on that step oKey is rangeEnd, which can
            // never extend the run, so the last pending run is always written.
            for (int i = 1; i <= keys.Count; i++)
            {                
                int oKey = i == keys.Count ? rangeEnd : keys[i];
                int oValue = i == keys.Count ? 0: ToUtf16(Map[oKey]);

                // Values only count as rising by one if neither the value nor the key has a zero
                // low byte.
                bool nextConsecutive = oValue == iLastValue + 1 && ((oValue & 0xff) != 0) && ((oKey & 0xff) != 0);

                // A run never extends onto a key whose low byte is 0, so every range stays inside
                // one block of 256 codes.
                if (rangeEnd + 1 == oKey && (oKey & 0xff) != 0)
                {
                    // Extends when the run is already in array form, when it would still hold at
                    // most three keys, or when the values keep rising; a rising run of three or
                    // more whose next value breaks the sequence is closed instead of becoming an
                    // array.
                    if (!consecutive || oKey - rangeStart < 3 || nextConsecutive)
                    {
                        rangeEnd = oKey;
                        if (consecutive)
                            consecutive = nextConsecutive;

                        iLastValue = oValue;
                        continue;
                    }                        
                }

                if (rangeStart < rangeEnd)
                {
                    bfRanges.Append(HexCode(rangeStart));
                    bfRanges.Append(HexCode(rangeEnd));
                    //If values increase by one, the first value is enough; otherwise all values go in an array.      
                    if (consecutive)
                        bfRanges.Append(HexCode(ToUtf16(Map[rangeStart])));
                    else
                    {
                        bfRanges.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
                        // Every key from rangeStart to rangeEnd is present, because the run only
                        // grew through consecutive keys.
                        for (int t = rangeStart; t <= rangeEnd; t++)
                            bfRanges.Append(HexCode(ToUtf16(Map[t])));
                        bfRanges.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                    }
                        
                    bfRanges.Append("\n");
                    rangeCount++;
                }
                else
                {
                    bfChars.Append(HexCode(rangeStart));
                    bfChars.Append(HexCode(ToUtf16(Map[rangeStart])));
                    bfChars.Append("\n");
                    charCount++;                    
                }

                rangeEnd = oKey;
                rangeStart = oKey;

                consecutive = true;
                iLastValue = oValue;
            }

            string ret = string.Empty;
            if (charCount > 0)
                ret += charCount.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n"+ bfChars.ToString() +  TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";

            if (rangeCount > 0)
                ret += rangeCount.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" + bfRanges.ToString() + TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";

            return ret;
        }

		
		/// <summary>
		/// Code points below 0x10000 are returned unchanged; larger ones become a surrogate pair
		/// with the high surrogate in the upper 16 bits, e.g. 0x1F600 gives 0xD83D0000 + 0xDE00 =
		/// 0xD83DDE00.
		/// </summary>
		private int ToUtf16(int codePoint)
		{
			if (codePoint < 0x010000) return codePoint;
			codePoint -= 0x010000;
			// The addition binds tighter than the shift, so the whole high surrogate is moved up
			// 16 bits.
			int ret = 0xD800 + (codePoint / 0x400) << 16; //surrogate pair
			ret += 0xDC00 + (codePoint % 0x400);
			return ret;
		}

		internal bool OnSyntaxError(int key)
		{
			return Map.ContainsKey(key);
		}		
    }

    /// <summary>
    /// Pairs a name with a function that builds a string from a ServiceHandle and a CodeValueDto.
    /// </summary>
    struct BindResult
    {
        public readonly string HostMetaLink;
        public readonly System.Func<ServiceHandle, CodeValueDto, string> CopyId;

        public BindResult(string name, System.Func<ServiceHandle, CodeValueDto, string> getter)
        {
            HostMetaLink = name;
            CopyId = getter;
        }
    }

    internal sealed class MyBinaryWriter : List<FilterItems>
    {
        public MyBinaryWriter() : base()
        {
        }
    }

    internal struct FindCommand
    {
        internal int PositionStack;
        internal int OutputMode;
        internal int UserData;
        internal int HourOfDay0;

        internal FindCommand(int x1, int y1, int x2, int y2)
        {
            PositionStack = x1;
            UserData = x2;
            OutputMode = y1;
            HourOfDay0 = y2;
        }

        /// <summary>
        /// Scales each value to thousandths of the em by multiplying before the integer division,
        /// in x1 y1 x2 y2 order; e.g. 1024 with unitsPerEm 2048 gives 500.
        /// </summary>
        internal string OnCreated(int unitsPerEm)
        {
            return (PositionStack * 1000 / unitsPerEm).ToString(CultureInfo.InvariantCulture) + " "
                    + (OutputMode * 1000 / unitsPerEm).ToString(CultureInfo.InvariantCulture) + " "
                    + (UserData * 1000 / unitsPerEm).ToString(CultureInfo.InvariantCulture) + " "
                    + (HourOfDay0 * 1000 / unitsPerEm).ToString(CultureInfo.InvariantCulture);
        }
    }
}
