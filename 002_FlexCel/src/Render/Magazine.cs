/*
 * Decides when two cell formats can share one CSS rule, so a dictionary keyed by TFlxFormat that
 * is built with this comparer (as ResolvedEvent builds one per zoom level) treats formats that
 * differ only in ignored fields as one key. Equals and GetHashCode have to stay in step: a field
 * compared in one must feed the other, or formats that compare equal could hash differently and
 * never be found as duplicates.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render;

internal class Magazine : IEqualityComparer<TFlxFormat>
{
    public bool Equals(TFlxFormat x, TFlxFormat y)
    {
        // Only the fill, font color, size, style, name, alignments and wrap are compared, matching
        // what GetRuleBody writes; other fields such as borders do not split formats.
        if ((object)x == (object)y) return true;
        // Reference equality above already covers the case where both are null, so from here a
        // single null means the formats differ.
        if (x == null) return false;
        if (y == null) return false;

        // The fill field compared depends on the pattern: gradient, foreground color for solid,
        // background color otherwise, as GetRuleBody uses.
        if (x.FillPattern.Pattern == TFlxPatternStyle.Gradient)
        {
            if (y.FillPattern.Pattern != TFlxPatternStyle.Gradient) return false;
            if (!Equals(x.FillPattern.Gradient, y.FillPattern.Gradient)) return false;
        }
        else if (x.FillPattern.Pattern == TFlxPatternStyle.Solid)
        {
            if (y.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
            if (x.FillPattern.FgColor != y.FillPattern.FgColor) return false;
        }
        else
        {
            if (y.FillPattern.Pattern == TFlxPatternStyle.Solid || y.FillPattern.Pattern == TFlxPatternStyle.Gradient) return false;
            // Every patterned fill is drawn with its background color, so two such patterns match
            // whenever BgColor agrees; None is kept apart because GetRuleBody writes no-fill
            // differently.
            if ((x.FillPattern.Pattern == TFlxPatternStyle.None) != (y.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
            if (x.FillPattern.BgColor != y.FillPattern.BgColor) return false;
        }

        if (x.Font.Color != y.Font.Color) return false;
        // Size is compared unscaled; zoom never reaches this comparer, so formats at different
        // zooms are kept apart by ResolvedEvent's outer dictionary instead.
        if (x.Font.Size20 != y.Font.Size20) return false;
        if (x.Font.Style != y.Font.Style) return false;
        if (x.Font.Name != y.Font.Name) return false;
        if (x.HAlignment != y.HAlignment) return false;
        if (x.VAlignment != y.VAlignment) return false;
        if (x.WillWrap != y.WillWrap) return false;

        return true;
    }

    public int GetHashCode(TFlxFormat format)
    {
        return HashCombiner.ValidateFloat(FillHashCode(format), format.Font.Color, format.Font.Size20, (int)format.Font.Style, format.Font.Name, (int)format.HAlignment, (int)format.VAlignment, format.WillWrap);
    }

    /// <summary>
    /// Hashes the same fill field that Equals compares for each pattern. None and patterned fills
    /// both hash BgColor, which can only make unequal formats collide and never splits equal ones.
    /// </summary>
    private static int FillHashCode(TFlxFormat format)
    {
        if (format.FillPattern.Pattern == TFlxPatternStyle.Gradient)
            return format.FillPattern.Gradient.GetHashCode();
        if (format.FillPattern.Pattern == TFlxPatternStyle.Solid)
            return format.FillPattern.FgColor.GetHashCode();

        return format.FillPattern.BgColor.GetHashCode();
    }
}
