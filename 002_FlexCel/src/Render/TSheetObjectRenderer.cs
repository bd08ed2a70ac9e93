/*
 * Draws a sheet's or chart's drawing objects (pictures, autoshapes, form controls, comments and
 * charts) onto an IFlxGraphics canvas, and renders a single object to a bitmap or an SVG document.
 * DrawObjects walks a shape list and calls DrawShape several times for each drawable shape,
 * sharing one TShadowPass between the calls. The first call uses Exclude clipping, then come one
 * or two shadow calls, and a last call in Mode 0 draws the shape itself with its text and
 * hyperlinks. DrawShape finds the shape's rectangle from its anchor, rotation and flips, sets the
 * canvas transform, dispatches by shape or object type, and recurses into group children, whose
 * rectangles are mapped through the group's frame. RenderObjectToImage and RenderObjectToSvg size
 * their output with CalcImageSize so rotation and shadows fit, then call DrawObjects once in
 * non-printing and once in printing mode.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

using FlexCel.Core;
namespace FlexCel.Render
{
    /// <summary>
    /// Holds one canvas and its drawing settings. The same instance is used again for the nested
    /// shape lists of charts, because DrawChartObjects calls back into DrawObjects.
    /// </summary>
    internal class TSheetObjectRenderer
    {
		#region Variables
		#pragma warning disable 219

		/// <summary>
		/// Workbook whose options govern drawing: hidden objects, comment printing, black and
		/// white, and theme fonts. It also resolves hyperlinks and shape text.
		/// </summary>
		[Borrower]
		private readonly ExcelFile Xls;
		/// <summary>
		/// Target of all drawing. The SaveState/RestoreState and SaveTransform/ResetTransform calls
		/// made in this class must stay paired on it.
		/// </summary>
		private readonly IFlxGraphics Canvas;
		[Borrower]
		private readonly InputModel Model;
		/// <summary>
		/// Scale from points to canvas units: offsets stored in EMUs are divided by 12700 to get
		/// points and then multiplied by this value.
		/// </summary>
		private readonly double Resolution;
		/// <summary>
		/// Checked in DrawObjects, where the Images flag skips every shape, and before the last
		/// pass, where the Hyperlynks flag suppresses links.
		/// </summary>
		private readonly THidePrintObjects HiddenObjects;
		private readonly bool Preview;
		private readonly bool ExcelPrinting;
		private readonly bool BlackAndWhite;
		/// <summary>
		/// Maps anchors and cell positions to canvas rectangles and points. The standalone image
		/// and SVG renders pass a NodeEndPoints here.
		/// </summary>
		private readonly IObjectPositionProvider PositionProvider;
		/// <summary>
		/// Handed to every TShapeRenderer built in DrawShapeBody, whatever clip box was passed to
		/// DrawObjects.
		/// </summary>
		private readonly TUIRectangle ClipBox;
		/// <summary>
		/// Comment text with its row and column, keyed by comment object id. GetCommentText and
		/// AddCommentPointer read it.
		/// </summary>
		private readonly Dictionary<int, NamedNode> Comments;

        internal TSheetObjectRenderer(ExcelFile xls, IFlxGraphics canvas, InputModel model, double resolution, THidePrintObjects hideShapes, bool preview, bool excelPrinting, IObjectPositionProvider pos, TUIRectangle clipBox, Dictionary<int, NamedNode> comments)
		{
			Xls = xls;
			Canvas = canvas;
            Model = model;
			Resolution = resolution;
			HiddenObjects = hideShapes;
			Preview = preview;
			ExcelPrinting = excelPrinting;
			// Black-and-white output is a workbook setting, so it is read once here rather than
			// passed in.
			BlackAndWhite = xls.PrintBlackAndWhite;
			PositionProvider = pos;
			ClipBox = clipBox;
			// A null dictionary makes the renderer scan the workbook's printed comments itself. A
			// caller can pass a dictionary it already filled.
			if (comments == null)
			{
				this.Comments = new Dictionary<int, NamedNode>();
				CollectPrintedComments(xls, this.Comments);
			}
			else
				this.Comments = comments;
		}

		#endregion
		
		#region Shapes
		#region Actions

		/// <summary>
		/// Turns an unrotated rectangle into its bounds for an angle in degrees, in quarter-turn
		/// steps only. Angles nearest 90 or 270 swap width and height around the same centre and
		/// return true; other angles leave the rectangle as it is and return false. Example:
		/// (0,0,100,40) at 90 degrees has centre (50,20) and becomes X 30, Y -30, Width 40, Height
		/// 100.
		/// </summary>
		private static bool RotateBounds(ref TUIRectangle r, double rot)
		{
			// Raises negative angles into range before the modulo, because % on a negative double
			// stays negative. Example: -30 becomes 330, and -400 becomes 320.
			for (;rot < 0; rot += 360);
			rot %= 360;

			// The two bands are [45,135) and [225,315): angles closer to a quarter or
			// three-quarter turn than to level.
			if ((rot >= 45 && rot < 90 + 45) || (rot >= 180 + 45 && rot < 270 + 45))
			{
				double midx = r.X + r.Width / 2;
				double midy = r.Y + r.Height / 2;

				double w = r.Width / 2;
				double h = r.Height / 2;

				r.X = midx - h;
				r.Y = midy - w;
				double temp = r.Width;
				r.Width = r.Height;
				r.Height = temp;
				
				return true;
			}
			
			return false;
		}
	
        /// <summary>
        /// Gives the canvas rectangle of a top-level or chart-embedded shape, after child-anchor
        /// mapping and the quarter-turn swap. It returns false with an empty rectangle when a sheet
        /// shape lies wholly outside the cell range being drawn, and the caller then leaves the
        /// shape out.
        /// </summary>
        private bool CalcShapeRect(TClientAnchor clientAnchor, TChildAnchor childAnchor, TXlsCellRange iRange, TUIRectangle clipBox, double rot, out TUIRectangle r)
        {
            r = TUIRectangle.Empty;

            TClientAnchor a = clientAnchor;

            // Chart coordinates are fractions of the chart area. Child anchors give them directly,
            // and client anchors give them in units of 1/4000. Example: a clipBox width of 400 and
            // Col1 of 1000 put the left edge 100 units right of clipBox.Left.
            if (a.ChartCoords)
            {
                if (childAnchor != null)
                    r = TUIRectangle.FromLTRB(clipBox.Left + clipBox.Width * childAnchor.Dx1, clipBox.Top + clipBox.Height * childAnchor.Dy1, clipBox.Left + clipBox.Width * childAnchor.Dx2, clipBox.Top + clipBox.Height * childAnchor.Dy2);
                else
                    r = TUIRectangle.FromLTRB(clipBox.Left + clipBox.Width * a.Col1 / 4000.0, clipBox.Top + clipBox.Height * a.Row1 / 4000.0, clipBox.Left + clipBox.Width * a.Col2 / 4000.0, clipBox.Top + clipBox.Height * a.Row2 / 4000.0);

            }
            else
            {
                // A shape that starts after the drawn range or ends before it, on either axis, is
                // not drawn.
                if (a.Col1 > iRange.Right || a.Row1 > iRange.Bottom) return false;
                if (a.Col2 < iRange.Left || a.Row2 < iRange.Top) return false;

                r = PositionProvider.GetObjectRect(iRange, clipBox, a);
            }

            r = clientAnchor.CalcChildRect(r);

            RotateBounds(ref r, rot);
            return true;
        }
        #endregion

		#region Save

		/// <summary>
		/// Draws every visible shape in controls that is printable, or any shape when all is set,
		/// provided ShouldDraw agrees. Each shape is drawn inside its own tagged content block. img
		/// supplies embedded pictures and charts: the workbook for sheets, the chart for chart
		/// objects. Shapes with a CurrentLayout take r, the parent frame, as rotation info; the
		/// others take clipBox.
		/// </summary>
		public void DrawObjects(IEmbeddedObjects img, TShapeList controls, TXlsCellRange iRange, TUIRectangle r, TUIRectangle clipBox, bool all, bool printing)
		{
			// Both the workbook-wide hide option and the caller's Images flag stop all drawing,
			// charts and comments included.
			if (Xls.OptionsHideObjects == THideObjects.HideAll)
				return;

			if ((HiddenObjects & THidePrintObjects.Images) != 0) 
				return;

			for (int i = 0; i < controls.ShapeCount; i++)
			{
				TShapeProperties sp = controls[i];
                // ObjectIndex, not the loop position, identifies the object to the embedded-object
                // source and the renderers.
                int j = sp.ObjectIndex;

				TUIRectangle rotationInfo = sp.CurrentLayout == null ? clipBox : r;

				if ((sp.IsPrintable || all) && sp.Visible && ShouldDraw(sp, printing))
				{
					Canvas.TagContentBegin(GetTagType(sp.ObjectType), sp.GetAlternateText());
					
					// clip records whether the first pass called SaveState, so the finally below
					// restores the canvas exactly once. needsEnd takes the same flag from the
					// later passes, which use no clipping and so never set it.
					bool clip = false;
					bool needsEnd = false;
                    try
                    {
						// First pass, with Exclude clipping. DrawShape draws something here only
						// for shapes whose shadow is obscured. Other shapes, and shapes with no
						// shadow, leave the canvas untouched.
						TShadowPass canvas = new TShadowPass(TShadowMode.AfterInsertion, 1);
						DrawShape(img, j, sp, iRange, rotationInfo, canvas, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref clip, all, false);
                        // The same pass object now switches to shadow drawing for the calls below.
                        // DrawShape sets Mode back to AfterInsertion when a shape's shadow is
                        // obscured.
                        canvas.Mode = TShadowMode.TheEncoders;

                        TShadowType shadowType = TShadowType.Offset;
                        // Without shape options the shadow type stays Offset, which means a single
                        // shadow.
                        if (sp.ShapeOptions != null) shadowType = (TShadowType)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
						// These two shadow types draw a second shadow. ShadowIndex = 2 makes
						// OffsetToShadow use the second offset.
						if (shadowType == TShadowType.Double || shadowType == TShadowType.EmbossOrEngrave)
						{
							canvas.ShadowIndex = 2;
							DrawShape(img, j, sp, iRange, rotationInfo, canvas, TClippingStyle.None, TUIRectangle.Empty, false, ref needsEnd, all, false);
						}
						
						// The primary shadow is drawn after the second one, so it is painted over
						// it.
						canvas.ShadowIndex = 1;
						DrawShape(img, j, sp, iRange, rotationInfo, canvas, TClippingStyle.None, TUIRectangle.Empty, false, ref needsEnd, all, false);
                    }
                    finally
                    {
                        if (clip)
                            Canvas.RestoreState();
                    }

                    // Links are added unless the caller's flags hide them.
                    bool hl = (HiddenObjects & THidePrintObjects.Hyperlynks) == 0;
                    // This last pass uses its own canvas mode, with Mode 0, so text and
                    // hyperlinks are only added here and not once per shadow.
                    DrawShape(img, j, sp, iRange, rotationInfo, new TShadowPass(TShadowMode.Invariant,1), TClippingStyle.None, TUIRectangle.Empty, false, ref needsEnd, all, hl);

					Canvas.TagContentEnd();
				}
			}
		}

	    /// <summary>
	    /// Splits objects between the two kinds of call. Comments are drawn only when printing, and
	    /// only if the workbook prints comments as displayed; every other object is drawn only when
	    /// not printing. To get both, a caller runs DrawObjects once with each value, as the image
	    /// and SVG renders do.
	    /// </summary>
	    private bool ShouldDraw(TShapeProperties sp, bool printing)
	    {
		    if (sp.ObjectType == TObjectType.Comment)
		    {
			    if (!printing) return false;
			    if (Xls.PrintComments != TPrintComments.AsDisplayed) return false;
			    return true;
		    }
		    return !printing;
	    }

		#endregion
		#endregion

		/// <summary>
		/// Picks the tag opened around a shape's content: IListGeneric for charts, LockErr for
		/// every other object type.
		/// </summary>
		private AdHocHandler GetTagType(TObjectType objectType)
		{
			switch (objectType)
			{
				case TObjectType.Chart:
					return AdHocHandler.IListGeneric;
				default:
					return AdHocHandler.LockErr;
			}
		}

        /// <summary>
        /// Works out a shape's rectangle and rotation. rot is read as a 16.16 fixed-point value.
        /// With use set, the shape is a group child, and its rectangle comes from mapping
        /// rotationInfo, the group's frame, through its own anchor. Otherwise CalcShapeRect places
        /// it on the sheet or chart. useRot tells whether a rectangle was found, and rotated and
        /// flipped are set only when it was.
        /// </summary>
        private void CalcShapeBounds(TXlsCellRange range, TUIRectangle clipBox, TShapeProperties sp, TUIRectangle rotationInfo, bool use, out TUIRectangle r, out double rot, out bool useRot, out bool rotated, out bool flipped)
        {
			rotated = false;
			flipped = false;
			r = default(TUIRectangle);
            rot = 0;

            if (sp.ShapeOptions != null)
            {
                rot = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                // One flip mirrors the turning direction, so the angle changes sign. Two flips
                // cancel each other and keep the sign.
                if (sp.FlipH ^ sp.FlipV) rot = -rot;
            }

            useRot = false;

            if (sp.Anchor != null)
            {
                if (use)
                {
                    useRot = true;
                    r = rotationInfo;
                    r = sp.Anchor.CalcChildRect(r);
                    RotateBounds(ref r, rot);

                }
                else
                {
                    useRot = CalcShapeRect(sp.Anchor, sp.CurrentLayout, range, clipBox, rot, out r);
                }
            }

            if (useRot)
            {
                if (rot != 0)
                    rotated = true;

                if (sp.FlipH || sp.FlipV)
                    flipped = true;
            }
		}

		/// <summary>
		/// Saves the canvas transform, then rotates by -rot and mirrors about the rectangle's
		/// centre, so the shape turns and flips in place. Every call needs a matching
		/// ResetTransform, which DrawShape makes in its finally blocks.
		/// </summary>
		private void ApplyTransform(TUIRectangle r, double rot, bool flipH, bool flipV)
		{
			Canvas.SaveTransform();
			double x = (r.Left + r.Right) / 2;
			double y = (r.Top + r.Bottom) / 2;

			if (rot != 0)
                Canvas.Rotate(x, y, -rot);

            if (flipH)
            {
                if (flipV)
                    Canvas.Scale(x, y, -1, -1);
                else
                    Canvas.Scale(x, y, -1, 1);
            }
            else
            {
                if (flipV)
                    Canvas.Scale(x, y, 1, -1);
            }
		}

        #region TransformBounds
        /// <summary>
        /// Maps the four corners through the canvas's current transform and returns their
        /// axis-aligned bounding box, which is the page area a rotated or flipped shape covers.
        /// Example: a 10-wide, 20-high box turned 90 degrees about its centre yields a box 20 wide
        /// and 10 high.
        /// </summary>
        private static TUIRectangle TransformBounds(TUIRectangle bounds, IFlxGraphics canvas)
        {
            TPointF p1 = canvas.Transform(new TPointF(bounds.Left, bounds.Top));
            TPointF p2 = canvas.Transform(new TPointF(bounds.Right, bounds.Top));
            TPointF p3 = canvas.Transform(new TPointF(bounds.Left, bounds.Bottom));
            TPointF p4 = canvas.Transform(new TPointF(bounds.Right, bounds.Bottom));

            double left = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            double right = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);

            double top = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            double bottom = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);
            return TUIRectangle.FromLTRB(left, top, right, bottom);
        }
        #endregion

        /// <summary>
        /// Moves r to where the shadow is drawn, and resizes it for some shadow kinds. Option
        /// offsets are in EMUs, 12700 to a point, and are then scaled by resolution. offset chooses
        /// between the first and the second shadow. AddRotationAndShadow calls this with resolution
        /// 1 to get sizes in points.
        /// </summary>
        internal static void OffsetToShadow(double resolution, TShapeProperties sp, ref TUIRectangle r, int offset)
        {
            TShadowType shadowType = (TShadowType)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

            // An outer shadow effect takes precedence over the legacy shadow options. Its scale is
            // applied around the centre: with ScaleX 0.5 and width 100, the box moves right by 25
            // and becomes 50 wide. Example of the offset: a distance of 38100 EMU is 3 points, so
            // at direction 45 and resolution 1 both X and Y grow by about 2.12.
            if (sp.ShapeEffects != null && sp.ShapeEffects.HasOuterShadowEffect())
            {
                double angle = sp.ShapeEffects.Properties.EffectLst.OuterShadow.Direction;
                double dist = sp.ShapeEffects.Properties.EffectLst.OuterShadow.Distance / 12700.0;

                double sx = sp.ShapeEffects.Properties.EffectLst.OuterShadow.ScaleX;
                double sy = sp.ShapeEffects.Properties.EffectLst.OuterShadow.ScaleY;

                r.X += Math.Cos(angle * Math.PI / 180) * dist * resolution + (1 - sx) * r.Width / 2;
                r.Y += Math.Sin(angle * Math.PI / 180) * dist * resolution + (1 - sy) * r.Height / 2;
                r.Width *= sx;
                r.Height *= sy;
                return;
            }


            // When the options hold no offsets, the shadow is moved 25400 EMU, which is 2 points,
            // along each axis.
            int shadowOffsetX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
            int shadowOffsetY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

            // The second shadow of the Double and EmbossOrEngrave types uses its own offsets. When
            // none are stored, it mirrors the first shadow's offsets.
            if (offset == 2)
            {
                if (shadowType == TShadowType.Double || shadowType == TShadowType.EmbossOrEngrave)
                {
                    shadowOffsetX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -shadowOffsetX);
                    shadowOffsetY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -shadowOffsetY);
                }
            }

            if (shadowType == TShadowType.Rich)
            {
                double shadowScaleXToX = sp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                double shadowScaleYToY = sp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

                double X = (shadowOffsetX / 12700.0 * resolution);
                double Y = (shadowOffsetY / 12700.0 * resolution);

                // Unless the shadow origin is -0.5, the scaled shadow is also shifted by the size
                // it lost. Example: width 100 and scale 0.5 add 50 to X before the width is
                // halved.
                if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5)
                    X += r.Width * (1 - shadowScaleXToX);

                if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5)
                    Y += r.Height * (1 - shadowScaleYToY);

                r.X += X;
                r.Y += Y;
                
                r.Width *= shadowScaleXToX;
                r.Height *= shadowScaleYToY;
            }
            else
            {
                r.X += shadowOffsetX / 12700.0 * resolution;
                r.Y += shadowOffsetY / 12700.0 * resolution;
            }
        }

        /// <summary>
        /// Draws one shape and its group children for a single pass. The pass object's Mode and
        /// ShadowIndex decide what is drawn. In Mode 0 the shape body, its text and its hyperlinks
        /// are drawn. In other modes only shapes with a shadow are placed, and they are moved to
        /// their shadow position when clipping is None. clipBox1 and use carry a group's frame down
        /// to its children, and clip is shared through the recursion.
        /// </summary>
        private void DrawShape(IEmbeddedObjects img, int i, TShapeProperties sp, TXlsCellRange iRange, 
            TUIRectangle clipBox, TShadowPass canvas, TClippingStyle clipping, TUIRectangle clipBox1,
            bool use, //Means that clipbox has been set.
           ref bool clip, bool all, bool hyperlinks)
        {
			TUIRectangle r = new TUIRectangle(0,0,0,0);

			TUIRectangle rotationInfo;
			bool useRot = false;
            double rot = 0;
			
			bool rotated = false;
			bool flipped = false;
			bool drawShape = true;

			// Outside Mode 0, a shape without a shadow gets no bounds. useRot then stays false, so
			// only the shape's children are visited.
			if (canvas.Mode == 0 || sp.HasShadow ())
			{
                CalcShapeBounds(iRange, clipBox, sp, clipBox1, use, out r, out rot, out useRot, out rotated, out flipped);
			}

			if (useRot && canvas.Mode != 0)
			{
				if (clipping == TClippingStyle.None)
				{
					OffsetToShadow(Resolution, sp, ref r, canvas.ShadowIndex);
				}

				// An obscured shadow sets the shared pass object's Mode to AfterInsertion. That
				// value stays for the children and for later calls that reuse the object.
				// Otherwise the Exclude pass draws nothing for the shape, and only the shadow
				// passes draw it.
				if (sp.ShapeOptions != null && IsShadowObscured(sp))
					canvas.Mode = TShadowMode.AfterInsertion;
				else
					drawShape = clipping == TClippingStyle.None;
			}

			// Only the rotation is applied here; this call passes no flips.
			if (rotated)
				ApplyTransform(r, rot, false, false);

            // rotationInfo starts as the shape rectangle. It is replaced by the rectangle the
            // shape routine returns, which DrawShapeText then uses as the text frame.
            rotationInfo = r;

            try
            {
				if (useRot && drawShape)
                {
					// The first shape drawn with clipping saves the canvas state. DrawObjects
					// restores it after the shadow passes.
					if (!clip && clipping != TClippingStyle.None)
					{
						clip = true;
                        Canvas.SaveState();
					}
					
					// Shapes in the TextPlainText to TextCanDown range go to Charge first. They
					// then still reach the geometry or body drawing below.
					if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown)
						new Charge(Canvas,Xls,sp, canvas, r,clipBox,Resolution, clipping, Preview, ExcelPrinting, BlackAndWhite).ParseType();

                    switch (sp.ShapeType)
					{
						case TShapeType.PictureFrame:
						case TShapeType.HostControl:
							DrawShapeBody(img, i, sp, canvas, clipping, all, iRange, clipBox, ref r, ref rotationInfo);
							break;
						default:
							// Shapes with their own geometry are drawn by NuGetPack; all others
							// are drawn by shape type.
							if (sp.Geometry != null)
                                rotationInfo = new NuGetPack(Canvas, Xls, sp, canvas, r, clipBox, Resolution, clipping, Preview, ExcelPrinting, BlackAndWhite).RShiftInteger();
                            else
                                DrawShapeBody(img, i, sp, canvas, clipping, all, iRange, clipBox, ref r, ref rotationInfo);

							break;
					}

					// Links are added only in the Mode 0 pass with hyperlinks on, so each link is
					// added once. The link area is the transformed bounding box, so a rotated
					// shape is covered over its whole extent. Links into the current workbook and
					// links with an empty URL are not added.
					if (hyperlinks && canvas.Mode == 0 && sp.ShapeOptions != null)
					{
                        THyperLink h = (THyperLink)sp.ShapeOptions.AsHyperLink(Xls, TShapeOption.pihlShape, null);
						if (h != null) 
						{
							TUIRectangle d = TransformBounds(r, Canvas);
							if (h.LinkType != THyperLinkType.CurrentWorkbook && h.FullUrl != null && h.FullUrl.Length > 0) 
							{
                                Canvas.AddHyperlink(d.X, d.Y, d.Width, d.Height, h.FullUrl, h.Hint);
							}
						}
					}
                }
				// When a group's first child is NotPrimitive, it describes the group's own frame.
				// Its bounds and flips are applied to the canvas, its rectangle becomes clipBox1,
				// and use makes the children map their anchors through it. Children are drawn from
				// the second one onward in either case.
				if (sp.ChildrenCount > 0)
				{
                    bool childUseRot = false;
					double orderedRot = 0;
					bool orderedRotated = false;
					bool orderedFlipped = false;
					TUIRectangle recOrd;

					try
					{
						if (sp.ChildrenCount > 1 && sp.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							CalcShapeBounds(iRange, clipBox, sp.Children(1), clipBox1, use, out recOrd, out orderedRot, out childUseRot, out orderedRotated, out orderedFlipped);

							if (orderedRotated || orderedFlipped)
								ApplyTransform(recOrd, orderedRot, sp.Children(1).FlipH, sp.Children(1).FlipV);

							clipBox1 = recOrd;
							use = true;
						}

						for (int j = 2; j <= sp.ChildrenCount; j++)
						{
							TShapeProperties child = sp.Children(j);
							DrawShape(img, i, child, iRange, clipBox, canvas, clipping, clipBox1, use, ref clip, all, hyperlinks);
						}
					}
					finally
					{
						// Undoes the group frame's transform even if drawing a child throws.
						if (orderedRotated || orderedFlipped)
							Canvas.ResetTransform();
					}
				}

				// Text that turns with the shape is drawn while the rotation is still set. Other
				// text is drawn after ResetTransform, upright within the rotated shape's
				// rectangle.
				if (useRot && canvas.Mode == 0 && sp.RotateTextWithShape)
					DrawShapeText(sp, rotationInfo);
			}
			finally
			{
				if (rotated)
					Canvas.ResetTransform();
			}

            if (useRot && canvas.Mode == 0 && !sp.RotateTextWithShape)
                DrawShapeText(sp, rotationInfo);
		}

        /// <summary>
        /// Reads fshadowObscured, which is false when absent. Callers check that ShapeOptions is
        /// not null before calling.
        /// </summary>
        private bool IsShadowObscured(TShapeProperties spParent)
        {
            return spParent.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }

        /// <summary>
        /// Builds a TShapeRenderer for the shape and tries the basic shapes first. Anything not
        /// handled there goes on to the callouts, arrows, seals, flowchart symbols and host
        /// controls. The renderer gets the ClipBox field; the clipBox parameter is only used to
        /// place comment pointers.
        /// </summary>
        private void DrawShapeBody(IEmbeddedObjects img, int i, TShapeProperties sp,
            TShadowPass canvas,
			TClippingStyle clipping,
			bool all,
			TXlsCellRange iRange,
			TUIRectangle clipBox,
			ref TUIRectangle r,
			ref TUIRectangle rotationInfo)
		{
            TShapeRenderer sh = new TShapeRenderer(Canvas,Xls,sp, canvas, r, ClipBox, Resolution, clipping, Preview, ExcelPrinting, BlackAndWhite);

            if (DrawBasicShape(img, sh, i, all, iRange, clipBox, ref rotationInfo)) return;

            DrawOtherShape(img, sh, i, all, ref rotationInfo);
		}

        /// <summary>
        /// Returns false for any type it does not list, so DrawShapeBody can go on to
        /// DrawOtherShape. Most cases store the rectangle the renderer returns in rotationInfo.
        /// PictureFrame and the rectangle group leave rotationInfo unchanged.
        /// </summary>
        private bool DrawBasicShape(IEmbeddedObjects img, TShapeRenderer sh, int i, bool all, TXlsCellRange iRange, TUIRectangle clipBox, ref TUIRectangle rotationInfo)
        {
            switch (sh.l9ac26e4ebad74a6ebcc99d7e38ca4894)
            {
                case TShapeType.PictureFrame:
                    sh.IsOptimized(img, i, true);
                    break;

                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                    sh.GetRequestNull();
                    // Comment boxes are drawn as rectangles or text boxes, and the pointer to
                    // their cell is added after the box.
                    if (sh.ShapeProperties != null && sh.ShapeProperties.ObjectType == TObjectType.Comment)
                        AddCommentPointer(iRange, clipBox, sh);
                    break;
                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess:
                    rotationInfo = sh.RunTestMethod();
                    break;
                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector:
                    rotationInfo = sh.AddFunction();
                    break;
                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract:
                    rotationInfo = sh.ReconnectTo();
                    break;
                case TShapeType.RightTriangle:
                    rotationInfo = sh.ValidateHex();
                    break;
                case TShapeType.Line:
                case TShapeType.StraightConnector1:
                    rotationInfo = sh.Reserved0();
                    break;
                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision:
                    rotationInfo = sh.MultiplyTest();
                    break;
                case TShapeType.Parallelogram:
                    rotationInfo = sh.SaveToFile(5400);
                    break;
                case TShapeType.FlowChartInputOutput:
                    rotationInfo = sh.SaveToFile(4320);
                    break;
                case TShapeType.Trapezoid:
                    rotationInfo = sh.InsertExamples(5400, false);
                    break;
                case TShapeType.FlowChartManualOperation:
                    rotationInfo = sh.InsertExamples(4320, false);
                    break;
                case TShapeType.Octagon:
                    rotationInfo = sh.WithCookie();
                    break;
                case TShapeType.Hexagon:
                    rotationInfo = sh.SmartFormat(5400);
                    break;
                case TShapeType.FlowChartPreparation:
                    rotationInfo = sh.SmartFormat(4320);
                    break;
                case TShapeType.Pentagon:
                    rotationInfo = sh.WriteAsync();
                    break;
                case TShapeType.Plus:
                    rotationInfo = sh.FindOneAs();
                    break;
                case TShapeType.Can:
                    rotationInfo = sh.ReadObjectId(true);
                    break;
                case TShapeType.FlowChartMagneticDisk:
                    rotationInfo = sh.ReadObjectId(false);
                    break;
                case TShapeType.Cube:
                    rotationInfo = sh.TestSerialize2();
                    break;
                case TShapeType.Bevel:
                    rotationInfo = sh.IsStaticClass();
                    break;
                case TShapeType.FoldedCorner:
                    rotationInfo = sh.FindWord3();
                    break;
                case TShapeType.SmileyFace:
                    rotationInfo = sh.GetPoints2();
                    break;
                case TShapeType.Donut:
                    rotationInfo = sh.GetCodePage();
                    break;
                case TShapeType.NoSmoking:
                    rotationInfo = sh.MapIdField();
                    break;
                case TShapeType.Heart:
                    rotationInfo = sh.CreateThread();
                    break;
                case TShapeType.LightningBolt:
                    rotationInfo = sh.Prefers();
                    break;
                case TShapeType.Sun:
                    rotationInfo = sh.SaveEditText();
                    break;
                case TShapeType.Moon:
                    rotationInfo = sh.GetFakeEvents();
                    break;
                case TShapeType.Arc:
                    rotationInfo = sh.ClearBindings();
                    break;
                // BracketPair is drawn by the same routine as RoundRectangle.
                case TShapeType.BracketPair:
                    rotationInfo = sh.RunTestMethod();
                    break;
                case TShapeType.Plaque:
                    rotationInfo = sh.WithContext();
                    break;
				default:
					return false;

            }
            return true;
        }
        

        /// <summary>
        /// Adds the pointer from a printed comment to its cell. It does this only in the Mode 0
        /// pass, so the pointer is drawn once. The comment is found in Comments by the shape's
        /// HaveLocation. When there is no entry, or PositionProvider gives no cell point, no
        /// pointer is drawn.
        /// </summary>
        private void AddCommentPointer(TXlsCellRange iRange, TUIRectangle clipBox, TShapeRenderer sh)
        {
            if (sh.ShadowPass.Mode != 0) return;
            if (Comments == null) return;
            NamedNode comment;
            if (!Comments.TryGetValue(sh.ShapeProperties.HaveLocation, out comment)) return;

            TPointF? point = PositionProvider.GetCellPoint(iRange, clipBox, comment.Parent, comment.Order);
            if (point == null) return;

            sh.AsyncNewArray(clipBox, point.Value);
        }

        /// <summary>
        /// Second dispatch stage, for types that DrawBasicShape did not handle. Any type not listed
        /// here is drawn by QueueResize. HostControl goes to DrawHostControl, which picks by object
        /// type instead of shape type.
        /// </summary>
        private void DrawOtherShape(IEmbeddedObjects img, TShapeRenderer sh, int i, bool all, ref TUIRectangle rotationInfo)
        {
            switch (sh.l9ac26e4ebad74a6ebcc99d7e38ca4894)
            {
                    //Callouts
                case TShapeType.WedgeRectCallout:
                    rotationInfo = sh.GetVisualLine(false);
                    break;
                case TShapeType.WedgeRRectCallout:
                    rotationInfo = sh.GetVisualLine(true);
                    break;
                case TShapeType.WedgeEllipseCallout:
                    rotationInfo = sh.AddFunction();
                    break;

                    //Block arrows
                case TShapeType.Arrow:
                    rotationInfo = sh.GetMessageImpl(false);
                    break;
                case TShapeType.LeftArrow:
                    rotationInfo = sh.GetMessageImpl(true);
                    break;
                case TShapeType.UpArrow:
                    rotationInfo = sh.ToValue(true);
                    break;
                case TShapeType.DownArrow:
                    rotationInfo = sh.ToValue(false);
                    break;
                case TShapeType.LeftRightArrow:
                    rotationInfo = sh.TryGetUser();
                    break;
                case TShapeType.UpDownArrow:
                    rotationInfo = sh.ReplaceMode1();
                    break;
                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                    rotationInfo = sh.ConnectSslTo();
                    break;
                case TShapeType.NotchedRightArrow:
                    rotationInfo = sh.WriteUserEvent();
                    break;
                case TShapeType.StripedRightArrow:
                    rotationInfo = sh.TypeToString();
                    break;
                case TShapeType.HomePlate:
                    rotationInfo = sh.AssertMap();
                    break;
                case TShapeType.Chevron:
                    rotationInfo = sh.CreateLogger();
                    break;

                    //Seals
                case TShapeType.Seal4:
                    // Seal4 to Seal32 share one routine, and the first argument is the number in
                    // the seal's name divided by four.
                    rotationInfo = sh.ParseName(1, 8000);
                    break;
                case TShapeType.Seal8:
                    rotationInfo = sh.ParseName(2, 2800);
                    break;
                case TShapeType.Seal16:
                    rotationInfo = sh.ParseName(4, 2800);
                    break;
                case TShapeType.Seal24:
                    rotationInfo = sh.ParseName(6, 2800);
                    break;
                case TShapeType.Seal32:
                    rotationInfo = sh.ParseName(8, 2800);
                    break;
                case TShapeType.Star:
                    rotationInfo = sh.PartialReset();
                    break;
                case TShapeType.IrregularSeal1:
                    rotationInfo = sh.PrepareForEmit();
                    break;
                case TShapeType.IrregularSeal2:
                    rotationInfo = sh.ToSlaveOk();
                    break;

                    //Flowchart
                case TShapeType.FlowChartTerminator:
                    rotationInfo = sh.SetILMap();
                    break;
                case TShapeType.FlowChartManualInput:
                    rotationInfo = sh.VerifyArgument();
                    break;
                case TShapeType.FlowChartPunchedCard:
                    rotationInfo = sh.TryGetNext();
                    break;
                case TShapeType.FlowChartSummingJunction:
                    rotationInfo = sh.HandleOrderBy();
                    break;
                case TShapeType.FlowChartOr:
                    rotationInfo = sh.MiDarkGreen();
                    break;
                case TShapeType.FlowChartCollate:
                    rotationInfo = sh.ProcessLine();
                    break;
                case TShapeType.FlowChartSort:
                    rotationInfo = sh.ParseLineRange();
                    break;
                case TShapeType.FlowChartMerge:
                    rotationInfo = sh.AddNamespace();
                    break;
                case TShapeType.FlowChartOnlineStorage:
                    rotationInfo = sh.EnsureValid();
                    break;
                case TShapeType.FlowChartDelay:
                    rotationInfo = sh.LookupFile();
                    break;
                case TShapeType.FlowChartOffpageConnector:
                    rotationInfo = sh.ToServiceXml();
                    break;
                case TShapeType.FlowChartDisplay:
                    rotationInfo = sh.PartialScope();
                    break;
                case TShapeType.FlowChartPredefinedProcess:
                    rotationInfo = sh.TestFloat();
                    break;
                case TShapeType.FlowChartInternalStorage:
                    rotationInfo = sh.IntCompound();
                    break;

                case TShapeType.HostControl:
                    rotationInfo = DrawHostControl(img, sh, i, Model, all);
                    break;
                default:
                    rotationInfo = sh.QueueResize();
                    break;
            }
        }

        /// <summary>
        /// Draws a form control or an embedded chart according to its object type, and returns the
        /// rectangle used for its text. The last parameter, named clip, receives the all flag from
        /// DrawObjects and passes it on to chart drawing.
        /// </summary>
        private TUIRectangle DrawHostControl(IEmbeddedObjects img, TShapeRenderer sh, int i, InputModel h, bool clip)
		{
			switch (sh.ShapeProperties.ObjectType)
			{
				case TObjectType.Chart:
                    // A chart draws its own embedded objects through DrawChartObjects and reports
                    // the control's coordinates as its text area.
                    DrawChartObjects(new TChartRenderer(sh), i, h, clip);
                    return sh.Coords;
				case TObjectType.CheckBox:
                    sh.IsOptimized(img, i, false);
					return sh.RouteInputFor(i);
				case TObjectType.OptionButton:
                    sh.IsOptimized(img, i, false);
					return sh.GetInstance(i);
				case TObjectType.GroupBox:
                    return sh.ImportRegex(i);
				case TObjectType.Button:
					return sh.GenProtoFull();
				case TObjectType.ComboBox:
                    return sh.TestGreenInfo(i, Model, PositionProvider);
				case TObjectType.ListBox:
                    return sh.VerifyFileHash(i, Model, PositionProvider);
				case TObjectType.Spinner:
                    return sh.GetTypeSpec(i, Model, PositionProvider);
				case TObjectType.ScrollBar:
                    return sh.CreateLogEvent(i, Model, PositionProvider);
				case TObjectType.Label:
					// A label's text area is widened and heightened by 2 points scaled by
					// Resolution. At resolution 1.5 this adds 3 to each.
					TUIRectangle r = sh.Coords; 
					double add = 2 * Resolution; 
					return new TUIRectangle(r.Left, r.Top, r.Width + add, r.Height + add);
				// Any other object type is drawn as a picture.
				default:
                    sh.IsOptimized(img, i, true);
					return sh.Coords;
			}
		}

		/// <summary>
		/// Draws the shapes embedded in a chart on top of it. The chart is looked up by index i and
		/// the shape's absolute path, and a missing chart or one with no series is skipped. Its
		/// objects are numbered from 1 and passed to DrawObjects with the chart as picture source,
		/// a one-cell range, the chart coordinates as frame and me.Refresh() as clip box. printing
		/// is false, so comments inside a chart are not drawn here.
		/// </summary>
		public void DrawChartObjects(TChartRenderer me, int i, InputModel h, bool clip)
		{
			ExcelChart c = me.Workbook.GetChart(i, me.ShapeProperties.ObjectPathAbsolute);

            if (c == null || c.SeriesCount == 0) return;

			me.GetXmlContents(c, h);

			TShapeList controls  = new TShapeList();
			for (int j = 1; j <= c.ObjectCount; j++ )
			{
				TShapeProperties sp = c.GetObjectProperties(j, true);
                sp.ObjectIndex = j;

				controls.AddShape(sp);
			}

			if (controls.ShapeCount > 0)
				DrawObjects(c, controls, new TXlsCellRange(1,1,1,1), me.Coords, me.Refresh(), clip, false);
		}
		
        /// <summary>
        /// Draws a shape's text inside r less the text margins, taking alignment, rotation, font
        /// and color from the shape. A comment takes its text from Comments instead of the shape,
        /// so it goes on even when the shape's own text is empty. Shapes in the TextPlainText to
        /// TextCanDown range return early.
        /// </summary>
        internal void DrawShapeText(TShapeProperties sp, TUIRectangle r)
		{
			if (sp.Text == null || sp.Text.Length == 0)
			{
				if (sp.ObjectType != TObjectType.Comment) return;
			}

            if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown) return;
				
			Canvas.SaveState();
			try
			{
				// Default margins are 91440 EMU (7.2 points) left and right and 45720 EMU (3.6
				// points) top and bottom. At resolution 2 the left margin becomes 14.4.
				double leftMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0 * Resolution;
				double rightMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0 * Resolution;
				double topMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0 * Resolution;
				double bottomMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0 * Resolution;

				// With fit-text-to-shape set, fixed small margins replace the stored ones. These
				// fixed margins are not scaled by Resolution.
				if (sp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					if (sp.ObjectType == TObjectType.Button)
					{
						leftMargin = 3.6 ;
						topMargin = 3.6 ;
						rightMargin = 3.6 ;
						bottomMargin = 3.6 ;
					}
					else
					{
						leftMargin = 1.44;
						topMargin = 1.8;
						rightMargin = 0;
						bottomMargin = 0;
					}
				}

				TUIRectangle r2 = new TUIRectangle(r.Left + leftMargin, r.Top + topMargin, r.Width - leftMargin - rightMargin, r.Height - topMargin - bottomMargin);

				// Check boxes, option buttons and group boxes keep their caption on one line; all
				// other shapes wrap their text.
				bool wordWrap = sp.ObjectType != TObjectType.CheckBox && sp.ObjectType != TObjectType.OptionButton && sp.ObjectType != TObjectType.GroupBox;

				THFlxAlignment halign = THFlxAlignment.left;
				TVFlxAlignment valign = TVFlxAlignment.top;
				TAlignSide shapeHAlign = TAlignSide.EndPoints;
				TVAlignSide shapeVAlign = TVAlignSide.NegPattern;
				
				// Bits 4 to 6 of TextFlags give the vertical alignment and bits 1 to 3 the
				// horizontal one. Any value not listed keeps the top or left alignment.
				// Turned text is placed in its own frame: its top is the shape's right (turned clockwise) or
				// left, its start the shape's top or bottom, so the two are swapped into the shape's frame.
				int v = (sp.TextFlags & 0x70) >> 4, h = (sp.TextFlags & 0x0e) >> 1;
				// Example: TextFlags 0x26 gives v 2 and h 3. Turned 90 degrees, this becomes h 2
				// and v 1, which is centred across and top aligned.
				if (sp.TextRotated == TTextRotation.RotatedMinus90Degrees) { int w = h; h = v == 1 || v == 3 ? 4 - v : v; v = w; }
				else if (sp.TextRotated == TTextRotation.Rotated90Degrees) { int w = h == 1 || h == 3 ? 4 - h : h; h = v; v = w; }
				switch(v)
				{
					case 2:
						shapeVAlign = TVAlignSide.DeviceSubtype;
						valign = TVFlxAlignment.center;
						break;
					case 3:
						shapeVAlign = TVAlignSide.InDoubleQuote;
						valign = TVFlxAlignment.bottom;
						break;
					case 4:
						shapeVAlign = TVAlignSide.NegPattern;
						valign = TVFlxAlignment.justify;
						break;
				}

				switch(h)
				{
					case 2:
						shapeHAlign = TAlignSide.SrcPtrs;
						halign = THFlxAlignment.center;
						break;
					case 3:
						shapeHAlign = TAlignSide.FastSerializer;
						halign = THFlxAlignment.right;
						break;
					case 4:
						shapeHAlign = TAlignSide.EndPoints;
						halign = THFlxAlignment.justify;
						break;
				}

				// Vertical sets only the vertical flag and leaves the angle at 0. Only the two
				// turned settings produce an angle.
				double rotation = 0;
				bool vertical = false; 
				switch (sp.TextRotated)
				{
					case TTextRotation.Vertical:
							vertical = true;
						break;
					case TTextRotation.Rotated90Degrees:
							rotation = 90;
						break;
					case TTextRotation.RotatedMinus90Degrees:
							rotation = -90;
						break;
				}

				// Without a theme font, the text is black Arial with a Size20 of 200.
				TUIColor textColor = Colors.Black;
				TFlxFont font = new TFlxFont();
				font.Name = "Arial";
				font.Size20 = 200;

				if (sp.ShapeThemeFont != null)
				{
					TThemeFontScheme s = Xls.GetThemeNoClone().Elements.FontScheme;
                    TThemeFont font1 = null;

					switch (sp.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
                            font1 = null;
							break;
						case TFontScheme.Minor:
                            font1 = s.MinorFont;
							break;
						case TFontScheme.Major:
                            font1 = s.MajorFont;
							break;
					}
					// Only a Minor or Major scheme changes the font name and color; None keeps the
					// defaults set above.
					if (font1 != null)
					{
                        font.Name = font1.Latin.TypefaceName(Xls);
                        textColor = sp.ShapeThemeFont.ThemeColor.ToColor(Xls);
					}
				}

				TSubSuperscript format = new TSubSuperscript(TFlxFontStyles.None);
				
				// A missing comment entry gives null, and then nothing is drawn.
				TRichString t = sp.ObjectType == TObjectType.Comment ? GetCommentText(sp.HaveLocation) : sp.TextAsRichString(Xls);

                if (t == null || t.IsEmpty) return;

				Canvas.TagContentBegin(AdHocHandler.GrayOut, null);
                // Tabs are expanded before layout, and the reading order follows the text's
                // context.
                TTextAndUnicodeInfo textPlusUnicodeInfo = new TTextAndUnicodeInfo(ExpandTabs(t), TFlxReadingOrder.Context);

                TRenderEngine.OnPostScavenge(Xls,Canvas, Model,
					Resolution, Preview, PositionProvider, -1, -1,
					ref r2, ref r, null, true, false, 0, wordWrap, false, halign, valign, 
					rotation, vertical, font, ref textColor, ref format,
					ref shapeHAlign, shapeVAlign, 0, textPlusUnicodeInfo, false, true, 0, null, false, false);

				Canvas.TagContentEnd();
			}
			finally
			{
				Canvas.RestoreState();
			}
		}

		/// <summary>
		/// Returns the collected text for a comment object id. It returns null when that id was not
		/// collected, for example when comments are not printed as displayed.
		/// </summary>
		private TRichString GetCommentText(int id)
		{
			if (Comments == null) return null;

			NamedNode comment;
			if (!Comments.TryGetValue(id, out comment)) return null;

			return comment.Value;
		}

		/// <summary>
		/// Replaces every tab with eight spaces, so each tab adds the same width wherever it falls
		/// in the line.
		/// </summary>
		internal static TRichString ExpandTabs(TRichString r)
		{
			return r.Replace("\t", "        ");
		}

		/// <summary>
		/// Draws one object on its own bitmap, sized to hold its rotation and shadows. offset,
		/// visAerial and unitRect report the anchor corner less the image translation, the drawn
		/// area in points, and the image size in pixels. Returns null for comments not printed as
		/// displayed, for objects with no anchor or no size, and when clip is false. In that last
		/// case the out values are already filled, so a caller can get the size without drawing.
		/// </summary>
		public static TUIImage RenderObjectToImage(ExcelFile xls, double resolution, TUISmoothingMode smooth, bool transparent, TUIInterpolationMode interpolation, int sheetIndex, TShapeProperties sp, bool clip, TUIColor background, double imageScale, out TPointF offset, out TUIRectangle visAerial, out TUISize unitRect)
        {
            TShapeProperties sp1 = sp;
            offset = TPointF.Empty;
			visAerial = TUIRectangle.Empty;
			unitRect = TUISize.Empty;
										
			if (sp1.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed)
				return null;

			// A path ending in \0 is replaced by its parent's path, so \3\0 becomes \3 and the
			// whole group is drawn.
			if (sp1.ObjectPathAbsolute.Length > 2 && sp1.ObjectPathAbsolute.EndsWith(@"\0"))
				sp1 = xls.GetObjectProperties(-1, sp1.ObjectPathAbsolute.Substring(0, sp1.ObjectPathAbsolute.Length - 2), true);
            TClientAnchor a = sp1.NestedAnchor;
            if (a == null) return null;

            TShapeList c = new TShapeList();
			// sheetIndex is stored as ObjectIndex, the index DrawObjects passes on to picture and
			// chart lookup.
			sp1.ObjectIndex = sheetIndex;
			c.AddShape(sp1);
            double width; double height;
            TUIRectangle r;
            int imageWidth; int imageHeight;
            double translateX = 0; double translateY = 0;

            if (!CalcImageSize(xls, resolution, imageScale, sp1, ref offset, ref visAerial, ref unitRect, a, out width, out height, out r, out imageWidth, out imageHeight, out translateX, out translateY)) return null;
				
			if (!clip) return null;

            // The canvas is sized imageWidth by imageHeight pixels, and the input model is
            // disposed together with it.
            using (TUIGraphicsCreator m = TUIGraphicsCreator.Create(resolution, smooth, transparent, interpolation, background, imageWidth, imageHeight))
			using (InputModel h = new InputModel())
			{
				IFlxGraphics canvas = m.GetCanvas();

				canvas.CreateSFormat();
				try
				{
					// NodeEndPoints places the object at the translation computed by
					// CalcImageSize, so the rotated and shadowed parts land inside the image.
					var rotationProvider = new NodeEndPoints(new TUIRectangle(translateX, translateY, width, height), imageScale);
					// A fresh renderer with imageScale as its Resolution, nothing hidden and a
					// null comment dictionary, so it collects printed comments itself.
					var renderer = new TSheetObjectRenderer(xls, canvas, h, imageScale, THidePrintObjects.None, false, true, rotationProvider, visAerial, null);
					// The list holds one object. The non-printing call draws it unless it is a
					// comment, and the printing call draws it only if it is a comment.
					renderer.DrawObjects(xls, c, TXlsCellRange.FullRange(), r, r, true, false); //Print without printing.
					renderer.DrawObjects(xls, c, TXlsCellRange.FullRange(), r, r, true, true); //Print printing.
				}
				finally
				{
					canvas.DestroySFormat();
				}


                return m.UnlockImage();
            }
        }

        /// <summary>
        /// Finds the object's size in points, including the shrinking from nesting in groups, and
        /// from it the image rectangle that holds the rotated shape and its shadows. Example: a 100
        /// by 50 point shape with no rotation or shadow, at 96 dpi and dpiFactor 1, gives rUI 100
        /// by 50. That produces an image of 135 by 68 pixels and vis of 101.25 by 51 points.
        /// </summary>
        private static bool CalcImageSize(ExcelFile xls, double dpi, double dpiFactor, TShapeProperties sp, ref TPointF offset, ref TUIRectangle vis, ref TUISize unitRect, TClientAnchor a, out double width, out double height, out TUIRectangle rUI, out int imageWidth, out int imageHeight, out double translateX, out double translateY)
        {
            rUI = TUIRectangle.Empty;
            imageWidth = 0;
            imageHeight = 0;
            translateX = 0; translateY = 0;
            double rot = 0;
            if (sp.ShapeOptions != null)
            {
                rot = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (sp.FlipH ^ sp.FlipV) rot = -rot;
            }

            width = 0;
            height = 0;

            TClientAnchor current = a;
            TUISize unit = new TUISize(1, 1);
            string s = sp.ObjectPathAbsolute;
            // Shapes inside groups are measured through FindNestedAnchor. It returns the top-level
            // anchor and the product of the child anchors' spans.
            if (current.ChildAnchor != null || IsNestedPath(s))
            {
                if (!FindNestedAnchor(xls, s, ref current, ref unit)) return false;
            }

            current.CalcImageCoordsInPoints(ref height, ref width, xls);
            height *= unit.Height;
            width *= unit.Width;
            // Negative sizes, or both sizes zero, end the render with false. A zero width with a
            // nonzero height goes on.
            if (width < 0 || height < 0) return false;
            if (width == 0 && height == 0) return false;

            vis = new TUIRectangle(0, 0, width * dpiFactor, height * dpiFactor);
            // useRot is true when the quarter-turn swap was applied, and the translation below
            // takes it into account.
            bool useRot = RotateBounds(ref vis, rot);

            rUI = CalcPrintBounds(vis.Height, vis.Width, sp, rot);
			// Converts points to pixels at dpi, rounds up, and adds one pixel more.
			imageWidth = (int)Math.Ceiling(rUI.Width * dpi / 72) + 1;
			imageHeight = (int)Math.Ceiling(rUI.Height * dpi / 72) + 1;
            unitRect = new TUISize(imageWidth, imageHeight);

            // vis is widened to the whole pixel grid, expressed in points, so it can be larger
            // than rUI.
            vis = new TUIRectangle(rUI.Left, rUI.Top, imageWidth * 72 / dpi, imageHeight * 72 / dpi);
					
			// For a quarter-turned shape, half the difference of height and width is added, so the
			// unrotated box's centre matches the swapped bounds.
			translateX = useRot ? (height - width) / 2 - rUI.X : -rUI.X;
			translateY = useRot ? -(height - width) / 2 - rUI.Y : -rUI.Y;
            // offset is the anchor's top-left in points less this translation, which tells where
            // the image's origin falls on the sheet.
            offset = new TPointF(current.Dx1Points(xls) - translateX, current.Dy1Points(xls) - translateY);
            return true;
        }

        /// <summary>
        /// A path is nested when a backslash follows its first character: \3\1 is nested and \3 is
        /// not. Null and empty paths are not nested.
        /// </summary>
        private static bool IsNestedPath(string r)
        {
            if (string.IsNullOrEmpty(r)) return false;

            return r.Substring(1).Contains(@"\");
        }

        /// <summary>
        /// Walks a path such as \5\1\0. The first number, 5, is a top-level object index, and each
        /// following number is a zero-based child index, so 1 selects Children(2). current becomes
        /// the top-level object's anchor, and unit is multiplied by each child anchor's span.
        /// Example: a child spanning Dx1 0.25 to Dx2 0.75 halves the width. An unparsable index, an
        /// out-of-range child, a missing child anchor or a negative span returns false.
        /// </summary>
        private static bool FindNestedAnchor(ExcelFile xls, string r, ref TClientAnchor current, ref TUISize unit)
        {
            string s = r;
            if (!s.StartsWith(@"\")) return false;
            s = s.Substring(1);

            int index = s.IndexOf(@"\", StringComparison.Ordinal);
            if (index < 0) index = s.Length;

            if (index <= 0) return false;
            s = s.Substring(0, index);

            int n;
            if (!int.TryParse(s, out n)) return false;
            TShapeProperties sp = xls.GetObjectProperties(n, true);

            current = sp.NestedAnchor;
						
            // index now points at the backslash after the first number, or past the end of the
            // path. The loop reads each number between backslashes.
            index++;
            while (index + 1< r.Length)
            {
                int end = r.IndexOf(@"\", index + 1, StringComparison.Ordinal);
							
                if (end < 0)
                    end = r.Length;

                int n1;
                if (!int.TryParse(r.Substring(index + 1, end - index - 1), out n1)) return false;
						

                if (n1 < 0 || n1 >= sp.ChildrenCount) return false;
                sp = sp.Children(n1 + 1);

                if (sp.NestedAnchor == null || sp.NestedAnchor.ChildAnchor == null) return false;
                TChildAnchor child = sp.NestedAnchor.ChildAnchor;
                unit.Width *= (child.Dx2 - child.Dx1);
                if (unit.Width < 0) return false;

                unit.Height *= (child.Dy2 - child.Dy1);
                if (unit.Height < 0) return false;
                index = end;
            }
            return true;
        }

        /// <summary>
        /// Starts from a box at the origin with the given size and grows it, in points, to cover
        /// the rotated shape and its shadows.
        /// </summary>
        private static TUIRectangle CalcPrintBounds(double originalHeight, double originalWidth, TShapeProperties sp, double rot)
        {
            TUIRectangle final = new TUIRectangle(0, 0, originalWidth, originalHeight);
			TUIRectangle withAdds = final;

            AddRotationAndShadow(sp, final, ref withAdds, rot);

			return withAdds;
        }

        /// <summary>
        /// Rotates the box first, then unions in each shadow's box. There is one shadow box
        /// normally, or two for Double and EmbossOrEngrave. Each shadow box is offset at resolution
        /// 1, passed through MakePositive and rotated. A shadow offset left or up gives the result
        /// a negative Left or Top.
        /// </summary>
        private static void AddRotationAndShadow(TShapeProperties sp, TUIRectangle r, ref TUIRectangle finalRect, double rot)
        {
            RotateBox(sp, finalRect, ref finalRect, rot);

            if (sp.HasShadow ())
            {
                int n = 1;

                TShadowType shadowType = TShadowType.Offset;
                if (sp.ShapeOptions != null) shadowType = (TShadowType)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

                if (shadowType == TShadowType.Double || shadowType == TShadowType.EmbossOrEngrave)
                    n = 2;

                for (int i = 0; i < n; i++)
                {
                    TUIRectangle s = r;
                    OffsetToShadow(1, sp, ref s, i + 1);
                    s.MakePositive();

                    RotateBox(sp, s, ref s, rot);
                    finalRect = TUIRectangle.Union(s, finalRect);
                }
            }
        }

        /// <summary>
        /// Gives the X of p rotated about center in a y-down plane, where sinOff and cosOff are the
        /// sine and cosine of the angle. Y is left unchanged. Example: center (0,0), p (1,0) and 90
        /// degrees give X 0.
        /// </summary>
        public static void RotateX(TPointF center, double sinOff, double cosOff, ref TPointF p)
        {
			p.X = center.X + (p.X - center.X) * cosOff - (center.Y - p.Y) * sinOff;
        }
        
        /// <summary>
        /// The Y counterpart of RotateX, leaving X unchanged. Example: center (0,0), p (1,0) and 90
        /// degrees give Y -1.
        /// </summary>
        public static void RotateY(TPointF center, double sinOff, double cosOff, ref TPointF p)
        {
			p.Y = center.Y - ((p.X - center.X) * sinOff + (center.Y - p.Y) * cosOff);
        }

        /// <summary>
        /// Replaces output with the axis-aligned bounds of output turned about input's centre. The
        /// angle is negated and normalised to [0,360). For angles in [90,180] and [270,360), the
        /// corner pairs are exchanged first. Two corners then give the X extent and the other two
        /// the Y extent. A rotation of zero leaves output unchanged.
        /// </summary>
        private static void RotateBox(TShapeProperties sp, TUIRectangle input, ref TUIRectangle output, double rotation)
        {
            if (rotation == 0) return;

            double rot = -rotation;
            for (; rot < 0; rot += 360);
            rot %= 360;

            bool keepCorners = rot < 90 || (rot > 180 && rot < 270);

            TPointF topRight = new TPointF(output.Right, output.Bottom);
            TPointF bottomLeft = new TPointF(output.Left, output.Top);
            TPointF topLeft = new TPointF(output.Right, output.Top);
            TPointF bottomRight = new TPointF(output.Left, output.Bottom);

            if (!keepCorners)
            {
                var tmp = topRight;
                topRight = topLeft;
                topLeft = tmp;
                var tmp2 = bottomLeft;
                bottomLeft = bottomRight;
                bottomRight = tmp2;
            }

            TPointF center = new TPointF((input.Left + input.Right) / 2, (input.Top + input.Bottom) / 2);

            double cosOff = Math.Cos(rot * Math.PI / 180);
            double sinOff = Math.Sin(rot * Math.PI / 180);

            RotateX(center, sinOff, cosOff, ref topRight);
            RotateX(center, sinOff, cosOff, ref bottomLeft);

            RotateY(center, sinOff, cosOff, ref topLeft);
            RotateY(center, sinOff, cosOff, ref bottomRight);

            output = TUIRectangle.FromLTRB(Math.Min(topRight.X, bottomLeft.X), Math.Min(topLeft.Y, bottomRight.Y), Math.Max(topRight.X, bottomLeft.X), Math.Max(topLeft.Y, bottomRight.Y));
        }

        /// <summary>
        /// Writes one object as an SVG document to stream, or returns it as a string when stream is
        /// null. When a stream is given, the returned string is empty. Sizing uses CalcImageSize at
        /// 90 dpi. Returns null for comments not printed as displayed, for objects with no anchor,
        /// and when sizing fails.
        /// </summary>
        internal static string RenderObjectToSvg(Stream stream,ExcelFile xls, int objectIndex, TShapeProperties sp, TUIColor background, double imageScale, TSVGExportType exportType, string idPrefix, string title,
            string description, IEnumerable<TSVGAttribute> additionalAttributes, Encoding encoding, bool excelPrinting, out TPointF offset, out TUIRectangle visAerial)
        {
            offset = TPointF.Empty;
            visAerial = TUIRectangle.Empty;
            TUISize unitRect = TUISize.Empty;

            if (sp.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed)
                return null;

            TClientAnchor a = sp.NestedAnchor;
            if (a == null) return null;

            TShapeList c = new TShapeList();
            sp.ObjectIndex = objectIndex;
            c.AddShape(sp);


            double width; double height;
            TUIRectangle r;
            int imageWidth; int imageHeight;
            double translateX = 0; double translateY = 0;

            if (!CalcImageSize(xls, 90, imageScale, sp, ref offset, ref visAerial, ref unitRect, a, out width, out height, out r, out imageWidth, out imageHeight, out translateX, out translateY)) return null;
					
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings xmlSettings = new XmlWriterSettings();

            if (encoding != null)
                xmlSettings.Encoding = encoding;
            else
                xmlSettings.Encoding = new UTF8Encoding(false);

            // Only the default export type gets an XML declaration, which is written by hand below
            // with the encoding name and standalone set to no.
            xmlSettings.OmitXmlDeclaration = exportType != default(TSVGExportType);

            XmlWriter tw = (stream == null) ? XmlWriter.Create(sb, xmlSettings) : XmlWriter.Create(stream, xmlSettings);
            using (tw)
            using (InputModel h = new InputModel())
			{
                if (exportType == default(TSVGExportType))
                {
                    string encodingStr = encoding == null ? "utf-8" : encoding.WebName;
                    tw.WriteProcessingInstruction("xml", @"version=""1.0"" encoding=""" + encodingStr + @""" standalone=""no""");
                }

				TSVGGraphics g = new TSVGGraphics(tw, idPrefix, false);
				// The SVG size is the object's size in points, including nesting but before
				// rotation and shadows.
				g.CreateIfNeeded(title, description, new TUISize(width, height), additionalAttributes);
                g.CreateSFormat();
				try
				{
					var rotationProvider = new NodeEndPoints(new TUIRectangle(translateX, translateY, width, height), imageScale);
					var renderer = new TSheetObjectRenderer(xls, g, h, imageScale, THidePrintObjects.None, false, excelPrinting, rotationProvider, visAerial, null);
					// Here the printing call runs first, so a printed comment is written before
					// the non-comment drawing.
					renderer.DrawObjects(xls, c, TXlsCellRange.FullRange(), r, r, true, true); //Print printing.
					renderer.DrawObjects(xls, c, TXlsCellRange.FullRange(), r, r, true, false); //Print without printing.
                }
                finally
                {
					g.DestroySFormat();
                }

				g.FindOneByIdAs();

                tw.WriteEndDocument();
            }
            // sb holds output only when no stream was given.
            return sb.ToString();
        }

		#region Comments 
		/// <summary>
		/// Refills comments with the text, row and column of each comment whose object id is above
		/// 0, keyed by that id. A later comment with the same id replaces an earlier one. When xls
		/// is null, or comments are not printed as displayed, the dictionary is left empty. Rows,
		/// and the comments within each row, are counted from 1.
		/// </summary>
		public static void CollectPrintedComments(ExcelFile xls, Dictionary<int, NamedNode> comments)
		{
			comments.Clear();
            if (xls == null || xls.PrintComments != TPrintComments.AsDisplayed) return;

			for (int i = 1; i <= xls.CommentRowCount(); i++)
			{
				for (int j = 1; j <= xls.CommentCountRow(i); j++)
				{
					TRichString rs = xls.GetCommentRow(i, j);

					TCommentProperties cp = xls.GetCommentPropertiesRow(i,j);
                    if (cp != null && cp.ObjId > 0)
					{
						int col = xls.GetCommentRowCol(i, j);
						comments[cp.ObjId] = new NamedNode(rs, i, col);
					}
				}
			}
		}

		#endregion
    }
}
