/*
 * Draws worksheet shapes onto a canvas, and can also render a single shape to an image or to SVG
 * text. GetNextLarger walks a shape list and gives each printable, visible shape several DrawShape
 * passes that share one Provenance object: an excluding clip pass, one or two shadow passes moved
 * by ClearOrderBy, and a last pass marked Popref that draws the shape itself, its hyperlink and
 * its text. DrawShape finds the bounds, rotates the canvas around the shape's center, sends the
 * shape to a per-type drawing call, recurses into group children and undoes any rotation in
 * finally blocks. MoveTo and AssertionInfo size an output surface with CalcImageBounds, then run a
 * new instance over a one-shape list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FormatException = System.FormatException;
using ArgumentException = System.ArgumentException;
using Math = System.Math;
using Exception = System.Exception;
using System.IO;

namespace FlexCel.Render
{
	internal class DBSemaphore
	{
		/// <summary>
		/// Workbook the shapes come from; it is passed to every per-shape drawer and supplies theme
		/// fonts and colors for shape text.
		/// </summary>
		private ExcelFile FExcelFile;
		/// <summary>
		/// Canvas that receives all drawing calls; save, rotate and clip calls on it are paired
		/// with matching restore calls in finally blocks.
		/// </summary>
		private OAuthPrincipal FCanvas;
		/// <summary>
		/// Passed on to chart and form-control drawing, where DrawOLEObject's parameter names it
		/// fontCache, and to text layout.
		/// </summary>
		private FindsEntity Fic;
		/// <summary>
		/// Multiplies shadow offsets in ClearOrderBy and is handed to each shape drawer.
		/// </summary>
		private double FResolution;
		/// <summary>
		/// Flags checked before drawing: the Images flag skips every shape, and the Hyperlynks flag
		/// stops link areas from being emitted.
		/// </summary>
		private THidePrintObjects FHide;
		private bool FPPTX;
		/// <summary>
		/// Converts a cell anchor into canvas coordinates through ReadFlyweight, and is passed on
		/// to the control and text drawers.
		/// </summary>
		private HoganCompiler FPageContext;
		internal const double MetaReadRoles = 5;

		/// <summary>
		/// Only stores its arguments and checks none of them; the static entry points build one
		/// with a new canvas and page context for each export.
		/// </summary>
		internal DBSemaphore(ExcelFile excelFile, OAuthPrincipal canvas, FindsEntity fi, double resolution, THidePrintObjects hide, bool pptx, HoganCompiler pageContext)
		{
			FExcelFile = excelFile;
			FCanvas = canvas;
			Fic = fi;
			FResolution = resolution;
			FHide = hide;
			FPPTX = pptx;
			FPageContext = pageContext;
		}

		/// <summary>
		/// When a rotation is nearer to 90 or 270 degrees than to 0 or 180, this swaps width and
		/// height around the same center, so an unrotated box matches the rotated footprint.
		/// Example: X=0, Y=0, W=100, H=40 at 90 degrees has center (50,20) and becomes X=30, Y=-30,
		/// W=40, H=100. Returns whether the swap was made.
		/// </summary>
		private static bool SwapRotatedBounds(ref TUIRectangle bounds, double rotation)
		{
			while (rotation < 0) rotation += 360;
			// The loop above moves negative angles into range, and the modulo folds angles of 360
			// or more, so the tests below see 0 up to but not including 360.
			rotation %= 360;
			if ((rotation >= 45 && rotation < 135) || (rotation >= 225 && rotation < 315))
			{
				double x = bounds.X + bounds.Width / 2;
				double y = bounds.Y + bounds.Height / 2;
				double w = bounds.Width / 2;
				double h = bounds.Height / 2;
				bounds.X = x - h;
				bounds.Y = y - w;
				double t = bounds.Width;
				bounds.Width = bounds.Height;
				bounds.Height = t;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false only when a cell-anchored shape lies wholly outside the pagination range;
		/// a chart-coordinate anchor always yields bounds. After the base rectangle is found, the
		/// child-anchor fractions and the rotation swap are applied in that order.
		/// </summary>
		private bool CalcShapeBounds(TClientAnchor anchor, TXlsCellRange paginationRange, TUIRectangle canvasBounds, double rotation, out TUIRectangle rect)
		{
			rect = TUIRectangle.Empty;

			TClientAnchor FAnchor = anchor;

			// Chart coordinates are read as 1/4000 of the canvas, inset by 5 units on each side.
			// Example: Left=0, Width=410, Col1=2000 gives 5 + 400*2000/4000 = 205.
			if (FAnchor.ChartCoords)
			{
				rect = TUIRectangle.FromLTRB(
					canvasBounds.Left + 5 + (canvasBounds.Width - 10) * FAnchor.Col1 / 4000,
					canvasBounds.Top + 5 + (canvasBounds.Height - 10) * FAnchor.Row1 / 4000,
					canvasBounds.Left + 5 + (canvasBounds.Width - 10) * FAnchor.Col2 / 4000,
					canvasBounds.Top + 5 + (canvasBounds.Height - 10) * FAnchor.Row2 / 4000);
			}
			else
			{
				// Starts right of or below the range: nothing of the shape is on this page.
				if (FAnchor.Col1 > paginationRange.Right || FAnchor.Row1 > paginationRange.Bottom) return false;
				// Ends left of or above the range. A shape that only partly overlaps passes both
				// tests and is positioned by the page context.
				if (FAnchor.Col2 < paginationRange.Left || FAnchor.Row2 < paginationRange.Top) return false;

				rect = FPageContext.ReadFlyweight(paginationRange, canvasBounds, FAnchor);
			}

			ApplyChildAnchor(anchor, ref rect);

			SwapRotatedBounds(ref rect, rotation);

			return true;
		}

		/// <summary>
		/// Reads the child anchor's Dx/Dy values as fractions of the given rectangle. Example: a
		/// 100-wide rectangle at X=10 with Dx1=0.25 and Dx2=0.75 becomes X=35, Width=50. With no
		/// child anchor the rectangle is left unchanged.
		/// </summary>
		private static void ApplyChildAnchor(TClientAnchor anchor, ref TUIRectangle rect)
		{
			if (anchor.ChildAnchor != null)
			{
				double dx1 = anchor.ChildAnchor.Dx1;
				double dy1 = anchor.ChildAnchor.Dy1;
				double dx2 = anchor.ChildAnchor.Dx2;
				double dy2 = anchor.ChildAnchor.Dy2;

				// Width and height are saved first because the X and Y assignments below must not
				// change the base used for the new size.
				double w = rect.Width;
				double h = rect.Height;

				rect.X = rect.Left + w * dx1;
				rect.Y = rect.Top + h * dy1;

				rect.Width = w * (dx2 - dx1);
				rect.Height = h * (dy2 - dy1);
			}
		}

		/// <summary>
		/// Draws every printable shape in the list, in list order, unless images are hidden. When
		/// onlyVisible is true the Print flag is ignored, but hidden shapes and comments are
		/// skipped either way. Each shape is wrapped in a ToCookie/EndpointForNew pair on the
		/// canvas.
		/// </summary>
		public void GetNextLarger(
			LazyInit shapes, TXlsCellRange paginationRange, TUIRectangle canvasBounds, bool onlyVisible)
		{
			if ((FHide & THidePrintObjects.Images) != 0) return;

			for (int i = 0; i < shapes.IpAddress; i++)
			{
				TShapeProperties shape = shapes[i];
				// Outgoing holds the number the shape was given when the list was built; the
				// type-specific drawers use it to look up pictures, charts and controls.
				int index = shape.Outgoing;
				if (shape.Print || onlyVisible)
				{
					if (!shape.Visible) continue;
					if (shape.ObjectType == TObjectType.Comment) continue;
					FCanvas.ToCookie(GetObjectKind(shape.ObjectType), shape.GetAlternateText());
					bool clipSaved = false;
					bool shadowClipSaved = false;
					try
					{
						// One Provenance object is reused for every pass of this shape, and its
						// Class and Unknown fields are changed between the calls to pick the pass.
						Provenance shapeResult = new Provenance(SparkleRepo.IsAtEnd, 1);
						// First pass uses Exclude clipping with the IsAtEnd class, so it can save
						// the canvas clip once; it sets clipSaved, which the finally block below
						// checks.
						DrawShape(index, shape, paginationRange, canvasBounds, shapeResult, TClippingStyle.Exclude,
							TUIRectangle.Empty, false, ref clipSaved, onlyVisible, false);

						shapeResult.Class = SparkleRepo.SentAsyncs;

						// Additive is the default when the shape has no options. Only the
						// ContentSize and Receiving shadow types get the extra second shadow pass.
						CSharp779 shadowType = CSharp779.Additive;
						if (shape.ShapeOptions != null) shadowType = (CSharp779)(int)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

						if (shadowType == CSharp779.ContentSize || shadowType == CSharp779.Receiving)
						{
							// Unknown carries the pass number into ClearOrderBy, which uses the
							// second shadow offsets when it is 2.
							shapeResult.Unknown = 2;
							DrawShape(index, shape, paginationRange, canvasBounds, shapeResult, TClippingStyle.None,
								TUIRectangle.Empty, false, ref shadowClipSaved, onlyVisible, false);
						}

						// The first shadow pass is drawn after the second, so it is painted over
						// it.
						shapeResult.Unknown = 1;
						DrawShape(index, shape, paginationRange, canvasBounds, shapeResult, TClippingStyle.None,
							TUIRectangle.Empty, false, ref shadowClipSaved, onlyVisible, false);
					}
					finally
					{
						// Restores the clip saved by the first pass even if a drawing pass throws.
						if (clipSaved) FCanvas.CreateRegex();
					}

					bool drawHL = (FHide & THidePrintObjects.Hyperlynks) == 0;
					// Final pass: Popref makes DrawShape draw the shape in place with no shadow
					// offset, add hyperlink areas if allowed, and lay out the shape's text.
					DrawShape(index, shape, paginationRange, canvasBounds, new Provenance(SparkleRepo.Popref, 1), TClippingStyle.None,
					TUIRectangle.Empty, false, ref shadowClipSaved, onlyVisible, drawHL);

					FCanvas.EndpointForNew();
				}
			}
		}

		/// <summary>
		/// Charts get their own kind for ToCookie; every other object type shares one kind.
		/// </summary>
		private ScopeFixture GetObjectKind(TObjectType objectType)
		{
			switch (objectType)
			{
				case TObjectType.Chart: return ScopeFixture.MinValue;
				default: return ScopeFixture.Emit1StreamId;
			}
		}

		/// <summary>
		/// Returns the shape's bounds and signed rotation. Inside a group (useParentRect) the
		/// bounds come from the parent rectangle scaled by the child anchor; otherwise from the
		/// shape's own anchor. rotated is true only when the rotation is non-zero and bounds were
		/// found, so callers never rotate the canvas around an empty rectangle.
		/// </summary>
		private void GetShapeBounds(TXlsCellRange paginationRange, TUIRectangle canvasBounds, TShapeProperties shape, TUIRectangle parentRect, bool useParentRect, out TUIRectangle bounds, out double rotation, out bool hasBounds, out bool rotated)
		{
			rotated = false;
			bounds = new TUIRectangle();
			rotation = 0;
			if (shape.ShapeOptions != null) 
			{ 
				rotation = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0); 
				// A single horizontal or vertical flip mirrors the shape, so the turn runs the
				// other way; flipping both ways keeps the sign.
				if (shape.FlipH ^ shape.FlipV) rotation = -rotation;
			}
			hasBounds = false;

			if (shape.Anchor != null)
			{
				if (useParentRect)
				{
					hasBounds = true; 
					bounds = parentRect; 
					ApplyChildAnchor(shape.Anchor, ref bounds);
					SwapRotatedBounds(ref bounds, rotation);
				}
				else
				{
					hasBounds = CalcShapeBounds(shape.Anchor, paginationRange, canvasBounds, rotation, out bounds);
				}
			}

			if (rotation == 0) return;

			if (!hasBounds) return;
			
			rotated = true;
		}

		/// <summary>
		/// Starts a canvas state with IsEndToken and turns it by the negated angle around the
		/// rectangle's center. Each caller undoes it with AddDependency in a finally block.
		/// </summary>
		private void RotateCanvas(TUIRectangle bounds, double rotation)
		{
			FCanvas.IsEndToken();
			FCanvas.AfterTestRun((bounds.Left + bounds.Right) / 2, (bounds.Top + bounds.Bottom) / 2, -rotation);
		}

		/// <summary>
		/// Maps all four corners through the canvas's current transform and returns their
		/// axis-aligned bounding box, so the link area of a rotated shape covers its whole turned
		/// outline.
		/// </summary>
		private static TUIRectangle GetTransformedBounds(TUIRectangle aRect, OAuthPrincipal aCanvas)
		{
			TPointF pt1 = aCanvas.FindView(new TPointF(aRect.Left, aRect.Top));
			TPointF pt2 = aCanvas.FindView(new TPointF(aRect.Right, aRect.Top));
			TPointF pt3 = aCanvas.FindView(new TPointF(aRect.Left, aRect.Bottom));
			TPointF pt4 = aCanvas.FindView(new TPointF(aRect.Right, aRect.Bottom));

			double minX = Math.Min(Math.Min(Math.Min(pt1.X, pt2.X), pt3.X), pt4.X);
			double maxX = Math.Max(Math.Max(Math.Max(pt1.X, pt2.X), pt3.X), pt4.X);
			double minY = Math.Min(Math.Min(Math.Min(pt1.Y, pt2.Y), pt3.Y), pt4.Y);
			double maxY = Math.Max(Math.Max(Math.Max(pt1.Y, pt2.Y), pt3.Y), pt4.Y);

			return TUIRectangle.FromLTRB(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// Moves bounds to where a shadow pass is drawn. Offsets are stored at 12700 units per
		/// point and default to 25400, so at resolution 1 the default shadow moves 2 points right
		/// and down. ShapeOptions must not be null; DrawShape only calls this after the
		/// fshadowObscured check has proven that.
		/// </summary>
		internal static void ClearOrderBy(double resolution, TShapeProperties shape, ref TUIRectangle bounds, int passNo)
		{
			CSharp779 shadowType = (CSharp779)(int)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
			int shadowOffsetX = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 12700 * 2);
			int shadowOffsetY = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 12700 * 2);

			// The second pass of a double shadow uses its own offsets, which default to the
			// negated first offsets, so the two shadows fall on opposite sides.
			if (passNo == 2)
			{
				if (shadowType == CSharp779.ContentSize || shadowType == CSharp779.Receiving)
				{
					shadowOffsetX = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -shadowOffsetX);
					shadowOffsetY = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -shadowOffsetY);
				}
			}

			switch (shadowType)
			{
				// This shadow type also scales the box. Unless the origin option is -0.5, the move
				// grows by the size lost in scaling. Example: Width=100 and scaleX=0.8 add 20 to
				// the X move before the width becomes 80.
				case CSharp779.LastPaletteDir:
					{
						double scaleX = shape.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
						double scaleY = shape.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

						double movex = shadowOffsetX / 12700d * resolution;
						double movey = shadowOffsetY / 12700d * resolution;

						double xorigin = shape.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0);
						if (xorigin != -0.5) movex += bounds.Width * (1 - scaleX);

						double yorigin = shape.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0);
						if (yorigin != -0.5) movey += bounds.Height * (1 - scaleY);

						bounds.X += movex;
						bounds.Y += movey;
						bounds.Width *= scaleX;
						bounds.Height *= scaleY;
						break;
					}

				// Every other shadow type only moves the box, keeping its size.
				default:
					bounds.X += shadowOffsetX / 12700d * resolution;
					bounds.Y += shadowOffsetY / 12700d * resolution;
					break;
			}
		}

		/// <summary>
		/// Draws one shape, and its group children, for the pass chosen by shapeResult.Class.
		/// Bounds are computed on the Popref pass, and on shadow passes only when the
		/// fshadowObscured option is set; otherwise hasBounds stays false and only the children are
		/// visited. Rotation is applied before drawing and undone in the outer finally, and text is
		/// drawn inside or outside that rotation depending on RotateTextWithShape.
		/// </summary>
		private void DrawShape(int shapeNo, TShapeProperties shape, TXlsCellRange paginationRange, TUIRectangle canvasBounds, Provenance shapeResult, TClippingStyle clipping, TUIRectangle parentRect, bool useParentRect, ref bool clipSaved, bool onlyVisible, bool drawHyperlinks)
		{
			TUIRectangle shapeBounds = new TUIRectangle(0,0,0,0);
			TUIRectangle textBounds;
			bool hasBounds = false;
			double rotation = 0;
			bool rotated = false;
			bool draw = true;
			// On shadow passes this is true only when ShapeOptions is not null, which is what lets
			// ClearOrderBy and HasObscuredShadow read ShapeOptions without a check.
			bool computeBounds =
			shapeResult.Class == SparkleRepo.Popref || (shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1));
			if (computeBounds) GetShapeBounds(paginationRange, canvasBounds, shape, parentRect, useParentRect, out shapeBounds, out rotation, out hasBounds, out rotated);

			if (hasBounds && shapeResult.Class != SparkleRepo.Popref)
			{
				// Only the clipping-None passes (the shadows) are moved; the Exclude pass keeps
				// the shape's own position.
				if (clipping == TClippingStyle.None) ClearOrderBy(FResolution, shape, ref shapeBounds, shapeResult.Unknown);

				// With an obscured shadow the class is switched to IsAtEnd for this pass.
				// Otherwise the Exclude pass is not drawn at all, and only clipping-None passes
				// paint.
				if (shape.ShapeOptions != null && HasObscuredShadow(shape))
				{
					shapeResult.Class = SparkleRepo.IsAtEnd;
				}
				else
				{
					draw = clipping == TClippingStyle.None;
				}
			}

			if (rotated) RotateCanvas(shapeBounds, rotation);

			// Text starts at the shape bounds; the drawers below may replace it with a smaller
			// text area.
			textBounds = shapeBounds;

			try
			{
				if (hasBounds) 
				{
					if (draw)
					{
						//Only clear in the first run (not on shadow)
						if (!clipSaved && clipping != TClippingStyle.None)
						{
							clipSaved = true;
							FCanvas.CountedWrap();
						}

						// This type range gets ClassWithTitle's SetFontWeight first, and then
						// still goes through one of the two drawing branches below.
						if (shape.ShapeType >= TShapeType.TextPlainText && shape.ShapeType <= TShapeType.TextCanDown) 
						{
							new ClassWithTitle(FCanvas, FExcelFile, shape, shapeResult, shapeBounds, FResolution, clipping).SetFontWeight();
						}

						// Shapes with Credentials are drawn by OrderStatus, except pictures and
						// controls; everything else goes to the type switch in DrawShape2D.
						if (shape.ShapeType != TShapeType.PictureFrame && shape.ShapeType != TShapeType.HostControl && shape.Credentials != null)
						{
							textBounds = new OrderStatus(FCanvas, FExcelFile, shape, shapeResult, shapeBounds, FResolution, clipping).GetBottomPt();
						}
						else
						{
							DrawShape2D(shapeNo, shape, shapeResult, clipping, onlyVisible, ref shapeBounds, ref textBounds);
						}
						
						// Links are emitted only on the final pass and only for links outside the
						// current workbook that have text, so no area is added for each shadow.
						if (drawHyperlinks && shapeResult.Class == SparkleRepo.Popref && shape.ShapeOptions != null)
						{
							THyperLink hyperlink = shape.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
							if (hyperlink != null)
							{
								TUIRectangle linkBounds = GetTransformedBounds(shapeBounds, FCanvas);
								if (hyperlink.LinkType != THyperLinkType.CurrentWorkbook)
								{
									if (!string.IsNullOrEmpty(hyperlink.Text)) 
										FCanvas.ClearBackStack(linkBounds.X, linkBounds.Y, linkBounds.Width, linkBounds.Height, hyperlink.Text);
								}
							}
						}
					}
				}

				//Children: We need to draw them even if the parent shape is not printed. 
				//For the purpose of this drawing, all children will INHERIT the visible / print and other attributes from their Parents.
				if (shape.ChildrenCount > 0)
				{
					TUIRectangle groupBounds;
					bool groupHasBounds = false;
					double groupRotation = 0;
					bool groupRotated = false;

					try
					{
						// When the first child is of type NotPrimitive, it supplies the group's
						// own bounds and rotation, and the remaining children are placed inside
						// that rectangle instead of by their own cell anchors.
						if (shape.ChildrenCount > 1 && shape.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							GetShapeBounds(paginationRange, canvasBounds, shape.Children(1), parentRect, useParentRect, out groupBounds, out groupRotation, out groupHasBounds, out groupRotated);
							if (groupRotated) RotateCanvas(groupBounds, groupRotation);
							parentRect = groupBounds;
							useParentRect = true;
						}

						// Children are 1-based and drawing starts at 2, so the first child is
						// never drawn itself. Each child shares the caller's pass object and clip
						// flag, so it follows the same pass.
						for (int i = 2; i <= shape.ChildrenCount; i++)
						{
							TShapeProperties child = shape.Children(i);
							DrawShape(shapeNo, child, paginationRange, canvasBounds, shapeResult, clipping, parentRect, useParentRect, ref clipSaved, onlyVisible, drawHyperlinks);
						}
					}
					finally
					{
						// The group's rotation is undone before the shape's own rotation in the
						// outer finally, so the two canvas states unwind in reverse order.
						if (groupRotated) FCanvas.AddDependency();
					}
				}

				// Text that turns with the shape is drawn while the rotation is still in place.
				if (hasBounds && shapeResult.Class == SparkleRepo.Popref)
				{
					if (shape.RotateTextWithShape) CreateTypeList(shape, textBounds);
				}
			}
			finally
			{
				if (rotated) FCanvas.AddDependency();
			}

			// Text that stays level is drawn after the rotation has been undone, inside the same
			// unrotated bounds.
			if (hasBounds && shapeResult.Class == SparkleRepo.Popref)
			{
				if (!shape.RotateTextWithShape) CreateTypeList(shape, textBounds);
			}
		}

		/// <summary>
		/// ShapeOptions must not be null; the caller checks it first.
		/// </summary>
		private bool HasObscuredShadow(TShapeProperties shape)
		{
			return shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		/// <summary>
		/// Tries the simple-shape switch first and falls back to the complex one, so each type is
		/// drawn by exactly one of them.
		/// </summary>
		private void DrawShape2D(int shapeNo, TShapeProperties shape, Provenance shapeResult, TClippingStyle clipping, bool onlyVisible, ref TUIRectangle rect, ref TUIRectangle textBounds)
		{
			MachineKeyUtil h = new MachineKeyUtil(FCanvas, FExcelFile, shape, shapeResult, rect, FResolution, clipping);

			if (DrawSimpleShape(h, shapeNo, onlyVisible, ref textBounds)) return;

			DrawComplexShape(h, shapeNo, onlyVisible, ref textBounds);
		}

		/// <summary>
		/// Returns false for types not listed so that DrawComplexShape handles them. Picture,
		/// rectangle, process and text-box cases leave textBounds as the full shape bounds; the
		/// other cases replace it with the area the drawer returns.
		/// </summary>
		private bool DrawSimpleShape(MachineKeyUtil h, int shapeNo, bool onlyVisible, ref TUIRectangle textBounds)
		{
			switch (h.NavigateUri)
			{
				case TShapeType.PictureFrame: h.ContainsN(shapeNo); break; //Pictures are drawn no matter print area or not
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox: h.LayerPop(); break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess: textBounds = h.AllocConsole(); break;
				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector: textBounds = h.FullDelegate(); break;
				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract: textBounds = h.GetVarNames(); break;
				case TShapeType.RightTriangle: textBounds = h.Grouping1(); break;
				case TShapeType.Line:
				case TShapeType.StraightConnector1: textBounds = h.GetBody(); break;
				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision: textBounds = h.Route6(); break;
				// Parallelogram and input/output share one drawer and differ only in the argument
				// passed.
				case TShapeType.Parallelogram: textBounds = h.JobUnscheduled(5400); break;
				case TShapeType.FlowChartInputOutput: textBounds = h.JobUnscheduled(4320); break;
				case TShapeType.Trapezoid: textBounds = h.NullableType(5400, false); break;
				case TShapeType.FlowChartManualOperation: textBounds = h.NullableType(4320, false); break;
				case TShapeType.Octagon: textBounds = h.GetProjection(); break;
				case TShapeType.Hexagon: textBounds = h.CodeFor(5400); break;
				case TShapeType.FlowChartPreparation: textBounds = h.CodeFor(4320); break;
				case TShapeType.Pentagon: textBounds = h.GetItem(); break;
				case TShapeType.Plus: textBounds = h.GetJson(); break;
				case TShapeType.Can:
				case TShapeType.FlowChartMagneticDisk: textBounds = h.UseNancy(); break;
				case TShapeType.Cube: textBounds = h.OpenStream(); break;
				case TShapeType.Bevel: textBounds = h.CheckLiteral(); break;
				case TShapeType.FoldedCorner: textBounds = h.CreateChildEnv(); break;
				case TShapeType.SmileyFace: textBounds = h.Test3655Case3(); break;
				case TShapeType.Donut: textBounds = h.IgnoreOutput(); break;
				case TShapeType.NoSmoking: textBounds = h.ColumnText(); break;
				case TShapeType.Heart: textBounds = h.InitLineNode(); break;
				case TShapeType.LightningBolt: textBounds = h.HasType(); break;
				case TShapeType.Sun: textBounds = h.NewBrowser(); break;
				case TShapeType.Moon: textBounds = h.IsTypeNullable(); break;
				case TShapeType.Arc: textBounds = h.TestMapField(); break;
				case TShapeType.BracketPair: textBounds = h.AllocConsole(); break;
				case TShapeType.Plaque: textBounds = h.Reset1(); break;
				default: return false;
			}

			return true;
		}

		/// <summary>
		/// Handles every type the simple switch did not; unlisted types fall to IListRemove, so
		/// each shape still returns a text rectangle.
		/// </summary>
		private void DrawComplexShape(MachineKeyUtil h, int shapeNo, bool onlyVisible, ref TUIRectangle rect)
		{
			switch (h.NavigateUri)
			{
				case TShapeType.WedgeRectCallout: rect = h.ReadAllTags(false); break;
				case TShapeType.WedgeRRectCallout: rect = h.ReadAllTags(true); break;
				case TShapeType.WedgeEllipseCallout: rect = h.FullDelegate(); break;
				case TShapeType.Arrow: rect = h.RemoveItemRec(false); break;
				case TShapeType.LeftArrow: rect = h.RemoveItemRec(true); break;
				case TShapeType.UpArrow: rect = h.DoMiter(true); break;
				case TShapeType.DownArrow: rect = h.DoMiter(false); break;
				case TShapeType.LeftRightArrow: rect = h.TryGetRecord(); break;
				case TShapeType.UpDownArrow: rect = h.CreateViews(); break;
				case TShapeType.QuadArrow: 
				case TShapeType.QuadArrowCallout: rect = h.ServicesFor(); break;
				case TShapeType.NotchedRightArrow: rect = h.TestDivideInt(); break;
				case TShapeType.StripedRightArrow: rect = h.ResetHistogram(); break;
				case TShapeType.HomePlate: rect = h.GetFromTo(); break;
				case TShapeType.Chevron: rect = h.StoreElements(); break;
				// The four-point and many-point seals share GetWriteLock and differ only in the
				// two arguments.
				case TShapeType.Seal4: rect = h.GetWriteLock(1, 8000); break;
				case TShapeType.Seal8: rect = h.GetWriteLock(2, 2800); break;
				case TShapeType.Seal16: rect = h.GetWriteLock(4, 2800); break;
				case TShapeType.Seal24: rect = h.GetWriteLock(6, 2800); break;
				case TShapeType.Seal32: rect = h.GetWriteLock(8, 2800); break;
				case TShapeType.Star: rect = h.GetDimensions(); break;
				case TShapeType.IrregularSeal1: rect = h.TestAverage(); break;
				case TShapeType.IrregularSeal2: rect = h.GetHexNumber(); break;
				case TShapeType.FlowChartTerminator: rect = h.CreateMarker(); break;
				case TShapeType.FlowChartManualInput: rect = h.ConvertArray(); break;
				case TShapeType.FlowChartPunchedCard: rect = h.TypesMatching(); break;
				case TShapeType.FlowChartSummingJunction: rect = h.IsPartialOnly(); break;
				case TShapeType.FlowChartOr: rect = h.AddTest(); break;
				case TShapeType.FlowChartCollate: rect = h.ParseOn(); break;
				case TShapeType.FlowChartSort: rect = h.AsDecimalTest(); break;
				case TShapeType.FlowChartMerge: rect = h.ReturnWorkItem(); break;
				case TShapeType.FlowChartOnlineStorage: rect = h.TestSerializeB(); break;
				case TShapeType.FlowChartDelay: rect = h.WithDialect(); break;
				case TShapeType.FlowChartOffpageConnector: rect = h.CheckBuffer(); break;
				case TShapeType.FlowChartDisplay: rect = h.Macroexpand(); break;
				case TShapeType.FlowChartPredefinedProcess: rect = h.AddBeforeStart(); break;
				case TShapeType.FlowChartInternalStorage: rect = h.GetHasValue(); break;
				// Form controls and embedded charts are sent on by object type.
				case TShapeType.HostControl: rect = DrawOLEObject(h, shapeNo, Fic, onlyVisible); break; //Not clippable.
				default: rect = h.IListRemove(); break;
			}
		}

		/// <summary>
		/// Returns the rectangle to use for text. Charts are drawn as nested shape lists through
		/// GetParents; most controls first call ContainsN and then their own drawer. The group box
		/// skips the ContainsN call, and unknown types draw that call only and return h.Constant.
		/// </summary>
		private TUIRectangle DrawOLEObject(MachineKeyUtil h, int shapeNo, FindsEntity fontCache, bool onlyVisible)
		{
			switch (h.Invisible.ObjectType)
			{
				case TObjectType.Chart: GetParents(new NodeSeq(h), shapeNo, fontCache, onlyVisible); return h.Constant;
				case TObjectType.CheckBox: h.ContainsN(shapeNo); return h.GetChildren(shapeNo);
				case TObjectType.OptionButton: h.ContainsN(shapeNo); return h.ApiVersion(shapeNo);
				case TObjectType.GroupBox: return h.GetTimeAfter(shapeNo);
				case TObjectType.Button: h.ContainsN(shapeNo); return h.LastCall();	//i.e.: Commandbutton
				case TObjectType.ComboBox: h.ContainsN(shapeNo); return h.TestLengthOne(shapeNo, Fic, FPPTX, FPageContext);
				case TObjectType.ListBox: h.ContainsN(shapeNo); return h.HtmlTemplateId(shapeNo, Fic, FPPTX, FPageContext);
				case TObjectType.Spinner: h.ContainsN(shapeNo); return h.TestCode(shapeNo, Fic, FPPTX, FPageContext);
				case TObjectType.ScrollBar: h.ContainsN(shapeNo); return h.ToTypeSystem(shapeNo, Fic, FPPTX, FPageContext);

				default: h.ContainsN(shapeNo); return h.Constant;
			}
		}

		/// <summary>
		/// Draws a chart's own objects as a shape list. A missing chart, or one with no series,
		/// draws nothing. JValueAddition runs before the objects, so they paint on top of it.
		/// </summary>
		public void GetParents(NodeSeq chartShape, int shapeNo, FindsEntity fontCache, bool onlyVisible)
		{
			ExcelChart chart = chartShape.Input.GetChart(shapeNo, chartShape.Invisible.ObjectPathAbsolute);
			if (chart == null || chart.SeriesCount == 0) return;

			chartShape.JValueAddition(chart, fontCache);
		
			LazyInit shapes = new LazyInit();
			for (int i = 1; i <= chart.ObjectCount; i++)
			{
				TShapeProperties shape = chart.GetObjectProperties(i, true);
				// Objects are numbered from 1 in chart order, and that number becomes each shape's
				// lookup number in the drawers.
				shape.Outgoing = i;
				shapes.Source(shape);
			}

			if (shapes.IpAddress > 0)
			{
				// Reuses the shape loop with the chart area (Constant) as the canvas; the 1x1 cell
				// range only matters for anchors that are not in chart coordinates.
				GetNextLarger(shapes, new TXlsCellRange(1, 1, 1, 1), chartShape.Constant, onlyVisible);
			}
		}

		/// <summary>
		/// Draws a shape's text inside the given bounds after the margins are taken off; empty or
		/// null text returns before any canvas call. Canvas state is set by CountedWrap and always
		/// restored by CreateRegex in the finally. ShapeOptions must not be null here.
		/// </summary>
		internal void CreateTypeList(TShapeProperties shape, TUIRectangle bounds)
		{
			if (shape.Text == null || shape.Text.Length == 0) return;

			FCanvas.CountedWrap();
			try
			{
				// Margins are stored at 12700 units per point. The defaults give 12700*72/10/12700
				// = 7.2 points on the left and right, and 3.6 points on the top and bottom.
				double leftMarginPt = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 12700 * 72 / 10) / 12700d;
				double rightMarginPt = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 12700 * 72 / 10) / 12700d;
				double topMarginPt = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 12700 * 72 / 20) / 12700d;
				double bottomMarginPt = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 12700 * 72 / 20) / 12700d;
				
				// Fit-to-shape text replaces the stored margins with fixed small ones, and the
				// right and bottom margins become zero.
				if (shape.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3)) 
				{
					leftMarginPt = 1.44; rightMarginPt = 0; topMarginPt = 1.8; bottomMarginPt = 0;
				}

				TUIRectangle tb1 = new TUIRectangle(bounds.Left + leftMarginPt, bounds.Top + topMarginPt, bounds.Width - leftMarginPt - rightMarginPt, bounds.Height - topMarginPt - bottomMarginPt);
				bool wrapText = true;

				THFlxAlignment hAlign = THFlxAlignment.left;
				TVFlxAlignment vAlign = TVFlxAlignment.top;
				ArrayComparer hJustifyDistributed = ArrayComparer.DefaultSigSize;
				TextSourceView vJustifyDistributed = TextSourceView.CShort;

				// Bits 4 to 6 of TextFlags choose vertical alignment. Example: TextFlags 0x24
				// gives (0x24 & 0x70) >> 4 = 2, so the text is centered vertically.
				switch ((shape.TextFlags & 0x70) >> 4)
				{
					case 0x2: vJustifyDistributed = TextSourceView.Compare; vAlign = TVFlxAlignment.center; break;
					case 0x3: vJustifyDistributed = TextSourceView.OnDispose; vAlign = TVFlxAlignment.bottom; break;
					case 0x4: vJustifyDistributed = TextSourceView.CShort; vAlign = TVFlxAlignment.justify; break;
					default: vJustifyDistributed = TextSourceView.CShort; vAlign = TVFlxAlignment.top; break;
				}

				// Bits 1 to 3 choose horizontal alignment. The same 0x24 gives (0x24 & 0xE) >> 1 =
				// 2, so it is centered horizontally too; values outside 2 to 4 mean left.
				switch ((shape.TextFlags & 0xE) >> 1)
				{
					case 0x2: hJustifyDistributed = ArrayComparer.TypedByRef; hAlign = THFlxAlignment.center; break;
					case 0x3: hJustifyDistributed = ArrayComparer.CSharp4; hAlign = THFlxAlignment.right; break;
					case 0x4: hJustifyDistributed = ArrayComparer.DefaultSigSize; hAlign = THFlxAlignment.justify; break;
					default: hJustifyDistributed = ArrayComparer.DefaultSigSize; hAlign = THFlxAlignment.left; break;
				}

				double textAngle = 0;
				bool verticalText = false;

				// 1 stacks the letters vertically, 2 and 3 turn the text by +90 and -90 degrees,
				// and any other value leaves it level.
				switch (shape.TextRotation)
				{
					case 1: verticalText = true; break;
					case 2: textAngle = 90; break;
					case 3: textAngle = -90; break;
				}

				TUIColor color = Colors.Black; //Black is default text color, even when themes are involved.
				TFlxFont rtFont = new TFlxFont();
				rtFont.Name = "Arial";
				// Size20 is in twentieths of a point, so 200 is 10 points.
				rtFont.Size20 = 10 * 20;

				#region Font Theme
				// A theme font with the minor or major scheme replaces the font name and color;
				// with scheme None the Arial and black defaults stay.
				if (shape.ShapeThemeFont != null)
				{
					TThemeFontScheme fonts = FExcelFile.GetThemeNoClone().Elements.FontScheme;
					TThemeFont font = null;
					switch (shape.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None: font = null; break;
						case TFontScheme.Minor: font = fonts.MinorFont; break;
						case TFontScheme.Major: font = fonts.MajorFont; break;
					}

					if (font != null)
					{
						rtFont.Name = font.Latin.TypefaceName(FExcelFile);
						color = shape.ShapeThemeFont.ThemeColor.ToColor(FExcelFile);
					}
				}
				#endregion

				const TFlxFontStyles rtFontOption = TFlxFontStyles.None;
				LocalSym rtFormat = new LocalSym(rtFontOption);

				FCanvas.ToCookie(ScopeFixture.Filename, null);
				// Lays out and draws the rich text in tb1 with wrapping on, the alignments and
				// angle chosen above, and the font and color as defaults.
				TLabelHAlign.ProcessValue(FExcelFile, FCanvas, Fic, FResolution, FPPTX, FPageContext, -1, -1, ref tb1, ref bounds, null,
					true, false, 0, wrapText, false, hAlign, vAlign, textAngle, verticalText, rtFont, ref color, ref rtFormat, ref hJustifyDistributed, vJustifyDistributed, 0,
					shape.TextAsRichString(FExcelFile), false, true, 0, null, TFlxReadingOrder.Context);

				FCanvas.EndpointForNew();
			}
			finally
			{
				FCanvas.CreateRegex();
			}
		}

		/// <summary>
		/// Renders the shape to an image and returns it.
		/// </summary>
		/// <param name="excelFile">A XlsFile object.</param>
		/// <param name="resolution">Resolution in pixels per inch.</param>
		/// <param name="smoothingMode">Speed / quality tradeoff.</param>
		/// <param name="shape">The shape to draw.</param>
		/// <param name="backgroundColor">Color used for the background of the image.</param>
		/// <param name="startOffset">The position in points where the object will be drawn.</param>
		/// <param name="imageSize">The size (in pixels) of the image returned.</param>
		/// <returns>The image of the shape, or null if the shape cannot be converted to an image.</returns>
		public static TUIImage MoveTo(ExcelFile excelFile, double resolution, TUISmoothingMode smoothingMode, 
			bool onlyVisible,
			TUIInterpolationMode imageInterpolation, int shapeNo, TShapeProperties shape, bool pptx, TUIColor backgroundColor, double shapePadding,
			out TPointF startOffset, out TUIRectangle bounds, out TUISize imageSize)
		{
			startOffset = TPointF.Empty;
			bounds = TUIRectangle.Empty;
			imageSize = TUISize.Empty;

			if (shape.ObjectType == TObjectType.Comment) return null;

			TClientAnchor anchor = shape.NestedAnchor;
			if (anchor == null) return null;

			LazyInit shapes = new LazyInit();
			// The shape is drawn as a one-item list, and its lookup number is set from shapeNo so
			// the drawers find its picture or chart.
			shape.Outgoing = shapeNo;
			shapes.Source(shape);

			double width;
			double height;
			int wIm, hIm;
			double x0;
			double y0;
			TUIRectangle rect;
			if (!CalcImageBounds(excelFile, resolution, shapePadding, shape, ref startOffset, ref bounds, ref imageSize, anchor, out width, out height, out rect, out wIm, out hIm, out x0, out y0)) return null;

			if (!pptx) return null;

			using (EnumeratorSeq imageBuilder = EnumeratorSeq.MoveCaretDown2(resolution, smoothingMode, onlyVisible, imageInterpolation, backgroundColor, wIm, hIm))
			{
				using (FindsEntity fontManager = new FindsEntity())
				{
					OAuthPrincipal printCanvas = imageBuilder.BackpatchSize();
					// ArrayOrder here is matched by RemoveApiKey in the finally, so the canvas is
					// closed even if drawing throws.
					printCanvas.ArrayOrder();
					try
					{
						// The page context puts the shape's top-left at x0, y0, so everything
						// drawn on this canvas is measured from the image's corner.
						AggregateType pageContext = new AggregateType(new TUIRectangle(x0, y0, width, height), shapePadding);
						DBSemaphore bmpDrawer = new DBSemaphore(excelFile, printCanvas, fontManager, shapePadding, THidePrintObjects.None, false, pageContext);
						bmpDrawer.GetNextLarger(shapes, TXlsCellRange.FullRange(), rect, true);
					}
					finally
					{
						printCanvas.RemoveApiKey();
					}
				}

				// The image is read only after the font manager has been disposed and the canvas
				// closed.
				return imageBuilder.ContainsValue();
			}
		}

        /// <summary>
        /// Turns an anchor into output sizes. width and height are in points; rect is the unrotated
        /// box grown to hold the rotation and shadows; wIm and hIm are the pixel sizes; x0 and y0
        /// move the shape so that rect starts at the origin. Returns false for a negative size or
        /// when both sides are zero.
        /// </summary>
        private static bool CalcImageBounds(ExcelFile excelFile, double resolution, double scale, TShapeProperties shape, ref TPointF startOffset, ref TUIRectangle bounds, ref TUISize imageSize, TClientAnchor anchor, out double width, out double height, out TUIRectangle rect, out int wIm, out int hIm, out double x0, out double y0)
        {
            rect = TUIRectangle.Empty;
            wIm = 0;
            hIm = 0;
            x0 = 0;
            y0 = 0;

            double rotation = 0;
            if (shape.ShapeOptions != null)
            {
                rotation = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (shape.FlipH ^ shape.FlipV) rotation = -rotation;
            }

            width = 0;
            height = 0;
            // Note the height-then-width order this call takes.
            anchor.CalcImageCoordsInPoints(ref height, ref width, excelFile);

            if (width < 0 || height < 0) return false;
            if (width == 0 && height == 0) return false;

            bounds = new TUIRectangle(0, 0, width * scale, height * scale);
            bool swapWidthHeight = SwapRotatedBounds(ref bounds, rotation);

            rect = CalcRotatedBounds(bounds.Height, bounds.Width, shape, rotation);

            // Points become pixels at resolution/72 and are rounded up, plus one pixel. Example:
            // 100 points at 96 dpi gives ceil(133.33) + 1 = 135.
            wIm = (int)Math.Ceiling(rect.Width * resolution / 72) + 1;
            hIm = (int)Math.Ceiling(rect.Height * resolution / 72) + 1;

            imageSize = new TUISize(wIm, hIm);

            // The reported bounds keep rect's corner but use the rounded pixel size turned back
            // into points, so 135 pixels at 96 dpi are 101.25 points.
            bounds = new TUIRectangle(rect.Left, rect.Top, wIm * 72 / resolution, hIm * 72 / resolution);

            // When the box was swapped for rotation, the shape is shifted by half the difference
            // between its width and height to keep its center in place.
            x0 = swapWidthHeight ? (height - width) / 2 - rect.X : -rect.X;
            y0 = swapWidthHeight ? -(height - width) / 2 - rect.Y : -rect.Y;

            startOffset = new TPointF(anchor.Dx1Points(excelFile) - x0, anchor.Dy1Points(excelFile) - y0);
            return true;
        }

        /// <summary>
        /// Starts from a box at the origin and grows it by the rotated shape and any shadows.
        /// </summary>
        private static TUIRectangle CalcRotatedBounds(double height, double width, TShapeProperties shape, double rotation)
        {
            TUIRectangle rect = new TUIRectangle(0, 0, width, height);
            TUIRectangle ret = rect;
            AddShadowBounds(shape, rect, ref ret, rotation);
            return ret;
        }

        /// <summary>
        /// Rotates the shape box itself first, then, when the obscured-shadow option is set, adds
        /// one moved box per shadow pass, each rotated about its own center, into the union.
        /// Shadows are moved at resolution 1, so offsets stay in points.
        /// </summary>
        private static void AddShadowBounds(TShapeProperties shape, TUIRectangle shapeRect, ref TUIRectangle result, double rotation)
        {
            RotateBounds(shape, result, ref result, rotation);

            if (shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
            {
                int passNum = 1;
                CSharp779 shadowType = CSharp779.Additive;
                if (shape.ShapeOptions != null) shadowType = (CSharp779)(int)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                if (shadowType == CSharp779.ContentSize || shadowType == CSharp779.Receiving) passNum = 2;

                for (int i = 0; i < passNum; i++)
                {
                    TUIRectangle curRect = shapeRect;
                    ClearOrderBy(1, shape, ref curRect, i + 1);
                    // MakePositive runs before rotation so that a shadow with negative width or
                    // height, for instance after scaling, still yields a valid box.
                    curRect.MakePositive();
                    RotateBounds(shape, curRect, ref curRect, rotation);
                    result = TUIRectangle.Union(curRect, result);
                }
            }
        }

        /// <summary>
        /// Sets only the X coordinate, rotated about center with Y pointing down; it is split from
        /// RotatePointY because each bound needs only one axis of its corner pair.
        /// </summary>
        private static void RotatePointX(TPointF center, double sin, double cos, ref TPointF point)
        {
            point.X = (center.X + (point.X - center.X) * cos - (center.Y - point.Y) * sin);
        }

        private static void RotatePointY(TPointF center, double sin, double cos, ref TPointF point)
        {
            point.Y = (center.Y - ((point.X - center.X) * sin + (center.Y - point.Y) * cos));
        }

        /// <summary>
        /// Replaces bounds with the axis-aligned extent of the box turned about the center of
        /// rotationBounds. Only two opposite corners are rotated for X and two for Y, so those
        /// pairs are chosen by angle.
        /// </summary>
        private static void RotateBounds(TShapeProperties shape, TUIRectangle rotationBounds, ref TUIRectangle bounds, double shapeRotation)
        {
            if (shapeRotation == 0) return;

            // The shape angle is negated and then put into the 0 to 360 range, like in
            // SwapRotatedBounds.
            double rotation = -shapeRotation;
            while (rotation < 0) rotation += 360;
            rotation %= 360;
            // Between 0 and 90 or between 180 and 270 degrees, the declared diagonals give the
            // outer X and Y values; at other angles the corner pairs are swapped below.
            bool stillPointing = rotation < 90 || rotation > 180 && rotation < 270;

            TPointF p1 = new TPointF(bounds.Right, bounds.Bottom);
            TPointF p2 = new TPointF(bounds.Left, bounds.Top);
            TPointF p3 = new TPointF(bounds.Right, bounds.Top);
            TPointF p4 = new TPointF(bounds.Left, bounds.Bottom);

            if (!stillPointing)
            {
                TPointF aux = p1; p1 = p3; p3 = aux;
                aux = p2; p2 = p4; p4 = aux;
            }

            TPointF rotCenter = new TPointF((rotationBounds.Left + rotationBounds.Right) / 2, (rotationBounds.Top + rotationBounds.Bottom) / 2);
            double radians = rotation * Math.PI / 180; double cos = Math.Cos(radians); double sin = Math.Sin(radians);
            RotatePointX(rotCenter, sin, cos, ref p1);
            RotatePointX(rotCenter, sin, cos, ref p2);
            RotatePointY(rotCenter, sin, cos, ref p3);
            RotatePointY(rotCenter, sin, cos, ref p4);

            // Min and max are used because the rotated corner pair can come out in either order.
            bounds = TUIRectangle.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p3.Y, p4.Y), Math.Max(p1.X, p2.X), Math.Max(p3.Y, p4.Y));
        }

        /// <summary>
        /// Writes one shape as an SVG document to outStream, or returns it as a string when
        /// outStream is null; with a stream the returned string is empty. It returns null for the
        /// same cases as MoveTo except pptx. Sizes are taken at a fixed 90 pixels per inch, and
        /// scale also serves as the drawer's resolution.
        /// </summary>
        internal static string AssertionInfo(Stream outStream, ExcelFile excelFile, int shapeNo, TShapeProperties shape, TUIColor backgroundColor, double scale, TSVGExportType exportType, 
            string prefix, string title, string description, IEnumerable<TSVGAttribute> extraAttributes, Encoding encoding, out TPointF startOffset, out TUIRectangle bounds)
        {
            startOffset = TPointF.Empty;
            bounds = TUIRectangle.Empty;
            TUISize imageSize = TUISize.Empty;

            if (shape.ObjectType == TObjectType.Comment) return null;

            TClientAnchor anchor = shape.NestedAnchor;
            if (anchor == null) return null;

            LazyInit shapes = new LazyInit();
            shape.Outgoing = shapeNo;
            shapes.Source(shape);

            double width;
            double height;
            int wIm, hIm;
            double x0;
            double y0;
            TUIRectangle rect;
            if (!CalcImageBounds(excelFile, 90, scale, shape, ref startOffset, ref bounds, ref imageSize, anchor, out width, out height, out rect, out wIm, out hIm, out x0, out y0)) return null;

            StringBuilder sb = new StringBuilder();
            System.Xml.XmlWriterSettings xws = new System.Xml.XmlWriterSettings();
            if (encoding != null) xws.Encoding = encoding;
            // The writer's own declaration is turned off for a full export because one is written
            // by hand below with the standalone attribute; for other export types no declaration
            // is written.
            xws.OmitXmlDeclaration = exportType != TSVGExportType.All;
            System.Xml.XmlWriter xw = outStream == null ? System.Xml.XmlWriter.Create(sb, xws) : System.Xml.XmlWriter.Create(outStream, xws);
            try
            {
                using (FindsEntity fd = new FindsEntity())
                {
                    if (exportType == TSVGExportType.All)
                    {
                        string encodingName = encoding == null ? "utf-8" : encoding.WebName;
                        xw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encodingName + "\" standalone = \"no\"");
                    }

                    WindowShell svgCanvas = new WindowShell(xw, prefix, false);
                    // The SVG size is the unscaled anchor size in points; the drawing itself is
                    // scaled by scale through the page context.
                    svgCanvas.IsInputKey(title, description, new TUISize(width, height), extraAttributes);
                    svgCanvas.ArrayOrder();
                    try
                    {
                        AggregateType pageContext = new AggregateType(new TUIRectangle(x0, y0, width, height), scale);
                        DBSemaphore renderer = new DBSemaphore(excelFile, svgCanvas, fd, scale, THidePrintObjects.None, false, pageContext);
                        renderer.GetNextLarger(shapes, TXlsCellRange.FullRange(), rect, true);
                    }
                    finally
                    {
                        svgCanvas.RemoveApiKey();
                    }

                    // WriteEndDocument closes any element still open before the writer is closed
                    // in the finally.
                    xw.WriteEndDocument();
                }
            }
            finally
            {
                xw.Close();
            }

            return sb.ToString();
        }
	}
}
