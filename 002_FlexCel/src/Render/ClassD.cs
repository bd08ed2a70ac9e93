/*
 * Draws worksheet shapes (geometry, shadows, rotation, flips, nested groups, text, hyperlinks,
 * form controls and embedded charts) onto the drawing target held in fIgr. Logical4 walks a shape
 * list and, for each shape, runs DrawShape in several passes that share one FromDouble context: a
 * clipped shadow pass, one or two offset shadow passes, and a final pass that also emits text and
 * links. DrawShape finds bounds through GetShapeBounds and CalcAnchorRect, wraps drawing in
 * rotation transforms, dispatches on shape type to ConsoleRunner, and recurses into group
 * children. The static entry points TestFindById and Positive size a single shape with
 * CalcImageBounds, including rotation and shadow extents. They then render it into a bitmap image
 * or an SVG writer through a fresh ClassD.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// This class knows how to draw Shapes in places where Shapes are not supported.
	/// </summary>
	internal class ClassD
	{
		/// <summary>
		/// Workbook used for theme fonts, rich text and chart or control lookups; it is handed on
		/// to every helper renderer.
		/// </summary>
		private ExcelFile fWorkbook;
		/// <summary>
		/// Drawing target that receives every paint call; several calls come in pairs that must
		/// stay balanced, such as AddAttribute with ImportLessFile, and ToDictionaries with
		/// FindAndRemove.
		/// </summary>
		private LocalBinding fIgr;
		/// <summary>
		/// Passed to the form-control renderers, to chart drawing through Equality2, and to the
		/// text layout in SetFinalize.
		/// </summary>
		private Watcher fWatcher;
		/// <summary>
		/// Zoom used to scale shadow offsets in RedirectToCall; it is also passed to every shape
		/// and text renderer.
		/// </summary>
		private double fPaintZoom;
		/// <summary>
		/// Images makes Logical4 draw nothing at all, while Hyperlynks only suppresses hyperlink
		/// areas in the final pass.
		/// </summary>
		private THidePrintObjects fHideObjects;
		/// <summary>
		/// Forwarded unchanged to the combo box, list box, spinner and scroll bar renderers and to
		/// the text layout.
		/// </summary>
		private bool fDesignMode;
		/// <summary>
		/// Maps cell anchors to drawing rectangles through MoveThumb, and is forwarded to the
		/// control renderers and the text layout.
		/// </summary>
		private ImportFixture fLowLevelGr;


		/// <summary>
		/// Only stores its arguments and checks none of them; the static entry points build one per
		/// rendered image, each with its own drawing target and mapper.
		/// </summary>
		internal ClassD(ExcelFile aWorkbook, LocalBinding aIgr, Watcher aWatcher, double aPaintZoom, THidePrintObjects aHideObjects, bool aDesignMode, ImportFixture aLowLevelGr)
		{
			fWorkbook = aWorkbook;
			fIgr = aIgr;
			fWatcher = aWatcher;
			fPaintZoom = aPaintZoom;
			fHideObjects = aHideObjects;
			fDesignMode = aDesignMode;
			fLowLevelGr = aLowLevelGr;
		}

		/// <summary>
		/// Swaps width and height about the rectangle's own centre when the angle is nearer to 90
		/// or 270 than to 0 or 180. It returns true when it swapped. For example, X=0, Y=0, W=100,
		/// H=40 at 90 degrees has its centre at (50,20) and becomes X=30, Y=-30, W=40, H=100.
		/// </summary>
		private static bool SwapRotatedBounds(ref TUIRectangle aClientRect, double aRotateAngle)
		{
			// Adds 360 until the angle is non-negative, then the modulo keeps it below 360. For
			// example, -450 becomes -90 and then 270, which counts as a swap case.
			for (; aRotateAngle < 0; aRotateAngle += 360) ;
			aRotateAngle %= 360;

			// The two half-open bands [45,135) and [225,315) cover every angle that lies closer to
			// a vertical orientation.
			if ((aRotateAngle >= 45 && aRotateAngle < 135) || (aRotateAngle >= 225 && aRotateAngle < 315))
			{
				double cx = aClientRect.X + aClientRect.Width / 2;
				double cy = aClientRect.Y + aClientRect.Height / 2;
				double w2 = aClientRect.Width / 2;
				double h2 = aClientRect.Height / 2;

				aClientRect.X = cx - h2;
				aClientRect.Y = cy - w2;
				double w = aClientRect.Width;
				aClientRect.Width = aClientRect.Height;
				aClientRect.Height = w;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Inset applied on every side of the anchor rectangle when an anchor uses chart
		/// coordinates.
		/// </summary>
		internal const double Figures = 5.0d;

		/// <summary>
		/// Returns false when a cell-based anchor has no overlap with aAnchorCell, so the shape is
		/// skipped for this cell range. Otherwise the rectangle is passed through the anchor's
		/// child mapping and the rotation swap.
		/// </summary>
		private bool CalcAnchorRect(TClientAnchor ancObj, TXlsCellRange aAnchorCell, TUIRectangle aAnchor, double aRotateAngle, out TUIRectangle aClientRect)
		{
			aClientRect = TUIRectangle.Empty;
			TClientAnchor aAnchor0 = ancObj;
			// Chart coordinates run from 0 to 4000 across the inset area. For example, with Left
			// 0, Width 410 and Col1 2000, the left edge is 0 + 5 + 400 * 2000 / 4000 = 205.
			if (aAnchor0.ChartCoords)
			{
				aClientRect = TUIRectangle.FromLTRB(
					aAnchor.Left + Figures + (aAnchor.Width - 2 * Figures) * aAnchor0.Col1 / 4000d,
					aAnchor.Top + Figures + (aAnchor.Height - 2 * Figures) * aAnchor0.Row1 / 4000d,
					aAnchor.Left + Figures + (aAnchor.Width - 2 * Figures) * aAnchor0.Col2 / 4000d,
					aAnchor.Top + Figures + (aAnchor.Height - 2 * Figures) * aAnchor0.Row2 / 4000d);
			}
			else
			{
				// The anchor starts after the last column or row of the range, so the two cannot
				// overlap.
				if (aAnchor0.Col1 > aAnchorCell.Right || aAnchor0.Row1 > aAnchorCell.Bottom)
				{
					return false;
				}
				// The anchor ends before the first column or row of the range.
				if (aAnchor0.Col2 < aAnchorCell.Left || aAnchor0.Row2 < aAnchorCell.Top)
				{
					return false;
				}
				// Cell-based anchors are converted to drawing coordinates by the low-level mapper.
				aClientRect = fLowLevelGr.MoveThumb(aAnchorCell, aAnchor, aAnchor0);
			}

			// Both branches end here, so the anchor's child-rectangle mapping and the rotation
			// swap apply to chart and cell anchors alike.
			aClientRect = ancObj.CalcChildRect(aClientRect);

			SwapRotatedBounds(ref aClientRect, aRotateAngle);

			return true;
		}



		/// <summary>
		/// Draws every eligible shape in aShapeList in a fixed order of passes. First comes a
		/// clipped pass with Exclude, then the second shadow when the shadow type has one, then the
		/// first shadow, and last the shape itself with text and links. Each shape is wrapped in
		/// VerifyProtocol and DoEmit. When aPrintableOnly is true, shapes whose Print flag is false
		/// are still drawn.
		/// </summary>
		public void Logical4(IEmbeddedObjects aOwner, MethodSymbols aShapeList, TXlsCellRange aAnchorCell, TUIRectangle aAnchor, bool aPrintableOnly)
		{
			// Hiding images suppresses every shape here, including charts and controls, not only
			// pictures.
			if ((fHideObjects & THidePrintObjects.Images) != 0)
			{
				return;
			}

			// The list is zero-based here, while chart and group children elsewhere are indexed
			// from 1.
			for (int iShape = 0; iShape < aShapeList.SubString; iShape++)
			{
				TShapeProperties sp = aShapeList[iShape];
				// OperationState carries the object index that callers stored, such as the chart
				// object number in Equality2; it is passed down as aIndex.
				int FirstShapeIndex = sp.OperationState;

				// Skipped when not visible, when it is a comment, or when it is non-printing and
				// aPrintableOnly is false.
				if (!(sp.Print || aPrintableOnly) || !sp.Visible || sp.ObjectType == TObjectType.Comment) continue;

				// Charts get one event kind and every other object type gets the other; the kind
				// is sent with the shape's alternate text.
				RecordedEvent po = GetObjectKind(sp.ObjectType);

				fIgr.VerifyProtocol(po, sp.GetAlternateText());
				bool Opened = false;
				bool TopLevel = false;
				// The try block only guards the clipping state opened by the first pass: Opened
				// becomes true when DrawShape calls ToDictionaries, and the finally releases it
				// even if a shadow pass throws.
				try
				{
					FromDouble Context = new FromDouble(TShadowMode.AfterInsertion, 1);
					DrawShape(aOwner, FirstShapeIndex, sp, aAnchorCell, aAnchor, Context, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref Opened, aPrintableOnly, false);
					// The same context object is reused for the shadow passes; only its mode and
					// shadow number change between calls.
					Context.IndexSize = TShadowMode.TheEncoders;

					MyEnumerator TypeOfShadow = MyEnumerator.VerifyMD5;
					if (sp.ShapeOptions != null)
					{
						TypeOfShadow = (MyEnumerator)(int)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
					}
					// Only these two shadow types draw a second shadow. It is drawn before the
					// first so that the first lands on top of it.
					if (TypeOfShadow == MyEnumerator.VnodeState || TypeOfShadow == MyEnumerator.IsSending)
					{
						Context.IfKeywordRole = 2;
						DrawShape(aOwner, FirstShapeIndex, sp, aAnchorCell, aAnchor, Context, TClippingStyle.None, TUIRectangle.Empty, false, ref TopLevel, aPrintableOnly, false);

					}
					// Shadow number 1 selects the primary offsets in RedirectToCall.
					Context.IfKeywordRole = 1;
					DrawShape(aOwner, FirstShapeIndex, sp, aAnchorCell, aAnchor, Context, TClippingStyle.None, TUIRectangle.Empty, false, ref TopLevel, aPrintableOnly, false);
				}
				finally
				{
					if (Opened) fIgr.FindAndRemove();
				}

				// Links are rendered unless the hide flags include Hyperlynks.
				bool RenderHyperLink = (fHideObjects & THidePrintObjects.Hyperlynks) == 0;

				// The final pass uses a fresh context in Invariant mode, which is the only mode
				// where DrawShape always computes bounds and draws text and links.
				DrawShape(aOwner, FirstShapeIndex, sp, aAnchorCell, aAnchor, new FromDouble(TShadowMode.Invariant, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref TopLevel, aPrintableOnly, RenderHyperLink);
				fIgr.DoEmit();
			}
		}

		/// <summary>
		/// Charts map to one event kind; every other object type, listed or not, falls to the
		/// default.
		/// </summary>
		private RecordedEvent GetObjectKind(TObjectType aObjectType)
		{
			switch (aObjectType)
			{
				case TObjectType.Chart:
					return RecordedEvent.HexInteger;

				case TObjectType.Undefined:
				case TObjectType.Line:
				case TObjectType.Rectangle:
				case TObjectType.Oval:
				case TObjectType.Arc:
				case TObjectType.Text:
				case TObjectType.Picture:
				case TObjectType.Polygon:
				case TObjectType.CheckBox:
				case TObjectType.OptionButton:
				case TObjectType.EditBox:
				case TObjectType.Label:
				case TObjectType.DialogBox:
				case TObjectType.Spinner:
				case TObjectType.ScrollBar:
				case TObjectType.ListBox:
				case TObjectType.GroupBox:
				case TObjectType.ComboBox:
				case TObjectType.Comment:
				case TObjectType.MicrosoftOfficeDrawing:
				default:
					return RecordedEvent.InOptions;
			}
		}


		/// <summary>
		/// Collects everything DrawShape needs before painting: the client rectangle, the signed
		/// rotation angle, and whether the shape has a rectangle, a rotation or a flip. The
		/// rotation and flip flags stay false whenever no rectangle was found.
		/// </summary>
		private void GetShapeBounds(TXlsCellRange aCellRange, TUIRectangle aAnchorRect, TShapeProperties aShapeProp, TUIRectangle aGroupRect, bool aInGroup, out TUIRectangle aClientRect, out double aRotateAngle, out bool aHasClient, out bool hasRotation, out bool hasFlip)
		{
			hasRotation = false;
			hasFlip = false;
			aHasClient = false;
			aRotateAngle = 0;
			aClientRect = new TUIRectangle(0, 0, 0, 0);
			if (aShapeProp.ShapeOptions != null)
			{
				// Rotation is read as a 16.16 fixed-point value, in degrees, and defaults to 0
				// when absent.
				aRotateAngle = aShapeProp.ShapeOptions.As1616(TShapeOption.Rotation, 0);

				if (aShapeProp.FlipH ^ aShapeProp.FlipV) //xor
				{
					aRotateAngle = -aRotateAngle; //In the inverse case, we need to spin it in the opposite way ;)
				}
			}
			if (aShapeProp.Anchor != null)
			{
				// Inside a group the rectangle comes from the group's rectangle through the
				// shape's own child anchor, not from the cell range.
				if (aInGroup)
				{
					aHasClient = true;
					aClientRect = aGroupRect;
					aClientRect = aShapeProp.Anchor.CalcChildRect(aClientRect);
					SwapRotatedBounds(ref aClientRect, aRotateAngle);
				}
				else
				{
					// For a top-level shape, the result of the overlap test decides whether the
					// shape is drawn at all.
					aHasClient = CalcAnchorRect(aShapeProp.Anchor, aCellRange, aAnchorRect, aRotateAngle, out aClientRect);
				}
			}
			if (aHasClient)
			{
				if (aRotateAngle != 0)
				{
					hasRotation = true;
				}
				if (aShapeProp.FlipH || aShapeProp.FlipV)
				{
					hasFlip = true;
				}
			}
		}

		/// <summary>
		/// Pushes a transform that turns and mirrors about the rectangle's centre. Each call must
		/// be matched by one ImportLessFile, which DrawShape issues in its finally blocks.
		/// </summary>
		private void ApplyRotation(TUIRectangle aClientRect, double aRotateAngle, bool flipH, bool flipV)
		{
			// Saved before any transform, so a single ImportLessFile undoes the rotation and the
			// flip together.
			fIgr.AddAttribute();

			double cx = (aClientRect.Left + aClientRect.Right) / 2;
			double cy = (aClientRect.Top + aClientRect.Bottom) / 2;

			if (aRotateAngle != 0)
			{
				// The sign is inverted for the drawing target; GetShapeBounds has already negated
				// the angle for a single flip.
				fIgr.GetLoginUrl(cx, cy, -aRotateAngle);
			}
			// A flip is a scale of -1 on the mirrored axis about the centre; both flips together
			// scale both axes by -1.
			if (flipH)
			{
				if (flipV)
				{
					fIgr.BindCommand(cx, cy, -1, -1);

				}
				else
				{
					fIgr.BindCommand(cx, cy, -1, 1);
				}
			}
			else
			if (flipV)
			{
				fIgr.BindCommand(cx, cy, 1, -1);
			}

		}

		/// <summary>
		/// Transforms the four corners through the current drawing transform and returns their
		/// axis-aligned bounding box, so a rotated shape yields the rectangle that encloses it on
		/// the device.
		/// </summary>
		private static TUIRectangle ToDeviceRect(TUIRectangle aRect, LocalBinding aIgr)
		{
			TPointF pxLT = aIgr.ProcessLogin(new TPointF(aRect.Left, aRect.Top));
			TPointF pxRT = aIgr.ProcessLogin(new TPointF(aRect.Right, aRect.Top));
			TPointF pxLB = aIgr.ProcessLogin(new TPointF(aRect.Left, aRect.Bottom));
			TPointF pxRB = aIgr.ProcessLogin(new TPointF(aRect.Right, aRect.Bottom));

			double xPx1 = Math.Min(Math.Min(Math.Min(pxLT.X, pxRT.X), pxLB.X), pxRB.X);
			double xPx2 = Math.Max(Math.Max(Math.Max(pxLT.X, pxRT.X), pxLB.X), pxRB.X);
			double yPx1 = Math.Min(Math.Min(Math.Min(pxLT.Y, pxRT.Y), pxLB.Y), pxRB.Y);
			double yPx2 = Math.Max(Math.Max(Math.Max(pxLT.Y, pxRT.Y), pxLB.Y), pxRB.Y);

			return TUIRectangle.FromLTRB(xPx1, yPx1, xPx2, yPx2);
		}

		/// <summary>
		/// Moves rect by the shadow offset for shadow number i, scaled by zoom. Offsets are in EMU,
		/// at 12700 per point; the default 25400 shifts 2 points. For the CharacterData shadow type
		/// it also scales the rectangle.
		/// </summary>
		internal static void RedirectToCall(double zoom, TShapeProperties aShapeProperties, ref TUIRectangle rect, int i)
		{
			MyEnumerator TypeOfShadow = (MyEnumerator)(int)aShapeProperties.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

			// Both ShapeOptions reads assume the options are present; Logical4 and AddShadowBounds
			// reach this code only for shapes that carry the shadow flag.
			int xOffset = (int)aShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
			int yOffset = (int)aShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);
			// The second shadow of a double-shadow type defaults to the mirror of the first. With
			// the default offsets, the first shadow moves by (+2, +2) points and the second by
			// (-2, -2).
			if (i == 2)
			{
				if (TypeOfShadow == MyEnumerator.VnodeState || TypeOfShadow == MyEnumerator.IsSending)
				{
					xOffset = (int)aShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -xOffset);
					yOffset = (int)aShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -yOffset);
				}
			}

			// Example, at zoom 1, with offset 25400, xScale 0.8, Width 100 and an origin other
			// than -0.5: shadowX = 2 + 100 * 0.2 = 22, and the width becomes 80.
			if (TypeOfShadow == MyEnumerator.CharacterData)
			{
				double xScale = aShapeProperties.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
				double yScale = aShapeProperties.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

				double shadowX = xOffset / 12700d * zoom;
				double shadowY = yOffset / 12700d * zoom;

				// The size lost to scaling is added to the shift only when the origin setting is
				// not -0.5.
				if (aShapeProperties.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5)
				{
					shadowX += rect.Width * (1 - xScale);
				}

				if (aShapeProperties.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5)
				{
					shadowY += rect.Height * (1 - yScale);
				}

				rect.X += shadowX;
				rect.Y += shadowY;

				rect.Width *= xScale;
				rect.Height *= yScale;
				return;
			}

			// Every other shadow type is a plain translation by the offsets, with the size left
			// unchanged.
			rect.X += xOffset / 12700d * zoom;
			rect.Y += yOffset / 12700d * zoom;
		}

		/// <summary>
		/// Draws one shape, and recursively its group children, for the pass described by aContext.
		/// Transforms pushed here are popped in the finally blocks. aOpened is shared across the
		/// recursion, so one clipping scope covers the whole tree in the Exclude pass.
		/// </summary>
		private void DrawShape(IEmbeddedObjects aOwner, int aIndex, TShapeProperties aShapeProp, TXlsCellRange aAnchorCell, TUIRectangle aAnchorRect, FromDouble aContext, TClippingStyle aClippingStyle, TUIRectangle aGroupRect, bool aInGroup, ref bool aOpened, bool aPrintableOnly, bool aRenderHyperLink)
		{
			TUIRectangle bounds = new TUIRectangle(0, 0, 0, 0);
			TUIRectangle boundsOriginal;
			bool hasClient = false;
			double rotateAngle = 0;
			bool hasRotation = false;
			bool hasFlip = false;
			bool printChildren = true;

			// Bounds are computed for the final pass, or for the other passes only when the shadow
			// flag is set; otherwise hasClient stays false and only children are processed.
			if (aContext.IndexSize == TShadowMode.Invariant || (aShapeProp.ShapeOptions != null && aShapeProp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
			{
				GetShapeBounds(aAnchorCell, aAnchorRect, aShapeProp, aGroupRect, aInGroup, out bounds, out rotateAngle, out hasClient, out hasRotation, out hasFlip);
			}

			// This branch only runs in the shadow passes and decides whether this shape paints in
			// the current pass.
			if (hasClient && aContext.IndexSize != TShadowMode.Invariant)
			{
				if (aClippingStyle == TClippingStyle.None)
				{
					// In the clipped pass the rectangle keeps its own position; only the shadow
					// passes are offset.
					RedirectToCall(fPaintZoom, aShapeProp, ref bounds, aContext.IfKeywordRole);
				}

				// When the shadow is marked obscured, the shared context switches mode and the
				// shape is painted in this pass. Otherwise, in the Exclude pass it paints nothing
				// itself and only its children are visited.
				if (aShapeProp.ShapeOptions != null && IsShadowObscured(aShapeProp))
				{
					aContext.IndexSize = TShadowMode.AfterInsertion;
				}
				else
				{
					printChildren = aClippingStyle == TClippingStyle.None;
				}
			}
			// Only the rotation is applied here, with no flips; a group's flips are applied to its
			// children through child 1 below.
			if (hasRotation)
			{
				ApplyRotation(bounds, rotateAngle, false, false);
			}
			// Kept as the text rectangle unless a renderer returns a narrower text area below.
			boundsOriginal = bounds;

			try
			{
				if (hasClient && printChildren)
				{
					// The clipping scope is opened at most once per Logical4 shape, by the first
					// clipped shape in the tree, and Logical4 closes it.
					if (!aOpened && aClippingStyle != TClippingStyle.None)
					{
						aOpened = true;
						fIgr.ToDictionaries();
					}

					// Text-effect shape types draw their text as geometry here; SetFinalize
					// returns early for the same range.
					if (aShapeProp.ShapeType >= TShapeType.PlainText && aShapeProp.ShapeType <= TShapeType.Adjust9Text)
					{
						new Google(fIgr, fWorkbook, aShapeProp, aContext, bounds, fPaintZoom, aClippingStyle).GetLines3();
					}

					// Shapes with SomeField2 set, other than picture frames and host controls, are
					// drawn by DataApiClient, whose result becomes the text rectangle; all other
					// shapes go through the type switch.
					if (aShapeProp.ShapeType != TShapeType.PictureFrame && aShapeProp.ShapeType != TShapeType.HostControl && aShapeProp.SomeField2 != null)
					{
						boundsOriginal = new DataApiClient(fIgr, fWorkbook, aShapeProp, aContext, bounds, fPaintZoom, aClippingStyle).TestInc();
					}
					else
					{
						DrawShapeGeometry(aOwner, aIndex, aShapeProp, aContext, aClippingStyle, aPrintableOnly, ref bounds, ref boundsOriginal);
					}

					// Links are emitted only in the final pass, and only for links that leave the
					// current workbook and have non-empty text.
					if (aRenderHyperLink && aContext.IndexSize == TShadowMode.Invariant && aShapeProp.ShapeOptions != null)
					{
						THyperLink hl = (THyperLink)aShapeProp.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
						if (hl != null)
						{
							// Uses the pre-text bounds under the current transform, so a rotated
							// shape gets the enclosing device rectangle as its clickable area.
							TUIRectangle r = ToDeviceRect(bounds, fIgr);
							if (hl.LinkType != THyperLinkType.CurrentWorkbook && hl.Text != null && hl.Text.Length > 0)
							{
								fIgr.GetStoryboard(r.X, r.Y, r.Width, r.Height, hl.Text, hl.Hint);
							}
						}
					}
				}

				// Child 1 describes the group itself, and the drawable children run from 2 to
				// ChildrenCount.
				if (aShapeProp.ChildrenCount > 0)
				{
					TUIRectangle bounds1;
					bool hasClient1 = false;
					double rotateAngle1 = 0;
					bool hasRotation1 = false;
					bool hasFlip1 = false;
					try
					{
						// When child 1 is a group, its rectangle becomes aGroupRect for all the
						// remaining children, and its rotation and flip are pushed once for all of
						// them.
						if (aShapeProp.ChildrenCount > 1 && aShapeProp.Children(1).ShapeType == TShapeType.Group)
						{
							GetShapeBounds(aAnchorCell, aAnchorRect, aShapeProp.Children(1), aGroupRect, aInGroup, out bounds1, out rotateAngle1, out hasClient1, out hasRotation1, out hasFlip1);
							if (hasRotation1 || hasFlip1)
							{
								ApplyRotation(bounds1, rotateAngle1, aShapeProp.Children(1).FlipH, aShapeProp.Children(1).FlipV);
							}
							aGroupRect = bounds1;
							aInGroup = true;
						}

						// Each child receives the same context, clipping style and aOpened flag,
						// so nested groups follow the same pass rules.
						for (int e = 2; e <= aShapeProp.ChildrenCount; e++)
						{
							TShapeProperties child = aShapeProp.Children(e);
							DrawShape(aOwner, aIndex, child, aAnchorCell, aAnchorRect, aContext, aClippingStyle, aGroupRect, aInGroup, ref aOpened, aPrintableOnly, aRenderHyperLink);
						}
					}
					finally
					{
						// Pops the group transform pushed above even if a child throws.
						if (hasRotation1 || hasFlip1)
						{
							fIgr.ImportLessFile();
						}
					}

				}
				// Text that turns with the shape is drawn before the rotation transform is popped.
				if (hasClient && aContext.IndexSize == TShadowMode.Invariant && aShapeProp.RotateTextWithShape)
				{
					SetFinalize(aShapeProp, boundsOriginal);
				}
			}
			finally
			{
				// Pops the shape's own rotation; it must run after the children and the rotated
				// text so that they inherit it.
				if (hasRotation)
				{
					fIgr.ImportLessFile();
				}
			}

			// Text that does not turn with the shape is drawn after the pop, so it stays upright
			// inside the unrotated text rectangle.
			if (hasClient && aContext.IndexSize == TShadowMode.Invariant && !aShapeProp.RotateTextWithShape) //Rotate manually
			{
				SetFinalize(aShapeProp, boundsOriginal);
			}
		}

		/// <summary>
		/// Reads bit index 0 of the fshadowObscured option, whereas the shadow checks in DrawShape
		/// and AddShadowBounds read bit index 1.
		/// </summary>
		private bool IsShadowObscured(TShapeProperties aShapeProp)
		{
			return aShapeProp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		/// <summary>
		/// Tries the common shapes first and falls back to the second switch, which has a generic
		/// default. aBoundsOriginal receives the text rectangle chosen by the renderer.
		/// </summary>
		private void DrawShapeGeometry(IEmbeddedObjects aOwner, int aIndex, TShapeProperties aShapeProp, FromDouble aContext, TClippingStyle aClippingStyle, bool aPrintableOnly, ref TUIRectangle aCellRect, ref TUIRectangle aBoundsOriginal)
		{
			ConsoleRunner renderer = new ConsoleRunner(fIgr, fWorkbook, aShapeProp, aContext, aCellRect, fPaintZoom, aClippingStyle);

			if (DrawSimpleShape(aOwner, renderer, aIndex, aPrintableOnly, ref aBoundsOriginal))
			{
				return;
			}

			DrawOtherShape(aOwner, renderer, aIndex, aPrintableOnly, ref aBoundsOriginal);
		}




		private bool DrawSimpleShape(IEmbeddedObjects aOwner, ConsoleRunner aRenderer, int aIndex, bool aPrintableOnly, ref TUIRectangle aBounds)
		{
			// Returns false only for types not handled here. Cases that do not assign aBounds
			// leave the caller's text rectangle as the shape bounds.
			switch (aRenderer.WithHeader)
			{
				case TShapeType.PictureFrame:
					aRenderer.RuleForEach(aOwner, aIndex);
					break;
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					aRenderer.ForJob();
					break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					aBounds = aRenderer.AddAction();
					break;
				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					aBounds = aRenderer.IsNewLine();
					break;
				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					aBounds = aRenderer.MediaBubbling2();
					break;
				case TShapeType.RightTriangle:
					aBounds = aRenderer.CreatePanels();
					break;
				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					aBounds = aRenderer.TryReadAnyOf();
					break;
				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					aBounds = aRenderer.TestObjectId();
					break;
				case TShapeType.Parallelogram:
					// Parallelogram and FlowChartInputOutput share a routine and differ only in
					// the constant passed, as do the trapezoid, hexagon and preparation pairs
					// below.
					aBounds = aRenderer.InitRequest(5400);
					break;
				case TShapeType.FlowChartInputOutput:
					aBounds = aRenderer.InitRequest(4320);
					break;
				case TShapeType.Trapezoid:
					aBounds = aRenderer.EndProperty(5400, false);
					break;
				case TShapeType.FlowChartManualOperation:
					aBounds = aRenderer.EndProperty(4320, false);
					break;
				case TShapeType.Octagon:
					aBounds = aRenderer.Simplify();
					break;
				case TShapeType.Hexagon:
					aBounds = aRenderer.ChangeTheme(5400);
					break;
				case TShapeType.FlowChartPreparation:
					aBounds = aRenderer.ChangeTheme(4320);
					break;
				case TShapeType.Pentagon:
					aBounds = aRenderer.TestAsObjectId();
					break;
				case TShapeType.Plus:
					aBounds = aRenderer.CreateViews();
					break;
				case TShapeType.Can:
				case TShapeType.FlowChartMagneticDisk:
					aBounds = aRenderer.AutoScrollTest();
					break;
				case TShapeType.Cube:
					aBounds = aRenderer.GetStore();
					break;
				case TShapeType.Bevel:
					aBounds = aRenderer.TestFileExists();
					break;
				case TShapeType.FoldedCorner:
					aBounds = aRenderer.ReadInterfaces();
					break;
				case TShapeType.SmileyFace:
					aBounds = aRenderer.NextOne();
					break;
				case TShapeType.Donut:
					aBounds = aRenderer.ResolveFile();
					break;
				case TShapeType.NoSmoking:
					aBounds = aRenderer.InternalLog();
					break;
				case TShapeType.Heart:
					aBounds = aRenderer.ParseFontStyle();
					break;
				case TShapeType.LightningBolt:
					aBounds = aRenderer.CtorNullUri();
					break;
				case TShapeType.Sun:
					aBounds = aRenderer.ReadAssembly();
					break;
				case TShapeType.Moon:
					aBounds = aRenderer.InitializeTest();
					break;
				case TShapeType.Arc:
					aBounds = aRenderer.DrawBorder();
					break;
				case TShapeType.BracketPair:
					aBounds = aRenderer.AddAction();
					break;
				case TShapeType.Plaque:
					aBounds = aRenderer.ResolveMember();
					break;
				// Any type not listed falls through to DrawOtherShape.
				default:
					return false;
			}

			return true;
		}


		/// <summary>
		/// Second half of the type dispatch; every type reaches a renderer here, because the
		/// default case draws through GetTypesString.
		/// </summary>
		private void DrawOtherShape(IEmbeddedObjects aOwner, ConsoleRunner aRenderer, int aIndex, bool aPrintableOnly, ref TUIRectangle aBounds)
		{
			switch (aRenderer.WithHeader)
			{
				case TShapeType.WedgeRectCallout:
					aBounds = aRenderer.NumberCast(false);
					break;
				case TShapeType.WedgeRRectCallout:
					aBounds = aRenderer.NumberCast(true);
					break;
				case TShapeType.WedgeEllipseCallout:
					aBounds = aRenderer.IsNewLine();
					break;
				case TShapeType.Arrow:
					aBounds = aRenderer.Dimension(false);
					break;
				case TShapeType.LeftArrow:
					aBounds = aRenderer.Dimension(true);
					break;
				case TShapeType.UpArrow:
					aBounds = aRenderer.GetBuffer(true);
					break;
				case TShapeType.DownArrow:
					aBounds = aRenderer.GetBuffer(false);
					break;
				case TShapeType.LeftRightArrow:
					aBounds = aRenderer.SetNavigator();
					break;
				case TShapeType.UpDownArrow:
					aBounds = aRenderer.CreateClient();
					break;
				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					aBounds = aRenderer.AsEnumerable();
					break;
				case TShapeType.NotchedRightArrow:
					aBounds = aRenderer.TestColumns();
					break;
				case TShapeType.StripedRightArrow:
					aBounds = aRenderer.CreateForLine();
					break;
				case TShapeType.HomePlate:
					aBounds = aRenderer.MakeSafeValue();
					break;
				case TShapeType.Chevron:
					aBounds = aRenderer.ParseAsset();
					break;
				case TShapeType.Seal4:
					// The seal shapes share one routine, which takes two constants per type.
					aBounds = aRenderer.AsyncStep(1, 8000);
					break;
				case TShapeType.Seal8:
					aBounds = aRenderer.AsyncStep(2, 2800);
					break;
				case TShapeType.Seal16:
					aBounds = aRenderer.AsyncStep(4, 2800);
					break;
				case TShapeType.Seal24:
					aBounds = aRenderer.AsyncStep(6, 2800);
					break;
				case TShapeType.Seal32:
					aBounds = aRenderer.AsyncStep(8, 2800);
					break;
				case TShapeType.Star:
					aBounds = aRenderer.ProcessStream();
					break;
				case TShapeType.IrregularSeal1:
					aBounds = aRenderer.AssertType();
					break;
				case TShapeType.IrregularSeal2:
					aBounds = aRenderer.SizeAllocate();
					break;
				case TShapeType.FlowChartTerminator:
					aBounds = aRenderer.AddFile();
					break;
				case TShapeType.FlowChartManualInput:
					aBounds = aRenderer.IsAliasUsed();
					break;
				case TShapeType.FlowChartPunchedCard:
					aBounds = aRenderer.TestOr();
					break;
				case TShapeType.FlowChartSummingJunction:
					aBounds = aRenderer.CommitMany();
					break;
				case TShapeType.FlowChartOr:
					aBounds = aRenderer.ToRgbColor();
					break;
				case TShapeType.FlowChartCollate:
					aBounds = aRenderer.ShiftLeftTest();
					break;
				case TShapeType.FlowChartSort:
					aBounds = aRenderer.LogProc();
					break;
				case TShapeType.FlowChartMerge:
					aBounds = aRenderer.SetField();
					break;
				case TShapeType.FlowChartOnlineStorage:
					aBounds = aRenderer.EnsurePositive();
					break;
				case TShapeType.FlowChartDelay:
					aBounds = aRenderer.InvokeCommand();
					break;
				case TShapeType.FlowChartOffpageConnector:
					aBounds = aRenderer.ContainsAny();
					break;
				case TShapeType.FlowChartDisplay:
					aBounds = aRenderer.CreateChildEnv();
					break;
				case TShapeType.FlowChartPredefinedProcess:
					aBounds = aRenderer.IsBaseEvent();
					break;
				case TShapeType.FlowChartInternalStorage:
					aBounds = aRenderer.GetAbstract();
					break;
				case TShapeType.HostControl:
					// Host controls dispatch again, on the object type rather than the shape type.
					aBounds = DrawHostControl(aOwner, aRenderer, aIndex, fWatcher, aPrintableOnly);
					break;
				default:
					aBounds = aRenderer.GetTypesString();
					break;
			}
		}

		/// <summary>
		/// Draws an embedded control or chart and returns the rectangle used afterwards for its
		/// text. Every case except GroupBox and Chart first calls RuleForEach with the owner and
		/// index.
		/// </summary>
		private TUIRectangle DrawHostControl(IEmbeddedObjects aOwner, ConsoleRunner aRenderer, int aIndex, Watcher aWatcher, bool aPrintableOnly)
		{
			switch (aRenderer.BReserved.ObjectType)
			{
				case TObjectType.Chart:
					Equality2(new ScopeDocument(aRenderer), aIndex, aWatcher, aPrintableOnly);
					return aRenderer.GetPointer;

				case TObjectType.CheckBox:
					aRenderer.RuleForEach(aOwner, aIndex);
					return aRenderer.IsFull(aIndex);

				case TObjectType.OptionButton:
					aRenderer.RuleForEach(aOwner, aIndex);
					return aRenderer.InvokeCancel(aIndex);

				// Group boxes skip the RuleForEach call that the other controls make.
				case TObjectType.GroupBox:
					return aRenderer.TestPull(aIndex);

				case TObjectType.Button:
					aRenderer.RuleForEach(aOwner, aIndex);
					return aRenderer.Delete1();

				case TObjectType.ComboBox:
					aRenderer.RuleForEach(aOwner, aIndex);
					return aRenderer.ThenHasOne(aIndex, fWatcher, fDesignMode, fLowLevelGr);

				case TObjectType.ListBox:
					aRenderer.RuleForEach(aOwner, aIndex);
					return aRenderer.PageEvery(aIndex, fWatcher, fDesignMode, fLowLevelGr);

				case TObjectType.Spinner:
					aRenderer.RuleForEach(aOwner, aIndex);
					return aRenderer.AboutClicked(aIndex, fWatcher, fDesignMode, fLowLevelGr);

				case TObjectType.ScrollBar:
					aRenderer.RuleForEach(aOwner, aIndex);
					return aRenderer.GetClient(aIndex, fWatcher, fDesignMode, fLowLevelGr);

				default:
					aRenderer.RuleForEach(aOwner, aIndex);
					return aRenderer.GetPointer;
			}
		}


		/// <summary>
		/// Renders the objects that sit inside an embedded chart by feeding them back through
		/// Logical4, with the chart as owner. It returns early when the chart is missing or has no
		/// series.
		/// </summary>
		public void Equality2(ScopeDocument CanPage, int SharedSet, Watcher EnableSsl, bool AnIEnumerable)
		{
			ExcelChart Chart = CanPage.NextStepId.GetChart(SharedSet, CanPage.BReserved.ObjectPathAbsolute);
			// A chart without series is skipped entirely, including any objects placed on it.
			if (Chart == null || Chart.SeriesCount == 0)
			{
				return;
			}
			CanPage.TestIsNumber(Chart, EnableSsl);

			MethodSymbols ShapesArray = new MethodSymbols();

			// Chart objects are numbered from 1, and OperationState records each number for
			// Logical4 to pass on as the shape index.
			for (int i = 1; i <= Chart.ObjectCount; i++)
			{
				TShapeProperties sp = Chart.GetObjectProperties(i, true);
				sp.OperationState = i;
				ShapesArray.IsSassOrScss(sp);
			}

			if (ShapesArray.SubString > 0)
			{
				// The dummy single-cell range and the chart's rectangle serve as the anchor for
				// these objects; the hide flags and aPrintableOnly rules apply again.
				Logical4(Chart, ShapesArray, new TXlsCellRange(1, 1, 1, 1), CanPage.GetPointer, AnIEnumerable);
			}
		}

		/// <summary>
		/// Lays out a shape's text inside cellRect less its margins, with alignment, rotation and
		/// font taken from the shape. The drawing is wrapped in a ToDictionaries/FindAndRemove pair
		/// and a VerifyProtocol/DoEmit pair.
		/// </summary>
		internal void SetFinalize(TShapeProperties sp, TUIRectangle cellRect)
		{
			if (sp.Text == null || sp.Text.Length == 0)
			{
				return;
			}
			// Text-effect shapes already drew their text in DrawShape.
			if (sp.ShapeType >= TShapeType.PlainText && sp.ShapeType <= TShapeType.Adjust9Text)
			{
				return; //By definition of TextBoxText
			}


			fIgr.ToDictionaries();
			try
			{
				// Margins are stored in EMU. The defaults are 91440 / 12700 = 7.2 points for left
				// and right and 45720 / 12700 = 3.6 points for top and bottom.
				double leftMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700d;
				double rightMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700d;
				double topMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700d;
				double bottomMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700d;

				// Fitting text to the shape replaces all four margins with fixed values: 8.64
				// points left, 5.04 top, and none on the right or bottom.
				if (sp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					leftMargin = (0.1d + 0.02d) * 72; //values from excel.
					rightMargin = 0;
					topMargin = (0.05d + 0.02d) * 72; //values from excel.
					bottomMargin = 0;
				}

				// Large margins can make the width or height negative; the values are passed on
				// without a check.
				TUIRectangle r = new TUIRectangle(cellRect.Left + leftMargin, cellRect.Top + topMargin, cellRect.Width - leftMargin - rightMargin, cellRect.Height - topMargin - bottomMargin);

				bool wrapText = true;
				THFlxAlignment hAlign = THFlxAlignment.left;
				TVFlxAlignment vAlign = TVFlxAlignment.top;
				StubNode opt = StubNode.InSendBytes;

				ScanMode textFlowRot = ScanMode.Exists;

				// Bits 4 to 6 of TextFlags choose the vertical alignment and flow. For example,
				// 0x26 gives (0x20 >> 4) = 2, which is centre.
				switch ((sp.TextFlags & 0x70) >> 4)
				{
					case 0x02:
						textFlowRot = ScanMode.InvocableOnly;
						vAlign = TVFlxAlignment.center;
						break;
					case 0x03:
						textFlowRot = ScanMode.ReadAsInt32;
						vAlign = TVFlxAlignment.bottom;
						break;
					case 0x04:
						textFlowRot = ScanMode.Exists;
						vAlign = TVFlxAlignment.justify;
						break;
					default:
						break;
				}


				// Bits 1 to 3 choose the horizontal alignment. For 0x26, (0x06 >> 1) = 3 gives
				// right; any value not listed keeps left.
				switch ((sp.TextFlags & 0xe) >> 1)
				{
					case 0x02:
						opt = StubNode.EntityId;
						hAlign = THFlxAlignment.center;
						break;
					case 0x03:
						opt = StubNode.MethodDefOrRef;
						hAlign = THFlxAlignment.right;
						break;
					case 0x04:
						opt = StubNode.InSendBytes;
						hAlign = THFlxAlignment.justify;
						break;
					default:
						break;
				}

				double angle = 0;
				bool rotateText = false;
				// Value 1 turns the text with the shape, 2 and 3 fix it at 90 or -90 degrees, and
				// anything else leaves it horizontal.
				switch (sp.TextRotation)
				{
					case 1:
						rotateText = true;
						break;
					case 2:
						angle = 90;
						break;
					case 3:
						angle = -90;
						break;
					default:
						break;
				}


				// Black text and an Arial font are used unless a theme font below overrides them.
				TUIColor color = FlexCel.Core.Colors.Black;


				TFlxFont font = new TFlxFont();
				font.Name = "Arial";
				font.Size20 = 200;

				// The theme colour replaces black only when the scheme resolves to a major or
				// minor font.
				if (sp.ShapeThemeFont != null)
				{
					TThemeFontScheme fs = fWorkbook.GetThemeNoClone().Elements.FontScheme;
					TThemeFont tf = null;

					switch (sp.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							tf = null;
							break;
						case TFontScheme.Minor:
							tf = fs.MinorFont;
							break;
						case TFontScheme.Major:
							tf = fs.MajorFont;
							break;
					}
					if (tf != null)
					{
						font.Name = tf.Latin.TypefaceName(fWorkbook);
						color = sp.ShapeThemeFont.ThemeColor.ToColor(fWorkbook);
					}
				}


				BsonArray Style = new BsonArray(TFlxFontStyles.None);
				fIgr.VerifyProtocol(RecordedEvent.ScriptContent, null);
				// Tabs are expanded before layout.
				NumberExpr textValue = new NumberExpr(MakeUrl(sp.TextAsRichString(fWorkbook)), TFlxReadingOrder.Context);
				// All layout and painting of the text happens in this call; r and cellRect are
				// passed by reference and may be adjusted by it.
				NoopPublisher.BuildUp(fWorkbook, fIgr, fWatcher, fPaintZoom, fDesignMode, fLowLevelGr, -1, -1, ref r, ref cellRect, null, true, false, 0, wrapText, false, hAlign, vAlign, angle, rotateText, font, ref color, ref Style, ref opt, textFlowRot, 0, textValue, false, true, 0, null, false, false);

				fIgr.DoEmit();
			}
			finally
			{
				// Releases the scope opened by ToDictionaries even if layout throws.
				fIgr.FindAndRemove();
			}
		}

		/// <summary>
		/// Replaces every tab with eight spaces.
		/// </summary>
		internal static TRichString MakeUrl(TRichString Expand)
		{
			return Expand.Replace("\t", "        ");
		}

		/// <summary>
		/// Renders one shape into a new image sized to hold its rotated and shadowed bounds. It
		/// returns null for comments, for shapes without an anchor, when the size cannot be
		/// computed, or when ProfileName is false. The out values are filled as soon as the size is
		/// known, so a call with ProfileName false only measures.
		/// </summary>
		public static TUIImage TestFindById(ExcelFile UserValidator, double ExitKind, TUISmoothingMode MainWindowBusy, bool NoElement, TUIInterpolationMode SomeSource, int RotationY, TShapeProperties Placement, bool ProfileName, TUIColor HasEquals, double TriggerKey, out TPointF Combinator, out TUIRectangle Indexes, out TUISize Criteria)
		{
			TShapeProperties sp = Placement;
			Combinator = TPointF.Empty;
			Indexes = TUIRectangle.Empty;
			Criteria = TUISize.Empty;
			if (sp.ObjectType == TObjectType.Comment) return null;
			// A path ending in a zero segment is resolved to its parent object.
			if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith("\\0"))
			{
				sp = UserValidator.GetObjectProperties(-1, sp.ObjectPathAbsolute.Substring(0, sp.ObjectPathAbsolute.Length - 2), true); //Clicking on the control itself
			}

			TClientAnchor aAnchor = sp.NestedAnchor;
			// Only shapes with an anchor can be sized.
			if (aAnchor == null) return null;

			MethodSymbols ShapesArray = new MethodSymbols();
			// The single-entry list carries RotationY as the object index used by the shape
			// renderers.
			sp.OperationState = RotationY;
			ShapesArray.IsSassOrScss(sp);

			double w, h;
			int m, n;
			double renderDx, renderDy;
			TUIRectangle aRectangle;
			// ExitKind is used as the resolution in dots per inch and TriggerKey as the zoom.
			if (!CalcImageBounds(UserValidator, ExitKind, TriggerKey, sp, ref Combinator, ref Indexes, ref Criteria, aAnchor, out w, out h, out aRectangle, out m, out n, out renderDx, out renderDy))
			{
				return null;
			}

			// The out parameters already hold the origin, the rectangle and the pixel size at this
			// point.
			if (!ProfileName)
			{
				return null;
			}

			// The image is m by n pixels, as computed in CalcImageBounds.
			using (OAuthElement image = OAuthElement.BitwiseAnd(ExitKind, MainWindowBusy, NoElement, SomeSource, HasEquals, m, n))
			{
				using (Watcher watcher = new Watcher())
				{
					LocalBinding igr = image.AnyVerb();
					// Paired with GetLastEpoch in the finally block, so the target is closed even
					// if drawing throws.
					igr.ToSteps();
					try
					{
						BsonConstants mapper = new BsonConstants(new TUIRectangle(renderDx, renderDy, w, h), TriggerKey);
						ClassD renderer = new ClassD(UserValidator, igr, watcher, TriggerKey, THidePrintObjects.None, false, mapper);

						renderer.Logical4(UserValidator, ShapesArray, TXlsCellRange.FullRange(), aRectangle, true);
					}
					finally
					{
						igr.GetLastEpoch();
					}
				}

				// The result is taken after the drawing target has been closed.
				return image.EvaluateAll();
			}
		}

		/// <summary>
		/// Computes the canvas for one shape. Size in points comes from the anchor, scaled by any
		/// group nesting and zoom; rotation and shadow extents are then added, and the result is
		/// rounded up to whole pixels at aDpi. It returns false for broken group paths, negative
		/// sizes or a size of zero.
		/// </summary>
		private static bool CalcImageBounds(ExcelFile aWorkbook, double aDpi, double aZoom, TShapeProperties aShapeProps, ref TPointF aOrigin, ref TUIRectangle aImageRect, ref TUISize aImageSize, TClientAnchor aShapeAnchor, out double aWidth, out double aHeight, out TUIRectangle aBounds, out int aWidthPx, out int aHeightPx, out double aDx, out double aDy)
		{
			aBounds = TUIRectangle.Empty;
			aWidthPx = 0;
			aHeightPx = 0;
			aDx = 0;
			aDy = 0;
			// Derived as in GetShapeBounds: a single flip reverses the sense of the rotation.
			double aRotateAngle = 0;
			if (aShapeProps.ShapeOptions != null)
			{
				aRotateAngle = aShapeProps.ShapeOptions.As1616(TShapeOption.Rotation, 0);

				if (aShapeProps.FlipH ^ aShapeProps.FlipV) //xor
				{
					aRotateAngle = -aRotateAngle; //In the inverse case, we need to spin it in the opposite way ;)
				}
			}

			aWidth = 0;
			aHeight = 0;
			TClientAnchor aAnchor = aShapeAnchor;
			TUISize groupScale = new TUISize(1, 1);

			string fullName = aShapeProps.ObjectPathAbsolute;
			// A shape inside a group is measured through its top-level anchor, scaled by each
			// child anchor's span.
			if (aAnchor.ChildAnchor != null || IsNestedPath(fullName))
			{
				if (!GetGroupAnchor(aWorkbook, fullName, ref aAnchor, ref groupScale))
				{
					return false;
				}
			}

			// Fills height and width in points, before group scaling and zoom.
			aAnchor.CalcImageCoordsInPoints(ref aHeight, ref aWidth, aWorkbook);
			aHeight = aHeight * groupScale.Height;
			aWidth = aWidth * groupScale.Width;

			// A negative width or height rejects the shape.
			if (aWidth < 0 || aHeight < 0)
			{
				return false;
			}

			// A zero-by-zero shape is rejected, while a zero-width line with some height is still
			// drawn.
			if (aWidth == 0 && aHeight == 0)
			{
				return false;
			}

			// The rectangle is zoomed here, whereas aWidth and aHeight stay unzoomed for the
			// offsets below.
			aImageRect = new TUIRectangle(0, 0, aWidth * aZoom, aHeight * aZoom);
			// portrait records whether width and height were swapped for a near-vertical rotation.
			bool portrait = SwapRotatedBounds(ref aImageRect, aRotateAngle);

			// The bounds can start at a negative position when a rotation or shadow extends past
			// the top-left corner.
			aBounds = CalcShapeBounds(aImageRect.Height, aImageRect.Width, aShapeProps, aRotateAngle);

			// Rounded up, plus one spare pixel. For example, a width of 100 points at 96 dpi gives
			// ceil(133.33) + 1 = 135 pixels.
			aWidthPx = (int)Math.Ceiling(aBounds.Width * aDpi / 72) + 1;
			aHeightPx = (int)Math.Ceiling(aBounds.Height * aDpi / 72) + 1;
			aImageSize = new TUISize(aWidthPx, aHeightPx);

			// Converted back to points from whole pixels: 135 * 72 / 96 = 101.25 points, which is
			// a little larger than the shape.
			aImageRect = new TUIRectangle(aBounds.Left, aBounds.Top, aWidthPx * 72 / aDpi, aHeightPx * 72 / aDpi);

			// Shifts drawing so the bounds begin at zero; when swapped, it adds half the
			// difference between the unswapped height and width to recentre the shape.
			aDx = portrait ? (aHeight - aWidth) / 2 - aBounds.X : -aBounds.X;
			aDy = portrait ? -(aHeight - aWidth) / 2 - aBounds.Y : -aBounds.Y;
			// The origin is the anchor's top-left offset in points, moved by the same shift, so
			// callers can place the image over the sheet.
			aOrigin = new TPointF(aAnchor.Dx1Points(aWorkbook) - aDx, aAnchor.Dy1Points(aWorkbook) - aDy);

			return true;
		}

		/// <summary>
		/// True when the path contains a separator after its first character. For example, "\3\1"
		/// is nested, while "\3" and an empty path are not.
		/// </summary>
		private static bool IsNestedPath(string aPath)
		{
			if (string.IsNullOrEmpty(aPath)) return false;
			// The leading character is skipped, so only a separator after it counts.
			return aPath.Substring(1).Contains("\\");
		}

		/// <summary>
		/// Walks a path such as "\5\2", where the first segment is the top-level object and each
		/// later segment is a zero-based child index. It returns that object's anchor together with
		/// the product of the child anchor spans. It returns false for any malformed segment,
		/// out-of-range index, missing child anchor or negative span.
		/// </summary>
		private static bool GetGroupAnchor(ExcelFile aWorkbook, string aPath, ref TClientAnchor aAnchor, ref TUISize aScale)
		{
			string token = aPath;
			// Paths must start with the separator.
			if (!token.StartsWith("\\"))
			{
				return false;
			}
			token = token.Substring(1);
			// The first segment runs up to the next separator, or to the end when there is none.
			int index2 = token.IndexOf("\\");
			if (index2 < 0)
			{
				index2 = token.Length;
			}
			if (index2 <= 0)
			{
				return false;
			}

			token = token.Substring(0, index2);
			int shapeInx;
			if (!int.TryParse(token, out shapeInx))
			{
				return false;
			}

			// aAnchor becomes the top-level anchor; the nesting below only changes aScale.
			TShapeProperties shape = aWorkbook.GetObjectProperties(shapeInx, true);
			aAnchor = shape.NestedAnchor;

			// Moves index2 onto the separator before the next segment. For "\5\2", index2 goes
			// from 1 within the token to 2 in the full path.
			index2++;
			int nextIndex;
			for (; index2 + 1 < aPath.Length; index2 = nextIndex)
			{
				// For "\5\2" the next separator is missing, so the segment runs to the end and
				// reads "2".
				nextIndex = aPath.IndexOf("\\", index2 + 1);

				if (nextIndex < 0)
				{
					nextIndex = aPath.Length;
				}

				int childIndex;
				if (!int.TryParse(aPath.Substring(index2 + 1, nextIndex - index2 - 1), out childIndex))
				{
					return false;
				}

				// Index 2 is valid only when ChildrenCount is at least 3.
				if (childIndex < 0 || childIndex >= shape.ChildrenCount)
				{
					return false;
				}

				// Children are indexed from 1, so child index 2 maps to Children(3).
				shape = shape.Children(childIndex + 1);

				if (shape.NestedAnchor == null || shape.NestedAnchor.ChildAnchor == null)
				{
					return false;
				}

				TChildAnchor childAnchor = shape.NestedAnchor.ChildAnchor;
				// The scale is multiplied by the child's horizontal span at each level, and
				// likewise vertically below.
				aScale.Width *= childAnchor.Dx2 - childAnchor.Dx1;
				if (aScale.Width < 0)
				{
					return false;
				}

				aScale.Height *= childAnchor.Dy2 - childAnchor.Dy1;
				if (aScale.Height < 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the union of the rotated shape and its rotated shadows, for a shape placed at
		/// the origin.
		/// </summary>
		private static TUIRectangle CalcShapeBounds(double aHeight, double aWidth, TShapeProperties aShapeProps, double aRotateAngle)
		{
			TUIRectangle rc = new TUIRectangle(0, 0, aWidth, aHeight);

			TUIRectangle result = rc;

			AddShadowBounds(aShapeProps, rc, ref result, aRotateAngle);

			return result;
		}

		/// <summary>
		/// Grows aResult to cover the rotated shape and each shadow, which is offset at zoom 1 and
		/// rotated about its own centre.
		/// </summary>
		private static void AddShadowBounds(TShapeProperties aShapeProps, TUIRectangle aRect, ref TUIRectangle aResult, double aRotateAngle)
		{
			// The shape itself is rotated about its own centre first.
			RotateBounds(aShapeProps, aResult, ref aResult, aRotateAngle);

			//Control for shadow rects

			if (aShapeProps.ShapeOptions != null && aShapeProps.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
			{
				// One shadow by default, two for the double-shadow types, matching the passes in
				// Logical4.
				int loop = 1;
				MyEnumerator TypeOfShadow = MyEnumerator.VerifyMD5;
				if (aShapeProps.ShapeOptions != null)
				{
					TypeOfShadow = (MyEnumerator)(int)aShapeProps.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
				}
				if (TypeOfShadow == MyEnumerator.VnodeState || TypeOfShadow == MyEnumerator.IsSending)
				{
					loop = 2;
				}

				for (int i = 0; i < loop; i++)
				{
					TUIRectangle rect2 = aRect;
					// Rect2 starts from the unrotated shape each pass; shadows are numbered 1 and
					// 2, as in the drawing path, so the second shadow uses its own offset.
					RedirectToCall(1d, aShapeProps, ref rect2, i + 1);
					// Scaling or negative offsets may flip the rectangle, so it is normalised
					// before rotating and joining.
					rect2.MakePositive();
					RotateBounds(aShapeProps, rect2, ref rect2, aRotateAngle);
					// The result only ever grows, so the canvas covers the shape and every shadow.
					aResult = TUIRectangle.Union(rect2, aResult);
				}
			}
		}

		/// <summary>
		/// Rotates only the X coordinate about aCenter, with the Y axis pointing down; RotateBounds
		/// needs only one coordinate from each corner.
		/// </summary>
		private static void RotateX(TPointF aCenter, double aSin, double aCos, ref TPointF aPoint)
		{
			aPoint.X = aCenter.X + (aPoint.X - aCenter.X) * aCos - ((aCenter.Y - aPoint.Y) * aSin);
		}

		/// <summary>
		/// The Y counterpart of RotateX, with the same downward Y axis.
		/// </summary>
		private static void RotateY(TPointF aCenter, double aSin, double aCos, ref TPointF aPoint)
		{
			aPoint.Y = aCenter.Y - ((aPoint.X - aCenter.X) * aSin + (aCenter.Y - aPoint.Y) * aCos);
		}


		/// <summary>
		/// Rotates aRect about the centre of aCenterRect and returns the axis-aligned box of the
		/// result. Only two corners are needed for the X range and two for the Y range. For
		/// example, 100 by 40 at the origin turned by 90 degrees gives L30, T-30, R70, B70.
		/// </summary>
		private static void RotateBounds(TShapeProperties aShapeProps, TUIRectangle aCenterRect, ref TUIRectangle aRect, double aRotateAngle)
		{
			if (aRotateAngle == 0)
			{
				return;
			}

			double angle = -aRotateAngle;

			// The negated angle is normalised to [0,360); for a rotation of 90 it becomes 270.
			for (; angle < 0; angle += 360) ;
			angle %= 360;


			// Picks which corner pairs land on the extremes; exactly 180 and 270 fall in the
			// non-vertical case.
			bool vertical = angle < 90 || (angle > 180 && angle < 270);

			TPointF pxRB = new TPointF(aRect.Right, aRect.Bottom);
			TPointF pxLT = new TPointF(aRect.Left, aRect.Top);

			TPointF pxRT = new TPointF(aRect.Right, aRect.Top);
			TPointF pxLB = new TPointF(aRect.Left, aRect.Bottom);

			// Outside those ranges the corners are exchanged, so the points rotated for X and for
			// Y are still the ones that reach the extremes.
			if (!vertical)
			{
				TPointF temp = pxRB;
				pxRB = pxRT;
				pxRT = temp;

				TPointF extremeBounds = pxLT;
				pxLT = pxLB;
				pxLB = extremeBounds;
			}

			// The centre comes from aCenterRect, which callers pass as the same rectangle, so the
			// shape turns about its own centre.
			TPointF centerPt = new TPointF((aCenterRect.Left + aCenterRect.Right) / 2, (aCenterRect.Top + aCenterRect.Bottom) / 2);

			double curAngle = angle * Math.PI / 180;
			double cosT = Math.Cos(curAngle);
			double sinT = Math.Sin(curAngle);

			// In the 270-degree example, RB and LT give X values 70 and 30, and RT and LB give Y
			// values 70 and -30.
			RotateX(centerPt, sinT, cosT, ref pxRB);
			RotateX(centerPt, sinT, cosT, ref pxLT);

			RotateY(centerPt, sinT, cosT, ref pxRT);
			RotateY(centerPt, sinT, cosT, ref pxLB);

			aRect = TUIRectangle.FromLTRB(Math.Min(pxRB.X, pxLT.X), Math.Min(pxRT.Y, pxLB.Y), Math.Max(pxRB.X, pxLT.X), Math.Max(pxRT.Y, pxLB.Y));
		}

		/// <summary>
		/// Exports one shape as SVG, sized at a fixed 90 dpi, and returns the markup. It returns
		/// null for comments, shapes without an anchor, or a size that cannot be computed. When
		/// aStream is given, the output goes there and the returned string is empty.
		/// </summary>
		internal static string Positive(Stream aStream, ExcelFile aWorkbook, int aObjectIndex, TShapeProperties aShapeProps, TUIColor aBackground, double aZoom, TSVGExportType aExportType, string aIdPrefix, string aTitle, string aDescription, IEnumerable<TSVGAttribute> aAttributes, Encoding aEncoding, out TPointF aOrigin, out TUIRectangle aImageRect)
		{
			aOrigin = TPointF.Empty;
			aImageRect = TUIRectangle.Empty;
			TUISize imageSize = TUISize.Empty;
			if (aShapeProps.ObjectType == TObjectType.Comment)
			{
				return null;
			}

			TClientAnchor aAnchor = aShapeProps.NestedAnchor;
			if (aAnchor == null)
			{
				return null;
			}

			MethodSymbols ShapesArray = new MethodSymbols();
			aShapeProps.OperationState = aObjectIndex;
			ShapesArray.IsSassOrScss(aShapeProps);

			double w, h;
			int m, n;
			double renderDx, renderDy;
			TUIRectangle aRectangle;
			// The pixel counts are not used here; the SVG size is set from the width and height in
			// points.
			if (!CalcImageBounds(aWorkbook, 90.0D, aZoom, aShapeProps, ref aOrigin, ref aImageRect, ref imageSize, aAnchor, out w, out h, out aRectangle, out m, out n, out renderDx, out renderDy))
			{
				return null;
			}

			StringBuilder result = new StringBuilder();

			var xws = new XmlWriterSettings();

			if (aEncoding != null)
				xws.Encoding = aEncoding;

			// The writer's own declaration is turned off in every case; a full document gets an
			// explicit one below instead.
			xws.OmitXmlDeclaration = aExportType != TSVGExportType.Document;

			// Output goes to the stream when one is given, otherwise to the StringBuilder returned
			// at the end.
			XmlWriter Writer = aStream == null ? XmlWriter.Create(result, xws) : XmlWriter.Create(aStream, xws);
			try
			{
				using (Watcher watcher = new Watcher())
				{
					if (aExportType == TSVGExportType.Document)
					{
						// The declared encoding follows aEncoding and falls back to UTF-8.
						string enc = aEncoding == null ? Encoding.UTF8.WebName : aEncoding.WebName;
						Writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + enc + "\" standalone = \"no\"");
					}

					// aIdPrefix is handed to the SVG target for the identifiers it writes.
					var svg = new Shortie(Writer, aIdPrefix, false);
					svg.GetBehaviors(aTitle, aDescription, new TUISize(w, h), aAttributes);
					// Paired with GetLastEpoch in the inner finally, so the target is closed even
					// if drawing throws.
					svg.ToSteps();
					try
					{
						BsonConstants mapper = new BsonConstants(new TUIRectangle(renderDx, renderDy, w, h), aZoom);
						ClassD renderer = new ClassD(aWorkbook, svg, watcher, aZoom, THidePrintObjects.None, false, mapper);

						renderer.Logical4(aWorkbook, ShapesArray, TXlsCellRange.FullRange(), aRectangle, true);
					}
					finally
					{
						svg.GetLastEpoch();
					}
					// Must come after GetLastEpoch and before the document is ended.
					svg.FlushLog(); //Write last item on the stream.
					Writer.WriteEndDocument();
				}
			}
			finally
			{
				Writer.Close();
			}

			// Empty when the output went to aStream.
			return result.ToString();
		}
	}
}
