/*
 * Reads attributes of the current VML element from `reader` and turns them into FlexCel fills,
 * colours, text settings and object types. PrepareText handles a fill element and picks no fill, a
 * gradient, a picture fill or a solid fill. Gradient stops come from SafelyDispose, and colour
 * strings go through a fallback chain: SetValue/ParseFalse call FindOperator, which tries HTML
 * colour names, then TestAllTypes for "name [index]" forms, then CalculateSize for system colour
 * names. Numbers are parsed by SearchForTab. PopBack and GetKeyInput split CSS-like "name:value;"
 * style strings, and MakeGeneric maps the ObjectType attribute to a TObjectType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxReader
    {

        /// <summary>
        /// Returns the fill for the current element, and returns the parsed "opacity" in
        /// defaultFilling, or -1 when it is missing. Each branch reads every attribute it needs,
        /// including those read inside constructor arguments, before it calls
        /// reader.ClearSelection.
        /// </summary>
        private TFillStyle PrepareText(out double defaultFilling, TSolidFill defaultFill)
        {
            defaultFilling = DeleteDefault("opacity", -1);

            string type = reader.GetAttribute("type");
            // A false result from the "on" attribute (default true) turns the fill off whatever
            // its type is.
            if (!InitAsync(reader.GetAttribute("on"), true))
            {
                reader.ClearSelection();
                return new TNoFill();
            }

            // color1 falls back to the colour of the inherited solid fill, or to white when there
            // is none. color2 always falls back to white.
            TDrawingColor defaultUiColor = defaultFill == null ? TDrawingColor.FromRgb(255, 255, 255) : defaultFill.Color;

            switch (type)
            {
                case "gradient":
                    {
                        TGradientFill vmlGradient = new TGradientFill(null,
                           InitAsync(reader.GetAttribute("rotate"), false), TFlipMode.None,
                           SafelyDispose(SetValue(reader.GetAttribute("color1"), defaultUiColor), SetValue(reader.GetAttribute("color2"), TDrawingColor.FromRgb(255, 255, 255)),
                           reader.GetAttribute("colors")),
                           LengthIs2());

                        reader.ClearSelection();
                        return vmlGradient;
                    }
                case "gradientRadial":
                    {
                        TGradientFill vmlGradient = new TGradientFill(null,
                           InitAsync(reader.GetAttribute("rotate"), false), TFlipMode.None,
                           SafelyDispose(SetValue(reader.GetAttribute("color1"), defaultUiColor), SetValue(reader.GetAttribute("color2"), TDrawingColor.FromRgb(255, 255, 255)),
                           reader.GetAttribute("colors")),
                           TestBinary());


                        reader.ClearSelection();
                        return vmlGradient;
                    }
                // tile and pattern get a tiled picture, and frame gets a stretched one
                // (MoveViewDown is passed type != "frame").
                case "tile":
                case "pattern":
                case "frame":
                    {
                        TBlipFill vmlBlip = new TBlipFill(0, InitAsync(reader.GetAttribute("rotate"), false),
                            ChangeColor(), null,
                            MoveViewDown(type != "frame"));

                        reader.ClearSelection();
                        return vmlBlip;
                    }
                case "solid":
                // For a solid fill, a colour that cannot be resolved makes this return defaultFill
                // itself, which may be null.
                default:
                    {
                        string color = reader.GetAttribute("color");

                        reader.ClearSelection();
                        return ParseFalse(color, defaultFill, TDrawingColor.FromRgb(255, 255, 255));
                    }

            }
        }

        /// <summary>
        /// Builds gradient stops with color1 at position 0 and color2 at position 1, plus any valid
        /// interior stops listed in colors as "position colour" entries separated by ',' or ';'.
        /// </summary>
        private TDrawingGradientStop[] SafelyDispose(TDrawingColor color1, TDrawingColor color2, string colors)
        {
            if (string.IsNullOrEmpty(colors))
                return new[] {   new TDrawingGradientStop(0, color1),
                                             new TDrawingGradientStop(1, color2)};


            string[] stops = colors.Split(',', ';');
            // The array is sized for every entry plus the two end stops, and it is trimmed at the
            // end when entries are skipped.
            TDrawingGradientStop[] res = new TDrawingGradientStop[stops.Length + 2];
            int i = 0;
            double lastPos = 0;

            res[i] = new TDrawingGradientStop(0, color1);
            i++;

            foreach (string sDelta in stops)
            {
                string s = sDelta.Trim();
                int indexOfColorStart = s.IndexOf(" ", StringComparison.Ordinal);
                // An entry needs a space at index 1 or later to split its position from its
                // colour. Otherwise it is skipped.
                if (indexOfColorStart < 1) continue;
                double pos;
                if (!SearchForTab(s.Substring(0, indexOfColorStart), out pos)) continue;
                TDrawingColor color;
                if (!FindOperator(s.Substring(indexOfColorStart + 1).Trim(), out color, TDrawingColor.FromRgb(255, 255, 255))) continue;

                // Interior positions must strictly increase and lie in (0, 1). For "30% red;10%
                // blue;50% green" the 0.1 entry is dropped, so the stops are 0, 0.3, 0.5 and 1,
                // and the array of 5 is resized to 4.
                if (pos <= lastPos || pos >= 1) continue;
                lastPos = pos;
                res[i] = new TDrawingGradientStop(lastPos, color);
                i++;
            }

            res[i] = new TDrawingGradientStop(1, color2);
            i++;

            if (i < res.Length)
                Array.Resize(ref res, i);

            return res;
        }

 

        /// <summary>
        /// Linear gradient whose angle comes from the "angle" attribute, or 0 when the attribute is
        /// missing.
        /// </summary>
        private TDrawingGradientDef LengthIs2()
        {
            return new TDrawingLinearGradient(DeleteDefault("angle", 0), false);
        }

        /// <summary>
        /// Radial VML gradients become a rectangular path gradient, and no element attributes are
        /// read.
        /// </summary>
        private TDrawingGradientDef TestBinary()
        {
            return new TDrawingPathGradient(null, TPathShadeType.Rect);
        }

        /// <summary>
        /// Loads the image that the element's "relid" attribute in the office namespace refers to,
        /// and keeps the prefix that reader.NewObject returns with the blip.
        /// </summary>
        private TBlip ChangeColor()
        {
            string prefix, localName;
            byte[] image = reader.NewObject("relid", 0, 0, "urn:schemas-microsoft-com:office:office", out prefix, out localName);

            return new TBlip(TBlipCompression.None, image, null, prefix);
        }

        /// <summary>
        /// True gives a top-left tile with zero offsets and scale 1×1. False gives a stretch with a
        /// zero inset on every side.
        /// </summary>
        private TBlipFillMode MoveViewDown(bool stretch)
        {
            return stretch? 
                new TBlipFillTile(TDrawingRectAlign.TopLeft, TFlipMode.None, TDrawingCoordinate.FromPoints(0), TDrawingCoordinate.FromPoints(0), 1, 1):
            new TBlipFillStretch(new TDrawingRelativeRect(0,0, 0,0)) ;
        }

        /// <summary>
        /// Returns defaultValue only when the attribute is missing or blank.
        /// </summary>
        private double DeleteDefault(string attName, double defaultValue)
        {
            string sValue = reader.GetAttribute(attName);
            if (!SearchForTab(sValue, out double value)) return defaultValue;

            return value;
        }

        /// <summary>
        /// Parses a VML number and returns false only for null or whitespace-only text. Text that
        /// is not numeric reaches Convert, which throws a FormatException.
        /// </summary>
        private bool SearchForTab(string s, out double result)
        {
            if (string.IsNullOrEmpty(s))
            {
                result = 0;
                return false;
            }

            s = s.Trim();
            if (string.IsNullOrEmpty(s))
            {
                result = 0;
                return false;
            }

            // An "f" suffix marks an integer, which is passed through TShapeOptionList.ToJson.
            if (s.EndsWith("f"))
            {
                result = TShapeOptionList.ToJson(Convert.ToInt64(s.Substring(0, s.Length - 1).Trim(),
                    CultureInfo.InvariantCulture));
                return true;
            }

            // A percentage becomes a fraction, so "50%" gives 0.5. A plain number such as "0.5" is
            // parsed as is, with the invariant culture.
            if (s.EndsWith("%"))
            {
                result = Convert.ToDouble(s.Substring(0, s.Length - 1).Trim(), CultureInfo.InvariantCulture)/100;
                return true;
            }

            result = Convert.ToDouble(s, CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Passing null as the default fill makes this return null when the colour cannot be
        /// resolved.
        /// </summary>
        private TFillStyle AppendToString(string v, TDrawingColor defaultUIColor)
        {
            return ParseFalse(v, null, defaultUIColor);
        }

        /// <summary>
        /// Wraps a resolved colour in a solid fill, and returns defaultFill unchanged when the
        /// colour cannot be resolved.
        /// </summary>
        private TFillStyle ParseFalse(string v, TFillStyle defaultFill, TDrawingColor defaultUiColor)
        {
            if (!FindOperator(v, out TDrawingColor c, defaultUiColor))
            {
                return defaultFill;
            }

            return new TSolidFill(c);
        }

        /// <summary>
        /// Like ParseFalse, but returns the bare colour and falls back to defaultUiColor.
        /// </summary>
        private TDrawingColor SetValue(string v, TDrawingColor defaultUiColor)
        {
            if (!FindOperator(v, out TDrawingColor c, defaultUiColor))
                return defaultUiColor;

            return c;
        }

        /// <summary>
        /// The out parameter is named defaultUiColor and the fallback parameter defaultUIColor.
        /// They differ only in case, so check which one is meant. A '[' after the first character
        /// sends the value to the "name [index]" parser.
        /// </summary>
        private bool FindOperator(string v, out TDrawingColor defaultUiColor, TDrawingColor defaultUIColor)
        {
            if (!string.IsNullOrEmpty(v) && v.IndexOf('[') > 0)
            {
                return TestAllTypes(v, out defaultUiColor, defaultUIColor);
            }

            TUIColor c = THtmlColors.GetColor(v);
            defaultUiColor = c;

            // When the value is not an HTML colour, the system-name lookup decides the result. For
            // any non-empty value it succeeds except for "none".
            if (c.IsEmpty)
            {
                if (!string.IsNullOrEmpty(v) && CalculateSize(v, out defaultUiColor, defaultUIColor))
                {
                    return true;
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses values such as "#ff0000 [10]". The caller guarantees '[' is at index 1 or later,
        /// so startIndex - 1 is never negative.
        /// </summary>
        private bool TestAllTypes(string v, out TDrawingColor uIColor, TDrawingColor defaultUIColor)
        {
            int startIndex = v.IndexOf('[');
            int endIndex = v.IndexOf(']');

            if (startIndex < 0 || endIndex < startIndex)
            {
                uIColor = defaultUIColor;
                return false;
            }

            // Drops the character just before '[', which is the separating space in the example
            // above, so the name becomes "#ff0000".
            string colorName = v.Substring(0, startIndex - 1);

            TUIColor c = THtmlColors.GetColor(colorName);
            if (!c.IsEmpty)
            {
                uIColor = c;
                return true;
            }

            // CalculateSize returns true for every name except "none", using the fallback colour.
            // That means the bracketed index is reached only when the name is "none".
            if (CalculateSize(colorName, out uIColor, defaultUIColor))
            {
                return true;
            }

            // An index that cannot be parsed yields the Window system colour together with false.
            if (!int.TryParse(v.Substring(startIndex + 1, endIndex - startIndex - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out int index))
            {
                uIColor = TDrawingColor.FromSystem(TSystemColor.Window);
                return false;
            }

            // Indices below 64 are resolved against the workbook through xls. Larger ones go to
            // TDrawingColor.VariadicArgs3b.
            if (index < 64)
            {
                uIColor = TDrawingColor.FromColor(TExcelColor.IsCoreTable(index), xls);
                return true;
            }

            uIColor = TDrawingColor.VariadicArgs3b(index);
            return true;
        }

        /// <summary>
        /// Maps system colour names case-insensitively. "none" gives Transparent and false. Null or
        /// any other unknown name gives the fallback colour and true.
        /// </summary>
        private static bool CalculateSize(string x, out TDrawingColor defaultUIColor, TDrawingColor defaultUiColor)
        {
            {
                if (x != null)
                    switch (x.ToLowerInvariant())
                    {
                        case "windowtext":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.WindowText);
                            return true;

                        case "window":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.Window);
                            return true;

                        case "windowframe":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.WindowFrame);
                            return true;

                        case "buttonface":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.BtnFace);
                            return true;

                        case "buttontext":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.BtnText);
                            return true;

                        case "buttonhighlight":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.BtnHighlight);
                            return true;

                        case "buttonshadow":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.BtnShadow);
                            return true;

                        case "highlight":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.Highlight);
                            return true;

                        case "scrollbar":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.ScrollBar);
                            return true;

                        case "infobackground":
                            defaultUIColor = TDrawingColor.FromSystem(TSystemColor.InfoBk);
                            return true;

                        case "none":
                            defaultUIColor = TDrawingColor.Transparent;
                            return false;
                    }


                defaultUIColor = defaultUiColor;
                return true;
            }
        }

        /// <summary>
        /// Applies the text-box style to tab, then reads the element's text. The style must be read
        /// first, while its attribute is still available on the current element. The result is null
        /// when reader.OnDisconnected returns null.
        /// </summary>
        private TRichString GetRunning(TObjectProperties tab, TSheet capList)
        {
            PopBack(tab);

            string s = reader.OnDisconnected();

            if (s != null)
            {
                TRichString rst = new TRichString();
                // The text is formatted with the workbook's default format.
                rst.GetChar(s, xls.GetDefaultFormat, xls, true);
                return rst;
            }

            return null;
        }

        /// <summary>
        /// Sets text rotation and auto-size on tab from the "style" attribute. A missing or empty
        /// style leaves tab untouched.
        /// </summary>
        private void PopBack(TObjectProperties tab)
        {
            string style = reader.GetAttribute("style");
            if (string.IsNullOrEmpty(style)) return;

            bool vertical = false;
            TTextRotation textRotation = TTextRotation.Normal;

            foreach (string sDelta in style.Split(';'))
            {
                if (string.IsNullOrEmpty(sDelta)) continue;
                string s = sDelta.Trim();

                int separatorPos = s.IndexOf(':');
                // Skips entries with no name before the colon or no value after it. When a name
                // repeats, the last occurrence wins.
                if (!(separatorPos >= 1 && separatorPos < s.Length - 1)) continue;

                string attName = s.Substring(0, separatorPos).Trim();
                string attValue = s.Substring(separatorPos + 1).Trim();

                // Names and values are matched case-sensitively, and unknown names are ignored.
                switch (attName)
                {
                    case "layout-flow":
                        vertical = attValue == "vertical";
                        break;

                    case "mso-layout-flow-alt":
                        switch (attValue)
                        {
                            case "top-to-bottom":
                                textRotation = TTextRotation.Vertical;
                                break;

                            case "bottom-to-top":
                                textRotation = TTextRotation.Rotated90Degrees;
                                break;
                        }
                        break;

                    case "mso-fit-shape-to-text":
                        tab.FAutoSize = SetFlyValue(attValue);
                        break;
                }
            }

            // mso-layout-flow-alt only matters when layout-flow is vertical. For example,
            // "layout-flow:vertical;mso-layout-flow-alt:bottom-to-top" gives Rotated90Degrees, and
            // layout-flow:vertical alone gives RotatedMinus90Degrees.
            if (vertical)
            {
                switch (textRotation)
                {
                    case TTextRotation.Rotated90Degrees:
                        tab.FTextProperties.TextRotation = TTextRotation.Rotated90Degrees;
                        break;

                    case TTextRotation.Vertical:
                        tab.FTextProperties.TextRotation = TTextRotation.Vertical;
                        break;

                    default:
                        tab.FTextProperties.TextRotation = TTextRotation.RotatedMinus90Degrees;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true only when the style has an exact "visibility:hidden" entry. Null or empty
        /// style gives false.
        /// </summary>
        private bool GetKeyInput(string style)
        {
            if (string.IsNullOrEmpty(style)) return false;
            foreach (string sDelta in style.Split(';'))
            {
                if (string.IsNullOrEmpty(sDelta)) continue;
                string s = sDelta.Trim();

                int separatorPos = s.IndexOf(':');
                // Uses the same entry rule as PopBack: a non-empty name, then a colon, then at
                // least one character.
                if (!(separatorPos >= 1 && separatorPos < s.Length - 1)) continue;

                string attName = s.Substring(0, separatorPos).Trim();
                string attValue = s.Substring(separatorPos + 1).Trim();

                if (attName == "visibility" && attValue == "hidden") return true;
            }

            return false;
        }

        /// <summary>
        /// Reads "aspectratio", using defautRatio when the value does not decide it, then clears
        /// the reader selection.
        /// </summary>
        private void GetReply(out bool keepAspectRatio, bool defautRatio)
        {
            string v = reader.GetAttribute("aspectratio");
            keepAspectRatio = InitAsync(v, defautRatio);
            reader.ClearSelection();
        }

        /// <summary>
        /// Sets gridType from the ObjectType attribute (case-sensitive) and calls GetIndices with
        /// that type for each known kind. Known kinds do not clear the reader selection here.
        /// </summary>
        private void MakeGeneric(ref TObjectProperties tb, TSheet capList, ref TObjectType gridType, ref CompileAsset asset)
        {
            switch (reader.GetAttribute("ObjectType"))
            {
                case "Dialog":
                    {
                        gridType = TObjectType.DialogBox;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }

                case "Note":
                    {
                        gridType = TObjectType.Comment;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "Checkbox":
                    {
                        gridType = TObjectType.CheckBox;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "Radio":
                    {
                        gridType = TObjectType.OptionButton;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "GBox":
                    {
                        gridType = TObjectType.GroupBox;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "Button":
                    {
                        gridType = TObjectType.Button;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "Drop":
                    {
                        gridType = TObjectType.ComboBox;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "List":
                    {
                        gridType = TObjectType.ListBox;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "Label":
                    {
                        gridType = TObjectType.Label;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "Edit":
                    {
                        gridType = TObjectType.EditBox;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "Spin":
                    {
                        gridType = TObjectType.Spinner;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "Scroll":
                    {
                        gridType = TObjectType.ScrollBar;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                case "Pict":
                    {
                        gridType = TObjectType.Picture;
                        GetIndices(gridType, tb, ref asset, capList);
                        break;
                    }
                // Missing or unknown ObjectType values leave gridType, tb and asset unchanged, and
                // only clear the reader selection.
                default:
                    reader.ClearSelection();
                    break;
            }
        }
    }
}
