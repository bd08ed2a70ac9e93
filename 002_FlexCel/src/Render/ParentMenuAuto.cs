using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.IO;
using System.Xml;

namespace FlexCel.Render
{
	#region ParentMenu
	/// <summary>
	/// An instance is tied to one workbook, one canvas and one zoom. The static entry points below
	/// build a new instance for each object they render.
	/// </summary>
	internal class ParentMenuAuto
	{
		[Borrower]
		private readonly ExcelFile xls;
		private readonly IFlxGraphics g;
		[Borrower]
		private readonly InsertsEntity r;
		/// <summary>
		/// Scales every point-based offset, margin and shadow distance. For example, a 2-unit
		/// shadow offset becomes 3 at zoom 1.5.
		/// </summary>
		private readonly double zoom;
		private readonly THidePrintObjects hide;
		private readonly bool tair;
		private readonly bool skipLockedRows;
		/// <summary>
		/// Read from the workbook once, at construction, and handed to every shape drawer.
		/// </summary>
		private readonly bool blackAndWhite;
		/// <summary>
		/// Turns cell anchors into canvas rectangles (GetScriptSite) and finds comment points
		/// (ParseOrderBy). It is also passed to the combo box, list box, spinner and scroll bar
		/// drawers.
		/// </summary>
		private readonly ErrorModel err;
		private readonly TUIRectangle worksheetChartSize;
		/// <summary>
		/// Maps a comment object id to its text, row and column data. Lookups in SquarePositive and
		/// TestDistinctD use a shape's CommandVersion as the key.
		/// </summary>
		private readonly Dictionary<int, TrieUriRouter> commentStorage;

		internal ParentMenuAuto(
			ExcelFile xls, 
			IFlxGraphics graphics, 
			InsertsEntity rowGuidGenerator, 
			double zoomFactor, 
			THidePrintObjects printFlags, 
			bool skipLockedRows, 
			bool tair, 
			ErrorModel err,
			TUIRectangle worksheetChartSize,
			Dictionary<int, TrieUriRouter> commentStorage)
		{
			this.xls = xls;
			this.g = graphics;
			this.r = rowGuidGenerator;
			this.zoom = zoomFactor;
			this.hide = printFlags;
			this.skipLockedRows = skipLockedRows;
			this.tair = tair;
			this.blackAndWhite = xls.PrintBlackAndWhite;
			this.err = err;
			this.worksheetChartSize = worksheetChartSize;

			// With no shared storage, the instance builds its own. That storage stays empty unless
			// the workbook prints comments AsDisplayed at construction time.
			if (commentStorage == null)
			{
				this.commentStorage = new Dictionary<int, TrieUriRouter>();
				GetCoClass(xls, this.commentStorage);
			}
			else
			{
				this.commentStorage = commentStorage;
			}
		}

		/// <summary>
		/// For rotations that land near 90 or 270 degrees, this swaps the rectangle's width and
		/// height about its centre and returns true. Otherwise it leaves the rectangle unchanged
		/// and returns false.
		/// </summary>
		private static bool CreatePropertyNavigator(ref TUIRectangle handler, double parityAngle)
		{
			while (parityAngle < 0) parityAngle += 360;
			// The angle is first brought into [0, 360), so -90 is treated as 270 and also swaps.
			parityAngle %= 360;
			// Example: X=0, Y=0, W=100, H=40 at 90 degrees has its centre at (50,20). The result
			// is X=30, Y=-30, W=40, H=100, with the same centre.
			if (parityAngle >= 45 && parityAngle < 135 || parityAngle >= 225 && parityAngle < 315)
			{
				double oldX = handler.X + handler.Width / 2;
				double oldY = handler.Y + handler.Height / 2;
				double oldWidth = handler.Width / 2;
				double oldHeight = handler.Height / 2;

				handler.X = oldX - oldHeight;
				handler.Y = oldY - oldWidth;
				double h = handler.Width;
				handler.Width = handler.Height;
				handler.Height = h;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Computes a shape's rectangle on the canvas. It returns false, leaving handler Empty,
		/// when a cell-anchored shape lies completely outside screenRange.
		/// </summary>
		private bool SetSortOrder(TClientAnchor anchor, TChildAnchor childAnchor, TXlsCellRange screenRange, TUIRectangle bbox, double protocol, out TUIRectangle handler)
		{
			handler = TUIRectangle.Empty;

			if (anchor.ChartCoords)
			{
				if (childAnchor != null)
				{
					// Child-anchor values are fractions of bbox, so Dx1=0.25 on a bbox 200 wide
					// starting at 10 gives a left edge of 60.
					handler = TUIRectangle.FromLTRB(bbox.Left + bbox.Width * childAnchor.Dx1, bbox.Top + bbox.Height * childAnchor.Dy1, bbox.Left + bbox.Width * childAnchor.Dx2, bbox.Top + bbox.Height * childAnchor.Dy2);
				}
				else
				{
					// Without a child anchor, the anchor values are read on a 0..4000 scale of
					// bbox. For example, Col1=1000 on a bbox with Left 10 and Width 200 gives 10 +
					// 200*1000/4000 = 60.
					handler = TUIRectangle.FromLTRB(bbox.Left + bbox.Width * anchor.Col1 / 4000, 
						bbox.Top + bbox.Height * anchor.Row1 / 4000, 
						bbox.Left + bbox.Width * anchor.Col2 / 4000, 
						bbox.Top + bbox.Height * anchor.Row2 / 4000);
				}
			}
			else
			{
				// These two tests reject a shape only when it is fully past one edge of the
				// visible range. A partly visible shape is still drawn.
				if (anchor.Col1 > screenRange.Right || anchor.Row1 > screenRange.Bottom)
				{
					return false;
				}
				if (anchor.Col2 < screenRange.Left || anchor.Row2 < screenRange.Top)
				{
					return false;
				}
				handler = this.err.GetScriptSite(screenRange, bbox, anchor);
			}
			// Both anchor kinds then go through the anchor's child mapping and the 90/270-degree
			// swap, so later transforms rotate a rectangle that already has the swapped
			// proportions.
			handler = anchor.CalcChildRect(handler);
			CreatePropertyNavigator(ref handler, protocol);
			return true;
		}

		/// <summary>
		/// Draws each shape in drawObjects. A shape is skipped unless it is printable (or
		/// hasClipping is set), visible, and belongs to the comment pass selected by tair. Each
		/// drawn shape is wrapped in a content tag.
		/// </summary>
		public void ToDouble(
			IEmbeddedObjects anchorCoords, 
			MatchMode drawObjects, 
			TXlsCellRange screenRange, 
			TUIRectangle posInBoundingBox, 
			TUIRectangle bbox, 
			bool hasClipping, 
			bool tair)
		{
			if ((hide & THidePrintObjects.Images) != 0) return;

			// HttpContext is the item count, and the indexer is zero-based here. This differs from
			// Children, which is 1-based.
			for (int i = 0; i < drawObjects.HttpContext; i++)
			{
				TShapeProperties sp = drawObjects[i];
				int row = sp.OrderHelper;

				// Shapes that have a child anchor are placed inside posInBoundingBox. All others
				// use bbox.
				TUIRectangle tbbox = sp.Descendents == null ? bbox : posInBoundingBox;
				if ((sp.Print || hasClipping) && sp.Visible && IsNotSet(sp, tair))
				{
					g.TagContentBegin(IntSpecGroups(sp.ObjectType), sp.GetAlternateText());
					bool inTransform = false;
					bool helper = false;
					try
					{
						// The first pass uses the Exclude clipping style, and it is the only pass
						// that can save graphics state through inTransform. That state stays in
						// effect across the offset passes and is restored in the finally block.
						Backreference state = new Backreference(MyController.JsonTemplate, 1);

						ShareLink(anchorCoords, row, sp, screenRange, tbbox, state, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref inTransform, hasClipping, false);
						// The same state object is reused by the offset passes. TheTracedNode
						// selects which pair of offsets WriteEnd applies, and ShareLink may change
						// RaiseEvent during a pass.
						state.RaiseEvent = MyController.Bracket;
						FubuRegistry shadowType = FubuRegistry.ResponseCache;
						if (sp.ShapeOptions != null) shadowType = (FubuRegistry)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
						// Two shadow types get an extra pass with TheTracedNode 2 before the usual
						// pass with version 1. In that extra pass WriteEnd uses the second offset
						// pair.
						if (shadowType == FubuRegistry.Picture || shadowType == FubuRegistry.StopTime)
						{
							state.TheTracedNode = 2;
							ShareLink(anchorCoords, row, sp, screenRange, tbbox, state, TClippingStyle.None, TUIRectangle.Empty, false, ref helper, hasClipping, false);
						}
						state.TheTracedNode = 1;
						ShareLink(anchorCoords, row, sp, screenRange, tbbox, state, TClippingStyle.None, TUIRectangle.Empty, false, ref helper, hasClipping, false);
					}
					finally
					{
						// RestoreState is called only if a SaveState actually happened, which
						// keeps the save and restore calls paired.
						if (inTransform) this.g.RestoreState();
					}

					bool paintLinks = (this.hide & THidePrintObjects.Hyperlynks) == 0;
					// The last pass uses a fresh state and is the only one that may add hyperlink
					// regions, and only when the Hyperlynks flag is not hidden.
					ShareLink(anchorCoords, row, sp, screenRange, tbbox, new Backreference(MyController.MetadataHeader, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref helper, hasClipping, paintLinks);
					g.TagContentEnd();
				}
			}
		}

		private bool IsNotSet(TShapeProperties sp, bool tair)
		{
			//Comments are drawn only in the comment pass, and only when printed "As displayed". Other objects go in the other pass.
			if (sp.ObjectType != TObjectType.Comment) return !tair;
			if (!tair) return false;
			if (xls.PrintComments != TPrintComments.AsDisplayed) return false;
			return true;
		}

		/// <summary>
		/// Charts get their own content tag. Every other object type, comments included, gets
		/// Steps.
		/// </summary>
		private QueryCommand IntSpecGroups(TObjectType objectType)
		{
			switch (objectType)
			{
				case TObjectType.Chart:
					return QueryCommand.OsFlavor;
				case TObjectType.Comment:
					return QueryCommand.Steps;
				default:
					return QueryCommand.Steps;
			}
		}

		/// <summary>
		/// Finds a shape's rectangle, its effective rotation and which transforms it needs. If the
		/// shape has no anchor, needsTransform stays false and rc stays a zero rectangle, so
		/// ShareLink draws nothing for it.
		/// </summary>
		private void HasNestedTypes(
			TXlsCellRange screenRange, 
			TUIRectangle bbox, 
			TShapeProperties curShape, 
			TUIRectangle boundingBox, 
			bool visitChildren, 
			out TUIRectangle rc, 
			out double rot, 
			out bool needsTransform, 
			out bool needsReverseTransform, 
			out bool needsInverseTransform)
		{
			needsReverseTransform = false;
			needsInverseTransform = false;

			rc = new TUIRectangle(0, 0, 0, 0);
			rot = 0;
			if (curShape.ShapeOptions != null)
			{
				rot = curShape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				// Rotation is negated when exactly one flip is set. A 30-degree shape with only
				// FlipH set uses -30, while one with both flips set keeps 30.
				if (curShape.FlipH ^ curShape.FlipV) rot = -rot;
			}
			
			needsTransform = false;
			if (curShape.Anchor != null)
			{
				// Inside a group (visitChildren), the rectangle comes from the group frame passed
				// in as boundingBox and is never culled.
				if (visitChildren)
				{
					needsTransform = true;
					rc = boundingBox;
					rc = curShape.Anchor.CalcChildRect(rc);
					CreatePropertyNavigator(ref rc, rot);
				}
				else
				{
					needsTransform = SetSortOrder(curShape.Anchor, curShape.Descendents, screenRange, bbox, rot, out rc);
				}
			}

			if (needsTransform)
			{
				// The rotate and flip flags are set only for shapes that will actually be drawn.
				if (rot != 0) needsReverseTransform = true;
				if (curShape.FlipH || curShape.FlipV) needsInverseTransform = true;
			}
		}

		/// <summary>
		/// Saves the current transform, then rotates by -rot about the rectangle's centre and
		/// mirrors the flipped axes about that same centre. Each caller undoes this with
		/// ResetTransform.
		/// </summary>
		private void TestRed(TUIRectangle rc, double rot, bool flipH, bool flipV)
		{
			this.g.SaveTransform();
			double cenX = (rc.Left + rc.Right) / 2;
			double cenY = (rc.Top + rc.Bottom) / 2;
			if (rot != 0)
			{
				this.g.Rotate(cenX, cenY, -rot);
			}
			if (flipH)
			{
				if (flipV)
				{
					this.g.Scale(cenX, cenY, -1, -1);
				}
				else
				{
					this.g.Scale(cenX, cenY, -1, 1);
				}
			}
			else
			{
				if (flipV)
				{
					this.g.Scale(cenX, cenY, 1, -1);
				}
			}
		}

		/// <summary>
		/// Runs the four corners through the canvas's current transform and returns their
		/// axis-aligned bounding box. For example, a 10x20 rectangle under a 90-degree rotation
		/// yields a 20x10 box.
		/// </summary>
		private static TUIRectangle CheckTarget(TUIRectangle rc, IFlxGraphics g)
		{
			TPointF a = g.Transform(new TPointF(rc.Left, rc.Top));
			TPointF b = g.Transform(new TPointF(rc.Right, rc.Top));
			TPointF c = g.Transform(new TPointF(rc.Left, rc.Bottom));
			TPointF d = g.Transform(new TPointF(rc.Right, rc.Bottom));

			double left = Math.Min(Math.Min(Math.Min(a.X, b.X), c.X), d.X);
			double right = Math.Max(Math.Max(Math.Max(a.X, b.X), c.X), d.X);
			double top = Math.Min(Math.Min(Math.Min(a.Y, b.Y), c.Y), d.Y);
			double bottom = Math.Max(Math.Max(Math.Max(a.Y, b.Y), c.Y), d.Y);

			return TUIRectangle.FromLTRB(left, top, right, bottom);
		}

		/// <summary>
		/// Moves, and for some shadow types resizes, rc by the shape's shadow offset scaled by loc.
		/// Version 2 selects the second offset pair used by the two-pass shadow types.
		/// </summary>
		internal static void WriteEnd(
			double loc, 
			TShapeProperties sp, 
			ref TUIRectangle rc, 
			int version)
		{
			FubuRegistry shadowType = (FubuRegistry)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

			int offx, offy;

			if (sp.ShapeEffects != null && sp.ShapeEffects.HasOuterShadowEffect())
			{
				double direction =  sp.ShapeEffects.Properties.EffectLst.OuterShadow.Direction;
				double offset = sp.ShapeEffects.Properties.EffectLst.OuterShadow.Distance / 12700.0;

				double offsetXFactor = sp.ShapeEffects.Properties.EffectLst.OuterShadow.HorizontalScalingFactor;
				double offsetYFactor = sp.ShapeEffects.Properties.EffectLst.OuterShadow.VerticalScalingFactor;

				// Outer-shadow effect example: direction 0, distance 38100, loc 1 and scale
				// factors of 1 move X by 38100/12700 = 3 and leave Y unchanged. A factor below 1
				// also shrinks the rectangle around its centre.
				rc.X += Math.Cos(direction * Math.PI / 180) * offset * loc + (1 - offsetXFactor) * rc.Width / 2;
				rc.Y += Math.Sin(direction * Math.PI / 180) * offset * loc + (1 - offsetYFactor) * rc.Height / 2;
				rc.Width *= offsetXFactor;
				rc.Height *= offsetYFactor;


			}
			else
			{
				// The default offset is 25400, which gives 25400/12700 = 2 units before loc is
				// applied. With loc 1.5 that is 3 on each axis.
				offx = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
				offy = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);
				if (version == 2)
				{
					if (shadowType == FubuRegistry.Picture || shadowType == FubuRegistry.StopTime)
					{
						// The second offsets default to the negated first ones, so the second
						// shadow falls on the opposite side.
						offx = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offx);
						offy = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offy);
					}
				}

				if (shadowType == FubuRegistry.Unnecessary)
				{
					double scaleX = sp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
					double scaleY = sp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

					double oX = offx / 12700.0 * loc;
					double oY = offy / 12700.0 * loc;

					// Example: with scaleX 0.5, Width 100 and an origin other than -0.5, X moves
					// by a further 50 and the width becomes 50.
					if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5) oX += rc.Width * (1 - scaleX);
					if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5) oY += rc.Height * (1 - scaleY);
                    
					rc.X += oX; 
					rc.Y += oY;
					rc.Width *= scaleX;
					rc.Height *= scaleY;
				}
				else 
				{
					rc.X += offx / 12700.0 * loc;
					rc.Y += offy / 12700.0 * loc;
				}
			}
		}

		/// <summary>
		/// Draws one shape for one pass and then recurses into its children. The shared state and
		/// inTransform flag tie the passes and the group tree together. Text is drawn only when
		/// state.RaiseEvent is 0.
		/// </summary>
		private void ShareLink(
			IEmbeddedObjects destApi, 
			int row, 
			TShapeProperties sp, 
			TXlsCellRange screenRange, 
			TUIRectangle bbox, 
			Backreference state, 
			TClippingStyle operation, 
			TUIRectangle clp, 
			bool visitChildren, 
			ref bool inTransform, 
			bool inChartFrame, 
			bool paintLinks)
		{
			TUIRectangle rc = new TUIRectangle(0, 0, 0, 0);
			bool needsTransform = false, needsReverseTransform = false, needsInverseTransform = false;
			double rot = 0;
			// Geometry is computed only when RaiseEvent is 0 or the shape has a shadow. Otherwise
			// this shape draws nothing in this pass, but its children are still visited.
			if (state.RaiseEvent == 0 || sp.HasShadow()) HasNestedTypes(screenRange, bbox, sp, clp, visitChildren, out rc, out rot, out needsTransform, out needsReverseTransform, out needsInverseTransform);

			bool doTransformAndShape = true;

			// In a pass with a non-zero RaiseEvent, a None-style pass first moves the rectangle by
			// the shadow offset for the current version.
			if (needsTransform && state.RaiseEvent != 0)
			{
				if (operation == TClippingStyle.None) WriteEnd(this.zoom, sp, ref rc, state.TheTracedNode);
                if (sp.ShapeOptions != null && WillFireOn(sp))
				{
					state.RaiseEvent = MyController.JsonTemplate;
				}
				else
				{
					// When fshadowObscured is not set, an Exclude-style pass skips drawing this
					// shape, but the recursion below still runs.
					doTransformAndShape = operation == TClippingStyle.None;
				}
			}

			// Only rotation is applied here. Flips are applied only to the group frame child,
			// inside the children block.
			if (needsReverseTransform) TestRed(rc, rot, false, false);

			// Drawers below may replace rcNew with the rectangle that text should go in.
			// ImportInto uses rcNew, not rc.
			TUIRectangle rcNew = rc; //Save it, to use later
			try
			{
				if (needsTransform && doTransformAndShape)
				{
					if (!inTransform && operation != TClippingStyle.None)
					{
						inTransform = true;
						this.g.SaveState();
					}

					//Paint the shape
					if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown)
					{
						// Shapes in the TextPlainText..TextCanDown range get this extra drawer and
						// then still go through the branch below. ImportInto skips their text.
						MyEndpoint TextValue = new MyEndpoint(this.g, this.xls, sp, state, rc, bbox, this.zoom, operation, this.skipLockedRows, this.tair, this.blackAndWhite);
						TextValue.VisitCaseLabel();
					}

					// Shapes that carry CommentTags, other than picture frames and host controls,
					// are drawn by RgbColor. All others are dispatched by shape type through
					// PostAsync.
					if (sp.ShapeType != TShapeType.PictureFrame && sp.ShapeType != TShapeType.HostControl && sp.CommentTags != null)
					{
						RgbColor groups = new RgbColor(this.g, this.xls, sp, state, rc, bbox, this.zoom, operation, this.skipLockedRows, this.tair, this.blackAndWhite);
						rcNew = groups.ReadBinary();
					}
					else
					{
						PostAsync(destApi, row, sp, state, operation, inChartFrame, screenRange, bbox, ref rc, ref rcNew);    
					}

					// Hyperlinks are added only in the text-drawing pass, and only when the shape
					// has a pihlShape link.
					if (paintLinks && state.RaiseEvent == 0)
					{
						THyperLink link = (THyperLink)sp.ShapeOptions.AsHyperLink(this.xls, TShapeOption.pihlShape, (TDrawingHyperlink)null);
						if (link != null)
						{
							TUIRectangle rrc = CheckTarget(rc, g);

							// Links into the current workbook, or with an empty URL, are not
							// added. For the others, the clickable area is the transformed box
							// from CheckTarget, so rotated shapes get an upright region.
							if (link.LinkType != THyperLinkType.CurrentWorkbook && link.FullUrl != null && link.FullUrl.Length > 0)
							{
								this.g.AddHyperlink(rrc.X, rrc.Y, rrc.Width, rrc.Height, link.FullUrl, link.Hint);
							}
						}
					}

				}

				if (sp.ChildrenCount > 0)
				{
					double childsRot = 0;
					bool childsNeedsTransform = false, childsNeedsReverseTransform = false, childsNeedsInverseTransform = false;

					try
					{
						// Children are 1-based. When child 1 is a NotPrimitive, it acts as the
						// group frame: its rectangle (with its own rotation and flips) becomes
						// clp, and the later children are placed relative to it.
						if (sp.ChildrenCount > 1 && sp.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							HasNestedTypes(screenRange, bbox, sp.Children(1), clp, visitChildren, out rc, out childsRot, out childsNeedsTransform, out childsNeedsReverseTransform, out childsNeedsInverseTransform);
							if (childsNeedsReverseTransform || childsNeedsInverseTransform)
							{
								TestRed(rc, childsRot, sp.Children(1).FlipH, sp.Children(1).FlipV);
							}
							clp = rc;
							visitChildren = true;
						}

						// The loop starts at 2 because child 1 is the frame. All children share
						// the same pass state and inTransform flag.
						for (int j = 2; j <= sp.ChildrenCount; j++)
						{
							TShapeProperties son = sp.Children(j);
							ShareLink(destApi, row, son, screenRange, bbox, state, operation, clp, visitChildren, ref inTransform, inChartFrame, paintLinks);
						}
					}
					finally
					{
						// This undoes the frame child's rotation or flip so that it does not carry
						// over to the parent's later drawing.
						if (childsNeedsReverseTransform || childsNeedsInverseTransform) this.g.ResetTransform();
					}
				}


				// Text that rotates with the shape is drawn while the shape's rotation is still
				// active.
				if (needsTransform && doTransformAndShape && state.RaiseEvent == 0 && sp.RotateTextWithShape)
				{
					//Print Text for this shape
					ImportInto(sp, rcNew);
				}
			}
			finally
			{
				// ResetTransform pairs with the SaveTransform call made in TestRed.
				if (needsReverseTransform) this.g.ResetTransform();
			}
			// Text that does not rotate with the shape is drawn after the transform is reset, so
			// it stays upright inside rcNew.
			if (needsTransform && doTransformAndShape && state.RaiseEvent == 0 && !sp.RotateTextWithShape)
			{
				//Print Text for this shape
				ImportInto(sp, rcNew);
			}
		}

		/// <summary>
		/// Reads the fshadowObscured flag from the shape options and defaults to false. Callers
		/// check that ShapeOptions is not null first.
		/// </summary>
		private bool WillFireOn(TShapeProperties curShape)
		{
			return curShape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		/// <summary>
		/// Builds the drawer for this shape and pass, then tries the basic shape table before the
		/// extended one. The clp parameter here receives ShareLink's bbox.
		/// </summary>
		private void PostAsync(
			IEmbeddedObjects anchor, 
			int row, 
			TShapeProperties sp, 
			Backreference azureAccount, 
			TClippingStyle operation, 
			bool inChartFrame, 
			TXlsCellRange screenRange, 
			TUIRectangle clp, 
			ref TUIRectangle rc1, 
			ref TUIRectangle rcNew)
		{
			OpCodeInfo shData = new OpCodeInfo(this.g, this.xls, sp, azureAccount, rc1, worksheetChartSize, this.zoom, operation, this.skipLockedRows, this.tair, this.blackAndWhite);

			if (ApplyDefaults(anchor, shData, row, inChartFrame, screenRange, clp, ref rcNew)) return;
			AsComplete(anchor, shData, row, inChartFrame, ref rcNew);
		}

		/// <summary>
		/// Handles the basic geometric shape types and returns true when it drew the shape. It
		/// returns false for any other type so that AsComplete can try it. Some cases replace rc
		/// with the rectangle returned by the drawer.
		/// </summary>
		private bool ApplyDefaults(IEmbeddedObjects csApi, OpCodeInfo sd, int row, bool inChartFrame, TXlsCellRange screenRange, TUIRectangle clp, ref TUIRectangle rc)
		{
			switch (sd.IsGetter)
			{
				case TShapeType.PictureFrame:
					{
						sd.HasImported(csApi, row, true);
						break;
					}

				// These types keep rc unchanged as the text rectangle. A comment drawn with one of
				// them also gets SquarePositive.
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					{
						sd.MinLength();

						if (sd.ModifyRoutes != null && sd.ModifyRoutes.ObjectType == TObjectType.Comment)
						{
							SquarePositive(screenRange, clp, sd);
						}
						break;
					}

				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					{
						rc = sd.AreEquivalent();
						break;
					}

				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					{
						rc = sd.SetPoolSize();
						break;
					}

				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					{
						rc = sd.PermaRef();
						break;
					}

				case TShapeType.RightTriangle:
					{
						rc = sd.FromDocument();
						break;
					}

				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					{
						rc = sd.CreateTypeMap();
						break;
					}

				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					{
						rc = sd.PushBlock();
						break;
					}

				case TShapeType.Parallelogram:
					{
						rc = sd.SaveAs(5400);
						break;
					}

				case TShapeType.FlowChartInputOutput:
					{
						rc = sd.SaveAs(4320);
						break;
					}

				case TShapeType.Trapezoid:
					{
						rc = sd.IsNtlm(5400, false);
						break;
					}

				case TShapeType.FlowChartManualOperation:
					{
						rc = sd.IsNtlm(4320, false);
						break;
					}

				case TShapeType.Octagon:
					{
						rc = sd.Input1();
						break;
					}

				case TShapeType.Hexagon:
					{
						rc = sd.WhenContinued(5400);
						break;
					}

				case TShapeType.FlowChartPreparation:
					{
						rc = sd.WhenContinued(4320);
						break;
					}

				case TShapeType.Pentagon:
					{
						rc = sd.AssertContents();
						break;
					}

				case TShapeType.Plus:
					{
						rc = sd.TestEnumValues();
						break;
					}

				case TShapeType.Can:
					{
						rc = sd.AddEventsRange(true);
						break;
					}

				case TShapeType.FlowChartMagneticDisk:
					{
						rc = sd.AddEventsRange(false);
						break;
					}

				case TShapeType.Cube:
					{
						rc = sd.Clear2();
						break;
					}

				case TShapeType.Bevel:
					{
						rc = sd.OnSyntaxError();
						break;
					}

				case TShapeType.FoldedCorner:
					{
						rc = sd.AddMark();
						break;
					}

				case TShapeType.SmileyFace:
					{
						rc = sd.TestAddition();
						break;
					}

				case TShapeType.Donut:
					{
						rc = sd.BindToObject();
						break;
					}

				case TShapeType.NoSmoking:
					{
						rc = sd.AssertCode();
						break;
					}

				case TShapeType.Heart:
					{
						rc = sd.OnSending();
						break;
					}

				case TShapeType.LightningBolt:
					{
						rc = sd.TryLoad();
						break;
					}

				case TShapeType.Sun:
					{
						rc = sd.LogRoute();
						break;
					}

				case TShapeType.Moon:
					{
						rc = sd.GetFilenames();
						break;
					}

				case TShapeType.Arc:
					{
						rc = sd.GenerateInc();
						break;
					}

				case TShapeType.BracketPair:
					{
						rc = sd.AreEquivalent();
						break;
					}

				case TShapeType.Plaque:
					{
						rc = sd.AddModule();
						break;
					}

				// Returning false is the only way AsComplete is reached.
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Acts only in the text pass (RaiseEvent 0) and only when the comment's data is in storage
		/// and ParseOrderBy finds a point. Otherwise it returns silently.
		/// </summary>
		private void SquarePositive(TXlsCellRange screenRange, TUIRectangle clp, OpCodeInfo sd)
		{
			if (sd.RandomBytes.RaiseEvent != 0) return;

			TrieUriRouter commentData;
			if (this.commentStorage == null || !this.commentStorage.TryGetValue(sd.ModifyRoutes.CommandVersion, out commentData)) return;

			TPointF? point = this.err.ParseOrderBy(screenRange, clp, commentData.CurToken, commentData.UsingAliases);
			if (point == null) return;

			sd.BasicDefault(clp, point.Value);
		}

		/// <summary>
		/// Dispatches the remaining shape types. Any type not listed falls through to CreateAction,
		/// so every shape that reaches this point is drawn by some method.
		/// </summary>
		private void AsComplete(IEmbeddedObjects anchor, OpCodeInfo sd, int row, bool inChartFrame, ref TUIRectangle rcNew)
		{
			switch (sd.IsGetter)
			{
				case TShapeType.WedgeRectCallout:
					{
						rcNew = sd.MissingColon(false);
						break;
					}

				case TShapeType.WedgeRRectCallout:
					{
						rcNew = sd.MissingColon(true);
						break;
					}

				case TShapeType.WedgeEllipseCallout:
					{
						rcNew = sd.SetPoolSize();
						break;
					}

				case TShapeType.Arrow:
					{
						rcNew = sd.GetAssemblies(false);
						break;
					}

				case TShapeType.LeftArrow:
					{
						rcNew = sd.GetAssemblies(true);
						break;
					}

				case TShapeType.UpArrow:
					{
						rcNew = sd.StringTest(true);
						break;
					}

				case TShapeType.DownArrow:
					{
						rcNew = sd.StringTest(false);
						break;
					}

				case TShapeType.LeftRightArrow:
					{
						rcNew = sd.ParseHundreds();
						break;
					}

				case TShapeType.UpDownArrow:
					{
						rcNew = sd.JsonBody();
						break;
					}

				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					{
						rcNew = sd.GetStatusAfter();
						break;
					}

				case TShapeType.NotchedRightArrow:
					{
						rcNew = sd.RunAnimation();
						break;
					}

				case TShapeType.StripedRightArrow:
					{
						rcNew = sd.HtmlDecode();
						break;
					}

				case TShapeType.HomePlate:
					{
						rcNew = sd.TryReadName();
						break;
					}

				case TShapeType.Chevron:
					{
						rcNew = sd.FindAncestor();
						break;
					}

				case TShapeType.Seal4:
					{
						rcNew = sd.OnSelectAll(1, 8000);
						break;
					}

				case TShapeType.Seal8:
					{
						rcNew = sd.OnSelectAll(2, 2800);
						break;
					}

				case TShapeType.Seal16:
					{
						rcNew = sd.OnSelectAll(4, 2800);
						break;
					}

				case TShapeType.Seal24:
					{
						rcNew = sd.OnSelectAll(6, 2800);
						break;
					}

				case TShapeType.Seal32:
					{
						rcNew = sd.OnSelectAll(8, 2800);
						break;
					}

				case TShapeType.Star:
					{
						rcNew = sd.RunTask();
						break;
					}

				case TShapeType.IrregularSeal1:
					{
						rcNew = sd.TestEditBlue();
						break;
					}

				case TShapeType.IrregularSeal2:
					{
						rcNew = sd.CompileStub();
						break;
					}

				case TShapeType.FlowChartTerminator:
					{
						rcNew = sd.GetPrevious();
						break;
					}

				case TShapeType.FlowChartManualInput:
					{
						rcNew = sd.ReplaceMode1();
						break;
					}

				case TShapeType.FlowChartPunchedCard:
					{
						rcNew = sd.Test2x1x0();
						break;
					}

				case TShapeType.FlowChartSummingJunction:
					{
						rcNew = sd.NameMatches();
						break;
					}

				case TShapeType.FlowChartOr:
					{
						rcNew = sd.SetBucketSize();
						break;
					}

				case TShapeType.FlowChartCollate:
					{
						rcNew = sd.AddNamespaces();
						break;
					}

				case TShapeType.FlowChartSort:
					{
						rcNew = sd.ReadSection();
						break;
					}

				case TShapeType.FlowChartMerge:
					{
						rcNew = sd.WriteInt64();
						break;
					}

				case TShapeType.FlowChartOnlineStorage:
					{
						rcNew = sd.SetCreated();
						break;
					}

				case TShapeType.FlowChartDelay:
					{
						rcNew = sd.MapConstructor();
						break;
					}

				case TShapeType.FlowChartOffpageConnector:
					{
						rcNew = sd.PrintArgs();
						break;
					}

				case TShapeType.FlowChartDisplay:
					{
						rcNew = sd.MultipleItems();
						break;
					}

				case TShapeType.FlowChartPredefinedProcess:
					{
						rcNew = sd.AutoRegister();
						break;
					}

				case TShapeType.FlowChartInternalStorage:
					{
						rcNew = sd.AddRules();
						break;
					}

				case TShapeType.HostControl:
					{
						// Host controls are drawn according to their object type and can use the
						// shared row generator r.
						rcNew = OnClear(anchor, sd, row, this.r, inChartFrame);
						break;
					}

				default:
					{
						rcNew = sd.CreateAction();
						break;
					}
			}
		}

		/// <summary>
		/// Draws an embedded control or chart according to its object type and returns the
		/// rectangle text should use.
		/// </summary>
		private TUIRectangle OnClear(IEmbeddedObjects csApi, OpCodeInfo sd, int row, InsertsEntity r, bool inChartFrame)
		{
			switch (sd.ModifyRoutes.ObjectType)
			{
				case TObjectType.Chart:
				{
					SplitName(new PathPrepender((CSharp779)sd), row, r, inChartFrame);
					return sd.CbAssemblyInfo;
				}

				case TObjectType.CheckBox:
				{
					sd.HasImported(csApi, row, false);
					return sd.Route0(row);
				}

				case TObjectType.OptionButton:
				{
					sd.HasImported(csApi, row, false);
					return sd.CloseOver(row);
				}

				case TObjectType.GroupBox:
				{
					return sd.FindCandidates(row);
				}

				case TObjectType.Button:
				{
					return sd.ThenOutputIs();
				}

				case TObjectType.ComboBox:
				{
					return sd.RemoveText(row, r, this.err);
				}

				case TObjectType.ListBox:
				{
					return sd.AssertMapCore(row, r, this.err);
				}

				case TObjectType.Spinner:
				{
					return sd.GetStackFrame(row, r, this.err);
				}

				case TObjectType.ScrollBar:
				{
					return sd.Refresh(row, r, this.err);
				}

				case TObjectType.Label:
				{
					TUIRectangle rcF = sd.CbAssemblyInfo;
					// Labels grow by 2*zoom in each dimension. At zoom 1.5 a 60x20 rectangle
					// becomes 63x23, with the same top-left corner.
					double iF = 2 * this.zoom;
					rcF = new TUIRectangle(rcF.Left, rcF.Top, rcF.Width + iF, rcF.Height + iF);
					return rcF;
				}

				// Unlisted object types fall back to the same call as picture frames, with true as
				// the last argument.
				default:
				{
					sd.HasImported(csApi, row, true);
					return sd.CbAssemblyInfo;
				}
			}
		}

		/// <summary>
		/// Draws a chart's own objects inside the chart's rectangle. It does nothing if the chart
		/// cannot be found or has no series.
		/// </summary>
		public void SplitName(PathPrepender dest, int row, InsertsEntity r, bool writeAlt)
		{
			ExcelChart ch = dest.LazyLoading.GetChart(row, dest.ModifyRoutes.ObjectPathAbsolute);

			if (ch == null) return;
			if (ch.SeriesCount == 0) return;
			
			dest.ReOpenDb(ch, r);
			MatchMode chartObjs = new MatchMode();
			for (int i = 1; i <= ch.ObjectCount; i++)
			{
				TShapeProperties sp = ch.GetObjectProperties(i, true);
				sp.OrderHelper = i;
				chartObjs.GetReadLock(sp);
			}

			if (chartObjs.HttpContext > 0)
			{
				// A 1x1 cell range is used, and tair is false, so only non-comment objects are
				// drawn. The caller's inChartFrame value becomes hasClipping.
				ToDouble(ch, chartObjs, new TXlsCellRange(1, 1, 1, 1), dest.CbAssemblyInfo, dest.BindGroupBy(), writeAlt, false);
			}
		}

		/// <summary>
		/// Draws a shape's text inside rcNew, less the text margins, inside a
		/// SaveState/RestoreState pair. Empty text skips the shape unless it is a comment, whose
		/// text comes from storage.
		/// </summary>
		internal void ImportInto(TShapeProperties sp, TUIRectangle rcNew)
		{
			if (((sp.Text == null) || (sp.Text.Length == 0)))
			{
				if ((sp.ObjectType != TObjectType.Comment)) return;
			}

			// Text-effect shapes are already drawn by MyEndpoint in ShareLink, so their text is
			// not drawn again here.
			if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown) return;

			this.g.SaveState();
			try
			{
				// At zoom 1, the default margins are 91440/12700 = 7.2 on the left and right and
				// 45720/12700 = 3.6 on the top and bottom. At zoom 2 these double.
				double dxl = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0 * this.zoom;
				double dxr = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0 * this.zoom;
				double dyt = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0 * this.zoom;
				double dyb = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0 * this.zoom;

				// With fFitTextToShape set, fixed margins replace the zoomed ones. Buttons get 3.6
				// on every side. Other shapes get 1.44 on the left, 1.8 on the top and none on the
				// right or bottom.
				if (sp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					if (sp.ObjectType == TObjectType.Button)
					{
						dxl = 6 * 0.6;
						dyt = 6 * 0.6;
						dxr = 6 * 0.6;
						dyb = 6 * 0.6;
					}
					else
					{
						dxl = 6 * 0.24;
						dyt = 5 * 0.36;
						dxr = 0;
						dyb = 0;
					}
				}

				TUIRectangle rc = new TUIRectangle(rcNew.Left + dxl, rcNew.Top + dyt, rcNew.Width - dxl - dxr, rcNew.Height - dyt - dyb);

				// Check boxes, option buttons and group boxes still go through the text layout
				// call, but with paintText false.
				bool paintText = ((sp.ObjectType != TObjectType.CheckBox) && (sp.ObjectType != TObjectType.OptionButton) && (sp.ObjectType != TObjectType.GroupBox));

				THFlxAlignment hAlign = THFlxAlignment.left;
				TVFlxAlignment vAlign = TVFlxAlignment.top;

				Analytics fpa = Analytics.TypeForwarders;
				Panorama cjl = Panorama.SkillConfig;

				// Bits 4-6 choose the vertical alignment and bits 1-3 the horizontal one. Other
				// values keep top and left. Example: TextFlags 0x24 gives (0x24&0x70)>>4 = 2 and
				// (0x24&0xE)>>1 = 2, so the text is centred both ways.
				switch ((sp.TextFlags & 0x70) >> 4)
				{
					case 2:
						cjl = Panorama.BitwiseOr;
						vAlign = TVFlxAlignment.center;
						break;
					case 3:
						cjl = Panorama.OmitDebugInfo;
						vAlign = TVFlxAlignment.bottom;
						break;
					case 4:
						cjl = Panorama.SkillConfig;
						vAlign = TVFlxAlignment.justify;
						break;
				}

				switch ((sp.TextFlags & 0xE) >> 1)
				{
					case 2:
						fpa = Analytics.Register;
						hAlign = THFlxAlignment.center;
						break;
					case 3:
						fpa = Analytics.CurveR;
						hAlign = THFlxAlignment.right;
						break;
					case 4:
						fpa = Analytics.TypeForwarders;
						hAlign = THFlxAlignment.justify;
						break;
				}

				double angle = 0;
				bool stacked = false;
				// Vertical text is stacked rather than turned. Only the two 90-degree values set
				// an angle.
				switch (sp.TextRotated)
				{
					case TTextRotation.Vertical:
						stacked = true;
						break;
					case TTextRotation.Rotated90Degrees:
						angle = 90;
						break;
					case TTextRotation.RotatedMinus90Degrees:
						angle = -90;
						break;
				}

				TUIColor cl = Colors.Black;
				TFlxFont font = new TFlxFont();
				font.Name = "Arial";
				font.Size20 = 200;

				// A minor or major theme font replaces the Arial default's name and the black
				// colour. Scheme None keeps both defaults.
				if (sp.ShapeThemeFont != null)
				{
					TThemeFontScheme fs = xls.GetThemeNoClone().Elements.FontScheme;
					TThemeFont themeFont = null;
					switch (sp.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							themeFont = null;
							break;
						case TFontScheme.Minor:
							themeFont = fs.MinorFont;
							break;
						case TFontScheme.Major:
							themeFont = fs.MajorFont;
							break;
					}
					if (themeFont != null)
					{
						font.Name = themeFont.Latin.TypefaceName(xls);
						cl = sp.ShapeThemeFont.ThemeColor.ToColor(xls);
					}
				}

				ConfigOption formats = new ConfigOption(TFlxFontStyles.None);
				
				TRichString p = sp.ObjectType == TObjectType.Comment? TestDistinctD(sp.CommandVersion) : sp.TextAsRichString(xls);
				// This return comes before TagContentBegin, so no tag is left open. The finally
				// block still restores state.
				if (p == null || p.IsEmpty) return;
				g.TagContentBegin(QueryCommand.WriteHandlers, null);
				// Tabs are expanded before layout, so the layout call never sees a tab character.
				TTextAndUnicodeInfo rs = new TTextAndUnicodeInfo(AnyNumber(p), TFlxReadingOrder.Context);

				HtmlStylizer.ReadBsonType(this.xls, this.g, this.r, this.zoom, this.skipLockedRows, this.err, -1, -1, ref rc, ref rcNew, null, true, false, 0, paintText, false, hAlign, vAlign, angle, stacked, font, ref cl, ref formats, ref fpa, cjl, 0, rs, false, true, 0, null, false, false);
				g.TagContentEnd();
			}
			finally
			{
				this.g.RestoreState();
			}

		}

		/// <summary>
		/// Returns the stored comment text, or null when there is no storage or no entry for that
		/// id. ImportInto treats null as nothing to draw.
		/// </summary>
		private TRichString TestDistinctD(int commandVersion)
		{
			TrieUriRouter commentData;
			if (this.commentStorage == null || !this.commentStorage.TryGetValue(commandVersion, out commentData)) return null;
			return commentData.ThreadBound;
		}

		/// <summary>
		/// Each tab becomes eight spaces. For example, "a\tb" becomes "a        b".
		/// </summary>
		internal static TRichString AnyNumber(TRichString horAlign)
		{
			return horAlign.Replace("\t", "        "); //hack to print text with tabs.
		}

		/// <summary>
		/// Renders one object into an image sized to its rotated, shadow-inclusive bounds and
		/// reports where that image sits. It returns null for comments that are not printed
		/// AsDisplayed, for objects without an anchor, when sizing fails, and whenever darken is
		/// false. The out values are still filled when darken is false and sizing succeeds.
		/// </summary>
		public static TUIImage ClassNameTest(
			ExcelFile objects, 
			double host, 
			TUISmoothingMode gdiSmoothingMode, 
			bool antiAliasGraphicsText, 
			TUIInterpolationMode gdiInterpolationMode, 
			int row, 
			TShapeProperties appendingObject, 
			bool darken, 
			TUIColor areAny, 
			double zoom, 
			out TPointF pos, 
			out TUIRectangle inflate, 
			out TUISize ratio)
		{
			TShapeProperties sp = appendingObject;
			pos = TPointF.Empty;
			inflate = TUIRectangle.Empty;
			ratio = TUISize.Empty;
			if (sp.ObjectType == TObjectType.Comment && objects.PrintComments != TPrintComments.AsDisplayed) return null;
			// A path ending in "\0" is redirected to the group that owns it, found by cutting
			// those two characters. For example, "\6\0" becomes "\6".
			if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith("\\0"))
			{
				//group
				sp = objects.GetObjectProperties(-1, sp.ObjectPathAbsolute.Substring(0, sp.ObjectPathAbsolute.Length - 2), true);

			}
			TClientAnchor anchor = sp.NestedAnchor;
			if (anchor == null) return null;

			MatchMode chartObjs = new MatchMode();
			sp.OrderHelper = row;
			chartObjs.GetReadLock(sp);

			int iWidth, iHeight;
			double width, height, x0, y0;
			TUIRectangle anrc;
			bool processOk = OnDisconnected(objects, host, zoom, sp, out pos, out inflate, out ratio, anchor, out width, out height, out anrc, out iWidth, out iHeight, out x0, out y0);
			if (!processOk) return null;

			// With darken false, the call stops after computing pos, inflate and ratio, and no
			// image is created.
			if (!darken) return null;

			using (TUIGraphicsCreator gcr = TUIGraphicsCreator.Create(host, gdiSmoothingMode, antiAliasGraphicsText, gdiInterpolationMode, areAny, iWidth, iHeight))
			{
				using (InsertsEntity r = new InsertsEntity())
				{
					IFlxGraphics g = gcr.GetCanvas();
					g.CreateSFormat();
					try
					{
						CV_type TextValue = new CV_type(new TUIRectangle(x0, y0, width, height), zoom);
						// The storage argument is null, so this instance builds its own comment
						// storage. tair is true, and inflate is passed as the chart size.
						ParentMenuAuto ca = new ParentMenuAuto(objects, g, r, zoom, THidePrintObjects.None, false, true, TextValue, inflate, null);
						// The first pass draws non-comment objects and the second draws comments.
						// hasClipping is true, so objects not marked for printing are drawn too.
						ca.ToDouble(objects, chartObjs, TXlsCellRange.FullRange(), anrc, anrc, true, false);
						ca.ToDouble(objects, chartObjs, TXlsCellRange.FullRange(), anrc, anrc, true, true);
					}
					finally
					{
						g.DestroySFormat();
					}
				}

				return gcr.UnlockImage();
			}
		}

		/// <summary>
		/// Computes the object's size in points, the rotated and shadow-inclusive box anrc, its
		/// size in pixels at toType per 72 points, and the offsets that bring the drawing into the
		/// image. It returns false for a failed group walk, negative sizes, or a zero size in both
		/// dimensions.
		/// </summary>
		private static bool OnDisconnected(
			ExcelFile objects, 
			double toType, 
			double zoom, 
			TShapeProperties sp, 
			out TPointF pos, 
			out TUIRectangle inflate, 
			out TUISize ratio, 
			TClientAnchor anchor, 
			out double width, 
			out double height, 
			out TUIRectangle anrc, 
			out int iWidth, 
			out int iHeight, 
			out double x0, 
			out double y0)
		{
			pos = TPointF.Empty;
			anrc = TUIRectangle.Empty;
			inflate = TUIRectangle.Empty;
			iWidth = 0;
			iHeight = 0;
			x0 = 0;
			y0 = 0;
			ratio = TUISize.Empty;

			double rot = 0;
			if (sp.ShapeOptions != null)
			{
				rot = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (sp.FlipH ^ sp.FlipV) rot = -rot;
			}

			width = 0;
			height = 0;

			TClientAnchor waAnchor = anchor;
			TUISize scal = new TUISize(1, 1);
			string absPath = sp.ObjectPathAbsolute;
			// A shape that has a child anchor, or whose path names a group member, is measured
			// from its top-level anchor and scaled by the child fractions along the path.
			if (!(waAnchor.ChildAnchor == null && !IsGroup(absPath)))
			{
				if (!NameParent(objects, absPath, ref waAnchor, ref scal))
				{
					return false;
				}
			}
			// The out arguments are given in the order height, width.
			waAnchor.CalcImageCoordsInPoints(ref height, ref width, objects);
			height = height * scal.Height;
			width = width * scal.Width;
			if (width < 0 || height < 0) return false;
			if (width == 0 && height == 0) return false;

			inflate = new TUIRectangle(0, 0, width * zoom, height * zoom);

			// inflate is swapped for rotations near 90 or 270 degrees, and swapPos records whether
			// that happened for the offset step below.
			bool swapPos = CreatePropertyNavigator(ref inflate, rot);
			anrc = FakeModule(inflate.Height, inflate.Width, sp, rot);

			// The +1 pads the size after rounding up. For example, a 100-point width at toType 96
			// is ceil(133.33)+1 = 135 pixels.
			iWidth = (int)Math.Ceiling(anrc.Width * toType / 72) + 1;
			iHeight = (int)Math.Ceiling(anrc.Height * toType / 72) + 1;

			ratio = new TUISize(iWidth, iHeight);

			// inflate is widened to the whole pixel grid. Continuing the example, 135 pixels is
			// 135*72/96 = 101.25 points.
			inflate = new TUIRectangle(anrc.Left, anrc.Top, iWidth * 72.0 / toType, iHeight * 72.0 / toType); //We want to draw the inflated rectangle
			x0 = swapPos ? (height - width) / 2 - anrc.X : -anrc.X;  //because the image rotates around its center.
			y0 = swapPos ? -(height - width) / 2 - anrc.Y : -anrc.Y; 
			
			// pos is the anchor's top-left corner in points, moved by the same x0 and y0 that move
			// the drawing into the image.
			pos = new TPointF(waAnchor.Dx1Points(objects) - x0, waAnchor.Dy1Points(objects) - y0);
			return true;
		}

		/// <summary>
		/// True when the path has a separator after its first character. For example, "\6\1" is a
		/// group path and "\6" is not.
		/// </summary>
		private static bool IsGroup(string rectPath)
		{
			if (string.IsNullOrEmpty(rectPath)) return false;

			return rectPath.Substring(1).Contains("\\");
		}

		/// <summary>
		/// Walks a path such as "\6\1\2". The first number is a top-level object index, whose
		/// anchor replaces the one passed in. Each later number is a zero-based child index, and
		/// scal is multiplied by each child anchor's fractional width and height.
		/// </summary>
		private static bool NameParent(ExcelFile objects, string rectPath, ref TClientAnchor anchor, ref TUISize scal)
		{
			string width = rectPath;

			//\6\1\2\3
			if (!width.StartsWith("\\")) return false;

			width = width.Substring(1);
			int strBegin = width.IndexOf("\\", StringComparison.Ordinal);
            if (strBegin < 0) strBegin = width.Length;
            if (strBegin <= 0) return false;

            width = width.Substring(0, strBegin);
            int cnt;
            if (!(Int32.TryParse(width, out cnt))) return false;

			TShapeProperties sh = objects.GetObjectProperties(cnt, true);
            anchor = sh.NestedAnchor;

            // strBegin was an index into the string without its leading separator. Adding 1 turns
            // it into the position of the next separator in rectPath. In "\6\1", it moves from 1
            // to 2.
            strBegin++;
            int strEnd = 0;

            for (;;)
            {
				if (strBegin + 1 >= rectPath.Length) break;
                strEnd = rectPath.IndexOf("\\", strBegin + 1, StringComparison.Ordinal);
                if (strEnd < 0) strEnd = rectPath.Length;
                if (!Int32.TryParse(rectPath.Substring(strBegin + 1, strEnd - strBegin - 1), out cnt)) return false;

                // An index must be below ChildrenCount. It maps to Children(cnt + 1), so index 0
                // is Children(1).
                if (cnt < 0 || cnt >= sh.ChildrenCount) return false;

                sh = sh.Children(cnt + 1);
                if (sh.NestedAnchor == null || sh.NestedAnchor.ChildAnchor == null) return false;
                TChildAnchor childA = sh.NestedAnchor.ChildAnchor;

                // Example: a child anchor spanning Dx1=0.25 to Dx2=0.75 halves the width scale. A
                // reversed span makes the scale negative, and the walk fails.
                scal.Width *= childA.Dx2 - childA.Dx1;
                if (scal.Width < 0) return false;
                scal.Height *= childA.Dy2 - childA.Dy1;
                if (scal.Height < 0) return false;
                strBegin = strEnd;

            }

			return true;
		}

		/// <summary>
		/// Builds a rectangle at the origin with width itemName and height clubName, then enlarges
		/// it to cover rotation and shadows.
		/// </summary>
		private static TUIRectangle FakeModule(double clubName, double itemName, TShapeProperties groupDescription, double ppr)
		{
			TUIRectangle rc = new TUIRectangle(0, 0, itemName, clubName);
			TUIRectangle orc = rc;
			BuildResult(groupDescription, rc, ref orc, ppr);
			return orc;
		} 

		/// <summary>
		/// Replaces rc with the box of the rotated shape, joined with the rotated box of each
		/// shadow copy (one copy, or two for the two-pass types). Each copy starts from the
		/// unrotated sourceRc, offset with loc 1.
		/// </summary>
		private static void BuildResult(TShapeProperties o, TUIRectangle sourceRc, ref TUIRectangle rc, double rot)
		{
			ResolveMember(o, rc, ref rc, rot);
            
			if (o.HasShadow())
			{
				int versions = 1;
				FubuRegistry shadowType = FubuRegistry.ResponseCache;
				if (o.ShapeOptions != null)
					shadowType = (FubuRegistry) o.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
				if (shadowType == FubuRegistry.Picture || shadowType == FubuRegistry.StopTime) versions = 2;
				for (int i = 0; i < versions; i++)
				{
					TUIRectangle workRc = sourceRc;

					WriteEnd(1, o, ref workRc, i + 1);
					// MakePositive is applied before rotating, so the rotation works on a
					// rectangle with non-negative size.
					workRc.MakePositive();
					ResolveMember(o, workRc, ref workRc, rot);
		
					rc = TUIRectangle.Union(workRc, rc);
				}
			}
		}

		/// <summary>
		/// Rotates only the X coordinate of p about c, treating Y as growing downward. GetCommands
		/// does the same for Y.
		/// </summary>
		public static void OnCompleted(TPointF c, double sin, double cos, ref TPointF p)
		{
			p.X = c.X + (p.X - c.X) * cos - (c.Y - p.Y) * sin;
		}

		public static void GetCommands(TPointF c, double sin, double cos, ref TPointF p)
		{
			p.Y = c.Y - ((p.X - c.X) * sin + (c.Y - p.Y) * cos);
		}

		/// <summary>
		/// Replaces rc with the axis-aligned box of rc rotated by angle about the centre of
		/// rcSource. An angle of 0 leaves rc unchanged.
		/// </summary>
		private static void ResolveMember(TShapeProperties sp, TUIRectangle rcSource, ref TUIRectangle rc, double angle)
		{
			if (angle == 0) return;

			double realAngle = -angle;
			while (realAngle < 0) realAngle += 360;
			realAngle %= 360;
			// Each helper rotates only one coordinate, so two diagonal corners supply the X
			// extremes and the other two supply the Y extremes. The pairs swap between these angle
			// ranges.
			bool noSwap = realAngle < 90 || (realAngle > 180 && realAngle < 270);

			TPointF p1 = new TPointF(rc.Right, rc.Bottom);
			TPointF p2 = new TPointF(rc.Left, rc.Top);
			TPointF p3 = new TPointF(rc.Right, rc.Top);
			TPointF p4 = new TPointF(rc.Left, rc.Bottom);

			if (!noSwap)
			{
				TPointF t = p1;
				p1 = p3;
				p3 = t;

				t = p2;
				p2 = p4;
				p4 = t;
			}

			TPointF sc = new TPointF((rcSource.Left + rcSource.Right) / 2, (rcSource.Top + rcSource.Bottom) / 2);
			double r = realAngle * Math.PI / 180; //GDI Real angle is counterclockwise.
			double cos = Math.Cos(r);
			double sin = Math.Sin(r);
			
			OnCompleted(sc, sin, cos, ref p1);
			OnCompleted(sc, sin, cos, ref p2);

			GetCommands(sc, sin, cos, ref p3);
			GetCommands(sc, sin, cos, ref p4);

			// Example: for a 100x50 rectangle at the origin and a realAngle of 90, the pairs are
			// swapped, cos is 0 and sin is 1. The X values come out as 25 and 75 and the Y values
			// as -25 and 75, giving a 50x100 box with the same centre.
			rc = TUIRectangle.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p3.Y, p4.Y), Math.Max(p1.X, p2.X), Math.Max(p3.Y, p4.Y));
		}

		
		/// <summary>
		/// Writes one object as an XML document, using a fixed 90 for the pixel sizing and Points
		/// as the zoom. It returns null under the same early-out conditions as ClassNameTest,
		/// except that group paths ending in "\0" are not redirected.
		/// </summary>
		internal static string ColumnInt(
			Stream target, 
			ExcelFile objects, 
			int row, 
			TShapeProperties sp, 
			TUIColor pageFooter, 
			double Points, 
			TSVGExportType convertTextToPaths, 
			string SendingMessageProgresMessage, 
			string SendingMessageProgresMessageEnd, 
			string createProgressMessage, 
			IEnumerable<TSVGAttribute> modelName, 
			Encoding destinationEncoding, 
			bool Version1, 
			out TPointF pos, 
			out TUIRectangle inflate)
		{
			pos = TPointF.Empty;
			inflate = TUIRectangle.Empty;
			TUISize ratio = TUISize.Empty;
			if (sp.ObjectType == TObjectType.Comment && objects.PrintComments != TPrintComments.AsDisplayed) return null;
			TClientAnchor anchor = sp.NestedAnchor;
			if (anchor == null) return null;
			
			MatchMode chartObjs = new MatchMode();
			sp.OrderHelper = row;
			chartObjs.GetReadLock(sp);

			int iWidth, iHeight;
			double width, height, x0, y0;
			TUIRectangle anrc;
			bool processOk = OnDisconnected(objects, 90, Points, sp, out pos, out inflate, out ratio, anchor, out width, out height, out anrc, out iWidth, out iHeight, out x0, out y0);
			if (!processOk) return null;

			StringBuilder sb = new StringBuilder();

			XmlWriterSettings xws = new XmlWriterSettings();
			if (destinationEncoding != null) xws.Encoding = destinationEncoding;
			// Only the Normal export type gets an XML declaration, and it is written by hand below
			// so that the encoding name can be set.
			xws.OmitXmlDeclaration = convertTextToPaths != TSVGExportType.Normal;

			// Without a target stream the XML goes to sb. With a stream, sb stays empty and the
			// returned string is empty.
			XmlWriter Output = target == null ? XmlWriter.Create(sb, xws) : XmlWriter.Create(target, xws);
			try
			{
				using (InsertsEntity r = new InsertsEntity())
				{
					if (convertTextToPaths == TSVGExportType.Normal)
					{ 
						string ddest = destinationEncoding == null ? "utf-8" : destinationEncoding.WebName;
						Output.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + ddest + "\" standalone = \"no\"");
					}
					BaseDomain g = new BaseDomain(Output, SendingMessageProgresMessage, false);
					g.CheckPassword(SendingMessageProgresMessageEnd, createProgressMessage, new TUISize(width, height), modelName);
					g.CreateSFormat();
					try
					{
						CV_type TextValue = new CV_type(new TUIRectangle(x0, y0, width, height), Points);
						ParentMenuAuto ca = new ParentMenuAuto(objects, g, r, Points, THidePrintObjects.None, false, Version1, TextValue, inflate, null);
						// This order is the reverse of ClassNameTest: comments are drawn first
						// (tair true), then the other objects.
						ca.ToDouble(objects, chartObjs, TXlsCellRange.FullRange(), anrc, anrc, true, true);
						ca.ToDouble(objects, chartObjs, TXlsCellRange.FullRange(), anrc, anrc, true, false);
					}
					finally
					{
						g.DestroySFormat();
					}
					
					g.GetAtIndex();
					Output.WriteEndDocument();
				}
			}
			finally
			{
				Output.Close();
			}
			// sb is read only after Close, so any output still buffered in the writer is included.
			return sb.ToString();
		}

		/// <summary>
		/// Refills commentStorage from the workbook, keyed by comment object id. It leaves the
		/// storage empty for a null workbook or when comments are not printed AsDisplayed.
		/// </summary>
		public static void GetCoClass(ExcelFile drawObjects, Dictionary<int, TrieUriRouter> commentStorage)
		{
			commentStorage.Clear();
			if (drawObjects == null) return;
			if (drawObjects.PrintComments != TPrintComments.AsDisplayed) return;

			for (int row = 1; row <= drawObjects.CommentRowCount(); row++)
			{
				for (int i = 1; i <= drawObjects.CommentCountRow(row); i++)
				{
					TRichString rs = drawObjects.GetCommentRow(row, i);
					TCommentProperties cp = drawObjects.GetCommentPropertiesRow(row, i);
					// Comments without properties or with an id of 0 or below are skipped. A
					// repeated id keeps the last comment read.
					if (cp != null && cp.ObjId > 0)
					{
						int idx = drawObjects.GetCommentRowCol(row, i);
						commentStorage[cp.ObjId] = new TrieUriRouter(rs, row, idx);
					}
				}
			}
		}

    }

    #endregion

}
