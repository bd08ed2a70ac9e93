/*
 * Reads a cell border set from the XML node reader into TFlxBorders and writes one back out
 * through MethodInput. CheckChecksum takes the diagonal direction from attributes, then walks the
 * child elements and fills one TFlxOneBorder per side through OverrideMethod. A TFlxApplyBorders,
 * if given, records which parts were present, and a TreeSet, if given, receives the vertical and
 * horizontal borders. GetStatusAsync writes the sides in a fixed order through GenericUri.
 * Test1Handler and ShortenThis translate border style names in each direction.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class SubSubDest
    {
        /// <summary>
        /// Level must be positioned on the border element, because its attributes are read before
        /// any child. Unknown children go to AppendCSS instead of being stored, and so do vertical
        /// and horizontal when Instance is null.
        /// </summary>
        internal static TFlxBorders CheckChecksum(NodeData Level, TFlxApplyBorders? Handle, TreeSet? Instance)
        {
            TFlxBorders Result = new TFlxBorders();

            // When both attributes are true they combine into Both: diagonalUp sets DiagUp, then
            // diagonalDown upgrades it.
            if (Level.FromComponents("diagonalUp", false)) Result.DiagonalStyle = TFlxDiagonalBorder.DiagUp;
            if (Level.FromComponents("diagonalDown", false))
            {
                if (Result.DiagonalStyle == TFlxDiagonalBorder.DiagUp) Result.DiagonalStyle = TFlxDiagonalBorder.Both;
                else Result.DiagonalStyle = TFlxDiagonalBorder.DiagDown;
            }
            if (Handle != null)
            {
                // The mask is marked when either attribute is present, even if its value is false,
                // so an explicit false still counts as applied.
                if (Level.HasAttribute("diagonalDown") || Level.HasAttribute("diagonalUp")) Handle.DiagonalStyle = true;
            }

            string IsOpeningTrim = Level.CtorBadXri();

            // As in the font reader, ShowSpinner skips the child loop after calling AddKeyword;
            // the diagonal result read above is still returned.
            if (Level.ShowSpinner)
            {
                Level.AddKeyword();
                return Result;
            }

            if (Level.AddKeyword()) while (!Level.AddMembers(IsOpeningTrim))
            {
                // left/start and right/end are aliases for the same side; the writer chooses
                // between the pairs from its Forename flag.
                switch (Level.CreateLookupY())
                {
                    case "bottom":
                        OverrideMethod(Level, ref Result.Bottom);
                        if (Handle != null) Handle.Bottom = true;
                        break;
                    case "diagonal":
                        OverrideMethod(Level, ref Result.Diagonal);
                        if (Handle != null) Handle.Diagonal = true;
                        break;
                    case "left":
                    case "start":
                        OverrideMethod(Level, ref Result.Left);
                        if (Handle != null) Handle.Left = true;
                        break;
                    case "right":
                    case "end":
                        OverrideMethod(Level, ref Result.Right);
                        if (Handle != null) Handle.Right = true;
                        break;
                    case "top":
                        OverrideMethod(Level, ref Result.Top);
                        if (Handle != null) Handle.Top = true;
                        break;
                    case "horizontal":
                        // Interior borders have no slot in TFlxBorders, so they are kept only when
                        // a TreeSet is supplied.
                        if (Instance != null)
                        {
                            OverrideMethod(Level, ref Instance.Checklist);
                            Instance.Tolerence = true;
                        }
                        else Level.AppendCSS();
                        break;
                    case "vertical":
                        if (Instance != null)
                        {
                            OverrideMethod(Level, ref Instance.ParentFactory);
                            Instance.C0Table = true;
                        }
                        else Level.AppendCSS();
                        break;
                    default: Level.AppendCSS(); break;
                }
            }
            return Result;
        }

        /// <summary>
        /// A missing style attribute leaves Result.Style unchanged. Result is passed by ref, so
        /// assignments land in the caller's field of TFlxBorders or TreeSet.
        /// </summary>
        private static void OverrideMethod(NodeData Opener, ref TFlxOneBorder Result)
        {
            var style = Opener.GetAttribute("style");
            if (style != null) Result.Style = Test1Handler(style);

            string MaxCount = Opener.CtorBadXri();
            if (Opener.ShowSpinner)
            {
                Opener.AddKeyword();
                return;
            }

            if (Opener.AddKeyword()) while (!Opener.AddMembers(MaxCount))
            {
                // Only a color child is read, with the default foreground as its automatic color;
                // any other child goes to AppendCSS.
                if (Opener.CreateLookupY() == "color")
                {
                    Result.Color = IsMasterResult.TestTables(Opener, TAutomaticColor.DefaultForeground);
                    Opener.EvenModTwoPow();
                }
                else Opener.AppendCSS();
            }
        }

        /// <summary>
        /// Any unlisted name maps to None, the same result as none.
        /// </summary>
        private static TFlxBorderStyle Test1Handler([DisallowNull]string ExamplePrefix)
        {
            switch (ExamplePrefix)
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

                case "none":
                    return TFlxBorderStyle.None;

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
        /// Inverse of Test1Handler. None and any unlisted value give none, so a non-null string is
        /// returned in every case despite the nullable return type.
        /// </summary>
        private static string? ShortenThis(TFlxBorderStyle BackColor)
        {
            switch (BackColor)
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
        /// PackageName is dereferenced for every side, so it must be non-null; its DiagonalStyle
        /// flag goes with both diagonal attributes. Forename picks start/end over left/right, and
        /// the reader accepts either pair. Sides go out as left, right, top, bottom and diagonal,
        /// followed by vertical and horizontal when Favicon is non-null.
        /// </summary>
        internal static void GetStatusAsync(IFlexCelPalette HttpNotFound, MethodInput SemicolonToken, TFlxBorders IsShuttingDown, TFlxApplyBorders PackageName, TreeSet? Favicon, bool TargetFolder, bool KILOMETERS, bool Forename)
        {
            SemicolonToken.PromptForAuth("diagonalDown", IsShuttingDown.DiagonalStyle == TFlxDiagonalBorder.DiagDown || IsShuttingDown.DiagonalStyle == TFlxDiagonalBorder.Both, false, PackageName.DiagonalStyle);
            SemicolonToken.PromptForAuth("diagonalUp", IsShuttingDown.DiagonalStyle == TFlxDiagonalBorder.DiagUp || IsShuttingDown.DiagonalStyle == TFlxDiagonalBorder.Both, false, PackageName.DiagonalStyle);

            string RepeatName = Forename ? "start" : "left";
            string ContentStack = Forename ? "end" : "right";

            GenericUri(HttpNotFound, SemicolonToken, RepeatName, IsShuttingDown.Left, PackageName.Left, TargetFolder, KILOMETERS);
            GenericUri(HttpNotFound, SemicolonToken, ContentStack, IsShuttingDown.Right, PackageName.Right, TargetFolder, KILOMETERS);
            GenericUri(HttpNotFound, SemicolonToken, "top", IsShuttingDown.Top, PackageName.Top, TargetFolder, KILOMETERS);
            GenericUri(HttpNotFound, SemicolonToken, "bottom", IsShuttingDown.Bottom, PackageName.Bottom, TargetFolder, KILOMETERS);
            GenericUri(HttpNotFound, SemicolonToken, "diagonal", IsShuttingDown.Diagonal, PackageName.Diagonal, TargetFolder, KILOMETERS);
            if (Favicon != null)
            {
                GenericUri(HttpNotFound, SemicolonToken, "vertical", Favicon.ParentFactory, Favicon.C0Table, TargetFolder, KILOMETERS);
                GenericUri(HttpNotFound, SemicolonToken, "horizontal", Favicon.Checklist, Favicon.Tolerence, TargetFolder, KILOMETERS);
            }
        }

        private static void GenericUri(IFlexCelPalette LocalTime, MethodInput BeginRegex, [DisallowNull]string GoToFileReturn, TFlxOneBorder IsAccepted, bool Stylesheet, bool RequiresSSL, bool OriginalItems)
        {
            // The second flag is true only when RequiresSSL is set and the mask does not mark this
            // side.
            BeginRegex.TestQueryNin(GoToFileReturn, RequiresSSL && !Stylesheet);
            // A side whose style is None gets no style attribute and no color element.
            if ((int)IsAccepted.Style != 0)
            {
                BeginRegex.CopyTo("style", ShortenThis(IsAccepted.Style));
                BeginRegex.OpenScope("color");
                IsMasterResult.GetOffset(LocalTime, BeginRegex, IsAccepted.Color, OriginalItems);
                BeginRegex.Diagnostics();
            }
            // This call pairs with TestQueryNin, while the call inside the branch pairs with
            // OpenScope("color").
            BeginRegex.Diagnostics();
        }
    }
}
