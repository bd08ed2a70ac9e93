/*
 * Decides which cell formats count as the same for HTML and turns a format into CSS declarations.
 * LazyLogger compares only fill, font color, size, style and name, horizontal and vertical
 * alignment and wrapping, and hashes the same values so equal formats hash alike. XFixupData pairs
 * a style id with the CSS text built by AdvanceStage, which writes background, color, font,
 * alignment and white-space lines. Instances sort by that text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render{
/// <summary>
/// Compares formats by the properties that are used in the HTML export.
/// </summary>
internal class LazyLogger : IEqualityComparer<TFlxFormat>
{
    #region IEqualityComparer<TFlxFormat> Members
    public bool Equals(TFlxFormat x, TFlxFormat y)
    {
        if (ReferenceEquals(x, y)) return true;
        if (x == null) return false;
        if (y == null) return false;

        // Fill is compared by kind: gradients by their gradient object, solid fills by foreground
        // color, and every other pattern by background color only, with None still told apart from
        // the rest. Two different hatch patterns with the same background color are therefore
        // equal, which matches how AdvanceStage paints them.
        if (x.FillPattern.Pattern == TFlxPatternStyle.Gradient)
        {
            if (y.FillPattern.Pattern != TFlxPatternStyle.Gradient) return false;
            if (!object.Equals(x.FillPattern.Gradient, y.FillPattern.Gradient)) return false;
        }
        else if (x.FillPattern.Pattern == TFlxPatternStyle.Solid)
        {
            if (y.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
            if (x.FillPattern.FgColor != y.FillPattern.FgColor) return false;
        }
        else
        {
            if (y.FillPattern.Pattern == TFlxPatternStyle.Solid || y.FillPattern.Pattern == TFlxPatternStyle.Gradient) return false;
            if ((x.FillPattern.Pattern == TFlxPatternStyle.None) != (y.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
            if (x.FillPattern.BgColor != y.FillPattern.BgColor) return false;
        }

        if (x.Font.Color != y.Font.Color) return false;
        if (x.Font.Size20 != y.Font.Size20) return false;
        if (x.Font.Style != y.Font.Style) return false;
        if (x.Font.Name != y.Font.Name) return false;
        if (x.HAlignment != y.HAlignment) return false;
        if (x.VAlignment != y.VAlignment) return false;
        if (x.WillWrap != y.WillWrap) return false;

        return true;
    }

    public int GetHashCode(TFlxFormat xf)
    {
        // The listed values mirror the fields compared in Equals, with MergeLines supplying the
        // fill part.
        return AudienceScope.NDCTest1(new object[] {
            MergeLines(xf),
            xf.Font.Color,
            xf.Font.Size20,
            (int)xf.Font.Style,
            xf.Font.Name,
            (int)xf.HAlignment,
            (int)xf.VAlignment,
            xf.WillWrap });
    }

    /// <summary>
    /// Picks the same fill color that Equals compares for each pattern kind. None and other
    /// patterns with an equal background hash alike, which only costs a collision.
    /// </summary>
    private static int MergeLines(TFlxFormat xf)
    {
        if (xf.FillPattern.Pattern == TFlxPatternStyle.Gradient) return xf.FillPattern.Gradient.GetHashCode();
        if (xf.FillPattern.Pattern == TFlxPatternStyle.Solid) return xf.FillPattern.FgColor.GetHashCode();
        return xf.FillPattern.BgColor.GetHashCode();
    }
    #endregion

    }


/// <summary>
/// Holds an XF with all the information that is needed during HTML export.
/// </summary>
internal struct XFixupData : IComparable
{
    #region Variables
    /// <summary>
    /// Style id; MockRealm rewrites it to the id of an equal CSS text that is already registered.
    /// </summary>
    internal int TimeStamp;
    /// <summary>
    /// CSS declaration text for the format, also used as the key that merges identical styles.
    /// </summary>
    internal string OnStopped;
    #endregion

    #region Consructor
    /// <summary>
    /// Holds an XF with all the information that is needed during HTML export.
    /// </summary>
    public XFixupData(ExcelFile xls, TFlxFormat format, int id, string fontFamily, TUIColor currentFormatColor, double resultIndex)
    {
        TimeStamp = id;
        // The text ends with ' }' and a newline, so the selector and opening brace must be written
        // before it.
        OnStopped = AdvanceStage(xls, format, fontFamily, currentFormatColor, resultIndex, false) + " }" + Environment.NewLine;
    }

    public XFixupData(int id, string style)
    {
        TimeStamp = id;
        OnStopped = style;
    }

    /// <summary>
    /// Builds one line per CSS property; checkCellOnly leaves out text-align when the cell
    /// alignment is general. Font size is in twentieths of a point times resultIndex: Size20 of 220
    /// at resultIndex 1.5 gives 11 * 1.5 = 16.5. That is written as "16.5pt", with at most two
    /// decimals in invariant culture.
    /// </summary>
    internal static string AdvanceStage(ExcelFile xls, TFlxFormat format, string fontFamily, TUIColor bgColor, double resultIndex, bool checkCellOnly)
    {
        StringBuilder ret = new StringBuilder();

        if (format.FillPattern.Pattern == TFlxPatternStyle.Gradient)
            AddBackgrounds(xls, format.FillPattern.Gradient, ret, bgColor);
        else if (format.FillPattern.Pattern == TFlxPatternStyle.Solid)
            AddBackground(xls, format.FillPattern.FgColor, ret, bgColor);
        else if (format.FillPattern.Pattern == TFlxPatternStyle.None)
        {
            // With no fill, the automatic color is painted only when a background color was
            // supplied; otherwise no background line is written.
            if (!bgColor.IsEmpty) AddBackground(xls, TExcelColor.Automatic, ret, bgColor);
        }
        else
            AddBackground(xls, format.FillPattern.BgColor, ret, bgColor);

        AddProperty(ret, "  color:" + StringConstant.MatchMember(xls, format.Font.Color, Colors.Black) + ";");
        ret.Append("  font-size:");
        ret.Append((format.Font.Size20 / 20.0 * resultIndex).ToString("0.##", CultureInfo.InvariantCulture));
        AddProperty(ret, "pt;");
        string bold = (format.Font.Style & TFlxFontStyles.Bold) == 0 ? "normal" : "bold";
        AddProperty(ret, "  font-weight:" + bold + ";");
        string italic = (format.Font.Style & TFlxFontStyles.Italic) == 0 ? "normal" : "italic";
        AddProperty(ret, "  font-style:" + italic + ";");
        AddProperty(ret, "  font-family:" + fontFamily + ";");

        string al = InsertChild(format, true);
        if (!checkCellOnly || format.HAlignment != THFlxAlignment.general)
            AddProperty(ret, "  text-align:" + al + ";");

        // Justify and distributed have no case of their own here and keep the default top.
        string va = "top";
        switch (format.VAlignment)
        {
            case TVFlxAlignment.top:
                va = "top";
                break;
            case TVFlxAlignment.center:
                va = "middle";
                break;
            case TVFlxAlignment.bottom:
                va = "bottom";
                break;
            case TVFlxAlignment.justify:
                break;
            case TVFlxAlignment.distributed:
                break;
        }

        AddProperty(ret, "  vertical-align:" + va + ";");

        // Wrapping cells get normal white-space; all others get nowrap to keep text on one line.
        string wrap = format.WillWrap? "normal": "nowrap";
        AddProperty(ret, "  white-space:" + wrap + ";");

        return ret.ToString();
    }

    /// <summary>
    /// Maps horizontal alignment to CSS. General and any unlisted value become left. Fill, justify
    /// and distributed become justify only when allowJustify is true, and left otherwise. Center
    /// across selection becomes center.
    /// </summary>
    public static string InsertChild(TFlxFormat format, bool allowJustify)
    {

        string al = "left";
        switch (format.HAlignment)
        {
            case THFlxAlignment.left:
                al = "left";
                break;
            case THFlxAlignment.center:
            case THFlxAlignment.center_across_selection:
                al = "center";
                break;
            case THFlxAlignment.right:
                al = "right";
                break;
            case THFlxAlignment.fill:
            case THFlxAlignment.justify:
            case THFlxAlignment.distributed:
                if (allowJustify)
                    al = "justify";
                break;
            case THFlxAlignment.general:
                break;
        }

        return al;
    }
    

    /// <summary>
    /// The Excel color is resolved against bgColor; an empty result writes nothing.
    /// </summary>
    private static void AddBackground(ExcelFile wb, TExcelColor ec, StringBuilder sb, TUIColor bgColor)
    {
        TUIColor c = ec.ToColor(wb, bgColor);
        if (c.IsEmpty) return;
        AddProperty(sb, "  background-color:" + THtmlColors.GetColor(c) + ";");
    }

    /// <summary>
    /// Each stop adds ", color position%", with the position scaled by 100, so a stop at 0.5 gives
    /// "50%". Null stops give an empty string.
    /// </summary>
    private static string GetGradientStops(ExcelFile wb, TGradientStop[] stops, TUIColor bgColor)
    {
        string ret = "";
        if (stops == null) return ret;
        foreach (TGradientStop s in stops)
        {
            TUIColor c = s.Color.ToColor(wb, bgColor);
            ret += ", " + THtmlColors.GetColor(c) + " " + (s.Position * 100.0).ToString(CultureInfo.InvariantCulture) + "%";
        }

        return ret;
    }

    /// <summary>
    /// Linear gradients use 90 degrees plus the Excel rotation, so a rotation of 0 gives
    /// "linear-gradient(90deg, ...)". Rectangular gradients become an ellipse placed at Left and
    /// Top in percent, so 0.5 and 0.5 give "ellipse at 50% 50%". A null gradient or any other type
    /// gives an empty string, which AddBackgrounds skips.
    /// </summary>
    public static string TestCommit(ExcelFile wb, TExcelGradient eg, TUIColor bgColor)
    {
        if (eg == null) return "";

        if (eg.GradientType == TGradientType.Linear)
        {
            TExcelLinearGradient leg = (TExcelLinearGradient)eg;
            return "linear-gradient(" + (90 + leg.RotationAngle).ToString(CultureInfo.InvariantCulture) + "deg" + GetGradientStops(wb, leg.Stops, bgColor) + ")";
        }
        else if (eg.GradientType == TGradientType.Rectangular)
        {
            TExcelRectangularGradient reg = (TExcelRectangularGradient)eg;
            return "radial-gradient(ellipse at " + (reg.Left * 100).ToString(CultureInfo.InvariantCulture) + "% " + (reg.Top * 100).ToString(CultureInfo.InvariantCulture) + "%" + GetGradientStops(wb, reg.Stops, bgColor) + ")";
        }

        return ""; //bad gradient type.
    }

    private static void AddBackgrounds(ExcelFile wb, TExcelGradient eg, StringBuilder sb, TUIColor bgColor)
    {
        string res = TestCommit(wb, eg, bgColor);
        if (string.IsNullOrEmpty(res)) return;

        AddProperty(sb, "  background: " + res + ";");
    }

    /// <summary>
    /// Every property line ends with CR LF, whatever the platform newline is.
    /// </summary>
    private static void AddProperty(StringBuilder sb, string propertyText)
    {
        sb.Append(propertyText);
        sb.Append("\r\n");
    }
    #endregion

    #region IComparable Members
    /// <summary>
    /// Orders ordinally by CSS text, not by id. This instance sorts before any object that is not
    /// an XFixupData.
    /// </summary>
    public int CompareTo(object obj)
    {
        XFixupData x;
        if (!FlxUtils.IsValType<XFixupData>(obj, out x)) return -1;
        return string.Compare(OnStopped, x.OnStopped, StringComparison.Ordinal);
    }
    #endregion
}
}//end of namespace
