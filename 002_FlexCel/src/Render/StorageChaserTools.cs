/*
 * Draws drawing objects onto an Action2 canvas and renders a single object to an image or to an
 * XML stream. WordBoundary4 walks a shape list and calls DrawShape once per pass: first for the
 * shadow options, then for the shape with its hyperlink and text. DrawShape positions the shape
 * through CalcShapeCoords, pushes its rotation, picks a drawer by shape type and recurses into
 * group children. Canvas calls come in pairs kept balanced by finally blocks: CheckNotNull with
 * MultipleItems, SimulateData with IsNtlm, and IsHtmlResponse with TestIPv4. IsBaseMethod and
 * ExecuteGit size their output with CalcImageCoords, then run a new StorageChaser over their own
 * canvas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal partial class StorageChaser
	{
		#region Transforms
		/// <summary>
		/// Brings the angle into 0..360 (the while loop lifts negatives, so -90 becomes 270). For
		/// angles within 45 degrees of 90 or 270 it swaps width and height around the same center
		/// and returns true. Example: rect 0,0,100,40 at 90 has center 50,20 and becomes X 30, Y
		/// -30, width 40, height 100. Other angles leave the rect alone and return false.
		/// </summary>
		private static bool SwapSidesIfRotated(ref TUIRectangle rect, double angle)
		{
			while (angle < 0) angle += 360;
			angle %= 360;

			// The ranges are half-open, so 45 and 225 swap while 135 and 315 do not.
			if ((angle >= 45 && angle < 135) || (angle >= 225 && angle < 315))
			{
				double x = rect.Left + rect.Width / 2;
				double y = rect.Top + rect.Height / 2;
				double hw = rect.Width / 2;
				double hh = rect.Height / 2;
				// The new left and top come from the exchanged half sizes, so the center stays
				// where it was.
				rect.X = x - hh;
				rect.Y = y - hw;
				double tw = rect.Width;
				rect.Width = rect.Height;
				rect.Height = tw;
				return true;
			}

			return false;
		}

        #endregion

		#region Positioning

        /// <summary>
        /// Turns an anchor into a rectangle relative to parentRect, then applies the anchor's own
        /// CalcChildRect and the rotation swap. It returns false only for a cell-anchored object
        /// lying wholly outside range, and result is then Empty.
        /// </summary>
        private bool CalcAnchorRect(TClientAnchor clientAnchor, TChildAnchor childAnchor, TXlsCellRange range, TUIRectangle parentRect, double rotation, out TUIRectangle result)
        {
			result = TUIRectangle.Empty;
            TClientAnchor anchor = clientAnchor;

            if (anchor.ChartCoords)
            {
                // With a child anchor, Dx1..Dy2 act as fractions of the parent: Dx1 0.25 on a
                // 200-wide parent puts the left edge at parent left + 50.
                if (childAnchor != null)
                {
					result = TUIRectangle.FromLTRB(
                        parentRect.Left + ((parentRect.Width * childAnchor.Dx1)),
						parentRect.Top + ((parentRect.Height * childAnchor.Dy1)),
						parentRect.Left + ((parentRect.Width * childAnchor.Dx2)),
						parentRect.Top + ((parentRect.Height * childAnchor.Dy2)));
                }
                else
                {
					// Without a child anchor, the Col and Row values count in 4000ths of the
					// parent: Col1 1000 on a 200-wide parent also gives left + 50.
					result = TUIRectangle.FromLTRB(
						parentRect.Left + ((parentRect.Width * anchor.Col1) / 4000),
						parentRect.Top + ((parentRect.Height * anchor.Row1) / 4000),
						parentRect.Left + ((parentRect.Width * anchor.Col2) / 4000),
						parentRect.Top + ((parentRect.Height * anchor.Row2) / 4000));
                }
            }
            else
            {
                // Objects that start after the range or end before it are skipped. An object that
                // only partly overlaps the range still goes on and is positioned by CellCoords.
                if (anchor.Col1 > range.Right || anchor.Row1 > range.Bottom) return false;
                if (anchor.Col2 < range.Left || anchor.Row2 < range.Top) return false;

				result = CellCoords.OnConnection(range, parentRect, anchor);
            }

			// Both branches feed this post-processing, so the child-rect adjustment and the
			// rotation swap apply to chart and cell anchors alike.
			result = clientAnchor.CalcChildRect(result);
			SwapSidesIfRotated(ref result, rotation);
			return true;
        }

        #endregion


		#region Drawing
		/// <summary>
		/// Draws each shape in shapes in list order and skips everything when images are hidden. A
		/// printable, visible, non-comment shape gets up to four DrawShape passes: an
		/// Exclude-clipped pass, an optional second shadow pass, a first shadow pass, and a final
		/// pass that alone may add hyperlinks.
		/// </summary>
		public void WordBoundary4(IEmbeddedObjects objects, UniquePolicy shapes, TXlsCellRange range, TUIRectangle childAnchorRect, TUIRectangle cellRect, bool printAll)
		{
			if ((HidePrintObjects & THidePrintObjects.Images) != 0) return;

			// shapes.TextBox serves as the count here, and the loop reads indices 0 to TextBox-1.
			for (int i = 0; i < shapes.TextBox; i++)
			{
				TShapeProperties sp = shapes[i];

				// InitialState holds the object index the caller stored on the shape
				// (GetMongoQuery, IsBaseMethod and ExecuteGit set it); DrawShape hands it to the
				// drawers.
				int index = sp.InitialState;

				TUIRectangle parentRect;
				// Shapes with a SchedulerName are placed against childAnchorRect and the rest
				// against cellRect; CalcAnchorRect receives SchedulerName as its child anchor.
				if (sp.SchedulerName != null) parentRect = childAnchorRect;
				else parentRect = cellRect;

				// printAll forces drawing of shapes whose Print flag is off. Comments are not
				// drawn here in any case.
				if ((sp.Print | printAll) && sp.Visible && sp.ObjectType != TObjectType.Comment)
				{
					Canvas.DeleteTestCase(GetObjectKind(sp.ObjectType), sp.GetAlternateText());
					// hasBackground is passed as DrawShape's clipStarted in the first pass, so it
					// turns true once DrawShape has called Canvas.CheckNotNull. The finally below
					// then answers that call with MultipleItems, even if drawing throws.
					bool hasBackground = false;
					bool hasForeground = false;
					try
					{
						// With Exclude clipping, DrawShape draws only shapes whose
						// HasObscuredShadow is true, and it starts the clip through clipStarted.
						InfoModule n = new InfoModule(RevisionInfo.RemoteName, 1);
						DrawShape(objects, index, sp, range, parentRect, n, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref hasBackground, printAll, false);

						n.VarianceMask = RevisionInfo.StartedDialog;
						WhenFooFilter stype = WhenFooFilter.Deserialize;
						// Without ShapeOptions, stype stays Deserialize. Otherwise it is read from
						// shadowType with a default of 0.
						if (sp.ShapeOptions != null) stype = (WhenFooFilter)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

						// These two shadow types get an extra pass with Wrappers 2, drawn before
						// the Wrappers 1 pass; RemoveTopLevel reads Wrappers as the shadow number.
						if (stype == WhenFooFilter.ValidPassword || stype == WhenFooFilter.MockModule3)
						{
							n.Wrappers = 2;
							DrawShape(objects, index, sp, range, parentRect, n, TClippingStyle.None, TUIRectangle.Empty, false, ref hasForeground, printAll, false);
						}

						n.Wrappers = 1;
						DrawShape(objects, index, sp, range, parentRect, n, TClippingStyle.None, TUIRectangle.Empty, false, ref hasForeground, printAll, false);
					}
					finally
					{
						if (hasBackground) Canvas.MultipleItems();
					}

				    // Hyperlink areas are added only on this last pass, and only when hyperlinks
				    // are not hidden.
				    bool addHyperlink = (HidePrintObjects & THidePrintObjects.Hyperlynks) == 0;

					DrawShape(objects, index, sp, range, parentRect, new InfoModule(RevisionInfo.NewLineChars, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref hasForeground, printAll, addHyperlink);

					// Closes the DeleteTestCase call made above for this shape.
					Canvas.NotPseudoClass();
				}
			}
		}


		/// <summary>
		/// Charts get ServerProxy and every other object type gets TrueBlock; WordBoundary4 passes
		/// the value to Canvas.DeleteTestCase.
		/// </summary>
		private AttributedNode GetObjectKind(TObjectType objectType)
		{
			switch (objectType)
			{
				case TObjectType.Chart:
					return AttributedNode.ServerProxy;

				default:
					return AttributedNode.TrueBlock;

			}
		}


		/// <summary>
		/// Computes a shape's rectangle, rotation and flags. Rotation is read with As1616 and
		/// negated when exactly one of FlipH and FlipV is set: 30 with only FlipH becomes -30. A
		/// shape without an Anchor is reported invisible, and hasRotation and hasFlip are set only
		/// for visible shapes.
		/// </summary>
		private void CalcShapeCoords(TXlsCellRange range, TUIRectangle parentRect, TShapeProperties shape, TUIRectangle groupRect, bool inGroup, out TUIRectangle shapeRect, out double rotation, out bool isVisible, out bool hasRotation, out bool hasFlip)
		{
			hasRotation = false;
			hasFlip = false;
			shapeRect = default(TUIRectangle);

			rotation = 0;
			if (shape.ShapeOptions != null)
			{
				rotation = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (shape.FlipH ^ shape.FlipV) rotation = -rotation;
			}

			isVisible = false;
			if (shape.Anchor != null)
			{
				// Inside a group the shape is placed against groupRect, which comes from the
				// group's frame child, and it is never culled by range.
				if (inGroup)
				{
					isVisible = true;
					shapeRect = groupRect;
					shapeRect = shape.Anchor.CalcChildRect(shapeRect);
					SwapSidesIfRotated(ref shapeRect, rotation);
				}
				else isVisible = CalcAnchorRect(shape.Anchor, shape.SchedulerName, range, parentRect, rotation, out shapeRect);
			}

			if (isVisible)
			{
				if (rotation != 0) hasRotation = true;
				if (shape.FlipH || shape.FlipV) hasFlip = true;
			}
		}


		/// <summary>
		/// Starts a transform with Canvas.SimulateData, rotates by -rotation about the rect's
		/// center, then mirrors with a scale of -1 on each flipped axis about the same center. For
		/// a rect from 10,10 to 50,30 that center is 30,20. Callers must close it with
		/// Canvas.IsNtlm, and DrawShape does so in finally blocks.
		/// </summary>
		private void ApplyTransform(TUIRectangle rect, double rotation, bool flipH, bool flipV)
		{
			Canvas.SimulateData();
			double x = (rect.Left + rect.Right) / 2;
			double y = (rect.Top + rect.Bottom) / 2;

			if (rotation != 0) Canvas.MoveViewUp(x, y, -rotation);

			if (flipH)
			{
				// Flipping both ways is one scale of -1,-1 about the center.
				if (flipV) Canvas.CreatePipeline(x, y, -1, -1);
				else Canvas.CreatePipeline(x, y, -1, 1);
			}
			else
			{
				if (flipV) Canvas.CreatePipeline(x, y, 1, -1);
			}
		}


		/// <summary>
		/// Maps the four corners through canvas.Decrypt and returns the axis-aligned box around the
		/// results. Taking the min and max of all four keeps the box right whatever order the
		/// corners come out in, for example after a flip.
		/// </summary>
		private static TUIRectangle TransformRect(TUIRectangle rect, Action2 canvas)
		{
			TPointF tl = canvas.Decrypt(new TPointF(rect.Left, rect.Top));
			TPointF tr = canvas.Decrypt(new TPointF(rect.Right, rect.Top));
			TPointF bl = canvas.Decrypt(new TPointF(rect.Left, rect.Bottom));
			TPointF br = canvas.Decrypt(new TPointF(rect.Right, rect.Bottom));

			double l = Math.Min(Math.Min(Math.Min(tl.X, tr.X), bl.X), br.X);
			double r = Math.Max(Math.Max(Math.Max(tl.X, tr.X), bl.X), br.X);
			double t = Math.Min(Math.Min(Math.Min(tl.Y, tr.Y), bl.Y), br.Y);
			double b = Math.Max(Math.Max(Math.Max(tl.Y, tr.Y), bl.Y), br.Y);

			return TUIRectangle.FromLTRB(l, t, r, b);
		}


		/// <summary>
		/// Moves rect by a shape's shadow offset, turning option values into points by dividing by
		/// 12700 and multiplying by zoom. Missing offsets default to 25400, which is 2 points, so
		/// at zoom 1.5 the rect shifts 3 points right and down. ShapeOptions must not be null.
		/// shadowNumber 2 selects the second offsets, which default to the negated first ones.
		/// </summary>
		internal static void RemoveTopLevel(double zoom, TShapeProperties shape, ref TUIRectangle rect, int shadowNumber)
		{
			WhenFooFilter stype = (WhenFooFilter)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
			int soffx = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
			int soffy = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

			if (shadowNumber == 2)
			{
				if (stype == WhenFooFilter.ValidPassword || stype == WhenFooFilter.MockModule3)
				{
					soffx = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -soffx);
					soffy = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -soffy);
				}
			}

			// This shadow type also scales the rect by the As1616 scale options. Unless the origin
			// option is -0.5, the right and bottom edges keep their place apart from the offset:
			// width 100 with scale 0.5 adds 50 to dx and halves the width.
			if (stype == WhenFooFilter.FloatingWindow)
			{
				double sx = shape.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
				double sy = shape.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

				double dx = (soffx / 12700.0) * zoom;
				double dy = (soffy / 12700.0) * zoom;

				if (shape.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5) dx += rect.Width * (1 - sx);
				if (shape.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5) dy += rect.Height * (1 - sy);

				rect.X = rect.X + dx;
				rect.Y = rect.Y + dy;
				rect.Width *= sx;
				rect.Height *= sy;
			}
			else
			{
				rect.X = rect.X + (soffx / 12700.0) * zoom;
				rect.Y = rect.Y + (soffy / 12700.0) * zoom;
			}
		}



		#endregion

		#region Shapes
		/// <summary>
		/// Draws one shape, and recursively its group children, for the pass that drawInfo
		/// describes. When VarianceMask is zero it draws the shape itself, adds a hyperlink and
		/// draws its text. Otherwise it draws the offset copy for a shadow pass, or nothing for
		/// this shape if it has no shadow option. clipStarted is passed by ref through the
		/// recursion, so Canvas.CheckNotNull is issued only for the first visible shape of a
		/// clipped pass.
		/// </summary>
		private void DrawShape(IEmbeddedObjects objects,
			int objectIndex, TShapeProperties shape, TXlsCellRange range,
			TUIRectangle parentRect, InfoModule drawInfo,
			TClippingStyle clipping, TUIRectangle groupRect, bool inGroup, ref bool clipStarted, bool printAll, bool addHyperlink)
		{
			TUIRectangle childRectInPoints = new TUIRectangle(0, 0, 0, 0);
			TUIRectangle textRect;

			bool shpInVisiblePart = false;
			double rotation = 0;
			bool hasBackground = false;
			bool hasForeground = false;

			bool visible = true;

			// Coordinates are computed for the main pass, or for a shadow pass only when
			// fshadowObscured (read with argument 1) is set; otherwise shpInVisiblePart stays
			// false. The last two outputs receive CalcShapeCoords' hasRotation and hasFlip.
			if (drawInfo.VarianceMask == 0 || (shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
				CalcShapeCoords(range, parentRect, shape, groupRect, inGroup, out childRectInPoints, out rotation, out shpInVisiblePart, out hasBackground, out hasForeground);


			if (shpInVisiblePart && drawInfo.VarianceMask != 0)
			{
				// Only unclipped shadow passes move the rect by the shadow offset; the Exclude
				// pass keeps the shape's own rect.
				if (clipping == TClippingStyle.None) RemoveTopLevel(Zoom, shape, ref childRectInPoints, drawInfo.Wrappers);

				// A shape with an obscured shadow switches this pass to RemoteName and stays
				// visible. Other shapes are drawn only when not clipping, so the Exclude pass
				// skips them.
				if (shape.ShapeOptions != null && HasObscuredShadow(shape)) drawInfo.VarianceMask = RevisionInfo.RemoteName;
				else visible = clipping == TClippingStyle.None;
			}

			// Only the rotation is pushed here, with both flips false. The matching IsNtlm is in
			// the outer finally.
			if (hasBackground) ApplyTransform(childRectInPoints, rotation, false, false);
			// textRect defaults to the shape rect and is replaced when a drawer returns its own
			// text area.
			textRect = childRectInPoints;

			try
			{
				if (shpInVisiblePart && visible)
				{

                    // Starts the clip once per clipped pass; clipStarted tells the caller to end
                    // it.
                    if (!clipStarted && clipping != TClippingStyle.None)
					{
                        clipStarted = true;
                        Canvas.CheckNotNull();
                    }

					// Shape types from TextPlainText to TextCanDown in enum order are drawn by
					// BaseModel, and IListRemoveAt skips the same range. The check below still
					// runs for them.
					if (shape.ShapeType >= TShapeType.TextPlainText && shape.ShapeType <= TShapeType.TextCanDown)
					{
						new BaseModel(Canvas, Workbook, shape, drawInfo,
							childRectInPoints, parentRect, Zoom, clipping, DrawFlag).ConsoleOutTest();
					}

					// Shapes with JumpList data are drawn by AXmlParser, which returns the text
					// area. Picture frames and host controls always go through DrawShapeGeometry.
					if (shape.ShapeType != TShapeType.PictureFrame && shape.ShapeType != TShapeType.HostControl && shape.JumpList != null)
					{
						textRect = new AXmlParser(Canvas, Workbook, shape, drawInfo,
						childRectInPoints, parentRect, Zoom, clipping, DrawFlag).GetTextRun();
					}
					else
					{
						DrawShapeGeometry(objects, objectIndex, shape, drawInfo, clipping, printAll, ref childRectInPoints, ref textRect);
					}

					// Hyperlinks are added only on the main pass. Links into the current workbook
					// and links with empty text are skipped, and the clickable area is the box
					// TransformRect returns.
					if (addHyperlink && drawInfo.VarianceMask == 0 && shape.ShapeOptions != null)
					{
						THyperLink hyperlink = (THyperLink)shape.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
						if (hyperlink != null)
						{
							TUIRectangle Range = TransformRect(childRectInPoints, Canvas);
							if (hyperlink.LinkType != THyperLinkType.CurrentWorkbook && hyperlink.Text != null && hyperlink.Text.Length > 0)
							{
								Canvas.BeginLoad(Range.X, Range.Y, Range.Width, Range.Height, hyperlink.Text, hyperlink.Hint);
							}
						}
					}
				}

				// Children is 1-based. If child 1 is NotPrimitive, it acts as the group frame: its
				// rect becomes groupRect, and its rotation or flip is pushed around the whole
				// child loop. Drawing starts at child 2, so child 1 is never drawn itself.
				if (shape.ChildrenCount > 0)
				{
					TUIRectangle fixedChildRect;
					bool fixedShpInVisiblePart = false;
					double fixedRotation = 0;
					bool fixedHasBackground = false;
					bool fixedHasForeground = false;

					try
					{
						if (shape.ChildrenCount > 1 && shape.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							CalcShapeCoords(range, parentRect, shape.Children(1), groupRect, inGroup, out fixedChildRect, out fixedRotation, out fixedShpInVisiblePart, out fixedHasBackground, out fixedHasForeground);
							if (fixedHasBackground || fixedHasForeground)
							{
								ApplyTransform(fixedChildRect, fixedRotation, shape.Children(1).FlipH, shape.Children(1).FlipV);
							}
							// From here on, children are placed by CalcChildRect inside this frame
							// instead of through CalcAnchorRect.
							groupRect = fixedChildRect;
							inGroup	= true;
						}

						// Each child gets the same drawInfo, clipping and clipStarted, so nested
						// shapes take part in the same pass.
						for (int i = 2; i <= shape.ChildrenCount; i++)
						{
							TShapeProperties sp = shape.Children(i);
							DrawShape(objects, objectIndex, sp, range, parentRect,
                              drawInfo,
								clipping, groupRect, inGroup, ref clipStarted, printAll, addHyperlink);
						}
					}
					finally
					{
						if (fixedHasBackground || fixedHasForeground)
						{
							Canvas.IsNtlm();
						}
					}
				}


				// Text that rotates with the shape is drawn while the rotation transform is still
				// active; other text is drawn below, after the finally has removed it.
				if (shpInVisiblePart && drawInfo.VarianceMask == 0 && shape.RotateTextWithShape)
				{
					IListRemoveAt(shape, textRect);
				}
			}
			finally
			{
				if (hasBackground)
				{
					Canvas.IsNtlm();
				}
			}

			if (shpInVisiblePart && drawInfo.VarianceMask == 0 && !shape.RotateTextWithShape)
			{
				IListRemoveAt(shape, textRect);
			}


		}

		/// <summary>
		/// Reads fshadowObscured with argument 0. DrawShape and AddRotationAndShadow read the same
		/// option with argument 1 to decide whether shadow passes apply at all.
		/// </summary>
		private bool HasObscuredShadow(TShapeProperties shape)
		{
			return shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}


		/// <summary>
		/// Builds one FakePolicy1 per shape, carrying the canvas, workbook, shape rect and the
		/// renderer's ImageRect. It offers the drawer first to DrawBasicShape and, if that returns
		/// false, to DrawOtherShape; the chosen drawer may replace textRect.
		/// </summary>
		private void DrawShapeGeometry(IEmbeddedObjects objects,
			int objectIndex, TShapeProperties shape, InfoModule drawInfo,
			TClippingStyle clipping, bool printAll, ref TUIRectangle shapeRect, ref TUIRectangle textRect)
		{
			FakePolicy1 p = new FakePolicy1(Canvas, Workbook, shape, drawInfo,
				shapeRect, ImageRect, Zoom, clipping, DrawFlag);

			if (DrawBasicShape(objects, p, objectIndex, printAll, ref textRect)) return;
			DrawOtherShape(objects, p, objectIndex, printAll, ref textRect);
		}

		/// <summary>
		/// Dispatches on drawer.ArrayRank to the drawer method for common shapes and returns true
		/// when one matched. Any other type returns false and leaves textRect untouched. Picture
		/// frames and the rectangle group return no text area, so their text uses the shape rect.
		/// </summary>
		private bool DrawBasicShape(IEmbeddedObjects objects, FakePolicy1 drawer,
			int objectIndex, bool printAll, ref TUIRectangle textRect)
		{
			switch (drawer.ArrayRank)
			{
				// Picture frames call ConvertOrCast with true; check boxes and option buttons in
				// DrawHostControl call it with false.
				case TShapeType.PictureFrame:
					drawer.ConvertOrCast(objects, objectIndex, true);
					break;
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					drawer.NullLoggerTest();
					break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					textRect = drawer.HighlightUpTo();
					break;
				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					textRect = drawer.Test1x1x0();
					break;
				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					textRect = drawer.ToCairoColor();
					break;
				case TShapeType.RightTriangle:
					textRect = drawer.ConstructUri();
					break;
				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					textRect = drawer.CreateWrapper();
					break;
				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					textRect = drawer.PrimitiveInt();
					break;
				// Several pairs share a drawer and differ only in the number passed, such as
				// Parallelogram with 5400 and FlowChartInputOutput with 4320.
				case TShapeType.Parallelogram:
					textRect = drawer.AsBlock(5400);
					break;
				case TShapeType.FlowChartInputOutput:
					textRect = drawer.AsBlock(4320);
					break;
				case TShapeType.Trapezoid:
					textRect = drawer.TryGetHeader(5400, false);
					break;
				case TShapeType.FlowChartManualOperation:
					textRect = drawer.TryGetHeader(4320, false);
					break;
				case TShapeType.Octagon:
					textRect = drawer.ParseReplies();
					break;
				case TShapeType.Hexagon:
					textRect = drawer.BinaryText(5400);
					break;
				case TShapeType.FlowChartPreparation:
					textRect = drawer.BinaryText(4320);
					break;
				case TShapeType.Pentagon:
					textRect = drawer.CtorBlank();
					break;
				case TShapeType.Plus:
					textRect = drawer.OnInlineSByte();
					break;
				case TShapeType.Can:
					textRect = drawer.QueryWithJoin(true);
					break;
				case TShapeType.FlowChartMagneticDisk:
					textRect = drawer.QueryWithJoin(false);
					break;
				case TShapeType.Cube:
					textRect = drawer.DeepClone();
					break;
				case TShapeType.Bevel:
					textRect = drawer.RegisterVar();
					break;
				case TShapeType.FoldedCorner:
					textRect = drawer.JobUnscheduled();
					break;
				case TShapeType.SmileyFace:
					textRect = drawer.BindSkip();
					break;
				case TShapeType.Donut:
					textRect = drawer.TypeAttr();
					break;
				case TShapeType.NoSmoking:
					textRect = drawer.ModulusTest();
					break;
				case TShapeType.Heart:
					textRect = drawer.AssertConstant();
					break;
				case TShapeType.LightningBolt:
					textRect = drawer.OnCommit();
					break;
				case TShapeType.Sun:
					textRect = drawer.RemoveRange();
					break;
				case TShapeType.Moon:
					textRect = drawer.FileNotFound();
					break;
				case TShapeType.Arc:
					textRect = drawer.AddKeywords();
					break;
				// BracketPair reuses the RoundRectangle drawer.
				case TShapeType.BracketPair:
					textRect = drawer.HighlightUpTo();
					break;
				case TShapeType.Plaque:
					textRect = drawer.GivenAssetPath();
					break;
				default: return false;
			}

			return true;
		}

		/// <summary>
		/// Second-stage dispatch for callouts, arrows, seals, flowchart symbols and host controls.
		/// Unmatched types fall to SwitchMode2, so every shape that reaches here gets a drawer
		/// call.
		/// </summary>
		private void DrawOtherShape(IEmbeddedObjects objects, FakePolicy1 drawer,
			int objectIndex, bool printAll, ref TUIRectangle textRect)
		{
			switch (drawer.ArrayRank)
			{
				#region Callouts
				case TShapeType.WedgeRectCallout:
					textRect = drawer.SetShouldRaise(false);
					break;
				case TShapeType.WedgeRRectCallout:
					textRect = drawer.SetShouldRaise(true);
					break;
				// The ellipse callout uses the same drawer as Ellipse.
				case TShapeType.WedgeEllipseCallout:
					textRect = drawer.Test1x1x0();
					break;
				#endregion
				#region Arrows
				case TShapeType.Arrow:
					textRect = drawer.EmailAddress(false);
					break;
				case TShapeType.LeftArrow:
					textRect = drawer.EmailAddress(true);
					break;
				case TShapeType.UpArrow:
					textRect = drawer.ConnectSslTo(true);
					break;
				case TShapeType.DownArrow:
					textRect = drawer.ConnectSslTo(false);
					break;
				case TShapeType.LeftRightArrow:
					textRect = drawer.ParseNull();
					break;
				case TShapeType.UpDownArrow:
					textRect = drawer.MarkLine();
					break;
				// QuadArrowCallout shares the QuadArrow drawer.
				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					textRect = drawer.ResizeAsync();
					break;
				case TShapeType.NotchedRightArrow:
					textRect = drawer.PagedQuery();
					break;
				case TShapeType.StripedRightArrow:
					textRect = drawer.TestSize();
					break;
				case TShapeType.HomePlate:
					textRect = drawer.RefreshPad();
					break;
				case TShapeType.Chevron:
					textRect = drawer.TheFirstRoute();
					break;
				#endregion
				#region "Seals"
				// The seals differ only in the two numbers passed to ToSnapshot: the first is the
				// count in the type name divided by four, and Seal8 to Seal32 all pass 2800.
				case TShapeType.Seal4:
					textRect = drawer.ToSnapshot(1, 8000);
					break;
				case TShapeType.Seal8:
					textRect = drawer.ToSnapshot(2, 2800);
					break;
				case TShapeType.Seal16:
					textRect = drawer.ToSnapshot(4, 2800);
					break;
				case TShapeType.Seal24:
					textRect = drawer.ToSnapshot(6, 2800);
					break;
				case TShapeType.Seal32:
					textRect = drawer.ToSnapshot(8, 2800);
					break;
				case TShapeType.Star:
					textRect = drawer.GetFieldSetter();
					break;
				case TShapeType.IrregularSeal1:
					textRect = drawer.UpsertData();
					break;
				case TShapeType.IrregularSeal2:
					textRect = drawer.NewDictionary();
					break;
				#endregion
				#region "Flowchart"
				case TShapeType.FlowChartTerminator:
					textRect = drawer.EnumFieldProps();
					break;
				case TShapeType.FlowChartManualInput:
					textRect = drawer.WriteCss();
					break;
				case TShapeType.FlowChartPunchedCard:
					textRect = drawer.DoSomething();
					break;
				case TShapeType.FlowChartSummingJunction:
					textRect = drawer.ReadText();
					break;
				case TShapeType.FlowChartOr:
					textRect = drawer.Enqueue();
					break;
				case TShapeType.FlowChartCollate:
					textRect = drawer.ReadElements();
					break;
				case TShapeType.FlowChartSort:
					textRect = drawer.ExecuteAsGet();
					break;
				case TShapeType.FlowChartMerge:
					textRect = drawer.LoadAssembly();
					break;
				case TShapeType.FlowChartOnlineStorage:
					textRect = drawer.ParseNumberNaN();
					break;
				case TShapeType.FlowChartDelay:
					textRect = drawer.PeekUpperChar();
					break;
				case TShapeType.FlowChartOffpageConnector:
					textRect = drawer.Unlock();
					break;
				case TShapeType.FlowChartDisplay:
					textRect = drawer.WriteZero();
					break;
				case TShapeType.FlowChartPredefinedProcess:
					textRect = drawer.SaveToStream();
					break;
				case TShapeType.FlowChartInternalStorage:
					textRect = drawer.AccessibleRule();
					break;
				#endregion
				#region Others
				// Host controls land here because DrawShape sends them to DrawShapeGeometry even
				// when JumpList is set.
				case TShapeType.HostControl:
					textRect = DrawHostControl(objects, drawer, objectIndex, FontCache, printAll);
					break;

				default:
					textRect = drawer.SwitchMode2();
					break;
				#endregion
			}
		}

		/// <summary>
		/// Picks the drawing for a host control by its ObjectType and returns the text area. Charts
		/// are rendered through GetMongoQuery and return TabControl1. Check boxes and option
		/// buttons first draw through ConvertOrCast with false. Combo box, list box, spinner and
		/// scroll bar also get FontCache and CellCoords. Unlisted types are drawn the way
		/// DrawBasicShape draws a picture frame.
		/// </summary>
		private TUIRectangle DrawHostControl(IEmbeddedObjects objects, FakePolicy1 drawer, int objectIndex, MainPage fontCache, bool printAll)
		{
			switch (drawer.ThisBinding.ObjectType)
			{
				case TObjectType.Chart:
					// The drawer is cast to SpritePackage and wrapped in a PdbLine for
					// GetMongoQuery.
					GetMongoQuery(new PdbLine((SpritePackage)drawer), objectIndex, fontCache, printAll);
					return drawer.TabControl1;

				case TObjectType.CheckBox:
					drawer.ConvertOrCast(objects, objectIndex, false);
					return drawer.EndAbortCopy(objectIndex);

				case TObjectType.OptionButton:
					drawer.ConvertOrCast(objects, objectIndex, false);
					return drawer.FieldTypeOf(objectIndex);

				case TObjectType.GroupBox:
					return drawer.WriteEnumValue(objectIndex);

				case TObjectType.Button:
					return drawer.CheckEof();

				case TObjectType.ComboBox:
					return drawer.GetUserState(objectIndex, FontCache, CellCoords);

				case TObjectType.ListBox:
					return drawer.TestOneInt(objectIndex, FontCache, CellCoords);

				case TObjectType.Spinner:
					return drawer.AddEndpoint(objectIndex, FontCache, CellCoords);

				case TObjectType.ScrollBar:
					return drawer.ButtonClick(objectIndex, FontCache, CellCoords);

				case TObjectType.Label:
					TUIRectangle r = drawer.TabControl1;
					// Labels widen and heighten their text area by 2 points scaled by Zoom: at
					// zoom 1.5 a 60 by 20 area becomes 63 by 23, with left and top unchanged.
					double a = 2 * Zoom;
					return new TUIRectangle(r.Left, r.Top, r.Width + a, r.Height + a);

				default:
					drawer.ConvertOrCast(objects, objectIndex, true);
					return drawer.TabControl1;
			}
		}
		#endregion

		#region Printing


		/// <summary>
		/// Renders a chart object. It fetches the chart for objectIndex and the drawer's object
		/// path, and returns without drawing when there is no chart or it has no series. Otherwise
		/// it calls chartDrawer.DestroyCaret with the chart and font cache, then draws the chart's
		/// own objects through WordBoundary4 with the chart as the IEmbeddedObjects source.
		/// </summary>
		public void GetMongoQuery(PdbLine chartDrawer, int objectIndex, MainPage fontCache, bool printAll)
		{
			ExcelChart ch = chartDrawer.IsVirtual.GetChart(objectIndex, chartDrawer.ThisBinding.ObjectPathAbsolute);

			if (ch == null || ch.SeriesCount == 0) return;
			chartDrawer.DestroyCaret(ch, fontCache);

			UniquePolicy flashObjects = new UniquePolicy();

			// Chart objects are numbered from 1. InitialState records each number so that
			// WordBoundary4 and DrawShape pass it back as the object index.
			for (int i = 1; i <= ch.ObjectCount; i++)
			{
				TShapeProperties sp = ch.GetObjectProperties(i, true);
				sp.InitialState = i;

				flashObjects.GetEnvVarName(sp);
			}

			// The range 1,1,1,1 is passed with TabControl1 as the child-anchor parent and
			// SetMethodProps as the plain parent rectangle; nothing is drawn when the chart has no
			// objects.
			if (flashObjects.TextBox > 0) WordBoundary4(ch, flashObjects, new TXlsCellRange(1, 1, 1, 1), chartDrawer.TabControl1, chartDrawer.SetMethodProps(), printAll);
		}


		#endregion

		#region DrawTextString
		/// <summary>
		/// Draws a shape's text into textRect, inset by margins, with alignment, rotation and font
		/// taken from the shape. It returns early for empty text and for the text-effect range that
		/// BaseModel draws. The Canvas.CheckNotNull call here is matched by MultipleItems in the
		/// finally.
		/// </summary>
		internal void IListRemoveAt(TShapeProperties shape, TUIRectangle textRect)
		{

			if (shape.Text == null || shape.Text.Length == 0) return;
			if (shape.ShapeType >= TShapeType.TextPlainText && shape.ShapeType <= TShapeType.TextCanDown) return;


			Canvas.CheckNotNull();
			try
			{
				// Margins are stored in 12700ths of a point. The defaults 91440 and 45720 give 7.2
				// and 3.6 points times Zoom, so at zoom 2 the left inset is 14.4 points.
				double dxTextLeft = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0 * Zoom;
				double dxTextRight = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0 * Zoom;
				double dyTextTop = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0 * Zoom;
				double dyTextBottom = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0 * Zoom;

				// When fit-text-to-shape is set, fixed insets replace the stored ones and are not
				// multiplied by Zoom.
				if (shape.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					dxTextLeft = 1.44;
					dxTextRight = 0;
					dyTextTop = 1.8;
					dyTextBottom = 0;
				}

				// A text rect narrower than its two insets gives a negative width; no clamping
				// happens here.
				TUIRectangle textArea = new TUIRectangle(textRect.Left + dxTextLeft, textRect.Top + dyTextTop, textRect.Width - dxTextLeft - dxTextRight, textRect.Height - dyTextTop - dyTextBottom);
				// Check boxes, option buttons and group boxes pass false in the isNotControl slot
				// of TimeSpanTest.
				bool isNotControl = shape.ObjectType != TObjectType.CheckBox && shape.ObjectType != TObjectType.OptionButton && shape.ObjectType != TObjectType.GroupBox;
				THFlxAlignment hAlign = THFlxAlignment.left;
				TVFlxAlignment vAlign = TVFlxAlignment.top;
				FlashTarget horizontalMode = FlashTarget.FillProperty;
				ConfigLog verticalMode = ConfigLog.CaseLabelRole;

				// Bits 4 to 6 of TextFlags hold vertical alignment: 2 middle, 3 bottom, 4
				// justified, anything else top. For TextFlags 0x24, (0x20)>>4 = 2 gives middle.
				switch ((shape.TextFlags & 0x70) >> 4)
				{
					case 0x02:  //middle
						vAlign = TVFlxAlignment.center;
						verticalMode = ConfigLog.FirstEvent;
						break;

					case 0x03:  //bottom
						vAlign = TVFlxAlignment.bottom;
						verticalMode = ConfigLog.LeftOverBytes;
						break;

					case 0x04:  //justified
						vAlign = TVFlxAlignment.justify;
						verticalMode = ConfigLog.CaseLabelRole;
						break;
				}

				// Bits 1 to 3 hold horizontal alignment: 2 center, 3 right, 4 justified, anything
				// else left. For 0x24, (0x04)>>1 = 2 gives center.
				switch ((shape.TextFlags & 0x0E) >> 1)
				{
					case 0x02:  //center
						horizontalMode = FlashTarget.UTF8NoBom;
						hAlign = THFlxAlignment.center;
						break;

					case 0x03:  //right
						horizontalMode = FlashTarget.JobMgr;
						hAlign = THFlxAlignment.right;
						break;

					case 0x04:  //justified
						horizontalMode = FlashTarget.FillProperty;
						hAlign = THFlxAlignment.justify;
						break;
				}

				double Rotation = 0;
				bool verticalText = false;

				// TextRotation 1 sets verticalText, 2 and 3 rotate the text by 90 and -90, and
				// other values leave it unrotated.
				switch (shape.TextRotation)
				{
					case 1:
						verticalText = true;
						break;

					case 2:
						Rotation = 90;
						break;

					case 3:
						Rotation = -90;
						break;
				}

				// These are the defaults when no theme font applies: black Arial with Size20 200.
				TUIColor fontColor = Colors.Black;
				TFlxFont font = new TFlxFont();
				font.Name = "Arial";
				font.Size20 = 200;

				// A theme font with scheme Minor or Major overrides the name, using its Latin
				// typeface, and the color; scheme None keeps the defaults.
				if (shape.ShapeThemeFont != null)
				{
					TThemeFontScheme fontScheme = Workbook.GetThemeNoClone().Elements.FontScheme;
					TThemeFont tfont = null;
					switch (shape.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							tfont = null;
							break;

						case TFontScheme.Minor:
							tfont = fontScheme.MinorFont;
							break;

						case TFontScheme.Major:
							tfont = fontScheme.MajorFont;
							break;
					}

					if (tfont != null)
					{
                        font.Name = tfont.Latin.TypefaceName(Workbook);
                        fontColor = shape.ShapeThemeFont.ThemeColor.ToColor(Workbook);
					}
				}

				StringCrypto styleInfo = new StringCrypto(TFlxFontStyles.None);
				Canvas.DeleteTestCase(AttributedNode.NullStatement, null);
				// Tabs become spaces before the rich string reaches TimeSpanTest.
				StubConnection richText = new StubConnection(EnqueuWorkItem(shape.TextAsRichString(Workbook)), TFlxReadingOrder.Context);
				RepositoryStub.TimeSpanTest(Workbook, Canvas, FontCache, Zoom, DrawFlag, CellCoords,
					-1, -1, ref textArea, ref textRect, null, true, false, 0, isNotControl, false,
					hAlign, vAlign, Rotation, verticalText, font, ref fontColor, ref styleInfo, ref horizontalMode, verticalMode, 0, richText, false, true, 0, null, false, false);
				Canvas.NotPseudoClass();
			}
			finally
			{
				Canvas.MultipleItems();
			}
		}

		/// <summary>
		/// Replaces every tab in the rich text with eight spaces, so a tab always takes the width
		/// of eight spaces.
		/// </summary>
		internal static TRichString EnqueuWorkItem(TRichString text)
		{
			return text.Replace("\t", "        ");
		}
		#endregion


		#region Public Methods

/// <summary>
/// Renders one object to an image. Comments and objects without an anchor yield null. It sizes the
/// image with CalcImageCoords and returns null on failure, or when returnImage is false, by which
/// point the out parameters are already filled. Otherwise it draws the object with a new
/// StorageChaser on the image builder's canvas, hiding nothing and printing all, and returns the
/// generated image.
/// </summary>
public static TUIImage IsBaseMethod(ExcelFile workbook, double dpi, TUISmoothingMode smoothingMode, bool antiAliasing, TUIInterpolationMode interpolationMode, int objectIndex, TShapeProperties shapeProperties, bool returnImage, TUIColor backgroundColor, double zoom, out TPointF origin, out TUIRectangle imageRect, out TUISize imageSizePixels)
{
	TShapeProperties sp = shapeProperties;
	origin = TPointF.Empty;
	imageRect = TUIRectangle.Empty;
	imageSizePixels = TUISize.Empty;


	if (sp.ObjectType == TObjectType.Comment) return null;
	// A path ending in a backslash and 0 names the first child of a group, so the parent's
	// properties are fetched instead and the whole group is rendered. For example, a path of
	// backslash 3 backslash 0 becomes backslash 3.
	if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith("\\0")) sp = workbook.GetObjectProperties(-1, sp.ObjectPathAbsolute.Substring(0, sp.ObjectPathAbsolute.Length - 2), true);

	TClientAnchor anchor = sp.NestedAnchor;
	if (anchor == null) return null;


	UniquePolicy flashObjects = new UniquePolicy();

	sp.InitialState = objectIndex;
	flashObjects.GetEnvVarName(sp);
	double imageWidth;
	double imageHeight;

	int iwidth;
	int iheight;
	double left;
	double top;
	TUIRectangle shapeRectInPoints;
	if (!CalcImageCoords(workbook, dpi, zoom, sp, ref origin, ref imageRect, ref imageSizePixels, anchor, out imageWidth, out imageHeight, out shapeRectInPoints, out iwidth, out iheight, out left, out top)) return null;
	if (!returnImage) return null;


	// The builder is sized to the padded pixel size from CalcImageCoords; a MainPage font cache is
	// created per call and disposed with it.
	using (OperatorInfo imageBuilder = OperatorInfo.GetSigningHost(dpi, smoothingMode, antiAliasing, interpolationMode, backgroundColor, iwidth, iheight))
	{
		using (MainPage parent = new MainPage())
		{
			Action2 gc = imageBuilder.ReadLine();
			// TestIPv4 in the finally always runs before GenerateMethod builds the result.
			gc.IsHtmlResponse();
			try
			{
				// EntryAuto is built from the offsets and the unzoomed image size and becomes
				// CellCoords, which CalcAnchorRect uses for cell-anchored shapes. The rotated
				// bounds serve as both parent rectangles.
				EntryAuto coords = new EntryAuto(new TUIRectangle(left, top, imageWidth, imageHeight), zoom);
				StorageChaser renderer = new StorageChaser(workbook, gc, parent, zoom, THidePrintObjects.None, false, coords, imageRect);

				renderer.WordBoundary4(workbook, flashObjects, TXlsCellRange.FullRange(), shapeRectInPoints, shapeRectInPoints, true);
			}
			finally
			{
				gc.TestIPv4();
			}
		}

		return imageBuilder.GenerateMethod();
	}
}

/// <summary>
/// Works out the image size and placement for one object. It takes the size in points from the
/// anchor, scaled by GetNestedAnchor's multiplier for nested objects, and rejects negative sizes or
/// zero in both directions. It then zooms the size, swaps sides for near-vertical rotation and
/// grows it to the rotated bounds including shadows. Pixel size is ceil(points * dpi / 72) + 1, so
/// 100 points at 96 dpi give 134 + 1 = 135.
/// </summary>
private static bool CalcImageCoords(ExcelFile workbook, double dpi, double zoom, TShapeProperties shape, ref TPointF origin, ref TUIRectangle imageRect, ref TUISize imageSizePixels, TClientAnchor clientAnchor, out double imageWidth, out double imageHeight, out TUIRectangle shapeRect, out int widthPixels, out int heightPixels, out double offsetX, out double offsetY)
{
	shapeRect = TUIRectangle.Empty;
	widthPixels = 0;
	heightPixels = 0;
	offsetX = 0;
	offsetY = 0;

	double Rotation = 0;

	if (shape.ShapeOptions != null)
	{
		Rotation = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
		if (shape.FlipH ^ shape.FlipV) Rotation = -Rotation;
	}

	imageWidth = 0;
	imageHeight = 0;

	TClientAnchor anchor = clientAnchor;
	TUISize multiplier = new TUISize(1, 1);

	string path = shape.ObjectPathAbsolute;
	if (anchor.ChildAnchor != null || IsNestedPath(path))
	{
		if (!GetNestedAnchor(workbook, path, ref anchor, ref multiplier))
			return false;
	}

	anchor.CalcImageCoordsInPoints(ref imageHeight, ref imageWidth, workbook);
	imageHeight *= multiplier.Height;
	imageWidth *= multiplier.Width;

	// A zero width with a non-zero height, or the reverse, is still accepted.
	if (imageWidth < 0 || imageHeight < 0) return false;
	if (imageWidth == 0 && imageHeight == 0) return false;

	imageRect = new TUIRectangle(0, 0, imageWidth * zoom, imageHeight * zoom);
	bool hasChanged = SwapSidesIfRotated(ref imageRect, Rotation);

	// shapeRect is in zoomed points and may start at negative coordinates when rotation or shadows
	// reach left or up.
	shapeRect = GetRotatedBounds(imageRect.Height, imageRect.Width, shape, Rotation);

	widthPixels = (int)Math.Ceiling(shapeRect.Width * dpi / 72.0) + 1;
	heightPixels = (int)Math.Ceiling(shapeRect.Height * dpi / 72.0) + 1;

	imageSizePixels = new TUISize(widthPixels, heightPixels);

	// imageRect covers the whole pixel grid in points, so 135 pixels at 96 dpi give 101.25 points,
	// slightly more than the shape.
	imageRect = new TUIRectangle(shapeRect.Left, shapeRect.Top, widthPixels * 72 / dpi, heightPixels * 72 / dpi);

	// The offsets move drawing so that the bounds' top-left lands at 0,0. When the sides were
	// swapped, they also add half of imageHeight - imageWidth to X and subtract it from Y, using
	// the unzoomed sizes.
	offsetX = hasChanged? (imageHeight - imageWidth) / 2 - shapeRect.X : -shapeRect.X;
	offsetY = (hasChanged ? -(imageHeight - imageWidth) / 2 - shapeRect.Y : -shapeRect.Y) ;

	// origin is the anchor's Dx1 and Dy1 in points, minus these offsets.
	origin = new TPointF(anchor.Dx1Points(workbook) - offsetX, anchor.Dy1Points(workbook) - offsetY);

	return true;
}

/// <summary>
/// True when the path has a backslash after its first character, that is, more than one element:
/// backslash 3 backslash 1 is nested, backslash 3 alone is not, and null or empty is not.
/// </summary>
private static bool IsNestedPath(string path)
{
	if (string.IsNullOrEmpty(path)) return false;
	return path.Substring(1).Contains("\\");
}

/// <summary>
/// Walks a path such as backslash 3 backslash 1 from the top-level object. The first element is the
/// index passed to GetObjectProperties, and that object's NestedAnchor becomes anchor; each later
/// element is a 0-based child index. Every child must have a child anchor, whose Dx2-Dx1 and
/// Dy2-Dy1 multiply into multiplier, so a child spanning 0.25 to 0.75 halves the size. It returns
/// false for a missing leading backslash, a non-numeric or out-of-range element, or a negative
/// factor.
/// </summary>
private static bool GetNestedAnchor(ExcelFile workbook, string path, ref TClientAnchor anchor, ref TUISize multiplier)
{
	string s = path;
	if (!s.StartsWith("\\")) return false;
	s = s.Substring(1);
	int nextPathElementStart = s.IndexOf("\\");
	if (nextPathElementStart < 0) nextPathElementStart = s.Length;

	if (nextPathElementStart <= 0) return false;

	s = s.Substring(0, nextPathElementStart);

	int firstIndex;
	if (!int.TryParse(s, out firstIndex)) return false;

	TShapeProperties sp = workbook.GetObjectProperties(firstIndex, true);
	anchor = sp.NestedAnchor;

	// nextPathElementStart now indexes, in path itself, the backslash before the next element; the
	// +1 accounts for the stripped leading backslash. For backslash 3 backslash 1 it is 2, and the
	// element read is 1.
	nextPathElementStart++;
	while (nextPathElementStart + 1 < path.Length)
	{
		int nextnextPathElementStart = path.IndexOf("\\", nextPathElementStart + 1);
		if (nextnextPathElementStart < 0) nextnextPathElementStart = path.Length;
		int nextIndex;
		if (!int.TryParse(path.Substring(nextPathElementStart + 1, nextnextPathElementStart - nextPathElementStart - 1), out nextIndex)) return false;

		if (nextIndex < 0 || nextIndex >= sp.ChildrenCount) return false;

		// Children is 1-based, hence nextIndex + 1.
		sp = sp.Children(nextIndex + 1);
		if (sp.NestedAnchor == null || sp.NestedAnchor.ChildAnchor == null) return false;
		TChildAnchor childCoords = sp.NestedAnchor.ChildAnchor;

		// Factors multiply down the levels: 0.5 and then 0.4 leave 0.2.
		multiplier.Width *= childCoords.Dx2 - childCoords.Dx1;
		if (multiplier.Width < 0) return false;
		multiplier.Height *= childCoords.Dy2 - childCoords.Dy1;
		if (multiplier.Height < 0) return false;

		nextPathElementStart = nextnextPathElementStart;
	}
	return true;
}

/// <summary>
/// Returns the axis-aligned bounds of a width-by-height rect at the origin after rotation and
/// shadows; the result can start at negative coordinates.
/// </summary>
private static TUIRectangle GetRotatedBounds(double height, double width, TShapeProperties shape, double rotation)
{
	TUIRectangle r = new TUIRectangle(0, 0, width, height);

	TUIRectangle result = r;

	AddRotationAndShadow(shape, r, ref result, rotation);

	return result;
}

/// <summary>
/// Rotates bounds about their own center. Then, for shapes with fshadowObscured set (argument 1),
/// it unions in one or two shadow copies of the unrotated rect. Each copy is offset by
/// RemoveTopLevel at zoom 1, normalized with MakePositive and rotated about its own center.
/// </summary>
private static void AddRotationAndShadow(TShapeProperties shape, TUIRectangle rect,
 ref TUIRectangle bounds, double rotation)
{
	RotateRect(shape, bounds, ref bounds, rotation);

	if (shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
	{
		int maxshadow = 1;
		WhenFooFilter stype = WhenFooFilter.Deserialize;
		if (shape.ShapeOptions != null) stype = (WhenFooFilter)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

		// The same two shadow types that get an extra pass in WordBoundary4 add a second copy
		// here.
		if (stype == WhenFooFilter.ValidPassword || stype == WhenFooFilter.MockModule3)
		{
			maxshadow = 2;
		}

		for (int shadow = 0; shadow < maxshadow; shadow++)
		{

			TUIRectangle itemBox = rect;
			// The loop passes shadow numbers 1 and 2; RemoveTopLevel uses the second-shadow
			// offsets only for number 2.
			RemoveTopLevel(1, shape, ref itemBox, shadow + 1);
			itemBox.MakePositive();

			RotateRect(shape, itemBox, ref itemBox, rotation);
			bounds = TUIRectangle.Union(itemBox, bounds);
		}
	}
}


/// <summary>
/// Gives the new X of point after turning it about center. Y is measured upwards as center.Y -
/// point.Y because screen Y grows down. Only X is written, so RotateRect uses each corner for a
/// single axis.
/// </summary>
private static void RotateX(TPointF center, double sin, double cos, ref TPointF point)
{
	point.X = center.X + (point.X - center.X) * cos  - (center.Y - point.Y) * sin;
}

/// <summary>
/// Gives the matching new Y, turned back into screen direction by subtracting from center.Y; only Y
/// is written.
/// </summary>
private static void RotateY(TPointF center, double sin, double cos, ref TPointF point)
{
	point.Y = center.Y - ((point.X - center.X) * sin + (center.Y - point.Y) * cos);

}

/// <summary>
/// Replaces rect with the axis-aligned box of rect turned by rotation about the center of
/// reference; a zero rotation leaves it unchanged. Only the two corners that give the extreme X and
/// the two that give the extreme Y are rotated.
/// </summary>
private static void RotateRect(TShapeProperties shape, TUIRectangle reference, ref TUIRectangle rect, double rotation)
{
	if (rotation == 0) return;

	// The angle is negated and brought into 0..360: rotation -90 gives 90, and rotation 30 gives
	// 330.
	double ang = -rotation;
	while (ang < 0) ang += 360;
	ang = ang % 360;

	// Which corners are extreme depends on the quadrant, so outside the noSwap ranges their roles
	// are exchanged. Example: rect 0,0,100,40 with rotation -90 swaps and ends at X 30..70, Y
	// -30..70, the same 40 by 100 box that SwapSidesIfRotated gives.
	bool noSwap = ang < 90 || (ang > 180 && ang < 270);

	TPointF BR = new TPointF(rect.Right, rect.Bottom);
	TPointF TL = new TPointF(rect.Left, rect.Top);
	TPointF TR = new TPointF(rect.Right, rect.Top);
	TPointF BL = new TPointF(rect.Left, rect.Bottom);

	if (!noSwap)
	{
		var TlToBr = BR;
		BR = TR;
		TR = TlToBr;

		var TrToBl = TL;
		TL = BL;
		BL = TrToBl;
	}

	TPointF c = new TPointF((reference.Left + reference.Right) / 2, (reference.Top + reference.Bottom) / 2);

	double rad = ang * Math.PI / 180;

	// srd holds the cosine and crd the sine; they are passed to RotateX and RotateY as cos and
	// sin.
	double srd = Math.Cos(rad);
	double crd = Math.Sin(rad);

	RotateX(c, crd, srd, ref BR);
	RotateX(c, crd, srd, ref TL);

	RotateY(c, crd, srd, ref TR);
	RotateY(c, crd, srd, ref BL);

	rect = TUIRectangle.FromLTRB(Math.Min(BR.X, TL.X), Math.Min(TR.Y, BL.Y), Math.Max(BR.X, TL.X), Math.Max(TR.Y, BL.Y));
}



		#endregion

		#region Serialization
		/// <summary>
		/// Writes one object as XML through a CInt64Id canvas, either to outStream or to an
		/// in-memory string. Sizing uses CalcImageCoords with a fixed dpi of 90. Comments, objects
		/// without an anchor and failed sizing return null. When outStream is set the returned
		/// string is empty, since only the StringBuilder path fills output.
		/// </summary>
		internal static string ExecuteGit(Stream outStream, ExcelFile workbook,
			int objectIndex, TShapeProperties shapeProperties,
			TUIColor backgroundColor, double zoom,
			TSVGExportType exportType,
			string idPrefix, string title, string description, IEnumerable<TSVGAttribute> attributes,
			System.Text.Encoding encoding,
			out TPointF origin, out TUIRectangle imageRect)
		{
			origin = TPointF.Empty;
			imageRect = TUIRectangle.Empty;
			TUISize imageSizePixels = TUISize.Empty;

			if (shapeProperties.ObjectType == TObjectType.Comment) return null;
			TClientAnchor anchor = shapeProperties.NestedAnchor;
			if (anchor == null) return null;

			UniquePolicy flashObjects = new UniquePolicy();

			shapeProperties.InitialState = objectIndex;
			flashObjects.GetEnvVarName(shapeProperties);
			double imageWidth;
			double imageHeight;

			int iwidth;
			int iheight;
			double left;
			double top;
			TUIRectangle shapeRectInPoints;
			if (!CalcImageCoords(workbook, 90, zoom, shapeProperties, ref origin, ref imageRect, ref imageSizePixels, anchor, out imageWidth, out imageHeight, out shapeRectInPoints, out iwidth, out iheight, out left, out top))
				return null;


			StringBuilder output = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			if (encoding != null) settings.Encoding = encoding;
			// Export type 0 gets an explicit xml processing instruction carrying the version, the
			// encoding (utf-8 when none is given) and standalone "no"; other types omit the
			// declaration.
			settings.OmitXmlDeclaration = (int)exportType != 0;
			XmlWriter writer = outStream == null ? XmlWriter.Create(output, settings) : XmlWriter.Create(outStream, settings);
			try
			{
				using (MainPage fontCache = new MainPage())
				{
					if ((int)exportType == 0)
					{
						string encodingName = encoding == null ? "utf-8" : encoding.WebName;
						 writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encodingName + "\" standalone = \"no\"");
					}


					CInt64Id svgCanvas = new CInt64Id(writer, idPrefix, false);
					// The header receives the unzoomed object size from CalcImageCoords.
					svgCanvas.AddToTextView(title, description, new TUISize(imageWidth, imageHeight), attributes);

					// IsHtmlResponse and TestIPv4 bracket the drawing as in IsBaseMethod; GetKey
					// and WriteEndDocument run only after that pair completes.
					svgCanvas.IsHtmlResponse();
					try
					{
						EntryAuto coords = new EntryAuto(new TUIRectangle(left, top, imageWidth, imageHeight), zoom);
						StorageChaser renderer = new StorageChaser(workbook, svgCanvas, fontCache, zoom, THidePrintObjects.None, false, coords, imageRect);

						renderer.WordBoundary4(workbook, flashObjects, TXlsCellRange.FullRange(), shapeRectInPoints, shapeRectInPoints, true);
					}
					finally
					{
						svgCanvas.TestIPv4();
					}

					svgCanvas.GetKey();
					writer.WriteEndDocument();
				}
			}
			finally
			{
				// The writer is closed even on failure, and closing flushes it before output is
				// read.
				writer.Close();
			}
			return output.ToString();
		}
	#endregion
	}
}
