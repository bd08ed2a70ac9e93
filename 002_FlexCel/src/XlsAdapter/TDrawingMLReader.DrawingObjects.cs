using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TDrawingMLReader
	{
		#region Drawing part
		/// <summary>
		/// Reads the drawing part of a sheet (wsDr), given by the relationship id of the sheet's drawing element, and
		/// adds each anchored object (twoCellAnchor, oneCellAnchor, absoluteAnchor) to the sheet. The shapes
		/// created are kept in shapes by the id the file gives them, so that the connectors can be joined to them
		/// once every drawing is in. The pictures of the comments (images) are not used by this reader.
		/// </summary>
		internal void IndexerGetter(string relationId, TSheet sheet, int sheetIndex, FlexCel.Core.IndexInfo info, ChainsawTarget images, TXlsxShapesById shapes)
		{
			// OneWayBind keeps the part being read aside; DoAsPostAsync gives it back.
			FReader.OneWayBind(relationId, CommandBus.NsDrawingSpreadsheet, false);
			try
			{
				while (FReader.CreateFrom())
				{
					if (FReader.ReadEntryPoint() == "wsDr") ReadDrawing(sheet, sheetIndex, info, shapes);
					else FReader.XmlAndJson();
				}
			}
			finally
			{
				FReader.DoAsPostAsync();
			}
		}

		/// <summary>The sheet whose drawing is being read, for the charts of graphic frames inside groups.</summary>
		private TSheet FDrawingSheet;
		private int FDrawingSheetIndex;
		/// <summary>The charts of the graphic frames read inside groups, by the frame's properties.</summary>
		private readonly Dictionary<TObjectProperties, TXlsxChartSpace> FGroupCharts = new Dictionary<TObjectProperties, TXlsxChartSpace>();
		/// <summary>The lists of embedded charts, made before their chart part is read so that its user shapes go to the chart's drawing.</summary>
		private readonly Dictionary<TXlsxChartSpace, TChartSheet> FChartLists = new Dictionary<TXlsxChartSpace, TChartSheet>();

		private void ReadDrawing(TSheet sheet, int sheetIndex, FlexCel.Core.IndexInfo info, TXlsxShapesById shapes)
		{
			FDrawingSheet = sheet;
			FDrawingSheetIndex = sheetIndex;
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				string kind = FReader.ReadEntryPoint();
				if (kind == "twoCellAnchor" || kind == "oneCellAnchor" || kind == "absoluteAnchor")
				{
					TXlsxChartSpace chart;
					TObjectProperties properties = ReadAnchor(sheet, sheetIndex, kind, out chart);
					if (properties == null) continue;
					if (chart != null) AddChart(sheet, sheetIndex, properties, chart);
					else AddToList(sheet, sheetIndex, properties, null, info, shapes);
				}
				else FReader.XmlAndJson();
			}
		}

		/// <summary>
		/// Reads an anchor element: its corners (from and to cells, or a position and an extent in EMU), the
		/// object it holds and its client data. Null when it holds no object. chart is the chart a graphic frame
		/// of the anchor shows, or null.
		/// </summary>
		private TObjectProperties ReadAnchor(TSheet sheet, int sheetIndex, string kind, out TXlsxChartSpace chart)
		{
			chart = null;
			TFlxAnchorType anchorType = TFlxAnchorType.MoveAndResize;
			if (kind == "oneCellAnchor") anchorType = TFlxAnchorType.MoveAndDontResize;
			else if (kind == "absoluteAnchor") anchorType = TFlxAnchorType.DontMoveAndDontResize;
			switch (FReader.GetAttribute("editAs"))
			{
				case "oneCell": anchorType = TFlxAnchorType.MoveAndDontResize; break;
				case "absolute": anchorType = TFlxAnchorType.DontMoveAndDontResize; break;
			}

			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return null;
			}

			int row1 = 0, col1 = 0, row2 = 0, col2 = 0;
			long dy1 = 0, dx1 = 0, dy2 = 0, dx2 = 0, x = 0, y = 0, cx = 0, cy = 0;
			bool hasTo = false;
			bool locked = true, printed = true;
			TObjectProperties result = null;

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return null;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "from": ReadMarker(out row1, out col1, out dy1, out dx1); break;
					case "to": ReadMarker(out row2, out col2, out dy2, out dx2); hasTo = true; break;
					case "pos":
						x = Emu(FReader.GetAttribute("x"));
						y = Emu(FReader.GetAttribute("y"));
						FReader.ClearSelection();
						break;
					case "ext":
						cx = Emu(FReader.GetAttribute("cx"));
						cy = Emu(FReader.GetAttribute("cy"));
						FReader.ClearSelection();
						break;
					case "clientData":
						locked = FReader.CanHandleType("fLocksWithSheet", true);
						printed = FReader.CanHandleType("fPrintsWithSheet", true);
						FReader.ClearSelection();
						break;
					case "graphicFrame":
						TObjectProperties frame = ReadGraphicFrame(sheet, sheetIndex, out chart);
						if (frame != null) result = frame;
						break;
					default:
						TObjectProperties obj = ReadObject();
						if (obj != null) result = obj;
						break;
				}
			}

			if (result == null) return null;
			result.Lock = locked;
			result.Print = printed;

			IRowColSize sizes = new ExtensionBase(FXls.HeightCorrection, FXls.WidthCorrection, FXls.ScreenScaling, sheet);
			int height = (int)Math.Round(new TDrawingCoordinate(cy).Pixels);
			int width = (int)Math.Round(new TDrawingCoordinate(cx).Pixels);
			if (kind == "absoluteAnchor")
			{
				int topPix, leftPix;
				int row = CellAt(sizes, new TDrawingCoordinate(y).Pixels, true, out topPix);
				int col = CellAt(sizes, new TDrawingCoordinate(x).Pixels, false, out leftPix);
				result.Anchor = new TClientAnchor(anchorType, row, topPix, col, leftPix, height, width, sizes);
			}
			else if (kind == "oneCellAnchor" || !hasTo)
			{
				result.Anchor = new TClientAnchor(anchorType, row1 + 1, (int)Math.Round(new TDrawingCoordinate(dy1).Pixels),
					col1 + 1, (int)Math.Round(new TDrawingCoordinate(dx1).Pixels), height, width, sizes);
			}
			else
			{
				row1++; col1++; row2++; col2++;
				result.Anchor = new TClientAnchor(anchorType,
					row1, RowOffset(sizes, row1, dy1), col1, ColOffset(sizes, col1, dx1),
					row2, RowOffset(sizes, row2, dy2), col2, ColOffset(sizes, col2, dx2));
			}
			result.Anchor = result.Anchor.Dec(); // the drawing keeps anchors 0-based
			return result;
		}

		/// <summary>
		/// The row (or column), 1-based, that holds a distance in pixels from the top (or left) of the sheet, and the
		/// pixels left inside it.
		/// </summary>
		private static int CellAt(IRowColSize sizes, double pixels, bool rows, out int offset)
		{
			int max = rows ? FlxConsts.Max_Rows + 1 : FlxConsts.Max_Columns + 1;
			int cell = 1;
			while (cell < max)
			{
				double size = rows ? TClientAnchor.RowPix(sizes, cell) : TClientAnchor.ColPix(sizes, cell);
				if (size < 0 || pixels < size) break;
				pixels -= size;
				cell++;
			}
			offset = (int)Math.Round(pixels);
			return cell;
		}
		#endregion

		#region Shape definition
		/// <summary>
		/// Reads a document that holds one shape (the shape definition an xls file keeps for an object saved by a
		/// later version) into properties. The anchor and the name, when given, replace those of the properties;
		/// the stored definition itself has no anchor, and the name of the xls object wins over the one it holds.
		/// </summary>
		internal void SetServiceName(TClientAnchor anchor, string name, TObjectProperties properties)
		{
			// Elements that hold the shape (a wrapper root) are entered, not skipped: the first object element is read.
			while (FReader.CreateFrom())
			{
				if (!IsObject(FReader.ReadEntryPoint())) continue;
				ReadObject(properties);
				if (anchor != null) properties.Anchor = anchor;
				if (name != null) properties.ShapeName = name;
				return;
			}
		}

		private static bool IsObject(string name)
		{
			return name == "sp" || name == "cxnSp" || name == "pic" || name == "grpSp";
		}
		#endregion

		#region Charts
		/// <summary>
		/// Reads a graphic frame (nvGraphicFramePr, xfrm, graphic) into new properties of a chart object, and the
		/// chart part its graphic data names (c:chart r:id) through the chart part reader (TXlsxChartReader) into
		/// chart. A frame that shows no chart (a diagram, an OLE object) gives null and is skipped whole: an empty
		/// shape must not stand in its place.
		/// </summary>
		private TObjectProperties ReadGraphicFrame(TSheet sheet, int sheetIndex, out TXlsxChartSpace chart)
		{
			chart = null;
			TObjectProperties properties = new TObjectProperties();
			properties.LpszClass = new TShapeProperties();
			properties.LpszClass.ShapeOptions = new TShapeOptionList();
			properties.LpszClass.ObjectType = TObjectType.Chart;
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return null;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return null;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "nvGraphicFramePr":
						ReadNonVisual(properties);
						break;
					case "graphic":
						chart = ReadGraphic(sheet, sheetIndex);
						break;
					case "xfrm":
						ReadTransform(properties);
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}
			return chart == null ? null : properties;
		}

		/// <summary>
		/// The chart of a graphic element (graphic, graphicData, chart), read from the chart part; null when it
		/// names none.
		/// </summary>
		private TXlsxChartSpace ReadGraphic(TSheet sheet, int sheetIndex)
		{
			TXlsxChartSpace result = null;
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return null;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return null;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "graphicData":
						TXlsxChartSpace inner = ReadGraphic(sheet, sheetIndex);
						if (inner != null) result = inner;
						break;
					case "chart":
						string relationId = FReader.GetNextElement("id");
						FReader.XmlAndJson();
						if (relationId == null) break;
						result = new TXlsxChartSpace();
						// Read at the file format the sheets are read at (TXlsxReader.OnDetaching), so that the
						// 2010 chart elements of an alternate content (c14:style, which the reader reads) are taken.
						FReader.LogException(TExcelFileFormat.v2013);
						try
						{
							TChartSheet chartSheet = sheet as TChartSheet;
							TSheet shapesList = chartSheet != null && !chartSheet.IsEmbedded ? sheet : FChartLists[result] = new TChartSheet(sheet.OpenId11, true, false, false, Guid.NewGuid());
							new TXlsxChartReader(FReader, FXls, FOwner, this, shapesList, sheetIndex).InTimeZone(relationId, result);
						}
						finally
						{
							FReader.CreatePlugin();
						}
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Gives a sheet the chart read from a graphic frame: a chart sheet holds it itself (its chart records
		/// become the chart and the frame's properties), a worksheet gets an embedded chart object for it, as
		/// AddChart makes one.
		/// </summary>
		private void AddChart(TSheet sheet, int sheetIndex, TObjectProperties properties, TXlsxChartSpace chart, TContainerRecord parent = null)
		{
			TChartSheet chartSheet = sheet as TChartSheet;
			if (chartSheet != null && !chartSheet.IsEmbedded)
			{
				chartSheet.TokenMissing = new TChartRecords(sheet.OpenId11, chart, properties);
				return;
			}

			TChartSheet embedded;
			if (FChartLists.TryGetValue(chart, out embedded))
			{
				embedded.TokenMissing = new TChartRecords(sheet.OpenId11, chart, properties);
				embedded.MatchFor();
			}
			else embedded = new TChartSheet(sheet.OpenId11, true, new TChartRecords(sheet.OpenId11, chart, properties), Guid.NewGuid());
			sheet.NonceLock.ArrayListTest(FXls, sheet, sheetIndex, properties, parent, false, embedded);
		}
		#endregion

		#region Chart user shapes
		/// <summary>
		/// Reads the drawing of a chart (its userShapes part, given by relationship id) into userShapes: for each
		/// relSizeAnchor or absSizeAnchor the from point and the to point (fractions of the chart) or the extent
		/// (EMU), and the shape it holds, which is added to the drawing of the chart's object list.
		/// </summary>
		internal void IsBetterMatch(TSheet list, int sheetIndex, string relationId, SparkleBackend userShapes)
		{
			if (relationId == null) return;
			FReader.OneWayBind(relationId, CommandBus.ChartDrawing, false);
			try
			{
				while (FReader.CreateFrom())
				{
					if (FReader.ReadEntryPoint() == "userShapes") ReadUserShapes(list, sheetIndex, userShapes);
					else FReader.XmlAndJson();
				}
			}
			finally
			{
				FReader.DoAsPostAsync();
			}
		}

		private void ReadUserShapes(TSheet list, int sheetIndex, SparkleBackend userShapes)
		{
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				string kind = FReader.ReadEntryPoint();
				if (kind == "relSizeAnchor" || kind == "absSizeAnchor") ReadUserShape(list, sheetIndex, kind == "absSizeAnchor", userShapes);
				else FReader.XmlAndJson();
			}
		}

		private void ReadUserShape(TSheet list, int sheetIndex, bool absolute, SparkleBackend userShapes)
		{
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			SparkleGitBin shape = new SparkleGitBin();
			shape.Resume = absolute;
			TObjectProperties properties = null;
			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "from": ReadChartPoint(out shape.BlackListingConfig, out shape.ConnectLivePlayer); break;
					case "to": ReadChartPoint(out shape.InitialAutonomy, out shape.BaseMetro); break;
					case "ext":
						shape.ScanCamHandler = Emu(FReader.GetAttribute("cx"));
						shape.Probation = Emu(FReader.GetAttribute("cy"));
						FReader.ClearSelection();
						break;
					default:
						TObjectProperties obj = ReadObject();
						if (obj != null) properties = obj;
						break;
				}
			}

			if (properties == null) return;
			// The anchor of a chart object is in 1/4000 of the chart; an absolute anchor has no size in those
			// units, so it spans from its from point to itself.
			double x2 = absolute ? shape.BlackListingConfig : shape.InitialAutonomy;
			double y2 = absolute ? shape.ConnectLivePlayer : shape.BaseMetro;
			properties.Anchor = new TClientAnchor(true, TFlxAnchorType.MoveAndResize, (int)(shape.ConnectLivePlayer * 4000.0), 0,
				(int)(shape.BlackListingConfig * 4000.0), 0, (int)(y2 * 4000.0), 0, (int)(x2 * 4000.0), 0);
			// ExtDir is the chart's drawing, whose child at the shape's 1-based index is the shape (XlsxChart.GetObjectProperties).
			// A picture goes in with its image and hands back no container (TDrawing.LoadNameStream), but it is the drawing's child all the same.
			if (AddToList(list, sheetIndex, properties, null, null, null) == null && properties.LpszClass.ObjectType != TObjectType.Picture) return;
			shape.ExtDir = list.NonceLock.RefType.Payment;
			userShapes.Add(shape);
		}

		/// <summary>
		/// Adds an object to the drawing of a list (a sheet, or the objects of a chart); a group is added with its
		/// children under it. The containers made are kept in shapes (when given) by the id the file gives each
		/// object, so that connectors can be joined to them. Returns the container made for the object, or null
		/// when none was made.
		/// </summary>
		private TContainerRecord AddToList(TSheet list, int sheetIndex, TObjectProperties properties, TContainerRecord parent, FlexCel.Core.IndexInfo info, TXlsxShapesById shapes)
		{
			TContainerRecord result;
			if (properties.LpszClass.ObjectType == TObjectType.Group)
			{
				if (properties.Received == null || properties.Received.Count == 0) return null;
				PreludeScript group = list.NonceLock.HybridGcd(FXls, list, sheetIndex, properties, parent, false, -1);
				foreach (TObjectProperties child in properties.Received) AddToList(list, sheetIndex, child, group, info, shapes);
				result = group;
			}
			else if (FGroupCharts.ContainsKey(properties))
			{
				AddChart(list, sheetIndex, properties, FGroupCharts[properties], parent);
				return null;
			}
			else
			{
				TClientData created = list.NonceLock.LoadNameStream(FXls, list, sheetIndex, properties, parent, false, info);
				result = created == null ? null : created.Parent;
			}

			if (result != null && shapes != null && properties.StaticFields > 0) shapes[properties.StaticFields] = result;
			return result;
		}

		/// <summary>A point of a chart drawing (x and y, fractions of the chart).</summary>
		private void ReadChartPoint(out double x, out double y)
		{
			x = 0; y = 0;
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "x": x = Fraction(FReader.ListFiles(), 1); break;
					case "y": y = Fraction(FReader.ListFiles(), 1); break;
					default: FReader.XmlAndJson(); break;
				}
			}
		}
		#endregion

		#region Objects
		private TObjectProperties ReadObject()
		{
			return ReadObject(null);
		}

		/// <summary>
		/// Reads the object element the reader is on (sp, cxnSp, pic, grpSp) into properties (new ones
		/// when null): its id, name, description and title, whether it is hidden, its geometry, position, flips and
		/// rotation, fill and outline, its picture, and the objects of a group. Null, and the element skipped, for
		/// an element of another kind. The text body is read as plain text (paragraphs on lines of their own, without
		/// their formatting); the style is not read. The graphic frame of a chart is read by ReadGraphicFrame, at an
		/// anchor as in a group.
		/// </summary>
		private TObjectProperties ReadObject(TObjectProperties properties)
		{
			TObjectType objectType;
			switch (FReader.ReadEntryPoint())
			{
				case "sp": objectType = TObjectType.MicrosoftOfficeDrawing; break;
				case "cxnSp": objectType = TObjectType.MicrosoftOfficeDrawing; break;
				case "pic": objectType = TObjectType.Picture; break;
				case "grpSp": objectType = TObjectType.Group; break;
				default:
					FReader.XmlAndJson();
					return null;
			}

			if (properties == null) properties = new TObjectProperties();
			if (properties.LpszClass == null) properties.LpszClass = new TShapeProperties();
			if (properties.LpszClass.ShapeOptions == null) properties.LpszClass.ShapeOptions = new TShapeOptionList();
			TShapeProperties shape = properties.LpszClass;
			shape.ObjectType = objectType;
			if (objectType == TObjectType.Picture) shape.ShapeType = TShapeType.PictureFrame;
			if (objectType == TObjectType.Group) properties.Received = new List<TObjectProperties>();

			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return properties;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return properties;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "nvSpPr":
					case "nvCxnSpPr":
					case "nvPicPr":
					case "nvGrpSpPr":
						ReadNonVisual(properties);
						break;
					case "spPr":
					case "grpSpPr":
						ReadShapeGeometry(properties);
						break;
					case "xfrm":
						ReadTransform(properties);
						break;
					case "blipFill":
						ReadPicture(properties);
						break;
					case "txBody":
						List<TDrawingTextParagraph> paragraphs = new List<TDrawingTextParagraph>();
						ReadText(paragraphs, properties);
						properties.TextBody.Text = new TDrawingRichString(paragraphs.ToArray());
						break;
					case "sp":
					case "cxnSp":
					case "pic":
					case "grpSp":
						if (properties.Received == null)
						{
							FReader.XmlAndJson();
							break;
						}
						TObjectProperties child = ReadObject(null);
						if (child != null) properties.Received.Add(child);
						break;
					case "graphicFrame":
						if (properties.Received == null || FDrawingSheet == null)
						{
							FReader.XmlAndJson();
							break;
						}
						TXlsxChartSpace frameChart;
						TObjectProperties frame = ReadGraphicFrame(FDrawingSheet, FDrawingSheetIndex, out frameChart);
						if (frame == null) break;
						FGroupCharts[frame] = frameChart;
						properties.Received.Add(frame);
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}
			return properties;
		}

		/// <summary>
		/// Reads the non-visual properties of an object: cNvPr (id, name, descr, title, hidden) and whether a shape
		/// is a text box (txBox of cNvSpPr).
		/// </summary>
		private void ReadNonVisual(TObjectProperties properties)
		{
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "cNvPr":
						int id = FReader.Remember("id", -1);
						properties.StaticFields = id;
						properties.LpszClass.ShapeId = id;
						properties.ShapeName = FReader.GetAttribute("name");
						properties.LpszClass.ShapeName = properties.ShapeName;
						properties.AltText = FReader.GetAttribute("descr");
						properties.Title = FReader.GetAttribute("title");
						properties.FHidden = FReader.CanHandleType("hidden", false);
						properties.LpszClass.Visible = !properties.FHidden;
						FReader.XmlAndJson();
						break;
					case "cNvSpPr":
						if (FReader.CanHandleType("txBox", false)) properties.LpszClass.ObjectType = TObjectType.Text;
						FReader.XmlAndJson();
						break;
					case "cNvCxnSpPr":
						ReadConnections(properties.LpszClass);
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}
		}

		/// <summary>
		/// Reads the text body the reader is on into paragraphs, each with its properties and its runs with theirs
		/// (ReadParagraph), and its place (bodyPr and the first paragraph's pPr) into the shape's text properties.
		/// </summary>
		private void ReadText(List<TDrawingTextParagraph> paragraphs, TObjectProperties properties)
		{
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "p":
						paragraphs.Add(ReadParagraph(FReader, paragraphs.Count == 0 ? properties : null, null));
						break;
					case "bodyPr":
						ReadTextPlace(FReader, properties);
						FReader.XmlAndJson();
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}
		}

		/// <summary>
		/// Where the text of a shape goes (bodyPr: anchor, vert and the insets, kept as the shape's text margins; the first
		/// paragraph's pPr: algn), as the text object of the shape keeps it (a vert text turns clockwise, vert270 the other way, wordArtVert is stacked).
		/// </summary>
		private static void ReadTextPlace(TOpenXmlReader reader, TObjectProperties properties)
		{
			if (properties.FTextProperties == null) properties.FTextProperties = new TObjectTextProperties(true, THFlxAlignment.left, TVFlxAlignment.top, TTextRotation.Normal);
			int v = Array.IndexOf(new string[] { "t", "ctr", "b", "just", "dist" }, reader.GetAttribute("anchor"));
			if (v >= 0) properties.FTextProperties.VAlignment = new TVFlxAlignment[] { TVFlxAlignment.top, TVFlxAlignment.center, TVFlxAlignment.bottom, TVFlxAlignment.justify, TVFlxAlignment.distributed }[v];
			int h = Array.IndexOf(new string[] { "l", "ctr", "r", "just", "dist" }, reader.GetAttribute("algn"));
			if (h >= 0) properties.FTextProperties.HAlignment = new THFlxAlignment[] { THFlxAlignment.left, THFlxAlignment.center, THFlxAlignment.right, THFlxAlignment.justify, THFlxAlignment.distributed }[h];
			TShapeOption[] insets = { TShapeOption.dxTextLeft, TShapeOption.dyTextTop, TShapeOption.dxTextRight, TShapeOption.dyTextBottom };
			for (int i = 0; i < insets.Length; i++)
			{
				string inset = reader.GetAttribute(new string[] { "lIns", "tIns", "rIns", "bIns" }[i]);
				if (inset != null) properties.LpszClass.ShapeOptions.SetLong(insets[i], Emu(inset));
			}
			switch (reader.GetAttribute("vert"))
			{
				case "vert": case "eaVert": case "mongolianVert": properties.FTextProperties.TextRotation = TTextRotation.RotatedMinus90Degrees; break;
				case "vert270": properties.FTextProperties.TextRotation = TTextRotation.Rotated90Degrees; break;
				case "wordArtVert": case "wordArtVertRtl": properties.FTextProperties.TextRotation = TTextRotation.Vertical; break;
			}
		}

		/// <summary>
		/// Reads the ends of a connector (stCxn, endCxn: the id of the shape joined and its connection site). Only a
		/// connector joined at both ends is kept as one, as the rule that joins it needs both shapes.
		/// </summary>
		private void ReadConnections(TShapeProperties shape)
		{
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "stCxn":
						shape.StartShapeConnection = new TShapeConnector(FReader.Remember("id", 0), FReader.Remember("idx", 0));
						FReader.XmlAndJson();
						break;
					case "endCxn":
						shape.EndShapeConnection = new TShapeConnector(FReader.Remember("id", 0), FReader.Remember("idx", 0));
						FReader.XmlAndJson();
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}
			shape.IsConnector = shape.StartShapeConnection != null && shape.EndShapeConnection != null;
		}

		/// <summary>
		/// Reads spPr or grpSpPr: the transform, the preset geometry (its name gives the shape type; a custom
		/// geometry is kept as its XML), the fill and the outline.
		/// </summary>
		private void ReadShapeGeometry(TObjectProperties properties)
		{
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				bool hasFill;
				TFillStyle fillStyle;
				if (ReadFill(FReader, out fillStyle, out hasFill))
				{
					properties.ShapeFill = new TShapeFill(hasFill, fillStyle);
					continue;
				}

				switch (FReader.ReadEntryPoint())
				{
					case "xfrm":
						ReadTransform(properties);
						break;
					case "prstGeom":
						TShapeType shapeType;
						string preset = FReader.GetAttribute("prst");
						if (preset != null && RunningSearch.EventLog.TryGetValue(preset, out shapeType)) properties.LpszClass.ShapeType = shapeType;
						if (preset != null) properties.LpszClass.Geometry = new TShapeGeometryReader(FReader).AttachEvents(preset); // the preset with its adjust values (avLst)
						else FReader.XmlAndJson();
						break;
					case "custGeom":
						properties.LpszClass.ShapeType = TShapeType.NotPrimitive;
						properties.LpszClass.Geometry = new TShapeGeometryReader(FReader).AttachEvents(""); // a custom geometry has no preset name
						break;
					case "ln":
						properties.ShapeBorder = ReadLine(FReader);
						break;
					case "effectLst":
						ReadEffects(properties);
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}
		}

		/// <summary>
		/// Reads an effect list (effectLst): its outer shadow (outerShdw) becomes the object's effect style, from which the
		/// drawing turns the shape's shadow on and keeps the effects (TDrawing.AddMessageImpl); the other effects are skipped.
		/// </summary>
		private void ReadEffects(TObjectProperties properties)
		{
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				if (FReader.ReadEntryPoint() != "outerShdw")
				{
					FReader.XmlAndJson();
					continue;
				}
				string sx = FReader.GetAttribute("sx"), sy = FReader.GetAttribute("sy"), rotWithShape = FReader.GetAttribute("rotWithShape");
				int align = Array.IndexOf(new string[] { "tl", "t", "tr", "l", "ctr", "r", "bl", "b", "br" }, FReader.GetAttribute("algn") ?? "b");
				long blur = Emu(FReader.GetAttribute("blurRad")), dist = Emu(FReader.GetAttribute("dist"));
				double dir = Fraction(FReader.GetAttribute("dir"), 60000), kx = Fraction(FReader.GetAttribute("kx"), 60000), ky = Fraction(FReader.GetAttribute("ky"), 60000);
				TDrawingColor color;
				ReadColorOf(FReader, out color);
				properties.IsLink = new TEffectStyle();
				properties.IsLink.EnsureEffectLst();
				properties.IsLink.Properties.EffectLst.OuterShadow = new TOuterShadowEffect(color, blur, dist, dir, sx == null ? 1 : Fraction(sx, 100000), sy == null ? 1 : Fraction(sy, 100000),
					kx, ky, (TDrawingRectAlign)Math.Max(align, 0), IsTrue(rotWithShape, true));
			}
		}

		/// <summary>
		/// Reads a transform (xfrm): rotation (1/60000 degree, kept in 1/65536 degree), flips, offset and extent (EMU),
		/// and for a group the space of its children (chOff, chExt).
		/// </summary>
		private void ReadTransform(TObjectProperties properties)
		{
			string rot = FReader.GetAttribute("rot");
			properties.LpszClass.FlipH = IsTrue(FReader.GetAttribute("flipH"), false);
			properties.LpszClass.FlipV = IsTrue(FReader.GetAttribute("flipV"), false);
			// DrawingML turns a flipped shape clockwise by rot; the shape options turn it the other way under one flip.
			if (rot != null) properties.LpszClass.ShapeOptions.SetLong(TShapeOption.Rotation, (long)Math.Round((properties.LpszClass.FlipH ^ properties.LpszClass.FlipV ? (360 - Fraction(rot, 60000)) % 360 : Fraction(rot, 60000)) * 65536));
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "off":
						properties.LeafRoutes = new TDrawingPoint(new TDrawingCoordinate(Emu(FReader.GetAttribute("x"))), new TDrawingCoordinate(Emu(FReader.GetAttribute("y"))));
						FReader.XmlAndJson();
						break;
					case "ext":
						properties.Opassign = new TUISize(Emu(FReader.GetAttribute("cx")), Emu(FReader.GetAttribute("cy"))); // EMU, as the offset
						FReader.XmlAndJson();
						break;
					case "chOff":
						properties.ResolveButton = new TDrawingPoint(new TDrawingCoordinate(Emu(FReader.GetAttribute("x"))), new TDrawingCoordinate(Emu(FReader.GetAttribute("y"))));
						FReader.XmlAndJson();
						break;
					case "chExt":
						properties.BreakSession = new TUISize(Emu(FReader.GetAttribute("cx")), Emu(FReader.GetAttribute("cy")));
						FReader.XmlAndJson();
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}
		}

		/// <summary>
		/// Reads the picture of a pic (blipFill): the image part that the blip embeds, kept as the blip fill of the
		/// object, stretched to it.
		/// </summary>
		private void ReadPicture(TObjectProperties properties)
		{
			bool rotateWithShape = IsTrue(FReader.GetAttribute("rotWithShape"), true);
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				string element = FReader.ReadEntryPoint();
				if (element == "srcRect" && properties.AllVersions != null)
				{
					// the crop, after the blip (l, t, r, b: the part of each side cut off)
					properties.AllVersions = new TBlipFill(0, rotateWithShape, properties.AllVersions.Blip, ReadRelativeRect(FReader), properties.AllVersions.FillMode);
					continue;
				}
				if (element != "blip")
				{
					FReader.XmlAndJson();
					continue;
				}

				string path, target;
				byte[] data = FReader.TrickyCast1("embed", 0, 0, out path, out target);
				TSVGBlip svg = ReadSvgBlip(); // the picture's svg version, which the shape takes from the blip
				if (data != null)
				{
					TBlip blip = new TBlip(TBlipCompression.None, data, target, ContentTypeOf(target), null, null, null, svg);
					properties.AllVersions = new TBlipFill(0, rotateWithShape, blip, null, new TBlipFillStretch(new TDrawingRelativeRect(0, 0, 0, 0)));
				}
			}
		}

		/// <summary>
		/// Reads an element to its end and gives the svg picture of the asvg:svgBlip among its descendants (a blip's
		/// extLst/ext), or <see cref="TSVGBlip.Empty"/>.
		/// </summary>
		private TSVGBlip ReadSvgBlip()
		{
			TSVGBlip result = TSVGBlip.Empty;
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return result;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return result;
			while (!FReader.UpdateTab(endTag))
			{
				string element = FReader.ReadEntryPoint();
				if (element == "svgBlip")
				{
					string path, target;
					byte[] svg = FReader.TrickyCast1("embed", 0, 0, out path, out target);
					if (svg != null) result = new TSVGBlip(svg);
					FReader.XmlAndJson();
					continue;
				}
				TSVGBlip inner = ReadSvgBlip();
				if (inner.Data != null) result = inner;
			}
			return result;
		}

		/// <summary>The content type of an image part, from the extension of its name.</summary>
		private static string ContentTypeOf(string partName)
		{
			string ext = partName == null ? String.Empty : System.IO.Path.GetExtension(partName).ToLowerInvariant();
			switch (ext)
			{
				case ".png": return "image/png";
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".gif": return "image/gif";
				case ".bmp": return "image/bmp";
				case ".tif":
				case ".tiff": return "image/tiff";
				case ".emf": return "image/x-emf";
				case ".wmf": return "image/x-wmf";
				case ".svg": return "image/svg+xml";
				default: return "application/octet-stream";
			}
		}

		/// <summary>A length in EMU; 0 when missing or no number.</summary>
		private static long Emu(string value)
		{
			long result;
			if (value == null || !Int64.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) return 0;
			return result;
		}
		#endregion
	}
}
