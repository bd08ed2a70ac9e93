/*
 * Builds the ToUnicode CMap body. IsRelativePath records code-to-character mappings into one
 * shared dictionary. WindowClosed later sorts those codes and writes them as bfchar and bfrange
 * sections. Characters above 0xFFFF are written as UTF-16 surrogate pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;


namespace FlexCel.Pdf
{

	/// <summary>
	/// For now this class only manages exporting a ToUnicode CMap for fonts.
	/// </summary>
	internal class FileInput
	{
	    /// <summary>
	    /// Maps each source code to the Unicode code point it stands for.
	    /// </summary>
	    private Dictionary<int, int> InheritedMaps;

		public FileInput()
		{
            InheritedMaps = new Dictionary<int, int>();
		}

        /// <summary>
        /// The first value stored for a code wins and later duplicates are ignored. Code 0 is the
        /// exception and always maps to 0, whatever value is passed.
        /// </summary>
        public void IsRelativePath(int NullOne, int SourceFilePath)
        {
            if (NullOne == 0)
            {
                InheritedMaps[0] = 0;
                return;
            }

            if (InheritedMaps.ContainsKey(NullOne)) return;
            InheritedMaps[NullOne] = SourceFilePath;
		}

	    /// <summary>
	    /// X4 pads to at least four hex digits, so a packed surrogate pair comes out with eight,
	    /// such as &lt;D83DDE00&gt;.
	    /// </summary>
	    private static string CreateIndexes(int Compress)
	    {
	        return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", Compress);
	    }

	    public string WindowClosed()
		{
	        var sbfChars = new StringBuilder();
	        var sbfRange = new StringBuilder();

	        var SortedKeys = new OAuthStrings(InheritedMaps.Keys);
            SortedKeys.Sort();

            // With no mappings recorded, nothing is written, not even empty section headers.
            if (SortedKeys.Count <= 0) return string.Empty;

            int NBfCharBlocks = 0;
            int NBfRanges = 0;

		    int ThisStart = Convert.ToInt32(SortedKeys[0], CultureInfo.InvariantCulture);
		    int ThisEnd = ThisStart;

            int ThisPermute = Permute(InheritedMaps[ThisStart]);

            bool IsRange = true;
            // The loop runs one step past the last key, using Next = ThisEnd, so the consecutive
            // test fails and the final group is flushed.
            for (int i = 1; i <= SortedKeys.Count; i++)
            {
                int Next = i == SortedKeys.Count ? ThisEnd : SortedKeys[i];
                int NextPermute = i == SortedKeys.Count ? 0 : Permute(InheritedMaps[Next]);

                //valid range end values are 0xnnff.
                bool SameRangeOk = NextPermute == ThisPermute + 1 && (NextPermute & 0xff) != 0 && (Next & 0xff) != 0;

                // A group never extends onto a key whose low byte is 00, so no range crosses a
                // 256-code boundary.
                if (ThisEnd + 1 == Next && (Next & 0xff) != 0)
                {
                    // A group may grow while it has at most three keys even if the targets are not
                    // sequential. IsRange then turns false and the group is written as an explicit
                    // array.
                    if (!IsRange || Next - ThisStart < 3 || SameRangeOk)
                    {
                        ThisEnd = Next;
                        if (IsRange) IsRange = SameRangeOk;
                        ThisPermute = NextPermute;
                        continue;
                    }
                }

                // A group that grew past one key becomes a bfrange line; a lone key becomes a
                // bfchar line.
                if (ThisStart < ThisEnd)
                {
                    sbfRange.Append(CreateIndexes(ThisStart));
                    sbfRange.Append(CreateIndexes(ThisEnd));
                    if (IsRange)
                    {
                        sbfRange.Append(CreateIndexes(Permute(InheritedMaps[ThisStart])));
                    }
                    else
                    {
                        sbfRange.Append(FnMode.IsModule(TPdfToken.OpenArray));
                        for (int j = ThisStart; j <= ThisEnd; j++)
                            sbfRange.Append(CreateIndexes(Permute(InheritedMaps[j])));
                        sbfRange.Append(FnMode.IsModule(TPdfToken.CloseArray));
                    }
                    sbfRange.Append("\n");
                    NBfRanges++;
                }
                else
                {
                    sbfChars.Append(CreateIndexes(ThisStart));
                    sbfChars.Append(CreateIndexes(Permute(InheritedMaps[ThisStart])));
                    sbfChars.Append("\n");
                    NBfCharBlocks++;

                }

                ThisStart = Next;
                ThisEnd = Next;
                IsRange = true;
                ThisPermute = NextPermute;
            }


            var Result = string.Empty;

            if (NBfCharBlocks > 0)
            {
                Result += NBfCharBlocks.ToString(CultureInfo.InvariantCulture) + " " + FnMode.IsModule(TPdfToken.beginbfchar) + "\n" + sbfChars + FnMode.IsModule(TPdfToken.endbfchar) + "\n";
            }

            if (NBfRanges > 0)
            {
                Result += NBfRanges.ToString(CultureInfo.InvariantCulture) + " " + FnMode.IsModule(TPdfToken.beginbfrange) + "\n" + sbfRange + FnMode.IsModule(TPdfToken.endbfrange) + "\n";
            }

            return Result;
        }

        /// <summary>
        /// For 0x1F600: subtracting 0x10000 gives 0xF600, the high half is 0xD83D and the low half
        /// 0xDE00, packed as 0xD83DDE00.
        /// </summary>
        private int Permute(int CorFunction)
        {
            if (CorFunction < 0x10000) return CorFunction;

            CorFunction -= 0x10000;
            int HiSurrogate = 0xD800 + (CorFunction / 0x400) << 16;
            HiSurrogate += 0xDC00 + (CorFunction % 0x400);

            return HiSurrogate;

        }

        /// <summary>
        /// True once a code has been registered through IsRelativePath.
        /// </summary>
        internal bool TestString(int FixedLength)
        {
            return InheritedMaps.ContainsKey(FixedLength);
        }

	}
}
