/*
 * Converts one section of a custom table style into a compact entry and back. GenericUri turns the
 * section's format into a TDxfRecord, passes it to IsDerivedFrom on the workbook globals'
 * bbd9ee7515c1646ecb777d518a9f9a49a list, and keeps the returned int as ChildNth along with the
 * style type and section size. GetVars reverses this: NoPrefix looks that record up by ChildNth
 * and copies its parts into a section's format, then the stored size is written back.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal class StatementList
    {
        internal readonly TTableStyleType Type;
        internal readonly int Size;
        internal readonly int ChildNth;

        public StatementList(TTableStyleType aType, int size, int n)
        {
            Type = aType;
            Size = size;
            ChildNth = n;
        }

        /// <summary>
        /// Returns a new entry with the same type, size and index; all three fields are readonly,
        /// so the copy and the original stay equal.
        /// </summary>
        public StatementList AddJobListener()
        {
            return new StatementList(Type, Size, ChildNth);
        }

        internal static StatementList GenericUri(TTableStyleType t, TCustomTableStyleSection d, TWorkbookGlobals tO)
        {
            // A missing section yields no entry, so callers can count only the sections that
            // exist.
            if (d == null) return null;
            return new StatementList(t, d.SectionSize, LoadAssembly(d.Format, tO));
        }

        private static int LoadAssembly(TTableFormat key, TWorkbookGlobals volta)
        {
            // With a null format the record stays empty, yet it is still passed to IsDerivedFrom
            // and its index kept.
            TDxfRecord v = new TDxfRecord();
            if (key != null)
            {
                if (key.HasFontBlock)
                {
                    // Only font colour, style and underline are carried: the name is "." and the
                    // size 0, and the apply flags for name and size are set false below.
                    v.SizeOrders = new TFlxFont(".", 0, key.Font.Color, key.Font.Style, key.Font.Underline, (byte)0, (byte)0, TFontScheme.None);

                    v.CacheMRUList = new TFlxApplyFont();
                    v.CacheMRUList.Name = false;
                    v.CacheMRUList.Size20 = false;
                    v.CacheMRUList.Color = key.ApplyFont.Color;
                    // BoldAndItalic is one flag here but two style bits in the record; for example
                    // BoldAndItalic true and Strikeout false gives Bold | Italic.
                    v.CacheMRUList.StyleEx = ReadForType(key.ApplyFont.BoldAndItalic, key.ApplyFont.Strikeout);
                    v.CacheMRUList.Underline = key.ApplyFont.Underline;
                }
                // Fill is copied whether or not the format has a fill block; Clone keeps the
                // record from sharing the format's fill object.
                v.JavaLegacy = new TCondFmtApplyFill(key.ApplyFill.Pattern, key.ApplyFill.FgColor, key.ApplyFill.BgColor);
                v.MvvmCross = key.Fill.Clone();

                if (key.HasBorderBlock)
                {
                    v.CleanList = new TFlxApplyBorders();
                    v.Widgets = new TFlxBorders();

                    v.CleanList.Top = key.ApplyBorders.Top;
                    v.Widgets.Top = key.Borders.Top;
                    v.CleanList.Left = key.ApplyBorders.Left;
                    v.Widgets.Left = key.Borders.Left;
                    v.CleanList.Bottom = key.ApplyBorders.Bottom;
                    v.Widgets.Bottom = key.Borders.Bottom;
                    v.CleanList.Right = key.ApplyBorders.Right;
                    v.Widgets.Right = key.Borders.Right;

                    // Inside borders go in their own object, created only in this branch together
                    // with CleanList and Widgets.
                    v.q2f994d82bf364ffdbd08fac64517e05b = new TDxfInnerBorders();
                    v.q2f994d82bf364ffdbd08fac64517e05b.t6b6dc884287d4bec8821f7e86f9ca9a7 = key.ApplyBorders.InsideVertical;
                    v.q2f994d82bf364ffdbd08fac64517e05b.z9e0ef76f1b394e92be3bacbf3ff4be67 = key.Borders.InsideVertical;
                    v.q2f994d82bf364ffdbd08fac64517e05b.pdf9b67d11c5f4c84876995b4bac54830 = key.ApplyBorders.InsideHorizontal;
                    v.q2f994d82bf364ffdbd08fac64517e05b.qecc689640a834658bcb8a455243fa79a = key.Borders.InsideHorizontal;
                }
            }
            bool Addr;
            // The returned index becomes ChildNth; the out value is not used.
            return volta.bbd9ee7515c1646ecb777d518a9f9a49a.IsDerivedFrom(v, out Addr);
        }

        private static TFlxFontStyles ReadForType(bool code, bool actions)
        {
            TFlxFontStyles res = TFlxFontStyles.None;
            if (code) res |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
            if (actions) res |= TFlxFontStyles.StrikeOut;

            return res;
        }

        /// <summary>
        /// Unless ChildNth is negative, the section's format must exist, because NoPrefix writes
        /// into its members.
        /// </summary>
        internal void GetVars(TCustomTableStyleSection tsect, TWorkbookGlobals volta)
        {
            NoPrefix(ChildNth, tsect.Format, volta);
            // Size is restored even when ChildNth is negative and nothing else was copied.
            tsect.SectionSize = Size;
        }

        /// <summary>
        /// Font, fill and border parts are copied back only when the stored entry has them; an
        /// entry stored for a null format has none.
        /// </summary>
        private static void NoPrefix(int n, TTableFormat key, TWorkbookGlobals volta)
        {
            // A negative index means no stored record, so the format is left unchanged.
            if (n < 0) return;
            TDxfRecord v = volta.bbd9ee7515c1646ecb777d518a9f9a49a[n];
            if (v.CacheMRUList != null && v.SizeOrders != null)
            {
                key.ApplyFont.Color = v.CacheMRUList.Color;
                key.Font.Color = v.SizeOrders.Color;
                key.ApplyFont.BoldAndItalic = v.CacheMRUList.FormatJson();
                key.ApplyFont.Strikeout = v.CacheMRUList.HasStyleStrikeout();
                key.Font.Style = v.SizeOrders.Style;
                key.ApplyFont.Underline = v.CacheMRUList.Underline;
                key.Font.Underline = v.SizeOrders.Underline;
            }
            if (v.JavaLegacy != null && v.MvvmCross != null)
            {
                // The apply flags are rebuilt and the fill cloned, so the section shares no object
                // with the stored record.
                key.ApplyFill = new TTableApplyFill(v.JavaLegacy.Pattern, v.JavaLegacy.FgColor, v.JavaLegacy.BgColor);
                key.Fill = v.MvvmCross.Clone();
            }
            if (v.CleanList != null && v.Widgets != null)
            {
                key.ApplyBorders.Left = v.CleanList.Left;
                key.Borders.Left = v.Widgets.Left;
                key.ApplyBorders.Right = v.CleanList.Right;
                key.Borders.Right = v.Widgets.Right;
                key.ApplyBorders.Top = v.CleanList.Top;
                key.Borders.Top = v.Widgets.Top;
                key.ApplyBorders.Bottom = v.CleanList.Bottom;
                key.Borders.Bottom = v.Widgets.Bottom;
                // Relies on the inside-border object existing whenever CleanList and Widgets do,
                // as LoadAssembly ensures for the records it builds.
                key.ApplyBorders.InsideVertical = v.q2f994d82bf364ffdbd08fac64517e05b.t6b6dc884287d4bec8821f7e86f9ca9a7;
                key.Borders.InsideVertical = v.q2f994d82bf364ffdbd08fac64517e05b.z9e0ef76f1b394e92be3bacbf3ff4be67;
                key.ApplyBorders.InsideHorizontal = v.q2f994d82bf364ffdbd08fac64517e05b.pdf9b67d11c5f4c84876995b4bac54830;
                key.Borders.InsideHorizontal = v.q2f994d82bf364ffdbd08fac64517e05b.qecc689640a834658bcb8a455243fa79a;
            }
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal TTableStyleType o1caf79f8fec64856bf364c352776d88f { get { return Type; } }
        internal int yf4ee0e97f73e44d0a0546618f2c54625 { get { return Size; } }
        internal int m7870121b9e2c4a25a51bf34e0a81d2e8 { get { return ChildNth; } }
        #endregion
    }
}
