/*
 * Renders spreadsheet drawing objects (shapes, text, shadows, controls, charts and comments) onto
 * an IFlxGraphics canvas. An ExecutionState holds one render's settings, and its GetTagByName
 * walks a list of shapes and calls DrawShape several times per shape: shadow passes first, then a
 * final pass that draws the body, hyperlinks and text. DrawShape works out each shape's rectangle
 * and rotation, dispatches by shape type to a drawer, and recurses into group children. The static
 * ObjectEvents and MoveArea wrap a single shape in a new ExecutionState over a fresh bitmap canvas
 * or SVG writer, and size it with CalcImageBounds. Comment texts and their cells are gathered once
 * by SetTimeToLive into a dictionary keyed by object id.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Collections.Generic;
using System.Text;
using System.Xml;

///#exclude
namespace FlexCel.Render
{


	/// <summary>
	/// Holds the read-only settings for one render and draws shape lists onto FResizer; a new
	/// instance is built for each canvas, as ObjectEvents and MoveArea show.
	/// </summary>
	internal class ExecutionState
	{
		/// <summary>
		/// Divides EMU lengths from shape options into points, e.g. a 25400 EMU shadow offset
		/// becomes 25400 / 12700 = 2 points before scaling.
		/// </summary>
		private const double EmusPerPoint = 12700.0;
		/// <summary>
		/// With chart coordinates and no child anchor, anchor Col/Row values are read as parts of
		/// this many units of PaintRect, e.g. Col1 = 1000 on a 400 point wide PaintRect puts the
		/// left edge 100 points in.
		/// </summary>
		private const double ChartCoordsUnits = 4000.0;

		[Borrower]
		private readonly ExcelFile BaseWorkbook;
		/// <summary>
		/// Target canvas for every draw, state save/restore and transform; it is also handed to
		/// each per-shape drawer, so they all share its transform stack.
		/// </summary>
		private readonly IFlxGraphics FResizer;
		[Borrower]
		private readonly Provenance MainObj;
		/// <summary>
		/// Multiplies point distances derived here, such as shadow offsets, text margins and the
		/// label padding, and is passed on to the drawers.
		/// </summary>
		private readonly double FShapeScaleFactor;
		private readonly THidePrintObjects HidePrintObjects;


		private readonly bool HorizontalTitles;
		private readonly bool VerticalTitles;
		private readonly bool PrintBlackAndWhite;
		/// <summary>
		/// Used to turn cell anchors into rectangles (TestRoundtrip), to find a comment's cell
		/// position (FindMemberRef) and by the form-control drawers; the constructor always
		/// overwrites the null initializer.
		/// </summary>
		private readonly PinnedType FHideObjectsHelper = null;
		private readonly TUIRectangle FPrintArea;
		/// <summary>
		/// Maps a comment's object id to its rich text and cell; read by PositionCommentText and
		/// GetCommentText.
		/// </summary>
		private readonly Dictionary<int, OwinConstants> ExtraFormats;

		internal ExecutionState(ExcelFile aBaseWorkbook, IFlxGraphics aResizer, Provenance aMainObj, double aShapeScaleFactor, THidePrintObjects aHidePrintObjects, bool aHorizontalTitles, bool aVerticalTitles, PinnedType aFHideObjectsHelper, TUIRectangle APrintArea, Dictionary<int, OwinConstants> aExtraFormats)
		{
			BaseWorkbook = aBaseWorkbook;
			FResizer = aResizer;
			MainObj = aMainObj;
			FShapeScaleFactor = aShapeScaleFactor;

			HorizontalTitles = aHorizontalTitles;
			VerticalTitles = aVerticalTitles;
			HidePrintObjects = aHidePrintObjects;
			FHideObjectsHelper = aFHideObjectsHelper;
			FPrintArea = APrintArea;
			// A dictionary passed in by the caller is used as is and not refilled; only a null
			// argument builds a new one through SetTimeToLive.
			ExtraFormats = aExtraFormats;
			if (ExtraFormats == null) //read the comment texts from the workbook
			{
				ExtraFormats = new Dictionary<int, OwinConstants>();
				SetTimeToLive(aBaseWorkbook, ExtraFormats);
			}

			// Read once here and handed to every drawer created by DrawShape.
			PrintBlackAndWhite = aBaseWorkbook.PrintBlackAndWhite;
		}

		/// <summary>
		/// Normalizes Angle to 0..360 and, for angles from 45 up to 135 or from 225 up to 315,
		/// replaces VT by a rectangle with the same center and width and height swapped. For
		/// example X=0, Y=0, W=100, H=40 at 90 degrees has center (50,20) and becomes X=30, Y=-30,
		/// W=40, H=100. Returns whether it swapped, which CalcImageBounds uses for its offsets.
		/// </summary>
		private static bool SwapIfRotated(ref TUIRectangle VT, double Angle)
		{
			// Adds 360 until non-negative so the modulo below yields 0..360, e.g. -100 becomes
			// 260, which falls in the swapped range.
			for (;Angle < 0;) Angle += 360.0;
			Angle %= 360.0;

			if (((45 <= Angle) && (Angle < 135)) || ((225 <= Angle) && (Angle < 315)))
			{
				double midx = VT.X + VT.Width / 2;
				double midy = VT.Y + VT.Height / 2;
				double w = VT.Width / 2;
				double h = VT.Height / 2;

				VT.X = midx - h;
				VT.Y = midy - w;
				double t = VT.Width;
				VT.Width = VT.Height;
				VT.Height = t;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Computes the object's rectangle and returns false only when a cell-anchored object lies
		/// wholly outside CellRange. Chart-coordinate anchors use the child anchor's Dx/Dy as
		/// fractions of PaintRect or else Col/Row over ChartCoordsUnits, and skip the range test.
		/// </summary>
		private bool CalcObjectRect(TClientAnchor aAnchor, TChildAnchor aChildAnchor, TXlsCellRange CellRange, TUIRectangle PaintRect, double Rotation, out TUIRectangle VT)
		{
			VT = TUIRectangle.Empty;

			if (aAnchor.ChartCoords)
			{
				if (aChildAnchor != null)
					VT = TUIRectangle.FromLTRB(PaintRect.Left + PaintRect.Width * aChildAnchor.Dx1, PaintRect.Top + PaintRect.Height * aChildAnchor.Dy1, PaintRect.Left + PaintRect.Width * aChildAnchor.Dx2, PaintRect.Top + PaintRect.Height * aChildAnchor.Dy2);
				else
					VT = TUIRectangle.FromLTRB(PaintRect.Left + PaintRect.Width * aAnchor.Col1 / ChartCoordsUnits, PaintRect.Top + PaintRect.Height * aAnchor.Row1 / ChartCoordsUnits, PaintRect.Left + PaintRect.Width * aAnchor.Col2 / ChartCoordsUnits, PaintRect.Top + PaintRect.Height * aAnchor.Row2 / ChartCoordsUnits);
			} 
			else
			{
				// An object whose first corner starts past the range's right or bottom edge, or
				// whose second corner ends before its left or top edge, cannot touch the range.
				if (aAnchor.Col1 > CellRange.Right || aAnchor.Row1 > CellRange.Bottom) return false;
				if (aAnchor.Col2 < CellRange.Left || aAnchor.Row2 < CellRange.Top) return false;

				VT = FHideObjectsHelper.TestRoundtrip(CellRange, PaintRect, aAnchor);
			}

			// Both branches go through CalcChildRect and the rotation swap; the swap keeps the
			// center, so ApplyTransform's later rotation about that center lands the shape where
			// it belongs.
			VT = aAnchor.CalcChildRect(VT);
			SwapIfRotated(ref VT, Rotation);

			return true;
		}


		/// <summary>
		/// Draws every shape in Val in list order. It returns at once when the workbook hides all
		/// objects or HidePrintObjects has the Images flag. Each drawn shape gets a
		/// TagContentBegin/TagContentEnd pair around up to four DrawShape calls, and shapes fail
		/// the filter when not printable (unless aDrawNonPrintable), not visible, or rejected by
		/// ShouldDraw for this pass.
		/// </summary>
		public void GetTagByName(IEmbeddedObjects embedded, CodeBlockEntry Val, TXlsCellRange CellRange, TUIRectangle ChildPaintRect, TUIRectangle PaintRect, bool aDrawNonPrintable, bool aCommentsPass)
		{
			if (BaseWorkbook.OptionsHideObjects == THideObjects.HideAll) return;
			if ((HidePrintObjects & THidePrintObjects.Images) != 0) return;

			for (int i = 0; i < Val.ReservedSeats; i++)
			{
				TShapeProperties sp = Val[i];
				int nObject = sp.OrderID;
				// Shapes that have OAuthAuthText, which CalcObjectRect receives as the child
				// anchor, are placed inside ChildPaintRect instead of PaintRect.
				TUIRectangle VT = (sp.OAuthAuthText == null) ? PaintRect : ChildPaintRect;

				if ((sp.IsPrintable || aDrawNonPrintable) && sp.Visible && ShouldDraw(sp, aCommentsPass))
				{
					FResizer.TagContentBegin(GetTagType(sp.ObjectType), sp.GetAlternateText());
					// StateSaved records whether the first, clipped pass saved canvas state, so
					// the finally block restores it only then and SaveState/RestoreState stay
					// paired. OtherStateSaved goes to passes with TClippingStyle.None, where
					// DrawShape never saves state.
					bool StateSaved = false;
					bool OtherStateSaved = false;
					try
					{
						// First pass, with Exclude clipping; DrawShape only reaches drawing in it
						// when the shape has a shadow and that shadow is marked obscured.
						ToDoLU passArgs = new ToDoLU(AXmlElement.OneByteOpCode, 1);
						DrawShape(embedded, nObject, sp, CellRange, VT, passArgs, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref StateSaved, aDrawNonPrintable, false);


						passArgs.Active = AXmlElement.ModalPrompt;
						// Shadow type defaults to Escalate when the shape has no options;
						// Forwarded and GetCache add a second shadow, drawn first with PhoneNumber
						// 2 so GetUndoStack picks the second offsets.
						LeafVTShape shadowType = LeafVTShape.Escalate;
						if (sp.ShapeOptions != null)
							shadowType = (LeafVTShape)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

						if (shadowType == LeafVTShape.Forwarded || shadowType == LeafVTShape.GetCache)
						{
							passArgs.PhoneNumber = 2;
							DrawShape(embedded, nObject, sp, CellRange, VT, passArgs, TClippingStyle.None, TUIRectangle.Empty, false, ref OtherStateSaved, aDrawNonPrintable, false);
						}

						// The main shadow pass uses PhoneNumber 1 and the first offsets.
						passArgs.PhoneNumber = 1;
						DrawShape(embedded, nObject, sp, CellRange, VT, passArgs, TClippingStyle.None, TUIRectangle.Empty, false, ref OtherStateSaved, aDrawNonPrintable, false);
					} 
					finally
					{
						// State is restored before the final pass, so anything the first pass set
						// on the canvas is dropped before the shape body is drawn.
						if (StateSaved)
						{
							FResizer.RestoreState();
						}
					}

					// Hyperlink areas are added only in the final pass, and only when the
					// Hyperlynks flag is not set.
					bool aDrawHyperlinks = (HidePrintObjects & THidePrintObjects.Hyperlynks) == 0;
					// Final pass: with Overridable, DrawShape always computes the transform, then
					// draws the body, the hyperlink area and the text.
					DrawShape(embedded, nObject, sp, CellRange, VT, new ToDoLU(AXmlElement.Overridable, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref OtherStateSaved, aDrawNonPrintable, aDrawHyperlinks);

					FResizer.TagContentEnd();
				}
			}
		}

		/// <summary>
		/// Splits shapes between the two passes: non-comments draw only when aCommentsPass is
		/// false, and comments only when it is true and the workbook prints comments as displayed.
		/// A shape is therefore drawn in at most one of the two GetTagByName calls that
		/// ObjectEvents and MoveArea make.
		/// </summary>
		private bool ShouldDraw(TShapeProperties sp, bool aCommentsPass)
		{
			if (sp.ObjectType != TObjectType.Comment) return !aCommentsPass;
			if (!aCommentsPass) return false;
			if (BaseWorkbook.PrintComments != TPrintComments.AsDisplayed) return false;
			return true;
		}

		/// <summary>
		/// Charts are tagged IsAttached and every other object type FlagOn.
		/// </summary>
		private CustomFrame GetTagType(TObjectType ObjectType)
		{
			switch (ObjectType)
			{
				case TObjectType.Chart:
					return CustomFrame.IsAttached;

				default:
					return CustomFrame.FlagOn;
			}
		}
	
		/// <summary>
		/// Produces the object rectangle, the clockwise rotation and whether it is visible, rotated
		/// or flipped. Rotation comes from the 16.16 Rotation option and changes sign when exactly
		/// one of FlipH and FlipV is set. Without an anchor the object is invisible. With
		/// UseParentRect the rectangle comes from the group rect with no range test; otherwise
		/// CalcObjectRect decides. Rotated and Flipped stay false for invisible objects.
		/// </summary>
		private void GetObjectTransform(TXlsCellRange CellRange, TUIRectangle PaintRect, TShapeProperties Shape, TUIRectangle ParentRect, bool UseParentRect, out TUIRectangle ObjRect, out double Rotation, out bool Visible, out bool Rotated, out bool Flipped)
		{
			Rotated = false;
			Flipped = false;
			ObjRect = new TUIRectangle();
			Rotation = 0;

			if (Shape.ShapeOptions != null)
			{
				Rotation = Shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				//by default rotation is Counterclockwise, so we need to change it for a clockwise one
				if (Shape.FlipH ^ Shape.FlipV) Rotation = -Rotation;
			}

			Visible = false;
			if (Shape.Anchor != null)
			{
				if (UseParentRect)
				{
					Visible = true;
					ObjRect = ParentRect;
					ObjRect = Shape.Anchor.CalcChildRect(ObjRect);
					SwapIfRotated(ref ObjRect, Rotation);
				} else
					Visible = CalcObjectRect(Shape.Anchor, Shape.OAuthAuthText, CellRange, PaintRect, Rotation, out ObjRect);
			}
			if (Visible) 
			{
				if (Rotation != 0) Rotated = true;
				if (Shape.FlipH || Shape.FlipV) Flipped = true;
			}
		}

		/// <summary>
		/// Saves the transform and then rotates by -Rotation about the rectangle's center and
		/// mirrors on the flipped axes; callers undo it with ResetTransform in a finally block.
		/// </summary>
		private void ApplyTransform(TUIRectangle Rect, double Rotation, bool FlipH, bool FlipV)
		{
			FResizer.SaveTransform();
			
			double centerX = (Rect.Left + Rect.Right)/2;
			double centerY = (Rect.Top + Rect.Bottom)/2;

			if (Rotation != 0) 
				FResizer.Rotate(centerX, centerY, -Rotation);


			if (FlipH)
			{
				if (FlipV)
				{
					FResizer.Scale(centerX, centerY, -1, -1);
				}
				else
				{
					FResizer.Scale(centerX, centerY, -1, 1);
				}
			} 
			else
			{
				if (FlipV)
				{
					FResizer.Scale(centerX, centerY, 1, -1);
				}
			}
		}

		/// <summary>
		/// Maps the four corners through the canvas's current transform and returns their
		/// axis-aligned box, so a 100x40 rectangle rotated 90 degrees about its center yields a
		/// 40x100 area for the hyperlink.
		/// </summary>
		private static TUIRectangle GetTransformedBounds(TUIRectangle r, IFlxGraphics aresizer)
		{
			TPointF p1 = aresizer.Transform(new TPointF(r.Left, r.Top));
			TPointF p2 = aresizer.Transform(new TPointF(r.Right, r.Top));
			TPointF p3 = aresizer.Transform(new TPointF(r.Left, r.Bottom));
			TPointF p4 = aresizer.Transform(new TPointF(r.Right, r.Bottom));

			double minX = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
			double maxX = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
			double minY = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
			double maxY = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

			return TUIRectangle.FromLTRB(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// Moves Rect to where a shadow is drawn. An outer shadow effect uses its direction in
		/// degrees, its distance in EMUs and its scale factors. Otherwise the shadow offset options
		/// apply, defaulting to 25400 EMU = 2 points on each axis and multiplied by Scale.
		/// PassNumber 2 selects the second shadow of the two-shadow types.
		/// </summary>
		static internal void GetUndoStack(double Scale, TShapeProperties Shape, ref TUIRectangle Rect, int PassNumber)
		{
			LeafVTShape shadowType = (LeafVTShape)Shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

			if (Shape.ShapeEffects != null && Shape.ShapeEffects.HasOuterShadowEffect())
			{
				double direction = Shape.ShapeEffects.Properties.EffectLst.OuterShadow.Direction;
				double distance = Shape.ShapeEffects.Properties.EffectLst.OuterShadow.Distance / EmusPerPoint;
				double scaleX = Shape.ShapeEffects.Properties.EffectLst.OuterShadow.HorizontalScalingFactor;
				double scaleY = Shape.ShapeEffects.Properties.EffectLst.OuterShadow.VerticalScalingFactor;

				// The (1 - scale) * size / 2 term keeps a scaled shadow centered, e.g. Width 100
				// with scaleX 0.8 adds 10 to X and leaves Width 80.
				Rect.X += Math.Cos(direction * Math.PI / 180) * distance * Scale + (1 - scaleX) * Rect.Width / 2;
				Rect.Y += Math.Sin(direction * Math.PI / 180) * distance * Scale + (1 - scaleY) * Rect.Height / 2;
				Rect.Width *= scaleX;
				Rect.Height *= scaleY;
			}
			else
			{
				int shadowOffsetX = (int)Shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
				int shadowOffsetY = (int)Shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

				if (PassNumber == 2)
				{

					if (shadowType == LeafVTShape.Forwarded || shadowType == LeafVTShape.GetCache)
					{
						// The second shadow's offsets default to the negated first offsets, so it
						// sits on the opposite side.
						shadowOffsetX = (int)Shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -shadowOffsetX);
						shadowOffsetY = (int)Shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -shadowOffsetY);
					}
				}

				// CARRET shadows are also scaled. Unless the origin option is -0.5, the lost size
				// is added to the offset, e.g. Width 100, scale 0.5 and a 2 point offset at Scale
				// 1 give dx = 2 + 50 = 52 and Width 50.
				if (shadowType == LeafVTShape.CARRET)
				{
					double shadowscaleX = Shape.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
					double shadowscaleY = Shape.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

					double shadowdx = shadowOffsetX / EmusPerPoint * Scale;
					double shadowdy = shadowOffsetY / EmusPerPoint * Scale;

					if (Shape.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -.5) shadowdx += Rect.Width * (1 - shadowscaleX);
					if (Shape.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -.5) shadowdy += Rect.Height * (1 - shadowscaleY);

					Rect.X += shadowdx;
					Rect.Y += shadowdy;
					Rect.Width *= shadowscaleX;
					Rect.Height *= shadowscaleY;
				}
				else
				{
					// Other shadow types are only shifted, with no scaling.
					Rect.X += shadowOffsetX / EmusPerPoint * Scale;
					Rect.Y += shadowOffsetY / EmusPerPoint * Scale;
				}

			}
		}

		/// <summary>
		/// Draws one shape for one pass and recurses into its group children with the same
		/// PassArgs, clipping and StateSaved. Text-effect shapes, shapes with ExtraData, and
		/// geometry shapes each go to their own drawer, whose returned rectangle becomes the text
		/// area. Hyperlinks and text are only handled when PassArgs.Active is Overridable.
		/// </summary>
		private void DrawShape(IEmbeddedObjects embedded, int ObjectIndex, TShapeProperties Shape, TXlsCellRange CellRange, TUIRectangle PaintRect, ToDoLU PassArgs, TClippingStyle Clipping, TUIRectangle ParentRect, bool UseParentRect, ref bool StateSaved, bool aDrawNonPrintable, bool aDrawHyperlinks)
		{
			TUIRectangle ObjRect = new TUIRectangle(0,0,0,0);
			TUIRectangle TextRect;
			bool visible = false;
			double rotation= 0;
			bool rotated = false;
			bool flipped = false;
			bool drawNow = true;

			// Outside the final pass the transform is only computed for shapes with a shadow; for
			// the rest visible stays false, so the body is not drawn here, though children still
			// recurse.
			if ((PassArgs.Active == AXmlElement.Overridable) || Shape.HasShadow())
			{
				GetObjectTransform(CellRange, PaintRect, Shape, ParentRect, UseParentRect, out ObjRect, out rotation, out visible, out rotated, out flipped);
			}
			// In shadow passes the rectangle is shifted to the shadow position when not clipping.
			// An obscured shadow switches the pass to OneByteOpCode and draws even in the clipped
			// pass; otherwise only unclipped passes draw.
			if (visible && (PassArgs.Active != AXmlElement.Overridable))
			{
				if (Clipping == TClippingStyle.None)
				{
					GetUndoStack(FShapeScaleFactor, Shape, ref ObjRect, PassArgs.PhoneNumber);
				}

				if ((Shape.ShapeOptions != null) && IsShadowObscured(Shape))
				{
					PassArgs.Active = AXmlElement.OneByteOpCode;
				}
				else
				{
					drawNow = (Clipping == TClippingStyle.None);
				}
			}


			// Rotation applies around everything below, including children and rotating text, and
			// is undone in the finally block even if drawing throws.
			if (rotated)
			{
				ApplyTransform(ObjRect, rotation, false, false);
			}


			// TextRect starts as the object rectangle; drawers that return no rectangle of their
			// own leave text laid out in it.
			TextRect = ObjRect;
			try
			{

				if (visible & drawNow)
				{		
					// Because StateSaved is passed by ref through the recursion, state is saved at
					// most once per top-level shape, and GetTagByName restores it.
					if (!StateSaved && Clipping != TClippingStyle.None)
					{
						StateSaved = true;
						FResizer.SaveState();
					}

					// Text-effect shape types in this range are drawn by UlongParser, then still
					// go through the ExtraData or geometry branch below; TestIntCtor skips them
					// for text.
					if (Shape.ShapeType >= TShapeType.TextPlainText && Shape.ShapeType <= TShapeType.TextCanDown)
					{
						new UlongParser(FResizer, BaseWorkbook, Shape, PassArgs, ObjRect, PaintRect, FShapeScaleFactor, Clipping, HorizontalTitles, VerticalTitles, PrintBlackAndWhite).GetFieldSetter();
					}

					// Shapes with ExtraData use ParseException's result as the text area, but
					// picture frames and host controls always go to DrawShapeGeometry.
					if (Shape.ShapeType != TShapeType.PictureFrame && Shape.ShapeType != TShapeType.HostControl && Shape.ExtraData != null)
					{
						TextRect = new ParseException(FResizer, BaseWorkbook, Shape, PassArgs, ObjRect, PaintRect, FShapeScaleFactor, Clipping, HorizontalTitles, VerticalTitles, PrintBlackAndWhite).CheckCounts();
					} 
					else
					{
						DrawShapeGeometry(embedded, ObjectIndex, Shape, PassArgs, Clipping, aDrawNonPrintable, CellRange, PaintRect, ref ObjRect, ref TextRect);
					}

					if (aDrawHyperlinks && PassArgs.Active == AXmlElement.Overridable)
					{
						THyperLink Link = (THyperLink)Shape.ShapeOptions.AsHyperLink(BaseWorkbook, TShapeOption.pihlShape, null);
						if (Link != null)
						{
							TUIRectangle r = GetTransformedBounds(ObjRect, FResizer);

							// Links of type CurrentWorkbook and links with a null or empty FullUrl
							// add no area.
							if (Link.LinkType != THyperLinkType.CurrentWorkbook)
							{
								if (Link.FullUrl != null && Link.FullUrl.Length > 0)
								{
									FResizer.AddHyperlink(r.X, r.Y, r.Width, r.Height, Link.FullUrl, Link.Hint);
								}
							}
						}
					}
				}

				// Children is 1-based, and the loop starts at 2, so the first child is never drawn
				// as a shape. When there are at least two children and the first is NotPrimitive,
				// it supplies the group's client rect and transform for every later child.
				if (Shape.ChildrenCount >0)
				{
					TUIRectangle GroupClientRect;
					bool groupVisible = false;
					double groupRotation = 0;
					bool groupRotated = false;
					bool groupFlipped = false;
					
					try
					{
						if (Shape.ChildrenCount > 1 && Shape.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							//Adjust clip rect for first object, but use rotation from original object
							GetObjectTransform(CellRange, PaintRect, Shape.Children(1), ParentRect, UseParentRect, out GroupClientRect, out groupRotation, out groupVisible, out groupRotated, out groupFlipped);
							if (groupRotated || groupFlipped)
							{
								ApplyTransform(GroupClientRect, groupRotation, Shape.Children(1).FlipH, Shape.Children(1).FlipV);
							}
							ParentRect = GroupClientRect;
							UseParentRect = true;
						}

						for (int i = 2; i <= Shape.ChildrenCount; i++)
						{
							TShapeProperties sp = Shape.Children(i);
							DrawShape(embedded, ObjectIndex, sp, CellRange, PaintRect, PassArgs, Clipping, ParentRect, UseParentRect, ref StateSaved, aDrawNonPrintable, aDrawHyperlinks);
						}
					}
					finally
					{
						// Resets only the group transform that ApplyTransform pushed above.
						if (groupRotated || groupFlipped)
						{
							FResizer.ResetTransform();
						}
					}
				}
			
				// With RotateTextWithShape the text is drawn while the shape's rotation is still
				// applied; otherwise it is drawn after the reset below, so it stays upright.
				if (visible && (PassArgs.Active == AXmlElement.Overridable) && Shape.RotateTextWithShape)
				{
					TestIntCtor(Shape, TextRect);
				}
			} 
			finally
			{
				if (rotated)
				{
					FResizer.ResetTransform();
				}
			}


			if (visible && (PassArgs.Active == AXmlElement.Overridable) && !Shape.RotateTextWithShape)
			{
				TestIntCtor(Shape, TextRect);
			}
		}

		/// <summary>
		/// Reads the fshadowObscured option, false when absent.
		/// </summary>
		private bool IsShadowObscured (TShapeProperties Shape)
		{
			return Shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		/// <summary>
		/// Builds the geometry drawer with FPrintArea rather than PaintRect, tries the basic shapes
		/// and falls back to DrawOtherShape when DrawBasicShape returns false.
		/// </summary>
		private void DrawShapeGeometry(IEmbeddedObjects embedded, int ObjectIndex, TShapeProperties Shape, ToDoLU PassArgs, TClippingStyle Clipping, bool aDrawNonPrintable, TXlsCellRange CellRange, TUIRectangle PaintRect, ref TUIRectangle ObjRect, ref TUIRectangle TextRect)
		{
			VNodeFSM sh = new VNodeFSM(FResizer, BaseWorkbook, Shape, PassArgs, ObjRect, FPrintArea, FShapeScaleFactor, Clipping, HorizontalTitles, VerticalTitles, PrintBlackAndWhite);
			if (DrawBasicShape(embedded, sh, ObjectIndex, aDrawNonPrintable, CellRange, PaintRect, ref TextRect))
				return;
			DrawOtherShape(embedded, sh, ObjectIndex, aDrawNonPrintable, ref TextRect);
		}

		/// <summary>
		/// Dispatches on the drawer's shape type and stores the text area the drawer returns.
		/// Picture frames and plain rectangles leave TextRect unchanged. Types not listed return
		/// false so DrawOtherShape handles them.
		/// </summary>
		private bool DrawBasicShape(IEmbeddedObjects embedded, VNodeFSM Drawer, int ObjectIndex, bool aDrawNonPrintable, TXlsCellRange CellRange, TUIRectangle PaintRect, ref TUIRectangle TextRect)
		{
			switch (Drawer.AFloat)
			{
				case TShapeType.PictureFrame:
					Drawer.GetTagById(embedded, ObjectIndex, true);
					break;
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					Drawer.ExpectAllNodes();
					// Rectangle-like comments also get their text placed relative to the commented
					// cell.
					if ((Drawer.SizeOf != null) && (Drawer.SizeOf.ObjectType == TObjectType.Comment))
						PositionCommentText(CellRange, PaintRect, Drawer);
					break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					TextRect = Drawer.FromObjectRaw();
					break;
				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					TextRect = Drawer.NDCTest();
					break;
				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					TextRect = Drawer.EnumProperties();
					break;
				case TShapeType.RightTriangle:
					TextRect = Drawer.FromName();
					break;
				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					TextRect = Drawer.GetString();
					break;
				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					TextRect = Drawer.PerformEnter();
					break;
				case TShapeType.Parallelogram:
					TextRect = Drawer.ClosePopup(5400);
					break;
				case TShapeType.FlowChartInputOutput:
					TextRect = Drawer.ClosePopup(4320);
					break;
				case TShapeType.Trapezoid:
					TextRect = Drawer.DefWindowProc(5400, false);
					break;
				case TShapeType.FlowChartManualOperation:
					TextRect = Drawer.DefWindowProc(4320, false);
					break;
				case TShapeType.Octagon:
					TextRect = Drawer.MakePhoneCall();
					break;
				case TShapeType.Hexagon:
					TextRect = Drawer.CanSprite(5400);
					break;
				case TShapeType.FlowChartPreparation:
					TextRect = Drawer.CanSprite(4320);
					break;
				case TShapeType.Pentagon:
					TextRect = Drawer.GetCommitPoint();
					break;
				case TShapeType.Plus:
					TextRect = Drawer.UpdateRecord();
					break;
				case TShapeType.Can:
					TextRect = Drawer.IsNumericType(true);
					break;
				case TShapeType.FlowChartMagneticDisk:
					TextRect = Drawer.IsNumericType(false);
					break;
				case TShapeType.Cube:
					TextRect = Drawer.UploadTextFile();
					break;
				case TShapeType.Bevel:
					TextRect = Drawer.IsAsync();
					break;
				case TShapeType.FoldedCorner:
					TextRect = Drawer.AsJsonString();
					break;
				case TShapeType.SmileyFace:
					TextRect = Drawer.MultipleCasts();
					break;
				case TShapeType.Donut:
					TextRect = Drawer.BeginClear();
					break;
				case TShapeType.NoSmoking:
					TextRect = Drawer.EndComment();
					break;
				case TShapeType.Heart:
					TextRect = Drawer.Flipbit();
					break;
				case TShapeType.LightningBolt:
					TextRect = Drawer.TestGuid();
					break;
				case TShapeType.Sun:
					TextRect = Drawer.NameForType();
					break;
				case TShapeType.Moon:
					TextRect = Drawer.LoadLibrary();
					break;
				case TShapeType.Arc:
					TextRect = Drawer.SelectToken();
					break;
				case TShapeType.BracketPair:
					TextRect = Drawer.FromObjectRaw();
					break;
				case TShapeType.Plaque:
					TextRect = Drawer.TestIdLength();
					break;

				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Acts only in the final pass and only for comments found in ExtraFormats; it asks
		/// FHideObjectsHelper for the point of the comment's stored cell and returns when that is
		/// null, otherwise passes it to the drawer.
		/// </summary>
		private void PositionCommentText(TXlsCellRange CellRange, TUIRectangle PaintRect, VNodeFSM Drawer)
		{
			{
				if (Drawer.NotifyChange.Active != AXmlElement.Overridable)
					return;

				OwinConstants sd;
				if (ExtraFormats == null || !ExtraFormats.TryGetValue(Drawer.SizeOf.ReparsePoint, out sd))
					return;

				TPointF? colRow = FHideObjectsHelper.FindMemberRef(CellRange, PaintRect, sd.PftPositive, sd.UpdateMD5);
				if (colRow == null)
					return;

				Drawer.Teardown(PaintRect, colRow.Value);
			}
		}

		/// <summary>
		/// Second dispatch table; any type not listed falls to ArrayConstant, so every shape
		/// reaching here sets TextRect.
		/// </summary>
		private void DrawOtherShape(IEmbeddedObjects embedded, VNodeFSM Drawer, int ObjectIndex, bool aDrawNonPrintable, ref TUIRectangle TextRect)
		{
			switch (Drawer.AFloat)
			{
				case TShapeType.WedgeRectCallout:
					TextRect = Drawer.ASeqIEnumWorks(false);
					break;
				case TShapeType.WedgeRRectCallout:
					TextRect = Drawer.ASeqIEnumWorks(true);
					break;
				case TShapeType.WedgeEllipseCallout:
					TextRect = Drawer.NDCTest();
					break;
				case TShapeType.Arrow:
					TextRect = Drawer.CreateStepper(false);
					break;
				case TShapeType.LeftArrow:
					TextRect = Drawer.CreateStepper(true);
					break;
				case TShapeType.UpArrow:
					TextRect = Drawer.CompleteTypes(true);
					break;
				case TShapeType.DownArrow:
					TextRect = Drawer.CompleteTypes(false);
					break;
				case TShapeType.LeftRightArrow:
					TextRect = Drawer.SetSkip();
					break;
				case TShapeType.UpDownArrow:
					TextRect = Drawer.DefineBuilders();
					break;
				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					TextRect = Drawer.GetPixel();
					break;
				case TShapeType.NotchedRightArrow:
					TextRect = Drawer.SafeGetData();
					break;
				case TShapeType.StripedRightArrow:
					TextRect = Drawer.GetFileNameFor();
					break;
				case TShapeType.HomePlate:
					TextRect = Drawer.WriteTask();
					break;
				case TShapeType.Chevron:
					TextRect = Drawer.JobContinue();
					break;
				case TShapeType.Seal4:
					TextRect = Drawer.StoreTrigger(1, 8000);
					break;
				case TShapeType.Seal8:
					TextRect = Drawer.StoreTrigger(2, 2800);
					break;
				case TShapeType.Seal16:
					TextRect = Drawer.StoreTrigger(4, 2800);
					break;
				case TShapeType.Seal24:
					TextRect = Drawer.StoreTrigger(6, 2800);
					break;
				case TShapeType.Seal32:
					TextRect = Drawer.StoreTrigger(8, 2800);
					break;
				case TShapeType.Star:
					TextRect = Drawer.ItemQuestion3();
					break;
				case TShapeType.IrregularSeal1:
					TextRect = Drawer.Serbian();
					break;
				case TShapeType.IrregularSeal2:
					TextRect = Drawer.LogonUser();
					break;
				case TShapeType.FlowChartTerminator:
					TextRect = Drawer.GetMore();
					break;
				case TShapeType.FlowChartManualInput:
					TextRect = Drawer.InitializeIoC();
					break;
				case TShapeType.FlowChartPunchedCard:
					TextRect = Drawer.WithProfile();
					break;
				case TShapeType.FlowChartSummingJunction:
					TextRect = Drawer.ToInt32();
					break;
				case TShapeType.FlowChartOr:
					TextRect = Drawer.ToSnapshot();
					break;
				case TShapeType.FlowChartCollate:
					TextRect = Drawer.SkipAssembly();
					break;
				case TShapeType.FlowChartSort:
					TextRect = Drawer.DetectLoops();
					break;
				case TShapeType.FlowChartMerge:
					TextRect = Drawer.Commands2();
					break;
				case TShapeType.FlowChartOnlineStorage:
					TextRect = Drawer.ToBigInteger();
					break;
				case TShapeType.FlowChartDelay:
					TextRect = Drawer.WriteOperand();
					break;
				case TShapeType.FlowChartOffpageConnector:
					TextRect = Drawer.UpdateTag();
					break;
				case TShapeType.FlowChartDisplay:
					TextRect = Drawer.SetVerbose();
					break;
				case TShapeType.FlowChartPredefinedProcess:
					TextRect = Drawer.BeforeTestRun();
					break;
				case TShapeType.FlowChartInternalStorage:
					TextRect = Drawer.AssertMap();
					break;
				case TShapeType.HostControl:
					TextRect = DrawHostControl(embedded, Drawer, ObjectIndex, MainObj, aDrawNonPrintable);
					break;

				default:
					TextRect = Drawer.ArrayConstant();
					break;
			}
		}

	/// <summary>
	/// Draws a host control by its object type and returns the text area. Check boxes, option
	/// buttons and unlisted types also draw the embedded picture first. Charts draw their contents
	/// through GetInnermost, passing ObjectIndex. Labels return the drawer's rectangle grown by 2 *
	/// FShapeScaleFactor in width and height.
	/// </summary>
	private TUIRectangle DrawHostControl(IEmbeddedObjects embedded, VNodeFSM Drawer, int ObjectIndex, Provenance aMainObj, bool aDrawNonPrintable)
{
	switch (Drawer.SizeOf.ObjectType)
	{
		case TObjectType.Chart:
		    GetInnermost(new OrderStatusDto((BlackBranch)Drawer), ObjectIndex, aMainObj, aDrawNonPrintable);
			return Drawer.LockErr;

		case TObjectType.CheckBox:
			Drawer.GetTagById(embedded, ObjectIndex, false);
			return Drawer.IListSyncRoot(ObjectIndex);

		case TObjectType.OptionButton:
			Drawer.GetTagById(embedded, ObjectIndex, false);
			return Drawer.GetTextRun(ObjectIndex);
		case TObjectType.GroupBox:
			return Drawer.LoadState(ObjectIndex);

		case TObjectType.Button:
			return Drawer.IfUrlEquals();

		case TObjectType.ComboBox:
			return Drawer.AsCharacter(ObjectIndex, MainObj, FHideObjectsHelper);

		case TObjectType.ListBox:
			return Drawer.TimeDecode(ObjectIndex, MainObj, FHideObjectsHelper);

		case TObjectType.Spinner:
			return Drawer.TestSize(ObjectIndex, MainObj, FHideObjectsHelper);
		case TObjectType.ScrollBar:
			return Drawer.SetIsUsed(ObjectIndex, MainObj, FHideObjectsHelper);

		case TObjectType.Label:
			TUIRectangle VT = Drawer.LockErr;
			double w = 2 * this.FShapeScaleFactor;
			return new TUIRectangle(VT.Left, VT.Top, VT.Width + w, VT.Height + w);
		default:
			Drawer.GetTagById(embedded, ObjectIndex, true);
			return Drawer.LockErr;
	}
}

		/// <summary>
		/// Draws the objects inside a chart.
		/// </summary>
		public void GetInnermost(OrderStatusDto ChartShape, int Sheet, Provenance aMainObj, bool aDrawNonPrintable)
		{
			// Fetches the chart by ObjectIndex and path, returning without drawing when it is
			// missing or has no series. Its own objects 1..ObjectCount get OrderID set and are
			// drawn by GetTagByName with the chart as the embedded source, a one-cell range and
			// the comments pass off.
			ExcelChart ch = ChartShape.TestModel.GetChart(Sheet, ChartShape.SizeOf.ObjectPathAbsolute);


            if (ch == null || ch.SeriesCount == 0) {
                return;
            }

            ChartShape.TestSizeAndAll(ch, aMainObj);

			CodeBlockEntry seriesShapes = new CodeBlockEntry();
			
            for (int i = 1; i <= ch.ObjectCount; i++) {
                TShapeProperties sp = ch.GetObjectProperties(i, true);
				sp.OrderID = i;
				seriesShapes.InOrder(sp);
			}
				
			if (seriesShapes.ReservedSeats > 0) GetTagByName(ch, seriesShapes, new TXlsCellRange(1,1,1,1), ChartShape.LockErr, ChartShape.NormalizeLine(), aDrawNonPrintable, false);
			
		}

		/// <summary>
		/// Draws a shape's text inside TextRect. It returns early for empty text on anything but a
		/// comment and for text-effect shapes. Default margins are 91440 EMU = 7.2 points left and
		/// right and 45720 EMU = 3.6 points top and bottom, each times FShapeScaleFactor. Canvas
		/// state is saved here and restored in the finally block, also on the early return when the
		/// text turns out empty.
		/// </summary>
		internal void TestIntCtor(TShapeProperties Shape, TUIRectangle TextRect)
		{
			if ((Shape.Text == null) || (Shape.Text.Length == 0))
			{
				if (Shape.ObjectType != TObjectType.Comment) return; //Excel can print comments with no text!
			}

            if (Shape.ShapeType >= TShapeType.TextPlainText && Shape.ShapeType <= TShapeType.TextCanDown)  return;
			
			FResizer.SaveState();

			try
			{
				double textLeft = Shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / EmusPerPoint * FShapeScaleFactor;
				double textRight = Shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / EmusPerPoint * FShapeScaleFactor;
				double textTop = Shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / EmusPerPoint * FShapeScaleFactor;
				double textBottom = Shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / EmusPerPoint * FShapeScaleFactor;
					
				// Fit-text shapes replace those margins with fixed values: 3.6 on every side for
				// buttons, and 1.44 left, 1.8 top and none right or bottom for others.
				if (Shape.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					if (Shape.ObjectType == TObjectType.Button)
					{
						textLeft = textRight = 3.6;
                        textTop = textBottom = 3.6;		
					} 
					else
					{
						//Autofit
						textLeft = 1.44; textRight = 0;
						textTop = 1.8; textBottom = 0;
					}
				}
				TUIRectangle VT = new TUIRectangle(TextRect.Left + textLeft, TextRect.Top + textTop, TextRect.Width - textLeft - textRight, TextRect.Height - textTop - textBottom);

				// Text wraps for every object type except check boxes, option buttons and group
				// boxes.
				bool wraped = ((Shape.ObjectType != TObjectType.CheckBox) && (Shape.ObjectType != TObjectType.OptionButton) && (Shape.ObjectType != TObjectType.GroupBox));
				THFlxAlignment horAlign = THFlxAlignment.left;
				TVFlxAlignment vAlign = TVFlxAlignment.top;
				Controller1 justMethod = Controller1.RemoveOn;
				Constant distMethod = Constant.TokenProvider;
			
				// Bits 4 to 6 of TextFlags pick vertical alignment and bits 1 to 3 horizontal. For
				// example 0x22 gives (0x20 >> 4) = 2, centered vertically, and (0x02 >> 1) = 1,
				// which keeps the left default.
				switch ((Shape.TextFlags & 0x70) >> 4)
				{
					case 2:
						distMethod = Constant.BinFolder;
						vAlign = TVFlxAlignment.center;
						break;
					case 3:
						distMethod = Constant.AlphaOnly;
						vAlign = TVFlxAlignment.bottom;
						break;
					case 4:
						distMethod = Constant.TokenProvider;
						vAlign = TVFlxAlignment.justify;
						break;
					default:
						break;
				}
			
				switch ((Shape.TextFlags & 0x0E) >> 1)
				{
					case 2:
						justMethod = Controller1.CallVirt;
						horAlign = THFlxAlignment.center;
						break;
					case 3:
						justMethod = Controller1.Development;
						horAlign = THFlxAlignment.right;
						break;
					case 4:
						justMethod = Controller1.RemoveOn;
						horAlign = THFlxAlignment.justify;
						break;
					default:
						break;
				} 

				double textRotation = 0;
				bool rotatedText = false;
							
				// Vertical text only sets the stacked flag; the 90-degree options set textRotation
				// instead.
				switch (Shape.TextRotated)
				{
					case (TTextRotation.Vertical):
						rotatedText = true;
						break;
					case (TTextRotation.Rotated90Degrees):
						textRotation = 90;
						break;
					case (TTextRotation.RotatedMinus90Degrees):
						textRotation = -90;
						break;
				}

				TUIColor cfont = Colors.Black;
				TFlxFont font = new TFlxFont();
				font.Name = "Arial";
				font.Size20 = 200;

				#region ThemeFonts
				// A theme font of the Minor or Major scheme replaces the font name and color;
				// None, or a scheme with no font, keeps black Arial.
				if (Shape.ShapeThemeFont != null)
				{
					TThemeFontScheme fs = BaseWorkbook.GetThemeNoClone().Elements.FontScheme;
					TThemeFont tf = null;

					switch (Shape.ShapeThemeFont.ThemeScheme)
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
						font.Name = tf.Latin.TypefaceName(BaseWorkbook);
						cfont = Shape.ShapeThemeFont.ThemeColor.ToColor(BaseWorkbook);
					}
				}
				#endregion
				FeatureData ifd = new FeatureData(TFlxFontStyles.None);

				// Comment text comes from ExtraFormats by the shape's ReparsePoint, so a comment
				// with no entry there draws no text.
				TRichString rtext = (Shape.ObjectType == TObjectType.Comment) ? GetCommentText(Shape.ReparsePoint) : Shape.TextAsRichString(BaseWorkbook);

				if (rtext == null || rtext.IsEmpty) return;

				FResizer.TagContentBegin(CustomFrame.CacheEntries, null);
				// Tabs become eight spaces before layout.
				TTextAndUnicodeInfo richText = new TTextAndUnicodeInfo(TestBool(rtext), TFlxReadingOrder.Context);
				PasteAction.CopyItemsTo(BaseWorkbook, FResizer, MainObj, FShapeScaleFactor, HorizontalTitles, FHideObjectsHelper, -1, -1, ref VT, ref TextRect, null, true, false, 0, wraped, false, horAlign, vAlign, textRotation, rotatedText, font, ref cfont, ref ifd, ref justMethod, distMethod, 0, richText, false, true, 0, null, false, false);
				FResizer.TagContentEnd();

			}
			finally
			{
				FResizer.RestoreState();
			}
		}

		/// <summary>
		/// Returns the stored comment text for ObjId, or null when the dictionary is null or lacks
		/// the id.
		/// </summary>
		private TRichString GetCommentText(int ObjId)
		{
			{
				OwinConstants sd;
				if (ExtraFormats == null || !ExtraFormats.TryGetValue(ObjId, out sd))
					return null;

				return sd.OrderOfLoading;
			}
		}

		/// <summary>
		/// Replaces each tab with eight spaces.
		/// </summary>
		internal static TRichString TestBool(TRichString Text)
		{
			return Text.Replace("\t", "        ");
		}


		/// <summary>
		/// Renders one shape into a bitmap. It returns null when a comment is not printed, the
		/// shape has no anchor, CalcImageBounds rejects it, or CreateImage is false. Origin,
		/// ImageBounds and ImageSizePixels are filled before the CreateImage check, so a call with
		/// false still yields the sizes.
		/// </summary>
		public static TUIImage ObjectEvents(ExcelFile Workbook, double Dpi, TUISmoothingMode SmoothingMode, bool AntiAliased, TUIInterpolationMode InterpolationMode, int ObjectIndex, TShapeProperties ShapeProps, bool CreateImage, TUIColor BackgroundColor, double Scale,
			out TPointF Origin, out TUIRectangle ImageBounds, out TUISize ImageSizePixels)
		{
			TShapeProperties shape = ShapeProps;
			Origin = TPointF.Empty;
			ImageBounds = TUIRectangle.Empty;
			ImageSizePixels = TUISize.Empty;
            if (shape.ObjectType == TObjectType.Comment && Workbook.PrintComments != TPrintComments.AsDisplayed) return null;

            // A path ending in "\0", such as "\3\0", is replaced by the object at the parent path
            // "\3".
            if (shape.ObjectPathAbsolute.Length > 2 && shape.ObjectPathAbsolute.EndsWith(@"\0")) {
				shape = Workbook.GetObjectProperties(-1, shape.ObjectPathAbsolute.Substring(0, shape.ObjectPathAbsolute.Length - 2), true );
			}

			TClientAnchor anchor = shape.NestedAnchor;
			if (anchor == null) return null;

			CodeBlockEntry seriesShapes = new CodeBlockEntry();
			
            shape.OrderID = ObjectIndex;
			seriesShapes.InOrder(shape);


			double picWidth;
			double picHeight;
			int tcpWidth;
			int tcpHeight;
			double xleft;
      double ytop;
      TUIRectangle wmfbr;

			if (!CalcImageBounds(Workbook, Dpi, Scale, shape, ref Origin, ref ImageBounds, ref ImageSizePixels, anchor, out picWidth, out picHeight, out wmfbr, out tcpWidth, out tcpHeight, out xleft, out ytop))
				return null;

			if (!CreateImage)
				return null;


			// The canvas is tcpWidth by tcpHeight pixels, the size computed by CalcImageBounds.
			using (TUIGraphicsCreator nasty_graph = TUIGraphicsCreator.Create(Dpi, SmoothingMode, AntiAliased, InterpolationMode, BackgroundColor, tcpWidth, tcpHeight))
			{
				using (Provenance NitImage = new Provenance())
				{
					IFlxGraphics nasty_resizer = nasty_graph.GetCanvas();
					
					nasty_resizer.CreateSFormat();
					try
					{
					MongoException s = new MongoException(new TUIRectangle(xleft, ytop, picWidth, picHeight), Scale);

					// Uses a new state with nothing hidden, ImageBounds as the print area and a
					// null comment dictionary, so comment texts are loaded from the workbook.
					ExecutionState FlxConvert = new ExecutionState(Workbook, nasty_resizer, NitImage, Scale, THidePrintObjects.None, false, true, s, ImageBounds, null);
						// The list holds one shape and ShouldDraw admits it in only one of these
						// two calls, so it is drawn exactly once, before or after depending on
						// whether it is a comment.
						FlxConvert.GetTagByName(Workbook, seriesShapes, TXlsCellRange.FullRange(), wmfbr, wmfbr, true, false);
						FlxConvert.GetTagByName(Workbook, seriesShapes, TXlsCellRange.FullRange(), wmfbr, wmfbr, true, true);

					}
					finally
					{
						nasty_resizer.DestroySFormat();
					}

				}
				return nasty_graph.UnlockImage();
			}
		}




	
		/// <summary>
		/// Sizes the output image for a shape, including rotation and shadows. For example at Dpi
		/// 96 and Scale 1, an unrotated 100x50 point shape with no shadow gives pixels ceil(133.33)
		/// + 1 = 135 by ceil(66.67) + 1 = 68, and ImageBounds 101.25 by 51 points. The offsets then
		/// move the drawing so the shadow-extended bounds start at the image origin.
		/// </summary>
		private static bool CalcImageBounds(ExcelFile Workbook, double Dpi, double Scale, TShapeProperties Shape, ref TPointF Origin, ref TUIRectangle ImageBounds, ref TUISize ImageSizePixels, TClientAnchor Anchor, out double picWidth, out double picHeight, out TUIRectangle ShapeBounds, out int PixelWidth, out int PixelHeight, out double XOffset, out double YOffset)
		{
			ShapeBounds = TUIRectangle.Empty;
			PixelWidth = 0;
			PixelHeight = 0;
			XOffset = 0;
			YOffset = 0;

			double rotation = 0;
			if (Shape.ShapeOptions != null)
			{
				rotation = Shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				//by default rotation is Counterclockwise, so we need to change it for a clockwise one
				if (Shape.FlipH ^ Shape.FlipV) 
					rotation = -rotation;
			}

			picWidth = 0;
			picHeight = 0;

			TClientAnchor cli = Anchor;
			TUISize mult = new TUISize(1, 1);
			string ObjectPath = Shape.ObjectPathAbsolute;
			if (cli.ChildAnchor != null || IsNestedPath(ObjectPath))
			{
				// Nested shapes take the top-level anchor and scale its size by the child anchors'
				// extents.
				if (!GetNestedAnchor(Workbook, ObjectPath, ref cli, ref mult))
					return false;
			} 

			cli.CalcImageCoordsInPoints(ref picHeight, ref picWidth, Workbook);
			picHeight *= mult.Height;
			picWidth *= mult.Width;


			// Negative sizes or a zero width and height produce no image.
			if (picWidth < 0 || picHeight < 0)
				return false;

			if (picWidth == 0 && picHeight == 0)
				return false;

			ImageBounds = new TUIRectangle(0, 0, picWidth * Scale, picHeight * Scale);

			// ImageBounds is reused here as the scaled shape rectangle, swapped for near-vertical
			// rotations before the shadow bounds are taken.
			bool Swapped = SwapIfRotated(ref ImageBounds, rotation);


			ShapeBounds = CalcBoundsWithShadows(ImageBounds.Height, ImageBounds.Width, Shape, rotation);

			// One pixel is added after rounding up, and ImageBounds is recomputed from the whole
			// pixel count so the point and pixel sizes agree.
			PixelWidth = (int)Math.Ceiling(ShapeBounds.Width * Dpi / 72.0) + 1;
			PixelHeight = (int)Math.Ceiling(ShapeBounds.Height * Dpi / 72.0) + 1;

			ImageSizePixels = new TUISize(PixelWidth, PixelHeight);

			ImageBounds = new TUIRectangle(ShapeBounds.Left, ShapeBounds.Top, PixelWidth*72.0/Dpi, PixelHeight*72.0/Dpi);


			// A swapped shape is offset by half the difference between height and width, e.g.
			// 100x40 points gives 30 on X and -30 on Y, before subtracting the bounds' origin.
			XOffset = Swapped ? (picHeight - picWidth) / 2 - ShapeBounds.X: -ShapeBounds.X;
			YOffset = Swapped ? -(picHeight - picWidth) / 2 - ShapeBounds.Y : -ShapeBounds.Y;
			Origin = new TPointF(cli.Dx1Points(Workbook) - XOffset, cli.Dy1Points(Workbook) - YOffset);
			return true;
		}

		/// <summary>
		/// True when a backslash appears after the first character, e.g. "\3\1" is nested and "\3"
		/// is not; null or empty is false.
		/// </summary>
		private static bool IsNestedPath(string ObjectPath)
		{
			if (string.IsNullOrEmpty(ObjectPath)) return false;
			return ObjectPath.Substring(1).Contains(@"\");
		}

		/// <summary>
		/// Walks a path such as "\5\0\2": the first segment is a top-level object index, and each
		/// later segment is a 0-based child index turned into a 1-based Children call, so this
		/// reaches child 1 of object 5 and then its child 3. Anchor stays the top-level anchor,
		/// while Multiplier is multiplied by each child anchor's extent, e.g. Dx1 0.25 and Dx2 0.75
		/// halve the width. Any bad segment, missing child anchor or negative extent returns false.
		/// </summary>
		private static bool GetNestedAnchor(ExcelFile Workbook, string ObjectPath, ref TClientAnchor Anchor, ref TUISize Multiplier)
		{
			string ObjectName = ObjectPath;
			if (!ObjectName.StartsWith(@"\")) return false;
			ObjectName = ObjectName.Substring(1);

			int nextSep = ObjectName.IndexOf(@"\", StringComparison.Ordinal);
			if (nextSep < 0) nextSep = ObjectName.Length;

			if (nextSep <= 0) return false;

			ObjectName = ObjectName.Substring(0, nextSep);
			int n;
			if (!int.TryParse(ObjectName, out n)) return false;
			TShapeProperties sp = Workbook.GetObjectProperties(n, true);
			Anchor = sp.NestedAnchor;

			nextSep += 1;
            
			while (nextSep + 1 < ObjectPath.Length)
			{
				int newSep = ObjectPath.IndexOf(@"\", nextSep + 1, StringComparison.Ordinal);
				if (newSep < 0) newSep = ObjectPath.Length;

				int ind;
				if (!int.TryParse(ObjectPath.Substring(nextSep + 1, newSep - nextSep - 1), out ind)) return false;
				if (ind < 0 || ind >= sp.ChildrenCount) return false;
				sp = sp.Children(ind + 1);
				if (sp.NestedAnchor == null || sp.NestedAnchor.ChildAnchor == null) return false;
				TChildAnchor ca = sp.NestedAnchor.ChildAnchor;
				Multiplier.Width *= ca.Dx2 - ca.Dx1;
				if (Multiplier.Width < 0) return false;

				Multiplier.Height *= ca.Dy2 - ca.Dy1;
				if (Multiplier.Height < 0) return false;

				nextSep = newSep;
			}
			return true;
		}

		/// <summary>
		/// Starts from a rectangle at the origin, so the returned bounds are relative to the
		/// shape's own top-left corner.
		/// </summary>
		private static TUIRectangle CalcBoundsWithShadows(double Height, double Width, TShapeProperties Shape, double Rotation)
		{
			TUIRectangle Rect = new TUIRectangle(0, 0, Width, Height);
			TUIRectangle Bounds = Rect;

			AddShadowBounds(Shape, Rect, ref Bounds, Rotation);
			return Bounds;
		}

		private static void AddShadowBounds(TShapeProperties Shape, TUIRectangle Rect, ref TUIRectangle Bounds, double Rotation)
		{
			// The shape's own rotated box is taken first, then each shadow's rotated box is merged
			// in; two-shadow types add both, with pass numbers 1 and 2.
			RotateBounds(Shape, Bounds, ref Bounds, Rotation);


			if (Shape.HasShadow())
			{
				int count = 1;

				LeafVTShape shadowType = LeafVTShape.Escalate;
				if (Shape.ShapeOptions != null)
					shadowType = (LeafVTShape)Shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

				if (shadowType == LeafVTShape.Forwarded || shadowType == LeafVTShape.GetCache)
				{
					count = 2;
				}

				for (int i = 0; i < count; i++)
				{
					TUIRectangle sr = Rect;
					GetUndoStack(1, Shape, ref sr, i + 1);
					// Shadows with negative scale can flip the rectangle, so it is normalized
					// before rotating.
					sr.MakePositive();
					RotateBounds(Shape, sr, ref sr, Rotation);

					Bounds = TUIRectangle.Union(sr, Bounds);
				}
			}
		}

		/// <summary>
		/// Sets only the X coordinate of Point rotated about Center, with Y growing downward. For
		/// example Center (0,0), Point (10,0), sin 1 and cos 0 give X = 0; SetShowCmd then gives Y
		/// = -10.
		/// </summary>
		public static void Flatten(TPointF Center, double Sin, double Cos, ref TPointF Point)
		{
			Point.X = Center.X + (Point.X - Center.X) * Cos - (Center.Y - Point.Y) * Sin;
		}

		/// <summary>
		/// Sets only the Y coordinate of the same rotation, so RotateBounds feeds separate copies
		/// of the corners to the two methods.
		/// </summary>
		public static void SetShowCmd(TPointF Center, double Sin, double Cos, ref TPointF Point)
		{
			Point.Y = Center.Y - ((Point.X - Center.X) * Sin + (Center.Y - Point.Y) * Cos);
		}

		/// <summary>
		/// Returns the axis-aligned box of Bounds rotated by -Rotation about CenterRect's center.
		/// The two opposite corners that give the extreme X values and the two that give the
		/// extreme Y values depend on the quadrant, so the pairs are swapped when the angle is not
		/// below 90 or between 180 and 270.
		/// </summary>
		private static void RotateBounds(TShapeProperties Shape, TUIRectangle CenterRect, ref TUIRectangle Bounds, double Rotation)
		{
			if (Rotation == 0) return;
			double rot = -Rotation;
			for (;rot < 0;) rot += 360;
			rot %= 360;

			bool invert = ((rot < 90) || (rot > 180 && rot < 270));

			TPointF a1 = new TPointF(Bounds.Right, Bounds.Bottom);
			TPointF a2 = new TPointF(Bounds.Left, Bounds.Top);

			TPointF b1 = new TPointF(Bounds.Right, Bounds.Top);
			TPointF b2 = new TPointF(Bounds.Left, Bounds.Bottom);
			if (!invert)
			{
				var t = a1; a1=b1;b1=t;
				var t2 = a2; a2=b2;b2=t2;
			}

			TPointF center = new TPointF((CenterRect.Left + CenterRect.Right) / 2, (CenterRect.Top + CenterRect.Bottom) / 2);


			double Ang = rot * Math.PI / 180;


			double cos = Math.Cos(Ang);
			double sin = Math.Sin(Ang);

			Flatten(center, sin, cos, ref a1);
			Flatten(center, sin, cos, ref a2);
			SetShowCmd(center, sin, cos, ref b1);
			SetShowCmd(center, sin, cos, ref b2);

			Bounds = TUIRectangle.FromLTRB(Math.Min(a1.X, a2.X), Math.Min(b1.Y, b2.Y), Math.Max(a1.X, a2.X), Math.Max(b1.Y, b2.Y));

		}

		/// <summary>
		/// Renders one shape as SVG, to OutStream when given (the returned string is then empty) or
		/// else into the returned string. It passes 90 as the Dpi to CalcImageBounds and drops the
		/// pixel size. The XML declaration is written by hand only for the default export type, and
		/// comments are drawn in the first call here, the reverse of ObjectEvents.
		/// </summary>
		internal static string MoveArea(Stream OutStream, ExcelFile Workbook, int ObjectIndex, TShapeProperties ShapeProps, TUIColor BackgroundColor,
		double Scale, TSVGExportType aScaleExportType, string aXmlHeader, string aXmlHeader2, string aHeaderGlobalAttributes, IEnumerable<TSVGAttribute> aSVGGlobalAttributes, Encoding OutEncoding, bool aSecondFlag, out TPointF Origin, out TUIRectangle ImageBounds)
		{
			Origin = TPointF.Empty;
			ImageBounds = TUIRectangle.Empty;
			TUISize GraphicsSize = TUISize.Empty;

			TShapeProperties shape = ShapeProps;

			if (shape.ObjectType == TObjectType.Comment && Workbook.PrintComments != TPrintComments.AsDisplayed) return null;

			TClientAnchor anchor = shape.NestedAnchor;

			if (anchor == null) return null;
			CodeBlockEntry seriesShapes = new CodeBlockEntry();

			shape.OrderID = ObjectIndex;
			seriesShapes.InOrder(shape);

			double picWidth;
			double picHeight;
			int tcpWidth;
			int tcpHeight;
			double xleft;
			double ytop;
			TUIRectangle wmfbr;

			if (!CalcImageBounds(Workbook, 90, Scale, shape, ref Origin, ref ImageBounds, ref GraphicsSize, anchor,
				out picWidth, out picHeight, out wmfbr, out tcpWidth, out tcpHeight, out xleft, out ytop))
				return null;

			
			StringBuilder sb = new StringBuilder();
			XmlWriterSettings sett = new XmlWriterSettings();
			if (OutEncoding != null) sett.Encoding = OutEncoding;
			else sett.Encoding = new UTF8Encoding(false);
			sett.OmitXmlDeclaration = aScaleExportType != default(TSVGExportType);
			XmlWriter xw = OutStream == null ? XmlWriter.Create(sb, sett) : XmlWriter.Create(OutStream, sett);
			try
			{
				if (aScaleExportType == default(TSVGExportType))
				{
					string enc = (OutEncoding == null) ? "utf-8" : OutEncoding.WebName;
					xw.WriteProcessingInstruction("xml", @"version=""1.0"" encoding=" + '\"' + enc + "\" standalone=" + '\"' + "no" + '\"');
				}


				using (Provenance NitImage = new Provenance())
				{
					EnumValues svgExp = new EnumValues(xw, aXmlHeader, false);
					// The SVG size is the unscaled picture size in points.
					svgExp.DoMiter(aXmlHeader2, aHeaderGlobalAttributes, new TUISize(picWidth, picHeight), aSVGGlobalAttributes);

					svgExp.CreateSFormat();
					try
					{
						MongoException s = new MongoException(new TUIRectangle(xleft, ytop, picWidth, picHeight), Scale);
						ExecutionState nasty_convert = new ExecutionState(Workbook, svgExp, NitImage, Scale, THidePrintObjects.None, false, aSecondFlag, s, ImageBounds, null);
						nasty_convert.GetTagByName(Workbook, seriesShapes, TXlsCellRange.FullRange(), wmfbr, wmfbr, true, true);
						nasty_convert.GetTagByName(Workbook, seriesShapes, TXlsCellRange.FullRange(), wmfbr, wmfbr, true, false);

					}
					finally
					{
						svgExp.DestroySFormat();
					}

					svgExp.SetDescription();
					xw.WriteEndDocument();
				}
			} 
			finally 
			{
				xw.Close();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Fills CommentTexts only when comments print as displayed, clearing it first in every
		/// case. It walks rows from 1 and each row's comments by index, keying each by its object
		/// id; comments with no properties or an id of 0 or less are skipped, and a repeated id
		/// keeps the later entry. The stored column is the comment's real column, not its index
		/// within the row.
		/// </summary>
		public static void SetTimeToLive(ExcelFile Workbook, Dictionary<int, OwinConstants> CommentTexts)
		{
			CommentTexts.Clear();
			if (Workbook == null || Workbook.PrintComments != TPrintComments.AsDisplayed) return;

			for (int row = 1; row <= Workbook.CommentRowCount(); row++)
			{
				for (int col = 1; col <= Workbook.CommentCountRow(row); col++)
				{
					TRichString rtext = Workbook.GetCommentRow(row, col);
					TCommentProperties sp = Workbook.GetCommentPropertiesRow(row, col);
					if (sp != null && sp.ObjId > 0)
					{
						int commentCol = Workbook.GetCommentRowCol(row, col);

						CommentTexts[sp.ObjId] = new OwinConstants(rtext, row, commentCol);
					}					
				}
			}
		}
		
	}
}
