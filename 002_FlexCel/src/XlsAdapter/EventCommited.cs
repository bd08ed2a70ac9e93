/*
 * EventCommited holds one named table style as an array with one optional DataBag slot per
 * TTableStyleType section. Each DataBag keeps a section's size value and an offset into
 * saver.UnderlyingList, a list of DirtyFlagMap format entries. GetRefValue converts a
 * TCustomTableStyle into this form: each section's format becomes a DirtyFlagMap, PopScanbeam is
 * given that map, and its return value becomes the offset. GetCustomTableStyle goes the other way
 * and reads those entries back into a new TCustomTableStyle. The num counter must match the number
 * of non-null slots, and every path that fills a slot keeps it in step.
 */
#region Using directives

using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
    #region Table styles
    internal class EventCommited
    {
        internal readonly string name;

        internal readonly bool CanBePivotTable;
        internal readonly bool CanBeTable;
        #region Event Commited
        /// <summary>
        /// Count of non-null entries in styles. AddStyle and GetRefValue add one for each slot they
        /// fill, and MakePlural copies it.
        /// </summary>
        private int num = 0;
        /// <summary>
        /// The array is indexed by the TTableStyleType value cast to int and has one slot per enum
        /// value. A null slot means the style has no such section.
        /// </summary>
        private readonly DataBag[] styles = new DataBag[TypeIcon.EnumGetValues<TTableStyleType>().Length];

        public EventCommited(string name, bool CanBePivotTable, bool CanBeTable)
        {
            this.name = name;
            this.CanBePivotTable = CanBePivotTable;
            this.CanBeTable = CanBeTable;
            num = 0;
        }

        public int Num
        {
            get
            {
                return num;
            }
        }

        /// <summary>
        /// Skips negative offsets, type values outside the array and types that already have a
        /// slot, so the first add for a type wins. Example: adding the same type with offset 3 and
        /// then offset 7 keeps offset 3, and num stays 1.
        /// </summary>
        internal void AddStyle(TTableStyleType type, int size, int offset)
        {
            if (offset < 0) return;   //No style here.
            if ((int)type < 0 || (int)type >= styles.Length) return;
            if (styles[(int)type] != null) return;

            styles[(int)type] = new DataBag(type, size, offset);
            num++;
        }

        /// <summary>
        /// Returns the number of slots, which is the count of enum values, not the number of filled
        /// sections; use Num for that.
        /// </summary>
        internal int Size
        {
            get
            {
                return styles.Length;
            }
        }

        /// <summary>
        /// Returns null for an absent section. No bounds check is done, so a value outside the enum
        /// range throws IndexOutOfRangeException.
        /// </summary>
        internal DataBag this[TTableStyleType idx]
        {
            get
            {
                return styles[(int)idx];
            }
        }

        /// <summary>
        /// Only filled slots produce a section. Each DataBag fills its section from the
        /// UnderlyingList entry at its own offset.
        /// </summary>
        internal TCustomTableStyle GetCustomTableStyle(Model4 saver)
        {
            TCustomTableStyle cs = new TCustomTableStyle();
            cs.Name = name;
            cs.CanBeUsedAsPivotTable = CanBePivotTable;
            cs.CanBeUsedAsTable = CanBeTable;

            for (int i = 0; i < TypeIcon.EnumGetValues<TTableStyleType>().Length; i++)
            {
                if (styles[i] != null)
                {
                    // The section is created first, so that cs[...] on the next line returns the
                    // section that is then filled.
                    cs.CreateSection((TTableStyleType)i);
                    styles[i].GetCustomTableStyleSection(cs[(TTableStyleType)i], saver);
                }
            }

            return cs;
        }

        /// <summary>
        /// DoDeactivated returns null for sections that cs does not have, so only present sections
        /// fill slots and add to num. As a side effect, each present section's format is handed to
        /// writer.UnderlyingList through PopScanbeam.
        /// </summary>
        internal static EventCommited GetRefValue(TCustomTableStyle cs, Model4 writer)
        {
            EventCommited cts = new EventCommited(cs.Name, cs.CanBeUsedAsPivotTable, cs.CanBeUsedAsTable);
            
            for (int i = 0; i < TypeIcon.EnumGetValues<TTableStyleType>().Length; i++)
            {
                TTableStyleType t = (TTableStyleType)i;
                cts.styles[i] = DataBag.DoDeactivated(t, cs[t], writer);
                if (cts.styles[i] != null) cts.num++;
            }
            return cts;
        }

        /// <summary>
        /// The copy takes the name nameBang and the same flags. EnumLiftUp gives new DataBag
        /// objects with the same values, so the copy's offsets point to the same UnderlyingList
        /// entries as this style's offsets.
        /// </summary>
        internal EventCommited MakePlural(string nameBang)
        {
            EventCommited ret = new EventCommited(nameBang, CanBePivotTable, CanBeTable);
            for (int i = 0; i < styles.Length; i++)
            {
                if (this.styles[i] != null) ret.styles[i] = styles[i].EnumLiftUp();
                ret.num = Num;
            }
            return ret;
        }

        #endregion

    }

    /// <summary>
    /// One table-style section: the type, a value written back as SectionSize, and an offset into
    /// saver.UnderlyingList. A negative offset means the section has no format.
    /// </summary>
    internal class DataBag
    {
        internal readonly TTableStyleType type;
        internal readonly int sizeAndFlags;
        internal readonly int offset;

        public DataBag(TTableStyleType type, int sizeAndFlags, int offset)
        {
            this.type = type;
            this.sizeAndFlags = sizeAndFlags;
            this.offset = offset;
        }

        public DataBag EnumLiftUp()
        {
            return new DataBag(this.type, this.sizeAndFlags, this.offset);
        }

        #region EventCommited

        /// <summary>
        /// A null section gives null, which the caller keeps as an empty slot.
        /// </summary>
        internal static DataBag DoDeactivated(TTableStyleType type, TCustomTableStyleSection section, Model4 saver)
        {
            if (section == null) return null;

            return new DataBag(type, section.SectionSize, GetOffset(section.Format, saver));
        }

        /// <summary>
        /// Font and border parts are set only when the format has those blocks; the fill part is
        /// set whenever the format is not null. A null format still sends an empty DirtyFlagMap to
        /// PopScanbeam. The added flag is ignored, and the returned index is used as the offset.
        /// </summary>
        private static int GetOffset(TTableFormat format, Model4 saver)
        {
            DirtyFlagMap dxf = new DirtyFlagMap();
            if (format != null)
            {
                if (format.HasFontBlock)
                {
                    // Only color, style and underline come from the format. The apply flags for
                    // name and size are set to false just below.
                    dxf.RestParm = new TFlxFont(".", 0, format.Font.Color, format.Font.Style, format.Font.Underline, 0, 0, TFontScheme.None);
                    dxf.Analytics = new TFlxApplyFont();
                    dxf.Analytics.Name = false;
                    dxf.Analytics.Size20 = false;
                    dxf.Analytics.Color = format.ApplyFont.Color;
                    dxf.Analytics.StyleEx = GetFontStyles(format.ApplyFont.BoldAndItalic, format.ApplyFont.Strikeout);
                    dxf.Analytics.Underline = format.ApplyFont.Underline;
                }

                // The fill apply flags and the fill itself are taken from the format without
                // checking any block flag.
                dxf.NestedPrivate = new TCondFmtApplyFill(format.ApplyFill.Pattern, format.ApplyFill.FgColor, format.ApplyFill.BgColor);
                dxf.RemotePath = format.Fill.Clone();

                if (format.HasBorderBlock)
                {
                    dxf.Win32IconFile = new TFlxApplyBorders();
                    dxf.UsFill = new TFlxBorders();
                    dxf.Win32IconFile.Top = format.ApplyBorders.Top;
                    dxf.UsFill.Top = format.Borders.Top;
                    dxf.Win32IconFile.Left = format.ApplyBorders.Left;
                    dxf.UsFill.Left = format.Borders.Left;
                    dxf.Win32IconFile.Bottom = format.ApplyBorders.Bottom;
                    dxf.UsFill.Bottom = format.Borders.Bottom;
                    dxf.Win32IconFile.Right = format.ApplyBorders.Right;
                    dxf.UsFill.Right = format.Borders.Right;

                    // The inside vertical apply flag and value go into ClientCallback and
                    // PullRequest. The inside horizontal ones go into IsLocked and Declined.
                    // ApplyFormat reads the same pairs back, so the two methods must change
                    // together.
                    dxf.WorkingSet64 = new AttrRegSym();
                    dxf.WorkingSet64.ClientCallback = format.ApplyBorders.InsideVertical;
                    dxf.WorkingSet64.PullRequest = format.Borders.InsideVertical;
                    dxf.WorkingSet64.IsLocked = format.ApplyBorders.InsideHorizontal;
                    dxf.WorkingSet64.Declined = format.Borders.InsideHorizontal;
                }
            }

            bool added;
            return saver.UnderlyingList.PopScanbeam(dxf, out added);
        }

        /// <summary>
        /// A single BoldAndItalic flag sets both bits. Example: (true, false) gives Bold | Italic,
        /// and (false, true) gives StrikeOut.
        /// </summary>
        private static TFlxFontStyles GetFontStyles(bool boldAndItalic, bool strikeout)
        {
            TFlxFontStyles result = TFlxFontStyles.None;
            if (boldAndItalic) result |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
            if (strikeout) result |= TFlxFontStyles.StrikeOut;
            return result;
        }

        /// <summary>
        /// The format is filled from the list entry first, then SectionSize is set from
        /// sizeAndFlags.
        /// </summary>
        internal void GetCustomTableStyleSection(TCustomTableStyleSection section, Model4 saver)
        {
            ApplyFormat(offset, section.Format, saver);
            section.SectionSize = sizeAndFlags;
        }

        private static void ApplyFormat(int offset, TTableFormat format, Model4 saver)
        {
            // A negative offset leaves the format untouched, but SectionSize is still set by the
            // caller.
            if (offset < 0) return;

            DirtyFlagMap dxf = saver.UnderlyingList[offset];
            // Font, fill and borders are copied only when both the apply flags and the values
            // exist.
            if (dxf.Analytics != null && dxf.RestParm != null)
            {
                format.ApplyFont.Color = dxf.Analytics.Color;
                format.Font.Color = dxf.RestParm.Color;
                format.ApplyFont.BoldAndItalic = dxf.Analytics.HtmlDecode();
                format.ApplyFont.Strikeout = dxf.Analytics.HasStyleStrikeout();
                format.Font.Style = dxf.RestParm.Style;
                format.ApplyFont.Underline = dxf.Analytics.Underline;
                format.Font.Underline = dxf.RestParm.Underline;
            }

            if (dxf.NestedPrivate != null && dxf.RemotePath != null)
            {
                // The apply flags are rebuilt as a new TTableApplyFill from the pattern,
                // foreground and background flags kept in NestedPrivate.
                format.ApplyFill = new TTableApplyFill(dxf.NestedPrivate.Pattern, dxf.NestedPrivate.FgColor, dxf.NestedPrivate.BgColor);
                format.Fill = dxf.RemotePath.Clone();
            }

            if (dxf.Win32IconFile != null && dxf.UsFill != null)
            {
                format.ApplyBorders.Left = dxf.Win32IconFile.Left;
                format.Borders.Left = dxf.UsFill.Left;
                format.ApplyBorders.Right = dxf.Win32IconFile.Right;
                format.Borders.Right = dxf.UsFill.Right;
                format.ApplyBorders.Top = dxf.Win32IconFile.Top;
                format.Borders.Top = dxf.UsFill.Top;
                format.ApplyBorders.Bottom = dxf.Win32IconFile.Bottom;
                format.Borders.Bottom = dxf.UsFill.Bottom;

                // Entries built by GetOffset set WorkingSet64 together with the border pair, so it
                // is read here without a null check of its own.
                format.ApplyBorders.InsideVertical = dxf.WorkingSet64.ClientCallback;
                format.Borders.InsideVertical = dxf.WorkingSet64.PullRequest;
                format.ApplyBorders.InsideHorizontal = dxf.WorkingSet64.IsLocked;
                format.Borders.InsideHorizontal = dxf.WorkingSet64.Declined;
            }
        }
        #endregion
    }
    #endregion
}
