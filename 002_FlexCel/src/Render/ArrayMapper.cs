/*
 * Renders the drawing objects of a sheet or chart onto a drawing surface, and exports a single
 * shape as a bitmap or an SVG document. CheckAll walks a shape list and calls DrawShape several
 * times for each printable shape: a pass with Exclude clipping, one or two shadow passes offset by
 * ToAction, and a final EventB pass that draws the body, hyperlink area and text through
 * OpenMaster. DrawShape recurses into group children and dispatches on shape type through
 * DrawBasicShape, DrawOtherShape and DrawControl. Charts feed their own objects back into CheckAll
 * through CommandRan1. AlterSettings and ReadAttribulte size the output with CalcImageBounds and
 * then run a temporary ArrayMapper over a fresh canvas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// This class writes an excel file to a graphix device.
	/// </summary>
	internal class ArrayMapper
	{
		/// <summary>
		/// Surface that receives every draw, transform, clip and tag call of this renderer; it is
		/// also handed to every shape drawer created here.
		/// </summary>
		private readonly CommentBug Canvas;
		/// <summary>
		/// Source of theme fonts and colors, and passed to the shape drawers. CheckAll and
		/// DrawShape take a separate IEmbeddedObjects, so chart objects can be drawn with the chart
		/// as their source.
		/// </summary>
		private readonly ExcelFile Workbook;
		private readonly ServiceElement Context;
		private readonly double Zoom;
		/// <summary>
		/// Checked in CheckAll: the Images flag skips all objects, and the Hyperlynks flag turns
		/// off hyperlink areas in the final pass.
		/// </summary>
		private readonly THidePrintObjects HiddenObjects;
		/// <summary>
		/// Handed unchanged to the text routine in OpenMaster and to the combo box, list box,
		/// spinner and scroll bar drawers.
		/// </summary>
		private readonly bool MinimalArea;

		/// <summary>
		/// Maps cell anchors to surface rectangles in GetAnchorBounds, and is also handed to the
		/// control drawers.
		/// </summary>
		private readonly DefaultMaker CoordMapper;

		/// <summary>
		/// Margin, in surface units, kept on each side of the area when GetAnchorBounds maps
		/// chart-coordinate anchors.
		/// </summary>
		internal const double Dispatcher = 5;

		#region Constructors

		///<summary>
		///Creates a new instance of the renderer.
		///</summary> 
		///<param name="workbook">The excel file you want to print.</param>
		///<param name="drawingSurface">The surface where the objects will be drawn.</param>
		///<param name="context">Helper object used while drawing the text of the shapes.</param>
		///<param name="zoom">The scale used to draw the objects.</param>
		///<param name="hideObjects">The kind of objects that must not be drawn.</param>
		///<param name="minimalArea">Passed to the text drawing routines.</param>
		///<param name="coordMapper">Converts the anchors of the objects into coordinates on the surface.</param>
		internal ArrayMapper(ExcelFile workbook, CommentBug drawingSurface, ServiceElement context, double zoom, THidePrintObjects hideObjects, bool minimalArea, DefaultMaker coordMapper)
		{

			this.Workbook = workbook;
			this.Canvas = drawingSurface;
			this.Context = context;
			this.Zoom = zoom;
			this.HiddenObjects = hideObjects;
			this.MinimalArea = minimalArea;
			this.CoordMapper = coordMapper;
		}
		#endregion

		/// <summary>
		/// Computes a shape's rectangle from its anchor. It returns false, leaving shapeBounds
		/// empty, when a cell anchor lies wholly outside rangeP. Chart-coordinate anchors use a
		/// 0..4000 scale across the area minus the Dispatcher margin: with Left 0 and Width 410,
		/// Col1 2000 maps to 5 + 400 * 2000 / 4000 = 205. Either result then goes through
		/// CalcChildRect and the width/height swap of RotateBounds.
		/// </summary>
		private bool GetAnchorBounds(TClientAnchor anchorP, TXlsCellRange rangeP, TUIRectangle areaBounds, double rotation, out TUIRectangle shapeBounds)
		{
			shapeBounds = TUIRectangle.Empty;
			TClientAnchor anchor = anchorP;

			if (anchor.ChartCoords)
			{
				shapeBounds = TUIRectangle.FromLTRB(
					areaBounds.Left + Dispatcher + (areaBounds.Width - 2 * Dispatcher) * anchor.Col1 / 4000,
					areaBounds.Top + Dispatcher + (areaBounds.Height - 2 * Dispatcher) * anchor.Row1 / 4000,
					areaBounds.Left + Dispatcher + (areaBounds.Width - 2 * Dispatcher) * anchor.Col2 / 4000,
					areaBounds.Top + Dispatcher + (areaBounds.Height - 2 * Dispatcher) * anchor.Row2 / 4000);
			}
			else
			{
				// The anchor starts after the last row or column of the range, so the shape is not
				// drawn. Example: range columns 1 to 10 with anchor Col1 12.
				if (anchor.Col1 > rangeP.Right || anchor.Row1 > rangeP.Bottom) {
                    return false;
                }
                // The anchor ends before the first row or column of the range.
                if (anchor.Col2 < rangeP.Left || anchor.Row2 < rangeP.Top) {
                    return false;
                }
				shapeBounds = this.CoordMapper.GetPacks(rangeP, areaBounds, anchor);
			}

			shapeBounds = anchorP.CalcChildRect(shapeBounds);
			RotateBounds(ref shapeBounds, rotation);
			return true;
		}

		/// <summary>
		/// Swaps width and height around the same center for angles in [45,135) or [225,315), and
		/// returns true only then. Example: a 100 x 40 rectangle at 0,0 has center 50,20 and
		/// becomes X 30, Y -30, 40 wide and 100 high. DrawShape later rotates the canvas about that
		/// unchanged center.
		/// </summary>
		private static bool RotateBounds(ref TUIRectangle rect, double angle)
		{
			while (angle < 0) angle += 360;


			// The loop above leaves the angle non-negative, so the modulo yields 0..360. For
			// example, -100 becomes 260, which swaps.
			angle %= 360;
            if (angle >= 45 && angle < 135 || angle >= 225 && angle < 315)
			{
				double xcenter = rect.X + rect.Width / 2;
				double ycenter = rect.Y + rect.Height / 2;

				double lcenter = rect.Width / 2;
				double hcenter = rect.Height / 2;

				rect.X = xcenter - hcenter;
				rect.Y = ycenter - lcenter;

				double temp = rect.Width;
				rect.Width = rect.Height;
				rect.Height = temp;

				return true;
			}

			return false;
		}

		
		/// <summary>
		/// Draws, in list order, every shape that is printable (or includeInvisible is set),
		/// visible and not a comment. Each shape is wrapped in a GetMonthNumber / ToDictionaries
		/// pair, tagged by GetDrawingTag and carrying its alternate text. Nothing is drawn when
		/// HiddenObjects contains Images.
		/// </summary>
		public void CheckAll(IEmbeddedObjects workbook, EventMapTable shapes, TXlsCellRange absoluteRange, TUIRectangle allBounds, bool includeInvisible)
		{
			if ((HiddenObjects & THidePrintObjects.Images) != 0) return;

			for (int n = 0; n < shapes.UnixEpoch; n++)
			{
				TShapeProperties shape = shapes[n];
				// Health holds the object index that DrawShape passes on as objectIndex.
				// AlterSettings, ReadAttribulte and CommandRan1 set it before adding a shape to
				// the list.
				int shapeId = shape.Health;
				if ((shape.Print || includeInvisible) && shape.Visible &&  shape.ObjectType != TObjectType.Comment )
				{
					Canvas.GetMonthNumber(GetDrawingTag(shape.ObjectType), shape.GetAlternateText());
					bool clipChanged = false;
					bool otherClipChanged = false;
					try
					{
						// The first pass uses GetMore with Exclude clipping. Any clip it starts is
						// released in the finally below through clipChanged; the later passes use
						// a separate flag, so they never trigger that release.
						RouteBuilder options = new RouteBuilder(TwoExtension.GetMore, 1);
						DrawShape(workbook, shapeId, shape, absoluteRange, allBounds, options, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref clipChanged, includeInvisible, false);

						// Shadow passes follow. GoogleBase is the shadow number that DrawShape
						// gives to ToAction, so Emboss/Engrave and Double shadows draw shadow 2
						// and then shadow 1, and other types draw only shadow 1.
						options.InEquality = TwoExtension.IsRaisingEvent;
						TShadowType shadowType = TShadowType.Offset;
						if (shape.ShapeOptions != null) shadowType = (TShadowType)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
						if (shadowType == TShadowType.EmbossOrEngrave || shadowType == TShadowType.Double)
						{
							options.GoogleBase = 2;
							DrawShape(workbook, shapeId, shape, absoluteRange, allBounds, options, TClippingStyle.None, TUIRectangle.Empty, false, ref otherClipChanged, includeInvisible, false);
						}

						options.GoogleBase = 1;
						DrawShape(workbook, shapeId, shape, absoluteRange, allBounds, options, TClippingStyle.None, TUIRectangle.Empty, false, ref otherClipChanged, includeInvisible, false);
					}
					finally
					{
						if (clipChanged) Canvas.AutoFromLoMdHi();
					}

					// The final EventB pass draws the shape body, its children, its hyperlink area
					// and its text. It runs after the clip of the first pass has been released.
					bool renderHyperlinks = (HiddenObjects & THidePrintObjects.Hyperlynks) == 0;
					DrawShape(workbook, shapeId, shape, absoluteRange,  allBounds, new RouteBuilder(TwoExtension.EventB, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref otherClipChanged, includeInvisible, renderHyperlinks);

					Canvas.ToDictionaries();
				}
			}
		}


		/// <summary>
		/// Charts get the NoCodec tag; every other object type gets BestFitMask.
		/// </summary>
		private Subscribe GetDrawingTag(TObjectType objectType)
		{
			switch (objectType)
			{
				case TObjectType.Chart:
					return Subscribe.NoCodec;

				default:
					return Subscribe.BestFitMask;
			}
		}

		/// <summary>
		/// Rotation is read through As1616 and negated when exactly one of FlipH and FlipV is set.
		/// A shape without an anchor stays invisible. Inside a group, the rectangle comes from
		/// parentBounds through CalcChildRect and is always visible; otherwise GetAnchorBounds
		/// decides. rotated and flipped are reported only for visible shapes.
		/// </summary>
		private void CalcShapeBounds(TXlsCellRange range, TUIRectangle allBounds, TShapeProperties shape, TUIRectangle parentBounds, bool hasParentBounds, out TUIRectangle bounds, out double rotation, out bool visible, out bool rotated, out bool flipped)
		{
			rotated = false;
			flipped = false;

			bounds = new TUIRectangle();

			rotation = 0;

			if (shape.ShapeOptions != null)
			{
				rotation = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (shape.FlipH ^ shape.FlipV) rotation = -rotation;
			}
			visible = false;
			if (shape.Anchor != null)
			{
				if (hasParentBounds)
				{
					visible = true;
					bounds = parentBounds;
					bounds = shape.Anchor.CalcChildRect(bounds);
					RotateBounds(ref bounds, rotation);
				}
				else
					visible = GetAnchorBounds(shape.Anchor, range, allBounds, rotation, out bounds);
			}

			if (visible)
			{
				if (rotation != 0) rotated = true;
				if (shape.FlipH || shape.FlipV) flipped = true;
			}
		}

		/// <summary>
		/// Pushes canvas transforms about the rectangle's center. It rotates by -rotation when the
		/// angle is nonzero, then calls TryHandleUndo with -1 on each flipped axis and 1 on the
		/// other. Every caller balances a use with Canvas.BeforeSelf in a finally block.
		/// </summary>
		private void ApplyTransform(TUIRectangle bounds, double rotation, bool flipH, bool flipV)
		{
			Canvas.AssertValid();

			double center_x = (bounds.Left + bounds.Right) / 2;
			double center_y = (bounds.Top + bounds.Bottom) / 2;

			if (rotation != 0)
			{
				Canvas.ReadLongString(center_x, center_y, -rotation);
			}

			if (flipH)
			{
				if (flipV) Canvas.TryHandleUndo(center_x, center_y, -1, -1);
				else Canvas.TryHandleUndo(center_x, center_y, -1, 1);
			}
			else
			{
				if (flipV) Canvas.TryHandleUndo(center_x, center_y, 1, -1);
			}
		}

		/// <summary>
		/// Maps all four corners through canvas.ParseBuffer and returns the axis-aligned box around
		/// them. A rectangle under a rotation transform therefore yields its enclosing box.
		/// </summary>
		private static TUIRectangle ToDeviceBounds(TUIRectangle childBounds, CommentBug canvas)
		{
			TPointF p1 = canvas.ParseBuffer(new TPointF(childBounds.Left, childBounds.Top));
			TPointF p2 = canvas.ParseBuffer(new TPointF(childBounds.Right, childBounds.Top));
			TPointF p3 = canvas.ParseBuffer(new TPointF(childBounds.Left, childBounds.Bottom));
			TPointF p4 = canvas.ParseBuffer(new TPointF(childBounds.Right, childBounds.Bottom));

			double x1 = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
			double x2 = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
			double y1 = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
			double y2 = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

			return TUIRectangle.FromLTRB(x1, y1, x2, y2);
		}

		/// <summary>
		/// Moves r by the shape's shadow offset, converting from EMUs (12700 per point) and scaling
		/// by dZoom. The default offset of 25400 is 2 points, so with dZoom 1.5 r moves 3 units
		/// right and down. Shadow 2 of an Emboss/Engrave or Double shadow uses the second offset
		/// options, which default to the negated first offset. ShapeOptions must be non-null.
		/// </summary>
		internal static void ToAction(double dZoom, TShapeProperties shapeP, ref TUIRectangle r, int shadowNumber)
		{
			#region Shadow
			TShadowType ShadowType = (TShadowType)shapeP.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
			int offsetX = (int)shapeP.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
			int offsetY = (int)shapeP.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);
			if (shadowNumber == 2 && (ShadowType == TShadowType.EmbossOrEngrave || ShadowType == TShadowType.Double))
			{
				offsetX = (int)shapeP.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, unchecked(-(int)offsetX));
				offsetY = (int)shapeP.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, unchecked(-(int)offsetY));
			}

			// Rich shadows also scale the rectangle by their scale options. Unless an origin
			// option is exactly -0.5, the offset grows by the size lost to scaling; for example,
			// width 100 with scale 0.8 adds 20.
			if (ShadowType == TShadowType.Rich)
			{
				double sx = shapeP.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
				double sy = shapeP.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

				double ox = ((double)offsetX) / 12700 * dZoom;
				double oy = ((double)offsetY) / 12700 * dZoom;

				double ox0 = shapeP.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0);
				if (ox0 != -0.5)
				{
					ox += r.Width * (1 - sx);
				}
				double oy0 = shapeP.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0);
				if (oy0 != -0.5)
				{
					oy += r.Height * (1 - sy);
				}

				r.X += ox;
				r.Y += oy;
				r.Width *= sx;
				r.Height *= sy;
			}
			else
			{
				r.X += (double)offsetX / 12700 * dZoom;
				r.Y += (double)offsetY / 12700 * dZoom;
			}
			#endregion
		}

		/// <summary>
		/// Draws one shape, and recursively its children, for the pass chosen by
		/// options.InEquality. Bounds are always computed on the EventB pass, but on other passes
		/// only when fshadowObscured is set; otherwise the shape itself draws nothing on that pass,
		/// though its children are still visited. clipChanged is shared across the whole tree.
		/// </summary>
		private void DrawShape(IEmbeddedObjects workbook, int objectIndex, TShapeProperties shape, TXlsCellRange absoluteRange, TUIRectangle allBounds, RouteBuilder options, TClippingStyle currentClip, TUIRectangle oldBounds, bool parentHasBounds, ref bool clipChanged, bool includeInvisible, bool renderHyperLynks)
		{
			TUIRectangle sr = new TUIRectangle(0, 0, 0, 0);
			TUIRectangle newBounds;
			bool visible = false;
			double rotation = 0;
			bool rotated = false;
			bool flipped = false;

			bool processBounds = true;


			if (options.InEquality == TwoExtension.EventB ||
				(shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
				CalcShapeBounds(absoluteRange, allBounds, shape, oldBounds, parentHasBounds,
					out sr, out rotation, out visible, out rotated, out flipped);

			// On non-EventB passes, a visible shape is shifted by its shadow offset when clipping
			// is None. If IsShadowObscured holds, the pass switches to GetMore; otherwise the
			// shape draws only when clipping is None, so the Exclude pass draws nothing for it.
			if (visible && options.InEquality != TwoExtension.EventB)
			{
				if (currentClip == TClippingStyle.None) ToAction(Zoom, shape, ref sr, options.GoogleBase);

				if (shape.ShapeOptions != null && IsShadowObscured(shape))
					options.InEquality = TwoExtension.GetMore;
				else processBounds = currentClip == TClippingStyle.None;
			}

			// The rotation wraps the body, the children and rotating text, and is released in the
			// outer finally.
			if (rotated) ApplyTransform(sr, rotation, false, false);

			newBounds = sr;
			try
			{
				if (visible && processBounds)
				{
					// The first clipped draw in a shape tree calls PathIsRoot and raises the
					// shared flag. CheckAll then calls AutoFromLoMdHi once for the whole tree.
					if (!clipChanged && currentClip != TClippingStyle.None)
					{
						clipChanged = true;
						Canvas.PathIsRoot();
					}

					// Shape type values 136 through 175 get an extra MethodEntry draw before the
					// body.
					if ((int)shape.ShapeType >= 136 && (int)shape.ShapeType <= 175)
					{
						new MethodEntry(Canvas, Workbook, shape, options, sr, Zoom, currentClip).DeleteIndex();
					}

					// Shapes with String3 set, other than picture frames and host controls, are
					// drawn by DebuggerObject, whose result replaces newBounds for the text. All
					// others go through DrawAutoShape, which may also replace newBounds.
					if (shape.ShapeType != TShapeType.PictureFrame && shape.ShapeType != TShapeType.HostControl &&
						shape.String3 != null)
					{
						newBounds = new DebuggerObject(Canvas, Workbook, shape, options, sr, Zoom, currentClip).EndOfWord();
					}
					else
					{
						DrawAutoShape(workbook, objectIndex, shape, options, currentClip, renderHyperLynks, ref sr, ref newBounds);
					}

					// Hyperlink areas are added only on the EventB pass when hyperlinks are
					// enabled. Links into the current workbook and links with empty text are
					// skipped. The area is taken from sr through ToDeviceBounds while the shape
					// transform is still active.
					if (renderHyperLynks && options.InEquality == TwoExtension.EventB && shape.ShapeOptions != null)
					{
						THyperLink link = (THyperLink)shape.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
						if (link != null)
						{
							TUIRectangle bounds = ToDeviceBounds(sr, Canvas);
							if (link.LinkType != THyperLinkType.CurrentWorkbook && link.Text != null && link.Text.Length > 0)
							{

								Canvas.GenerateValue(bounds.X, bounds.Y, bounds.Width, bounds.Height, link.Text, link.Hint);
							}
						}
					}

				}

				// Children are indexed from 1. When the first child is a text frame, its bounds
				// and transform become the frame for the remaining children, which are drawn from
				// index 2 with the same options and clip flag.
				if (shape.ChildrenCount > 0)
				{
					TUIRectangle newBounds2; bool visible2 = false; double rotation2 = 0; bool rotated2 = false; bool flipped2 = false;
					try
					{
						if (shape.ChildrenCount > 1 && shape.Children(1).ShapeType == TShapeType.TextFrame)
						{
							CalcShapeBounds(absoluteRange, allBounds, shape.Children(1), oldBounds, parentHasBounds,
								out newBounds2, out rotation2, out visible2, out rotated2, out flipped2);
							if (rotated2 || flipped2)
							{
								ApplyTransform(newBounds2, rotation2, shape.Children(1).FlipH, shape.Children(1).FlipV);
							}

							oldBounds = newBounds2;
							parentHasBounds = true;
						}

						for (int k = 2; k <= shape.ChildrenCount; k++)
						{
							TShapeProperties child = shape.Children(k);
							DrawShape(workbook, objectIndex, child, absoluteRange, allBounds, options, currentClip, oldBounds, parentHasBounds, ref clipChanged, includeInvisible, renderHyperLynks);
						}
					}
					finally
					{
						if (rotated2 || flipped2) Canvas.BeforeSelf();
					}
				}

				// Text drawn here, inside the shape's rotation transform, turns with the shape.
				// Otherwise it is drawn after the finally below, unrotated.
				if (visible && processBounds && options.InEquality == TwoExtension.EventB && shape.RotateTextWithShape)
				{
					OpenMaster(shape, newBounds);
				}
			}
			finally
			{
				if (rotated) Canvas.BeforeSelf();
			}


			if (visible && processBounds && options.InEquality == TwoExtension.EventB && !shape.RotateTextWithShape)
			{
					OpenMaster(shape, newBounds);
			}
		}

		/// <summary>
		/// Called by DrawShape only on non-EventB passes, and only when ShapeOptions is non-null.
		/// </summary>
		private bool IsShadowObscured(TShapeProperties shape)
		{
			return shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		/// <summary>
		/// Tries the common shapes in DrawBasicShape first. DrawOtherShape runs only when that
		/// returns false, and its default branch takes any remaining type.
		/// </summary>
		private void DrawAutoShape(IEmbeddedObjects objects, int objectIndex, TShapeProperties shape, RouteBuilder options, TClippingStyle clipping, bool renderHyperLynks, ref TUIRectangle bounds, ref TUIRectangle newBounds)
		{
			StartOption drawer = new StartOption(Canvas, Workbook, shape, options, bounds, Zoom, clipping);
			if (DrawBasicShape(objects, drawer, objectIndex, renderHyperLynks, ref newBounds)) return;
            DrawOtherShape(objects, drawer, objectIndex, renderHyperLynks, ref newBounds);
		}

        /// <summary>
        /// Returns true when the shape type has a case here. Picture frames, rectangles, process
        /// boxes and text boxes leave bounds unchanged; the other cases replace it with the
        /// drawer's result. Flowchart variants reuse the method of the matching basic shape, and
        /// some pairs share a method that differs only by its numeric argument.
        /// </summary>
        private bool DrawBasicShape(IEmbeddedObjects objects, StartOption drawer, int objectIndex, bool renderHyperLynks, ref TUIRectangle bounds)
		{
			switch (drawer.OptAttributes)
			{
				case TShapeType.PictureFrame:
					drawer.GetFactory(objects, objectIndex);
					break;

				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					drawer.LogExpected();
					break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					bounds = drawer.ReadInt();
					break;

				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					bounds = drawer.ComputeAlign();
					break;

				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					bounds = drawer.SetOption();
					break;
				case TShapeType.RightTriangle:
					bounds = drawer.SetILMap();
					break;

				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					bounds = drawer.ShowLineMargin();
					break;

				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					bounds = drawer.FreeCachedData();
					break;

				case TShapeType.Parallelogram:
					bounds = drawer.EndOfWord2(5400);
					break;
				case TShapeType.FlowChartInputOutput:
					bounds = drawer.EndOfWord2(4320);
					break;

				case TShapeType.Trapezoid:
					bounds = drawer.GetData(5400, false);
					break;
				case TShapeType.FlowChartManualOperation:
					bounds = drawer.GetData(4320, false);
					break;

				case TShapeType.Octagon:
					bounds = drawer.TestWithin();
					break;
				case TShapeType.Hexagon:
					bounds = drawer.SortDescending(5400);
					break;
				case TShapeType.FlowChartPreparation:
					bounds = drawer.SortDescending(4320);
					break;
				case TShapeType.Pentagon:
					bounds = drawer.TestOneSymbol();
					break;
			
				
				case TShapeType.Plus:
					bounds = drawer.ReadDouble();
					break;

				case TShapeType.Can:
				case TShapeType.FlowChartMagneticDisk:
					bounds = drawer.FindBaseEvents();
					break;

				case TShapeType.Cube:
					bounds = drawer.OnSetup();
					break;

				case TShapeType.Bevel:
					bounds = drawer.BeginArray();
					break;

				case TShapeType.FoldedCorner:
					bounds = drawer.Succeed();
					break;


				case TShapeType.SmileyFace:
					bounds = drawer.IsKnownPath(); 
					break;
				case TShapeType.Donut:
					bounds = drawer.FailMismatch();
					break;
				case TShapeType.NoSmoking:
					bounds = drawer.GetNonce();
					break;
				case TShapeType.Heart:
					bounds = drawer.Inherits();
					break; 
				case TShapeType.LightningBolt:
					bounds = drawer.AddPInvokeInfo();
					break; 
				case TShapeType.Sun:
					bounds = drawer.GetHeading();
					break;
				case TShapeType.Moon:
					bounds = drawer.WithUsingScope();
					break;

				case TShapeType.Arc:
					bounds = drawer.AppendRecordTo();
					break;

				case TShapeType.BracketPair:
					bounds = drawer.ReadInt();
					break;
				case TShapeType.Plaque:
					bounds = drawer.Defiddler();
					break;
				default: return false;
			}
			return true;
		}

        /// <summary>
        /// Covers callouts, arrows, stars and seals, flowchart symbols and host controls; any other
        /// type falls to RemoveCapacity. The ellipse callout reuses the ellipse method, and the
        /// seal variants share SetHandler with different arguments.
        /// </summary>
        private void DrawOtherShape(IEmbeddedObjects objects, StartOption drawer, int objectIndex, bool renderHyperLynks, ref TUIRectangle bounds)
		{
			switch (drawer.OptAttributes)
			{

				#region Callout
				case TShapeType.WedgeRectCallout:
					bounds = drawer.NameContains(false);
					break;

				case TShapeType.WedgeRRectCallout:
					bounds = drawer.NameContains(true);
					break;

				case TShapeType.WedgeEllipseCallout:
					bounds = drawer.ComputeAlign();
					break;
				#endregion Callout

				#region Arrows
				case TShapeType.Arrow:
					bounds = drawer.NewBrowser(false);
					break;
				case TShapeType.LeftArrow:
					bounds = drawer.NewBrowser(true);
					break;

				case TShapeType.UpArrow:
					bounds = drawer.IsSubtypeOf(true);
					break;
				case TShapeType.DownArrow:
					bounds = drawer.IsSubtypeOf(false);
					break;

				case TShapeType.LeftRightArrow:
					bounds = drawer.Test0x0x0();
					break;
				case TShapeType.UpDownArrow:
					bounds = drawer.RuleForEach();
					break;

				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					bounds = drawer.SaveFileAs();
					break;

				case TShapeType.NotchedRightArrow:
					bounds = drawer.GetRank();
					break;
				case TShapeType.StripedRightArrow:
					bounds = drawer.ReadPointers();
					break;
				case TShapeType.HomePlate:
					bounds = drawer.ReadUndefined();
					break;

				case TShapeType.Chevron:
					bounds = drawer.ClearChanges();
					break;

				#endregion Arrows

				#region Stars

				case TShapeType.Seal4:
					bounds = drawer.SetHandler(1, 8000);
					break;
				case TShapeType.Seal8:
					bounds = drawer.SetHandler(2, 2800);
					break;
				case TShapeType.Seal16:
					bounds = drawer.SetHandler(4, 2800);
					break;
				case TShapeType.Seal24:
					bounds = drawer.SetHandler(6, 2800);
					break;
				case TShapeType.Seal32:
					bounds = drawer.SetHandler(8, 2800);
					break;

				case TShapeType.Star:
					bounds = drawer.ForBlobTraffic();
					break;

				case TShapeType.IrregularSeal1:
					bounds = drawer.CopyMetaData();
					break;
				case TShapeType.IrregularSeal2:
					bounds = drawer.DateTimeTest();
					break;



				#endregion Stars

				#region Flowchart
				case TShapeType.FlowChartTerminator:
					bounds = drawer.MapProperty();
					break;
				case TShapeType.FlowChartManualInput:
					bounds = drawer.CheckCount();
					break;
				case TShapeType.FlowChartPunchedCard:
					bounds = drawer.ReadInt64();
					break;
				case TShapeType.FlowChartSummingJunction:
					bounds = drawer.AsLinked();
					break;
				case TShapeType.FlowChartOr:
					bounds = drawer.WriteOid();
					break;
				case TShapeType.FlowChartCollate:
					bounds = drawer.CanAccessHud();
					break;
				case TShapeType.FlowChartSort:
					bounds = drawer.OpenService();
					break;
				case TShapeType.FlowChartMerge:
					bounds = drawer.PrecededBy();
					break;
				case TShapeType.FlowChartOnlineStorage:
					bounds = drawer.UploadStreams();
					break;
				case TShapeType.FlowChartDelay:
					bounds = drawer.TestArbiters();
					break;
				case TShapeType.FlowChartOffpageConnector:
					bounds = drawer.LeftShift();
					break;
				case TShapeType.FlowChartDisplay:
					bounds = drawer.StartPlugins();
					break;
				case TShapeType.FlowChartPredefinedProcess:
					bounds = drawer.AsAddSetting();
					break;
				case TShapeType.FlowChartInternalStorage:
					bounds = drawer.IsThisAssigned();
					break;
				#endregion Flowchart

				case TShapeType.HostControl:
					bounds = DrawControl(objects, drawer, objectIndex, Context, renderHyperLynks);
					break;

				default:
					bounds = drawer.RemoveCapacity();
					break;
			}
		}

		/// <summary>
		/// Picks the drawer by the shape's object type and returns the rectangle that later bounds
		/// its text. Charts go through CommandRan1, with renderAsAutoShape passed as its
		/// includeInvisible argument. Group boxes skip GetFactory; every other case calls it first.
		/// The combo box, list box, spinner and scroll bar drawers also receive the context,
		/// MinimalArea and CoordMapper.
		/// </summary>
		private TUIRectangle DrawControl(IEmbeddedObjects objects, StartOption drawer, int objectIndex, ServiceElement context, bool renderAsAutoShape)
		{
			switch (drawer.CodeWScopeCode.ObjectType)
			{
				case TObjectType.Chart:
					CommandRan1(new HelpOption((BytesFormatter)drawer), objectIndex, context, renderAsAutoShape);
					return drawer.RecordsCount;

				case TObjectType.CheckBox:
					drawer.GetFactory(objects, objectIndex);
					return drawer.MaximiseClick(objectIndex);

				case TObjectType.OptionButton:
					drawer.GetFactory(objects, objectIndex);
					return drawer.WriteToken(objectIndex);

				case TObjectType.GroupBox:
					return drawer.GetXsdType(objectIndex);

				case TObjectType.Button:
					drawer.GetFactory(objects, objectIndex);
					return drawer.Commands2();

				case TObjectType.ComboBox:
					drawer.GetFactory(objects, objectIndex);
					return drawer.RedPng(objectIndex, Context, MinimalArea, CoordMapper);

				case TObjectType.ListBox:
					drawer.GetFactory(objects, objectIndex);
					return drawer.PostAsync(objectIndex, Context, MinimalArea, CoordMapper);

				case TObjectType.Spinner:
					drawer.GetFactory(objects, objectIndex);
					return drawer.ReleaseAll(objectIndex, Context, MinimalArea, CoordMapper);

				case TObjectType.ScrollBar:
					drawer.GetFactory(objects, objectIndex);
					return drawer.StatusMessage7(objectIndex, Context, MinimalArea, CoordMapper);

				default:
					drawer.GetFactory(objects, objectIndex);
					return drawer.RecordsCount;
			}
		}

		/// <summary>
		/// Returns early when the chart is missing or has no series. Otherwise it calls
		/// SetFontWeight, numbers the objects 1..ObjectCount through Health, and hands them to
		/// CheckAll. That call uses the chart as the embedded-object source, the range 1,1,1,1 and
		/// the drawer's RecordsCount as the area, on the same canvas and hidden-object flags.
		/// </summary>
		public void CommandRan1(HelpOption chartDrawer, int objectIndex, ServiceElement context, bool includeInvisible)
		{

			ExcelChart chart = chartDrawer.NotHandled.GetChart(objectIndex, chartDrawer.CodeWScopeCode.ObjectPathAbsolute);
			if (chart == null || chart.SeriesCount == 0) return;


			chartDrawer.SetFontWeight(chart, context);
			EventMapTable chartShapes = new EventMapTable();
			for (int i = 1; i <= chart.ObjectCount; i++)
			{
				TShapeProperties shapeP = chart.GetObjectProperties(i, true);
				shapeP.Health = i;
				chartShapes.TestMix(shapeP);
			}

			if (chartShapes.UnixEpoch > 0)
			{
				CheckAll(chart, chartShapes, new TXlsCellRange(1, 1, 1, 1), chartDrawer.RecordsCount, includeInvisible);
			}
		}


		/// <summary>
		/// Draws a shape's text between PathIsRoot and AutoFromLoMdHi, inside bounds shrunk by the
		/// text margins, and returns at once for null or empty text. Margins are EMU options
		/// divided by 12700: the defaults 91440 and 45720 give 7.2 points left and right and 3.6
		/// points top and bottom. ShapeOptions must be non-null when there is text.
		/// </summary>
		internal void OpenMaster(TShapeProperties shape, TUIRectangle shapeBounds)
		{
			if (shape.Text == null || shape.Text.Length == 0) return;

			Canvas.PathIsRoot();
			try
			{
				double xt = (double)shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700;
				double xr = (double)shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700;
				double yt = (double)shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700;
				double yb = (double)shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700;

				// With fFitTextToShape set, the margins become fixed values: 1.44 on the left, 1.8
				// on the top and none elsewhere.
				if (shape.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					xt = 1.44;
					xr = 0;
					yt = 1.8;
					yb = 0;
				}

				TUIRectangle bounds = new TUIRectangle(shapeBounds.Left + xt, shapeBounds.Top + yt, shapeBounds.Width - xt - xr, shapeBounds.Height - yt - yb);

				bool textWrapped = true;
				THFlxAlignment align = THFlxAlignment.left;


				TVFlxAlignment valign = TVFlxAlignment.top;

				TrieUriRouter horizontalMode = TrieUriRouter.BufferPool;
				AndConnector verticalMode = AndConnector.EQUALS;
				// Bits 4 to 6 of TextFlags pick the vertical alignment and bits 1 to 3 the
				// horizontal; other values keep top and left. Example: TextFlags 36 gives (36 &
				// 112) >> 4 = 2 and (36 & 14) >> 1 = 2, so the text is centered both ways.
				switch ((shape.TextFlags & 112) >> 4)
				{
					case 2: verticalMode = AndConnector.ResolveLinkTo; valign = TVFlxAlignment.center; break;
					case 3: verticalMode = AndConnector.ARGLIST; valign = TVFlxAlignment.bottom; break;
					case 4: verticalMode = AndConnector.EQUALS; valign = TVFlxAlignment.justify; break;
				}

				switch ((shape.TextFlags & 14) >> 1)
				{
					case 2: horizontalMode = TrieUriRouter.FileIsDirty; align = THFlxAlignment.center; break;
					case 3: horizontalMode = TrieUriRouter.MergeChunks; align = THFlxAlignment.right; break;
					case 4: horizontalMode = TrieUriRouter.BufferPool; align = THFlxAlignment.justify; break;
				}


				double rotation = 0;
				bool vertical = false;
				// TextRotation 1 sets vertical text, and 2 and 3 rotate by 90 and -90 degrees. Any
				// other value leaves the text horizontal.
				switch (shape.TextRotation)
				{
					case 1: vertical = true; break;
					case 2: rotation = 90; break;
					case 3: rotation = -90; break;
				}

				// Defaults to black Arial with Size20 200. When the shape names the minor or major
				// theme scheme, the theme font replaces the name and color.
				TUIColor textColor = Colors.Black;
				TFlxFont textFont = new TFlxFont();
				textFont.Name = "Arial";
				textFont.Size20 = 200;

				if (shape.ShapeThemeFont != null)
				{
					TThemeFontScheme fontScheme = Workbook.GetThemeNoClone().Elements.FontScheme;
					TThemeFont themeFont = null;

					switch (shape.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							themeFont = null;
							break;
						case TFontScheme.Minor:
							themeFont = fontScheme.MinorFont;
							break;
						case TFontScheme.Major:
							themeFont = fontScheme.MajorFont;
							break;
					}

					if (themeFont != null)
					{
						textFont.Name = themeFont.Latin.TypefaceName(Workbook);
						textColor = shape.ShapeThemeFont.ThemeColor.ToColor(Workbook);
					}
				}

				
				Destructor fontEffect = new Destructor(TFlxFontStyles.None);

				Canvas.GetMonthNumber(Subscribe.DarkBlue, null);

				// Tabs are expanded by ShouldEqual before the rich string is laid out with the
				// alignments and rotation chosen above.
				ProfilingLevel text = new ProfilingLevel(ShouldEqual(shape.TextAsRichString(Workbook)), TFlxReadingOrder.Context);

				NamespaceEntry.GetLocalName(Workbook, Canvas, Context, Zoom, MinimalArea, CoordMapper, 
					-1, -1, ref bounds, ref shapeBounds, null, true, false, 0, textWrapped, false, align, valign, rotation, vertical, 
					textFont, ref textColor, ref fontEffect, ref horizontalMode, verticalMode, 0, text, false, true, 
					0, null, false, false);
				Canvas.ToDictionaries();
			}
			finally
			{
				Canvas.AutoFromLoMdHi();
			}
		}

		/// <summary>
		/// Replaces each tab in S with eight spaces; S must not be null.
		/// </summary>
		internal static TRichString ShouldEqual(TRichString S)
		{
			return S.Replace("\t", "        ");
		}

		/// <summary>
		/// Renders one shape to an image sized to its rotated and shadowed bounds. Returns null for
		/// comments, for shapes without a nested anchor, for sizes CalcImageBounds rejects, and
		/// whenever autoPageSize is false; in that last case the out values are still filled. A
		/// path ending in \0 is replaced by its parent path, so \3\0 becomes \3, and that shape is
		/// looked up again.
		/// </summary>
		public static TUIImage AlterSettings(ExcelFile workbook, double resolution, TUISmoothingMode sm, bool interpolationHigh, TUIInterpolationMode im, int shapeIndex, TShapeProperties sh, bool autoPageSize, TUIColor background, double zoom, out TPointF offsetPixels, out TUIRectangle unfixedBounds, out TUISize deviceResolution)
		{
			TShapeProperties shapeP = sh;

			offsetPixels = TPointF.Empty;
			unfixedBounds = TUIRectangle.Empty;
			deviceResolution = TUISize.Empty;

			if (shapeP.ObjectType == TObjectType.Comment) return null;

			if (shapeP.ObjectPathAbsolute.Length > 2 && shapeP.ObjectPathAbsolute.EndsWith("\\0"))
				shapeP = workbook.GetObjectProperties(-1, shapeP.ObjectPathAbsolute.Substring(0, shapeP.ObjectPathAbsolute.Length - 2), true);

			TClientAnchor anchor = shapeP.NestedAnchor;
			if (anchor == null) return null;

			EventMapTable shapes = new EventMapTable();

			shapeP.Health = shapeIndex;
			shapes.TestMix(shapeP);

			double imageWidth;
			double imageHeight;
			TUIRectangle bounds;
			int pixelHeight;
			int pixelWidth;
			double xLeft;
			double yTop;

			if (!CalcImageBounds(workbook, resolution, zoom, shapeP, ref offsetPixels, ref unfixedBounds, ref deviceResolution, anchor, out imageWidth, out imageHeight, out bounds, out pixelWidth, out pixelHeight, out xLeft, out yTop))
				return null;

			if (!autoPageSize) return null;

			// The image is pixelWidth by pixelHeight. The canvas is opened with ParseAsset and
			// closed with BinaryFold even if drawing throws, and the result is taken before the
			// image object is disposed.
			using (VNodeInfo img = VNodeInfo.WordBoundary5(resolution, sm, interpolationHigh, im, background, pixelWidth, pixelHeight))
			{
				using (ServiceElement context = new ServiceElement())
				{
					CommentBug canvas = img.SetLength();
					canvas.ParseAsset();
					try
					{
						// The mapper is built from the rectangle xLeft, yTop, imageWidth,
						// imageHeight and the zoom. Nothing is hidden, and invisible shapes are
						// drawn over the full cell range.
						OutputVisitor mapper = new OutputVisitor(new TUIRectangle(xLeft, yTop, imageWidth, imageHeight), zoom);
						ArrayMapper renderer = new ArrayMapper(workbook, canvas, context, zoom, THidePrintObjects.None, false, mapper);
						renderer.CheckAll(workbook, shapes, TXlsCellRange.FullRange(), bounds, true);
					}
					finally
					{
						canvas.BinaryFold();
					}
				}
				return img.GetTypeSpec();
			}
		}

		/// <summary>
		/// Computes image size and offsets, returning false when the size can't be used. The anchor
		/// size in points is scaled by the nested-group factors and rejected when negative or when
		/// both sides are 0. It is then scaled by zoom, swapped by RotateBounds for near-vertical
		/// angles, and grown to hold rotation and shadows. Pixels round up with one to spare: 100
		/// points at resolution 96 gives ceil(133.33) + 1 = 135, so unfixedBounds spans 135 * 72 /
		/// 96 = 101.25 points.
		/// </summary>
		private static bool CalcImageBounds(ExcelFile workbook, double resolution, double zoom, TShapeProperties shapeP, ref TPointF offsetPixels, ref TUIRectangle unfixedBounds, ref TUISize deviceResolution, TClientAnchor anchor, out double imageWidth, out double imageHeight, out TUIRectangle bounds, out int pixelWidth, out int pixelHeight, out double xLeft, out double yTop)
		{
			bounds = TUIRectangle.Empty;
			pixelWidth = 0;
			pixelHeight = 0;
			xLeft = 0;
			yTop = 0;

			double rotangle = 0;
			if (shapeP.ShapeOptions != null)
			{
				rotangle = shapeP.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (shapeP.FlipH ^ shapeP.FlipV) rotangle = -rotangle;
			}

			imageWidth = 0;
			imageHeight = 0;

			TClientAnchor ca = anchor;

			TUISize s2 = new TUISize(1, 1);
			string shapePath = shapeP.ObjectPathAbsolute;

			// Group children and nested paths take their anchor and size factors from
			// GetNestedAnchor. A failure there rejects the whole shape.
			if (ca.ChildAnchor != null || IsNestedPath(shapePath))
			{
				if (!GetNestedAnchor(workbook, shapePath, ref ca, ref s2)) return false;
			}


			ca.CalcImageCoordsInPoints(ref imageHeight, ref imageWidth, workbook);
			imageHeight = imageHeight * s2.Height;
			imageWidth = imageWidth * s2.Width;

			if (imageWidth < 0 || imageHeight < 0) return false;
			if (imageWidth == 0 && imageHeight == 0) return false;

			unfixedBounds = new TUIRectangle(0, 0, imageWidth * zoom, imageHeight * zoom);
			bool swap = RotateBounds(ref unfixedBounds, rotangle);

			bounds = CalcRotatedBounds(unfixedBounds.Height, unfixedBounds.Width, shapeP, rotangle);

			pixelWidth = (int)Math.Ceiling(bounds.Width * resolution / 72) + 1;
			pixelHeight = (int)Math.Ceiling(bounds.Height * resolution / 72) + 1;
			deviceResolution = new TUISize(pixelWidth, pixelHeight);
			unfixedBounds = new TUIRectangle(bounds.Left, bounds.Top, pixelWidth * 72 / resolution, pixelHeight * 72 / resolution);

			// When width and height were swapped, the origin shifts by half the difference between
			// the unswapped sides. Otherwise it only cancels the bounds origin, which is negative
			// when rotation or shadows extend left or up.
			xLeft = swap ? (imageHeight - imageWidth) / 2 - bounds.X : -bounds.X;
			yTop = swap ? -(imageHeight - imageWidth) / 2 - bounds.Y : -bounds.Y;

			offsetPixels = new TPointF(ca.Dx1Points(workbook) - xLeft, ca.Dy1Points(workbook) - yTop);
			return true;
		}

		/// <summary>
		/// True when a backslash appears after the first character, so \3\1 is nested and \3 is
		/// not. Null or empty paths are not nested.
		/// </summary>
		private static bool IsNestedPath(string path)
		{
			if (string.IsNullOrEmpty(path)) return false;
			return path.Substring(1).Contains(@"\");
		}

		/// <summary>
		/// Parses a path of backslash-separated indexes. The first index is a top-level object,
		/// whose NestedAnchor becomes ca. It returns false for a missing leading backslash, an
		/// empty or non-numeric first segment, or any failure in the loop below.
		/// </summary>
		private static bool GetNestedAnchor(ExcelFile workbook, string shapePath, ref TClientAnchor ca, ref TUISize s2)
		{
			string s = shapePath;

			if (!s.StartsWith(@"\")) return false;
			s = s.Substring(1);

			int endIndex = s.IndexOf(@"\");
			if (endIndex < 0) endIndex = s.Length;


			if (endIndex <= 0) return false;

			s = s.Substring(0, endIndex);
			int shapeIndex;

			if (!int.TryParse(s, out shapeIndex)) return false;

			TShapeProperties sh = workbook.GetObjectProperties(shapeIndex, true);
			ca = sh.NestedAnchor;

			// endIndex was found in the string without its leading backslash, so adding one makes
			// it the position of the next backslash in shapePath.
			endIndex++;
			// Each later segment is a zero-based child index, used as Children(childId + 1). Trace
			// for \5\0\2: the top object is 5, segment 0 selects Children(1), and segment 2
			// selects Children(3) of that child. Each step multiplies s2 by the child anchor's Dx2
			// - Dx1 and Dy2 - Dy1, while ca keeps the top-level anchor.
			while (endIndex + 1 < shapePath.Length)
			{
				int endIndex2 = shapePath.IndexOf(@"\", endIndex + 1);
				if (endIndex2 < 0) endIndex2 = shapePath.Length;

				int childId;

				if (!int.TryParse(shapePath.Substring(endIndex + 1, endIndex2 - endIndex - 1), out childId)) return false;

				// Negative or out-of-range ids, children without a child anchor, and negative
				// scales all make the lookup fail.
				if (childId < 0 || childId >= sh.ChildrenCount) return false;


				sh = sh.Children(childId + 1);
				if (sh.NestedAnchor == null || sh.NestedAnchor.ChildAnchor == null) return false;

				TChildAnchor childAnchor = sh.NestedAnchor.ChildAnchor;

				s2.Width *= childAnchor.Dx2 - childAnchor.Dx1;
				if (s2.Width < 0) return false;

				s2.Height *= childAnchor.Dy2 - childAnchor.Dy1;
				if (s2.Height < 0) return false;

				endIndex = endIndex2;
			}

			return true;

		}

		/// <summary>
		/// Starts from a width x height rectangle at the origin and returns its rotated box, grown
		/// to cover the shadows.
		/// </summary>
		private static TUIRectangle CalcRotatedBounds(double height, double width, TShapeProperties shape, double rotation)
		{
			TUIRectangle rect = new TUIRectangle(0, 0, width, height);

			TUIRectangle partialBounds = rect;
			AddShadowBounds(shape, rect, ref partialBounds, rotation);
			return partialBounds;
		}

		/// <summary>
		/// Rotates result first. When fshadowObscured is set, it handles two shadows for
		/// Emboss/Engrave and Double and one otherwise. For each, it offsets a copy of bounds with
		/// ToAction at zoom 1, calls MakePositive, rotates the copy about its own center and unions
		/// it into result.
		/// </summary>
		private static void AddShadowBounds(TShapeProperties shape, TUIRectangle bounds, ref TUIRectangle result, double rotation)
		{
			RotateRect(shape, result, ref result, rotation);

			if (shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
			{
				int shadowCount = 1;
				TShadowType type = TShadowType.Offset;
				if (shape.ShapeOptions != null) type = (TShadowType)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
				if (type == TShadowType.EmbossOrEngrave || type == TShadowType.Double)
					shadowCount = 2;

				for (int i = 0; i < shadowCount; i++)
				{
					TUIRectangle r = bounds;

					ToAction(1, shape, ref r, i + 1);

					r.MakePositive();
					RotateRect(shape, r, ref r, rotation);
					result = TUIRectangle.Union(r, result);
				}
			}
		}

		/// <summary>
		/// Rotates only the X coordinate about center, with Y growing downward; RotateRect needs
		/// just one coordinate from each corner.
		/// </summary>
		private static void RotateX(TPointF center, double sin, double cos, ref TPointF point)
		{
			point.X = center.X + (point.X - center.X) * cos - (center.Y - point.Y) * sin;
		}

		private static void RotateY(TPointF center, double sin, double cos, ref TPointF point)
		{
			point.Y = center.Y - ((point.X - center.X) * sin + (center.Y - point.Y) * cos);
		}

		/// <summary>
		/// Replaces rect with the bounding box of rect rotated by -rotation about the center of
		/// rotationBounds; zero rotation leaves it unchanged. Only the X of two corners and the Y
		/// of the other two are computed. Example: rect 0,0,100,40 with rotation 90 gives angle
		/// 270, swapped corners and center 50,20, and the result runs from 30,-30 to 70,70, the
		/// same box RotateBounds yields.
		/// </summary>
		private static void RotateRect(TShapeProperties shape, TUIRectangle rotationBounds, ref TUIRectangle rect, double rotation)
		{
			if (rotation == 0) return;

			double angle = -rotation;
			while (angle < 0) angle += 360;

			angle %= 360;

			bool swapP = (angle < 90 || (angle > 180 && angle < 270));

			TPointF r = new TPointF(rect.Right, rect.Bottom);
			TPointF tl = new TPointF(rect.Left, rect.Top);
			TPointF tr = new TPointF(rect.Right, rect.Top);
			TPointF l = new TPointF(rect.Left, rect.Bottom);

			//For not square objects, we need to order them so the same point goes in the same place.
			if (!swapP)
			{
				TPointF z;
				z = r; r = tr; tr = z;
				z = tl; tl = l; l = z;

			}
			TPointF center = new TPointF((rotationBounds.Left + rotationBounds.Right) / 2, (rotationBounds.Top + rotationBounds.Bottom) / 2);

			double radAngle = angle * Math.PI / 180;
			double cos = Math.Cos(radAngle);
			double sin = Math.Sin(radAngle);

			RotateX(center, sin, cos, ref r);
			RotateX(center, sin, cos, ref tl);
			RotateY(center, sin, cos, ref tr);
			RotateY(center, sin, cos, ref l);

			rect = TUIRectangle.FromLTRB(
				Math.Min(r.X, tl.X),
				Math.Min(tr.Y, l.Y),
				Math.Max(r.X, tl.X),
				Math.Max(tr.Y, l.Y));
		}

		/// <summary>
		/// Exports one shape as SVG. It applies the comment and anchor checks of AlterSettings and
		/// sizes the output with CalcImageBounds, using resolution 90 and dpi as the zoom. Output
		/// goes to outStream when one is given; otherwise it goes into sb, whose text is returned.
		/// </summary>
		internal static string ReadAttribulte(Stream outStream, ExcelFile workbook, int shapeIndex, TShapeProperties shapeP, TUIColor backColor, double dpi, TSVGExportType exportType, string svgPath, string svgName, string trim, IEnumerable<TSVGAttribute> userAttributes, Encoding encoding, out TPointF offsetPixels, out TUIRectangle unfixedBounds)
		{
			offsetPixels = TPointF.Empty;
			unfixedBounds = TUIRectangle.Empty;
			TUISize deviceResolution = TUISize.Empty;

			if (shapeP.ObjectType == TObjectType.Comment) return null;

			TClientAnchor anchor = shapeP.NestedAnchor;
			if (anchor == null) return null;

			EventMapTable shapes = new EventMapTable();

			shapeP.Health = shapeIndex;
			shapes.TestMix(shapeP);

			double imageWidth;
			double imageHeight;
			TUIRectangle bounds;
			int pixelHeight;
			int pixelWidth;
			double xLeft;
			double yTop;

			if (!CalcImageBounds(workbook, 90, dpi, shapeP, ref offsetPixels, ref unfixedBounds, ref deviceResolution, anchor, out imageWidth, out imageHeight, out bounds, out pixelWidth, out pixelHeight, out xLeft, out yTop))
				return null;

			StringBuilder sb = new StringBuilder();
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			if (encoding != null) settings.Encoding = encoding;
			settings.OmitXmlDeclaration = exportType != TSVGExportType.Stand_Alone;

			using (System.Xml.XmlWriter writer = outStream == null ? System.Xml.XmlWriter.Create(sb, settings) : System.Xml.XmlWriter.Create(outStream, settings))
			{
				using (ServiceElement context = new ServiceElement())
				{
					// Stand-alone exports start with an xml processing instruction naming the
					// encoding, utf-8 when none is given; other export types omit the declaration.
					if (exportType == TSVGExportType.Stand_Alone)
					{
						string encodingName = encoding == null ? "utf-8" : encoding.WebName;
						writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encodingName + "\" standalone = \"no\"");
					}

					// The SVG canvas is set up with the name, trim value and point size, then
					// opened with ParseAsset. It is closed with BinaryFold even on failure, and
					// ColumnType runs before the document is ended.
					NoiseData svgCanvas = new NoiseData(writer, svgPath, false);
					svgCanvas.CreationImpl(svgName, trim, new TUISize(imageWidth, imageHeight), userAttributes);
					svgCanvas.ParseAsset();
					try
					{
						OutputVisitor mapper = new OutputVisitor(new TUIRectangle(xLeft, yTop, imageWidth, imageHeight), dpi);
						ArrayMapper renderer = new ArrayMapper(workbook, svgCanvas, context, dpi, THidePrintObjects.None, false, mapper);
						renderer.CheckAll(workbook, shapes, TXlsCellRange.FullRange(), bounds, true);
					}
					finally
					{
						svgCanvas.BinaryFold();
					}
					svgCanvas.ColumnType();
					writer.WriteEndDocument();
				}
			}
			return sb.ToString();
		}
	}
}
