using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TDrawingMLWriter
	{
		#region Queued parts
		/// <summary>
		/// A chart found while a drawing part was written: its part is written after the sheets (SkipAssembly).
		/// </summary>
		private sealed class QueuedChart
		{
			internal TXlsxChartSpace Chart;
			internal MINMAXINFO Sheet;
			internal int Number;
		}

		/// <summary>
		/// The shapes drawn over a chart, found while the chart was written: their part is written last (AddWhitespace).
		/// </summary>
		private sealed class QueuedUserShapes
		{
			internal SparkleBackend Shapes;
			internal TSheet Sheet;
			internal int Number;
		}

		private readonly List<QueuedChart> FCharts = new List<QueuedChart>();
		private readonly List<QueuedUserShapes> FUserShapes = new List<QueuedUserShapes>();

		/// <summary>
		/// Number of the last chart part given (/xl/charts/chart1.xml, chart2.xml, ... across the workbook).
		/// </summary>
		private int FChartCount;

		private const string ChartContentType = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";
		private const string ChartShapesContentType = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";
		private const string ChartUri = "http://schemas.openxmlformats.org/drawingml/2006/chart";

		private static string ChartPartName(int chartId)
		{
			return TOpenXmlWriter.TestOfTypeC("/xl/charts/chart", chartId);
		}
		#endregion

		#region Sheet drawing
		/// <summary>
		/// Writes the DrawingML drawing part of a sheet (HasWildcards(sheetNumber), linked from the sheet part given):
		/// on a chart sheet the sheet's chart over the whole page, on other sheets each object that goes into the
		/// drawing part (MaskAvg) in its cell anchor: pictures linked to the workbook's images, charts as frames whose
		/// chart parts are written later (SkipAssembly), and shapes with their geometry, fill, line and text.
		/// </summary>
		internal void ParseValue(TSheet sheet, int sheetNumber, string sheetPart)
		{
			string drawingPart = HasWildcards(sheetNumber);
			FWriter.ExistsAsync(drawingPart, "application/vnd.openxmlformats-officedocument.drawing+xml");
			FWriter.Keypad2(sheetPart, FNames.PreviousPoint);
			FWriter.AsDirectInsert("wsDr", "xdr", FNames.HeightTree);
			FWriter.CreateProperty("xmlns", "a", null, FNames.PingByte);
			FWriter.CreateProperty("xmlns", "r", null, FNames.ObjectDef);
			FWriter.CreateProperty("xmlns", "c", null, FNames.Reserved);

			string oldNs = FWriter.Distribution;
			FWriter.Distribution = "xdr";
			try
			{
				MINMAXINFO chartHost = new MINMAXINFO();
				chartHost.Sheet = sheet;
				chartHost.SheetIndex = sheetNumber - 1;

				TChartSheet ownChart = sheet as TChartSheet;
				if (ownChart != null)
				{
					TXlsxChartSpace chart = ChartOf(ownChart);
					if (chart != null) WriteChartSheetAnchor(chart, chartHost);
				}
				else
				{
					WriteObjects(sheet, chartHost);
				}
			}
			finally
			{
				FWriter.Distribution = oldNs;
			}
			FWriter.GetLocals();
		}

		/// <summary>
		/// The xlsx chart of a chart sheet or of an embedded chart; null for a chart read from an xls file, which has
		/// no xlsx chart to write. An object placed on the chart from code (AddImage, AddAutoShape) is in the chart's
		/// drawing only: it is given its place among the shapes drawn over the chart (its anchor in 1/4000 of the
		/// chart), from which the chart's userShapes part is written and which XlsxChart.ObjectCount counts.
		/// </summary>
		internal static TXlsxChartSpace ChartOf(TSheet chart)
		{
			if (chart == null || chart.TokenMissing == null) return null;
			TXlsxChartSpace result = chart.TokenMissing.EndAbortCopy();
			TDrawing objects = chart.NonceLock;
			if (result == null || objects == null) return result;
			for (int i = result.TargetDrawings == null ? 0 : result.TargetDrawings.Count; i < objects.ObjectCount; i++)
			{
				TClientAnchor at = objects.WriteValue(i, null);
				if (result.TargetDrawings == null) result.TargetDrawings = new SparkleBackend();
				result.TargetDrawings.Add(new SparkleGitBin { BlackListingConfig = at.Col1 / 4000.0, ConnectLivePlayer = at.Row1 / 4000.0, InitialAutonomy = at.Col2 / 4000.0, BaseMetro = at.Row2 / 4000.0, ExtDir = objects.RefType.Payment });
			}
			return result;
		}

		private void WriteChartSheetAnchor(TXlsxChartSpace chart, MINMAXINFO sheet)
		{
			FWriter.FindNextTool("absoluteAnchor", false);
			FWriter.FindNextTool("pos", false);
			FWriter.WhatIWantToDo("x", 0);
			FWriter.WhatIWantToDo("y", 0);
			FWriter.BothWays();
			FWriter.FindNextTool("ext", false);
			// The size of a chart sheet's frame is that of the page; the application lays the chart out anew.
			FWriter.CreateForm("cx", TDrawingCoordinate.FromInches(9.5).Emu);
			FWriter.CreateForm("cy", TDrawingCoordinate.FromInches(6.5).Emu);
			FWriter.BothWays();
			WriteChartFrame(chart, sheet, 2, "Chart 1");
			WriteClientData(true, true);
			FWriter.BothWays();
		}

		private void WriteObjects(TSheet sheet, MINMAXINFO chartHost)
		{
			TDrawing objects = sheet.NonceLock;
			if (objects == null) return;
			IRowColSize sizes = new ExtensionBase(FXls.HeightCorrection, FXls.WidthCorrection, FXls.ScreenScaling, sheet);
			bool strict = FNames.ReferenceRef;

			// Shape ids start at 2 (1 is the drawing itself) and go on through the shapes inside groups.
			int shapeId = 1;
			for (int i = 0; i < objects.z1a3203751b0e4209ab5c2426a3502de9; i++)
			{
				TShapeOptionsRecord shape = objects.Switches(i);
				TObjRecordData objData = shape == null ? null : shape.ToRegex();
				if (!MaskAvg(sheet.ybd5d52be74d44e0a9df1657eb8501f85, objData, shape, strict)) continue;

				TShapeProperties props = objects.ParseBlockItem(FXls, null, i, null, true, StackFrameNode.SchemeField);
				// A group's own properties carry no anchor: its frame, the first child, holds it.
				TClientAnchor anchor = props.Anchor == null && props.ChildrenCount > 0 ? objects.WriteValue(i, null).Inc() : props.Anchor;
				if (anchor == null) continue;

				TObjectType objectType = objData == null ? props.ObjectType : objData.of6dbfdf7e5f641c98426b87a702f2939;
				TXlsxChartSpace chart = objectType == TObjectType.Chart ? ChartOf(objData.RenderChildren()) : null;
				if (objectType == TObjectType.Chart && chart == null) continue;

				FWriter.FindNextTool("twoCellAnchor", false);
				switch (anchor.AnchorType)
				{
					case TFlxAnchorType.MoveAndDontResize: FWriter.LoadBindings("editAs", "oneCell"); break;
					case TFlxAnchorType.DontMoveAndDontResize: FWriter.LoadBindings("editAs", "absolute"); break;
				}
				TestMySql65("from", "", anchor.Row1, anchor.Col1, TDrawingCoordinate.FromPixels(anchor.Dy1Pix(sizes)), TDrawingCoordinate.FromPixels(anchor.Dx1Pix(sizes)));
				TestMySql65("to", "", anchor.Row2, anchor.Col2, TDrawingCoordinate.FromPixels(anchor.Dy2Pix(sizes)), TDrawingCoordinate.FromPixels(anchor.Dx2Pix(sizes)));

				shapeId++;
				if (chart != null) WriteChartFrame(chart, chartHost, shapeId, ShapeName(props, "Chart", shapeId));
				else if (props.ChildrenCount > 0)
				{
					double height = 0, width = 0;
					anchor.CalcImageCoords(ref height, ref width, sizes);
					WriteGroup(props, ref shapeId, new long[] { 0, 0, TDrawingCoordinate.FromPixels(width).Emu, TDrawingCoordinate.FromPixels(height).Emu }, objects, chartHost);
				}
				else if (objectType == TObjectType.Picture && shape.GetValue2(TShapeOption.pib) > 0)
					WritePicture(props, shapeId, VisitImport(shape.FromUInt32(TShapeOption.pib)), shape.GetValue2(TShapeOption.pib), null, shape.FiltersGoHere.ChunkUpper?.PictureData);
				else WriteShape(props, shapeId, null);

				WriteClientData(props.Print, props.IsLocked);
				FWriter.BothWays();
			}
		}

		/// <summary>
		/// A group (grpSp) at the place given ({x, y, cx, cy} in EMU): its children are laid out in a space of the
		/// group's size, each at the fractions of it that its child anchor gives; a chart among them is a graphic frame
		/// whose chart is looked up in the sheet's objects by its path.
		/// </summary>
		private void WriteGroup(TShapeProperties group, ref int shapeId, long[] xfrm, TDrawing objects, MINMAXINFO chartHost)
		{
			FWriter.FindNextTool("grpSp", false);
			FWriter.FindNextTool("nvGrpSpPr", false);
			WriteNonVisual("cNvGrpSpPr", ShapeName(group, "Group", shapeId), shapeId, group);
			FWriter.BothWays();

			FWriter.FindNextTool("grpSpPr", false);
			string oldNs = FWriter.Distribution;
			FWriter.Distribution = "a";
			try
			{
				// The group's rotation and flips are on its frame (its first child), where the renderers read them.
				TShapeProperties frame = group.ChildrenCount > 0 && group.Children(1) != null && group.Children(1).ShapeType == TShapeType.NotPrimitive ? group.Children(1) : group;
				WriteXfrm(frame, xfrm, true);
			}
			finally
			{
				FWriter.Distribution = oldNs;
			}
			FWriter.BothWays();

			long cx = xfrm[2], cy = xfrm[3];
			for (int i = 1; i <= group.ChildrenCount; i++)
			{
				TShapeProperties child = group.Children(i);
				// The first child of a group is its frame (the group's own record), no shape to write.
				if (child == null || (i == 1 && child.ShapeType == TShapeType.NotPrimitive)) continue;
				TChildAnchor at = child.CurrentLayout ?? child.Anchor?.ChildAnchor;
				long[] childXfrm = at == null ? new long[] { 0, 0, cx, cy } : new long[]
				{
					(long)Math.Round(at.Dx1 * cx), (long)Math.Round(at.Dy1 * cy),
					(long)Math.Round((at.Dx2 - at.Dx1) * cx), (long)Math.Round((at.Dy2 - at.Dy1) * cy)
				};

				shapeId++;
				// The picture's image in the workbook's store, from the child's own shape options, as WriteObjects links it.
				int blipIndex = child.ObjectType != TObjectType.Picture ? 0 : TDrawingObjectPath.FindMembers(objects.RefType, 0, child.ObjectPathAbsolute).GetListRoot<TShapeOptionsRecord>().GetValue2(TShapeOption.pib);
				TXlsxChartSpace chart = child.ObjectType == TObjectType.Chart ? ChartOf(objects.MatchNumber(0, child.ObjectPathAbsolute)) : null;
				if (chart != null) WriteChartFrame(chart, chartHost, shapeId, ShapeName(child, "Chart", shapeId), childXfrm);
				else if (child.ChildrenCount > 0) WriteGroup(child, ref shapeId, childXfrm, objects, chartHost);
				else if (child.ObjectType == TObjectType.Picture && blipIndex > 0) WritePicture(child, shapeId, VisitImport(StoreImageType(blipIndex)), blipIndex, childXfrm, null);
				else WriteShape(child, shapeId, childXfrm);
			}
			FWriter.BothWays();
		}

		/// <summary>
		/// The kind of the picture with the given number in the workbook's image store, as TShapeOptionsRecord.FromUInt32 gives
		/// it: png for a picture that shows a range of cells.
		/// </summary>
		private TXlsImgType StoreImageType(int blipIndex)
		{
			TPictureStoreRecord images = FWorkbook.Globals.e002edfd72e3d4789b6c204c8369496e9.o25e30188b1bf4bb58e6893d9d46e4f2d;
			if (images == null) return TXlsImgType.Unknown;
			for (int i = 0; i < images.rbe082e2e74f8485a939a1a3749d33754; i++)
			{
				TBseRecord image = images.CommandCaches[i] as TBseRecord;
				if (image == null || image.ProjectionRole != blipIndex) continue;
				if (image.ForKeywordRole != null && image.ForKeywordRole.HasValidAddress()) return TXlsImgType.Png;
				return image.AssertNotNull();
			}
			return TXlsImgType.Unknown;
		}

		/// <summary>
		/// a:xfrm: the rotation and flips of the shape, its offset and size in EMU, and for a group the space its children use
		/// (chOff, chExt), which is the group's own size from 0.
		/// </summary>
		private void WriteXfrm(TShapeProperties props, long[] xfrm, bool group)
		{
			double rot = props.ShapeOptions == null ? 0 : props.ShapeOptions.As1616(TShapeOption.Rotation, 0);
			if (xfrm == null && !props.FlipH && !props.FlipV && rot == 0) return;
			FWriter.FindNextTool("xfrm", false);
			// Under one flip the shape options turn the shape the other way than DrawingML's rot (see the reader's ReadTransform).
			if (props.FlipH ^ props.FlipV) rot = -rot;
			rot = ((rot % 360) + 360) % 360;
			if (rot != 0) FWriter.WhatIWantToDo("rot", (int)Math.Round(rot * 60000));
			FWriter.RemoveByName("flipH", props.FlipH, false);
			FWriter.RemoveByName("flipV", props.FlipV, false);
			if (xfrm != null)
			{
				WritePoint("off", "x", "y", xfrm[0], xfrm[1]);
				WritePoint("ext", "cx", "cy", xfrm[2], xfrm[3]);
				if (group)
				{
					WritePoint("chOff", "x", "y", 0, 0);
					WritePoint("chExt", "cx", "cy", xfrm[2], xfrm[3]);
				}
			}
			FWriter.BothWays();
		}

		private void WritePoint(string name, string xName, string yName, long x, long y)
		{
			FWriter.FindNextTool(name, false);
			FWriter.CreateForm(xName, x);
			FWriter.CreateForm(yName, y);
			FWriter.BothWays();
		}

		private static string ShapeName(TShapeProperties props, string kind, int shapeId)
		{
			if (!String.IsNullOrEmpty(props.ShapeName)) return props.ShapeName;
			return kind + " " + (shapeId - 1).ToString(CultureInfo.InvariantCulture);
		}

		private void WriteClientData(bool print, bool locked)
		{
			FWriter.FindNextTool("clientData", false);
			FWriter.RemoveByName("fLocksWithSheet", locked, true);
			FWriter.RemoveByName("fPrintsWithSheet", print, true);
			FWriter.BothWays();
		}

		/// <summary>
		/// The non-visual properties every drawing object starts with: id, name, alternate text and hidden.
		/// </summary>
		private void WriteNonVisual(string element, string name, int shapeId, TShapeProperties props)
		{
			FWriter.FindNextTool("cNvPr", false);
			FWriter.WhatIWantToDo("id", shapeId);
			FWriter.XMLBody("name", name, false);
			if (props != null)
			{
				string descr = props.GetAlternateText();
				if (!String.IsNullOrEmpty(descr)) FWriter.LoadBindings("descr", descr);
				FWriter.RemoveByName("hidden", !props.Visible, false);
			}
			FWriter.BothWays();
			FWriter.FindNextTool(element, false);
			if (props != null && element == "cNvSpPr") FWriter.RemoveByName("txBox", props.ObjectType == TObjectType.Text, false);
			FWriter.BothWays();
		}

		/// <summary>
		/// A graphic frame showing a chart: the chart part gets the next chart number and is linked from the drawing
		/// part now; it is written with the other charts by SkipAssembly. Its place ({x, y, cx, cy} in EMU) counts only
		/// inside a group: an anchor's frame fills the anchor.
		/// </summary>
		private void WriteChartFrame(TXlsxChartSpace chart, MINMAXINFO sheet, int shapeId, string name, long[] xfrm = null)
		{
			FChartCount++;
			string chartPart = ChartPartName(FChartCount);
			FWriter.GetSpanSafe(chartPart, Person.UriRouter, FNames.LaunchCount);
			QueuedChart queued = new QueuedChart();
			queued.Chart = chart;
			queued.Sheet = sheet;
			queued.Number = FChartCount;
			FCharts.Add(queued);

			FWriter.FindNextTool("graphicFrame", false);
			FWriter.FindNextTool("nvGraphicFramePr", false);
			WriteNonVisual("cNvGraphicFramePr", name, shapeId, null);
			FWriter.BothWays();
			FWriter.FindNextTool("xfrm", false);
			FWriter.CachedValues("off", "a", false);
			FWriter.CreateForm("x", xfrm == null ? 0 : xfrm[0]);
			FWriter.CreateForm("y", xfrm == null ? 0 : xfrm[1]);
			FWriter.BothWays();
			FWriter.CachedValues("ext", "a", false);
			FWriter.CreateForm("cx", xfrm == null ? 0 : xfrm[2]);
			FWriter.CreateForm("cy", xfrm == null ? 0 : xfrm[3]);
			FWriter.BothWays();
			FWriter.BothWays();
			FWriter.CachedValues("graphic", "a", false);
			FWriter.CachedValues("graphicData", "a", false);
			FWriter.LoadBindings("uri", ChartUri);
			FWriter.CachedValues("chart", "c", false);
			FWriter.HasIdentifier("id", FWriter.q53a53fe1faab494c9548fd41dde614f5, chartPart);
			FWriter.BothWays();
			FWriter.BothWays();
			FWriter.BothWays();
			FWriter.BothWays();
		}

		/// <summary>
		/// A picture of the workbook's image store (the blip index of option pib), stretched over its anchor; svg, when
		/// not null, is its svg version (asvg:svgBlip in the blip's extensions, as the reader takes it).
		/// </summary>
		private void WritePicture(TShapeProperties props, int shapeId, string contentType, int blipIndex, long[] xfrm, byte[] svg)
		{
			FWriter.FindNextTool("pic", false);
			FWriter.FindNextTool("nvPicPr", false);
			WriteNonVisual("cNvPicPr", ShapeName(props, "Picture", shapeId), shapeId, props);
			FWriter.BothWays();

			FWriter.FindNextTool("blipFill", false);
			FWriter.CachedValues("blip", "a", false);
			IsHostInList(FWriter, contentType, blipIndex, null, true);
			if (svg != null)
			{
				FWriter.CachedValues("extLst", "a", false);
				FWriter.CachedValues("ext", "a", false);
				FWriter.LoadBindings("uri", SetReader.NumLdloc);
				FWriter.Bootstrap("svgBlip", "asvg", false, SetReader.OwnerTree);
				IsHostInList(FWriter, "image/svg+xml", 0, svg, true);
				FWriter.BothWays();
				FWriter.BothWays();
				FWriter.BothWays();
			}
			FWriter.BothWays();
			FWriter.CachedValues("stretch", "a", false);
			FWriter.CachedValues("fillRect", "a", false);
			FWriter.BothWays();
			FWriter.BothWays();
			FWriter.BothWays();

			WriteSpPr(props, "rect", xfrm);
			FWriter.BothWays();
		}

		/// <summary>
		/// A shape: its geometry (a preset or a custom one), fill, line and text.
		/// </summary>
		private void WriteShape(TShapeProperties props, int shapeId, long[] xfrm)
		{
			FWriter.FindNextTool("sp", false);
			FWriter.FindNextTool("nvSpPr", false);
			WriteNonVisual("cNvSpPr", ShapeName(props, "Shape", shapeId), shapeId, props);
			FWriter.BothWays();

			WriteSpPr(props, null, xfrm);

			if (props.Text != null && props.Text.ParagraphCount > 0)
			{
				FWriter.FindNextTool("txBody", false);
				string oldNs = FWriter.Distribution;
				FWriter.Distribution = "a";
				try
				{
					// The text's place, from the text object's flags (as xls keeps them: bits 1-3 horizontal, 4-6 vertical
					// alignment, 2 centre, 3 right or bottom, 4 justify, 7 distributed) and rotation (1 stacked, 2 up, 3 down).
					int h = (props.TextFlags >> 1) & 7, v = (props.TextFlags >> 4) & 7;
					FWriter.FindNextTool("bodyPr", false);
					if (props.TextRotation > 0 && props.TextRotation < 4) FWriter.LoadBindings("vert", new string[] { null, "wordArtVert", "vert270", "vert" }[props.TextRotation]);
					TShapeOption[] insets = { TShapeOption.dxTextLeft, TShapeOption.dyTextTop, TShapeOption.dxTextRight, TShapeOption.dyTextBottom };
					for (int i = 0; i < insets.Length; i++)
						if (props.ShapeOptions != null && props.ShapeOptions.AsSignedLong(insets[i], -1) >= 0) FWriter.WhatIWantToDo(new string[] { "lIns", "tIns", "rIns", "bIns" }[i], (int)props.ShapeOptions.AsSignedLong(insets[i], 0));
					if (v == 2 || v == 3 || v == 4 || v == 7) FWriter.LoadBindings("anchor", v == 2 ? "ctr" : v == 3 ? "b" : v == 4 ? "just" : "dist");
					FWriter.BothWays();
					FWriter.FindNextTool("lstStyle", false);
					FWriter.BothWays();
					TDrawingAlignment? algn = h == 2 ? TDrawingAlignment.Center : h == 3 ? TDrawingAlignment.Right : h == 4 ? TDrawingAlignment.Justified : h == 7 ? TDrawingAlignment.Distributed : (TDrawingAlignment?)null;
					for (int i = 0; i < props.Text.ParagraphCount; i++) WriteParagraph(props.Text.Paragraph(i), algn);
				}
				finally
				{
					FWriter.Distribution = oldNs;
				}
				FWriter.BothWays();
			}
			FWriter.BothWays();
		}

		/// <summary>
		/// The shape properties of a sheet object (xdr:spPr): its place inside a group (xfrm, null for none) and flips, the geometry (the preset given, else the shape's
		/// own preset or custom geometry, a rectangle when it has none), its fill and its line.
		/// </summary>
		private void WriteSpPr(TShapeProperties props, string preset, long[] xfrm)
		{
			FWriter.FindNextTool("spPr", false);
			string oldNs = FWriter.Distribution;
			FWriter.Distribution = "a";
			try
			{
				WriteXfrm(props, xfrm, false);

				TShapeGeometry geometry = props.Geometry;
				if (preset == null && geometry != null && String.IsNullOrEmpty(geometry.PresetName))
				{
					FWriter.FindNextTool("custGeom", false);
					WordBoundary1(geometry);
					FWriter.BothWays();
				}
				else
				{
					if (preset == null && geometry == null && !KeyProcessor.NestedClass.TryGetValue(props.ShapeType, out preset)) preset = "rect";
					if (preset == null) preset = geometry.PresetName;
					FWriter.FindNextTool("prstGeom", false);
					FWriter.LoadBindings("prst", preset);
					if (geometry != null && geometry.PresetName == preset && geometry.AnalyzedEvent.Count > 0) WriteGuides("avLst", geometry.AnalyzedEvent); // the adjust values it is drawn with
					else
					{
						FWriter.FindNextTool("avLst", false);
						FWriter.BothWays();
					}
					FWriter.BothWays();
				}

				if (props.ShapeFill != null) OnInlineString(props.ShapeFill.FillStyle, props.ShapeFill.HasFill);
				if (props.ShapeLine != null) WriteLine(props.ShapeLine);
			}
			finally
			{
				FWriter.Distribution = oldNs;
			}
			FWriter.BothWays();
		}
		#endregion

		#region Charts
		/// <summary>
		/// Writes the chart parts that the drawing parts linked (ParseValue), in their order, through the chart writer
		/// (TXlsxChartWriter); a chart with shapes drawn over it links its chart drawing part, written by AddWhitespace.
		/// </summary>
		internal void SkipAssembly(TXlsxWriter spec)
		{
			foreach (QueuedChart queued in FCharts)
			{
				FWriter.ExistsAsync(ChartPartName(queued.Number), ChartContentType);
				TestBsonNull();
				// The printer settings of a chart get a part of their own, numbered after every sheet's
				// (printerSettingsN.bin, N the sheet number), so that no two parts share a name.
				int printerSettingsId = checked(FXls.SheetCount + queued.Number);
				TXlsxChartWriter writer = new TXlsxChartWriter(FWriter, FXls, spec, this, queued.Sheet);
				writer.OpenFolder(queued.Chart, queued.Number, printerSettingsId);

				TSheetPageSetup setup = queued.Chart.ac39bf00519da4bef8c7374dc6feac815;
				if (setup != null && setup.InXmlCloseTag != null)
				{
					string printerSettings = "/xl/printerSettings/printerSettings" + printerSettingsId.ToString(CultureInfo.InvariantCulture) + ".bin";
					FWriter.UnRead(printerSettings, "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings", RecordBytes(setup.InXmlCloseTag), 2);
					FWriter.FindFnFor(ChartPartName(queued.Number), printerSettings, Person.UriRouter, FNames.EdgeStatus);
				}

				SparkleBackend userShapes = queued.Chart.p0c332ef182ab4972b7061aa207b8e855;
				if (userShapes != null && userShapes.Count > 0)
				{
					QueuedUserShapes shapes = new QueuedUserShapes();
					shapes.Shapes = userShapes;
					shapes.Sheet = queued.Sheet.Sheet;
					shapes.Number = queued.Number;
					FUserShapes.Add(shapes);
				}
			}
			FCharts.Clear();
		}

		/// <summary>
		/// The bytes of a record with its continuations, as the sheet writer writes a printer settings part.
		/// </summary>
		private static byte[] RecordBytes(WriteOperation record)
		{
			if (record.NextContinue == null) return record.RecordData;
			List<byte> result = new List<byte>(record.RecordData);
			for (TContinueRecord part = record.NextContinue; part != null; part = part.NextContinue) result.AddRange(part.RecordData);
			return result.ToArray();
		}

		/// <summary>
		/// Writes the chart drawing parts (FindWord2) of the charts that have shapes drawn over them: each shape in a
		/// relative anchor (from and to as fractions of the chart) or an absolute one (from, and the size in EMU).
		/// </summary>
		internal void AddWhitespace()
		{
			foreach (QueuedUserShapes queued in FUserShapes)
			{
				FWriter.ExistsAsync(FindWord2(queued.Number), ChartShapesContentType);
				TestBsonNull();
				FWriter.AsDirectInsert("userShapes", "c", FNames.Reserved);
				FWriter.CreateProperty("xmlns", "a", null, FNames.PingByte);
				FWriter.CreateProperty("xmlns", "r", null, FNames.ObjectDef);
				FWriter.CreateProperty("xmlns", "cdr", null, FNames.ExecutionCount);
				string oldNs = FWriter.Distribution;
				FWriter.Distribution = "cdr";
				try
				{
					int shapeId = 2;
					foreach (SparkleGitBin anchor in queued.Shapes)
					{
						WriteUserShape(queued.Sheet, anchor, shapeId);
						shapeId++;
					}
				}
				finally
				{
					FWriter.Distribution = oldNs;
				}
				FWriter.GetLocals();
			}
			FUserShapes.Clear();
		}

		private void WriteUserShape(TSheet sheet, SparkleGitBin anchor, int shapeId)
		{
			FWriter.FindNextTool(anchor.Resume ? "absSizeAnchor" : "relSizeAnchor", false);
			WriteUserShapePoint("from", "x", "y", anchor.BlackListingConfig, anchor.ConnectLivePlayer);
			if (anchor.Resume)
			{
				FWriter.FindNextTool("ext", false);
				FWriter.CreateForm("cx", (long)Math.Round(anchor.ScanCamHandler));
				FWriter.CreateForm("cy", (long)Math.Round(anchor.Probation));
				FWriter.BothWays();
			}
			else WriteUserShapePoint("to", "x", "y", anchor.InitialAutonomy, anchor.BaseMetro);

			TShapeProperties props = null;
			TContainerRecord shape = anchor.ExtDir != null && shapeId - 1 < anchor.ExtDir.CommandCaches.Count ? anchor.ExtDir.CommandCaches[shapeId - 1] as TContainerRecord : null;
			if (shape != null && sheet != null && sheet.NonceLock != null)
				props = sheet.NonceLock.ParseBlockItem(FXls, shape, -1, null, true, StackFrameNode.SchemeField);
			if (props == null)
			{
				props = new TShapeProperties();
				props.Visible = true;
			}
			// The picture's image in the workbook's store, as a sheet drawing links it (the pib of the shape
			// properties numbers the pictures, and two pictures of the same bytes share one image).
			TShapeOptionsRecord options = shape == null ? null : shape.GetListRoot<TShapeOptionsRecord>();
			int blipIndex = options == null ? 0 : options.GetValue2(TShapeOption.pib);
			if (props.ObjectType == TObjectType.Picture && blipIndex > 0) WritePicture(props, shapeId, VisitImport(StoreImageType(blipIndex)), blipIndex, null, null);
			else WriteShape(props, shapeId, null);
			FWriter.BothWays();
		}

		private void WriteUserShapePoint(string name, string xName, string yName, double x, double y)
		{
			FWriter.FindNextTool(name, false);
			FWriter.GenResult(xName, x.ToString("R", CultureInfo.InvariantCulture), false);
			FWriter.GenResult(yName, y.ToString("R", CultureInfo.InvariantCulture), false);
			FWriter.BothWays();
		}
		#endregion
	}
}
