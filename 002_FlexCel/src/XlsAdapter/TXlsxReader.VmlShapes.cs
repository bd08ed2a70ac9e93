/*
 * Reads VML shape elements into object properties. ReadTokenFrom takes one shape's attributes (id,
 * fill, stroke, style), walks its child elements until the matching end tag, and then routes the
 * result. An anchored comment goes into the drawings collection, keyed by its parsed client data;
 * any other anchored shape goes to indexInfo.ReportErrors. ToSnapshot reads header and footer
 * image shapes whose id encodes position and page kind, and hands the image to the drawing. Both
 * use TryGetViewData for per-type defaults and IntToBool for image data attributes. Unit-suffixed
 * lengths become EMU or pixels, with StartCRAWorker clamping the result to the long range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxReader: InstanceProxy
    {
		/// <summary>
		/// Attributes must be read before CreateFrom moves the reader into the children, so all of
		/// them are gathered first. The child loop then only overrides or adds to those values.
		/// </summary>
		private void ReadTokenFrom(ChainsawTarget myDrawings, int pos, TSheet tokenList, FlexCel.Core.IndexInfo indexInfo, Dictionary<int, FixedField> myShapeViewData)
		{
			TObjectProperties props = SerializeUTC();
			// Both client-data fields start at -1, so PointInPolygon ignores a comment whose
			// client data never sets them.
			CompileAsset cliet= new CompileAsset(-1, -1);
			TObjectType objType = TObjectType.Undefined;

			// An id starting with a null character goes to JsClustered and any other id becomes
			// the shape name.
			string sid = reader.GetAttribute("id");
			if (!string.IsNullOrEmpty(sid))
			{
				if (sid.StartsWith("\0", StringComparison.Ordinal))
					props.JsClustered = sid;
				else
					props.ShapeName = sid;
			}

            props.GacEntries = reader.GetAttribute("insetmode", "urn:schemas-microsoft-com:office:office") == "auto";

			// When present, spid overwrites any value that the id attribute put in JsClustered.
			string spid = reader.GetAttribute("spid", "urn:schemas-microsoft-com:office:office");
			if (!string.IsNullOrEmpty(spid))
			{
				props.JsClustered = spid;
			}

			// The shape's type attribute selects per-type defaults; the filled, stroked and lock
			// values below fall back to its fields.
			FixedField viewData = TryGetViewData(myShapeViewData);

			props.AltText = reader.GetAttribute("alt");

			// White is passed as the fallback color for the fill; black is passed for the stroke
			// two lines below.
			TFillStyle fillColor = AppendToString(reader.GetAttribute("fillcolor"), TDrawingColor.FromRgb(255,255,255) );
			string filled = reader.GetAttribute("filled");
			props.FnDo15 = new TShapeFill(InitAsync(filled, viewData.UserTimeZone), fillColor);

			TFillStyle strokecolor = AppendToString(reader.GetAttribute("strokecolor"), TDrawingColor.FromRgb(0,0,0));


			// Stroke weight is converted to EMU, e.g. "1pt" gives 12700. Only values strictly
			// between 0 and int.MaxValue are kept; otherwise the line style gets a null width.
			long sWeight = DeleteProject(reader.GetAttribute("strokeweight"));
			int? strokeweight = null;
			if (sWeight > 0 && sWeight < int.MaxValue)
				strokeweight = checked ((int) sWeight);

			string stroked = reader.GetAttribute("stroked");
			props.ShapeBorder = new TShapeLine(InitAsync(stroked, viewData.GridFile), new TLineStyle(strokecolor, strokeweight));


			props.FHidden = GetKeyInput(reader.GetAttribute("style"));



			// A self-closing shape has no children, so the reader steps past it and returns before
			// the storing step at the end. Such a shape is never added to the drawings or to
			// indexInfo.
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			// UpdateTab compares against this value to detect the end tag that closes the child
			// loop.
			string id = reader.PopToken();

			// If the reader cannot move into the children, nothing is stored for this shape.
			if (!reader.CreateFrom()) return;
			TRichString text = null;

			while (!reader.UpdateTab(id))
			{
				string ido = reader.OpenIdSelector();
				switch (ido)
				{
					case ClientDataNS: 
						// MakeGeneric can replace props, the object type and the client data by
						// ref; these decide where the shape goes after the loop.
						MakeGeneric(ref props, tokenList, ref objType, ref cliet);
						break;

					case ShadowsNS:
					{
						TDrawingColor color;
						// A shadow is added only when "on" is true and the color parses; gray is
						// the fallback color argument.
						if (SetFlyValue(reader.GetAttribute("on")) && FindOperator(reader.GetAttribute("color"), out color, TDrawingColor.FromRgb(128,128,128)))
						{
							if (props.TwitterReaders == null)
								props.TwitterReaders = new TEffectStyle();

							props.TwitterReaders.EnsureEffectLst();
							props.TwitterReaders.Properties.EffectLst.OuterShadow = new TOuterShadowEffect(color, 0L, 35921L,  45, 1, 1, 0, 0, TDrawingRectAlign.Center, false); //converted from ShadowOffsetX="2pt" ShadowOffsetY="2pt" in vml
						}

						reader.ClearSelection();
						break;
					}
				    case StrokeElemNS: 
				    {
				        var endCap = WriteBoolean(reader.GetAttribute("endcap"));
				        var compoundType = EvenPow(reader.GetAttribute("linestyle"));
				        var dashingLine = ToObjectDef(reader.GetAttribute("dashstyle"));
				        var joinStyle = BackpatchSize(reader.GetAttribute("joinstyle"));

				        // The stroke child rebuilds the whole line style. It keeps the color and
				        // weight from the shape's attributes and adds cap, compound, dash and join
				        // values; the helpers return null for any value they do not recognize.
				        if (props.ShapeBorder != null)
				            props.ShapeBorder.LineStyle = new TLineStyle(strokecolor, strokeweight, null, endCap, compoundType, dashingLine, joinStyle);

				        reader.ClearSelection();
				    }
				        break;
				    case TextboxNS:
                        // Text is held until after the loop, because the final alignment depends
                        // on text properties that other children may set.
                        text = GetRunning(props, tokenList);
						break;
				    case LockAspectRatio:
				    {
				        GetReply(out bool isLocked, viewData.ThreadKey);
				        props.LockAspectRatio = isLocked;
				        break;
				    }
					case FillNS:
					{
						TSolidFill baseColor = null;
						// An existing solid fill is passed as the base color, so a fill child can
						// build on the shape's fillcolor.
						if (props.ShapeFill != null && props.ShapeFill.HasFill)
							baseColor = props.ShapeFill.FillStyle as TSolidFill;

						TFillStyle fs = PrepareText(out double alphaVal, baseColor);
						
						if (fs != null)
							props.ShapeFill = new TShapeFill(true, fs);

						// A negative alpha means no opacity was read. Otherwise the alpha is added
						// as a transform, but only to a solid fill.
						if (alphaVal >= 0 && props.ShapeFill != null)
						{
							TSolidFill fsBase = props.ShapeFill.FillStyle as TSolidFill;
							if (fsBase != null)
								props.ShapeFill.FillStyle = new TSolidFill(TDrawingColor.AddTransform(fsBase.Color, new TColorTransform(TColorTransformType.Alpha, alphaVal)));
						}
						break;
					}
					
					case ImageDataNS: 
						byte[] rawImage;
						TXlsImgType imgType;

						IntToBool(out rawImage, out imgType, props);
						props.AllVersions = new TBlipFill(0, false, new TBlip(TBlipCompression.None, rawImage, null, ""), null, null);
						break;

					default:
						reader.XmlAndJson();
						break;
				}
			}

			// Left alignment is used unless text properties were read.
			TDrawingAlignment align = TDrawingAlignment.Left;
			if (props.FTextProperties != null)
				align = TDrawingRichString.DrawingHAlignFromAlign(props.FTextProperties.HAlignment);

			props.TextBody.Text = TDrawingRichString.FromRichString(text, xls, align);

			// Unanchored shapes are dropped. Non-comment shapes get fresh shape properties
			// carrying the parsed object type.
			if (props.Anchor != null)
			{
				if (objType == TObjectType.Comment)
					PointInPolygon(myDrawings, props, cliet);
				else
				{
					props.LpszClass = new TShapeProperties();
					props.LpszClass.ShapeOptions = new TShapeOptionList();
					props.LpszClass.ObjectType = objType;
					indexInfo.ReportErrors.ListQueues(props);
				}
			}
		}

		/// <summary>
		/// The helpers below map VML attribute strings to line enums; null input or any unlisted
		/// string yields null.
		/// </summary>
		private TLineCap? WriteBoolean(string endCap)
		{
			switch (endCap)
			{
				case "round":
					return TLineCap.Round;
				case "square":
					return TLineCap.Square;
				case "flat":
					return TLineCap.Flat;
				default:
					return null;
			}
		}

		private TCompoundLineType? EvenPow(string lineStyle)
		{
			switch (lineStyle)
			{
				case "single":
					return TCompoundLineType.Single;
				// VML "thinThin" is the double line.
				case "thinThin":
					return TCompoundLineType.Double;
				case "thickThin":
					return TCompoundLineType.ThickThin;
				case "thinThick":
					return TCompoundLineType.ThinThick;
				case "thickBetweenThin":
					return TCompoundLineType.Triple;
				default:
					return null;
			}
		}

		private TLineDashing? ToObjectDef(string dashStyle)
		{
			switch (dashStyle)
			{
				case "solid":
					return TLineDashing.Solid;
				// The literal "1 1" maps to the system dot style, while "dot" maps to the other
				// dotted style.
				case "1 1":
					return TLineDashing.DotSys;
				case "dot": 
					return TLineDashing.DotGEL;
				case "dash":
					return TLineDashing.DashGEL;
				case "longDash":
					return TLineDashing.LongDashGEL;
				case "dashDot": 
					return TLineDashing.DashDotGEL;
				case "longDashDot": 
					return TLineDashing.LongDashDotGEL;
				case "longDashDotDot":
					return TLineDashing.LongDashDotDotGEL;
				default:
					return null;
			}
		}

		private TLineJoin? BackpatchSize(string joinStyle)
		{
			switch (joinStyle)
			{
				case "bevel":
					return TLineJoin.Bevel;
				case "miter": 
					return TLineJoin.Miter;
				case "round":
					return TLineJoin.Round;
				default:
					return null;
			}
		}

		/// <summary>
		/// The lookup key is parsed from the type attribute, e.g. "#\0t75" gives 75. When no entry
		/// exists, the result of FixedField.ConcatLines() is used instead.
		/// </summary>
		private FixedField TryGetViewData(Dictionary<int, FixedField> myShapeViewData)
		{
			int pos = GetDockTarget(reader.GetAttribute("type"));
			FixedField viewData;
			if (!myShapeViewData.TryGetValue(pos, out viewData))
				viewData = FixedField.ConcatLines();
			return viewData;
		}

		private int GetDockTarget(string s)
		{
			// The prefix must be exactly those three characters followed by an integer; anything
			// else returns -1.
			if (s == null || !s.StartsWith("#\0t")) return -1;
			int pos;
			if (int.TryParse(s.Substring(3), out pos))
				return pos;
			return -1;
		}

        private static void PointInPolygon(ChainsawTarget drawings, TObjectProperties vmlObj, CompileAsset parsedClientData)
		{
			// The object is stored only when both client-data fields are non-negative; it is
			// assigned through the collection's indexer.
			if (parsedClientData.IntKey < 0 || parsedClientData.DoWhile < 0) return;
			drawings[parsedClientData] = vmlObj;
		}

		/// <summary>
		/// The id packs the position into its first two letters and an optional kind after them.
		/// For example, "CHFIRST" gives the center header on the first page, and "RF" gives the
		/// right footer with the default kind. An unrecognized id skips the whole element.
		/// </summary>
		private void ToSnapshot(TDrawing interpreter, Dictionary<int, FixedField> myShapeViewData)
		{
			string id = reader.GetAttribute("id");

			if (string.IsNullOrEmpty(id) || id.Length < 2) 
			{
				reader.ClearSelection();
				return;
			}

			THeaderAndFooterPos pos;
			if (! WithSerializer(id.Substring(0, 2), out pos))
			{
				reader.ClearSelection();
				return;
			}

			THeaderAndFooterKind kind = THeaderAndFooterKind.Default;

			if (id.Length > 2 && !ReadNonFlushed(id.Substring(2), out kind)) 
			{
				reader.ClearSelection();
				return;
			}

			byte[] img = null;
			var imgType = TXlsImgType.Unknown;
			THeaderOrFooterImageProperties props = new THeaderOrFooterImageProperties();

			FixedField viewData = TryGetViewData(myShapeViewData);

			long width = 0;
			long height = 0;
			// The style attribute is split into "tag:value" pairs on ';'; only width and height
			// are used, converted to pixels.
			foreach(string s in (reader.GetAttribute("style") ?? string.Empty).Split(';'))
			{
				if (string.IsNullOrEmpty(s)) continue;
				string s1 = s.Trim(); 
				int p = s1.IndexOf(':');
				// This skips pairs with an empty tag (colon first) or an empty value (colon last).
				if (p < 1 || p >= s1.Length-1) continue;
				string tag = s1.Substring(0, p).Trim();
				string val = s1.Substring(p+1).Trim();

				switch (tag)
				{
					case "width":
						width = EmitCode(val);
						break;

					case "height":
						height = EmitCode(val);
						break;
				}
			}
			props.Anchor = new THeaderOrFooterAnchor(width, height);

			// preferrelative defaults to true when absent.
			props.PreferRelativeSize = InitAsync(reader.GetAttribute("preferrelative", "urn:schemas-microsoft-com:office:office"), true);

			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string id2 = reader.PopToken();

			if (reader.CreateFrom()) while (!reader.UpdateTab(id2))
			{
				string ido = reader.OpenIdSelector();
				switch (ido)
				{
					case ImageDataNS:
						IntToBool(out img, out imgType, props);
						break;

					case LockAspectRatio:
						GetReply(out bool isLocked, viewData.ThreadKey);
						props.LockAspectRatio = isLocked;
						break;

					default:
						reader.XmlAndJson();
						break;
				}
			}

			// The image is added only when image data was read and its type was recognized.
			if (img == null) return;
			if (imgType == TXlsImgType.Unknown) return;
			interpreter.MethodAttr(kind, pos, img, imgType, props);
		}

		/// <summary>
		/// Header codes start with L, C or R followed by H; footer codes use F. Any other pair
		/// returns false.
		/// </summary>
		private static bool WithSerializer(string s, out THeaderAndFooterPos pos) 
		{
			switch (s)
			{
				case ManagedElementSpec2: pos = THeaderAndFooterPos.HeaderLeft; return true;
				case ManagedElementNS: pos = THeaderAndFooterPos.HeaderCenter; return true;
				case "RH": pos = THeaderAndFooterPos.HeaderRight; return true;

				case "LF":pos = THeaderAndFooterPos.FooterLeft; return true;
				case "CF":pos = THeaderAndFooterPos.FooterCenter; return true;
				case "RF":pos = THeaderAndFooterPos.FooterRight; return true;

				default:
					pos = THeaderAndFooterPos.HeaderLeft;
					return false;
			}
		}
		
		private bool ReadNonFlushed(string s, out THeaderAndFooterKind kind)
		{
			switch (s)
			{
				case "FIRST": kind = THeaderAndFooterKind.FirstPage; return true;
				case "EVEN": kind = THeaderAndFooterKind.EvenPages; return true;
				default:
					kind = THeaderAndFooterKind.Default;
					return false;
			}
		}

		/// <summary>
		/// The image bytes come from the relationship named by relid, and their type is worked out
		/// from the bytes and the returned name. Crop, brightness, contrast and gamma are read as
		/// 16.16 fixed-point values, so the contrast default 1 &lt;&lt; 16 means 1.0.
		/// </summary>
		private void IntToBool(out byte[] img, out TXlsImgType imgType, TBaseImageProperties props)
		{
			string used;
			img = reader.NewObject(WithRelocation, 0, 0, "urn:schemas-microsoft-com:office:office", out used, out _);
			imgType = TDrawing.ResetError(img, used);

			props.FileName = reader.GetAttribute("title", "urn:schemas-microsoft-com:office:office");
			props.CropArea = new TCropArea(ClearForUpdate("croptop", 0), ClearForUpdate("cropbottom", 0), ClearForUpdate("cropleft", 0), ClearForUpdate("cropright", 0));

			props.Brightness = ClearForUpdate("blacklevel", 0);
			props.Contrast = ClearForUpdate("gain", 1 << 16);
			props.Gamma = ClearForUpdate("gamma", 0);

			props.Grayscale = SetFlyValue(reader.GetAttribute("grayscale"));
			props.BiLevel = SetFlyValue(reader.GetAttribute("bilevel"));

			TDrawingColor c;
			// chromakey sets a transparent color stored as ARGB; white is passed as the fallback
			// color argument.
			if (FindOperator(reader.GetAttribute("chromakey"), out c, TDrawingColor.FromRgb(255,255,255))) //can't apply transforms for transparent colors.
				props.TransparentColor = c.ToColor(xls).ToArgb();

			reader.AsJEnumerable();
		}

		/// <summary>
		/// This converts a VML length to EMU. A value whose last two characters are both digits, or
		/// whose length is at most 2, is taken as plain EMU. For example, "1.5pt" gives 1.5 * 12700
		/// = 19050. An unknown suffix or an unparsable number gives 0.
		/// </summary>
		private long DeleteProject(string val)
		{
			if (string.IsNullOrEmpty(val)) return 0;
			val = val.Trim();
			string unit = "emu";
			string final = val;
			if (val.Length > 2)
			{
				if (char.IsDigit(val[val.Length - 1]) && char.IsDigit(val[val.Length - 2])) {}
				else 
				{
					unit = val.Substring(val.Length - 2);
					final = val.Substring(0, val.Length -2).Trim();
				}
			}

			if (!BaseType.TryParseNumber(final, CultureInfo.InvariantCulture, out double v))
				return 0;

			switch (unit)
			{
				case "cm":
					return StartCRAWorker(v * 360000); //360000 EMU per cm
				case "mm":
					return StartCRAWorker(v * 36000);  //36000 EMU per mm
				case "in":
					return StartCRAWorker(v*914400);  //914400 EMU per in
				case "pt":
					return StartCRAWorker(v*12700);  //12700 EMU per pt
				case "pc":
					return StartCRAWorker(v * 12 * 12700);  //12 pt per pc, 12700 EMU per pt
				case "px":
					return StartCRAWorker(v * 9525);  //9525 EMU per px
				case "emu":
					return StartCRAWorker(v);

				default:
					return 0;
			}
		}

		/// <summary>
		/// This converts a style length to pixels at 96 per inch; a bare number counts as pixels.
		/// For example, "72pt" gives 72 * 96 / 72 = 96, and "2.54cm" gives 96.
		/// </summary>
		private long EmitCode(string s)
		{
			if (string.IsNullOrEmpty(s)) return 0;
			s = s.Trim();
			string unit = "px";
			string final = s;
			if (s.Length > 2)
			{
				if (char.IsDigit(s[s.Length - 1]) && char.IsDigit(s[s.Length - 2])) {}
				else 
				{
					unit = s.Substring(s.Length - 2);
					final = s.Substring(0, s.Length -2).Trim();
				}
			}
						
			if (!BaseType.TryParseNumber(final, CultureInfo.InvariantCulture, out double v))
				return 0;

			switch (unit)
			{
				case "cm":
					return StartCRAWorker(v/2.54 * 96);  //72pt per inch and PointPerPixel per inch
				case "mm":
					return StartCRAWorker(v/25.4*96);  //72pt per inch and PointPerPixel per inch
				case "in":
					return StartCRAWorker(v*96);  //72pt per inch and PointPerPixel per inch
				case "pt":
					return StartCRAWorker(v*96/72);  //72pt per inch and PointPerPixel per inch
				case "pc":
					return StartCRAWorker(v*12*96/72);  //72pt per inch and PointPerPixel per inch, Pica= 12pt
				case "px":
					return StartCRAWorker(v);

				default:
					return 0;
			}
		}

		/// <summary>
		/// Values outside the long range are clamped to its ends; values inside are truncated
		/// toward zero, e.g. 1.9 gives 1.
		/// </summary>
		private long StartCRAWorker(double r)
		{
			if (r < long.MinValue) return long.MinValue;
			if (r > long.MaxValue) return long.MaxValue;
			return checked((long)r);
		}

		/// <summary>
		/// This is the attribute that holds the image relationship id.
		/// </summary>
		private const string WithRelocation = "relid";

		private const string ManagedElementSpec2 = "LH";
		private const string ManagedElementNS = "CH";
		/// <summary>
		/// These keys are compared with the element identifiers returned by OpenIdSelector in the
		/// child loops.
		/// </summary>
		private const string StrokeElemNS = "urn:schemas-microsoft-com:vml:stroke";
		private const string ImageDataNS = "urn:schemas-microsoft-com:vml:imagedata";
		private const string FillNS = "urn:schemas-microsoft-com:vml:fill";
		private const string TextboxNS = "urn:schemas-microsoft-com:vml:textbox";
		private const string ClientDataNS = "urn:schemas-microsoft-com:office:excel:ClientData";
		private const string ShadowsNS = "urn:schemas-microsoft-com:vml:shadow";
		private const string LockAspectRatio = "urn:schemas-microsoft-com:office:office:lock";

		/// <summary>
		/// A value ending in "f" is taken as a raw integer, e.g. "100f" gives 100. Any other number
		/// is scaled by 65536 and clamped to the int range, e.g. "0.5" gives 32768. A missing,
		/// blank or unparsable value returns defValue.
		/// </summary>
		private int ClearForUpdate(string attribute, int defValue)
		{
			string val = reader.GetAttribute(attribute);
			if (string.IsNullOrEmpty(val)) return defValue;
			val = val.Trim();
			if (string.IsNullOrEmpty(val)) return defValue;

			if (val.EndsWith("f", StringComparison.Ordinal))
			{
				if (int.TryParse(val.Substring(0, val.Length -1), NumberStyles.Any, CultureInfo.InvariantCulture, out int ret))
					return ret;
				return defValue;
			}

			if (!BaseType.TryParseNumber(val, CultureInfo.InvariantCulture, out double d))
				return defValue;

			d *= 65536;
			if (d > int.MaxValue) return int.MaxValue;
			if (d < int.MinValue) return int.MinValue;
			return checked((int)d);
		}
	}

}
