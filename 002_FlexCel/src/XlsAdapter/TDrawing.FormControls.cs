using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TDrawing
	{
		/// <summary>
		/// The common builder of the form controls (check boxes, option buttons, group boxes, labels, edit boxes,
		/// list and combo boxes, spinners and scroll bars): adds the control's shape to the drawing with its
		/// container, shape options and object record, then its caption when the control shows one, and the fill,
		/// outline, name and alt text of its properties. Returns the id of the new shape; created is the object
		/// record of the control.
		/// </summary>
		internal int SetJSMode(TClientAnchor anchor, TRichString text, bool hasText, ExcelFile xls, TSheet objectList,
			TImageProperties properties, TShapeContainer container, TShapeOptionsRecord shape, TObjRecordData record, TVFlxAlignment vAlignment,
			string shapeName, TContainerRecord parent, out TClientData created)
		{
			TObjectProperties objProps = properties as TObjectProperties;
			TDrawingPoint childOffset = objProps == null ? default(TDrawingPoint) : objProps.LeafRoutes;
			TUISize childSize = objProps == null ? default(TUISize) : objProps.Opassign;
			double childScale = objProps == null ? 0 : ArrayUShort(objProps);

			created = WrapResult(parent, parent, container, TShapeType.HostControl, anchor, null, objectList, shape, record, childOffset, childSize, false, childScale, false);

			// The caption goes in a text record of the container; controls without a caption get none.
			if (hasText)
			{
				TObjectTextProperties textProps = objProps != null && objProps.FTextProperties != null
					? objProps.FTextProperties
					: new TObjectTextProperties(false, THFlxAlignment.left, vAlignment, TTextRotation.Normal);
				TRichString caption = text ?? new TRichString(string.Empty);
				GetPrecision(container, ref caption, xls, textProps, false);
			}

			if (objProps != null) record.ExecutionDelay = objProps.Invariant;
			AddMessageImpl(xls, objectList, properties, shape, TSystemColor.WindowFrame, TSystemColor.Window, false);
			if (shapeName != null) shape.r652fea2b3be94807ae4baba3a5836421 = shapeName;

			return container.ShapeId;
		}

		/// <summary>
		/// Sets the macro a control runs (null removes it). The control is the one of record pos, or when pos is
		/// null the object at objectIndex or objectPath.
		/// </summary>
		internal void TryComplete(TClientData pos, int objectIndex, string objectPath, TParsedTokenList macro)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			TClientData mdrr = pos;
			if (mdrr == null)
			{
				TContainerRecord s = TDrawingObjectPath.FindMembers(RefType, objectIndex, objectPath);
				if (s == null) return;
				mdrr = s.GetListRoot<TClientData>();
			}
			if (mdrr == null) return;
			TObjRecordData m = mdrr.Thisadjust as TObjRecordData;
			if (m != null) m.BeginReply(macro);
		}

		/// <summary>
		/// Sets whether the shape of container is flipped horizontally and vertically, in the flags of its shape
		/// record (0x40 horizontal, 0x80 vertical, as the drawing reads them back).
		/// </summary>
		internal void RenameFolder(bool flipH, bool flipV, TShapeContainer container)
		{
			if (container == null || container.ActionIds == null) return;
			long flags = container.ActionIds.Flags & ~0xC0L;
			if (flipH) flags |= 0x40;
			if (flipV) flags |= 0x80;
			container.ActionIds.Flags = flags;
		}

		/// <summary>
		/// Gives a new shape the look that shapeProperties describes: its type, fill, line, geometry, theme font,
		/// effects, shape options, place inside a group and text overflow, and its rotation and flips as the
		/// properties say. Nothing changes when shapeProperties is null.
		/// </summary>
		internal void Throws(TShapeProperties shapeProperties, TShapeOptionsRecord shape, TShapeContainer container)
		{
			if (shapeProperties == null) return;
			shape.GetLoggerTest(shapeProperties.ShapeType, shapeProperties.ShapeFill, shapeProperties.ShapeLine, shapeProperties.Geometry,
				shapeProperties.ShapeThemeFont, shapeProperties.AddMethod, shapeProperties.ShapeOptions, shapeProperties.CurrentLayout,
				null, false, shapeProperties.TextHorizontalOverflow, shapeProperties.TextVerticalOverflow);
			// GetLoggerTest copies no options onto a shape with no preset (a group's frame), so a group's rotation is given here.
			if (shapeProperties.ShapeOptions != null && shapeProperties.ShapeOptions.As1616(TShapeOption.Rotation, 0) != 0)
				shape.TestRedInfo(TShapeOption.Rotation, shapeProperties.ShapeOptions.As1616(TShapeOption.Rotation, 0), null);
			RenameFolder(shapeProperties.FlipH, shapeProperties.FlipV, container);
		}

		/// <summary>
		/// Adds a button, with the text of its properties centered on it, as the other control adders of
		/// TDrawing.ControlLinksAndMacros.cs add theirs (the shape options of a button: its face colour fill, its text). Returns the
		/// id of the new shape; created is the object record of the button.
		/// </summary>
		internal int DeleteTemplate(TClientAnchor anchor, ExcelFile workbook, TSheet objectList, TObjectProperties properties,
			TContainerRecord parent, out TClientData created)
		{
			TShapeContainer container = ReadInternal(parent);
			TShapeOptionsRecord shape = TShapeOptionsRecord.Complete2(DataReader.OutLevel, RefType, container);
			TObjRecordData record = TObjRecordData.CreateButton(ref RefType.ImportLess, properties);
			return SetJSMode(anchor, properties.CreateIndex(workbook), true, workbook, objectList, properties, container, shape, record,
				TVFlxAlignment.center, null, parent, out created);
		}

		/// <summary>
		/// Adds an embedded (or linked) OLE object, from its properties and the xlsx data of the object (extra).
		/// </summary>
		internal void GetCode(TClientAnchor anchor, ExcelFile workbook, TSheet objectList, TObjectProperties properties,
			HttpCompleted extra, ResponseTypes linkedRange, ResponseTypes sourceRange, TContainerRecord parent)
		{
			// sourceRange (a list-fill range) is a control's: an OLE object has none, so it is not kept.
			AddEmbeddedObject(anchor, workbook, objectList, properties, extra, linkedRange, parent, null, false);
		}

		/// <summary>
		/// Adds an ActiveX control, from its properties and the xlsx data of the control (extra), as an OLE object is
		/// added; its object record (TObjRecordData.AddControl) marks it as a control and keeps the cell it is linked to
		/// (linkedRange) and the range that fills its list (sourceRange).
		/// </summary>
		internal void GetAbstract(TClientAnchor anchor, ExcelFile workbook, TSheet objectList, TObjectProperties properties,
			HttpCompleted extra, ResponseTypes linkedRange, ResponseTypes sourceRange, TContainerRecord parent)
		{
			AddEmbeddedObject(anchor, workbook, objectList, properties, extra, linkedRange, parent, sourceRange, true);
		}

		/// <summary>
		/// Adds the picture shape of an embedded OLE object, as the picture adder (AddDocument) adds a picture: its
		/// preview image is the picture of its properties, and its object record (TObjRecordData.AddEmbedded) keeps
		/// the object's progId, link, flags and xlsx data (extra), with linkedRange as its picture formula. For an ActiveX
		/// control (isControl) the record is a control's (TObjRecordData.AddControl), with linkedRange as its linked cell
		/// and listFillRange as the range that fills its list.
		/// </summary>
		private void AddEmbeddedObject(TClientAnchor anchor, ExcelFile workbook, TSheet objectList, TObjectProperties properties,
			HttpCompleted extra, ResponseTypes linkedRange, TContainerRecord parent, ResponseTypes listFillRange, bool isControl)
		{
			TBlip blip = properties.AllVersions == null ? null : properties.AllVersions.Blip;
			byte[] bytes = blip == null ? null : blip.PictureData;
			TXlsImgType imgType = bytes == null || bytes.Length == 0 ? TXlsImgType.Bmp : ResetError(bytes, blip.ContentType);
			// As for pictures, an object with no preview image is shown with the default one.
			if (bytes == null || bytes.Length == 0) bytes = ValueFactory;
			ImageUtils.StartListening(ref bytes, ref imgType, true);

			TShapeContainer container = ReadInternal(parent);
			TShapeOptionsRecord shape = TShapeOptionsRecord.PushPosition(bytes, imgType, properties, properties.ShapeName, DataReader.hintsWriter, RefType, container);
			TObjRecordData record = isControl
				? TObjRecordData.AddControl(ref RefType.ImportLess, properties, linkedRange, listFillRange, extra)
				: TObjRecordData.AddEmbedded(ref RefType.ImportLess, properties, linkedRange, extra);

			WrapResult(parent, parent, container, TShapeType.PictureFrame, anchor, null, objectList, shape, record, properties.LeafRoutes,
				properties.Opassign, false, ArrayUShort(properties), false);
			Throws(properties.LpszClass, shape, container);
			record.ExecutionDelay = properties.Invariant;
			AddMessageImpl(workbook, null, properties, shape, TSystemColor.None, TSystemColor.InfoBk, false);
		}

		/// <summary>
		/// Adds a camera picture: the picture of its properties, whose object record shows the range of linkedRange
		/// (TObjRecordData.GetExtension, through the picture adder). The formulas are taken as the other
		/// controls' are, relative to sheetIndex.
		/// </summary>
		internal void VariadicArgs2(ExcelFile workbook, TSheet objectList, int sheetIndex, TObjectProperties properties,
			ResponseTypes linkedRange, TContainerRecord parent)
		{
			Indenting(workbook, objectList, sheetIndex, properties, parent, true, linkedRange);
		}
	}
}
