/*
 * Turns attribute strings from a drawing-markup element into FlexCel drawing values: lengths with
 * unit suffixes become EMUs or pixels, numbers with "f" or "%" suffixes become ints or doubles,
 * colour text becomes TDrawingColor, and fill, gradient, image, text-style and object-type
 * attributes become their FlexCel objects. Attribute values are fetched by name through
 * Intersect.MapCreator, and the small parsers below are shared by the higher-level readers.
 * ReadFill, ReadAspectRatio and the unmatched branch of ReadObjectType call Intersect.ArrayBoolean
 * only after every attribute they use has been read, and ReadImageProperties likewise ends with
 * Intersect.EmitInt.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class LeafProc : StoreResponse
    {
	    /// <summary>
	    /// Reads every image attribute first and calls Intersect.EmitInt last, so any new attribute
	    /// read must go above that final call.
	    /// </summary>
	    private void ReadImageProperties(out byte[] relID, out TXlsImgType type, TBaseImageProperties image)
	    {
            string relIDNameSpace, relIDLocalName;
            // The relationship id is read from the office namespace, and the namespace actually
            // found is passed on so OrderForm.ThirdAction can pick the image type from both.
            relID = Intersect.ReadXmlString("relid", 0, 0, "urn:schemas-microsoft-com:office:office", out relIDNameSpace, out relIDLocalName);

            type = OrderForm.ThirdAction(relID, relIDNameSpace);

            image.FileName = Intersect.ConvertToByte("title", "urn:schemas-microsoft-com:office:office");
            // Crop values go through GetInt, so "6554f" is kept as 6554 while a plain "0.1"
            // becomes 0.1 × 65536 = 6553; a missing attribute gives 0, meaning no crop on that
            // side.
            image.CropArea = new TCropArea(GetInt("croptop", 0), GetInt("cropbottom", 0), GetInt("cropleft", 0), GetInt("cropright", 0));
            image.Brightness = GetInt("blacklevel", 0);
            // Gain defaults to 0x10000, which is 1.0 on the 0x10000 scale GetInt uses, while
            // blacklevel and gamma default to 0.
            image.Contrast = GetInt("gain", 0x10000);
            image.Gamma = GetInt("gamma", 0);

            image.Grayscale = WriteTables(Intersect.MapCreator("grayscale"));
            image.BiLevel = WriteTables(Intersect.MapCreator("bilevel"));

            TDrawingColor color;
            // TransparentColor is set only when TryReadColor succeeds; an unrecognised non-empty
            // name still succeeds and yields the white default passed here.
            if (TryReadColor(Intersect.MapCreator("chromakey"), out color, TDrawingColor.FromRgb(255, 255, 255)))
                image.TransparentColor = color.ToColor(DefaultExpr).ToArgb();


            Intersect.EmitInt();
	    }

        /// <summary>
        /// Converts a length such as "2.5cm" to EMUs: 2.5 × 360000 = 900000, and "5pt" gives 5 ×
        /// 12700 = 63500. A null or blank string, an unparseable number or an unknown unit returns
        /// 0.
        /// </summary>
        private long GetLengthInEmu(string size)
	    {
            if (string.IsNullOrEmpty(size)) return 0;

            size = size.Trim();

            string units = "emu";
            string val = size;
            // A unit suffix is split off only when the string is longer than two characters and
            // one of its last two characters is not a digit; "12" and "123" therefore stay
            // unitless and count as raw EMUs.
            if (size.Length > 2)
            {
                if (!char.IsDigit(size[size.Length - 1]) || !char.IsDigit(size[size.Length - 2]))
                {
                    units = size.Substring(size.Length - 2);
                    val = size.Substring(0, size.Length - 2).Trim();
                }
            }

            double doubleValue;
            if (!FlexCel.Core.ActionCallBase.ConvertToArray(val, CultureInfo.InvariantCulture, out doubleValue)) return 0;


            // Units are matched exactly as written, so only these lowercase suffixes are
            // recognised and anything else falls to the default of 0.
            switch (units)
            {
                case "cm":
                    return ToLong(doubleValue * 360000.0);
               
                case "mm":
                    return ToLong(doubleValue * 36000.0);
                
                case "in":
                    return ToLong(doubleValue * 914400.0);
                
                case "pt":
                    return ToLong(doubleValue * 12700.0);
                
                case "pc":
                    return ToLong(doubleValue * 152400.0);
                
                case "px":
                    return ToLong(doubleValue * 9525.0);
                
                case "emu":
                    return ToLong(doubleValue);
                

                default:
                    return 0;
            }
	    }

        /// <summary>
        /// Same suffix splitting as GetLengthInEmu, but converts to pixels at 96 per inch with "px"
        /// as the unitless default: "1in" → 96, "72pt" → 96, "1pc" → 12 × 96 / 72 = 16, "10mm" →
        /// 37.795, truncated to 37.
        /// </summary>
        private long GetLengthInPixels(string context)
	    {
            if (string.IsNullOrEmpty(context)) return 0;

            context = context.Trim();

            string pts = "px";
            string val = context;
            if (context.Length > 2)
            {
                if (!char.IsDigit(context[context.Length - 1]) || !char.IsDigit(context[context.Length - 2]))
                {
                    pts = context.Substring(context.Length - 2);
                    val = context.Substring(0, context.Length - 2).Trim();
                }
            }

            double v;
            if (!FlexCel.Core.ActionCallBase.ConvertToArray(val, CultureInfo.InvariantCulture, out v)) return 0;


            switch (pts)
            {
                case "cm":
                    v = v / 2.54 * 96;
                    break;

                case "mm":
                    v = v / 25.4 * 96;
                    break;

                case "in":
                    v = v * 96;
                    break;

                case "pt":
                    v = v * 96 / 72;
                    break;

                case "pc":
                    v = v * 12.0 * 96.0 / 72.0;
                    break;

                case "px":
                    break;

                default:
                    return 0;
            }

            return ToLong(v);
	    }

        /// <summary>
        /// Clamps to the long range before casting so very large results saturate instead of
        /// overflowing; within range the cast truncates toward zero, so 37.9 becomes 37 and -2.7
        /// becomes -2.
        /// </summary>
        private long ToLong(double val)
	    {
            if (val < long.MinValue)
                return long.MinValue;

            if (val > long.MaxValue)
                return long.MaxValue;

            return (long)val;
	    }

        /// <summary>
        /// Returns def when the attribute is missing or blank. A trailing "f" marks a raw integer
        /// taken as is ("100f" → 100); any other number is a fraction scaled by 0x10000 ("0.5" →
        /// 32768, "1" → 65536) and then clamped to the int range.
        /// </summary>
        private int GetInt(string attribute, int def)
	    {
            string s = Intersect.MapCreator(attribute);
            if (string.IsNullOrEmpty(s)) return def;
            s = s.Trim();
            if (string.IsNullOrEmpty(s)) return def;

            double result;
            if (s.EndsWith("f", StringComparison.Ordinal))
            {
                int i;
                if (int.TryParse(s.Substring(0, s.Length - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out i))
                    return i;
                // An "f" value whose integer part does not parse also falls back to def rather
                // than trying the fractional form.
                return def;
            }

            if (!FlexCel.Core.ActionCallBase.ConvertToArray(s, CultureInfo.InvariantCulture, out result))
                return def;

            // the argument is relative to 0x10000

            result *= 0x10000;

            if (result > int.MaxValue) return int.MaxValue;
            if (result < int.MinValue) return int.MinValue;
            return (int)result;
        }

        /// <summary>
        /// Maps the two-letter codes (left/centre/right crossed with header/footer) to a position;
        /// any other string returns false with HeaderLeft as a placeholder out value.
        /// </summary>
        private static bool TryGetHeaderFooterPos(string s, out THeaderAndFooterPos pos)
	    {
            switch (s)
            {
                case "LH":
                    pos = THeaderAndFooterPos.HeaderLeft;
                    return true;
                case "CH":
                    pos = THeaderAndFooterPos.HeaderCenter;
                    return true;
                case "RH":
                    pos = THeaderAndFooterPos.HeaderRight;
                    return true;
                case "LF":
                    pos = THeaderAndFooterPos.FooterLeft;
                    return true;
                case "CF":
                    pos = THeaderAndFooterPos.FooterCenter;
                    return true;
                case "RF":
                    pos = THeaderAndFooterPos.FooterRight;
                    return true;
                default:
                    pos = THeaderAndFooterPos.HeaderLeft;
                    return false;
            }
        }

        /// <summary>
        /// Only "FIRST" and "EVEN" are recognised, compared case-sensitively; every other string
        /// yields Default and false.
        /// </summary>
        private bool TryGetHeaderFooterKind(string s, out THeaderAndFooterKind kind)
	    {
            switch (s)
            {
                case "FIRST":
                    kind = THeaderAndFooterKind.FirstPage;
                    return true;
                case "EVEN":
                    kind = THeaderAndFooterKind.EvenPages;
                    return true;
                default:
                    kind = THeaderAndFooterKind.Default;
                    return false;
            }
	    }

        /// <summary>
        /// Builds a fill from the current element's attributes; opacity comes back as -1 when the
        /// attribute is absent or blank. The existing fill, when given, supplies the default first
        /// gradient colour and is returned unchanged if a solid colour can't be read.
        /// </summary>
        private TFillStyle ReadFill(out double opacity, TSolidFill fill)
	    {
            opacity = GetDouble("opacity", -1);

            string type = Intersect.MapCreator("type");

            // When CtorNullSigner rejects the "on" attribute (its default here is true), no fill
            // is produced and the remaining attributes are not examined.
            if (!CtorNullSigner(Intersect.MapCreator("on"), true)) 
            {
                Intersect.ArrayBoolean();
                return new TNoFill();
            }
      
            // Without an incoming fill the default first colour is white; the second gradient
            // colour always defaults to white.
            TDrawingColor defColor = fill == null? TDrawingColor.FromRgb(255, 255, 255): fill.Color;
            
            
            switch (type)
            {
                case "gradient":
                {
                    TFillStyle result = new TGradientFill(null, CtorNullSigner(Intersect.MapCreator("rotate"), false), TFlipMode.None,
                        GetGradientStops(GetColor(Intersect.MapCreator("color1"), defColor), GetColor(Intersect.MapCreator("color2"), TDrawingColor.FromRgb(255, 255, 255)), Intersect.MapCreator("colors")), GetLinearGradient());
                    Intersect.ArrayBoolean();
                    return result;
                }

                case "gradientRadial":
                {
                    TFillStyle result = new TGradientFill(null, CtorNullSigner(Intersect.MapCreator("rotate"), false), TFlipMode.None,
                        GetGradientStops(GetColor(Intersect.MapCreator("color1"), defColor), GetColor(Intersect.MapCreator("color2"), TDrawingColor.FromRgb(255, 255, 255)), Intersect.MapCreator("colors")),
                        GetPathGradient());
                    Intersect.ArrayBoolean();
                    return result;
                }

                // "tile" and "pattern" get a tiled image fill while "frame" gets a stretched one,
                // chosen by the type != "frame" argument.
                case "tile":
                case "pattern":
                case "frame":
                {
					TFillStyle result = new TBlipFill(0, CtorNullSigner(Intersect.MapCreator("rotate"), false), GetBlip(), null, GetBlipFillMode(type != "frame"));
                    Intersect.ArrayBoolean();
					return result;

                }
                // Any unrecognised or missing type is treated as a solid fill.
                case "solid":
                default: 
                {
                    string color = Intersect.MapCreator("color");
                    Intersect.ArrayBoolean();
                    // The incoming fill is passed as the fallback, so an unreadable colour keeps
                    // the previous fill, which may be null.
                    return GetSolidFill(color, fill, TDrawingColor.FromRgb(255, 255, 255));
                }
            }
            
	    }

        /// <summary>
        /// With no "colors" list the gradient has just two stops, 0 and 1. Otherwise "0.3 red, 0.7
        /// blue" yields stops 0 (colour 1), 0.3 red, 0.7 blue, 1 (colour 2); the end stops are
        /// always added around the parsed ones.
        /// </summary>
        private TDrawingGradientStop[] GetGradientStops(TDrawingColor defaultColor1, TDrawingColor defaultColor2, string colors)
	    {
            if (string.IsNullOrEmpty(colors)) return new [] {new TDrawingGradientStop(0, defaultColor1), new TDrawingGradientStop(1, defaultColor2)};

            string[] cols = colors.Split(new char[]{',', ';'});
            // Sized for every entry plus the two end stops; skipped entries leave unused slots
            // that are trimmed away below.
            TDrawingGradientStop[] result = new TDrawingGradientStop[cols.Length + 2];

            int i = 0;
            double lastPos = 0;
            result[i] = new TDrawingGradientStop(0, defaultColor1);
            i++;
            foreach (string s in cols)
            {
                string s2 = s.Trim();
                // Each entry is "position colour" split at its first space; positions use
                // TryParseDouble, so "50%" also works as 0.5.
                int sep = s2.IndexOf(" ", StringComparison.Ordinal);
                if (sep >= 1)
                {
                    double position;
                    if (TryParseDouble(s2.Substring(0, sep), out position))
                    {
                        TDrawingColor color;
                        if (TryReadColor(s2.Substring(sep + 1).Trim(), out color, TDrawingColor.FromRgb(255, 255, 255)))
                        {
                            // Stops are kept only when strictly increasing and below 1, so "0.5
                            // red, 0.4 blue" drops blue, and 0 or negative positions are dropped
                            // since lastPos starts at 0.
                            if (position > lastPos && position < 1)
                            {
                                lastPos = position;
                                result[i] = new TDrawingGradientStop(lastPos, color);
                                i++;
                            }
                        }
                    }
                }
            }

            result[i] = new TDrawingGradientStop(1, defaultColor2);
            i++;

            if (i < result.Length) Array.Resize(ref result, i);

            return result;
	    }

        /// <summary>
        /// Linear gradient whose angle comes from the "angle" attribute, 0 when absent or blank.
        /// </summary>
        private TDrawingGradientDef GetLinearGradient()
	    {
            return new TDrawingLinearGradient(GetDouble("angle", 0), false);
	    }

        /// <summary>
        /// Reads no attributes; every radial gradient gets the same rectangular path shade.
        /// </summary>
        private TDrawingGradientDef GetPathGradient()
	    {
            return new TDrawingPathGradient(null, TPathShadeType.Rect);
	    }

        /// <summary>
        /// Reads the image relationship id from the office namespace and keeps the namespace
        /// actually found in the blip, with no compression set.
        /// </summary>
        private TBlip GetBlip()
	    {
            string relIDNameSpace, relIDLocalName;
            byte[] relID = Intersect.ReadXmlString("relid", 0, 0, "urn:schemas-microsoft-com:office:office", out relIDNameSpace, out relIDLocalName);

            return new TBlip(TBlipCompression.None, relID, null, relIDNameSpace);
	    }

        /// <summary>
        /// Tiles start at the top-left with zero offsets; the stretch mode uses an all-zero
        /// relative rectangle.
        /// </summary>
        private TBlipFillMode GetBlipFillMode(bool tile)
	    {
            if (tile) return new TBlipFillTile(TDrawingRectAlign.TopLeft, TFlipMode.None, TDrawingCoordinate.FromPoints(0), TDrawingCoordinate.FromPoints(0), 1, 1);
            return new TBlipFillStretch(new TDrawingRelativeRect(0,0,0,0));
        }

        /// <summary>
        /// def is used only when the attribute is absent or blank; other text goes to
        /// TryParseDouble, whose Convert calls throw FormatException on text they can't parse.
        /// </summary>
        private double GetDouble(string attribute, double def)
	    {
            string s = Intersect.MapCreator(attribute);
            double v;
            if (!TryParseDouble(s, out v)) return def;
            return v;
	    }

        /// <summary>
        /// Returns false only for null or blank input. "f" suffix: the integer part is passed to
        /// TShapeOptionList.FinilizeStatus; "%" suffix: "25%" → 0.25; otherwise the text is parsed
        /// with the invariant culture.
        /// </summary>
        private bool TryParseDouble(string s, out double v)
	    {
            if (string.IsNullOrEmpty(s))
            {
                v = 0;
                return false;
            }

            s = s.Trim();

            if (string.IsNullOrEmpty(s))
            {
                v = 0;
                return false;
            }

            if (s.EndsWith("f"))
            {
                v = TShapeOptionList.FinilizeStatus(Convert.ToInt64(s.Substring(0, s.Length-1).Trim(), CultureInfo.InvariantCulture));
                return true;
            }

            if (s.EndsWith("%"))
            {
                v = Convert.ToDouble(s.Substring(0, s.Length - 1).Trim(), CultureInfo.InvariantCulture) / 100.0;
                return true;
            }

            v = Convert.ToDouble(s, CultureInfo.InvariantCulture);
            return true;
	    }

        private TFillStyle GetSolidFill(string color, TDrawingColor defaultColor)
	    {
            return GetSolidFill(color, null, defaultColor);
        }

        /// <summary>
        /// Returns defaultFill, not a fill of defaultColor, when TryReadColor fails, as it does for
        /// "none" or an empty string.
        /// </summary>
        private TFillStyle GetSolidFill(string color, TFillStyle defaultFill, TDrawingColor defaultColor)
	    {
            TDrawingColor drawingColor;

            if (!TryReadColor(color, out drawingColor, defaultColor)) return defaultFill;
            
            return new TSolidFill(drawingColor);
        }

        /// <summary>
        /// Falls back to defColor whenever TryReadColor fails, which also turns "none" into
        /// defColor instead of transparent.
        /// </summary>
        private TDrawingColor GetColor(string s, TDrawingColor defColor)
	    {
            TDrawingColor color;

            if (!TryReadColor(s, out color, defColor)) return defColor;
            return color;

        }

        /// <summary>
        /// Get a color that is indicated as text.
        /// </summary>
        /// <param name="s">On input, the string to be parsed.</param>
        /// <param name="newColor">An out color. On out, the parsed color.</param>
        /// <param name="defColor">The color to use if the string cannot be parsed.</param>
        /// <returns>Returns true if the string has been correctly parsed, false otherwise.</returns>
        private bool TryReadColor(string s, out TDrawingColor newColor, TDrawingColor defColor)
        {
            //Colors with an index are written as "name [index]".
            if (!string.IsNullOrEmpty(s) && s.IndexOf('[') > 0)
                return TryReadIndexedColor(s, out newColor, defColor);

            // HTML colour names are tried first; only when that lookup gives an empty colour are
            // system names considered, and for a null or empty string the result is false.
            TUIColor c = THtmlColors.GetColor(s);
            newColor = c;
            if (c.IsEmpty)
            {
                // TryReadSystemColor succeeds for any name it doesn't know, returning defColor, so
                // unknown non-empty names count as parsed with the default colour.
                if (!string.IsNullOrEmpty(s) && TryReadSystemColor(s, out newColor, defColor)) return true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads a color written as "name [index]", where index is a palette index or an rgb value.
        /// </summary>
        private bool TryReadIndexedColor(string s, out TDrawingColor newColor, TDrawingColor defColor)
        {
            // Example input "red [10]": pos is the '[' and pos2 the ']'; a missing ']' or one
            // before '[' gives defColor and false.
            int pos = s.IndexOf('[');
            int pos2 = s.IndexOf(']');

            if (pos < 0 || pos2 < pos)
            {
                newColor = defColor;
                return false;
            }

            // Cuts one character before '[', which drops the space in "red [10]" and leaves "red"
            // for the name lookups.
            string s2 = s.Substring(0, pos - 1);
            TUIColor c = THtmlColors.GetColor(s2);
            if (!c.IsEmpty)
            {
                newColor = c;
                return true;
            }

            if (TryReadSystemColor(s2, out newColor, defColor)) return true;

            int rgb;
            // The bracketed text is parsed as an integer; if it isn't one the result is the system
            // Window colour and false.
            if (!int.TryParse(s.Substring(pos + 1, pos2 - pos - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out rgb))
            {
                newColor = TDrawingColor.FromSystem(TSystemColor.Window);
                return false;
            }

            // Values below 64 go through TExcelColor.PauseTrigger with DefaultExpr; larger ones go
            // through TDrawingColor.ValidateDate.
            if (rgb < 64)
            {
                newColor = TDrawingColor.FromColor(TExcelColor.PauseTrigger(rgb), DefaultExpr);
                return true;
            }
            else
            {
                newColor = TDrawingColor.ValidateDate(rgb);
                return true;
            }

        }

        /// <summary>
        /// Matches system colour names case-insensitively. "none" sets Transparent but returns
        /// false, so callers treat it as unread; null or any unknown name returns defColor and
        /// true.
        /// </summary>
        private static bool TryReadSystemColor(string s, out TDrawingColor newColor, TDrawingColor defColor)
	    {
            if (s != null) switch (s.ToLowerInvariant())
            {
                case "windowtext":
                    newColor = TDrawingColor.FromSystem(TSystemColor.WindowText);
                    return true;
                case "window":
                    newColor = TDrawingColor.FromSystem(TSystemColor.Window);
                    return true;
                case "windowframe":
                    newColor = TDrawingColor.FromSystem(TSystemColor.WindowFrame);
                    return true;
                case "buttonface":
                    newColor = TDrawingColor.FromSystem(TSystemColor.BtnFace);
                    return true;
                case "buttontext":
                    newColor = TDrawingColor.FromSystem(TSystemColor.BtnText);
                    return true;
                case "buttonhighlight":
                    newColor = TDrawingColor.FromSystem(TSystemColor.BtnHighlight);
                    return true;
                case "buttonshadow":
                    newColor = TDrawingColor.FromSystem(TSystemColor.BtnShadow);
                    return true;
                case "highlight":
                    newColor = TDrawingColor.FromSystem(TSystemColor.Highlight);
                    return true;
                case "scrollbar":
                    newColor = TDrawingColor.FromSystem(TSystemColor.ScrollBar);
                    return true;
                case "infobackground":
                    newColor = TDrawingColor.FromSystem(TSystemColor.InfoBk);
                    return true;
                case "none":
                    newColor = TDrawingColor.Transparent;
                    return false;

            }

            newColor = defColor;
            return true;
	    }

        /// <summary>
        /// Applies the text style to objProperties before reading the label; returns null when
        /// Intersect.TestRemove gives no text, else a rich string built with DefaultExpr's default
        /// format.
        /// </summary>
        private TRichString ReadTextBox(TObjectProperties objProperties, QueryScript clientData)
	    {
            ReadTextStyle(objProperties);
            string label = Intersect.TestRemove();

            if (label != null)
            {
                TRichString ret = new TRichString();
                ret.GetSizeInBytes(label, DefaultExpr.GetDefaultFormat, DefaultExpr, true);
                return ret;
            }
            return null;
	    }

        /// <summary>
        /// Parses a "key:value;key:value" style string. Rotation is applied only when layout-flow
        /// is "vertical": with "bottom-to-top" it is Rotated90Degrees, with "top-to-bottom"
        /// Vertical, otherwise RotatedMinus90Degrees.
        /// </summary>
        private void ReadTextStyle(TObjectProperties objProperties)
	    {
            string style = Intersect.MapCreator("style");
            if (string.IsNullOrEmpty(style)) return;

            bool vert = false;
            TTextRotation rotation = TTextRotation.Normal;

            foreach (string style1 in style.Split(new [] { ';' }))
            {
                if (string.IsNullOrEmpty(style1)) continue;

                string s = style1.Trim();
                int sep = s.IndexOf(':');
                // Entries without a non-empty key before ':' and a non-empty value after it are
                // ignored; later duplicates of a key override earlier ones.
                if (sep >= 1 && sep < s.Length - 1)
                {
                    string att = s.Substring(0, sep).Trim();
                    string val = s.Substring(sep + 1).Trim();
                    switch (att)
                    {
                        case "layout-flow":
                            vert = (val == "vertical");
                            break;

                        case "mso-layout-flow-alt":
                            switch (val)
                            {
                                case "top-to-bottom":
                                    rotation = TTextRotation.Vertical;
                                    break;
                                case "bottom-to-top":
                                    rotation = TTextRotation.Rotated90Degrees;
                                    break;
                            }
                            break;

                        case "mso-fit-shape-to-text":
                            // The mso-fit-shape-to-text value is turned into FAutoSize through
                            // WriteTables.
                            objProperties.FAutoSize = WriteTables(val);
                            break;
                    }
                }
            }

            // If layout-flow is missing or not "vertical", TextRotation is left as it was, even
            // when mso-layout-flow-alt was given.
            if (vert)
            {
                switch (rotation)
                {
                    case TTextRotation.Rotated90Degrees:
                        objProperties.FTextProperties.TextRotation = TTextRotation.Rotated90Degrees;
                        break;
                    case TTextRotation.Vertical:
                        objProperties.FTextProperties.TextRotation = TTextRotation.Vertical;
                        break;
                    default:
                        objProperties.FTextProperties.TextRotation = TTextRotation.RotatedMinus90Degrees;
                        break;
                }
            }
	    }

        /// <summary>
        /// Uses the same "key:value;" splitting as ReadTextStyle and returns true only for an exact
        /// "visibility:hidden" entry; missing style means visible.
        /// </summary>
        private bool IsHidden(string style)
	    {
            if (string.IsNullOrEmpty(style)) return false;

            foreach (string style1 in style.Split(new[] { ';' }))
            {
                if (string.IsNullOrEmpty(style1)) continue;

                string s = style1.Trim();
                int sep = s.IndexOf(':');
                if (sep >= 1 && sep < s.Length - 1)
                {
                    string att = s.Substring(0, sep).Trim();
                    string val = s.Substring(sep + 1).Trim();
                    if (att == "visibility" && val == "hidden") return true;
                }
            }
            return false;
	    }

        /// <summary>
        /// Reads "aspectratio" through CtorNullSigner with the caller's default, then calls
        /// Intersect.ArrayBoolean.
        /// </summary>
        private void ReadAspectRatio(out bool keepAspectratio, bool defaultValue)
	    {
            string s = Intersect.MapCreator("aspectratio");
            keepAspectratio = CtorNullSigner(s, defaultValue);
            Intersect.ArrayBoolean();
	    }

        /// <summary>
        /// Maps the ObjectType attribute to a TObjectType; an unknown or missing value calls
        /// Intersect.ArrayBoolean and returns with objType unchanged and CheckTimeout not called.
        /// </summary>
        private void ReadObjectType(ref TObjectProperties objProperties, QueryScript clientData, ref TObjectType objType, ref Sprite sprite)
	    {
            switch (Intersect.MapCreator("ObjectType"))
            {
                case "Note":
                    objType = TObjectType.Comment;
                    break;
                case "Checkbox":
                    objType = TObjectType.CheckBox;
                    break;
                case "Radio":
                    objType = TObjectType.OptionButton;
                    break;
                case "GBox":
                    objType = TObjectType.GroupBox;
                    break;
                case "Button":
                    objType = TObjectType.Button;
                    break;
                case "Drop":
                    objType = TObjectType.ComboBox;
                    break;
                case "List":
                    objType = TObjectType.ListBox;
                    break;
                case "Label":
                    objType = TObjectType.Label;
                    break;
                case "Spin":
                    objType = TObjectType.Spinner;
                    break;
                case "Scroll":
                    objType = TObjectType.ScrollBar;
                    break;
                case "Pict":
                    objType = TObjectType.Picture;
                    break;
                default:
                    Intersect.ArrayBoolean();
                    return;
            }

            // Only recognised types reach CheckTimeout, which receives the new type together with
            // sprite by reference.
            CheckTimeout(objType, objProperties, ref sprite, clientData);
	    }
    }
}
