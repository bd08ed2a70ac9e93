/*
 * Draws a list of drawing objects onto an output target and also exports one object as a bitmap or
 * as SVG. EnqueueEvents filters the shapes and runs DrawShape on each in several passes that share
 * one UntypedExpr: a clipping pass, one or two shadow passes, then a final Setter pass that draws
 * the shape, its text and its hyperlink. DrawShape finds the rectangle through CalcShapeRect and
 * CalcAnchorRect, applies rotation and flip transforms, chooses a drawing routine by shape type,
 * and recurses into group children. CountInCommon and CanTemplate size the output with
 * CalcImageGeometry, including rotation and shadow bounds, then build a fresh instance over a new
 * target and call EnqueueEvents for that single shape. Each transform or group opened on the g
 * target is closed in a finally block, so the open and close calls stay balanced even when drawing
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class CronTrigger
	{
		[Borrower]
		private readonly ExcelFile Workbook;
		/// <summary>
		/// Receives the constructor's canvas argument; every drawing call in this class goes
		/// through it.
		/// </summary>
		private readonly MailTarget g;
		[Borrower]
		private readonly JsonException fi;
		/// <summary>
		/// Multiplies every point-based offset and margin below; the export paths pass the dpi
		/// value here.
		/// </summary>
		private readonly double zoom;
		/// <summary>
		/// Flags tested bitwise: the Images bit suppresses all shape drawing and the Hyperlynks bit
		/// suppresses link areas.
		/// </summary>
		private readonly THidePrintObjects di;
		private readonly bool Svg;
		private readonly bool PrintDrawing;
		/// <summary>
		/// Turns client anchors into page rectangles, and is handed on to control and text drawing.
		/// </summary>
		private readonly OperatorInfo GdiTransform;
		/// <summary>
		/// Passed to every InsertCommand as its page rectangle; the export paths set it to the
		/// computed image rectangle.
		/// </summary>
		private readonly TUIRectangle DrawingPage;

		/// <summary>
		/// Only stores its arguments; every field is readonly, so each render setting needs its own
		/// instance.
		/// </summary>
		internal CronTrigger(ExcelFile workbook, MailTarget canvas, JsonException fi, double zoom, THidePrintObjects di, bool svg, bool printDrawing, OperatorInfo gdiTransform, TUIRectangle pageSize)
		{
			this.Workbook = workbook;
			g = canvas;
			this.fi = fi;
			this.zoom = zoom;
			this.di = di;
			Svg = svg;
			PrintDrawing = printDrawing;
			GdiTransform = gdiTransform;
			DrawingPage = pageSize;
		}

		/// <summary>
		/// Normalizes the angle into [0, 360), then swaps width and height around the unchanged
		/// center when the angle is nearer to a quarter turn than to a half turn. Example:
		/// (0,0,100,40) at 90 or at -90 gives center (50,20), X = 50-20 = 30, Y = 20-50 = -30, size
		/// 40x100. The return value tells whether a swap happened.
		/// </summary>
		private static bool SwapIfRotated(ref TUIRectangle rect, double degrees)
		{
			while (degrees < 0) degrees += 360;
			degrees %= 360;

			// Covers 45 up to but not including 135, and 225 up to but not including 315; any
			// other angle leaves the rectangle unchanged.
			if (degrees >= 45 && degrees < 135 || degrees >= 225 && degrees < 315)
			{
				double cx = rect.X + rect.Width / 2;
				double cy = rect.Y + rect.Height / 2;
				double w2 = rect.Width / 2;
				double h2 = rect.Height / 2;
				rect.X = cx - h2;
				rect.Y = cy - w2;

				double t = rect.Width;
				rect.Width = rect.Height;
				rect.Height = t;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns false, with r left empty, when a cell-based anchor lies wholly outside
		/// cellRange, so the caller treats the shape as not placed on this page.
		/// </summary>
		private bool CalcAnchorRect(TClientAnchor clientAnchor, TChildAnchor childAnchor, TXlsCellRange cellRange, TUIRectangle sheetrect, double rotation, out TUIRectangle r)
		{
			r = TUIRectangle.Empty;
			TClientAnchor anchor = clientAnchor;
			// For chart coordinates the anchor is a fraction of sheetrect: a child anchor gives
			// fractions directly, while a client anchor is read in units of 1/4000. Example: Col1
			// = 1000 on a 400-wide rect gives Left + 100.
			if (anchor.ChartCoords)
			{
				if (childAnchor != null)
				{
					r = TUIRectangle.FromLTRB(sheetrect.Left + sheetrect.Width * childAnchor.Dx1 , sheetrect.Top + sheetrect.Height * childAnchor.Dy1, sheetrect.Left + sheetrect.Width * childAnchor.Dx2, sheetrect.Top + sheetrect.Height * childAnchor.Dy2);
				}
				else
				{
					r = TUIRectangle.FromLTRB(sheetrect.Left + sheetrect.Width * anchor.Col1 / 4000d, sheetrect.Top + sheetrect.Height * anchor.Row1 / 4000d, sheetrect.Left + sheetrect.Width * anchor.Col2 / 4000d, sheetrect.Top + sheetrect.Height * anchor.Row2 / 4000d);
				}
			}
			else
			{
				// Rejects anchors that do not overlap the range on either axis; partial overlap
				// still continues.
				if (anchor.Col1 > cellRange.Right || anchor.Row1 > cellRange.Bottom) return false;
				if (anchor.Col2 < cellRange.Left || anchor.Row2 < cellRange.Top) return false;

				r = GdiTransform.OnToolAdded(cellRange, sheetrect, anchor);
			}

			// Child-rect mapping and the rotation swap apply to both branches, so the result is
			// the unrotated box that is later rotated around its center.
			r = clientAnchor.CalcChildRect(r);
			SwapIfRotated(ref r, rotation);
			return true;
		}

		/// <summary>
		/// The shadow argument also forces drawing of shapes whose Print flag is off; TestSaveClass
		/// and the export paths rely on this.
		/// </summary>
		public void EnqueueEvents(IEmbeddedObjects Parent, StackAlloc shapeList, TXlsCellRange cellRange, TUIRectangle sheetrect, TUIRectangle pagerect, bool shadow)
		{
			if ((di & THidePrintObjects.Images) != 0) return;
			for (int i = 0; i < shapeList.DataUnitType; i++)
			{
				TShapeProperties shape = shapeList[i];

				int shapeId = shape.TargetRole;

				// A shape whose LabelText is null is measured against pagerect; any other shape is
				// measured against sheetrect.
				TUIRectangle dr = shape.LabelText == null? pagerect: sheetrect;
				if ((shape.Print || shadow) && shape.Visible && shape.ObjectType != TObjectType.Comment)
				{
					// Opens a tagged object with the alternate text; the matching TestJoin comes
					// after the final pass.
					g.IsAmbiguous(GetObjectTag(shape.ObjectType), shape.GetAlternateText());
					// isInside becomes true when the clipping pass opens the state that the
					// finally block must close with PutContentType; needsEnd only absorbs the same
					// flag from the later passes.
					bool isInside = false;
					bool needsEnd = false;
					try
					{
						UntypedExpr par = new UntypedExpr(GuidSerializer.CheckRed, 1);
						// The first pass uses Exclude clipping. DrawShape only draws in it for a
						// shadowed shape whose shadow is marked obscured.
						DrawShape(Parent, shapeId, shape, cellRange, dr, par, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref isInside, shadow, false);

						// Reset after the first pass because DrawShape can overwrite ConfirmMore
						// on this shared object.
						par.ConfirmMore = GuidSerializer.IgnoredObject;
						SeatsReserved shadowType = SeatsReserved.InstanceFields;
						if (shape.ShapeOptions != null)
						{
							shadowType = (SeatsReserved)(int)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
						}

						// These two shadow types draw a second shadow with Modifications = 2,
						// which makes LoadDbiStream use the second offset. This runs before the
						// primary shadow pass.
						if (shadowType == SeatsReserved.DevFabric || shadowType == SeatsReserved.ThreadKey)
						{
							par.Modifications = 2;
							DrawShape(Parent, shapeId, shape, cellRange, dr, par, TClippingStyle.None, TUIRectangle.Empty, false, ref needsEnd, shadow, false);
						}

						par.Modifications = 1;
						DrawShape(Parent, shapeId, shape, cellRange, dr, par, TClippingStyle.None, TUIRectangle.Empty, false, ref needsEnd, shadow, false);
					}
					finally
					{
						if (isInside) g.PutContentType();
					}

					bool allowLinks = (di & THidePrintObjects.Hyperlynks) == 0;
					// The final pass uses a fresh Setter parameter, so changes the shadow passes
					// made to par do not carry over. Only this pass draws the shape body and, when
					// allowed, hyperlink areas.
					DrawShape(Parent, shapeId, shape, cellRange, dr, new UntypedExpr(GuidSerializer.Setter, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref needsEnd, shadow, allowLinks);

					g.TestJoin();
				}
			}
		}

		/// <summary>
		/// Charts get their own tag value and every other object type gets the same shared one.
		/// </summary>
		private ValSeq GetObjectTag(TObjectType ObjectType)
		{
			switch (ObjectType)
			{
				case TObjectType.Chart:
					return ValSeq.ReadOnlyField;

				default:
					return ValSeq.SizeElement;
			}
		}

		/// <summary>
		/// The outputs are the rectangle, the signed rotation, whether the rectangle is usable,
		/// whether a rotation transform is needed (push), and whether a flip is present (pop). push
		/// and pop stay false when the rectangle is unusable.
		/// </summary>
		private void CalcShapeRect(TXlsCellRange cellRange, TUIRectangle sheetrect, TShapeProperties shp, TUIRectangle pagerect, bool checkDocState, out TUIRectangle childrect, out double rotation, out bool used, out bool push, out bool pop)
		{
			push = false;
			pop = false;

			childrect = new TUIRectangle();
			rotation = 0;
			if (shp.ShapeOptions != null)
			{
				// Rotation is stored as 16.16 fixed point. It is negated when exactly one flip is
				// set, because a single mirror reverses the direction of rotation.
				rotation = shp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (shp.FlipH ^ shp.FlipV) rotation = -rotation;
			}
			used = false;
			if (shp.Anchor != null)
			{
				// In group mode the parent rectangle comes from pagerect instead of the sheet
				// anchor, and it is always usable because no range check runs.
				if (checkDocState)
				{
					used = true;
					childrect = pagerect;
					childrect = shp.Anchor.CalcChildRect(childrect);
					SwapIfRotated(ref childrect, rotation);
				}
				else
				{
					used = CalcAnchorRect(shp.Anchor, shp.LabelText, cellRange, sheetrect, rotation, out childrect);
				}
			}


			if (used)
			{
				if (rotation != 0 ) push = true;
				if (shp.FlipH || shp.FlipV) pop = true;
			}
		}

		/// <summary>
		/// Saves the state first with ReplaceMode2; the caller must balance this with
		/// IsDayExcluded. Rotation and mirroring both pivot on the rectangle center. A flip is a
		/// scale of -1 on that axis, so both flips give (-1, -1).
		/// </summary>
		private void PushTransform(TUIRectangle r, double rot, bool flipH, bool flipV)
		{
			g.ReplaceMode2();
			double cx = (r.Left + r.Right) / 2;
			double cy = (r.Top + r.Bottom) / 2;
			if (rot != 0)
			{
				g.AllTaskGroups(cx, cy, -rot);
			}

			if (flipH) 
			{
				if (flipV) g.SerializeType(cx, cy, -1, -1);
				else g.SerializeType(cx, cy, -1, 1);
			}
			else
			{
				if (flipV) g.SerializeType(cx, cy, 1, -1);
			}
		}

		/// <summary>
		/// Maps all four corners through the target's current transform and returns their
		/// axis-aligned bounding box. Example: a 100x40 rect under a quarter-turn rotation yields a
		/// 40x100 box.
		/// </summary>
		private static TUIRectangle TransformedBounds(TUIRectangle r, MailTarget m)
		{
			TPointF pLT = m.CreateJObject(new TPointF(r.Left, r.Top));
			TPointF pRT = m.CreateJObject(new TPointF(r.Right, r.Top));
			TPointF pLB = m.CreateJObject(new TPointF(r.Left, r.Bottom));
			TPointF pRB = m.CreateJObject(new TPointF(r.Right, r.Bottom));

			double xmin = Math.Min(Math.Min(Math.Min(pLT.X, pRT.X), pLB.X), pRB.X);
			double xmax = Math.Max(Math.Max(Math.Max(pLT.X, pRT.X), pLB.X), pRB.X);
			double ymin = Math.Min(Math.Min(Math.Min(pLT.Y, pRT.Y), pLB.Y), pRB.Y);
			double ymax = Math.Max(Math.Max(Math.Max(pLT.Y, pRT.Y), pLB.Y), pRB.Y);
			return TUIRectangle.FromLTRB(xmin, ymin, xmax, ymax);
		}

		/// <summary>
		/// Moves r to where the shadow should be drawn. Offsets are in EMU, and dividing by 12700
		/// gives points, which are then scaled by zoom. When an outer shadow effect exists it takes
		/// priority over the legacy shadow options.
		/// </summary>
		internal static void LoadDbiStream(double zoom, TShapeProperties shp, ref TUIRectangle r, int modif)
		{
			SeatsReserved shadowType = (SeatsReserved)(int)shp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
			if (shp.ShapeEffects != null && shp.ShapeEffects.HasOuterShadowEffect())
			{
				double dir = shp.ShapeEffects.Properties.EffectLst.OuterShadow.Direction;
				double dist = shp.ShapeEffects.Properties.EffectLst.OuterShadow.Distance / 12700d;
				double scaleX = shp.ShapeEffects.Properties.EffectLst.OuterShadow.HorizontalScalingFactor;
				double scaleY = shp.ShapeEffects.Properties.EffectLst.OuterShadow.VerticalScalingFactor;
				// Polar offset plus a shift that keeps the scaled shadow centered. Example:
				// Direction 0, Distance 38100 (3 pt), zoom 1 and scale 1 give X += 3 with no
				// change in size.
				r.X += Math.Cos(dir * Math.PI / 180) * dist * zoom + (1 - scaleX) * r.Width / 2;
				r.Y += Math.Sin(dir * Math.PI / 180) * dist * zoom + (1 - scaleY) * r.Height / 2; 
				r.Width *= scaleX;
				r.Height *= scaleY;				
			}
			else
			{
				// The default is 25400 EMU, which is 2 points before zoom, on each axis.
				int offsetX = (int)shp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
				int offsetY = (int)shp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

				if (modif == 2)
				{
					if (shadowType == SeatsReserved.DevFabric || shadowType == SeatsReserved.ThreadKey)
					{
						// On the second shadow pass of a double shadow the second offset is used;
						// when it is missing, it defaults to the first offset mirrored.
						offsetX = (int)shp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offsetX);
						offsetY = (int)shp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offsetY);
					}
				}

				if (shadowType == SeatsReserved.HeightSpinner)
				{
					double scaleX = shp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
					double scaleY = shp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

					double ox = offsetX / 12700d * zoom;
					double oy = offsetY / 12700d * zoom;

					// Unless the origin option is exactly -0.5, the size lost by scaling is added
					// to the offset, so the shadow stays anchored to the far edge. Example: width
					// 100 and scaleX 0.8 add 20 to ox.
					if (shp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5) ox += r.Width * (1 - scaleX);
					if (shp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5) oy += r.Height * (1 - scaleY);

					r.X += ox;
					r.Y += oy;

					r.Width *= scaleX;
					r.Height *= scaleY;
				}
				else
				{
					r.X += offsetX / 12700d * zoom;
					r.Y += offsetY / 12700d * zoom;
				}
			}
		}

		/// <summary>
		/// Draws one shape and, recursively, its children for the pass described by par.
		/// processText is passed by reference through the recursion, so the clipping state opens at
		/// most once per top-level shape.
		/// </summary>
		private void DrawShape(IEmbeddedObjects shapes, int shapeid, TShapeProperties shp, TXlsCellRange cellRange, TUIRectangle sheetrect, UntypedExpr par, TClippingStyle clippingStyle, TUIRectangle pagerect, bool checkDocState, ref bool processText, bool shadow, bool DoActions)
		{
			TUIRectangle r = new TUIRectangle(0,0,0,0);
			TUIRectangle textRect;

			bool pushTransform = false;
			double rotation = 0;
			bool pushHide = false;
			bool flip = false;
			bool hide = true;

			// The rectangle is computed only on the final Setter pass or for a shape with a
			// shadow. Otherwise the flags stay false and nothing is drawn, but children are still
			// visited.
			if (par.ConfirmMore == GuidSerializer.Setter || shp.HasShadow())
			{
				CalcShapeRect(cellRange, sheetrect, shp, pagerect, checkDocState, out r, out rotation, out pushTransform, out pushHide, out flip);
			}

			// Shadow passes: on the unclipped passes r is moved to the shadow position. An
			// obscured shadow switches par to CheckRed and keeps drawing enabled, while any other
			// shadow is drawn only when clipping is None.
			if (pushTransform && par.ConfirmMore != GuidSerializer.Setter)
			{
				if (clippingStyle == TClippingStyle.None)
				{
					LoadDbiStream(zoom, shp, ref r, par.Modifications);
				}

				if (shp.ShapeOptions != null && IsShadowObscured(shp))
				{
					par.ConfirmMore = GuidSerializer.CheckRed;
				}
				else
				{
					hide = (clippingStyle == TClippingStyle.None);
				}
			}

			// Only rotation is pushed here; flips of the shape itself are passed to the drawing
			// routines through shp.
			if (pushHide) PushTransform(r, rotation, false, false);

			// Defaults to the shape rectangle; drawing routines replace it with their own text
			// area, such as the inner box of a rounded shape.
			textRect = r;
			try
			{
				if (pushTransform && hide)
				{
					// The first clipped draw opens the clip state once. EnqueueEvents closes it
					// through isInside, which is bound to processText.
					if (!processText && clippingStyle != TClippingStyle.None)
					{
						processText = true;
						g.IsDeleted();
					}

					// Shapes in this type range are text effects drawn by CharacterClass; IntField
					// skips them so their text is not drawn twice.
					if (shp.ShapeType >= TShapeType.TextPlainText && shp.ShapeType <= TShapeType.TextCanDown)
					{
						new CharacterClass(g, Workbook, shp, par, r, sheetrect, zoom, clippingStyle, Svg, PrintDrawing).AppendLabel();
					}

					// Shapes that carry RecreateState are drawn by EntityDTO, except picture
					// frames and host controls; all other shapes go to the per-type dispatch.
					if (shp.ShapeType != TShapeType.PictureFrame && shp.ShapeType != TShapeType.HostControl && shp.RecreateState != null)
					{
						textRect = new EntityDTO(g, Workbook, shp, par, r, sheetrect, zoom, clippingStyle, Svg, PrintDrawing).DecodeBlob();
					}
					else
					{
						DrawPrimitive(shapes, shapeid, shp, par, clippingStyle, shadow, ref r, ref textRect);
					}

					// Link areas are emitted only on the final pass with actions enabled. The area
					// uses transformed bounds so it covers a rotated shape. Links into the current
					// workbook and links with an empty URL are not emitted.
					if (DoActions && par.ConfirmMore == GuidSerializer.Setter)
					{
						THyperLink lk = (THyperLink)shp.ShapeOptions.AsHyperLink(Workbook, TShapeOption.pihlShape, null);
						if (lk != null)
						{
							TUIRectangle rectWithOffsets = TransformedBounds(r, g);
							if (lk.LinkType != THyperLinkType.CurrentWorkbook && lk.FullUrl != null && lk.FullUrl.Length > 0)
							{
								g.LoadFromString(rectWithOffsets.X, rectWithOffsets.Y, rectWithOffsets.Width, rectWithOffsets.Height, lk.FullUrl, lk.Hint);
							}
						}
					}
				}


				if (shp.ChildrenCount > 0)
				{
					TUIRectangle leftRect;
					bool pushTransformLeft = false;
					double rotationLeft = 0;
					bool pushHideLeft = false;
					bool hideLeft = false;

					try
					{
						// Children are 1-based. A non-primitive first child defines the group's
						// own coordinate space: its rectangle becomes pagerect and group mode is
						// switched on, so children 2 to N are placed relative to it rather than by
						// sheet anchors.
						if (shp.ChildrenCount > 1 && shp.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							CalcShapeRect(cellRange, sheetrect, shp.Children(1), pagerect, checkDocState, out leftRect, out rotationLeft, out pushTransformLeft, out pushHideLeft, out hideLeft);
							if (hideLeft || pushHideLeft) PushTransform(leftRect, rotationLeft, shp.Children(1).FlipH, shp.Children(1).FlipV);

							pagerect = leftRect;
							checkDocState = true;
						}

						for (int i = 2; i <= shp.ChildrenCount; i++)
						{
							TShapeProperties shp2 = shp.Children(i);

							DrawShape(shapes, shapeid, shp2, cellRange, sheetrect, par, clippingStyle, pagerect, checkDocState, ref processText, shadow, DoActions);
						}
					}
					finally
					{
						// Closes the group transform only when one was pushed, on both normal exit
						// and exception.
						if (hideLeft || pushHideLeft) g.IsDayExcluded();
					}
				}

				// Text that rotates with the shape is drawn while the rotation is still pushed;
				// the check after the finally block handles the opposite case, so text is drawn
				// exactly once.
				if (pushTransform && par.ConfirmMore == GuidSerializer.Setter && shp.RotateTextWithShape)
				{
					IntField(shp, textRect);
				}
			}
			finally
			{
				if (pushHide) g.IsDayExcluded();
			}

			// Drawn after the rotation is popped, so the text stays level while the shape is
			// rotated.
			if (pushTransform && par.ConfirmMore == GuidSerializer.Setter && !shp.RotateTextWithShape)
			{
				IntField(shp, textRect);
			}
		}

		private bool IsShadowObscured(TShapeProperties shp)
		{
			return shp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		/// <summary>
		/// Builds one InsertCommand for the shape and tries the basic shape table first; anything
		/// that table does not handle goes to DrawOtherShape.
		/// </summary>
		private void DrawPrimitive(IEmbeddedObjects shapes, int shapeid, TShapeProperties shp, UntypedExpr par, TClippingStyle clippingStyle, bool doActions, ref TUIRectangle r, ref TUIRectangle textRect)
		{
			InsertCommand dr = new InsertCommand(g, Workbook, shp, par, r, DrawingPage, zoom, clippingStyle, Svg, PrintDrawing);
			if (DrawBasicShape(shapes, dr, shapeid, doActions, ref textRect)) return;
			DrawOtherShape(shapes, dr, shapeid, doActions, ref textRect);
		}

		/// <summary>
		/// Returns false for types not listed here, so the caller falls through to the second
		/// table. Picture frames and the rectangle group leave textRect unchanged. Types that share
		/// a routine differ only by the argument passed.
		/// </summary>
		private bool DrawBasicShape(IEmbeddedObjects shapes, InsertCommand drAbs, int shapeid, bool doActions, ref TUIRectangle textRect)
		{
			switch (drAbs.ContentMD5)
			{
				case TShapeType.PictureFrame:
					drAbs.GetReadLock(shapes, shapeid, true);
					break;
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					drAbs.DoFlush();
					break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					textRect = drAbs.AnimateShow();
					break;
				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					textRect = drAbs.AsPostAsync();
					break;
				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					textRect = drAbs.IsWhitespace();
					break;
				case TShapeType.RightTriangle:
					textRect = drAbs.VisitColor();
					break;
				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					textRect = drAbs.ProcessQueue();
					break;
				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					textRect = drAbs.ReplyWith();
					break;
				case TShapeType.Parallelogram:
					textRect = drAbs.GetPluralizer(5400);
					break;
				case TShapeType.FlowChartInputOutput:
					textRect = drAbs.GetPluralizer(4320);
					break;
				case TShapeType.Trapezoid:
					textRect = drAbs.GetDropTarget(5400, false);
					break;
				case TShapeType.FlowChartManualOperation:
					textRect = drAbs.GetDropTarget(4320, false);
					break;
				case TShapeType.Octagon:
					textRect = drAbs.DoMouseDown();
					break;
				case TShapeType.Hexagon:
					textRect = drAbs.InsertTrigger(5400);
					break;
				case TShapeType.FlowChartPreparation:
					textRect = drAbs.InsertTrigger(4320);
					break;
				case TShapeType.Pentagon:
					textRect = drAbs.SetRangeIL();
					break;
				case TShapeType.Plus:
					textRect = drAbs.IsUnbound();
					break;
				case TShapeType.Can:
					textRect = drAbs.StartPayment(true);
					break;
				case TShapeType.FlowChartMagneticDisk:
					textRect = drAbs.StartPayment(false);
					break;
				case TShapeType.Cube:
					textRect = drAbs.HandleTake();
					break;
				case TShapeType.Bevel:
					textRect = drAbs.CompareAlias();
					break;
				case TShapeType.FoldedCorner:
					textRect = drAbs.AvailableSeats();
					break;
				case TShapeType.SmileyFace:
					textRect = drAbs.Iterate();
					break;
				case TShapeType.Donut:
					textRect = drAbs.IsSymbolFont();
					break;
				case TShapeType.NoSmoking:
					textRect = drAbs.LoadVimRc2();
					break;
				case TShapeType.Heart:
					textRect = drAbs.IsDigit2();
					break;
				case TShapeType.LightningBolt:
					textRect = drAbs.Intern();
					break;
				case TShapeType.Sun:
					textRect = drAbs.GetDateTime();
					break;
				case TShapeType.Moon:
					textRect = drAbs.LoadNameIndex();
					break;
				case TShapeType.Arc:
					textRect = drAbs.BarDock();
					break;
				case TShapeType.BracketPair:
					textRect = drAbs.AnimateShow();
					break;
				case TShapeType.Plaque:
					textRect = drAbs.GetProcessName();
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Unlisted types fall to RawEquals. Host controls are handed to DrawControl, which chooses
		/// a routine by the object type rather than the shape type.
		/// </summary>
		private void DrawOtherShape(IEmbeddedObjects shapes, InsertCommand dr, int shapeid, bool doActions, ref TUIRectangle textRect)
		{
			switch (dr.ContentMD5)
			{
				case TShapeType.WedgeRectCallout:
					textRect = dr.SimpleLinq(false);
					break;

				case TShapeType.WedgeRRectCallout:
					textRect = dr.SimpleLinq(true);
					break;

				case TShapeType.WedgeEllipseCallout:
					textRect = dr.AsPostAsync();
					break;
					
				case TShapeType.Arrow:
					textRect = dr.BuildHttpQuery(false);
					break;

				case TShapeType.LeftArrow:
					textRect = dr.BuildHttpQuery(true);
					break;

				case TShapeType.UpArrow:
					textRect = dr.DispatchByType(true);
					break;

				case TShapeType.DownArrow:
					textRect = dr.DispatchByType(false);
					break;

				case TShapeType.LeftRightArrow:
					textRect = dr.WriteMinKey();
					break;

				case TShapeType.UpDownArrow:
					textRect = dr.HasDefinition();
					break;

				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					textRect = dr.RestartProcess();
					break;

				case TShapeType.NotchedRightArrow:
					textRect = dr.NDCTest();
					break;

				case TShapeType.StripedRightArrow:
					textRect = dr.UnicodeTest();
					break;

				case TShapeType.HomePlate:
					textRect = dr.GetCompileUnit();
					break;

				case TShapeType.Chevron:
					textRect = dr.WithIndex();
					break;

				case TShapeType.Seal4:
					textRect = dr.SetCookies(1, 8000);
					break;
				
				case TShapeType.Seal8:
					textRect = dr.SetCookies(2, 2800);
					break;

				case TShapeType.Seal16:
					textRect = dr.SetCookies(4, 2800);
					break;
				
				case TShapeType.Seal24:
					textRect = dr.SetCookies(6, 2800);
					break;
				
				case TShapeType.Seal32:
					textRect = dr.SetCookies(8, 2800);
					break;
				
				case TShapeType.Star:
					textRect = dr.GetDatabase();
					break;
				case TShapeType.IrregularSeal1:
					textRect = dr.RepeatTest1();
					break;

				case TShapeType.IrregularSeal2:
					textRect = dr.GetAliasOrName();
					break;

				case TShapeType.FlowChartTerminator:
					textRect = dr.DoubleQuotes();
					break;

				case TShapeType.FlowChartManualInput:
					textRect = dr.OnNormalize();
					break;

				case TShapeType.FlowChartPunchedCard:
					textRect = dr.ReadAsText();
					break;

				case TShapeType.FlowChartSummingJunction:
					textRect = dr.Subsumes();
					break;

				case TShapeType.FlowChartOr:
					textRect = dr.OneInOneOut();
					break;

				case TShapeType.FlowChartCollate:
					textRect = dr.EnumFieldsTest();
					break;

				case TShapeType.FlowChartSort:
					textRect = dr.BeginExecute();
					break;

				case TShapeType.FlowChartMerge:
					textRect = dr.GetSpaceAsync();
					break;

				case TShapeType.FlowChartOnlineStorage:
					textRect = dr.UpdateRegistry();
					break;

				case TShapeType.FlowChartDelay:
					textRect = dr.GetFromTo();
					break;

				case TShapeType.FlowChartOffpageConnector:
					textRect = dr.GetLocalName();
					break;

				case TShapeType.FlowChartDisplay:
					textRect = dr.SetWatermark();
					break;

				case TShapeType.FlowChartPredefinedProcess:
					textRect = dr.CopyToEvents();
					break;

				case TShapeType.FlowChartInternalStorage:
					textRect = dr.AddType();
					break;

				case TShapeType.HostControl:
					textRect = DrawControl(shapes, dr, shapeid, fi, doActions);
					break;

				default:
					textRect = dr.RawEquals();
					break;
			}
		}

		/// <summary>
		/// Charts are drawn through TestSaveClass, and their result rectangle is WebSocketFunc. A
		/// label's text box grows by 2*zoom in each dimension; for example, zoom 1.5 adds 3.
		/// Unknown control types fall back to the same call used for picture frames.
		/// </summary>
		private TUIRectangle DrawControl(IEmbeddedObjects shapes, InsertCommand dr, int shapeid, JsonException fi, bool doActions)
		{
			switch (dr.MemorySet.ObjectType)
			{
				case TObjectType.Chart:
					TestSaveClass(new NLogEvents((MemberRefTable)dr), shapeid, fi, doActions);
					return dr.WebSocketFunc;
				case TObjectType.CheckBox:
					dr.GetReadLock(shapes, shapeid, false);
					return dr.ModifyWith(shapeid);
				case TObjectType.OptionButton:
					dr.GetReadLock(shapes, shapeid, false);
					return dr.SetCheckSum(shapeid);
				case TObjectType.GroupBox:
					return dr.PageLeft(shapeid);
				case TObjectType.Button:
					return dr.TwoPartial();
				case TObjectType.ComboBox:
					return dr.AddPropertyMap(shapeid, fi, GdiTransform);
				case TObjectType.ListBox:
					return dr.PutAsync(shapeid, fi, GdiTransform);
				case TObjectType.Spinner:
					return dr.TestEditAlpha2(shapeid, fi, GdiTransform);
				case TObjectType.ScrollBar:
					return dr.Attach(shapeid, fi, GdiTransform);
				case TObjectType.Label:
					TUIRectangle rLabel = dr.WebSocketFunc;
					double p3 = 2 * zoom;
					return new TUIRectangle(rLabel.Left, rLabel.Top, rLabel.Width + p3, rLabel.Height + p3);
				default:
					dr.GetReadLock(shapes, shapeid, true);
					return dr.WebSocketFunc;
			}
		}

		/// <summary>
		/// Returns without drawing when there is no chart or it has no series. After the chart body
		/// is drawn, each object inside the chart gets its 1-based index as its id and is drawn by
		/// a recursive EnqueueEvents call, with the chart as parent and a 1x1 cell range.
		/// </summary>
		public void TestSaveClass(NLogEvents d, int shapeid, JsonException fi, bool print)
		{
			ExcelChart ch = d.Conflict.GetChart(shapeid, d.MemorySet.ObjectPathAbsolute);
			if (ch == null || ch.SeriesCount == 0) return;

			d.CharLeft(ch, fi);

			StackAlloc shList = new StackAlloc();
			for (int i = 1; i <= ch.ObjectCount; i++)
			{
				TShapeProperties sp = ch.GetObjectProperties(i, true);
				sp.TargetRole = i;
				shList.IocConstruct(sp);
			}
			// print is passed as the shadow argument, so when it is true the chart objects are
			// drawn even if their own Print flag is off.
			if (shList.DataUnitType > 0) EnqueueEvents(ch, shList, new TXlsCellRange(1, 1, 1, 1), d.WebSocketFunc, d.HttpUrl(), print);
		}

		/// <summary>
		/// Draws a shape's text inside r minus its margins. The IsDeleted and PutContentType calls
		/// bracket the work in a try/finally, and the IsAmbiguous and TestJoin calls bracket the
		/// text output.
		/// </summary>
		internal void IntField(TShapeProperties shp, TUIRectangle r)
		{
			if (shp.Text == null || shp.Text.Length == 0) return;
			if (shp.ShapeType >= TShapeType.TextPlainText && shp.ShapeType <= TShapeType.TextCanDown) return;

			g.IsDeleted();
			try
			{
				// Margins are EMU converted to points and scaled by zoom. Example: the left and
				// right default 0x016530 = 91440 EMU gives 7.2 points at zoom 1.
				double tl = shp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 0x016530) / 12700d * zoom;
				double tr = shp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 0x016530) / 12700d * zoom;
				double tt = shp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 0x08CA0) / 12700d * zoom;
				double tb = shp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 0x08CA0) / 12700d * zoom;

				// Fit-to-shape replaces the margins with fixed values that are not zoomed: 1.44 pt
				// on the left, 1.8 pt on the top, and zero on the right and bottom.
				if (shp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					tl = 0.02 * 72;
					tr = 0;
					tt = 0.025 * 72;
					tb = 0;
				}

				TUIRectangle innerRect = new TUIRectangle(r.Left + tl, r.Top + tt, r.Width - tl - tr, r.Height - tt - tb);
				bool wordWrap = shp.ObjectType != TObjectType.CheckBox && shp.ObjectType != TObjectType.OptionButton && !(shp.ObjectType == TObjectType.GroupBox);

				THFlxAlignment halignment = THFlxAlignment.left;
				TVFlxAlignment valignment = TVFlxAlignment.top;
				MessageHeader justifyLastLineMode = MessageHeader.Poly1Idx;
				PosterizePixel verticalAlignMode = PosterizePixel.V10aVersion;
				// Bits 4 to 6 hold the vertical alignment and bits 1 to 3 the horizontal one.
				// Example: TextFlags 36 gives (36 & 112) >> 4 = 2 and (36 & 14) >> 1 = 2, so the
				// text is centered both ways. Values not listed keep top and left alignment.
				switch (((int)shp.TextFlags & 112) >> 4)
				{
					case 2: verticalAlignMode = PosterizePixel.StartedDialog; valignment = TVFlxAlignment.center; break;
					case 3: verticalAlignMode = PosterizePixel.Behavior; valignment = TVFlxAlignment.bottom; break;
					case 4: verticalAlignMode = PosterizePixel.V10aVersion; valignment = TVFlxAlignment.justify; break;
				}

				switch (((int)shp.TextFlags & 14) >> 1)
				{
					case 2: halignment = THFlxAlignment.center; justifyLastLineMode = MessageHeader.Splorg; break;
					case 3: halignment = THFlxAlignment.right; justifyLastLineMode = MessageHeader.SetProperty; break;
					case 4: halignment = THFlxAlignment.justify; justifyLastLineMode = MessageHeader.Poly1Idx; break;
				}

				double rotation = 0;
				bool verticalText = false;

				// Rotate90 and Rotate270 produce vertical text, while the RotateAllText values
				// rotate the whole block by ±90.
				switch (shp.TextRotation)
				{
					case TShapeTextRotation.Rotate90:
					case TShapeTextRotation.Rotate270:
						verticalText = true;
						break;
					case TShapeTextRotation.RotateAllText90:
						rotation = 90;
						break;
					case TShapeTextRotation.RotateAllText270:
						rotation = -90;
						break;
				}

				FlexCel.Core.TUIColor ForeColor = FlexCel.Core.Colors.Black;
				// Default font is Arial at 10 points, since Size20 counts twentieths of a point
				// (200). A Minor or Major theme font replaces both the name and the color.
				TFlxFont fnt = new TFlxFont();
				fnt.Name = "Arial";
				fnt.Size20 = 10 * 20;

				if (shp.ShapeThemeFont != null)
				{
					TThemeFontScheme fs = Workbook.GetThemeNoClone().Elements.FontScheme;
					TThemeFont thFont = null;

					switch (shp.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							thFont = null;
							break;
						case TFontScheme.Minor:
							thFont = fs.MinorFont;
							break;
						case TFontScheme.Major:
							thFont = fs.MajorFont;
							break;
					}

					if (thFont != null) 
					{
						fnt.Name = thFont.Latin.TypefaceName(Workbook);
						ForeColor = shp.ShapeThemeFont.ThemeColor.ToColor(Workbook);
					}
				}
				GetQuery surFont = new GetQuery(TFlxFontStyles.None);

				g.IsAmbiguous(ValSeq.TypeName, null);
				// Tabs are widened to spaces before layout.
				HomeView text = new HomeView(AddForwarder(shp.TextAsRichString(Workbook)), TFlxReadingOrder.Context);
				GetMoreMessage.GetNodeAt(Workbook, g, fi, zoom, Svg, GdiTransform, -1, -1, ref innerRect, ref r, null, true, false, 0, wordWrap, false, halignment, valignment, rotation, verticalText, fnt, ref ForeColor, ref surFont, ref justifyLastLineMode, verticalAlignMode, 0, text, false, true, 0, null, false, false);
				g.TestJoin();
			}
			finally
			{
				g.PutContentType();
			}
		}

		internal static TRichString AddForwarder(TRichString str)
		{
			// Replaces each tab with eight spaces, which keeps the rich-text runs intact.
			return str.Replace("\t", "        ");
		}

		/// <summary>
		/// Renders one shape into a bitmap and returns it. It returns null for comments, for a
		/// missing anchor, or for empty or negative geometry. When needsImage is false it still
		/// fills the out values and then returns null.
		/// </summary>
		public static TUIImage CountInCommon(ExcelFile wb, double scale, TUISmoothingMode smoothingMode, bool useBounds, TUIInterpolationMode intMode, int specificData, TShapeProperties az, bool needsImage, TUIColor bgColor, double dpi, out TPointF TreeifiedOffset, out TUIRectangle shapeRect, out TUISize maxImageStyles)
		{
			TShapeProperties shp = az;
			TreeifiedOffset = TPointF.Empty;
			shapeRect = TUIRectangle.Empty;
			maxImageStyles = TUISize.Empty;

			if (shp.ObjectType == TObjectType.Comment) return null;

			// A path ending in the \0 segment points to the first child, so the shape is looked up
			// again using the path without that segment.
			if (shp.ObjectPathAbsolute.Length > 2 && shp.ObjectPathAbsolute.EndsWith("\\0"))
			{
				//This is not the shape, but the shape parent. We get the containing shape.
				shp = wb.GetObjectProperties(-1, shp.ObjectPathAbsolute.Substring(0, shp.ObjectPathAbsolute.Length - 2), true);
			}

			TClientAnchor anchor = shp.NestedAnchor;
			if (anchor == null) return null;

			StackAlloc shList = new StackAlloc();
			shp.TargetRole = specificData;
			shList.IocConstruct(shp);

			double width;
			double height;
			TUIRectangle pagerect;
			int imageWidth;
			int imageHeight;
			double xOffset;
			double yOffset;

			// Geometry is computed before the needsImage check so callers can obtain offsets and
			// sizes without rendering.
			if (!CalcImageGeometry(wb, scale, dpi, shp, ref TreeifiedOffset, ref shapeRect, ref maxImageStyles, anchor, out width, out height, out pagerect, out imageWidth, out imageHeight, out xOffset, out yOffset))
				return null;

			if (!needsImage) return null;

			using (NonceDataTable d = NonceDataTable.AddSensor(scale, smoothingMode, useBounds, intMode, bgColor, imageWidth, imageHeight))
			{
				using (JsonException fi = new JsonException())
				{
					MailTarget g = d.PlusRegister2();
					g.StructComplex();
					try
					{
						ScopedCode cooper = new ScopedCode(new TUIRectangle(xOffset, yOffset, width, height), dpi);
						// The fresh instance takes dpi as its zoom, hides nothing and always
						// prints drawings. The ScopedCode transform shifts the shape into the
						// image by the computed offsets.
						CronTrigger d2 = new CronTrigger(wb, g, fi, dpi, THidePrintObjects.None, false, true, cooper, shapeRect);
						// FullRange keeps the anchor range check from rejecting the shape, and
						// shadow = true draws it even if it is not set to print.
						d2.EnqueueEvents(wb, shList, TXlsCellRange.FullRange(), pagerect, pagerect, true);
					}
					finally
					{
						g.AddDelegate();
					}
				}
				return d.TestWhereBNot();
			}
		}

		/// <summary>
		/// Works out the output size in points, the pixel size at scale, and the offsets that move
		/// the shape plus its shadow into positive coordinates. Returns false for broken nested
		/// paths or for a size that is negative or zero on both axes.
		/// </summary>
		private static bool CalcImageGeometry(ExcelFile wb, double scale, double dpi, TShapeProperties shp, ref TPointF treeifiedOffset, ref TUIRectangle shapeRect, ref TUISize maxImageSize, TClientAnchor anchor, out double width, out double height, out TUIRectangle pagerect, out int imageWidth, out int imageHeight, out double xOffset, out double yOffset)
		{
			pagerect = TUIRectangle.Empty;
			imageWidth = 0;
			imageHeight = 0;

			xOffset = 0;
			yOffset = 0;

			double rotation = 0;
			if (shp.ShapeOptions != null)
			{
				rotation = shp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (shp.FlipH ^ shp.FlipV) rotation = -rotation;
			}

			width = 0;
			height = 0;

			TUISize scaleWH = new TUISize(1, 1);
			string Sheet = shp.ObjectPathAbsolute;
			// Nested shapes take their size from the top-level anchor, scaled by each child
			// anchor's fraction.
			if (anchor.ChildAnchor != null || IsNestedPath(Sheet))
			{
				if (!GetNestedAnchor(wb, Sheet, ref anchor, ref scaleWH)) return false;
			}

			anchor.CalcImageCoordsInPoints(ref height, ref width, wb);
			height = height * scaleWH.Height;
			width = width * scaleWH.Width;
			if (width < 0 || height < 0) return false;
			if (width == 0 && height == 0) return false;

			shapeRect = new TUIRectangle(0,0,width * dpi, height * dpi);
			bool isRotated = SwapIfRotated(ref shapeRect, rotation);

			pagerect = GetBoundsWithShadow(shapeRect.Height, shapeRect.Width, shp, rotation);
			// Pixel size rounds up and adds one pixel. Example: a pagerect width of 144 at scale
			// 96 gives 144*96/72 = 192, so the result is 193.
			imageWidth = (int)Math.Ceiling(pagerect.Width * scale / 72d) + 1;
			imageHeight = (int)Math.Ceiling(pagerect.Height * scale / 72d) + 1;
			maxImageSize = new TUISize(imageWidth, imageHeight);

			// The width is converted back from the rounded pixel count, so shapeRect covers the
			// whole bitmap; at scale 96, 193 pixels give 144.75.
			shapeRect = new TUIRectangle(pagerect.Left, pagerect.Top, imageWidth * 72d / scale, imageHeight * 72d / scale);

			// The offsets cancel a negative pagerect origin, which shadows can produce. For a
			// rotated shape, half the width-height difference is added because SwapIfRotated moved
			// the box around its center.
			xOffset = isRotated ? (height - width) / 2 - pagerect.X : -pagerect.X;
			yOffset = isRotated ? -(height - width) / 2 - pagerect.Y : -pagerect.Y;

			treeifiedOffset = new TPointF(anchor.Dx1Points(wb) - xOffset, anchor.Dy1Points(wb) - yOffset);

			return true;
		}

		/// <summary>
		/// True when a backslash appears after the leading one, that is, when the path has more
		/// than one segment. For example, \3\1 gives true and \3 gives false.
		/// </summary>
		private static bool IsNestedPath(string Sheet)
		{
			if (string.IsNullOrEmpty(Sheet)) return false;
			return Sheet.Substring(1).Contains("\\");
		}

		/// <summary>
		/// Parses a backslash path. The first segment is a top-level object index whose anchor
		/// replaces parentAnchor; each later segment is a 0-based child index (Children is 1-based,
		/// hence +1). The segment's child-anchor widths multiply the scale. Example: \2\0 with a
		/// child Dx1 of 0.25 and Dx2 of 0.75 halves the width scale.
		/// </summary>
		private static bool GetNestedAnchor(ExcelFile wb, string objectPath, ref TClientAnchor parentAnchor, ref TUISize sheetScale)
		{
			string s = objectPath;
			if (!s.StartsWith("\\")) return false;
			s = s.Substring(1);

			int end = s.IndexOf("\\", StringComparison.Ordinal);
			if (end < 0) end = s.Length;
			if (end <= 0) return false;

			s = s.Substring(0, end);
			int pos = end;
			if (!int.TryParse(s, out int i0)) return false;

			TShapeProperties item = wb.GetObjectProperties(i0, true);
			parentAnchor = item.NestedAnchor;
			// Converts the index within the trimmed string into an index within objectPath, which
			// lands on the separator that ends the first segment.
			pos++;
			int nextSep;
			// A trailing separator ends the loop. A non-numeric or out-of-range segment, a child
			// without a child anchor, or a negative scale fails the whole lookup.
			for (; (pos + 1) < objectPath.Length; pos = nextSep)
			{
				nextSep = objectPath.IndexOf("\\", (pos + 1), StringComparison.Ordinal);
				if (nextSep < 0) nextSep = objectPath.Length;

				if (!int.TryParse(objectPath.Substring(pos + 1, nextSep - pos - 1), out int i1)) return false;
				if (i1 < 0 || i1 >= item.ChildrenCount) return false;
				item = item.Children(i1 + 1);

				if (item.NestedAnchor == null || item.NestedAnchor.ChildAnchor == null) return false;

				TChildAnchor ca = item.NestedAnchor.ChildAnchor;
				sheetScale.Width *= ca.Dx2 - ca.Dx1;
				if (sheetScale.Width < 0) return false;
				sheetScale.Height *= ca.Dy2 - ca.Dy1;
				if (sheetScale.Height < 0) return false;
			}

			return true;
		}

		private static TUIRectangle GetBoundsWithShadow(double height, double width, TShapeProperties shp, double rotation)
		{
			TUIRectangle ef = new TUIRectangle(0, 0, width, height);
			TUIRectangle r = ef;
			AddShadowBounds(shp, ef, ref r, rotation);
			return r;
		}

		/// <summary>
		/// Starts from the rotated shape box and unions in each shadow: one shadow, or two for
		/// double-shadow types. Each shadow is offset at zoom 1, normalized with MakePositive, and
		/// rotated around its own center.
		/// </summary>
		private static void AddShadowBounds(TShapeProperties shp, TUIRectangle pagerect, ref TUIRectangle r, double rotation)
		{
			RotateBounds(shp, r, ref r, rotation);
			if (shp.HasShadow())
			{
				int modif = 1;

				SeatsReserved shadowType = SeatsReserved.InstanceFields;
				if (shp.ShapeOptions != null)
				{
					shadowType = (SeatsReserved)(int)shp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
				}

				if (shadowType == SeatsReserved.DevFabric || shadowType == SeatsReserved.ThreadKey)
				{
					modif = 2;
				}

				for (int i = 0; i < modif; i++)
				{
					TUIRectangle rs = pagerect;
					LoadDbiStream(1, shp, ref rs, i + 1);
					rs.MakePositive();

					RotateBounds(shp, rs, ref rs, rotation);
					r = TUIRectangle.Union(rs, r);
				}
			}

		}

		/// <summary>
		/// Rotates p about c in a y-down system, but updates only X; RotateY updates only Y. That
		/// is why RotateBounds feeds each corner to only one of them.
		/// </summary>
		private static void RotateX(TPointF c, double sinA, double cosA, ref TPointF p)
		{
			p.X = c.X + (p.X - c.X) * cosA - (c.Y - p.Y) * sinA;
		}

		private static void RotateY(TPointF c, double sinA, double cosA, ref TPointF p)
		{
			p.Y = c.Y - ((p.X - c.X) * sinA + (c.Y - p.Y) * cosA);
		}


		/// <summary>
		/// Returns the axis-aligned bounds of r rotated by alpha around the center of ur_. Only the
		/// corner pair that gives the extreme x values and the pair that gives the extreme y values
		/// are rotated. Between 90 and 180 and between 270 and 360 those pairs swap. Example:
		/// (0,0,100,40) with alpha -90 gives a = 90, so the pairs swap and the result is
		/// (30,-30,70,70).
		/// </summary>
		private static void RotateBounds(TShapeProperties shp, TUIRectangle ur_, ref TUIRectangle r, double alpha)
		{
			if (alpha == 0) return;

			double a = -alpha;

			while (a < 0) a += 360;
			a %= 360;

			bool consistentSkews = a < 90 || (a > 180 && a < 270);

			TPointF ur = new TPointF(r.Right, r.Bottom);
			TPointF bl = new TPointF(r.Left, r.Top);
			TPointF ul = new TPointF(r.Right, r.Top);
			TPointF br = new TPointF(r.Left, r.Bottom);

			if (!consistentSkews)
			{
				TPointF prev = ur;
				ur = ul;
				ul = prev;

				TPointF prev2 = bl;
				bl = br;
				br = prev2;

			}

			TPointF c = new TPointF((ur_.Left + ur_.Right) / 2, (ur_.Top + ur_.Bottom) / 2);

			double alphaRad = a * Math.PI / 180d;
			double cosA = Math.Cos(alphaRad);
			double sinA = Math.Sin(alphaRad);

			RotateX(c, sinA, cosA, ref ur);
			RotateX(c, sinA, cosA, ref bl);

			RotateY(c, sinA, cosA, ref ul);
			RotateY(c, sinA, cosA, ref br);

			r = TUIRectangle.FromLTRB(Math.Min(ur.X, bl.X), Math.Min(ul.Y, br.Y), Math.Max(ur.X, bl.X), Math.Max(ul.Y, br.Y));
		}


		/// <summary>
		/// Writes one shape as an SVG document and returns the text only when no stream was given;
		/// with a stream the builder stays empty. It returns null for comments, a missing anchor or
		/// invalid geometry. Geometry uses a fixed scale of 90 and only its point values are used
		/// here.
		/// </summary>
		internal static string CanTemplate(System.IO.Stream stream, ExcelFile wb, int shapeid, TShapeProperties sps, TUIColor bgColor, double dpi, TSVGExportType xmlDeclaration, string idPrefix, string title, string description, IEnumerable<TSVGAttribute> attributes, System.Text.Encoding enc, bool printDrawing, out TPointF TreeifiedOffset, out TUIRectangle shapeRect)
		{
			TreeifiedOffset = TPointF.Empty;
			shapeRect = TUIRectangle.Empty;
			TUISize maxImageSize = TUISize.Empty;

			if (sps.ObjectType == TObjectType.Comment) return null;

			TClientAnchor anchor = sps.NestedAnchor;
			if (anchor == null) return null;

			StackAlloc shList = new StackAlloc();
			sps.TargetRole = shapeid;
			shList.IocConstruct(sps);

			double width;
			double height;
			TUIRectangle pagerect;
			int imageWidth;
			int imageHeight;
			double xOffset;
			double yOffset;

			if (!CalcImageGeometry(wb, 90d, dpi, sps, ref TreeifiedOffset, ref shapeRect, ref maxImageSize, anchor, out width, out height, out pagerect, out imageWidth, out imageHeight, out xOffset, out yOffset))
				return null;

			StringBuilder sb = new StringBuilder();
			System.Xml.XmlWriterSettings aw = new System.Xml.XmlWriterSettings();
			if (enc != null) aw.Encoding = enc;
			// The declaration is omitted unless NoSvgTag is requested. In that case a processing
			// instruction with the encoding name is written explicitly, using utf-8 when no
			// encoding is given.
			aw.OmitXmlDeclaration = xmlDeclaration != TSVGExportType.NoSvgTag;

			System.Xml.XmlWriter paw = stream == null? System.Xml.XmlWriter.Create(sb, aw): System.Xml.XmlWriter.Create(stream, aw);
			try
			{
				using (JsonException fi = new JsonException())
				{
					if(xmlDeclaration == TSVGExportType.NoSvgTag)
					{
						string encName = enc == null? "utf-8": enc.WebName;
						paw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encName + "\" standalone = \"no\"");
					}

					RefundStatus g = new RefundStatus(paw, idPrefix, false);
					// Opens the document at the shape's size in points. StructComplex and
					// AddDelegate bracket the drawing, and PutAll runs after it but before the
					// document ends.
					g.AtomHexDigit(title, description, new TUISize(width, height), attributes);
					g.StructComplex();
					try
					{
						ScopedCode cooper = new ScopedCode(new TUIRectangle(xOffset, yOffset, width, height), dpi);
						CronTrigger d2 = new CronTrigger(wb, g, fi, dpi, THidePrintObjects.None, false, printDrawing, cooper, shapeRect);
						d2.EnqueueEvents(wb, shList, TXlsCellRange.FullRange(), pagerect, pagerect, true);
					}
					finally
					{
						g.AddDelegate();
					}
					g.PutAll();

					paw.WriteEndDocument();
				}
			}
			finally
			{
				// Closing the writer in the finally block flushes the output to the stream or the
				// builder before the builder is read.
				paw.Close();
			}

			return sb.ToString();
		}

	}
}
