using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Writes the DrawingML side of an xlsx package: the names and relationships of the image parts that drawings
	/// and pictures link to, the anchor markers of objects, and the color map names. The xlsx writer (TXlsxWriter)
	/// keeps one for the whole package; the chart writer (TXlsxChartWriter) and the shape geometry writer use it too.
	/// </summary>
	internal partial class TDrawingMLWriter
	{
		#region Fields
		private readonly TOpenXmlWriter FWriter;
		private readonly ExcelFile FXls;
		private readonly TWorkbook FWorkbook;
		private readonly TXlsxNamespaces FNames;

		/// <summary>
		/// Image parts linked from the part being written. A new part starts with an empty set (TestBsonNull).
		/// </summary>
		private readonly HashSet<string> FLinkedImages = new HashSet<string>(StringComparer.Ordinal);

		/// <summary>
		/// Number of the last picture given a part of its own (NewPictureName).
		/// </summary>
		private int FPictureCount;
		#endregion

		#region Constructor
		/// <summary>
		/// The writer, the workbook and its records are kept for the life of this object. The workbook may be
		/// null when only a theme is written.
		/// </summary>
		internal TDrawingMLWriter(TOpenXmlWriter writer, ExcelFile xls, TWorkbook workbook)
		{
			FWriter = writer;
			FXls = xls;
			FWorkbook = workbook;
			FNames = writer.QueryClause;
		}
		#endregion

		#region Parts
		/// <summary>
		/// Starts the state of a new part: the images linked so far belong to the part before.
		/// </summary>
		internal void TestBsonNull()
		{
			FLinkedImages.Clear();
		}

		/// <summary>
		/// Name of the drawing part of a sheet, for the sheet number given (1-based).
		/// </summary>
		internal static string HasWildcards(int drawingId)
		{
			return TOpenXmlWriter.TestOfTypeC(TXlsxNamespaces.OneCryptoKey + "drawing", drawingId);
		}

		/// <summary>
		/// Name of the drawing part that holds the shapes drawn over a chart (its userShapes), for the chart number given.
		/// </summary>
		internal static string FindWord2(int chartId)
		{
			return TOpenXmlWriter.TestOfTypeC(TXlsxNamespaces.OneCryptoKey + "chartDrawing", chartId);
		}
		#endregion

		#region Images
		/// <summary>
		/// Content type of an image kind. A kind with no content type of its own is stored as png.
		/// </summary>
		internal static string VisitImport(TXlsImgType imageType)
		{
			switch (imageType)
			{
				case TXlsImgType.Emf: return "image/x-emf";
				case TXlsImgType.Wmf: return "image/x-wmf";
				case TXlsImgType.Jpeg: return "image/jpeg";
				case TXlsImgType.Bmp: return "image/bmp";
				case TXlsImgType.Pict: return "image/pict";
				case TXlsImgType.Tiff: return "image/tiff";
				case TXlsImgType.Gif: return "image/gif";
				case TXlsImgType.Svg: return "image/svg+xml";
				default: return "image/png";
			}
		}

		/// <summary>
		/// File extension of an image content type, as VisitImport gives them.
		/// </summary>
		private static string ExtensionOf(string contentType)
		{
			switch (contentType)
			{
				case "image/x-emf": return "emf";
				case "image/x-wmf": return "wmf";
				case "image/jpeg": return "jpeg";
				case "image/bmp": return "bmp";
				case "image/pict": return "pict";
				case "image/tiff": return "tiff";
				case "image/gif": return "gif";
				case "image/svg+xml": return "svg";
				default: return "png";
			}
		}

		/// <summary>
		/// File name of the image with the given number: image3.png for the third image of content type image/png.
		/// </summary>
		internal static string Deactivate(string contentType, int imageIndex)
		{
			return "image" + imageIndex.ToString(CultureInfo.InvariantCulture) + "." + ExtensionOf(contentType);
		}

		/// <summary>
		/// Part name of a media file: the media folder beside the source part (for /xl/workbook.xml, /xl/media/),
		/// then the folder given (empty for none) and the file name.
		/// </summary>
		internal static string RunRedo(string sourcePart, string fileName, string folder)
		{
			int lastSlash = sourcePart.LastIndexOf('/');
			string baseFolder = lastSlash < 0 ? "/" : sourcePart.Substring(0, lastSlash + 1);
			string sub = String.IsNullOrEmpty(folder) ? String.Empty : folder.TrimEnd('/') + "/";
			return baseFolder + "media/" + sub + fileName;
		}

		/// <summary>
		/// Part name of the image with the given number in the workbook's image store (numbered from 1, as the
		/// xlsx writer writes them).
		/// </summary>
		internal static string LoadDefault(TOpenXmlWriter writer, string contentType, int imageIndex)
		{
			if (imageIndex <= 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
			return RunRedo(TXlsxNamespaces.Group.ToString(), Deactivate(contentType, imageIndex), String.Empty);
		}

		/// <summary>
		/// A part name for image bytes that are not in the workbook's image store: picture1.png, picture2.png, ...
		/// in the media folder, never one given before nor one the package holds already (the store's images are
		/// named image1, image2, ... and are written later).
		/// </summary>
		private string NewPictureName(TOpenXmlWriter writer, string contentType)
		{
			while (true)
			{
				FPictureCount++;
				string name = RunRedo(TXlsxNamespaces.Group.ToString(), "picture" + FPictureCount.ToString(CultureInfo.InvariantCulture) + "." + ExtensionOf(contentType), String.Empty);
				if (writer.TrackTraceEx(name) == name) return name;
			}
		}

		/// <summary>
		/// Links the part being written to an image. An image of the workbook's store (data null, imageIndex from 1)
		/// is written with the store; image bytes given here (data not null) are queued as a part of their own. When
		/// writeEmbed is true, the relationship id is written as the r:embed attribute of the current element.
		/// Returns the part name of the image.
		/// </summary>
		internal string IsHostInList(TOpenXmlWriter writer, string contentType, int imageIndex, byte[] data, bool writeEmbed)
		{
			string target = LinkImage(writer, contentType, imageIndex, data);
			if (writeEmbed) writer.HasIdentifier("embed", writer.q53a53fe1faab494c9548fd41dde614f5, target);
			return target;
		}

		/// <summary>
		/// Links the part being written to an image as IsHostInList does; when writeId is true the relationship id
		/// is written as the r:id attribute of the current element (as the sheet's background picture has it).
		/// </summary>
		internal string SetItemSource(TOpenXmlWriter writer, string contentType, int imageIndex, byte[] data, bool writeId)
		{
			string target = LinkImage(writer, contentType, imageIndex, data);
			if (writeId) writer.HasIdentifier("id", writer.q53a53fe1faab494c9548fd41dde614f5, target);
			return target;
		}

		private string LinkImage(TOpenXmlWriter writer, string contentType, int imageIndex, byte[] data)
		{
			string target;
			if (data == null) target = LoadDefault(writer, contentType, imageIndex);
			else
			{
				target = NewPictureName(writer, contentType);
				writer.EscapingQuotes(target, contentType, data);
			}
			if (FLinkedImages.Add(target)) writer.GetSpanSafe(target, Person.UriRouter, FNames.RedirectUri);
			return target;
		}
		#endregion

		#region Anchors
		/// <summary>
		/// Writes an anchor marker (from or to) in the namespace given (empty for the current prefix): column and
		/// row (0-based in the file, 1-based here) and the offsets inside them.
		/// </summary>
		internal void TestMySql65(string name, string ns, int row, int col, TDrawingCoordinate rowOffset, TDrawingCoordinate colOffset)
		{
			string oldNs = FWriter.Distribution;
			if (!String.IsNullOrEmpty(ns)) FWriter.Distribution = ns;
			try
			{
				FWriter.FindNextTool(name, false);
				FWriter.GenResult("col", (col - 1).ToString(CultureInfo.InvariantCulture), false);
				FWriter.GenResult("colOff", colOffset.Emu.ToString(CultureInfo.InvariantCulture), false);
				FWriter.GenResult("row", (row - 1).ToString(CultureInfo.InvariantCulture), false);
				FWriter.GenResult("rowOff", rowOffset.Emu.ToString(CultureInfo.InvariantCulture), false);
				FWriter.BothWays();
			}
			finally
			{
				FWriter.Distribution = oldNs;
			}
		}
		#endregion

		#region Theme
		/// <summary>
		/// Writes the theme manager part, the main part of the package an xls THEME record holds (it links to the
		/// theme part that UpdateContents(true) writes).
		/// </summary>
		internal void EmbedResources()
		{
			WriteThemeManager(FWriter, FNames);
		}

		/// <summary>
		/// Writes the theme of the workbook as a theme part: linked from the theme manager when themePackage is true
		/// (the package of an xls THEME record), from the workbook part otherwise (an xlsx file). A format scheme
		/// that was never read (a theme made here) is the one of the standard theme.
		/// </summary>
		internal void UpdateContents(bool themePackage)
		{
			TTheme theme = FWorkbook.Globals.ElementTypes.ForwardReader ?? new TTheme();
			string standardFormatScheme = null;
			TThemeRecord standard = null;
			if (TThemeRecord.ReadUnicode(TTheme.Version2007, out standard) && standard.ForwardReader != null && standard.ForwardReader.Elements != null)
			{
				standardFormatScheme = standard.ForwardReader.Elements.FormatSchemeXml;
			}
			WriteTheme(FWriter, FNames, theme, standardFormatScheme, themePackage);
		}
		#endregion

		#region Fills
		/// <summary>
		/// Writes the fill of a shape or chart element (inside its spPr): noFill, solidFill, gradFill, pattFill,
		/// grpFill or blipFill.
		/// </summary>
		internal void OnInlineString(TFillStyle fill, bool hasFill)
		{
			WriteFill(FWriter, fill, hasFill, WriteBlipFill);
		}

		private static readonly string[] RectAlignNames = { "tl", "t", "tr", "l", "ctr", "r", "bl", "b", "br" };

		/// <summary>
		/// A picture fill: the blip links to its image (an image of the workbook's store by its index, other image
		/// bytes as a part of their own), then the part of the image used and how it is stretched or tiled.
		/// </summary>
		private void WriteBlipFill(TBlipFill fill)
		{
			FWriter.FindNextTool("blipFill", false);
			FWriter.FormatList("dpi", fill.Dpi, 0);
			FWriter.ClassStart("rotWithShape", fill.RotateWithShape);
			FWriter.FindNextTool("blip", false);
			TBlip blip = fill.Blip;
			if (blip != null)
			{
				bool inStore = blip.BlipIndex > 0;
				if (inStore || blip.PictureData != null)
				{
					IsHostInList(FWriter, blip.ContentType, blip.BlipIndex, inStore ? null : blip.PictureData, true);
				}
			}
			FWriter.BothWays();
			if (fill.SourceRect.HasValue) WriteRelativeRect(FWriter, "srcRect", fill.SourceRect.Value);

			TBlipFillTile tile = fill.FillMode as TBlipFillTile;
			TBlipFillStretch stretch = fill.FillMode as TBlipFillStretch;
			if (tile != null)
			{
				FWriter.FindNextTool("tile", false);
				FWriter.CreateForm("tx", tile.OffsetX.Emu);
				FWriter.CreateForm("ty", tile.OffsetY.Emu);
				FWriter.WhatIWantToDo("sx", (int)Math.Round(tile.ScaleX * 100000));
				FWriter.WhatIWantToDo("sy", (int)Math.Round(tile.ScaleY * 100000));
				FWriter.LoadBindings("flip", tile.Flip.ToString().ToLowerInvariant());
				FWriter.LoadBindings("algn", RectAlignNames[(int)tile.Alignment]);
				FWriter.BothWays();
			}
			else
			{
				FWriter.FindNextTool("stretch", false);
				WriteRelativeRect(FWriter, "fillRect", stretch != null ? stretch.FillRect : new TDrawingRelativeRect(0, 0, 0, 0));
				FWriter.BothWays();
			}
			FWriter.BothWays();
		}
		#endregion

		#region Shape properties
		/// <summary>
		/// Writes the shape properties (spPr) of a chart element in the current namespace. The sheet is the one the
		/// chart is written for; a picture fill links its image from the part being written.
		/// </summary>
		internal void VaryByPolicies(TSheet sheet, TObjectProperties data)
		{
			WriteShapeProperties(null, data);
		}

		/// <summary>
		/// Writes the shape properties of a chart element as c15:spPr (the extension that data labels keep, as the
		/// leader lines of a label range).
		/// </summary>
		internal void FocusNode(TObjectProperties data)
		{
			WriteShapeProperties("c15", data);
		}

		private void WriteShapeProperties(string ns, TObjectProperties data)
		{
			if (data == null) return;
			string oldNs = FWriter.Distribution;
			if (!String.IsNullOrEmpty(ns)) FWriter.Distribution = ns;
			try
			{
				FWriter.FindNextTool("spPr", false);
			}
			finally
			{
				FWriter.Distribution = oldNs;
			}

			// The children are in the drawing namespace.
			FWriter.Distribution = "a";
			try
			{
				if (data.ShapeFill != null) OnInlineString(data.ShapeFill.FillStyle, data.ShapeFill.HasFill);
				if (data.ShapeBorder != null) WriteLine(data.ShapeBorder);
			}
			finally
			{
				FWriter.Distribution = oldNs;
			}
			FWriter.BothWays();
		}

		/// <summary>
		/// Writes the outline (ln) of a shape: width in EMU, cap, compound type and alignment, then its fill, dashing,
		/// join and arrow heads. A shape without a line gets a line with noFill.
		/// </summary>
		private void WriteLine(TShapeLine line)
		{
			TLineStyle style = line.LineStyle;
			FWriter.FindNextTool("ln", false);
			if (style != null)
			{
				if (style.Width.HasValue) FWriter.WhatIWantToDo("w", style.Width.Value);
				if (style.LineCap.HasValue) FWriter.LoadBindings("cap", CapName(style.LineCap.Value));
				if (style.CompoundLineType.HasValue) FWriter.LoadBindings("cmpd", CompoundName(style.CompoundLineType.Value));
				if (style.PenAlignment.HasValue) FWriter.LoadBindings("algn", style.PenAlignment.Value == TPenAlignment.Inset ? "in" : "ctr");
			}

			if (!line.HasLine) WriteFill(FWriter, null, false, WriteBlipFill);
			else if (style != null && style.Fill != null) WriteFill(FWriter, style.Fill, true, WriteBlipFill);

			if (style != null)
			{
				if (style.Dashing.HasValue)
				{
					FWriter.FindNextTool("prstDash", false);
					FWriter.LoadBindings("val", DashName(style.Dashing.Value));
					FWriter.BothWays();
				}
				if (style.Join.HasValue)
				{
					switch (style.Join.Value)
					{
						case TLineJoin.Round: FWriter.FindNextTool("round", false); break;
						case TLineJoin.Bevel: FWriter.FindNextTool("bevel", false); break;
						default:
							FWriter.FindNextTool("miter", false);
							if (style.MiterLim.HasValue) FWriter.WhatIWantToDo("lim", (int)Math.Round(style.MiterLim.Value * 100000));
							break;
					}
					FWriter.BothWays();
				}
				if (style.HeadArrow.HasValue) WriteArrow("headEnd", style.HeadArrow.Value);
				if (style.TailArrow.HasValue) WriteArrow("tailEnd", style.TailArrow.Value);
			}
			FWriter.BothWays();
		}

		private void WriteArrow(string name, TLineArrow arrow)
		{
			FWriter.FindNextTool(name, false);
			FWriter.LoadBindings("type", ArrowName(arrow.Style));
			FWriter.LoadBindings("w", SizeName((int)arrow.Width));
			FWriter.LoadBindings("len", SizeName((int)arrow.Len));
			FWriter.BothWays();
		}

		private static string CapName(TLineCap cap)
		{
			switch (cap)
			{
				case TLineCap.Round: return "rnd";
				case TLineCap.Square: return "sq";
				default: return "flat";
			}
		}

		private static string CompoundName(TCompoundLineType compound)
		{
			switch (compound)
			{
				case TCompoundLineType.Double: return "dbl";
				case TCompoundLineType.ThickThin: return "thickThin";
				case TCompoundLineType.ThinThick: return "thinThick";
				case TCompoundLineType.Triple: return "tri";
				default: return "sng";
			}
		}

		private static readonly string[] DashNames = { "solid", "sysDash", "sysDot", "sysDashDot", "sysDashDotDot", "dot", "dash", "lgDash", "dashDot", "lgDashDot", "lgDashDotDot" };

		private static string DashName(TLineDashing dashing)
		{
			int i = (int)dashing;
			return i >= 0 && i < DashNames.Length ? DashNames[i] : "solid";
		}

		private static string ArrowName(TArrowStyle style)
		{
			switch (style)
			{
				case TArrowStyle.Normal: return "triangle";
				case TArrowStyle.Stealth: return "stealth";
				case TArrowStyle.Diamond: return "diamond";
				case TArrowStyle.Oval: return "oval";
				case TArrowStyle.Open: return "arrow";
				default: return "none";
			}
		}

		/// <summary>Width or length of an arrow head (small, medium, large): sm, med, lg.</summary>
		private static string SizeName(int size)
		{
			switch (size)
			{
				case 0: return "sm";
				case 2: return "lg";
				default: return "med";
			}
		}
		#endregion

		#region Text bodies
		/// <summary>
		/// Writes a text body (a chart's rich text or text properties, txPr) as the element name given, in the
		/// current namespace: its body properties, its list styles (kept as their XML) and its paragraphs. When
		/// skipEmpty is true, a text body with nothing in it writes nothing.
		/// </summary>
		internal void AsSerialized(string name, TShapeTextBody content, bool skipEmpty)
		{
			if (skipEmpty && content.PerformCut()) return;
			FWriter.FindNextTool(name, false);
			string oldNs = FWriter.Distribution;
			FWriter.Distribution = "a";
			try
			{
				WriteBodyProperties(content.BodyProperties);
				if (!String.IsNullOrEmpty(content.ListStyleXml)) FWriter.ParseString(content.ListStyleXml);
				else
				{
					FWriter.FindNextTool("lstStyle", false);
					FWriter.BothWays();
				}

				TDrawingRichString text = content.Text;
				if (text == null || text.ParagraphCount == 0)
				{
					FWriter.FindNextTool("p", false);
					FWriter.BothWays();
				}
				else
				{
					for (int i = 0; i < text.ParagraphCount; i++) WriteParagraph(text.Paragraph(i));
				}
			}
			finally
			{
				FWriter.Distribution = oldNs;
			}
			FWriter.BothWays();
		}

		private static readonly string[] VertNames = { "horz", "vert", "vert270", "wordArtVert", "eaVert", "mongolianVert", "wordArtVertRtl" };
		private static readonly string[] AnchorNames = { "t", "ctr", "b" };

		/// <summary>
		/// Writes bodyPr: rotation (in 1/60000 degree), how the text runs (WordStart, in the order of the DrawingML
		/// values: horz, vert, vert270, wordArtVert, ...), margins in EMU, wrapping, anchor (anchorText 0..2 top,
		/// middle, bottom, 3..5 the same centered; else the vertical alignment of chart texts), overflow, upright and
		/// the fitting of the shape to its text.
		/// </summary>
		private void WriteBodyProperties(SeatAssignment body)
		{
			FWriter.FindNextTool("bodyPr", false);
			if (body != null)
			{
				if (body.BrokenBrowsers.HasValue) FWriter.WhatIWantToDo("rot", (int)Math.Round(body.BrokenBrowsers.Value * 60000));
				if (body.MatchRegex) FWriter.ClassStart("upright", true);
				if (body.WordStart > 0 && body.WordStart < VertNames.Length) FWriter.LoadBindings("vert", VertNames[body.WordStart]);
				if (body.LiteralInteger.HasValue) FWriter.LoadBindings("horzOverflow", body.LiteralInteger.Value == TTextHorzOverflow.Clip ? "clip" : "overflow");
				if (body.KeepUsername.HasValue) FWriter.LoadBindings("vertOverflow", VertOverflowName(body.KeepUsername.Value));
				if (!body.RouteValues) FWriter.LoadBindings("wrap", "none");
				if (body.DllImport.HasValue) FWriter.CreateForm("lIns", body.DllImport.Value.Emu);
				if (body.ThreadAgnostic.HasValue) FWriter.CreateForm("tIns", body.ThreadAgnostic.Value.Emu);
				if (body.Stderr.HasValue) FWriter.CreateForm("rIns", body.Stderr.Value.Emu);
				if (body.SshPassphrase.HasValue) FWriter.CreateForm("bIns", body.SshPassphrase.Value.Emu);
				if (body.AnchorText > 0)
				{
					FWriter.LoadBindings("anchor", AnchorNames[body.AnchorText % 3]);
					if (body.AnchorText >= 3) FWriter.ClassStart("anchorCtr", true);
				}
				else
				{
					switch (body.Health)
					{
						case TVFlxAlignment.center: FWriter.LoadBindings("anchor", "ctr"); break;
						case TVFlxAlignment.bottom: FWriter.LoadBindings("anchor", "b"); break;
						case TVFlxAlignment.justify: FWriter.LoadBindings("anchor", "just"); break;
						case TVFlxAlignment.distributed: FWriter.LoadBindings("anchor", "dist"); break;
					}
				}
				if (body.LastWriteDate)
				{
					FWriter.FindNextTool("spAutoFit", false);
					FWriter.BothWays();
				}
			}
			FWriter.BothWays();
		}

		private static string VertOverflowName(TTextVertOverflow overflow)
		{
			switch (overflow)
			{
				case TTextVertOverflow.Ellipsis: return "ellipsis";
				case TTextVertOverflow.Clip: return "clip";
				default: return "overflow";
			}
		}

		private static readonly string[] AlignNames = { "l", "ctr", "r", "just", "justLow", "dist", "thaiDist" };
		private static readonly string[] FontAlignNames = { "auto", "t", "ctr", "base", "b" };

		/// <summary>
		/// Writes a paragraph: its properties (margins, level, indent, alignment, tab size, direction, line breaking
		/// and the default run properties), its runs (text, line breaks and fields) and the properties of its end.
		/// A paragraph whose XML was kept as read is written back as it was; one with no properties takes shapeAlign, if given.
		/// </summary>
		private void WriteParagraph(TDrawingTextParagraph paragraph, TDrawingAlignment? shapeAlign = null)
		{
			if (!String.IsNullOrEmpty(paragraph.UnknownXml))
			{
				FWriter.ParseString(paragraph.UnknownXml);
				return;
			}

			FWriter.FindNextTool("p", false);
			TDrawingParagraphProperties props = paragraph.Properties;
			if (props.IsEmpty && shapeAlign.HasValue)
			{
				FWriter.FindNextTool("pPr", false);
				FWriter.LoadBindings("algn", AlignNames[(int)shapeAlign.Value]);
				FWriter.BothWays();
			}
			else if (!props.IsEmpty)
			{
				FWriter.FindNextTool("pPr", false);
				FWriter.FormatList("marL", props.MarL, TDrawingParagraphProperties.Empty.MarL);
				FWriter.FormatList("marR", props.MarR, 0);
				FWriter.FormatList("lvl", props.Lvl, 0);
				if (props.Indent.Emu != TDrawingParagraphProperties.Empty.Indent.Emu) FWriter.CreateForm("indent", props.Indent.Emu);
				if (props.Algn.HasValue && (int)props.Algn.Value < AlignNames.Length) FWriter.LoadBindings("algn", AlignNames[(int)props.Algn.Value]);
				if (props.DefTabSz.Emu != 0) FWriter.CreateForm("defTabSz", props.DefTabSz.Emu);
				if (props.Rtl.HasValue) FWriter.ClassStart("rtl", props.Rtl.Value);
				FWriter.RemoveByName("eaLnBrk", props.EaLnBrk, true);
				if (props.FontAlgn != TDrawingParagraphProperties.Empty.FontAlgn && (int)props.FontAlgn < FontAlignNames.Length) FWriter.LoadBindings("fontAlgn", FontAlignNames[(int)props.FontAlgn]);
				FWriter.RemoveByName("latinLnBrk", props.LatinLnBrk, TDrawingParagraphProperties.Empty.LatinLnBrk);
				FWriter.RemoveByName("hangingPunct", props.HangingPunct, false);
				if (props.HasDefaultTextRunProperties) WriteRunProperties("defRPr", props.DefaultTextRunProperties, true);
				FWriter.BothWays();
			}

			for (int i = 0; i < paragraph.TextRunCount; i++)
			{
				TDrawingTextRun run = paragraph.TextRun(i);
				if (run.IsBreak)
				{
					FWriter.FindNextTool("br", false);
					WriteRunProperties("rPr", run.TextProperties, false);
					FWriter.BothWays();
				}
				else if (run.IsFieldName)
				{
					FWriter.FindNextTool("fld", false);
					FWriter.LoadBindings("id", run.FieldId);
					FWriter.LoadBindings("type", run.FieldName);
					WriteRunProperties("rPr", run.TextProperties, false);
					FWriter.GenResult("t", run.Text ?? String.Empty, false);
					FWriter.BothWays();
				}
				else
				{
					FWriter.FindNextTool("r", false);
					WriteRunProperties("rPr", run.TextProperties, false);
					FWriter.GenResult("t", run.Text ?? String.Empty, false);
					FWriter.BothWays();
				}
			}

			WriteRunProperties("endParaRPr", paragraph.EndParagraphProperties, false);
			FWriter.BothWays();
		}

		private static readonly string[] UnderlineNames = { "none", "words", "sng", "dbl", "heavy", "dotted", "dottedHeavy", "dash", "dashHeavy", "dashLong", "dashLongHeavy", "dotDash", "dotDashHeavy", "dotDotDash", "dotDotDashHeavy", "wavy", "wavyHeavy", "wavyDbl" };
		private static readonly string[] StrikeNames = { "noStrike", "sngStrike", "dblStrike" };
		private static readonly string[] CapNames = { "none", "small", "all" };

		/// <summary>
		/// Writes the properties of a run (rPr, endParaRPr or defRPr): size in 1/100 pt, bold, italic, underline,
		/// strike, kerning, capitals, spacing, baseline (in 1/1000 percent), language; then the outline, fill,
		/// highlight, fonts and hyperlinks. Empty properties write nothing unless force is true.
		/// </summary>
		private void WriteRunProperties(string name, TDrawingTextProperties props, bool force)
		{
			if (props.IsEmpty && !force) return;
			FWriter.FindNextTool(name, false);
			TDrawingTextAttributes att = props.Attributes;
			if (att.Kumimoji.HasValue) FWriter.ClassStart("kumimoji", att.Kumimoji.Value);
			FWriter.LoadBindings("lang", att.Lang);
			FWriter.LoadBindings("altLang", att.AltLang);
			if (att.Size.HasValue) FWriter.WhatIWantToDo("sz", att.Size.Value);
			if (att.Bold.HasValue) FWriter.ClassStart("b", att.Bold.Value);
			if (att.Italic.HasValue) FWriter.ClassStart("i", att.Italic.Value);
			if (att.Underline.HasValue && (int)att.Underline.Value < UnderlineNames.Length) FWriter.LoadBindings("u", UnderlineNames[(int)att.Underline.Value]);
			if (att.Strike.HasValue && (int)att.Strike.Value < StrikeNames.Length) FWriter.LoadBindings("strike", StrikeNames[(int)att.Strike.Value]);
			if (att.Kern.HasValue) FWriter.WhatIWantToDo("kern", att.Kern.Value);
			if (att.Capitalization.HasValue && (int)att.Capitalization.Value < CapNames.Length) FWriter.LoadBindings("cap", CapNames[(int)att.Capitalization.Value]);
			if (att.Spacing.HasValue) FWriter.WhatIWantToDo("spc", att.Spacing.Value);
			if (att.NormalizeH.HasValue) FWriter.ClassStart("normalizeH", att.NormalizeH.Value);
			if (att.Baseline.HasValue) FWriter.WhatIWantToDo("baseline", (int)Math.Round(att.Baseline.Value * 1000));
			if (att.NoProof.HasValue) FWriter.ClassStart("noProof", att.NoProof.Value);
			if (att.Dirty.HasValue) FWriter.ClassStart("dirty", att.Dirty.Value);
			if (att.Err.HasValue) FWriter.ClassStart("err", att.Err.Value);
			if (att.SmartTagClean.HasValue) FWriter.ClassStart("smtClean", att.SmartTagClean.Value);
			if (att.SmartTagId.HasValue) FWriter.WhatIWantToDo("smtId", att.SmartTagId.Value);
			FWriter.LoadBindings("bmk", att.BookmarkLinkTarget);

			if (props.Line != null) WriteLine(new TShapeLine(true, props.Line));
			if (props.Fill != null) OnInlineString(props.Fill, true);
			if (props.Highlight.HasValue)
			{
				FWriter.FindNextTool("highlight", false);
				WriteColor(FWriter, props.Highlight.Value);
				FWriter.BothWays();
			}
			if (props.Latin.HasValue) WriteTextFont(FWriter, "latin", props.Latin.Value);
			if (props.EastAsian.HasValue) WriteTextFont(FWriter, "ea", props.EastAsian.Value);
			if (props.ComplexScript.HasValue) WriteTextFont(FWriter, "cs", props.ComplexScript.Value);
			if (props.Symbol.HasValue) WriteTextFont(FWriter, "sym", props.Symbol.Value);
			if (props.RightToLeft)
			{
				FWriter.FindNextTool("rtl", false);
				FWriter.BothWays();
			}
			FWriter.BothWays();
		}
		#endregion

		#region Objects
		/// <summary>
		/// True when an object of a sheet goes into the sheet's DrawingML drawing part. Objects the application makes
		/// itself (autofilter arrows) never do. On a chart sheet every other object does. Comments and the objects the
		/// legacy (VML) drawing part holds (form controls, ActiveX controls, OLE objects and camera pictures, those that
		/// TDrawing.UnsafeError counts) go there only in strict files, which have no legacy drawing part; all
		/// other shapes, pictures and charts do. An object without object data is a plain shape.
		/// </summary>
		internal static bool MaskAvg(TSheetType sheetType, TObjRecordData objData, TShapeOptionsRecord shape, bool strict)
		{
			if (shape == null) return false;
			if (objData == null) return true;
			if (objData.d5d79c7af514f44deb9a9951daadeb120) return false;
			if (sheetType == TSheetType.Chart) return true;

			TObjectType objectType = objData.of6dbfdf7e5f641c98426b87a702f2939;
			if (objectType == TObjectType.Comment || IsLegacyObject(objData, objectType)) return strict;
			return true;
		}

		private static bool IsLegacyObject(TObjRecordData objData, TObjectType objectType)
		{
			switch (objectType)
			{
				case TObjectType.CheckBox:
				case TObjectType.Button:
				case TObjectType.DialogBox:
				case TObjectType.EditBox:
				case TObjectType.OptionButton:
				case TObjectType.GroupBox:
				case TObjectType.ComboBox:
				case TObjectType.ListBox:
				case TObjectType.Label:
				case TObjectType.Spinner:
				case TObjectType.ScrollBar:
					return true;
				case TObjectType.Picture:
					return objData.c97799bc5ebe0439fb0944c1600442139 || objData.ha74ae766e2bf4917b369fa644a939ce5 || objData.x7b70e25e7c0c47e7bc4113c2cbcc5a7e;
				default:
					return false;
			}
		}
		#endregion

		#region Color map
		/// <summary>
		/// Name of a theme color in a color map (clrMap, clrMapOverride): lt1, dk1, lt2, dk2, accent1..6, hlink, folHlink.
		/// </summary>
		internal static string DoAssert(TPrimaryThemeColor color)
		{
			switch (color)
			{
				case TPrimaryThemeColor.Background1: return "lt1";
				case TPrimaryThemeColor.Foreground1: return "dk1";
				case TPrimaryThemeColor.Background2: return "lt2";
				case TPrimaryThemeColor.Foreground2: return "dk2";
				case TPrimaryThemeColor.Accent1: return "accent1";
				case TPrimaryThemeColor.Accent2: return "accent2";
				case TPrimaryThemeColor.Accent3: return "accent3";
				case TPrimaryThemeColor.Accent4: return "accent4";
				case TPrimaryThemeColor.Accent5: return "accent5";
				case TPrimaryThemeColor.Accent6: return "accent6";
				case TPrimaryThemeColor.HyperLink: return "hlink";
				case TPrimaryThemeColor.FollowedHyperLink: return "folHlink";
			}
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return null;
		}
		#endregion
	}
}
