/*
 * Describes a table-style format as three blocks (font, fill and borders), each paired with an
 * Apply value that says which of its parts count. The Has properties report which blocks are set,
 * and Clone returns a shallow copy. Equals and GetHashCode compare the font and border data only
 * where the matching Apply flag is set, so a value under an unset flag never affects equality or
 * hashing.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    public class TTableFormat
    {
        public TTableApplyFont ApplyFont;
        public TTableFont Font;
        public TTableApplyFill ApplyFill;
        public TFlxFillPattern Fill;
        public TTableApplyBorders ApplyBorders;
        public TTableBorders Borders;

        public TTableFormat()
        {
        }

        /// <summary>
        /// A block counts as present when its Apply value is not empty, whatever its data field
        /// holds.
        /// </summary>
        public bool HasFontBlock => !ApplyFont.IsEmpty;

        public bool HasBorderBlock => !ApplyBorders.IsEmpty;

        public bool HasFillBlock => !ApplyFill.IsEmpty;

        public bool HasFormat => HasFontBlock || HasBorderBlock || HasFillBlock;

        public TTableFormat Clone()
        {
            // MemberwiseClone copies every field as is, so any field of a reference type would be
            // shared with the source.
            return (TTableFormat)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            TTableFormat o = obj as TTableFormat;
            if (o == null) return false;

            if (ApplyFont != o.ApplyFont) return false;
            // Example: if ApplyFont.Color is false, two formats whose Font.Color values differ
            // still compare equal.
            if (ApplyFont.Color && Font.Color != o.Font.Color) return false;
            if ((ApplyFont.BoldAndItalic || ApplyFont.Strikeout) && Font.Style != o.Font.Style) return false;
            if (ApplyFont.Underline && Font.Underline != o.Font.Underline) return false;

            if (ApplyFill != o.ApplyFill) return false;
            // Fill is compared even when ApplyFill is empty, unlike the font and border data.
            if (Fill != o.Fill) return false;

            if (ApplyBorders != o.ApplyBorders) return false;
            if (ApplyBorders.Left && Borders.Left != o.Borders.Left) return false;
            if (ApplyBorders.Right && Borders.Right != o.Borders.Right) return false;
            if (ApplyBorders.Top && Borders.Top != o.Borders.Top) return false;
            if (ApplyBorders.Bottom && Borders.Bottom != o.Borders.Bottom) return false;
            if (ApplyBorders.InsideHorizontal && Borders.InsideHorizontal != o.Borders.InsideHorizontal) return false;
            if (ApplyBorders.InsideVertical && Borders.InsideVertical != o.Borders.InsideVertical) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Each flag-gated part contributes 0 when its flag is unset, matching the checks in
            // Equals, so equal formats always hash alike; Fill is hashed unconditionally, as
            // Equals compares it.
            return HashCombiner.TestTwoNulls(ApplyFont.GetHashCode(),
                    ApplyFont.Color ? Font.Color.GetHashCode() : 0,
                    ApplyFont.BoldAndItalic || ApplyFont.Strikeout ? Font.Style.GetHashCode() : 0,
                    ApplyFont.Underline ? Font.Underline.GetHashCode() : 0,
                    ApplyFill.GetHashCode(),
                    Fill.GetHashCode(),
                    ApplyBorders.GetHashCode(),
                    ApplyBorders.Left ? Borders.Left.GetHashCode() : 0,
                    ApplyBorders.Right ? Borders.Right.GetHashCode() : 0,
                    ApplyBorders.Top ? Borders.Top.GetHashCode() : 0,
                    ApplyBorders.Bottom ? Borders.Bottom.GetHashCode() : 0,
                    ApplyBorders.InsideVertical ? Borders.InsideVertical.GetHashCode() : 0,
                    ApplyBorders.InsideHorizontal ? Borders.InsideHorizontal.GetHashCode() : 0);
        }
    }
}
