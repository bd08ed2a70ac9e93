/*
 * Turns a cell format into the text of a CSS rule body. The fill becomes a background color or
 * gradient; the rule also carries font color, a zoom-scaled size, weight, style and family, plus
 * horizontal and vertical alignment and wrapping. Each declaration sits on its own CRLF-terminated
 * line. The first constructor appends the closing " }" but writes no selector. Index holds the
 * number ResolvedEvent assigns, and CompareTo orders rules by their text.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render;

internal struct TCssRule : IComparable
{
    internal int Index;
    internal string Rule;

    public TCssRule(ExcelFile xls, TFlxFormat f, int index, string fontFamily, TUIColor autoColor, double zoomPercentage)
    {
        Index = index;
        // blockAlign is false here, so text-align is written even for general alignment.
        Rule = GetRuleBody(xls, f, fontFamily, autoColor, zoomPercentage, false) + " }" + Environment.NewLine;
    }

    public TCssRule(int index, string rule)
    {
        Index = index;
        Rule = rule;
    }

    internal static string GetRuleBody(ExcelFile xls, TFlxFormat f, string fontFamily, TUIColor autoColor, double zoomPercentage, bool blockAlign)
    {
        StringBuilder st = new();

        if (f.FillPattern.Pattern == TFlxPatternStyle.Gradient)
        {
            AppendGradient(xls, f.FillPattern.Gradient, st, autoColor);
        }
        else if (f.FillPattern.Pattern == TFlxPatternStyle.Solid)
        {
            AppendBackgroundColor(xls, f.FillPattern.FgColor, st, autoColor);
        }
        else if (f.FillPattern.Pattern == TFlxPatternStyle.None)
        {
            // With no fill, a background is written only when autoColor is set, and it paints the
            // automatic color.
            if (!autoColor.IsEmpty) AppendBackgroundColor(xls, TExcelColor.Automatic, st, autoColor);
        }
        else
        {
            // Patterned fills are reduced to their background color.
            AppendBackgroundColor(xls, f.FillPattern.BgColor, st, autoColor);
        }

        AppendLine(st, "  color:" + THtmlEngine.GetHtmlColor(xls, f.Font.Color, Colors.Black) + ";");
        st.Append("  font-size:");
        // Size20 is divided by 20 to give points, then multiplied by zoom: 220 at zoom 1.5 gives
        // "16.5", and 240 at 1.0 gives "12", because "0.##" drops trailing zeros.
        st.Append((f.Font.Size20 / 20.0 * zoomPercentage).ToString(@"0.##", CultureInfo.InvariantCulture));

        AppendLine(st, "pt;");

        string fontWeight = (f.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
        AppendLine(st, "  font-weight:" + fontWeight + ";");
        string fontStyle = (f.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
        AppendLine(st, "  font-style:" + fontStyle + ";");

        AppendLine(st, "  font-family:" + CommentType.WriteSection(fontFamily) + ";");

        string align = SetParameters(f, true);
        // In block mode, general alignment writes no text-align, so the rule sets no horizontal
        // alignment of its own.
        if (!blockAlign || f.HAlignment != THFlxAlignment.general)
            AppendLine(st, "  text-align:" + align + ";");

        // justify and distributed have no case of their own and keep the top default.
        string vAlign = "top";
        switch (f.VAlignment)
        {
            case TVFlxAlignment.top: vAlign = "top"; break;
            case TVFlxAlignment.center: vAlign = "middle"; break;
            case TVFlxAlignment.bottom: vAlign = "bottom"; break;
            case TVFlxAlignment.justify: break;
            case TVFlxAlignment.distributed: break;
        }
        AppendLine(st, "  vertical-align:" + vAlign + ";");

        string wrap = (f.WillWrap ? "normal" : "nowrap");
        AppendLine(st, "  white-space:" + wrap + ";");

        return st.ToString();
    }

    /// <summary>
    /// General and unlisted alignments give left. When h is true, fill, justify and distributed
    /// become justify; when h is false they stay left.
    /// </summary>
    public static string SetParameters(TFlxFormat t, bool h)
    {
        string align = "left";
        switch (t.HAlignment)
        {
            case THFlxAlignment.left: align = "left"; break;
            case THFlxAlignment.center: case THFlxAlignment.center_across_selection: align = "center"; break;
            case THFlxAlignment.right: align = "right"; break;
            case THFlxAlignment.fill:
                if (h) align = "justify"; break;
            case THFlxAlignment.general: break;
            case THFlxAlignment.justify:
                if (h) align = "justify"; break;
            case THFlxAlignment.distributed:
                if (h) align = "justify"; break;
        }

        return align;
    }

    private static void AppendBackgroundColor(ExcelFile xls, TExcelColor c, StringBuilder st, TUIColor autoColor)
    {
        TUIColor col = c.ToColor(xls, autoColor);
        // An empty color writes no declaration at all.
        if (col.IsEmpty) return;

        AppendLine(st, "  background-color:" + THtmlColors.GetColor(col) + ";");
    }

    /// <summary>
    /// Each stop adds ", color P%", with the leading comma so the list can follow the angle or
    /// position; a Position of 0.5 becomes "50%".
    /// </summary>
    private static string GradientStops(ExcelFile xls, TGradientStop[] stops, TUIColor autoColor)
    {
        string cs = "";

        if (stops == null) return cs;

        foreach (TGradientStop stop in stops)
        {
            TUIColor a = stop.Color.ToColor(xls, autoColor);
            cs = cs + ", " + THtmlColors.GetColor(a) + " " + (stop.Position * 100).ToString(CultureInfo.InvariantCulture) + "%";
        }

        return cs;
    }

    public static string ReverseMap(ExcelFile xls, TExcelGradient f, TUIColor autoColor)
    {
        if (f == null) return "";

        if (f.GradientType == TGradientType.Linear)
        {
            TExcelLinearGradient g = (TExcelLinearGradient)f;
            // A RotationAngle of 0 becomes 90deg, which in CSS runs left to right; 45 becomes
            // 135deg.
            return "linear-gradient(" + (90 + g.RotationAngle).ToString(CultureInfo.InvariantCulture) + "deg" + GradientStops(xls, g.Stops, autoColor) + ")";
        }

        if (f.GradientType == TGradientType.Rectangular)
        {
            TExcelRectangularGradient g = (TExcelRectangularGradient)f;
            // Left and Top are fractions turned into percentages, so 0.5 and 0.5 give "ellipse at
            // 50% 50%".
            return "radial-gradient(ellipse at " + (g.Left * 100).ToString(CultureInfo.InvariantCulture) + "% " + (g.Top * 100).ToString(CultureInfo.InvariantCulture) + "%" + GradientStops(xls, g.Stops, autoColor) + ")";
        }

        // Any other gradient type yields an empty string, and AppendGradient then writes nothing.
        return "";
    }

    private static void AppendGradient(ExcelFile xls, TExcelGradient f, StringBuilder st, TUIColor autoColor)
    {
        string rv = ReverseMap(xls, f, autoColor);
        if (string.IsNullOrEmpty(rv)) return;

        AppendLine(st, "  background: " + rv + ";");
    }


    private static void AppendLine(StringBuilder st, string x)
    {
        st.Append(x);
        st.Append("\r\n");
    }

    public int CompareTo(object obj)
    {
        // Anything that is not a TCssRule sorts before this one; otherwise rules order by
        // ordinal text.
        if (!FlxUtils.IsValType<TCssRule>(obj, out var p)) return -1;
        return string.Compare(Rule, p.Rule, StringComparison.Ordinal);
    }
}
