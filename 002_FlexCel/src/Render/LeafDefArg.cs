/*
 * Draws spreadsheet drawing objects (plain shapes, pictures, charts, form controls and their text)
 * onto a canvas, and can also render a single shape on its own into an image or an SVG document.
 * HashAssemblies walks a shape list and, for each shape, makes several passes through ShowVars: a
 * clipping-exclusion pass, one or two shadow passes, and a main pass that also places hyperlinks.
 * ShowVars works out the shape's bounds through MakeSafe and TryParseEnum, rotates the canvas, and
 * hands the shape to a type-specific renderer through AddHeader. It then recurses into group
 * children and draws the shape's text with AddParent. Charts re-enter HashAssemblies with their
 * own embedded objects through GetScopeProps, while TestCase and PutValue size their output with
 * AsPostAsync and build a fresh instance bound to the new canvas.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds the rendering context for one canvas; it keeps no per-shape state between calls, so
	/// one instance can draw any number of shape lists onto that canvas.
	/// </summary>
	internal class LeafDefArg
	{

		ExcelFile Workbook;
		/// <summary>
		/// Every drawing call goes to this canvas. Several of its calls come in pairs
		/// (ClearAsync/FindValueIndex, GetTriggerKeys/GatherComments,
		/// NameEquals+BindCommand/SoftWait, RestoreAsync/Equality), and this class closes each pair
		/// in a finally block.
		/// </summary>
		SimpleProperty Canvas;
		/// <summary>
		/// Shared cache handed to chart renderers, form-control renderers and the text layout in
		/// AddParent.
		/// </summary>
		ReduceProduct Cache;
		/// <summary>
		/// Multiplies shadow offsets in LoadNameStream and is passed to every renderer and to the
		/// text layout.
		/// </summary>
		double Zoom;
		/// <summary>
		/// Flag set checked with bitwise AND: the Images flag suppresses all drawing in
		/// HashAssemblies, and the Hyperlynks flag suppresses hyperlink placement.
		/// </summary>
		THidePrintObjects HiddenObjects;
		bool AutoDetect;
		/// <summary>
		/// Maps a cell-anchored object to canvas coordinates through TestAsInt64; TestCase and
		/// PutValue supply an SnToolTask built around the single shape being exported.
		/// </summary>
		CommandA CoordMapper;

		/// <summary>
		/// Same value as the literal 5-unit inset that TryParseEnum applies on each side of
		/// chart-relative anchors.
		/// </summary>
		internal const double ChartMargin = 5;

		/// <summary>
		/// Stores the arguments as given, without checking them; TestCase and PutValue each build
		/// their own instance around a new canvas and cache.
		/// </summary>
		internal LeafDefArg(ExcelFile aWorkbook, SimpleProperty aCanvas, ReduceProduct aCache, double aZoom, THidePrintObjects aHiddenObjects, bool aAutoDetect, CommandA aCoordMapper)
		{
			this.Workbook = aWorkbook;
			this.Canvas = aCanvas;
			this.Cache = aCache;
			this.Zoom = aZoom;
			this.HiddenObjects = aHiddenObjects;
			this.AutoDetect = aAutoDetect;
			this.CoordMapper = aCoordMapper;
		}

		/// <summary>
		/// Turns a rectangle whose rotation is near 90 or 270 degrees into the equivalent upright
		/// box around the same centre, so the caller can then rotate by the leftover angle only.
		/// Returns true when width and height were swapped.
		/// </summary>
		private static bool UpdateAll(ref TUIRectangle Rect, double Angle)
		{
			// Normalises the angle into [0, 360); for example, -90 becomes 270, which falls in the
			// swap range.
			while (Angle < 0)
				Angle += 360;
			Angle %= 360;

			//Let's translate rectangle and angle to make it fit in the range [-45º, 45º).
			if ((Angle >=  45 && Angle <  135) ||
				(Angle >= 225 && Angle <  315))
			{
				// Example: rectangle (0, 0, 100, 40) at 90 degrees has centre (50, 20), so it
				// becomes X = 50 - 20 = 30, Y = 20 - 50 = -30, width 40, height 100.
				double Cx = Rect.X + Rect.Width/2;
				double Cy = Rect.Y + Rect.Height/2;
				double W = Rect.Width/2;
				double Hh = Rect.Height/2;

				Rect.X = Cx - Hh;
				Rect.Y = Cy - W;

				var tmp = Rect.Width;
				Rect.Width = Rect.Height;
				Rect.Height = tmp;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Computes the canvas rectangle for a top-level anchor and returns false when the object
		/// lies wholly outside Placement, so ShowVars treats it as unanchored and draws nothing for
		/// it.
		/// </summary>
		private bool TryParseEnum(TClientAnchor ObjectAnchor, TXlsCellRange Placement, TUIRectangle ScreenBounds, double Angle, out TUIRectangle BoundingRect)
		{
			BoundingRect = TUIRectangle.Empty;
			TClientAnchor anchor = ObjectAnchor;

			if (anchor.ChartCoords)
			{
				// Chart-relative anchors are fractions of 4000 across the bounds after a 5-unit
				// inset on every side. For example, a width of 410 with Col1 = 2000 gives Left + 5
				// + 400 * 2000 / 4000 = Left + 205.
				BoundingRect = TUIRectangle.FromLTRB(ScreenBounds.Left + 5 + (ScreenBounds.Width - 10) * anchor.Col1 / 4000, ScreenBounds.Top + 5 + (ScreenBounds.Height - 10) * anchor.Row1 / 4000,
					ScreenBounds.Left + 5 + (ScreenBounds.Width - 10) * anchor.Col2 / 4000, ScreenBounds.Top + 5 + (ScreenBounds.Height - 10) * anchor.Row2 / 4000);
			}
			else
			{
				// The object is skipped if it starts right of or below the range, or ends left of
				// or above it; any overlap at all lets it through.
				if (anchor.Col1 > Placement.Right || anchor.Row1 > Placement.Bottom)
					return false;
				if (anchor.Col2 < Placement.Left || anchor.Row2 < Placement.Top)
					return false;

				// Cell anchors are turned into coordinates by the injected mapper, so this class
				// itself never reads row heights or column widths.
				BoundingRect = CoordMapper.TestAsInt64(Placement, ScreenBounds, anchor);
			}

			// The child-anchor fractions must be applied to the unrotated box before UpdateAll
			// swaps width and height, because the fractions refer to the original orientation.
			GetBlobName(ObjectAnchor, ref BoundingRect);
			UpdateAll(ref BoundingRect, Angle);

			return true;
		}

		/// <summary>
		/// When the anchor has a ChildAnchor, shrinks the rectangle to the fractional sub-rectangle
		/// it describes; otherwise the rectangle is left unchanged.
		/// </summary>
		private static void GetBlobName(TClientAnchor EndKey, ref TUIRectangle Dependency)
		{
			if (EndKey.ChildAnchor != null)
			{
				double dx1 = EndKey.ChildAnchor.Dx1;
				double dy1 = EndKey.ChildAnchor.Dy1;
				double dx2 = EndKey.ChildAnchor.Dx2;
				double dy2 = EndKey.ChildAnchor.Dy2;

				double W = Dependency.Width;
				double H = Dependency.Height;

				// Example: with width 200, Dx1 = 0.25 and Dx2 = 0.75, X moves right by 50 and the
				// width becomes 200 * 0.5 = 100. The fractions are not clamped, so values outside
				// 0..1 extend the box.
				Dependency.X = Dependency.Left + (W * dx1);
				Dependency.Y = Dependency.Top + (H * dy1);

				Dependency.Width = W * (dx2 - dx1);
				Dependency.Height = H * (dy2 - dy1);
			}
		}

		/// <summary>
		/// Draws each shape in the list (indexed from 0 up to StatusValue) in list order. Comments,
		/// hidden shapes, and non-printing shapes (unless DrawNonPrintable is set) are skipped, and
		/// nothing at all is drawn when images are hidden.
		/// </summary>
		public void HashAssemblies(IEmbeddedObjects Objects, MongoMaxKey Shapes, TXlsCellRange Placement, TUIRectangle ScreenBounds, bool DrawNonPrintable)
		{
			if ((this.HiddenObjects & THidePrintObjects.Images) != 0) return;

			for (int i = 0; i < Shapes.StatusValue; i++)
			{
				TShapeProperties shape = Shapes[i];

				// The object index stored on the shape, not the loop position, is what the
				// renderers use to find the embedded object in Objects.
				int ObjectIndex = shape.IsDBNullMethod;
				if (shape.Print || DrawNonPrintable)
				{
					if (shape.Visible)
					{
						if (shape.ObjectType != TObjectType.Comment)
						{
							// Opened here and closed by FindValueIndex after the main pass. Both
							// are outside the try block, so an exception in the passes leaves this
							// pair unclosed.
							this.Canvas.ClearAsync(MarkErrorLines(shape.ObjectType), shape.GetAlternateText());
							bool ClipSaved = false;
							bool OtherClipSaved = false;
							try
							{
								// First pass, with Exclude clipping: it draws nothing visible, and
								// ShowVars sets ClipSaved when it calls GetTriggerKeys. The
								// finally block below then calls GatherComments exactly once.
								EventC ShadowInfo = new EventC(FixedStatement.ColumnExpires, 1);
								ShowVars(Objects, ObjectIndex, shape, Placement, ScreenBounds, ShadowInfo, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref ClipSaved, DrawNonPrintable, false);

								// From here on the same ShadowInfo object describes shadow passes,
								// and NullableRole selects which shadow offset LoadNameStream
								// applies.
								ShadowInfo.RoundingMode = FixedStatement.Stepper;

								Model7 ShadowType = Model7.PackSize;
								if (shape.ShapeOptions != null)
									ShadowType = (Model7)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

								//Double shadow
								if (ShadowType == Model7.PixelDepth || ShadowType == Model7.Leased)
								{
									// For the two double-shadow types, the second shadow (role 2)
									// is drawn before the first, so the first shadow ends up on
									// top of it.
									ShadowInfo.NullableRole = 2;
									ShowVars(Objects, ObjectIndex, shape, Placement, ScreenBounds, ShadowInfo, TClippingStyle.None, TUIRectangle.Empty, false, ref OtherClipSaved, DrawNonPrintable, false);
								}

								ShadowInfo.NullableRole = 1;
								ShowVars(Objects, ObjectIndex, shape, Placement, ScreenBounds, ShadowInfo, TClippingStyle.None, TUIRectangle.Empty, false, ref OtherClipSaved, DrawNonPrintable, false);
							}
							finally
							{
								if (ClipSaved)
									this.Canvas.GatherComments();
							}

							// The main pass runs after the clip-saving try block has been closed,
							// so the clip state from the exclusion pass is already restored before
							// the shape itself is drawn.
							bool DrawHyperlinks = (this.HiddenObjects & THidePrintObjects.Hyperlynks) == 0;
							ShowVars(Objects, ObjectIndex, shape, Placement, ScreenBounds, new EventC(FixedStatement.OptOut, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref OtherClipSaved, DrawNonPrintable, DrawHyperlinks);
							this.Canvas.FindValueIndex();
						}
					}
				}
			}
		}

		/// <summary>
		/// Charts get the Reflect kind of group on the canvas; every other object type gets
		/// Castclass.
		/// </summary>
		private InsideBehavior MarkErrorLines(TObjectType ObjectType)
		{
			switch (ObjectType)
			{
				case TObjectType.Chart:
					return InsideBehavior.Reflect;

				default:
					return InsideBehavior.Castclass;
			}
		}

		/// <summary>
		/// Computes the bounds and rotation of one shape. Anchored is false when the shape has no
		/// anchor or lies outside the cell range, and HasTransform is true only when the shape is
		/// both anchored and rotated, which tells the caller to push a canvas rotation.
		/// </summary>
		private void MakeSafe(TXlsCellRange Cell, TUIRectangle Bounds, TShapeProperties Shape, TUIRectangle ParentBounds, bool IsGroup, out TUIRectangle ShapeBounds, out double Angle, out bool Anchored, out bool HasTransform)
		{
			HasTransform = false;
			ShapeBounds = new TUIRectangle();
			Angle = 0;

			if (Shape.ShapeOptions != null)
			{
				// The rotation is stored as a 16.16 value. Flipping in exactly one direction
				// mirrors the shape, so the sense of rotation is reversed; flipping both ways
				// cancels out.
				Angle = Shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (Shape.FlipH ^ Shape.FlipV)
					Angle = -Angle;
			}

			Anchored = false;
			if (Shape.Anchor != null)
			{

				if (IsGroup) //In this case we took the anchor from the parent.
				{
					// Group children are placed by fractions of the group's rectangle, not by
					// cells, so the parent's bounds are reduced by the child anchor and then
					// re-oriented like a top-level shape.
					Anchored = true;
					ShapeBounds = ParentBounds;
					GetBlobName(Shape.Anchor, ref ShapeBounds);
					UpdateAll(ref ShapeBounds, Angle);
				}
				else
				{
					Anchored = TryParseEnum(Shape.Anchor, Cell, Bounds, Angle, out ShapeBounds);
				}
			}

			if (Angle != 0 && Anchored)
				HasTransform = true;
		}

		/// <summary>
		/// Starts a canvas rotation of -Angle around the centre of the bounds. Every caller undoes
		/// it with Canvas.SoftWait in a finally block.
		/// </summary>
		private void ValidateMonth(TUIRectangle ShapeBounds, double Angle)
		{
			this.Canvas.NameEquals();
			this.Canvas.BindCommand((ShapeBounds.Left + ShapeBounds.Right) / 2, (ShapeBounds.Top + ShapeBounds.Bottom) / 2, -Angle);
		}

		/// <summary>
		/// Returns the axis-aligned box that encloses the four corners of Bounds after each corner
		/// is passed through the canvas's ColorCompare. ShowVars calls it while the shape's
		/// rotation is still active.
		/// </summary>
		private static TUIRectangle ExitSilent(TUIRectangle Bounds, SimpleProperty aCanvas)
		{
			//Rotate bounding rect. again to get the straight rectangle.
			TPointF P1 = aCanvas.ColorCompare(new TPointF(Bounds.Left, Bounds.Top));
			TPointF P2 = aCanvas.ColorCompare(new TPointF(Bounds.Right, Bounds.Top));
			TPointF P3 = aCanvas.ColorCompare(new TPointF(Bounds.Left, Bounds.Bottom));
			TPointF P4 = aCanvas.ColorCompare(new TPointF(Bounds.Right, Bounds.Bottom));

			// The minimum and maximum over all four corners are taken because, after rotation, any
			// corner can be the extreme one.
			double Left = Math.Min(Math.Min(Math.Min(P1.X, P2.X), P3.X), P4.X);
			double Right = Math.Max(Math.Max(Math.Max(P1.X, P2.X), P3.X), P4.X);
			double Top = Math.Min(Math.Min(Math.Min(P1.Y, P2.Y), P3.Y), P4.Y);
			double Bottom = Math.Max(Math.Max(Math.Max(P1.Y, P2.Y), P3.Y), P4.Y);

			return TUIRectangle.FromLTRB(Left, Top, Right, Bottom);
		}

		/// <summary>
		/// Shifts, and for one shadow type also scales, Bounds to the position of shadow number
		/// ShadowIndex (1 or 2). Shape.ShapeOptions is dereferenced directly, so callers must only
		/// pass shapes that have options.
		/// </summary>
		internal static void LoadNameStream(double aZoom, TShapeProperties Shape, ref TUIRectangle Bounds, int ShadowIndex)
		{
			Model7 ShadowType = (Model7)Shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
			// Offsets are divided by 12700 below, so the default 25400 gives a 2-unit offset right
			// and down before zoom.
			int shadowOffsetX = (int)Shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
			int shadowOffsetY = (int)Shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

			if (ShadowIndex == 2)
			{
				if (ShadowType == Model7.PixelDepth || ShadowType == Model7.Leased)
				{
					// The second shadow's default offset is the first one negated: with the
					// defaults, 2 units right and down becomes 2 units left and up.
					shadowOffsetX = (int)Shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -shadowOffsetX);
					shadowOffsetY = (int)Shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -shadowOffsetY);
				}
			}

			// For this shadow type the shadow is scaled as well as moved. When the origin is not
			// -0.5, the offset is extended by the size the shadow lost, keeping it aligned to the
			// far edge.
			if (ShadowType == Model7.AllTypeMaps)
			{
				double xScale= Shape.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
				double yScale = Shape.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

				double shadowOffsetXPointsScale = shadowOffsetX / 12700d * aZoom;
				double shadowOffsetYPointsScale = shadowOffsetY / 12700d * aZoom;

				double originX = Shape.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0);
				// Example: width 100, xScale 0.5, origin 0 and offset 25400 at zoom 1 give X += 2
				// + 100 * 0.5 = 52 and a width of 50.
				if (originX != -0.5)
					shadowOffsetXPointsScale += Bounds.Width * (1 - xScale);

				double originY = Shape.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0);
				if (originY != -0.5)
					shadowOffsetYPointsScale += Bounds.Height * (1 - yScale);

				Bounds.X += shadowOffsetXPointsScale;
				Bounds.Y += shadowOffsetYPointsScale;

				Bounds.Width = Bounds.Width * xScale;
				Bounds.Height = Bounds.Height* yScale;
			}
			else
			{
				// Plain shadows keep the shape's size and are only moved by the zoomed offset.
				Bounds.X += shadowOffsetX / 12700d * aZoom;
				Bounds.Y += shadowOffsetY / 12700d * aZoom;
			}
		}


		/// <summary>
		/// Draws one shape, including the recursion into its children, for the pass described by
		/// ShadowInfo. OptOut marks the main pass; every other RoundingMode is a clipping or shadow
		/// pass.
		/// </summary>
		private void ShowVars(IEmbeddedObjects Objects, int ObjectIndex, TShapeProperties Shape, TXlsCellRange Placement, TUIRectangle ParentBounds, EventC ShadowInfo, TClippingStyle ClippingStyle, TUIRectangle GroupBounds, bool IsGroup, ref bool ClipSaved, bool DrawNonPrintable, bool DrawHyperlinks)
		{
			TUIRectangle rShapeBounds = new TUIRectangle(0, 0, 0, 0);
			TUIRectangle TextBounds;
			bool anchored = false;
			double angle = 0;
			bool HasTransform = false;
			bool Shadow = true;

			// Bounds are only computed for the main pass, or when the shape's shadow flag is set.
			// Otherwise anchored stays false and a shadow pass draws nothing for this shape,
			// although its children are still visited.
			if (ShadowInfo.RoundingMode == FixedStatement.OptOut || (Shape.ShapeOptions != null && Shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
			{
				MakeSafe(Placement, ParentBounds, Shape, GroupBounds, IsGroup, out rShapeBounds, out angle, out anchored, out HasTransform);
			}

			// Shadow passes move the bounds to the shadow position only when not clipping. The
			// exclusion pass keeps the shape's own bounds, so the shape's area is what gets
			// excluded.
			if (anchored && ShadowInfo.RoundingMode != FixedStatement.OptOut)
			{
				if (ClippingStyle == TClippingStyle.None)
				{
					LoadNameStream(Zoom, Shape, ref rShapeBounds, ShadowInfo.NullableRole);
				}

				// If the flag read by TestClose is set, the pass is switched to ColumnExpires and
				// still drawn. Otherwise the shape's own shadow is drawn only in non-clipping
				// passes, so the exclusion pass skips it.
				if (Shape.ShapeOptions != null && TestClose(Shape))
					ShadowInfo.RoundingMode = FixedStatement.ColumnExpires;
				else
					Shadow = ClippingStyle == TClippingStyle.None;
			}

			// Rotation is pushed before anything is drawn and popped in the finally block below.
			// Text bounds start equal to the shape bounds, and a renderer may replace them.
			if (HasTransform) ValidateMonth(rShapeBounds, angle);
			TextBounds = rShapeBounds;
			try
			{
				if (anchored && Shadow)
				{
					// The clip is saved at most once across the shape and all its children,
					// because ClipSaved is passed by reference through the recursion.
					if (!ClipSaved && ClippingStyle != TClippingStyle.None)
					{
						ClipSaved = true;
						Canvas.GetTriggerKeys();
					}

					// Shape types from TextPlainText through TextCanDown are drawn by FormatFlags
					// first. They then still fall through to the add-on or type dispatch below.
					if (Shape.ShapeType >= TShapeType.TextPlainText && Shape.ShapeType <= TShapeType.TextCanDown)
					{
						var WordArtRenderer = new FormatFlags(Canvas, Workbook, Shape, ShadowInfo, rShapeBounds, Zoom, ClippingStyle);
						WordArtRenderer.EmitEpilogue();
					}

					// Shapes carrying IsAddOn data are drawn by ReaderBase, except pictures and
					// host controls, which always go through the type dispatch in AddHeader.
					if (Shape.ShapeType != TShapeType.PictureFrame && Shape.ShapeType != TShapeType.HostControl && Shape.IsAddOn != null)
					{
						var AddOnRenderer = new ReaderBase(Canvas, Workbook, Shape, ShadowInfo, rShapeBounds, Zoom, ClippingStyle);
						TextBounds = AddOnRenderer.OnPaste();
					}
					else
					{
						AddHeader(Objects, ObjectIndex, Shape, ShadowInfo, ClippingStyle, DrawNonPrintable, ref rShapeBounds, ref TextBounds);
					}

					if (DrawHyperlinks && ShadowInfo.RoundingMode == FixedStatement.OptOut && Shape.ShapeOptions != null)
					{
						THyperLink ShapeHyperLink = (THyperLink)Shape.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
						if (ShapeHyperLink != null)
						{
							//Rectangle with angle
							TUIRectangle Shape2Bounds = ExitSilent(rShapeBounds, Canvas);

							// Only external links with non-empty text produce a clickable area.
							// Links inside the same workbook are ignored here.
							if (ShapeHyperLink.LinkType != THyperLinkType.CurrentWorkbook)
								if (ShapeHyperLink.Text != null && ShapeHyperLink.Text.Length > 0)
									this.Canvas.SendPut(Shape2Bounds.X, Shape2Bounds.Y, Shape2Bounds.Width, Shape2Bounds.Height, ShapeHyperLink.Text, ShapeHyperLink.Hint);
						}
					}
				}

				if (Shape.ChildrenCount > 0)
				{
					TUIRectangle ChildBounds;
					bool ChildAnchored = false;
					double ChildAngle = 0;
					bool ChildHasTransform = false;
					try
					{
						//First child in a group should have the anchor to map the shape to the cell.
						if (Shape.ChildrenCount > 1 && Shape.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							// A first child of type NotPrimitive is taken as the group's own
							// anchor: its bounds become GroupBounds for the remaining children,
							// and its rotation is pushed for all of them.
							MakeSafe(Placement, ParentBounds, Shape.Children(1), GroupBounds, IsGroup, out ChildBounds, out ChildAngle, out ChildAnchored, out ChildHasTransform);
							if (ChildHasTransform) ValidateMonth(ChildBounds, ChildAngle);
							GroupBounds = ChildBounds;
							IsGroup = true;
						}

						// Children are numbered from 1. The first child is never drawn as a shape
						// itself, even when it is not the group anchor.
						for (int i = 2; i <= Shape.ChildrenCount; i++)
						{
							TShapeProperties subShape = Shape.Children(i);
							ShowVars(Objects, ObjectIndex, subShape, Placement, ParentBounds, ShadowInfo, ClippingStyle, GroupBounds, IsGroup, ref ClipSaved, DrawNonPrintable, DrawHyperlinks);
						}
					}
					finally
					{
						// Undoes the group rotation pushed from the first child, even if drawing a
						// child throws.
						if (ChildHasTransform)
							this.Canvas.SoftWait();
					}
				}

				// Text that rotates with the shape is drawn while the shape's rotation is still
				// active. Upright text is drawn after the finally block has popped it, using the
				// same text bounds.
				if (anchored && ShadowInfo.RoundingMode == FixedStatement.OptOut && Shape.RotateTextWithShape)
					AddParent(Shape, TextBounds);
			}
			finally
			{
				if (HasTransform)
					Canvas.SoftWait();
			}

			if (anchored && ShadowInfo.RoundingMode == FixedStatement.OptOut)
				if (!Shape.RotateTextWithShape)
					AddParent(Shape, TextBounds);
		}

		/// <summary>
		/// Reads the same shadow option as the check in ShowVars, but with 0 instead of 1 as the
		/// final argument.
		/// </summary>
		private bool TestClose(TShapeProperties Shape)
		{
			return Shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		/// <summary>
		/// Builds the general renderer for the shape. Types that MessageEvent does not handle fall
		/// through to DummyEvent, whose default branch covers every remaining type.
		/// </summary>
		private void AddHeader(IEmbeddedObjects Objects, int ObjectIndex, TShapeProperties Shape, EventC ShadowInfo, TClippingStyle ClippingStyle, bool DrawNonPrintable, ref TUIRectangle rShapeBounds, ref TUIRectangle ExternalShapeBounds)
		{
			RunOption Renderer = new RunOption(Canvas, Workbook, Shape, ShadowInfo, rShapeBounds, Zoom, ClippingStyle);

			if (MessageEvent(Objects, Renderer, ObjectIndex, DrawNonPrintable, ref ExternalShapeBounds)) return;
			DummyEvent(Objects, Renderer, ObjectIndex, DrawNonPrintable, ref ExternalShapeBounds);
		}

		/// <summary>
		/// Returns false only for types it does not know. On true, ExternalShapeBounds holds the
		/// text area the renderer returned, or is left unchanged.
		/// </summary>
		private bool MessageEvent(IEmbeddedObjects Objects, RunOption Renderer, int ObjectIndex, bool DrawNonPrintable, ref TUIRectangle ExternalShapeBounds)
		{
			switch (Renderer.PreviousNodes)
			{
				// Pictures and plain rectangles do not return a text area, so the text keeps the
				// full shape bounds.
				case TShapeType.PictureFrame:
					Renderer.FindParents(Objects, ObjectIndex);
					break;

				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					Renderer.CheckDisposed();
					break;

				// Rounded rectangles and bracket pairs share the same renderer method and
				// therefore the same text area.
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					ExternalShapeBounds = Renderer.GetStackFrame(); break;

				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					ExternalShapeBounds = Renderer.ReadImage();
					break;

				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					ExternalShapeBounds = Renderer.DecompileType();
					break;

				case TShapeType.RightTriangle:
					ExternalShapeBounds = Renderer.TrimFragment();
					break;

				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					ExternalShapeBounds = Renderer.Current();
					break;

				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					ExternalShapeBounds = Renderer.AddVirtuals();
					break;

				// Related shapes share one method with a different numeric parameter, for example
				// parallelogram 5400 versus flow-chart input/output 4320.
				case TShapeType.Parallelogram:
					ExternalShapeBounds = Renderer.TestEq2(5400);
					break;

				case TShapeType.FlowChartInputOutput:
					ExternalShapeBounds = Renderer.TestEq2(4320);
					break;

				case TShapeType.Trapezoid:
					ExternalShapeBounds = Renderer.DrawPolygonal(5400, false);
					break;

				case TShapeType.FlowChartManualOperation:
					ExternalShapeBounds = Renderer.DrawPolygonal(4320, false);
					break;

				case TShapeType.Octagon:
					ExternalShapeBounds = Renderer.UnselectAll();
					break;

				case TShapeType.Hexagon:
					ExternalShapeBounds = Renderer.TransformNode(5400);
					break;

				case TShapeType.FlowChartPreparation:
					ExternalShapeBounds = Renderer.TransformNode(4320);
					break;

				case TShapeType.Pentagon:
					ExternalShapeBounds = Renderer.SetByStream();
					break;

				case TShapeType.Plus:
					ExternalShapeBounds = Renderer.EvaluateArray();
					break;

				case TShapeType.Can:
				case TShapeType.FlowChartMagneticDisk:
					ExternalShapeBounds = Renderer.MinimiseClick();
					break;

				case TShapeType.Cube:
					ExternalShapeBounds = Renderer.WriteUserEvent();
					break;

				case TShapeType.Bevel:
					ExternalShapeBounds = Renderer.CreateWindow();
					break;

				case TShapeType.FoldedCorner:
					ExternalShapeBounds = Renderer.GetGetMethod();
					break;

				case TShapeType.SmileyFace:
					ExternalShapeBounds = Renderer.SetAcl();
					break;

				case TShapeType.Donut:
					ExternalShapeBounds = Renderer.HasAny();
					break;

				case TShapeType.NoSmoking:
					ExternalShapeBounds = Renderer.Hashed();
					break;

				case TShapeType.Heart:
					ExternalShapeBounds = Renderer.TestMapBoolean();
					break;

				case TShapeType.LightningBolt:
					ExternalShapeBounds = Renderer.SetTimeToLive();
					break;

				case TShapeType.Sun:
					ExternalShapeBounds = Renderer.IsAssetFile();
					break;

				case TShapeType.Moon:
					ExternalShapeBounds = Renderer.SqlType();
					break;

				case TShapeType.Arc:
					ExternalShapeBounds = Renderer.AddBindings();
					break;

				case TShapeType.BracketPair:
					ExternalShapeBounds = Renderer.GetStackFrame();
					break;

				case TShapeType.Plaque:
					ExternalShapeBounds = Renderer.ThenBy();
					break;

				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Second half of the type dispatch. Its default branch means every shape type gets drawn
		/// by some method, with ActiveBuffer1 as the fallback.
		/// </summary>
		private void DummyEvent(IEmbeddedObjects Objects, RunOption Renderer, int ObjectIndex, bool DrawNonPrintable, ref TUIRectangle ExternalShapeBounds)
		{
			switch (Renderer.PreviousNodes)
			{
				case TShapeType.WedgeRectCallout:
					ExternalShapeBounds = Renderer.DoSend(false);
					break;

				case TShapeType.WedgeRRectCallout:
					ExternalShapeBounds = Renderer.DoSend(true);
					break;

				case TShapeType.WedgeEllipseCallout:
					ExternalShapeBounds = Renderer.ReadImage();
					break;

				case TShapeType.Arrow:
					ExternalShapeBounds = Renderer.FindEnumValue(false);
					break;

				case TShapeType.LeftArrow:
					ExternalShapeBounds = Renderer.FindEnumValue(true);
					break;

				case TShapeType.UpArrow:
					ExternalShapeBounds = Renderer.VarArgs(true);
					break;

				case TShapeType.DownArrow:
					ExternalShapeBounds = Renderer.VarArgs(false);
					break;

				case TShapeType.LeftRightArrow:
					ExternalShapeBounds = Renderer.CompareAge();
					break;

				case TShapeType.UpDownArrow:
					ExternalShapeBounds = Renderer.GetStart();
					break;

				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					ExternalShapeBounds = Renderer.TestAsDouble();
					break;

				case TShapeType.NotchedRightArrow:
					ExternalShapeBounds = Renderer.Normalize();
					break;

				case TShapeType.StripedRightArrow:
					ExternalShapeBounds = Renderer.Complete2();
					break;

				case TShapeType.HomePlate:
					ExternalShapeBounds = Renderer.NotFound();
					break;

				case TShapeType.Chevron:
					ExternalShapeBounds = Renderer.RemoveRule();
					break;

				// The seal variants share IsSatisfied with different arguments: Seal4 uses (1,
				// 8000), and the larger seals use 2, 4, 6 and 8 with 2800.
				case TShapeType.Seal4:
					ExternalShapeBounds = Renderer.IsSatisfied(1, 8000);
					break;

				case TShapeType.Seal8:
					ExternalShapeBounds = Renderer.IsSatisfied(2, 2800);
					break;

				case TShapeType.Seal16:
					ExternalShapeBounds = Renderer.IsSatisfied(4, 2800);
					break;

				case TShapeType.Seal24:
					ExternalShapeBounds = Renderer.IsSatisfied(6, 2800);
					break;

				case TShapeType.Seal32:
					ExternalShapeBounds = Renderer.IsSatisfied(8, 2800);
					break;

				case TShapeType.Star:
					ExternalShapeBounds = Renderer.DoesFileExist();
					break;

				case TShapeType.IrregularSeal1:
					ExternalShapeBounds = Renderer.EnumMemberRefs();
					break;

				case TShapeType.IrregularSeal2:
					ExternalShapeBounds = Renderer.HandleAwait();
					break;

				case TShapeType.FlowChartTerminator:
					ExternalShapeBounds = Renderer.TrickyCast4();
					break;

				case TShapeType.FlowChartManualInput:
					ExternalShapeBounds = Renderer.ClearHandlers();
					break;

				case TShapeType.FlowChartPunchedCard:
					ExternalShapeBounds = Renderer.NotifyResumed();
					break;

				case TShapeType.FlowChartSummingJunction:
					ExternalShapeBounds = Renderer.DelayBind();
					break;

				case TShapeType.FlowChartOr:
					ExternalShapeBounds = Renderer.BuildBehavior();
					break;

				case TShapeType.FlowChartCollate:
					ExternalShapeBounds = Renderer.TestEditHue();
					break;

				case TShapeType.FlowChartSort:
					ExternalShapeBounds = Renderer.BitAnd();
					break;

				case TShapeType.FlowChartMerge:
					ExternalShapeBounds = Renderer.ReadModule();
					break;

				case TShapeType.FlowChartOnlineStorage:
					ExternalShapeBounds = Renderer.CheckGuidMatch();
					break;

				case TShapeType.FlowChartDelay:
					ExternalShapeBounds = Renderer.SetMetadata();
					break;

				case TShapeType.FlowChartOffpageConnector:
					ExternalShapeBounds = Renderer.SetBreakpoint();
					break;

				case TShapeType.FlowChartDisplay:
					ExternalShapeBounds = Renderer.ReadObjectId();
					break;

				case TShapeType.FlowChartPredefinedProcess:
					ExternalShapeBounds = Renderer.ValidateUser();
					break;

				case TShapeType.FlowChartInternalStorage:
					ExternalShapeBounds = Renderer.TestNew();
					break;

				// Host controls are drawn by their object type rather than by shape type; see
				// GetStats.
				case TShapeType.HostControl:
					ExternalShapeBounds = GetStats(Objects, Renderer, ObjectIndex, this.Cache, DrawNonPrintable);
					break;

				default:
					ExternalShapeBounds = Renderer.ActiveBuffer1();
					break;
			}
		}

		/// <summary>
		/// Draws an embedded control or chart and returns its text area. Every branch except
		/// GroupBox and Chart first draws the object's own image through FindParents.
		/// </summary>
		private TUIRectangle GetStats(IEmbeddedObjects Objects, RunOption Renderer, int ObjectIndex, ReduceProduct aCache, bool DrawNonPrintable)
		{
			switch (Renderer.CHECKED.ObjectType)
			{
				// Charts are drawn fully, including their own embedded shapes, and the text area
				// falls back to the renderer's MdFamORAssem bounds.
				case TObjectType.Chart:
					GetScopeProps(new FakePolicy2(Renderer), ObjectIndex, aCache, DrawNonPrintable);
					return Renderer.MdFamORAssem;

				case TObjectType.CheckBox:
					Renderer.FindParents(Objects, ObjectIndex);
					return Renderer.DisplaySetting(ObjectIndex);

				case TObjectType.OptionButton:
					Renderer.FindParents(Objects, ObjectIndex);
					return Renderer.ReadCss(ObjectIndex);

				case TObjectType.GroupBox:
					return Renderer.OnSwitchMode(ObjectIndex);

				case TObjectType.Button:
					Renderer.FindParents(Objects, ObjectIndex);
					return Renderer.QueryOnEmit();

				case TObjectType.ComboBox:
					Renderer.FindParents(Objects, ObjectIndex);
					return Renderer.HandleSort(ObjectIndex, this.Cache, AutoDetect, CoordMapper);

				case TObjectType.ListBox:
					Renderer.FindParents(Objects, ObjectIndex);
					return Renderer.GetValueAsLong(ObjectIndex, this.Cache, AutoDetect, CoordMapper);

				case TObjectType.Spinner:
					Renderer.FindParents(Objects, ObjectIndex);
					return Renderer.FindSection(ObjectIndex, this.Cache, AutoDetect, CoordMapper);

				case TObjectType.ScrollBar:
					Renderer.FindParents(Objects, ObjectIndex);
					return Renderer.KeyToKeyInput(ObjectIndex, this.Cache, AutoDetect, CoordMapper);

				// Unknown control types are drawn as a plain embedded object.
				default:
					Renderer.FindParents(Objects, ObjectIndex);
					return Renderer.MdFamORAssem;
			}
		}

		/// <summary>
		/// Draws a chart and then the drawing objects it contains, by calling HashAssemblies again
		/// with the chart as the object source.
		/// </summary>
		public void GetScopeProps(FakePolicy2 ChartRenderer, int ObjectIndex, ReduceProduct aCache, bool DrawNonPrintable)
		{
			ExcelChart Chart = ChartRenderer.ArrayOfArrays.GetChart(ObjectIndex, ChartRenderer.CHECKED.ObjectPathAbsolute);
			// Nothing is drawn, not even the chart frame, when the chart cannot be found or has no
			// series.
			if (Chart == null || Chart.SeriesCount == 0) return;
			ChartRenderer.BindNull(Chart, aCache);

			MongoMaxKey ChartShapes = new MongoMaxKey();
			// Chart objects are numbered from 1, and that number is stored on each shape so the
			// nested HashAssemblies can look the object up in the chart.
			for (int i = 1; i <= Chart.ObjectCount; i++)
			{
				TShapeProperties ChartShape = Chart.GetObjectProperties(i, true);
				ChartShape.IsDBNullMethod = i;
				ChartShapes.SetMaxSize(ChartShape);
			}

			if (ChartShapes.StatusValue > 0)
			{
				// A 1x1 cell range is enough for the outside-range test here, because the chart's
				// shapes use chart-relative coordinates inside the chart's bounds.
				HashAssemblies(Chart, ChartShapes, new TXlsCellRange(1, 1, 1, 1), ChartRenderer.MdFamORAssem, DrawNonPrintable);
			}
		}

		/// <summary>
		/// Lays out and draws the shape's rich text inside ShapeBounds minus the text margins.
		/// Alignment and rotation come from the shape's flags, and the font comes from its theme.
		/// </summary>
		internal void AddParent(TShapeProperties Shape, TUIRectangle ShapeBounds)
		{
			// A shape with no text draws nothing and opens no canvas state.
			if (Shape.Text == null || Shape.Text.Length == 0) return;
			this.Canvas.GetTriggerKeys();

			try
			{
				// Margins are divided by 12700. For example, the defaults 91440 and 45720 give 7.2
				// left and right and 3.6 top and bottom.
				double LeftMargin = Shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700d;
				double RightMargin = Shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700d;
				double TopMargin = Shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700d;
				double BottomMargin = Shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700d;

				// When the shape is set to fit its text, these fixed margins replace the stored
				// ones.
				if (Shape.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					LeftMargin = 1.44;
					RightMargin = 0;
					TopMargin = 1.8;
					BottomMargin = 0;
				}

				// No minimum is applied, so margins larger than the shape give a negative width or
				// height.
				var TextRect = new TUIRectangle(
					ShapeBounds.Left + LeftMargin,
					ShapeBounds.Top + TopMargin,
					ShapeBounds.Width - LeftMargin - RightMargin,
					ShapeBounds.Height - TopMargin - BottomMargin);

				bool WordWrap = true;

				THFlxAlignment HAlign = THFlxAlignment.left;
				TVFlxAlignment VAlign = TVFlxAlignment.top;
				TabGlyphRun TextHAlign = TabGlyphRun.FileIsDirty;
				ArrayBuilder TextVAlign = ArrayBuilder.CausedBy;

				// Bits 4 to 6 hold the vertical alignment code: 2 is center, 3 is bottom, 4 is
				// justify, and anything else is top. For example, flags 0x26 give (0x20 >> 4) = 2,
				// which is center.
				switch ((Shape.TextFlags & 0x70) >> 4)
				{
					case 2:
						TextVAlign = ArrayBuilder.LayoutDvorak;
						VAlign = TVFlxAlignment.center;
						break;

					case 3:
						TextVAlign = ArrayBuilder.Locker;
						VAlign = TVFlxAlignment.bottom;
						break;

					case 4:
						TextVAlign = ArrayBuilder.CausedBy;
						VAlign = TVFlxAlignment.justify;
						break;

					default:
						TextVAlign = ArrayBuilder.CausedBy;
						break;
				}

				// Bits 1 to 3 hold the horizontal alignment code: 2 is center, 3 is right, 4 is
				// justify, and anything else keeps left. For flags 0x26 this gives (0x6 >> 1) = 3,
				// which is right.
				switch ((Shape.TextFlags & 0xE) >> 1)
				{
					case 2:
						TextHAlign = TabGlyphRun.Metadata;
						HAlign = THFlxAlignment.center;
						break;

					case 3:
						TextHAlign = TabGlyphRun.SEButton;
						HAlign = THFlxAlignment.right;
						break;

					case 4:
						TextHAlign = TabGlyphRun.FileIsDirty;
						HAlign = THFlxAlignment.justify;
						break;
				}

				double rotation = 0;
				bool vertical = false;
				// Code 1 stacks the text vertically, 2 and 3 turn it by +90 and -90, and any other
				// value leaves it unrotated.
				switch (Shape.TextRotation)
				{
					case 1:
						vertical = true;
						break;

					case 2:
						rotation = 90;
						break;

					case 3:
						rotation = -90;
						break;
				}

				// These defaults stay in place when the shape has no theme font, or when its
				// scheme is None.
				TUIColor color = Colors.Black;
				TFlxFont TextFont = new TFlxFont();
				TextFont.Name = "Arial";
				TextFont.Size20 = 200;

				if (Shape.ShapeThemeFont != null)
				{
					TThemeFontScheme FontScheme = this.Workbook.GetThemeNoClone().Elements.FontScheme;

					TThemeFont Font = null;
					switch (Shape.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							Font = null;
							break;

						case TFontScheme.Minor:
							Font = FontScheme.MinorFont;
							break;

						case TFontScheme.Major:
							Font = FontScheme.MajorFont;
							break;
					}

					if (Font != null)
					{
						TextFont.Name = Font.Latin.TypefaceName(this.Workbook);
						color = Shape.ShapeThemeFont.ThemeColor.ToColor(this.Workbook);
					}
				}

				OwinConstants FontStyle = new OwinConstants(FlexCel.Core.TFlxFontStyles.None);

				// Opened here and closed by the FindValueIndex that follows the layout call,
				// inside the GetTriggerKeys/GatherComments pair.
				this.Canvas.ClearAsync(InsideBehavior.FnDo15, null);
				// Tabs are expanded before layout, and the reading order is left to the context.
				Purchase RichText = new Purchase(FreeLibrary(Shape.TextAsRichString(Workbook)), TFlxReadingOrder.Context);
				// The cell-oriented text layout is reused with -1 as row and column, word wrap on,
				// and the computed alignment, rotation and font.
				ArraySeq_sbyte.AddAnnotation(this.Workbook, this.Canvas, this.Cache, this.Zoom, this.AutoDetect, CoordMapper,
					-1, -1, ref TextRect, ref ShapeBounds, null, true, false, 0, WordWrap, false,
					HAlign, VAlign, rotation, vertical, TextFont, ref color, ref FontStyle, ref TextHAlign, TextVAlign, 0, RichText,
					false, true, 0, null,
					false, false);

				this.Canvas.FindValueIndex();
			}
			finally
			{
				this.Canvas.GatherComments();
			}
		}

		/// <summary>
		/// Replaces tabs with 8 spaces.
		/// </summary>
		internal static TRichString FreeLibrary(TRichString Value)
		{
			return Value.Replace("\t", "        ");
		}

		/// <summary>
		/// Renders one shape alone into an image of its rotated, shadow-inclusive size. It returns
		/// null for comments, for shapes without a nested anchor, for empty or negative sizes, and
		/// when Draw is false; in that last case Origin, ImageBounds and ImageSize are still
		/// filled.
		/// </summary>
		public static TUIImage TestCase(ExcelFile Workbook, double Dpi, TUISmoothingMode SmoothingMode, bool AntiAliased, TUIInterpolationMode InterpolationMode, int ObjectIndex, TShapeProperties ShapeProperties, bool Draw, TUIColor BackgroundColor, double Zoom, out TPointF Origin, out TUIRectangle ImageBounds, out TUISize ImageSize)
		{
			Origin = TPointF.Empty;
			ImageBounds = TUIRectangle.Empty;
			ImageSize = TUISize.Empty;

			if (ShapeProperties.ObjectType == TObjectType.Comment)
				return null;

			TClientAnchor Anchor = ShapeProperties.NestedAnchor;
			if (Anchor == null)
				return null;

			MongoMaxKey Shapes = new MongoMaxKey();
			ShapeProperties.IsDBNullMethod = ObjectIndex;
			Shapes.SetMaxSize(ShapeProperties);

			double shapeW, shapeH;
			int iWShape, iHShape;
			double lShape, tShape;
			TUIRectangle ParentBounds;

			// Sizes the image before anything is created, so a size-only call with Draw set to
			// false allocates no image.
			if (!AsPostAsync(Workbook, Dpi, Zoom, ShapeProperties, ref Origin, ref ImageBounds, ref ImageSize, Anchor,
				out shapeW, out shapeH, out ParentBounds, out iWShape, out iHShape, out lShape, out tShape))
			{
				return null;
			}

			if (!Draw)
				return null;

			// The image and the cache are disposed on exit. The canvas's RestoreAsync/Equality
			// pair is balanced before Requires produces the result.
			using (TypeManager Image = TypeManager.SetTextEffects(Dpi, SmoothingMode, AntiAliased, InterpolationMode, BackgroundColor, iWShape, iHShape))
			{
				using (ReduceProduct ImageCache = new ReduceProduct())
				{
					SimpleProperty ImageCanvas = Image.TestBsonNull();
					ImageCanvas.RestoreAsync();
					try
					{
						SnToolTask ImageMapper = new SnToolTask(new TUIRectangle(lShape, tShape, shapeW, shapeH), Zoom);

						// A fresh renderer with nothing hidden and non-printing objects drawn,
						// whose mapper places the single shape at its own offset inside the image.
						LeafDefArg ShapeRenderer = new LeafDefArg(Workbook, ImageCanvas, ImageCache, Zoom, THidePrintObjects.None, false, ImageMapper);
						ShapeRenderer.HashAssemblies(Workbook, Shapes, TXlsCellRange.FullRange(), ParentBounds, true);
					}
					finally
					{
						ImageCanvas.Equality();
					}
				}

				return Image.Requires();
			}
		}

		/// <summary>
		/// Computes the size of one rotated shape, including its shadows, in points and in pixels
		/// at Dpi, and where it sits relative to its anchor. It returns false when the anchor size
		/// is negative, or when both dimensions are zero.
		/// </summary>
		private static bool AsPostAsync(ExcelFile Workbook, double Dpi, double Zoom, TShapeProperties ShapeProperties, ref TPointF Origin, ref TUIRectangle ImageBounds, ref TUISize ImageSize, TClientAnchor Anchor, out double ShapeWidth, out double ShapeHeight, out TUIRectangle ParentBounds, out int ImageWidth, out int ImageHeight, out double OffsetX, out double OffsetY)
		{
			ParentBounds = TUIRectangle.Empty;
			ImageWidth = 0;
			ImageHeight = 0;
			OffsetX = 0;
			OffsetY = 0;

			double Angle = 0;
			if (ShapeProperties.ShapeOptions != null)
			{
				Angle = ShapeProperties.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (ShapeProperties.FlipH ^ ShapeProperties.FlipV)
					Angle = -Angle;
			}

			ShapeWidth = 0;
			ShapeHeight = 0;
			// The anchor supplies the unrotated size in points; everything below is derived from
			// it.
			Anchor.CalcImageCoordsInPoints(ref ShapeHeight, ref ShapeWidth, Workbook);
			if (ShapeWidth < 0 || ShapeHeight < 0)
				return false;
			if (ShapeWidth == 0 && ShapeHeight == 0)
				return false;

			// Example: a 100 by 40 shape at zoom 1 rotated 90 degrees is swapped by UpdateAll into
			// a 40 wide, 100 high box centred at (50, 20).
			ImageBounds = new TUIRectangle(0, 0, ShapeWidth * Zoom, ShapeHeight * Zoom);
			bool Swapped = UpdateAll(ref ImageBounds, Angle);
			ParentBounds = ReceiveAsync(ImageBounds.Height, ImageBounds.Width, ShapeProperties, Angle);

			// Pixel sizes are rounded up and padded by one. For example, a 100-point width at 96
			// dpi gives ceil(133.33) + 1 = 135 pixels, and ImageBounds width becomes 135 * 72 / 96
			// = 101.25 points.
			ImageWidth = (int)Math.Ceiling(ParentBounds.Width * Dpi / 72d) + 1;
			ImageHeight = (int)Math.Ceiling(ParentBounds.Height * Dpi / 72d) + 1;
			ImageSize = new TUISize(ImageWidth, ImageHeight);
			ImageBounds = new TUIRectangle(ParentBounds.Left, ParentBounds.Top, ImageWidth * 72d / Dpi, ImageHeight * 72d / Dpi);

			// When the box was swapped, half the difference between height and width is added
			// back, so the offsets refer to the unrotated anchor's corner rather than to the
			// swapped box.
			OffsetX = Swapped ? (ShapeHeight - ShapeWidth) / 2d - ParentBounds.X : -ParentBounds.X;
			OffsetY = Swapped ? -(ShapeHeight - ShapeWidth) / 2d - ParentBounds.Y : -ParentBounds.Y;

			// Origin is the anchor's top-left offset in points moved by the shape's offset within
			// the image, so the image can be placed back over the sheet.
			Origin = new TPointF(Anchor.Dx1Points(Workbook) - OffsetX, Anchor.Dy1Points(Workbook) - OffsetY);
			return true;
		}

		/// <summary>
		/// Returns the box, starting at the origin, that encloses the shape and its shadows after
		/// rotation.
		/// </summary>
		static TUIRectangle ReceiveAsync(double Height, double Width, TShapeProperties Shape, double Angle)
		{
			var ShapeBounds = new TUIRectangle(0, 0, Width, Height);
			var Bounds = ShapeBounds;
			NewJob(Shape, ShapeBounds, ref Bounds, Angle);

			return Bounds;
		}

		/// <summary>
		/// Grows Bounds to cover the rotated shape and, when the shadow flag is set, each of its
		/// one or two rotated shadows.
		/// </summary>
		private static void NewJob(TShapeProperties Shape, TUIRectangle ShapeBounds, ref TUIRectangle Bounds, double Angle)
		{
			// Bounds is passed both as the centre reference and as the result, so the shape is
			// rotated about its own centre.
			ScaleSize(Shape, Bounds, ref Bounds, Angle);
			if (Shape.ShapeOptions != null && Shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
			{
				int shadowDepth = 1;
				Model7 ShadowType = Model7.PackSize;
				if (Shape.ShapeOptions != null)
					ShadowType = (Model7)Shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
				if (ShadowType == Model7.PixelDepth || ShadowType == Model7.Leased)
				{
					shadowDepth = 2;
				}

				for (int i = 0; i < shadowDepth; i++)
				{
					var ShadowRect = ShapeBounds;
					// The loop passes 1 and 2, so index 2 (the second-shadow offset) is
					// requested here for double shadows.
					LoadNameStream(1, Shape, ref ShadowRect, i + 1);

					ShadowRect.MakePositive(); //A shadow might make the rect negative.
					ScaleSize(Shape, ShadowRect, ref ShadowRect, Angle);
					// Each shadow is rotated about its own centre and then merged, so Bounds only
					// ever grows.
					Bounds = TUIRectangle.Union(ShadowRect, Bounds);
				}
			}
		}

		/// <summary>
		/// Rotates only the X coordinate of Point about Center, with Y measured upward. ScaleSize
		/// uses this for the two points that decide the horizontal extent.
		/// </summary>
		private static void ReadLineInfo(TPointF Center, double Sin, double Cos, ref TPointF Point)
		{
			Point.X = Center.X + (Point.X - Center.X) * Cos - (Center.Y - Point.Y) * Sin;
		}

		/// <summary>
		/// Companion to ReadLineInfo that rotates only the Y coordinate, used for the two points
		/// that decide the vertical extent.
		/// </summary>
		private static void ReadImageFrom(TPointF Center, double Sin, double Cos, ref TPointF Point)
		{
			Point.Y = Center.Y - ((Point.X - Center.X) * Sin + (Center.Y - Point.Y) * Cos);
		}

		/// <summary>
		/// Replaces Bounds with the axis-aligned box of the rectangle rotated by Angle about the
		/// centre of CenterBounds. An angle of zero leaves it unchanged.
		/// </summary>
		private static void ScaleSize(TShapeProperties Shape, TUIRectangle CenterBounds, ref TUIRectangle Bounds, double Angle)
		{
			if (Angle == 0) return;
			double phi = -Angle;
			while (phi < 0)
				phi += 360;
			phi %= 360;

			// In the first and third quadrants the extreme X values come from the bottom-right and
			// top-left corners. In the others the corner pairs are swapped, so p1 and p2 always
			// give the horizontal extent and p3 and p4 the vertical one.
			bool topOK = (phi < 90) || (phi > 180 && phi < 270);

			TPointF p1, p2, p3, p4;
			p1 = new TPointF(Bounds.Right, Bounds.Bottom);
			p2 = new TPointF(Bounds.Left, Bounds.Top);
			p3 = new TPointF(Bounds.Right, Bounds.Top);
			p4 = new TPointF(Bounds.Left, Bounds.Bottom);
			if (!topOK)
			{
				TPointF t1 = p1;
				p1 = p3;
				p3 = t1;

				TPointF t2 = p2;
				p2 = p4;
				p4 = t2;
			}
			// Example: bounds (0, 0, 100, 50) at phi 90 swap to p1 (100, 0), p2 (0, 50), p3 (100,
			// 50) and p4 (0, 0) around centre (50, 25). This yields X from 25 to 75 and Y from -25
			// to 75, a 50 by 100 box.
			TPointF precenter = new TPointF((CenterBounds.Left + CenterBounds.Right) / 2, (CenterBounds.Top + CenterBounds.Bottom) / 2);

			double theta = phi * Math.PI / 180;
			var c = Math.Cos(theta);
			var s = Math.Sin(theta);

			ReadLineInfo(precenter, s, c, ref p1);
			ReadLineInfo(precenter, s, c, ref p2);
			ReadImageFrom(precenter, s, c, ref p3);
			ReadImageFrom(precenter, s, c, ref p4);

			Bounds = TUIRectangle.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p3.Y, p4.Y), Math.Max(p1.X, p2.X), Math.Max(p3.Y, p4.Y));
		}

		/// <summary>
		/// Writes one shape as SVG, either to OutStream or to a string. Sizing uses AsPostAsync at
		/// a fixed 90 dpi. The result is null for the same cases as TestCase, and an empty string
		/// when OutStream is given, because the builder then receives nothing.
		/// </summary>
		internal static string PutValue(Stream OutStream, ExcelFile Workbook, int ObjectIndex, TShapeProperties ShapeProperties, TUIColor BackgroundColor, double Zoom, TSVGExportType ExportType, string ImagePath, string Title, string Description, IEnumerable<TSVGAttribute> Attributes, Encoding aEncoding, out TPointF Origin, out TUIRectangle ImageBounds)
		{
			Origin = TPointF.Empty;
			ImageBounds = TUIRectangle.Empty;
			TUISize ImageSize = TUISize.Empty;

			if (ShapeProperties.ObjectType == TObjectType.Comment)
				return null;

			TClientAnchor Anchor = ShapeProperties.NestedAnchor;
			if (Anchor == null)
				return null;

			MongoMaxKey Shapes = new MongoMaxKey();
			ShapeProperties.IsDBNullMethod = ObjectIndex;
			Shapes.SetMaxSize(ShapeProperties);

			double shapeW, shapeH;
			int iWShape, iHShape;
			double lShape, tShape;
			TUIRectangle ParentBounds;

			if (!AsPostAsync(Workbook, 90, Zoom, ShapeProperties, ref Origin, ref ImageBounds, ref ImageSize, Anchor,
			out shapeW, out shapeH, out ParentBounds, out iWShape, out iHShape, out lShape, out tShape))
			{
				return null;
			}

			StringBuilder Result = new StringBuilder();

			XmlWriterSettings Settings = new XmlWriterSettings();
			if (aEncoding != null) Settings.Encoding = aEncoding;
			// Only full-file exports get an XML declaration; other export types write the SVG with
			// no declaration.
			Settings.OmitXmlDeclaration = ExportType != TSVGExportType.stFullFile; //we need it to export valid xml.
			// The writer targets the stream when one is given, and otherwise the local builder
			// whose text is returned.
			XmlWriter Writer = OutStream == null ? XmlWriter.Create(Result, Settings) : XmlWriter.Create(OutStream, Settings);

			try
			{
				using (ReduceProduct SvgCache = new ReduceProduct())
				{
					if (ExportType == TSVGExportType.stFullFile)
					{
						// The declaration is written explicitly so it names the chosen encoding,
						// or utf-8 by default, and marks the document as not standalone.
						string EncodingName = aEncoding == null ? "utf-8" : aEncoding.WebName;
						Writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + EncodingName + "\" standalone = \"no\"");
					}

					// The SVG root is sized by the unrotated shape size in points, while drawing
					// uses the rotated, shadow-inclusive ParentBounds.
					FirstEnum SvgCanvas = new FirstEnum(Writer, ImagePath, false);
					SvgCanvas.ProcessExtends(Title, Description, new TUISize(shapeW, shapeH), Attributes);

					SvgCanvas.RestoreAsync();
					try
					{
						// The mapper places the shape inside the SVG in the same way TestCase's
						// mapper places it inside a bitmap.
						SnToolTask SvgMapper = new SnToolTask(new TUIRectangle(lShape, tShape, shapeW, shapeH), Zoom);

						LeafDefArg ShapeRenderer = new LeafDefArg(Workbook, SvgCanvas, SvgCache, Zoom, THidePrintObjects.None, false, SvgMapper);
						ShapeRenderer.HashAssemblies(Workbook, Shapes, TXlsCellRange.FullRange(), ParentBounds, true);
					}
					finally
					{
						SvgCanvas.Equality();
					}

					// Finishing calls run only after the RestoreAsync/Equality pair has been
					// closed.
					SvgCanvas.ResolveAlias();
					Writer.WriteEndDocument();
				}
			}
			finally
			{
				// The writer is closed even when drawing throws, which also flushes its output to
				// the stream or builder.
				Writer.Close();
			}
			return Result.ToString();
		}
	}
}
