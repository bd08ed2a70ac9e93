/*
 * Holds one set of cell alignment settings (horizontal and vertical alignment, rotation, wrap,
 * indent, shrink-to-fit, reading order and related values) as a value type compared field by
 * field.
 */
namespace FlexCel.XlsAdapter
{
    internal struct TSubElement3D
    {
        internal FlexCel.Core.THFlxAlignment HAlignment;
        internal FlexCel.Core.TVFlxAlignment VAlignment;
        internal byte Rotation;
        internal bool WrapText;
        internal byte Indent;
        internal bool ShrinkToFit;
        internal bool JustLast;
        internal byte ReadingOrder;
        internal int RelativeIndent;

        public static bool operator ==(TSubElement3D a, TSubElement3D b)
        {
            // All nine fields must match, so a difference in RelativeIndent alone, such as 0
            // against 1, makes otherwise identical values unequal.
            return a.HAlignment == b.HAlignment && a.VAlignment == b.VAlignment && a.Rotation == b.Rotation && a.WrapText == b.WrapText && a.Indent == b.Indent && a.ShrinkToFit == b.ShrinkToFit && a.JustLast == b.JustLast && a.ReadingOrder == b.ReadingOrder && a.RelativeIndent == b.RelativeIndent;
        }

        public static bool operator !=(TSubElement3D a, TSubElement3D b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            TSubElement3D Other;
            if (!FlexCel.Core.FlxUtils.IsValType(obj, out Other)) return false;
            return Other == this;
        }

        public override int GetHashCode()
        {
            // The two alignment enums are cast to int before hashing, and the hash covers the same
            // nine fields that == compares, so equal values get equal hashes.
            return FlexCel.Core.HashCombiner.ValidateFloat((int)HAlignment, (int)VAlignment, Rotation, WrapText, Indent, ShrinkToFit, JustLast, ReadingOrder, RelativeIndent);
        }
    }

}
