/*
 * Reads a cell's border settings from a Content stream into a TFlxBorders value and writes such a
 * value back out through an AXmlObject. GetStartLine walks the child elements of the current node
 * and hands each side to LoadOneBorder. It also flags each side it sees in the optional
 * TFlxApplyBorders, and stores horizontal and vertical borders in an optional FormInput.
 * GetConverter emits the same sides in a fixed order through SaveOneBorder. GetBorderStyle and
 * GetBorderStyleName translate between the style names and TFlxBorderStyle values in both
 * directions.
 */
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
namespace FlexCel.XlsAdapter
{
    internal static class EFCollections
    {

        /// <summary>
        /// Returns a new TFlxBorders built from the node DataStream is on. ApplyBorders and
        /// ExtraBorders may each be null, in which case their flags and extra sides are not
        /// recorded.
        /// </summary>
        internal static TFlxBorders GetStartLine(Content DataStream, TFlxApplyBorders ApplyBorders, FormInput ExtraBorders)
        {
            TFlxBorders br = new TFlxBorders();
            if (DataStream.GetLocation("diagonalUp", false))
            {
                br.DiagonalStyle = TFlxDiagonalBorder.DiagUp;
            }

            // Combines both diagonal flags. If diagonalUp and diagonalDown are both set, the style
            // becomes Both, while diagonalDown alone gives DiagDown.
            if (DataStream.GetLocation("diagonalDown", false))
            {
                if (br.DiagonalStyle == TFlxDiagonalBorder.DiagUp)
                {
                    br.DiagonalStyle = TFlxDiagonalBorder.Both;
                }
                else
                {
                    br.DiagonalStyle = TFlxDiagonalBorder.DiagDown;
                }
            }

            if (ApplyBorders != null)
            {
                // This uses HasAttribute on either name rather than the values GetLocation
                // returned, so DiagonalStyle can be marked applied while br.DiagonalStyle stays at
                // its default.
                if (DataStream.HasAttribute("diagonalDown") || DataStream.HasAttribute("diagonalUp")) ApplyBorders.DiagonalStyle = true;
            }

            // The path is captured before BeginWrite, so the loop can run until PathForView
            // reports that same path again.
            string currentPath = DataStream.CredEnumerate();
            // When RemoteUrl is true, BeginWrite is called but no children are read, so br keeps
            // only the diagonal style.
            if (DataStream.RemoteUrl)
            {
                DataStream.BeginWrite();
            }
            else if (DataStream.BeginWrite()) while (!DataStream.PathForView(currentPath))
            {
                switch (DataStream.GetRootPath())
                {
                    case "bottom":
                        LoadOneBorder(DataStream, ref br.Bottom);
                        if (ApplyBorders != null) ApplyBorders.Bottom = true;
                        break;
                    case "diagonal":
                        LoadOneBorder(DataStream, ref br.Diagonal);
                        if (ApplyBorders != null) ApplyBorders.Diagonal = true;
                        break;
                    // "start" and "left" both fill Left, and "end" and "right" both fill Right, so
                    // either naming is accepted on input.
                    case "start":
                    case "left":
                        LoadOneBorder(DataStream, ref br.Left);
                        if (ApplyBorders != null) ApplyBorders.Left = true;
                        break;
                    case "end":
                    case "right":
                        LoadOneBorder(DataStream, ref br.Right);
                        if (ApplyBorders != null) ApplyBorders.Right = true;
                        break;
                    case "top":
                        LoadOneBorder(DataStream, ref br.Top);
                        if (ApplyBorders != null) ApplyBorders.Top = true;
                        break;
                    // Horizontal and vertical borders are stored only when ExtraBorders is given.
                    // Otherwise they go to IsSpecified, like any name not listed here.
                    case "horizontal":
                        if (ExtraBorders != null)
                        {
                            LoadOneBorder(DataStream, ref ExtraBorders.ConfirmUpdate);
                            ExtraBorders.EntityFactory = true;
                        }
                        else DataStream.IsSpecified();
                        break;
                    case "vertical":
                        if (ExtraBorders != null)
                        {
                            LoadOneBorder(DataStream, ref ExtraBorders.DefaultMod);
                            ExtraBorders.WebException = true;
                        }
                        else DataStream.IsSpecified();
                        break;
                    default:
                        DataStream.IsSpecified();
                        break;
                }
            }

            return br;
        }

        /// <summary>
        /// Updates Border in place through ref, so fields missing from the node keep whatever
        /// values the caller's struct already held.
        /// </summary>
        private static void LoadOneBorder(Content DataStream, ref TFlxOneBorder Border)
        {
            string tmpStr = DataStream.GetAttribute("style");
            // A missing style attribute leaves Border.Style unchanged. Any name not in
            // GetBorderStyle's table becomes None.
            if (tmpStr != null)
            {
                Border.Style = GetBorderStyle(tmpStr);
            }

            // Uses the same captured-path loop as GetStartLine, here over the border's own
            // children.
            string currentPath = DataStream.CredEnumerate();
            if (DataStream.RemoteUrl)
            {
                DataStream.BeginWrite();
            }
            else if (DataStream.BeginWrite()) while (!DataStream.PathForView(currentPath))
            {
                switch (DataStream.GetRootPath())
                {
                    case "color":
                        // The color is read with DefaultForeground as its automatic value, and
                        // AppendSelector is called before the loop continues.
                        Border.Color = GacInterop.GetSerializer(DataStream, TAutomaticColor.DefaultForeground);
                        DataStream.AppendSelector();
                        break;
                    default:
                        DataStream.IsSpecified();
                        break;
                }
            }
        }

        /// <summary>
        /// Maps each of the thirteen known style names to its enum value. Any other string,
        /// including "none", gives None.
        /// </summary>
        private static TFlxBorderStyle GetBorderStyle(string StyleName)
        {
            switch (StyleName)
            {
                case "dashDot":
                    return TFlxBorderStyle.Dash_dot;
                case "dashDotDot":
                    return TFlxBorderStyle.Dash_dot_dot;
                case "dashed":
                    return TFlxBorderStyle.Dashed;
                case "dotted":
                    return TFlxBorderStyle.Dotted;
                case "double":
                    return TFlxBorderStyle.Double;
                case "hair":
                    return TFlxBorderStyle.Hair;
                case "medium":
                    return TFlxBorderStyle.Medium;
                case "mediumDashDot":
                    return TFlxBorderStyle.Medium_dash_dot;
                case "mediumDashDotDot":
                    return TFlxBorderStyle.Medium_dash_dot_dot;
                case "mediumDashed":
                    return TFlxBorderStyle.Medium_dashed;
                case "slantDashDot":
                    return TFlxBorderStyle.Slanted_dash_dot;
                case "thick":
                    return TFlxBorderStyle.Thick;
                case "thin":
                    return TFlxBorderStyle.Thin;
                default:
                    return TFlxBorderStyle.None;
            }
        }

        /// <summary>
        /// This is the reverse of GetBorderStyle for the same thirteen styles. None and any other
        /// value give "none", which GetBorderStyle maps back to None.
        /// </summary>
        private static string GetBorderStyleName(TFlxBorderStyle Style)
        {
            switch (Style)
            {
                case TFlxBorderStyle.Dash_dot:
                    return "dashDot";
                case TFlxBorderStyle.Dash_dot_dot:
                    return "dashDotDot";
                case TFlxBorderStyle.Dashed:
                    return "dashed";
                case TFlxBorderStyle.Dotted:
                    return "dotted";
                case TFlxBorderStyle.Double:
                    return "double";
                case TFlxBorderStyle.Hair:
                    return "hair";
                case TFlxBorderStyle.Medium:
                    return "medium";
                case TFlxBorderStyle.Medium_dash_dot:
                    return "mediumDashDot";
                case TFlxBorderStyle.Medium_dash_dot_dot:
                    return "mediumDashDotDot";
                case TFlxBorderStyle.Medium_dashed:
                    return "mediumDashed";
                case TFlxBorderStyle.Slanted_dash_dot:
                    return "slantDashDot";
                case TFlxBorderStyle.Thick:
                    return "thick";
                case TFlxBorderStyle.Thin:
                    return "thin";
                default:
                    return "none";
            }
        }

        /// <summary>
        /// Writes Borders in a fixed order regardless of the order in which they were read.
        /// ApplyBorders is read without a null check, so callers must pass one here even though
        /// GetStartLine allows null.
        /// </summary>
        internal static void GetConverter(IFlexCelPalette Palette, AXmlObject DataStream, TFlxBorders Borders, TFlxApplyBorders ApplyBorders, FormInput ExtraBorders, bool OnlyApplied, bool ColorOption, bool UseStartEnd)
        {
            // Both diagonal attributes are written from DiagonalStyle, so Both sets each to true.
            // Each call takes ApplyBorders.DiagonalStyle as its last argument.
            DataStream.DrawHistogram("diagonalDown", Borders.DiagonalStyle == TFlxDiagonalBorder.DiagDown || Borders.DiagonalStyle == TFlxDiagonalBorder.Both, false, ApplyBorders.DiagonalStyle);
            DataStream.DrawHistogram("diagonalUp", Borders.DiagonalStyle == TFlxDiagonalBorder.DiagUp || Borders.DiagonalStyle == TFlxDiagonalBorder.Both, false, ApplyBorders.DiagonalStyle);

            // UseStartEnd chooses between the two names GetStartLine accepts for the left and
            // right sides.
            string LeftTag = UseStartEnd ? "start" : "left";
            string RightTag = UseStartEnd ? "end" : "right";

            SaveOneBorder(Palette, DataStream, LeftTag, Borders.Left, ApplyBorders.Left, OnlyApplied, ColorOption);
            SaveOneBorder(Palette, DataStream, RightTag, Borders.Right, ApplyBorders.Right, OnlyApplied, ColorOption);
            SaveOneBorder(Palette, DataStream, "top", Borders.Top, ApplyBorders.Top, OnlyApplied, ColorOption);
            SaveOneBorder(Palette, DataStream, "bottom", Borders.Bottom, ApplyBorders.Bottom, OnlyApplied, ColorOption);
            SaveOneBorder(Palette, DataStream, "diagonal", Borders.Diagonal, ApplyBorders.Diagonal, OnlyApplied, ColorOption);

            // The extra sides are written vertical first, then horizontal, each with its own
            // applied flag from ExtraBorders.
            if (ExtraBorders != null)
            {
                SaveOneBorder(Palette, DataStream, "vertical", ExtraBorders.DefaultMod, ExtraBorders.WebException, OnlyApplied, ColorOption);
                SaveOneBorder(Palette, DataStream, "horizontal", ExtraBorders.ConfirmUpdate, ExtraBorders.EntityFactory, OnlyApplied, ColorOption);
            }
        }

        /// <summary>
        /// Writes one border element named TagName. Its second UnmapField argument is true only
        /// when OnlyApplied is true and Applied is false; for example, OnlyApplied true with
        /// Applied false gives true.
        /// </summary>
        private static void SaveOneBorder(IFlexCelPalette Palette, AXmlObject DataStream, string TagName, TFlxOneBorder Border, bool Applied, bool OnlyApplied, bool ColorOption)
        {
            DataStream.UnmapField(TagName, OnlyApplied && !Applied);
            // A None style writes no style or color. The call sequence is then just UnmapField
            // followed by one SwitchMode6.
            if (Border.Style != TFlxBorderStyle.None)
            {
                DataStream.GetFieldType("style", GetBorderStyleName(Border.Style));
                // The color is written between RoundTrip("color") and a SwitchMode6. The
                // SwitchMode6 after this block is then called for every border.
                DataStream.RoundTrip("color");
                GacInterop.TestDistinctY(Palette, DataStream, Border.Color, ColorOption);
                DataStream.SwitchMode6();
            }

            DataStream.SwitchMode6();
        }
    }
}
