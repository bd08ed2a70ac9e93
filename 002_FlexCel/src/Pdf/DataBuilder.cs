/*
 * Builds the body of a ToUnicode CMap from code-to-Unicode mappings. SetDisplayName stores one
 * mapping per code. ExactInference sorts the codes, groups consecutive ones into bfrange entries
 * and writes the rest as bfchar entries, all as hexadecimal strings. Values above 0xFFFF are
 * written as UTF-16 surrogate pairs, and one value may carry several code points.
 */
using System;
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class DataBuilder
    {
        private readonly Dictionary<int, PropertyBase> OpenSetType;
        public DataBuilder()
        {
            OpenSetType = new Dictionary<int, PropertyBase>();
        }

        public void SetDisplayName(int ConceptId, PropertyBase PresetValues)
        {
            // Code 0 is always reset to map to 0; any other code keeps the first value stored and
            // ignores later ones.
            if (ConceptId == 0)
            {
                OpenSetType[ConceptId] = new PropertyBase(0);
            }
            else
            {
                if (OpenSetType.ContainsKey(ConceptId)) return;
                OpenSetType[ConceptId] = PresetValues;
            }
        }

        private static string SetCreator(int AboutMe)
        {
            // Writes at least four hex digits; a packed surrogate pair such as 0xD83DDE00 prints
            // all eight.
            return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", AboutMe);
        }


        public string ExactInference()
        {
            StringBuilder sb1Char = new StringBuilder();
            StringBuilder sbRange = new StringBuilder();
            var k = new TMarkToBasePos(OpenSetType.Keys);
            k.Sort();

            if (k.Count <= 0) return string.Empty;

            int nRanges = 0;
            int n1Char = 0;
            int iCurrent = Convert.ToInt32(k[0], CultureInfo.InvariantCulture);
            int iFirst = iCurrent;
            PropertyBase lastv = OpenSetType[iCurrent];
            // sl stays true while each value in the current run is the previous value plus one,
            // which permits the short range form that gives only the starting value.
            bool sl = true;
            // The loop runs one step past the last key. That step sets Temp1 to iCurrent, which
            // never extends the run, so the final run is flushed.
            for (int iNext = 1; iNext <= k.Count; iNext++)
            {
                int Temp1 = iNext == k.Count ? iCurrent : k[iNext];
                PropertyBase vTemp1 = iNext == k.Count ? new PropertyBase(0) : OpenSetType[Temp1];
                bool nextSl = vTemp1.NameOfDay == null && lastv.NameOfDay == null && (vTemp1.Decrement) == lastv.Decrement + 1
                    && (((vTemp1.Decrement) & 0xff) != 0 && (Temp1 & 0xff) != 0);
                // A run extends only across consecutive codes whose low byte is nonzero, so no
                // range crosses a 256-code block.
                if (iCurrent + 1 == Temp1 && (Temp1 & 0xff) != 0)
                {
                    // Trace: codes 1, 2, 3 and 4 map to 0x41, 0x42, 0x43 and 0x5A. At code 4 the
                    // run already spans three codes and the sequence breaks, so codes 1 to 3
                    // become <0001><0003><0041> and code 4 becomes the bfchar entry <0004><005A>.
                    if (!sl || Temp1 - iFirst < 3 || nextSl)
                    {
                        iCurrent = Temp1;
                        // Once a run stops being sequential it stays so and is written in the
                        // array form.
                        if (sl) sl = nextSl;
                        lastv = vTemp1;
                        continue;
                    }
                }

                if (iFirst < iCurrent)
                {
                    sbRange.Append(SetCreator(iFirst));
                    sbRange.Append(SetCreator(iCurrent));
                    if (sl)
                    {
                        sbRange.Append(SetCreator(NoSurrogate(OpenSetType[iFirst].Decrement)));
                    }
                    else
                    {
                        sbRange.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
                        for (int i = iFirst; i <= iCurrent; i++)
                        {
                            sbRange.Append(SerializeXNode(OpenSetType[i]));
                        }
                        sbRange.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                    }
                    sbRange.Append('\n');
                    nRanges++;
                }
                else
                {
                    sb1Char.Append(SetCreator(iFirst));
                    sb1Char.Append(SerializeXNode(OpenSetType[iFirst]));
                    sb1Char.Append('\n');
                    n1Char++;
                }
                iCurrent = Temp1;
                iFirst = Temp1;
                sl = true;
                lastv = vTemp1;
            }


            // bfchar entries come before bfrange entries, and each section starts with its entry
            // count.
            string res = string.Empty;

            if (n1Char > 0)
            {
                res += n1Char.ToString(CultureInfo.InvariantCulture) + " "
                    + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" + sb1Char.ToString() + TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";
            }

            if (nRanges > 0)
            {
                res += nRanges.ToString(CultureInfo.InvariantCulture) + " "
                    + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" + sbRange.ToString() + TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";
            }
            return res;
        }

        /// <summary>
        /// Packs a code point above 0xFFFF with the high surrogate in the upper 16 bits and the low
        /// surrogate in the lower 16. For 0x1F600: 0xF600 / 0x400 = 0x3D and 0xF600 % 0x400 =
        /// 0x200, giving 0xD83DDE00.
        /// </summary>
        private static int NoSurrogate(int DebugModule)
        {
            if (DebugModule < 0x10000) return DebugModule;
            DebugModule -= 0x10000;
            return ((0xD800 + (DebugModule / 0x400)) << 16) + (0xDC00 + (DebugModule % 0x400));
        }

        private static string SerializeXNode(PropertyBase FormKey)
        {
            if (FormKey.NameOfDay != null)
            {
                // More than 254 extra code points raise ErrInvalidUnicodeConversion.
                if (FormKey.NameOfDay.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);
                // A value with several code points becomes one hex string: the first code followed
                // by each extra one, each using at least four digits.
                StringBuilder res = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", NoSurrogate(FormKey.Decrement)));
                for (int i = 0; i < FormKey.NameOfDay.Length; i++) res.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", NoSurrogate(FormKey.NameOfDay[i])));
                res.Append('>');
                return res.ToString();
            }

            return SetCreator(NoSurrogate(FormKey.Decrement));
        }

        internal bool DerefWraps(int IncludeLength)
        {
            return OpenSetType.ContainsKey(IncludeLength);
        }
    }
}
