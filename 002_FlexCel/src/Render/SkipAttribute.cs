/*
 * Collects CSS style bodies for cell formats, kept per zoom scale, and numbers the distinct bodies
 * so that equal styles share one index. AddPluralRule resolves the font family once per font and
 * lets an optional font event change it. It then builds an AllocStatus whose text comes from
 * AtomDollar1, and reuses the index of any identical text already stored. The indexer and
 * PasswordPrompt read entries back by format and scale. LastLine, ChooseNextTest and ColorOutHigh
 * expose the distinct texts, their indexes and their count, while MemberCore decides which formats
 * count as one entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;
using System.Drawing;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global
// ReSharper disable ArrangeThisQualifier

namespace FlexCel.Render
{
    internal class SkipAttribute
    {
        /// <summary>
        /// The outer key is the scale factor; each inner map compares formats with MemberCore, so
        /// formats that differ only in fields it ignores share one entry.
        /// </summary>
        private readonly Dictionary<double, Dictionary<TFlxFormat, AllocStatus>> CurrentSchema;
        /// <summary>
        /// Maps each font to the family text finally used for it, after quoting and the font event;
        /// an entry is filled the first time that font is met.
        /// </summary>
        private readonly Dictionary<TFlxFont, string> CurrentIndex;
        /// <summary>
        /// Maps each distinct style text to its index; new indexes come out as 0, 1, 2 in insertion
        /// order, so Count is always the next free one.
        /// </summary>
        private readonly Dictionary<string, int> TheHarness;

        internal SkipAttribute()
        {
            CurrentSchema = new Dictionary<double, Dictionary<TFlxFormat, AllocStatus>>();
            CurrentIndex = new Dictionary<TFlxFont, string>();
            TheHarness = new Dictionary<string, int>();
        }

        #region Add
        public void AddPluralRule(ExcelFile Xls, IHtmlFontEvent HtmlFont, TFlxFormat Format, TUIColor FocusClass, double ScaleFactor)
        {
            Dictionary<TFlxFormat, AllocStatus> HPageSetup;
            // A new scale gets its own map, so the same format at two scales yields two styles
            // that differ in font size.
            if (!CurrentSchema.TryGetValue(ScaleFactor, out HPageSetup))
            {
                HPageSetup = new Dictionary<TFlxFormat, AllocStatus>(new MemberCore());
                CurrentSchema.Add(ScaleFactor, HPageSetup);
            }

            // If the format was already added at this scale, the first style stays and later calls
            // change nothing.
            if (HPageSetup.ContainsKey(Format)) return;

            string FontFamilyAux;
            TFlxFormat CompatibleTarget = Format;
            if (!CurrentIndex.TryGetValue(Format.Font, out FontFamilyAux))
            {
                string FontFamily = Format.Font.Name;
                // Names containing a space are wrapped in single quotes for CSS, so Times New
                // Roman becomes 'Times New Roman'; a null name is left null.
                if (FontFamily != null && FontFamily.IndexOf(' ') >= 0) FontFamily = "'" + FontFamily + "'";
                // The clone lets the event handler change the font it sees without touching the
                // caller's format; when the font is already cached, the format itself is used.
                CompatibleTarget = (TFlxFormat)Format.Clone();

                HtmlFontEventArgs FontEvent = new HtmlFontEventArgs(Xls, CompatibleTarget.Font, FontFamily);
                // Without a handler, the quoted family is kept as it is.
                if (HtmlFont != null) HtmlFont.DoHtmlFont(FontEvent);
                FontFamilyAux = FontEvent.FontFamily;
                CurrentIndex.Add(Format.Font, FontFamilyAux);
            }

            // TheHarness.Count is only a candidate index and is replaced below when the same text
            // already exists. For example, with all else equal, an 11pt font at scale 1 and a 22pt
            // font at scale 0.5 both give font-size:11, so the second reuses index 0 and the count
            // stays 1.
            AllocStatus Style = new AllocStatus(Xls, CompatibleTarget, TheHarness.Count, FontFamilyAux, FocusClass, ScaleFactor);

            int FoundIndex;
            if (TheHarness.TryGetValue(Style.Pushr8, out FoundIndex))
            {
                Style.Lpart = FoundIndex;
            }
            else
            {
                TheHarness.Add(Style.Pushr8, Style.Lpart);
            }


            // The entry is keyed by the original format, not the clone, so later lookups with
            // equal formats find it.
            HPageSetup.Add(Format, Style);
        }

        public AllocStatus this[TFlxFormat Format, double Scale]
        {
            // Throws KeyNotFoundException when the scale or the format was never added;
            // PasswordPrompt is the form that does not throw.
            get { return CurrentSchema[Scale][Format]; }
        }

        internal bool PasswordPrompt(TFlxFormat Format, double Scale, out AllocStatus Style)
        {
            Dictionary<TFlxFormat, AllocStatus> HPageSetup;
            if (!CurrentSchema.TryGetValue(Scale, out HPageSetup))
            {
                // Here Style is the default struct, with index 0 and null text, so callers must
                // check the return value before using it.
                Style = new AllocStatus();
                return false;
            }
            return HPageSetup.TryGetValue(Format, out Style);
        }

        /// <summary>
        /// Gives the number of distinct style texts, which is one more than the highest index
        /// handed out.
        /// </summary>
        internal int ColorOutHigh
        {
            get { return TheHarness.Count; }
        }
        #endregion

        #region Access
        public IEnumerable<string> LastLine
        {
            // Yields the distinct texts in the dictionary's enumeration order; ChooseNextTest maps
            // each text back to its index.
            get { return TheHarness.Keys; }
        }

        internal int ChooseNextTest(string LuisServices)
        {
            // Throws KeyNotFoundException for any text that AddPluralRule did not store.
            return TheHarness[LuisServices];
        }
        #endregion
    }

    /// <summary>
    /// Compares only the fields the style text reads: fill, font color, size, style and name, both
    /// alignments and wrap; all other format fields are ignored.
    /// </summary>
    internal class MemberCore : IEqualityComparer<TFlxFormat>
    {
        #region IEqualityComparer Members
        public bool Equals(TFlxFormat First, TFlxFormat Second)
        {
            if (First == Second) return true;
            if (First == null) return false;
            if (Second == null) return false;

            // A solid fill is compared by foreground color and any other pattern by background
            // color, and no fill never equals a patterned one. For example, two different
            // non-solid, non-None patterns with the same background color count as equal.
            if (First.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                if (Second.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
                if (First.FillPattern.FgColor != Second.FillPattern.FgColor) return false;
            }
            else
            {
                if (Second.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
                if ((First.FillPattern.Pattern == TFlxPatternStyle.None) != (Second.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
                if (First.FillPattern.BgColor != Second.FillPattern.BgColor) return false;
            }

            if (First.Font.Color != Second.Font.Color) return false;
            if (First.Font.Size20 != Second.Font.Size20) return false;
            if (First.Font.Style != Second.Font.Style) return false;
            if (First.Font.Name != Second.Font.Name) return false;

            if (First.HAlignment != Second.HAlignment) return false;
            if (First.VAlignment != Second.VAlignment) return false;
            if (First.WillWrap != Second.WillWrap) return false;
            return true;
        }

        public int GetHashCode(TFlxFormat Format)
        {
            // Hashes the same fill color that Equals compares, so formats that are equal here also
            // hash alike.
            return LogLevel.TestReplaceAll(new object[]
                {
                    Format.FillPattern.Pattern == TFlxPatternStyle.Solid ? Format.FillPattern.FgColor : Format.FillPattern.BgColor,
                    Format.Font.Color,
                    Format.Font.Size20,
                    (int)Format.Font.Style,
                    Format.Font.Name,
                    (int)Format.HAlignment,
                    (int)Format.VAlignment,
                    Format.WillWrap
                });
        }
        #endregion
    }

    /// <summary>
    /// Pairs a style index with its CSS text; CompareTo orders by the text alone.
    /// </summary>
    internal struct AllocStatus : IComparable
    {
        internal int Lpart;
        internal string Pushr8;

        public AllocStatus(ExcelFile Xls, TFlxFormat Format, int Families, string FontFamily, TUIColor ColorClass, double Scale)
        {
            Lpart = Families;
            // The text ends with a closing brace plus Environment.NewLine, while each property
            // line from AtomDollar1 ends in a fixed \r\n.
            Pushr8 = AtomDollar1(Xls, Format, FontFamily, ColorClass, Scale, false) + " }" + Environment.NewLine;
        }

        public AllocStatus(int aFamily, string Issue)
        {
            Lpart = aFamily;
            Pushr8 = Issue;
        }

        /// <summary>
        /// Builds one property per line in a fixed order: background, color, font size, weight,
        /// style, family, both alignments, then wrap. RemoteTrim only drops text-align when the
        /// horizontal alignment is general.
        /// </summary>
        internal static string AtomDollar1(ExcelFile Xls, TFlxFormat Format, string FontFamily, TUIColor ColorClass, double Scale, bool RemoteTrim)
        {
            StringBuilder Result = new StringBuilder();

            // For the background, a solid fill uses the foreground color and other patterns use
            // the background color. With no pattern, a background is written only when ColorClass
            // is set, as the automatic color resolved against it.
            if (Format.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                SpecTestDivInt(Xls, Format.FillPattern.FgColor, Result, ColorClass);
            }
            else
                if (Format.FillPattern.Pattern == TFlxPatternStyle.None)
                {
                    if (!ColorClass.IsEmpty)
                    {
                        SpecTestDivInt(Xls, TExcelColor.Automatic, Result, ColorClass);
                    }
                }
                else
                {
                    SpecTestDivInt(Xls, Format.FillPattern.BgColor, Result, ColorClass);
                }

            NearbyEvent(Result, "  color:" + ScopeDocument.ToHexString(Xls, Format.Font.Color, Colors.Black) + ";");
            Result.Append("  font-size:");
            // Size20 holds twentieths of a point, which is scaled and then printed with at most
            // two decimals and a dot separator. For example, Size20 220 at scale 1.5 gives 16.5,
            // and 200 at scale 1/3 gives 3.33.
            Result.Append((Format.Font.Size20 / 20.0 * Scale).ToString("0.##", CultureInfo.InvariantCulture));
            NearbyEvent(Result, "pt;");

            string FontWeight = (Format.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
            NearbyEvent(Result, "  font-weight:" + FontWeight + ";");
            string FontStyle = (Format.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
            NearbyEvent(Result, "  font-style:" + FontStyle + ";");

            NearbyEvent(Result, "  font-family:" + FontFamily + ";");
            // General alignment keeps the default left, center across selection counts as center,
            // and fill, justify and distributed all become justify.
            string TextAlign = "left";
            switch (Format.HAlignment)
            {
                case THFlxAlignment.left:
                    TextAlign = "left";
                    break;

                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    TextAlign = "center";
                    break;

                case THFlxAlignment.right:
                    TextAlign = "right";
                    break;

                case THFlxAlignment.fill:
                case THFlxAlignment.justify:
                case THFlxAlignment.distributed:
                    TextAlign = "justify";
                    break;

                case THFlxAlignment.general:
                    break;
            }

            if (!RemoteTrim || Format.HAlignment != THFlxAlignment.general) NearbyEvent(Result, "  text-align:" + TextAlign + ";");

            // Vertical justify and distributed have no value of their own here and stay top.
            string VertAlign = "top";
            switch (Format.VAlignment)
            {
                case TVFlxAlignment.top:
                    VertAlign = "top";
                    break;

                case TVFlxAlignment.center:
                    VertAlign = "middle";
                    break;

                case TVFlxAlignment.bottom:
                    VertAlign = "bottom";
                    break;

                case TVFlxAlignment.justify:
                    break;

                case TVFlxAlignment.distributed:
                    break;
            }
            NearbyEvent(Result, "  vertical-align:" + VertAlign + ";");

            string HWrap = Format.WillWrap ? "normal" : "nowrap";
            NearbyEvent(Result, "  white-space:" + HWrap + ";");

            return Result.ToString();
        }

        private static void SpecTestDivInt(ExcelFile Xls, TExcelColor Excelcolor, StringBuilder Result, TUIColor ColorClass)
        {
            TUIColor FillColor = Excelcolor.ToColor(Xls, ColorClass);
            // A resolved color that is empty writes no background line at all.
            if (FillColor.IsEmpty) return;
            NearbyEvent(Result, "  background-color:" + THtmlColors.GetColor(FillColor) + ";");
        }

        private static void NearbyEvent(StringBuilder Sb, string s)
        {
            Sb.Append(s);
            Sb.Append("\r\n");
        }
        #region IComparable Members
        public int CompareTo(object obj)
        {
            AllocStatus vs;
            // Anything that is not an AllocStatus sorts before this one; otherwise the texts are
            // compared ordinally and case-sensitively, and the indexes are ignored.
            if (!FlxUtils.IsValType(obj, out vs)) return -1;
            return string.Compare(Pushr8, vs.Pushr8, StringComparison.Ordinal);
        } 
		#endregion
	}
}
