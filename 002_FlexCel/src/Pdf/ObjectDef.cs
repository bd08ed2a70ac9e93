/*
 * Builds the bfchar and bfrange sections of a PDF ToUnicode CMap from a map of codes to Unicode
 * code points. MakePrimitive records mappings and ReplaceSelect checks for one. AsDeleteRight
 * sorts the codes and walks them once, grouping consecutive codes into ranges and leaving isolated
 * ones as single entries. Code points above the Basic Multilingual Plane are written as UTF-16
 * surrogate pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class ObjectDef
    {
        #region Variables
        private Dictionary<int, int> SourceId = new Dictionary<int, int>();
        #endregion

        #region Methods
        public ObjectDef()
        {
        }

        /// <summary>
        /// Code 0 always maps to 0, whatever Accepts is. For any other code the first mapping wins
        /// and later ones are ignored.
        /// </summary>
        public void MakePrimitive(int FullSystemPath, int Accepts)
        {
            if (FullSystemPath == 0)
            {
                SourceId[0] = 0;
                return;
            }

            if (SourceId.ContainsKey(FullSystemPath)) return; //dedupe

            SourceId[FullSystemPath] = Accepts;
        }

        private static string TestMapSByte(int Supplier)
        {
            // X4 pads to at least four hex digits, so 65 becomes <0041> and a packed surrogate
            // pair gives eight digits.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<{0:X4}>", Supplier);
        }

        public string AsDeleteRight()
        {
            StringBuilder bfChar = new StringBuilder();
            StringBuilder bfRange = new StringBuilder();

            MyRequestModel sortedKeys = new MyRequestModel(SourceId.Keys);
            sortedKeys.Sort();

            if (sortedKeys.Count <= 0) return string.Empty;
            int numbfrange = 0;
            int numbfchar = 0;

            int beginFirst = Convert.ToInt32(sortedKeys[0], CultureInfo.InvariantCulture);
            int beginLast = beginFirst;
            int beginDisp = TryMoveNext(SourceId[beginFirst]);
            bool isIncremental = true; //isIncremental is true if the relationship between beginFirst and beginDisp is 1 to 1 along all the range.

            // Runs one pass past the last key. That pass uses beginLast as nextKey, which never
            // equals beginLast + 1, so the final run is always flushed.
            for (int i = 1; i <= sortedKeys.Count; i++)
            {
                int nextKey = (i == sortedKeys.Count) ? beginLast : sortedKeys[i];
                int nextDisp = (i == sortedKeys.Count) ? 0 : TryMoveNext(SourceId[nextKey]);

                // True only when the next value is exactly one more and neither that value nor the
                // next code has a 00 low byte.
                bool isNextIncremental = (nextDisp == beginDisp + 1) && ((nextDisp & 0xFF) != 0) && ((nextKey & 0xFF) != 0);

                // A run grows only by adjacent codes that do not start a new 256 block. An array
                // run keeps growing. A one-to-one run also takes a mismatching code while it would
                // cover at most three codes, and then becomes an array. Codes 3,4,5 mapped to
                // 0x41,0x42,0x43 give <0003><0005><0041>; codes 3,4 mapped to 0x41,0x50 give
                // <0003><0004>[<0041><0050>].
                if ((beginLast + 1 == nextKey) && ((nextKey & 0xFF) != 0)
                    && (!isIncremental || (nextKey - beginFirst < 3) || isNextIncremental))
                {
                    beginLast = nextKey;
                    if (isIncremental) isIncremental = isNextIncremental;
                    beginDisp = nextDisp;
                    continue;
                }

                //Add what we have
                if (beginFirst < beginLast)
                {
                    bfRange.Append(TestMapSByte(beginFirst));
                    bfRange.Append(TestMapSByte(beginLast));

                    if (isIncremental) bfRange.Append(TestMapSByte(TryMoveNext(SourceId[beginFirst])));
                    else
                    {
                        bfRange.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
                        for (int k = beginFirst; k <= beginLast; k++)
                        {
                            bfRange.Append(TestMapSByte(TryMoveNext(SourceId[k])));
                        }
                        bfRange.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                    }

                    bfRange.Append(GlowBlendOp.InlineSwitch);
                    numbfrange++;
                }
                else
                {
                    bfChar.Append(TestMapSByte(beginFirst));
                    bfChar.Append(TestMapSByte(TryMoveNext(SourceId[beginFirst])));
                    bfChar.Append(GlowBlendOp.InlineSwitch);
                    numbfchar++;
                }

                beginLast = nextKey;
                beginFirst = nextKey; //going to be verified on next round.
                isIncremental = true; //going to be verified.
                beginDisp = nextDisp; //going to be verified.
            }

            string res = string.Empty;
            if (numbfchar > 0) res += numbfchar.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + GlowBlendOp.InlineSwitch + bfChar.ToString() + TPdfTokens.GetString(TPdfToken.endbfchar) + GlowBlendOp.InlineSwitch;
            if (numbfrange > 0) res += numbfrange.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + GlowBlendOp.InlineSwitch + bfRange.ToString() + TPdfTokens.GetString(TPdfToken.endbfrange) + GlowBlendOp.InlineSwitch;
            return res;
        }

        private int TryMoveNext(int NodeView)
        {
            // 0x1F600 minus 0x10000 is 0xF600. 0xF600 / 0x400 = 0x3D and the remainder 0x200 give
            // 0xD83D and 0xDE00, packed as 0xD83DDE00.
            if (NodeView < 0x10000) return NodeView;

            NodeView -= 0x10000;
            return ((0xD800 + (NodeView / 0x400)) << 16) + (0xDC00 + (NodeView % 0x400));
        }

        internal bool ReplaceSelect(int LastChangeDate)
        {
            return SourceId.ContainsKey(LastChangeDate);
        }
        #endregion
    }
}
