/*
 * Adds pictures, host controls and autoshapes to a sheet's drawing. Each adder gets a shape
 * container from ReadInternal(cc) (GenLocal instead reuses the record from PerformLeft), builds a
 * TShapeOptionsRecord and a TObjRecordData, and writes the shape with WrapResult. The shared
 * helpers then apply the shape properties, text, macro and colors. FindEventNode runs before
 * WrapResult. It moves any Signers object from the properties onto the record data, so the
 * caller's properties lose it. Image bytes can come in directly or from Indenting, which unpacks a
 * blip, and JPEG orientation is turned into rotation and flip options.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Partial Classes

	internal partial class TDrawing
	{
		/// <summary>
		/// Writes an image as a PictureFrame shape. For header/footer images the anchor comes from
		/// THeaderOrFooterImageProperties and no object record is built. Other images take their
		/// anchor from TImageProperties. Camera objects with a chart type build the record through
		/// GetExtension, and every other image goes through BindInt64.
		/// </summary>
		internal void AddDocument(ExcelFile xls, byte[] bytes, TXlsImgType imgType, TBaseImageProperties sp, bool isHeaderFooter, string shapeName, TSheet pl, int firstRow, TContainerRecord cc, bool unixNum, ResponseTypes chartType, TJpegOrientation orientation, TSVGBlip skiaBlip)
		{
			// A null or empty image is replaced by ValueFactory and typed as Bmp, so a picture
			// frame is still written.
			if (bytes == null || bytes.Length == 0)
			{
				bytes = ValueFactory;
				imgType = TXlsImgType.Bmp;
			}
			// bytes and imgType are passed by ref, so every later step uses whatever data and type
			// this call leaves behind.
			ImageUtils.StartListening(ref bytes, ref imgType, true);
			TShapeContainer e = ReadInternal(cc);

			TShapeOptionsRecord uo = TShapeOptionsRecord.PushPosition(bytes, imgType, sp, shapeName, DataReader.hintsWriter, RefType, e);
			uo.FiltersGoHere.ChunkUpper = skiaBlip.Clone();

			TClientAnchor anchor = null;
			THeaderOrFooterAnchor hfAnchor = null;
			TObjRecordData ei = null;


			TImageProperties imagep = sp as TImageProperties;
			TObjectProperties op = imagep as TObjectProperties;

			if (isHeaderFooter) hfAnchor = ((THeaderOrFooterImageProperties)sp).Anchor;
			else
			{
				anchor = imagep.Anchor;
				if (imagep != null && imagep.IsCameraObject && chartType != null)
				{
					ei = TObjRecordData.GetExtension(ref RefType.ImportLess, op, chartType);
				}
				else
				{
					ei = TObjRecordData.BindInt64(ref RefType.ImportLess, sp);
				}
			}
			FindEventNode(op, ei);

            // Default adjustment and geometry values are kept when the properties are not
            // TObjectProperties.
            TDrawingPoint adjustmentValues = new TDrawingPoint();
            TUISize presetGeometry = new TUISize();

            double shapeValue = 0D;
			if (op != null)
			{
				adjustmentValues = op.LeafRoutes;
				presetGeometry = op.Opassign;

				ei.ExecutionDelay = op.Invariant;
				// Blip rotation, transparency, SVG and alpha settings apply only when both
				// AllVersions and its Blip exist.
				if (op.AllVersions != null && op.AllVersions.Blip != null)
				{
					uo.UpdateRotation(xls, op.AllVersions.Blip.Rotation);

					uo.BoolFromYaml(op.AllVersions.Blip.Transparency);
					uo.OnProcessExit(op.AllVersions.Blip.SVGBlip);
					uo.GetQuery(op.AllVersions.Blip.AlphaModulateFixed);
				}

				shapeValue = ArrayUShort(op);
			}

			WrapResult(cc, cc, e, TShapeType.PictureFrame, anchor, hfAnchor, pl, uo, ei, adjustmentValues, presetGeometry, false, shapeValue, false);

			// The shape's own flip flags stay false when there are no shape properties, which the
			// orientation step below relies on.
			bool flipH = false;
			bool flipV = false;
			if (imagep != null)
			{
                Throws(imagep.LpszClass, uo, e);
				ConstructedBy(xls, firstRow, op, ei, unixNum);

				if (imagep.LpszClass != null)
				{
					flipH = imagep.LpszClass.FlipH;
					flipV = imagep.LpszClass.FlipV;
				}
			}
			AddMessageImpl(xls, null, imagep, uo, TSystemColor.None, TSystemColor.InfoBk, unixNum);
			// For a Normal orientation, rotation and flips are left as set. Otherwise the JPEG
			// flip is XORed with the shape's flip. For example, a shape already flipped
			// horizontally with orientation FlipHorizontal ends up not flipped, and Rotate90CW
			// adds a rotation of 90.
			if (orientation != TJpegOrientation.Normal)
			{
				uo.TestRedInfo(TShapeOption.Rotation, SameMag(orientation), 0);
				RenameFolder(flipH != AddType(orientation), flipV != TakeSnapshot(orientation), e);
			}
		}

		/// <summary>
		/// Returns true only for FlipHorizontal. The combined flip-and-rotate orientations are
		/// expressed as vertical flips by TakeSnapshot.
		/// </summary>
		private bool AddType(TJpegOrientation o)
		{
			if (o == TJpegOrientation.FlipHorizontal) return true;
			return false;
		}

		private bool TakeSnapshot(TJpegOrientation o)
		{
			if (o == TJpegOrientation.FlipVertical || o == TJpegOrientation.FlipHorizontalAndRotate270CW || o == TJpegOrientation.FlipHorizontalAndRotate90CW) return true;
			return false;
		}

		/// <summary>
		/// Gives the clockwise rotation for an orientation. FlipHorizontalAndRotate270CW gives 270.
		/// Normal, FlipHorizontal and FlipVertical fall through to 0.
		/// </summary>
		private double SameMag(TJpegOrientation o)
		{
			switch (o)
			{
				case TJpegOrientation.Rotate90CW: return 90;
				case TJpegOrientation.Rotate180: return 180;
				case TJpegOrientation.Rotate270CW: return 270;
				case TJpegOrientation.FlipHorizontalAndRotate270CW: return 270;
				case TJpegOrientation.FlipHorizontalAndRotate90CW: return 90;
			}
			return 0;
		}

		/// <summary>
		/// Parses op.Macro as a formula returning a reference and stores the parsed tokens on sr.
		/// It does nothing when op is null or Macro is null or empty. Parse errors are raised
		/// unless the parser is recovering, and CastValid(null) is called before parsing only when
		/// unixNum is true.
		/// </summary>
		private static void ConstructedBy(ExcelFile xls, int firstRow, TObjectProperties op, TObjRecordData sr, bool unixNum)
		{
			if (op == null || string.IsNullOrEmpty(op.Macro)) return;
			string macroValue = op.Macro;

			FlexCel.Core.TFormulaParser aq = new(xls, unixNum, firstRow, false, macroValue, TParseErrorMode.RaiseUnlessRecovering, false, false, null, TFmReturnType.Ref, false);
			if (unixNum)
			{
				aq.CastValid(null);
			}
			aq.Parse();
			sr.BeginReply(aq.GetParsedTokens());
		}

		/// <summary>
		/// Unpacks a blip into file name, crop area and image type, then delegates to AddDocument
		/// with Normal orientation and an empty SVG blip. It returns without adding anything when
		/// AllVersions or its Blip is missing.
		/// </summary>
		internal void Indenting(ExcelFile xls, TSheet pl, int firstRow, TImageProperties sp, TContainerRecord cc, bool unixNum, ResponseTypes chartType)
		{
			if (sp.AllVersions == null || sp.AllVersions.Blip == null) return;
			sp.FileName = sp.AllVersions.Blip.ImageFileName;
			sp.TestPush(WriteTask(sp.AllVersions.SourceRect));
			AddDocument(xls, sp.AllVersions.Blip.PictureData, ResetError(sp.AllVersions.Blip.PictureData, sp.AllVersions.Blip.ContentType), sp, false, sp.ShapeName, pl, firstRow, cc, unixNum, chartType, TJpegOrientation.Normal, TSVGBlip.Empty);
		}

		/// <summary>
		/// Each edge fraction is scaled by 65536 and rounded, so a Top of 0.25 becomes 16384. The
		/// checked cast throws OverflowException when a value falls outside the int range. A null
		/// rectangle gives a default crop area.
		/// </summary>
		private static TCropArea WriteTask(TDrawingRelativeRect? sourceRect)
		{
			if (sourceRect != null) return new TCropArea(checked((int)Math.Round(sourceRect.Value.Top * 0x10000)), checked((int)Math.Round(sourceRect.Value.Bottom * 0x10000)), checked((int)Math.Round(sourceRect.Value.Left * 0x10000)), checked((int)Math.Round(sourceRect.Value.Right * 0x10000)));
			return new TCropArea();
		}

		/// <summary>
		/// The declared content type is consulted only when GetImageType cannot detect the format
		/// from the bytes. The string match is exact and case-sensitive, so "IMAGE/PNG" or a null
		/// string gives Unknown.
		/// </summary>
		internal static TXlsImgType ResetError(byte[] data, string s)
		{
			TXlsImgType it = ImageUtils.GetImageType(data);
			if (it != TXlsImgType.Unknown) return it;

			switch (s)
			{
				case "image/gif": return TXlsImgType.Gif;
				case "image/png": return TXlsImgType.Png;
				case "image/tiff": return TXlsImgType.Tiff;
				case "image/jpeg": return TXlsImgType.Jpeg;
				case "image/pict": return TXlsImgType.Pict;
				case "image/x-wmf": return TXlsImgType.Wmf;
				case "image/x-emf": return TXlsImgType.Emf;
				case "image/bmp": return TXlsImgType.Bmp;
				case "image/svg+xml": return TXlsImgType.Svg;
				default: return TXlsImgType.Unknown;
			}
		}

		/// <summary>
		/// Converts autoshape properties into TObjectProperties, copying text, overflow modes,
		/// print and lock flags and reading the hyperlink from the shape options. It then writes
		/// the result as a host control. It returns silently when sp or its ShapeOptions is null.
		/// </summary>
		internal void SetStackTrace(ExcelFile xls, TSheet pl, int firstRow, TShapeProperties sp, TContainerRecord cc, bool unixNum, TChartSheet result)
		{
			if (sp == null || sp.ShapeOptions == null) return;

			TObjectProperties op = new TObjectProperties(sp.Anchor.Dec(), sp.ShapeName);
			op.LpszClass = sp;
			op.SourceStep = sp.ShapeOptions.AsHyperLink(xls, TShapeOption.pihlShape, null);
			op.TextBody.Text = sp.Text;
			op.YRepeat = sp.TextHorizontalOverflow;
			op.SpinOrbitals = sp.TextVerticalOverflow;
			op.Print = sp.Print;
			op.Lock = sp.IsLocked;

			ArrayListTest(xls, pl, firstRow, op, cc, unixNum, result);
		}

		/// <summary>
		/// Writes object properties as a HostControl shape. Text options are written only when the
		/// text body holds non-null text, and the macro is attached after the shape exists.
		/// </summary>
		internal void ArrayListTest(ExcelFile xls, TSheet pl, int firstRow, TObjectProperties op, TContainerRecord cc, bool unixNum, TChartSheet result)
		{
			if (op == null) return;

			TShapeContainer e = ReadInternal(cc);
			TShapeOptionsRecord uo = TShapeOptionsRecord.EvenMinuteDate(DataReader.hintsWriter, RefType, e);

			TClientAnchor anchor = op.Anchor;
			TObjRecordData ei = TObjRecordData.TestRed(ref RefType.ImportLess, result, op, true);
			FindEventNode(op, ei);

			WrapResult(cc, cc, e, TShapeType.HostControl, anchor, null, pl, uo, ei, op.LeafRoutes, op.Opassign, false, ArrayUShort(op), false);

			Throws(op.LpszClass, uo, e);
			ei.ExecutionDelay = op.Invariant;
			if (op.TextBody.Text != null) FailMismatch(uo, op.TextBody.Text, xls, op.LpszClass, op.FTextProperties, false);

			ConstructedBy(xls, firstRow, op, ei, unixNum);

			AddMessageImpl(xls, null, op, uo, TSystemColor.None, TSystemColor.InfoBk, unixNum);
		}

		/// <summary>
		/// Updates an existing shape whose options record is found by PerformLeft, and returns when
		/// none is found. The anchor is reapplied to the sheet only when wrap is true. Note that
		/// the macro and connector steps receive force, while AddMessageImpl always receives true.
		/// </summary>
		internal void GenLocal(int strategyId, string strColor, ExcelFile xls, TSheet pl, int firstRow, TObjectProperties op, bool force, bool wrap)
		{
			TShapeOptionsRecord uo = PerformLeft(strategyId, strColor);
			if (uo == null) return;

			uo.InitSocket();
			uo.CastToString();

			TClientAnchor clientAnchor = op.Anchor;

			TObjRecordData ei = uo.ToRegex();
			TShapeContainer e = uo.Rulesets();

			if (wrap) uo.AppDomainTypes(clientAnchor, pl);

			ei.AddEdge(op, false);

			if (op != null)
			{
                Throws(op.LpszClass, uo, e);
				if (op.TextBody.Text != null) FailMismatch(uo, op.TextBody.Text, xls, op.LpszClass, op.FTextProperties, false);
				ConstructedBy(xls, firstRow, op, ei, force);

				ei.ExecutionDelay = op.Invariant;
			}

			TraceMessage(pl, e.ActionIds, op, force);

			AddMessageImpl(xls, pl, op, uo, TSystemColor.None, TSystemColor.InfoBk, true);
		}

		/// <summary>
		/// Writes a shape whose type and connector flag come from op.LpszClass, and returns the
		/// client data produced by WrapResult. It returns null when LpszClass is missing.
		/// </summary>
		internal TClientData SetColorBgra(ExcelFile xls, TSheet pl, int firstRow, TObjectProperties op, TContainerRecord cc, bool unixNum)
		{
			if (op.LpszClass == null) return null;

			TShapeContainer e = ReadInternal(cc);
			TShapeOptionsRecord uo = TShapeOptionsRecord.SetMember(DataReader.hintsWriter, RefType, e);

			TClientAnchor anchor = op.Anchor;
			TObjRecordData ei = TObjRecordData.MaxAggregate(ref RefType.ImportLess, op, true);
			FindEventNode(op, ei);

			TClientData result = WrapResult(cc, cc, e, op.LpszClass.ShapeType, anchor, null, pl, uo, ei, op.LeafRoutes, op.Opassign, false, ArrayUShort(op), op.LpszClass.IsConnector);

			if (op != null)
			{
				Throws(op.LpszClass, uo, e);
				if (op.TextBody.Text != null) FailMismatch(uo, op.TextBody.Text, xls, op.LpszClass, op.FTextProperties, unixNum);

				ConstructedBy(xls, firstRow, op, ei, unixNum);
				ei.ExecutionDelay = op.Invariant;
			}

			TraceMessage(pl, e.ActionIds, op, unixNum);
			AddMessageImpl(xls, pl, op, uo, TSystemColor.None, TSystemColor.InfoBk, unixNum);
			return result;
		}

		/// <summary>
		/// Adds a connection record for connector shapes only, linking the start and end shape ids
		/// and anchor points. The parent container is created first if it does not exist yet. The
		/// checked cast throws when StateMigration does not fit in an int.
		/// </summary>
		private void TraceMessage(TSheet pl, EventLogTarget le, TObjectProperties op, bool unixNum)
		{
			if (!op.LpszClass.IsConnector) return;
			if (pl.NonceLock.i392c0b34a5144ea09c74e36a698350d5.FirstQpcValue == null) pl.NonceLock.i392c0b34a5144ea09c74e36a698350d5.Payment.PageLengthValue.PageLength.UnDeleteFolder(new TypeTreeNode(new TDrawingRecordHeader(15, 0xf005, 0L), pl.NonceLock.fe71b7fd28cca494c8dbbce05f57cabbc, pl.NonceLock.i392c0b34a5144ea09c74e36a698350d5, pl.NonceLock.i392c0b34a5144ea09c74e36a698350d5.Payment.PageLengthValue));
            pl.NonceLock.i392c0b34a5144ea09c74e36a698350d5.FirstQpcValue.PageLength.UnDeleteFolder(new AlphaFixture(new TDrawingRecordHeader(1, 0xf012, 24L), op.LpszClass.StartShapeConnection.ShapeId, op.LpszClass.EndShapeConnection.ShapeId, checked((int)le.StateMigration), op.LpszClass.StartShapeConnection.AnchorPoint, op.LpszClass.EndShapeConnection.AnchorPoint, unixNum, pl.NonceLock.fe71b7fd28cca494c8dbbce05f57cabbc, pl.NonceLock.i392c0b34a5144ea09c74e36a698350d5, (TContainerRecord)pl.NonceLock.i392c0b34a5144ea09c74e36a698350d5.FirstQpcValue));
		}

		/// <summary>
		/// Transfers op.Signers to ei.FolderOpen and clears it on op, so a second call with the
		/// same properties does nothing. For the three listed CopyStatus values, the shape gets
		/// placeholder text, a white solid fill and a default line. Any other status moves Signers
		/// without changing the shape.
		/// </summary>
		private static void FindEventNode(TObjectProperties op, TObjRecordData ei)
		{
			if (op != null && op.Signers != null)
			{
				ei.FolderOpen = op.Signers;
				op.Signers = null;
				switch (ei.FolderOpen.ResultAt)
				{
					case FlexCel.Core.CopyStatus.IoPending:
						op.TextBody.Text = "This shape represents a slicer. Slicers are supported in Excel 2010 or later. If the shape was modified in an earlier version of Excel, or if the workbook was saved in Excel 2003 or earlier, the slicer cannot be used.";
						op.FnDo15 = new TShapeFill(true, new TSolidFill(TDrawingColor.FromRgb(255, 255, 255)));
						op.LayoutHeight = new TShapeLine();
						break;

					case FlexCel.Core.CopyStatus.DecrementRole:
						op.TextBody.Text = "This shape represents a table slicer. Table slicers are supported in Excel 2013 or later. If the shape was modified in an earlier version of Excel, or if the workbook was saved in Excel 2007 or earlier, the slicer can't be used.";
						op.FnDo15 = new TShapeFill(true, new TSolidFill(TDrawingColor.FromRgb(255, 255, 255)));
						op.LayoutHeight = new TShapeLine();
						break;

					case FlexCel.Core.CopyStatus.RetryButton:
						op.TextBody.Text = "Timeline: Works in Excel or higher. Do not move or resize.";
						op.FnDo15 = new TShapeFill(true, new TSolidFill(TDrawingColor.FromRgb(255, 255, 255)));
						op.LayoutHeight = new TShapeLine();
						break;
				}
			}
		}
	}

	#endregion
}
