/*
 * Writes one drawing object, such as a cell comment or a form control, as a VML shape element into
 * the XLSX writer, reading its fill, line, image, id, text and anchor from the shape records. The
 * main method loads the shape's attributes, then writes child elements in a fixed order: fill,
 * stroke, image data, shadow, path, lock, textbox, then client data through CloneStateMachine. The
 * helpers below turn fill, line and color settings into VML attribute strings. All output goes
 * through the shared fWriter, and two helpers change fWriter.Distribution for one element and
 * restore it in a finally block.
 */
#nullable disable
using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxWriter
    {
        /// <summary>
        /// Each Test1747 or FindNextTool call here is paired with a later BothWays, and attributes
        /// are loaded right after their element opens and before any child opens. Moving a step can
        /// therefore put attributes on the wrong element.
        /// </summary>
        private void sd4f6b6198ece4b5bb6b658f357b266d9(int firstIndex, int secondIndex, 
            TObjectType objectType, TSheet sheetData, 
            TShapeOptionsRecord shape, TClientAnchor anchor, 
            TClientData clientData, TClientTextBox textData, 
            TShapeOptionList shapeOptions, 
            bool fillOption
        )
        {
            // A null shape gives -1, so every image branch below is skipped. Only a positive id
            // counts as an image.
            int blipId = shape == null ? -1 : shape.GetValue2(TShapeOption.pib);
            string imageName = null;
            if (blipId > 0)
            {
                // The image is registered before the shape element opens, and the same imageName
                // is reused for the image data child further down.
                imageName = TDrawingMLWriter.VisitImport(shape.FromUInt32(TShapeOption.pib));
                DrawingWriter.IsHostInList(fWriter, imageName, blipId, null, false);
            }

            fWriter.FindNextTool("shape", false);

            bool writeSpid = true;
            if (shape != null)
            {
                // An explicit id string takes priority. Otherwise the id is built from GetMaxOf,
                // and spid is then left out because the id already carries that number.
                if (!String.IsNullOrEmpty(shape.r652fea2b3be94807ae4baba3a5836421))
                {
                    fWriter.LoadBindings("id", shape.r652fea2b3be94807ae4baba3a5836421);
                }
                else if (shape.GetMaxOf() > 0)
                {
                    fWriter.LoadBindings("id", pce322e66b4d44ac69568e55350ced1d5(shape.GetMaxOf()));
                    writeSpid = false;
                }
            }
            else
            {
                // With no shape record there is no source for spid. This also keeps the later spid
                // check from reading a null shape.
                writeSpid = false;
            }

            string description = shapeOptions.AsUnicodeString(TShapeOption.wzDescription, null);
            if (description != null)
            {
                fWriter.LoadBindings("alt", description);
            }

            TShapeFill fill = null;
            TShapeLine line = null;
            if (shape != null)
            {
                // Fill is resolved only when the caller passes fillOption and the record's
                // c35a7fe2bba85485cb99dc88acdaa1cdc flag is false.
                fill = shape.RemoveFolder(fXls, fillOption && !shape.c35a7fe2bba85485cb99dc88acdaa1cdc, true);
                if (fill != null)
                {
                    if (!fill.HasFill) fWriter.LoadBindings("filled", "f");

                    // Only a solid fill yields a color here. Gradient, blip and other fills leave
                    // fillcolor out and are described in the fill child element instead.
                    string fillColor = o9a2e24571e614e96a8effcdd4c7e4e7e(fill.FillStyle);
                    if (fillColor != null) fWriter.LoadBindings("fillcolor", fillColor);
                }

                line = shape.ToStatement(fXls, true, !shape.c35a7fe2bba85485cb99dc88acdaa1cdc, false, 0, false);
                if (line != null)
                {
                    TFillStyle lineFill = line.GetLineFill(fXls);
                    // The shape is marked unstroked when it has no line or the line's fill is
                    // TNoFill. A stroke color is written only for a solid line fill.
                    if (!line.HasLine || lineFill is TNoFill) fWriter.LoadBindings("stroked", "f");
                    if (lineFill != null && !(lineFill is TNoFill))
                    {
                        string strokeColor = o9a2e24571e614e96a8effcdd4c7e4e7e(lineFill);
                        if (strokeColor != null) fWriter.LoadBindings("strokecolor", strokeColor);
                    }

                    if (line.LineStyle != null)
                    {
                        int? lineWidth = line.LineStyle.Width;
                        if (lineWidth != null)
                        {
                            // Line width is in EMU, at 12700 per point. For example, 19050 becomes
                            // "1.5pt", and 12700 becomes "1pt" because the "0.##" format drops
                            // trailing zeros.
                            fWriter.LoadBindings("strokeweight", ((double)lineWidth.Value / 12700).ToString("0.##", CultureInfo.InvariantCulture) + "pt");
                        }
                    }
                }
            }

            string style = "position:absolute";
            if (shape != null)
            {
                // Visibility is only stated when a shape record exists. Otherwise the style stays
                // "position:absolute".
                style += shape.g3eebbfa95bc740619ea8ee0e720b6119 ? ";visibility:visible" : ";visibility:hidden";
            }
            fWriter.LoadBindings("style", style);

            // Coordinates use a fixed 21600 by 21600 grid, and the path is a fixed rectangle in
            // that grid, whatever the anchor size.
            fWriter.LoadBindings("coordsize", "21600,21600");
            fWriter.LoadBindings("path", "m,l,21600r21600,l21600,xe");
            if (objectType == TObjectType.Comment)
            {
                fWriter.CreateProperty("o", "spt", null, "202");
            }
            else
            {
                fWriter.CreateProperty("o", "spt", null, "201");
            }

            if (shapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
            {
                fWriter.CreateProperty("o", "insetmode", null, "auto");
            }

            // writeSpid can only still be true when shape is non-null, so GetMaxOf is safe to call
            // here. A negative value writes no spid.
            if (writeSpid && shape.GetMaxOf() >= 0)
            {
                fWriter.CreateProperty("o", "spid", null, pce322e66b4d44ac69568e55350ced1d5(shape.GetMaxOf()));
            }
            if (fill != null && fill.FillStyle != null && fill.HasFill)
            {
                double opacity = zd923da90c5f64c0f8713a41e982b73ef(fill.FillStyle);
                // The fill element is written only for filled shapes whose solid color is partly
                // transparent or whose fill is not solid. For example, alpha 128 gives about 0.502
                // and writes it. Non-solid fills get opacity 1 from the helper but still enter
                // through the type test.
                if (opacity < 1 && opacity >= 0 || fill.FillStyle.FillStyleType != TFillStyleType.Solid)
                {
                    fWriter.Test1747("fill");
                    fWriter.FindKey("opacity", opacity);
                    n45f4c09abc4e485e928decf2c76547e4(shape, fill.FillStyle);
                    fWriter.BothWays();
                }
            }

            fWriter.Test1747("stroke");
            // joinstyle is written on every stroke element, falling back to "miter" when there is
            // no line or no join.
            fWriter.LoadBindings("joinstyle", g83885b8ce8144f48b89bfa6060c59602(line));
            if (line != null && line.HasLine && line.LineStyle != null)
            {
                TLineDashing? dashing = line.LineStyle.Dashing;
                // Solid dashing, flat caps and single compound lines are VML defaults, so those
                // attributes are skipped. Unmapped values return "" and are skipped as well.
                if (dashing != null && dashing != TLineDashing.Solid)
                {
                    string dashStyle = beae7b96eb43a41b3811782abad8f5f20(dashing.Value);
                    if (!String.IsNullOrEmpty(dashStyle)) fWriter.LoadBindings("dashstyle", dashStyle);
                }

                TLineCap? lineCap = line.LineStyle.LineCap;
                if (lineCap != null && lineCap != TLineCap.Flat)
                {
                    string endCap = y25be8bce9f6b4ad783b032b0ed4bc68f(lineCap.Value);
                    if (!String.IsNullOrEmpty(endCap)) fWriter.LoadBindings("endcap", endCap);
                }

                TCompoundLineType? compound = line.LineStyle.CompoundLineType;
                if (compound != null && compound != TCompoundLineType.Single)
                {
                    string lineStyle = yb2e64d940b9d4f3b85aeff3bd167381c(compound.Value);
                    if (!String.IsNullOrEmpty(lineStyle)) fWriter.LoadBindings("linestyle", lineStyle);
                }
            }

            fWriter.BothWays();

            if (blipId > 0)
            {
                // The image data element follows the stroke and uses the name registered at the
                // start.
                z02b7b2732c934354a1d33492fc4ec958(shape, blipId, imageName);
            }

            // A shadow element is written only for comments whose GetCairoColor is true. Its color
            // comes from RunOpenQasm.
            if (objectType == TObjectType.Comment && shape != null && shape.GetCairoColor())
            {
                fWriter.Test1747("shadow");
                fWriter.LoadBindings("on", "t");
                fWriter.LoadBindings("color", sb2b19007c1fa45c281dea48bf4f5c86e(shape.RunOpenQasm(fXls)));
                fWriter.LoadBindings("obscured", "t");
                fWriter.BothWays();
            }
            fWriter.Test1747("path");
            // Comments get a gradient path with no connection points. Other objects get
            // rectangular connection points and explicit ok flags.
            if (objectType == TObjectType.Comment)
            {
                fWriter.LoadBindings("gradientshapeok", "t");
                fWriter.CreateProperty("o", "connecttype", null, "none");
            }
            else
            {
                // The same fFillOK option is read three times with different third arguments.
                // shadowok falls back to false, while strokeok and fillok fall back to the
                // kac04383590814a03849e21cbe834e56e flag of the record.
                fWriter.LoadBindings("shadowok", yff8c784aee3648179bac4b116a8f8574(shapeOptions.AsBool(TShapeOption.fFillOK, false, 5)));
                bool defaultOk = shape != null && shape.kac04383590814a03849e21cbe834e56e;
                fWriter.LoadBindings("strokeok", yff8c784aee3648179bac4b116a8f8574(shapeOptions.AsBool(TShapeOption.fFillOK, defaultOk, 3)));
                fWriter.LoadBindings("fillok", yff8c784aee3648179bac4b116a8f8574(shapeOptions.AsBool(TShapeOption.fFillOK, defaultOk, 0)));

                fWriter.CreateProperty("o", "extrusionok", null, "f");
                fWriter.CreateProperty("o", "connecttype", null, "rect");
            }

            fWriter.BothWays();

            long lockFlags = shapeOptions.AsLong(TShapeOption.fLockAgainstGrouping, 0);
            // The lock element is written only when both bits are set. For example, 0x800080
            // qualifies, but 0x000080 alone does not.
            if ((lockFlags & 0x0080) != 0 && (lockFlags & 0x800000) != 0)
            {
                j5ffc8737682a4c1d8a4eefbc7e289516();
            }

            fWriter.Test1747("textbox");

            string textbox = "mso-direction-alt:auto";
            long fitFlags = shapeOptions.AsLong(TShapeOption.fFitTextToShape, 0);
            // mso-fit-shape-to-text is added only when both 0x0002 and 0x020000 are set in the
            // fFitTextToShape value.
            if ((fitFlags & 0x0002) != 0 && (fitFlags & 0x020000) != 0)
            {
                textbox += ";mso-fit-shape-to-text:t";
            }

            if (textData != null)
            {
                // Normal and unknown rotations add nothing. The two vertical-flow alternatives
                // differ only in the mso-layout-flow-alt direction.
                switch (textData.q45b78227e05842efa75ade534bf5d871)
                {
                    case TTextRotation.Normal:
                        break;
                    case TTextRotation.Rotated90Degrees:
                        textbox += ";layout-flow:vertical;mso-layout-flow-alt:bottom-to-top";
                        break;
                    case TTextRotation.RotatedMinus90Degrees:
                        textbox += ";layout-flow:vertical";
                        break;
                    case TTextRotation.Vertical:
                        textbox += ";layout-flow:vertical;mso-layout-flow-alt:top-to-bottom";
                        break;
                    default:
                        break;
                }
            }

            fWriter.LoadBindings("style", textbox);

            // Inset margins are emitted only for Button objects and must come before the div child
            // opens.
            jbcc52ffa86e6479da0e29351d192e321(shape);

            if (textData != null)
            {
                // Text is written only when the text box carries TTextObjectData. Otherwise the
                // textbox element stays empty.
                TTextObjectData caseInput = textData.Thisadjust as TTextObjectData;
                if (caseInput != null)
                {
                    paf404015c3c740cebc5539ef16829a4c(caseInput.TestUnmap(fXls), objectType);
                }
            }

            fWriter.BothWays();

            // Client data, anchor included, is written inside the still-open shape element, and
            // the final BothWays closes the shape.
            CloneStateMachine(firstIndex, secondIndex, objectType, anchor, clientData, textData, sheetData);
            fWriter.BothWays();
        }

        /// <summary>
        /// Builds the inset attribute as left,top,right,bottom margins in EMU, passing 91440 (0.1
        /// inch) for the sides and 45720 (0.05 inch) for top and bottom. With all four at these
        /// values the result is "91440,45720,91440,45720".
        /// </summary>
        private void jbcc52ffa86e6479da0e29351d192e321(TShapeOptionsRecord shape)
        {
            if (shape == null || shape.ToRegex() == null || !tff4f51839d8e464da738be4d79d49444(shape)) return;

            StringBuilder inset = new StringBuilder();
            int margin = shape.PerformRight(TShapeOption.dxTextLeft, 91440);
            inset.Append(margin);
            inset.Append(',');
            margin = shape.PerformRight(TShapeOption.dyTextTop, 45720);
            inset.Append(margin);
            inset.Append(',');
            margin = shape.PerformRight(TShapeOption.dxTextRight, 91440);
            inset.Append(margin);
            inset.Append(',');
            margin = shape.PerformRight(TShapeOption.dyTextBottom, 45720);
            inset.Append(margin);
            fWriter.LoadBindings("inset", inset.ToString());
        }

        /// <summary>
        /// Callers must check that ToRegex is non-null first, because this dereferences it
        /// directly.
        /// </summary>
        private static bool tff4f51839d8e464da738be4d79d49444(TShapeOptionsRecord shape)
        {
            return shape.ToRegex().of6dbfdf7e5f641c98426b87a702f2939 == TObjectType.Button;
        }

        /// <summary>
        /// Adds the fill element's type-specific attributes. Only Gradient and Blip fills add
        /// anything, and a fill whose object does not match its declared type adds nothing.
        /// </summary>
        private void n45f4c09abc4e485e928decf2c76547e4(TShapeOptionsRecord shape, TFillStyle fillStyle)
        {
            switch (fillStyle.FillStyleType)
            {
                case TFillStyleType.Gradient:
                    if (fillStyle is TGradientFill gradient)
                    {
                        fWriter.LoadBindings("rotate", yff8c784aee3648179bac4b116a8f8574(gradient.RotateWithShape));
                        w0baabb4b4eb241d4bffbf3b2a6dca38e(gradient.GradientStops);

                        // A linear gradient writes "gradient", plus an angle only when it is
                        // non-zero. Any other gradient definition is written as "gradientRadial".
                        TDrawingLinearGradient linear = gradient.GradientDef as TDrawingLinearGradient;
                        if (linear != null && linear.Angle != 0) fWriter.FindKey("angle", linear.Angle);

                        if (linear != null)
                        {
                            fWriter.LoadBindings("type", "gradient");
                        }
                        else
                        {
                            fWriter.LoadBindings("type", "gradientRadial");
                        }
                    }
                    break;
                case TFillStyleType.Blip:
                    if (fillStyle is TBlipFill blip)
                    {
                        // Blip fills use the fillBlip option, not pib, and nothing is written when
                        // that id is not positive.
                        int blipId = shape.GetValue2(TShapeOption.fillBlip);
                        if (blipId > 0)
                        {
                            string imageName = TDrawingMLWriter.VisitImport(shape.FromUInt32(TShapeOption.fillBlip));
                            DrawingWriter.IsHostInList(fWriter, imageName, blipId, null, false);
                            df1ca3bafb48946f392c04c1fde88d1cd(shape, blipId, imageName);

                            fWriter.LoadBindings("rotate", yff8c784aee3648179bac4b116a8f8574(blip.RotateWithShape));
                            // A stretch mode maps to "frame". Every other mode, tiling included,
                            // maps to "tile".
                            if (blip.FillMode is TBlipFillStretch)
                            {
                                fWriter.LoadBindings("type", "frame");
                            }
                            else
                            {
                                fWriter.LoadBindings("type", "tile");
                            }
                        }
                    }
                    break;
                case TFillStyleType.NoFill:
                case TFillStyleType.Solid:
                case TFillStyleType.Pattern:
                case TFillStyleType.Group:
                default:
                    break;
            }
        }

        /// <summary>
        /// Expects at least one stop. The first and last stops give color and color2, so a single
        /// stop writes the same color twice, and the full colors list is added only for three or
        /// more stops.
        /// </summary>
        private void w0baabb4b4eb241d4bffbf3b2a6dca38e(TDrawingGradientStop[] stops)
        {
            fWriter.LoadBindings("color", sb2b19007c1fa45c281dea48bf4f5c86e(stops[0].Color));
            fWriter.LoadBindings("color2", sb2b19007c1fa45c281dea48bf4f5c86e(stops[stops.Length - 1].Color));
            if (stops.Length > 2)
            {
                fWriter.LoadBindings("colors", x1b8e91e506a34864a2ac0b7e6feb2738(stops));
            }
        }

        /// <summary>
        /// Joins stops as "position color" pairs separated by semicolons, with positions in
        /// invariant culture. For example, stops at 0 and 1 give "0 c1;1 c2".
        /// </summary>
        private string x1b8e91e506a34864a2ac0b7e6feb2738(TDrawingGradientStop[] stops)
        {
            StringBuilder result = new StringBuilder();
            foreach (TDrawingGradientStop stop in stops)
            {
                if (result.Length > 0) result.Append(';');
                result.Append(Convert.ToString(stop.Position, CultureInfo.InvariantCulture));
                result.Append(' ');
                result.Append(sb2b19007c1fa45c281dea48bf4f5c86e(stop.Color));
            }

            return result.ToString();

        }

        /// <summary>
        /// Falls back to "miter" when there is no line, style or join value.
        /// </summary>
        private string g83885b8ce8144f48b89bfa6060c59602(TShapeLine line)
        {
            if (line == null || line.LineStyle == null) return "miter";
            TLineJoin? join = line.LineStyle.Join;
            if (join == null) return "miter";
            return a44aa4b4d61ab40dc880decb4d7686c38(join.Value);
        }

        private string a44aa4b4d61ab40dc880decb4d7686c38(TLineJoin join)
        {
            switch (join)
            {
                case TLineJoin.Bevel:
                    return "bevel";
                case TLineJoin.Miter:
                    return "miter";
                case TLineJoin.Round:
                    return "round";
                default:
                    return "miter";
            }
        }

        /// <summary>
        /// Maps dashing to VML dashstyle values. Both DashSys and DashGEL give "dash", DotSys gives
        /// the numeric pattern "1 1", and unmapped values give "", which the caller skips.
        /// </summary>
        private string beae7b96eb43a41b3811782abad8f5f20(TLineDashing dashing)
        {
            switch (dashing)
            {
                case TLineDashing.Solid:
                    return "solid";
                case TLineDashing.DashSys:
                    return "dash";
                case TLineDashing.DotSys:
                    return "1 1";
                case TLineDashing.DashDotSys:
                    return "dashDot";
                case TLineDashing.DashDotDotSys:
                    return "shortDashDotDot";
                case TLineDashing.DotGEL:
                    return "dot";
                case TLineDashing.DashGEL:
                    return "dash";
                case TLineDashing.LongDashGEL:
                    return "longDash";
                case TLineDashing.DashDotGEL:
                    return "dashDot";
                case TLineDashing.LongDashDotGEL:
                    return "longDashDot";
                case TLineDashing.LongDashDotDotGEL:
                    return "longDashDotDot";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Single and unmapped types return "", so the caller writes no linestyle. Double becomes
        /// "thinThin".
        /// </summary>
        private string yb2e64d940b9d4f3b85aeff3bd167381c(TCompoundLineType compound)
        {
            switch (compound)
            {
                case TCompoundLineType.Single:
                    return "";
                case TCompoundLineType.Double:
                    return "thinThin";
                case TCompoundLineType.ThickThin:
                    return "thickThin";
                case TCompoundLineType.ThinThick:
                    return "thinThick";
                case TCompoundLineType.Triple:
                    return "thickBetweenThin";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Flat and unmapped caps return "", so no endcap attribute is written.
        /// </summary>
        private string y25be8bce9f6b4ad783b032b0ed4bc68f(TLineCap cap)
        {
            switch (cap)
            {
                case TLineCap.Round:
                    return "round";
                case TLineCap.Square:
                    return "square";
                case TLineCap.Flat:
                    return "";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Adds a fixed prefix to the id's digits. The id is formatted in invariant culture, so no
        /// group separators appear.
        /// </summary>
        private static string pce322e66b4d44ac69568e55350ced1d5(long id)
        {
            return "\0s" + id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats a bool as "t" or "f", the boolean strings used by the VML attributes in this
        /// file.
        /// </summary>
        private static string yff8c784aee3648179bac4b116a8f8574(bool value)
        {
            if (value) return "t";
            return "f";
        }

        /// <summary>
        /// Returns null for any fill that is not solid, and callers then omit the color attribute.
        /// </summary>
        private string o9a2e24571e614e96a8effcdd4c7e4e7e(TFillStyle fillStyle)
        {
            string result = null;
            TSolidFill solid = fillStyle as TSolidFill;
            if (solid != null)
            {
                result = sb2b19007c1fa45c281dea48bf4f5c86e(solid.Color);
            }
            return result;
        }

        /// <summary>
        /// A system color becomes its name plus an optional index suffix, for example "name [5]",
        /// or null when the name is unknown. Other colors are resolved against fXls and formatted
        /// by THtmlColors.
        /// </summary>
        private string sb2b19007c1fa45c281dea48bf4f5c86e(TDrawingColor color)
        {
            if (color.ColorType == TDrawingColorType.System)
            {
                string name = TDrawingColor.ResizeImpl(color.System);
                if (name != null) return name + m7e1f0b3d878f45e4b3c088e136fddd7b(TDrawingColor.FindError(color.System));
            }
            else return THtmlColors.GetColor(color.ToColor(fXls));

            return null;

        }

        /// <summary>
        /// Opacity is alpha divided by 255, so alpha 255 gives 1 and alpha 0 gives 0. Non-solid
        /// fills report 1.
        /// </summary>
        private double zd923da90c5f64c0f8713a41e982b73ef(TFillStyle fillStyle)
        {
            TSolidFill solid = fillStyle as TSolidFill;
            if (solid != null)
            {
                TUIColor color = solid.Color.ToColor(fXls);
                return color.A / 255.0;
            }
            return 1;
        }

        /// <summary>
        /// Zero or negative indexes give "", so no suffix appears.
        /// </summary>
        private static string m7e1f0b3d878f45e4b3c088e136fddd7b(int index)
        {
            if (index <= 0) return "";
            return " [" + index.ToString(CultureInfo.InvariantCulture) + "]";
        }

        /// <summary>
        /// Switches Distribution to "o" only for the lock element. The finally block restores it
        /// even if writing throws, so later elements are not affected.
        /// </summary>
        private void j5ffc8737682a4c1d8a4eefbc7e289516()
        {
            string distribution = fWriter.Distribution;
            fWriter.Distribution = "o";
            try
            {
                fWriter.Test1747("lock");
                fWriter.LoadBindings("aspectratio", "t");

                fWriter.ToHttpUrl("ext", "urn:schemas-microsoft-com:vml", "edit");
                fWriter.BothWays();
            }
            finally
            {
                fWriter.Distribution = distribution;
            }
        }

        /// <summary>
        /// Writes the text as a left-aligned div with Distribution cleared, restoring it
        /// afterwards. Comment text is never written into the div; for other objects the default
        /// font name is blanked and Size20 set to -1 before the rich text is converted to HTML 4.01
        /// and written.
        /// </summary>
        private void paf404015c3c740cebc5539ef16829a4c(TRichString text, TObjectType objectType)
        {
            string distribution = fWriter.Distribution;
            fWriter.Distribution = null;
            try
            {
                fWriter.Test1747("div");

                fWriter.LoadBindings("style", "text-align:left");
                if (text != null && objectType != TObjectType.Comment)
                {
                    TFlxFormat f = fXls.GetDefaultFormat;
                    f.Font.Name = "";
                    f.Font.Size20 = -1;
                    fWriter.ParseString(text.IsSymbolFont(fXls, f.Font, THtmlVersion.Html_401, THtmlStyle.Simple, new UTF8Encoding(false), null, true, TEnterStyle.Legacy2003Xml, 1.0, new StringBuilder()));
                }

                fWriter.BothWays();
            }
            finally
            {
                fWriter.Distribution = distribution;
            }
        }
    }
}
