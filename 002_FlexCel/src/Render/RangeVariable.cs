/*
 * Renders drawing objects (shapes, pictures, form controls, charts and their text) onto a GroupBy
 * canvas, and exports a single shape as a raster image or as SVG. WriteImage is the entry point:
 * for each printable, visible non-comment shape it calls DrawShape several times with different
 * ViewModel settings, then makes a last call that may register hyperlinks. DrawShape works out the
 * shape box from its anchor, pushes rotation onto the canvas, picks a drawer by shape type,
 * recurses into group children and finally lays out the text with NoEvents2. Charts drawn as host
 * controls reenter WriteImage through UpdateUserName, this time with the chart's own objects.
 * AmbiguousType and DumpOptions size an off-sheet canvas with CalcImageGeometry and then reuse
 * WriteImage on a fresh RangeVariable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;


namespace FlexCel.Render
{
	/// <summary>
	/// Holds the settings shared by every drawing pass. All fields are readonly and set once by the
	/// constructor, so a different zoom or hide mask needs a new instance, which is what
	/// AmbiguousType and DumpOptions create.
	/// </summary>
	internal class RangeVariable
	{
		/// <summary>
		/// The ExcelFile whose theme fonts, colors and rich text are read while drawing; it is
		/// handed to every shape drawer.
		/// </summary>
		readonly ExcelFile P;
		/// <summary>
		/// Canvas that receives all drawing calls, including the calls this class makes in matching
		/// pairs: LogonUser with AddFieldRVA, and ParameterTest (inside RotateAndFlip) with
		/// HandleInvite.
		/// </summary>
		readonly GroupBy RootRange;
		/// <summary>
		/// Cache passed on to the form-control drawers and to text layout.
		/// </summary>
		readonly ValidFilter RenderCell;
		/// <summary>
		/// Multiplier for values read in points, such as shadow offsets, text insets and label
		/// padding; the image exporters pass their zoom here.
		/// </summary>
		readonly double ScaleFactor;
		/// <summary>
		/// Bit mask checked in WriteImage: the Images bit skips all drawing, and the Hyperlynks bit
		/// stops hyperlink registration.
		/// </summary>
		readonly THidePrintObjects HidePrintObjects;
		readonly bool PrintPaused;
		/// <summary>
		/// Places cell-anchored shapes on the canvas through GetListeners, and is handed to the
		/// list, combo, spinner and scroll bar drawers.
		/// </summary>
		readonly Event1 PrintInvalidate;

		/// <summary>
		/// Stores its arguments and nothing else; printpaused and printinvalidate are forwarded to
		/// every drawer and to text layout.
		/// </summary>
		internal RangeVariable(ExcelFile P, GroupBy gb, ValidFilter rc, double ScaleFactor, THidePrintObjects hideprintobjects, bool printpaused, Event1 printinvalidate)
		{
			this.P = P;
			RootRange = gb;
			RenderCell = rc;
			this.ScaleFactor = ScaleFactor;
			HidePrintObjects = hideprintobjects;
			PrintPaused = printpaused;
			PrintInvalidate = printinvalidate;
		}

		/// <summary>
		/// Normalizes the angle to [0,360). For angles in [45,135) or [225,315) it swaps width and
		/// height around the same center and returns true. Example: X=0, Y=0, W=100, H=40 at 90
		/// degrees has its center at (50,20), so the result is X=30, Y=-30, W=40, H=100. An angle
		/// of -90 becomes 270 and swaps too, while 30 or 180 leave r untouched and return false.
		/// CalcImageGeometry uses the returned flag.
		/// </summary>
		private static bool RotateClientRect(ref TUIRectangle r, double angle)
		{
			//Angle between 0 and 360
			while (angle < 0) angle += 360;
			// The while loop lifts negative angles first, so % only ever sees non-negative values;
			// for example, 450 ends as 90.
			angle %= 360;

			if (angle >= 45.0 && angle < 135 || (angle >= 225 && angle < 315))
			{
				double xc = r.X + r.Width/2;
				double yc = r.Y + r.Height/2;
				double w = r.Width/2;
				double h = r.Height/2;
				r.X = xc - h;
				r.Y = yc - w;
				var tmp = r.Width;
				r.Width = r.Height;
				r.Height = tmp;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Computes the shape box on the canvas. It returns false, leaving r Empty, only when a
		/// cell anchor lies wholly outside cr. Chart-coordinate anchors are always accepted: with a
		/// child anchor, its Dx/Dy values are fractions of sheetRect; without one, Col/Row are read
		/// as parts of 4000, so Col1=1000 on a 400-wide sheetRect starts 100 right of its left
		/// edge. Both paths then go through CalcChildRect and RotateClientRect.
		/// </summary>
		private bool CalcRectFromAnchor(TClientAnchor clientAnchor, TChildAnchor childAnchor, TXlsCellRange cr, TUIRectangle sheetRect, double angle, out TUIRectangle r)
		{
			r = TUIRectangle.Empty;
			TClientAnchor ca = clientAnchor;
			if (ca.ChartCoords)
			{
				if (childAnchor != null)
				{
					r = TUIRectangle.FromLTRB(sheetRect.Left + sheetRect.Width * childAnchor.Dx1, sheetRect.Top + sheetRect.Height * childAnchor.Dy1,
						sheetRect.Left + sheetRect.Width * childAnchor.Dx2, sheetRect.Top + sheetRect.Height * childAnchor.Dy2);
				}
				else
				{
					r = TUIRectangle.FromLTRB(sheetRect.Left + sheetRect.Width * ca.Col1 / 4000.0, sheetRect.Top + sheetRect.Height * ca.Row1 / 4000.0,
						sheetRect.Left + sheetRect.Width * ca.Col2 / 4000.0, sheetRect.Top + sheetRect.Height * ca.Row2 / 4000.0);
				}
			}
			else
			{
				// Rejects anchors that start past the right or bottom edge of cr, or end before
				// its left or top edge; only overlapping anchors reach GetListeners.
				if (ca.Col1 > cr.Right || ca.Row1 > cr.Bottom) return false;
				if (ca.Col2 < cr.Left || ca.Row2 < cr.Top) return false;

				r = PrintInvalidate.GetListeners(cr, sheetRect, ca);
			}
			r = clientAnchor.CalcChildRect(r);
			RotateClientRect(ref r, angle);
			return true;
		}

		/// <summary>
		/// Draws each entry of spTarget (Tooltip is the count, and items are indexed from 0), with
		/// each shape wrapped in HandleLineEnd and EchoMessage. A shape is skipped unless it is
		/// visible, is not a comment, and either prints or has printAll set. The calls run in a
		/// fixed order: an Exclude-clipped DrawShape first, then an extra CharLeft 2 call for the
		/// two-offset shadow types, then a CharLeft 1 call, and last a NavPage2 call that may
		/// register hyperlinks.
		/// </summary>
		public void WriteImage(IEmbeddedObjects PTarget, StructData spTarget, TXlsCellRange cr, TUIRectangle sheetRect, TUIRectangle pageRect, bool printAll)
		{
			// Any Images bit in HidePrintObjects suppresses every shape, hyperlinks included.
			if ((HidePrintObjects & THidePrintObjects.Images) != 0) return;
			for (int i = 0; i < spTarget.Tooltip; i++)
			{
				TShapeProperties sp = spTarget[i];
				// EmailSubject carries the object id that the form-control and chart drawers
				// receive; UpdateUserName and both exporters set it before calling here.
				int ObjectID = sp.EmailSubject;
				// Shapes whose ImagePathName is set (CalcShapeRect passes it as the TChildAnchor)
				// are placed against sheetRect, and all others against pageRect.
				var printRect = (sp.ImagePathName == null ? pageRect : sheetRect);

				if ((sp.Print || printAll) &&
					(sp.Visible) && 
					(sp.ObjectType != TObjectType.Comment))
				{
					RootRange.HandleLineEnd(GetObjectKind(sp.ObjectType), sp.GetAlternateText());
					// propsModified records whether the Exclude pass called RootRange.LogonUser,
					// so that the finally block calls AddFieldRVA once when it did, even if
					// drawing throws. passModified receives the same flag from the later calls;
					// their clipping style is None, so DrawShape leaves it false.
					bool propsModified = false;
					bool passModified = false;

					try
					{
						ViewModel pt = new ViewModel(GenericWriter.ViewCode, 1);
						DrawShape(PTarget, ObjectID, sp, cr, printRect, pt, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref propsModified, printAll, false);

						// TaskCount is switched before the following calls; in DrawShape a nonzero
						// TaskCount routes the box through ClickHandler's offsets.
						pt.TaskCount = GenericWriter.MediaElement;
						TimerType shadowType = TimerType.AppFunc;
						// Without ShapeOptions the type stays AppFunc, so only the CharLeft 1 call
						// follows.
						if (sp.ShapeOptions != null)
						{
							shadowType = (TimerType) (int) sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
						}

						// ReadInt and LoggedInPanel are the types for which ClickHandler reads a
						// second pair of offsets, so they get an extra CharLeft 2 call, drawn
						// before the CharLeft 1 call.
						if (shadowType == TimerType.ReadInt || shadowType == TimerType.LoggedInPanel)
						{
							pt.CharLeft = 2;
							DrawShape(PTarget, ObjectID, sp, cr, printRect, pt, TClippingStyle.None, TUIRectangle.Empty, false, ref passModified, printAll, false);
						}

						pt.CharLeft = 1;
						DrawShape(PTarget, ObjectID, sp, cr, printRect, pt, TClippingStyle.None, TUIRectangle.Empty, false, ref passModified, printAll, false);
					}
					finally 
					{
						if (propsModified)
						{
							RootRange.AddFieldRVA();
						}
					}

					// The final call uses a fresh ViewModel. Hyperlinks are registered only when
					// the Hyperlynks bit is clear and DrawShape sees a TaskCount of zero.
					bool drawHyperlinks = (HidePrintObjects & THidePrintObjects.Hyperlynks) == 0;
					DrawShape(PTarget, ObjectID, sp, cr, printRect, new ViewModel(GenericWriter.NavPage2, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref passModified, printAll, drawHyperlinks);

					RootRange.EchoMessage();
				}
			}
		}

		/// <summary>
		/// Charts are tagged MasterKey for HandleLineEnd; every other object type is tagged Exists.
		/// </summary>
		private MasterWithList GetObjectKind(TObjectType objectType)
		{
			switch (objectType)
			{
				case TObjectType.Chart:
					return MasterWithList.MasterKey;
				default: 
					return MasterWithList.Exists;
			}
		}

		/// <summary>
		/// Derives the shape's canvas box, rotation angle and visibility. With insideShape set, the
		/// box comes from pageRect (the enclosing group box when DrawShape calls this) through
		/// CalcChildRect; otherwise CalcRectFromAnchor places it. A shape with no Anchor stays
		/// invisible with an empty box. rotated and flipped are only reported for visible shapes,
		/// so callers never push canvas transforms for hidden ones.
		/// </summary>
		private void CalcShapeRect(TXlsCellRange cr, TUIRectangle sheetRect, TShapeProperties sp, TUIRectangle pageRect, bool insideShape, out TUIRectangle r, out double angle, out bool isVisible, out bool rotated, out bool flipped)
		{
			rotated = false;
			flipped = false;
			r = new TUIRectangle();

			angle = 0.0;
			if (sp.ShapeOptions != null) 
			{
				angle = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				// When exactly one flip is set, the angle's sign is negated; with both flips or
				// neither, the angle is kept as read.
				if (sp.FlipH ^ sp.FlipV) angle = -angle; //these rotations combine to nullify each other rather than to reinforce
			}

			isVisible = false;
			if (sp.Anchor != null)
			{
				if (insideShape)
				{
					isVisible = true;
					r = pageRect;
					r = sp.Anchor.CalcChildRect(r);
					RotateClientRect(ref r, angle);
				}
				else
				{
					isVisible = CalcRectFromAnchor(sp.Anchor, sp.ImagePathName, cr, sheetRect, angle, out r);
				}
			}

			if (isVisible)
			{
				if (angle != 0.0) rotated = true;
				if (sp.FlipH || sp.FlipV) flipped = true;
			}
		}

		/// <summary>
		/// Calls ParameterTest, then pushes transforms about the box center; every caller matches
		/// this with RootRange.HandleInvite in a finally block. Rotation is passed as -angle. Flips
		/// become CountEnum factors: H alone gives (-1,1), V alone gives (1,-1), and both give
		/// (-1,-1); with no flip nothing is added. For a box from (0,0) to (100,40), the center is
		/// (50,20).
		/// </summary>
		private void RotateAndFlip(TUIRectangle r, double angle, bool flipH, bool flipV)
		{
			RootRange.ParameterTest();
			double hCenter = (r.Left + r.Right)/2;
			double vCenter = (r.Top + r.Bottom)/2;

			if (angle != 0.0)
			{
				RootRange.AddBeforeStart(hCenter, vCenter, -angle);
			}
			if (flipH)
			{
				if (flipV)
				{
					RootRange.CountEnum(hCenter, vCenter, -1, -1);
				}
				else
				{
					RootRange.CountEnum(hCenter, vCenter, -1, 1);
				}
			}
			else
			{
				if (flipV)
				{
					RootRange.CountEnum(hCenter, vCenter, 1, -1);
				}
			}
		}

		/// <summary>
		/// Passes the four corners through sc.SendFile and returns the smallest axis-aligned box
		/// holding all four results. DrawShape uses it for the hyperlink area while canvas
		/// transforms are active.
		/// </summary>
		private static TUIRectangle TransformedBounds(TUIRectangle r, GroupBy sc)
		{
			TPointF tl = sc.SendFile(new TPointF(r.Left, r.Top));
			TPointF tr = sc.SendFile(new TPointF(r.Right, r.Top));
			TPointF bl = sc.SendFile(new TPointF(r.Left, r.Bottom));
			TPointF br = sc.SendFile(new TPointF(r.Right, r.Bottom));

			double l = Math.Min(Math.Min(Math.Min(tl.X, tr.X), bl.X), br.X);
			double rr = Math.Max(Math.Max(Math.Max(tl.X, tr.X), bl.X), br.X);

			double t = Math.Min(Math.Min(Math.Min(tl.Y, tr.Y), bl.Y), br.Y);
			double b = Math.Max(Math.Max(Math.Max(tl.Y, tr.Y), bl.Y), br.Y);

			return TUIRectangle.FromLTRB(l, t, rr, b);
		}

		/// <summary>
		/// Moves r by the shadow offset selected by strokePart. Offsets are signed values divided
		/// by 12700 and multiplied by scale; the default of 25400 gives 2 at scale 1. For
		/// strokePart 2 with ReadInt or LoggedInPanel, the second offsets are used, and they
		/// default to the negated first ones. ShapeOptions must be non-null: DrawShape only gets
		/// here when options were present, and AddShadowBounds checks for them.
		/// </summary>
		internal static void ClickHandler(double scale, TShapeProperties sp, ref TUIRectangle r, int strokePart)
		{
			TimerType shadowType = (TimerType) (int) sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

			int offsetx = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
			int offsety = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

			if (strokePart == 2)
			{
				if (shadowType == TimerType.ReadInt || shadowType == TimerType.LoggedInPanel)
				{
					offsetx = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offsetx);
					offsety = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offsety);
				}
			}

			// CaseSym also scales the box. Example: offsets of 25400 at scale 1, width 100,
			// shadowScaleXToX 0.5 and shadowOriginX not -0.5 give dx = 2 + 100*(1-0.5) = 52, so X
			// moves 52 and the width becomes 50. With an origin of -0.5, only the offset of 2 is
			// applied.
			if (shadowType == TimerType.CaseSym)
			{
				double scalex = sp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1.0);
				double scaley = sp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1.0);

				double dx = offsetx/12700.0 * scale;
				double dy = offsety/12700.0 * scale;

				if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0.0) != -.5) dx += r.Width * (1 - scalex);
				if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0.0) != -.5) dy += r.Height * (1 - scaley);

				r.X += dx;
				r.Y += dy;
				r.Width *= scalex;
				r.Height *= scaley;
			}
			else
			{
				r.X += offsetx/12700.0 * scale;
				r.Y += offsety/12700.0 * scale;

			}
		}


		

		/// <summary>
		/// Draws one shape, and recursively its group children, for the pass described by pt. The
		/// box is computed only when TaskCount is zero or fshadowObscured (index 1) is set;
		/// otherwise isVisible stays false and only the children are processed. push is forwarded
		/// as CalcShapeRect's insideShape flag, and the insideShape rectangle is the group box that
		/// children are placed in. propsModified is set, and LogonUser called, the first time a
		/// clipped shape is drawn in a pass.
		/// </summary>
		private void DrawShape(IEmbeddedObjects lGrid, int ObjectID, TShapeProperties sp, TXlsCellRange cr, TUIRectangle sheetRect, 
			ViewModel pt, TClippingStyle clippingStyle, TUIRectangle insideShape, bool push, ref bool propsModified, bool printAll, bool drawHyperlinks)
		{
			TUIRectangle r = new TUIRectangle(0,0,0,0);
			TUIRectangle rS;

			bool isVisible = false;
			double angle = 0;
			bool rotated = false;
			bool flipped = false;
			bool drawShape = true; 

			if (pt.TaskCount == 0 || (sp.ShapeOptions != null && sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
			{
				CalcShapeRect(cr, sheetRect, sp, insideShape, push, out r, out angle, out isVisible, out rotated, out flipped);
			}
				
			
			// In a call with nonzero TaskCount, an unclipped draw shifts r through ClickHandler.
			// When ShadowObscured holds, TaskCount is reset to ViewCode; otherwise the shape is
			// drawn only for clipping None, so the Exclude call skips it.
			if (isVisible && pt.TaskCount != 0)
			{				
				if (clippingStyle == TClippingStyle.None) ClickHandler(ScaleFactor, sp, ref r, pt.CharLeft);
				if (sp.ShapeOptions != null && ShadowObscured(sp))
				{
					pt.TaskCount = GenericWriter.ViewCode;
				}
				else
					drawShape = clippingStyle == TClippingStyle.None;
			}

			// Only the rotation is pushed for the shape itself (flips are passed as false); the
			// matching HandleInvite is in the outer finally.
			if (rotated)
			{
				RotateAndFlip(r, angle, false, false);
			}

			// rS starts as the shape box and is replaced by whatever box a drawer returns;
			// NoEvents2 lays text out in it.
			rS = r;
			try
			{
				if (isVisible && drawShape)
				{
					// LogonUser runs only for clipped calls and only once per pass; WriteImage's
					// finally calls AddFieldRVA when the flag is set.
					if (!propsModified && clippingStyle != TClippingStyle.None)
					{
						propsModified = true;
						RootRange.LogonUser();
					}

					// Text-effect shapes in this type range are drawn by ActionJackson. NoEvents2
					// returns early for the same range, so their text is not drawn twice.
					if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown)
					{
						ActionJackson textEffect = new ActionJackson(RootRange, P, sp, pt, r, ScaleFactor, clippingStyle, 
							PrintPaused);
						textEffect.CanConstruct();
					}

					// Shapes with a non-null Height, other than picture frames and host controls,
					// are drawn by ImageActions; all others go through the type switch in
					// DrawShapeType.
					if ((sp.ShapeType != TShapeType.PictureFrame) && (sp.ShapeType != TShapeType.HostControl) && (sp.Height != null))
					{
						ImageActions ia = new ImageActions(RootRange, P, sp, pt, r, ScaleFactor, clippingStyle, PrintPaused);
						rS = ia.ContextFactory();
					}
					else
					{
						DrawShapeType(lGrid, ObjectID, sp, pt, clippingStyle, printAll, ref r, ref rS);
					}

					if (drawHyperlinks && pt.TaskCount == 0 && sp.ShapeOptions != null)
					{
						THyperLink HL = (THyperLink)sp.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
						if (HL != null)
						{
							TUIRectangle fr = TransformedBounds(r, RootRange);
							// Links of type CurrentWorkbook and links with empty or null text are
							// not registered.
							if (HL.LinkType != THyperLinkType.CurrentWorkbook && HL.Text != null && HL.Text.Length > 0)
							{
								RootRange.DelayBind(fr.X, fr.Y, fr.Width, fr.Height, HL.Text, HL.Hint);
							}
						}
					}
				}
				
				//Do children.
				if (sp.ChildrenCount > 0)
				{
					TUIRectangle childRect;
					bool isChildVisible = false;
					double childAngle = 0;
					
					bool childRotated = false;
					bool childFlipped = false;

					try
					{
						// When Children(1) is NotPrimitive, its box (rotated or flipped on the
						// canvas if needed) becomes insideShape for the children drawn below, and
						// push switches them to group-relative placement.
						if (sp.ChildrenCount > 1 && sp.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							CalcShapeRect(cr, sheetRect, sp.Children(1), insideShape, push, out childRect, out childAngle, out isChildVisible, out childRotated, out childFlipped);
							if (childRotated | childFlipped)
							{
								RotateAndFlip(childRect, childAngle, sp.Children(1).FlipH, sp.Children(1).FlipV);
							}
							
							insideShape = childRect;
							push = true;
						}

						// Children are numbered from 1 and the loop starts at 2, so Children(1) is
						// never drawn itself. The recursion shares pt and propsModified with this
						// call.
						for (int j = 2; j <= sp.ChildrenCount; j++)
						{
							TShapeProperties spj = sp.Children(j);
							DrawShape(lGrid, ObjectID,spj, cr, sheetRect, pt, clippingStyle, insideShape, push, ref propsModified, printAll, drawHyperlinks);
						}
					}
					finally 
					{
						// Matches the RotateAndFlip above, and also runs when a child draw throws.
						if (childRotated | childFlipped) RootRange.HandleInvite();
					}
				}

				//Text to shape.
				if (isVisible && pt.TaskCount == 0)
				{
					// Text that rotates with the shape is laid out while the rotation is still
					// pushed, before the finally below calls HandleInvite.
					if (sp.RotateTextWithShape)
					{
						NoEvents2(sp, rS);
					}
				}
			}
			finally
			{
				if (rotated)
				{
					RootRange.HandleInvite();
				}
			}

			//Text to shape.
			if (isVisible && pt.TaskCount == 0)
			{
				// Text that does not rotate with the shape is drawn here, after HandleInvite, in
				// the same rS box.
				if (!sp.RotateTextWithShape)
				{
					NoEvents2(sp, rS);
				}
			}
		}

		/// <summary>
		/// Reads fshadowObscured with a third argument of 0, unlike the index-1 reads in DrawShape
		/// and AddShadowBounds; ShapeOptions must be non-null.
		/// </summary>
		private bool ShadowObscured(TShapeProperties sp)
		{
			return sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

	
		/// <summary>
		/// Builds one CodeMappings for the shape and lets DrawBasicShape try first; only the types
		/// it does not list fall through to DrawOtherShape.
		/// </summary>
		private void DrawShapeType(IEmbeddedObjects lGrid, int ObjectID, TShapeProperties sp, ViewModel pt, 
			TClippingStyle clippingStyle, bool printAll, ref TUIRectangle r, ref TUIRectangle rS)
		{
			CodeMappings cm = new CodeMappings(RootRange, P, sp, pt, r, ScaleFactor, clippingStyle, 
				PrintPaused);
			if (DrawBasicShape(lGrid, cm, ObjectID, printAll, ref rS)) return;

			DrawOtherShape(lGrid, cm, ObjectID, printAll, ref rS);
		}

		/// <summary>
		/// Returns true when cm.JobRunTime matches one of its cases, and false otherwise. The
		/// PictureFrame case and the Rectangle/FlowChartProcess/TextBox case do not assign rS, so
		/// the caller's box stays the text box.
		/// </summary>
		private bool DrawBasicShape(IEmbeddedObjects lGrid, CodeMappings cm, int ObjectID, bool printAll, ref TUIRectangle rS)
		{
			switch (cm.JobRunTime)
			{
				case TShapeType.PictureFrame:
					cm.CreateText(lGrid, ObjectID, true);
					break;
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					cm.LoadConfig();
					break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					rS = cm.CredWrite();
					break;
				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					rS = cm.ReadNextNoSeek();
					break;
				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					rS = cm.DoEdge1();
					break;
				case TShapeType.RightTriangle:
					rS = cm.RegisterArray();
					break;
				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					rS = cm.GetReference();
					break;
				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					rS = cm.FindChain();
					break;
				case TShapeType.Parallelogram:
					rS = cm.GetTileBounds(5400);
					break;
				case TShapeType.FlowChartInputOutput:
					rS = cm.GetTileBounds(4320);
					break;
				case TShapeType.Trapezoid:
					rS = cm.TestToString(5400, false);
					break;
				case TShapeType.FlowChartManualOperation:
					rS = cm.TestToString(4320, false);
					break;
				case TShapeType.Octagon:
					rS = cm.NoHeadersTest();
					break;
				case TShapeType.Hexagon:
					rS = cm.FloatToInteger(5400);
					break;
				case TShapeType.FlowChartPreparation:
					rS = cm.FloatToInteger(4320);
					break;
				case TShapeType.Pentagon:
					rS = cm.OnNameChanging();
					break;
				case TShapeType.Plus:
					rS = cm.NameToCode();
					break;
				case TShapeType.Can:
					rS = cm.TestMySql109(true);
					break;
				case TShapeType.FlowChartMagneticDisk:
					rS = cm.TestMySql109(false);
					break;
				case TShapeType.Cube:
					rS = cm.GDCTest();
					break;
				case TShapeType.Bevel:
					rS = cm.ExpectAllNodes();
					break;
				case TShapeType.FoldedCorner:
					rS = cm.BitAnd();
					break;
				case TShapeType.SmileyFace:
					rS = cm.ValidateChange();
					break;
				case TShapeType.Donut:
					rS = cm.CreateConstant();
					break;
				case TShapeType.NoSmoking:
					rS = cm.ValidateState();
					break;
				case TShapeType.Heart:
					rS = cm.ToStartup();
					break;
				case TShapeType.LightningBolt:
					rS = cm.AssertLess();
					break;
				case TShapeType.Sun:
					rS = cm.UpdateDataFrom();
					break;
				case TShapeType.Moon:
					rS = cm.GetTeamAdmins();
					break;
				case TShapeType.Arc:
					rS = cm.RepeatTest3();
					break;
				case TShapeType.BracketPair:
					rS = cm.CredWrite();
					break;
				case TShapeType.Plaque:
					rS = cm.TypeIsUnique();
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Handles the remaining types. Unlisted types go to GetNoneIntent, so every shape ends
		/// with some rS. HostControl is delegated to DrawObject together with the RenderCell cache.
		/// </summary>
		private void DrawOtherShape(IEmbeddedObjects lGrid, CodeMappings cm, int ObjectID, bool printAll, ref TUIRectangle rS)
		{
			switch (cm.JobRunTime)
			{
				case TShapeType.WedgeRectCallout:
					rS = cm.VisitRuleSet(false);
					break;
				case TShapeType.WedgeRRectCallout:
					rS = cm.VisitRuleSet(true);
					break;
				case TShapeType.WedgeEllipseCallout:
					rS = cm.ReadNextNoSeek();
					break;
				case TShapeType.Arrow:
					rS = cm.BuildSpec(false);
					break;
				case TShapeType.LeftArrow:
					rS = cm.BuildSpec(true);
					break;
				case TShapeType.UpArrow:
					rS = cm.EvaluateAs(true);
					break;
				case TShapeType.DownArrow:
					rS = cm.EvaluateAs(false);
					break;
				case TShapeType.LeftRightArrow:
					rS = cm.FormCulture();
					break;
				case TShapeType.UpDownArrow:
					rS = cm.InflateMembers();
					break;
				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					rS = cm.MarkFoldStart();
					break;
				case TShapeType.NotchedRightArrow:
					rS = cm.AppDotNLogTest();
					break;
				case TShapeType.StripedRightArrow:
					rS = cm.SmartFormat();
					break;
				case TShapeType.HomePlate:
					rS = cm.GetFormValue();
					break;
				case TShapeType.Chevron:
					rS = cm.EmptyBlob();
					break;
				case TShapeType.Seal4:
					rS = cm.ToEventInfo(1, 8000);
					break;
				case TShapeType.Seal8:
					rS = cm.ToEventInfo(2, 2800);
					break;
				case TShapeType.Seal16:
					rS = cm.ToEventInfo(4, 2800);
					break;
				case TShapeType.Seal24:
					rS = cm.ToEventInfo(6, 2800);
					break;
				case TShapeType.Seal32:
					rS = cm.ToEventInfo(8, 2800);
					break;
				case TShapeType.Star:
					rS = cm.WhenAnyDynamic();
					break;
				case TShapeType.IrregularSeal1:
					rS = cm.GetHistory();
					break;
				case TShapeType.IrregularSeal2:
					rS = cm.PerformDelete();
					break;
				case TShapeType.FlowChartTerminator:
					rS = cm.KeptRecords();
					break;
				case TShapeType.FlowChartManualInput:
					rS = cm.SendAsset();
					break;
				case TShapeType.FlowChartPunchedCard:
					rS = cm.OraclePaging();
					break;
				case TShapeType.FlowChartSummingJunction:
					rS = cm.CreateWriter();
					break;
				case TShapeType.FlowChartOr:
					rS = cm.CreateEmpty();
					break;
				case TShapeType.FlowChartCollate:
					rS = cm.TestSet();
					break;
				case TShapeType.FlowChartSort:
					rS = cm.AddNullValue();
					break;
				case TShapeType.FlowChartMerge:
					rS = cm.ShortenName();
					break;
				case TShapeType.FlowChartOnlineStorage:
					rS = cm.UpdateJobData();
					break;
				case TShapeType.FlowChartDelay:
					rS = cm.CtorTypes();
					break;
				case TShapeType.FlowChartOffpageConnector:
					rS = cm.NoFocusMessage();
					break;
				case TShapeType.FlowChartDisplay:
					rS = cm.AddUndefine();
					break;
				case TShapeType.FlowChartPredefinedProcess:
					rS = cm.AssertRunning();
					break;
				case TShapeType.FlowChartInternalStorage:
					rS = cm.FindColumn();
					break;
				case TShapeType.HostControl:
					rS = DrawObject(lGrid, cm, ObjectID, RenderCell, printAll);
					break;
				default:
					rS = cm.GetNoneIntent();
					break;
			}
		}

		/// <summary>
		/// Chooses the drawing by cm.Sub2ProperName's object type. Charts are rendered through
		/// UpdateUserName and keep cm.PerfCounter as the text box. Check boxes and option buttons
		/// call CreateText first, then their own drawer, whose result becomes the text box. Unknown
		/// types fall back to CreateText with true.
		/// </summary>
		private TUIRectangle DrawObject(IEmbeddedObjects lGrid, CodeMappings cm, int ObjectID, ValidFilter rc, bool printAll)
		{
			switch (cm.Sub2ProperName.ObjectType)
			{
				case TObjectType.Chart:
					UpdateUserName(new OrderStatus((ProjectedList)cm), ObjectID, rc, printAll);
					return cm.PerfCounter;
				case TObjectType.CheckBox:
					cm.CreateText(lGrid, ObjectID, false);
					return cm.IdentitySingle(ObjectID);
				case TObjectType.OptionButton:
					cm.CreateText(lGrid, ObjectID, false);
					return cm.StartReaders(ObjectID);
				case TObjectType.GroupBox:
					return cm.DeleteIndex(ObjectID);
				case TObjectType.Button:
					return cm.Decompress();
				case TObjectType.ComboBox:
					return cm.AddToHashtable(ObjectID, RenderCell, PrintInvalidate);
				case TObjectType.ListBox:
					return cm.Substitute4(ObjectID, RenderCell, PrintInvalidate);
				case TObjectType.Spinner:
					return cm.CanGoBack(ObjectID, RenderCell, PrintInvalidate);
				case TObjectType.ScrollBar:
					return cm.UnsafePeek(ObjectID, RenderCell, PrintInvalidate);
				case TObjectType.Label:
					// Labels draw nothing here; they widen and heighten the text box by 2 *
					// ScaleFactor, so a ScaleFactor of 1.5 adds 3 to each.
					TUIRectangle r2 = cm.PerfCounter;
					double pad = 2 * ScaleFactor;
					return new TUIRectangle(r2.Left, r2.Top, r2.Width + pad, r2.Height + pad);
				default:
					cm.CreateText(lGrid, ObjectID, true);
					return cm.PerfCounter;
			}
		}

		/// <summary>
		/// Draws the chart at objectIndex on the object's path, then the chart's own drawing
		/// objects. A missing chart, or one with no series, draws nothing. Chart objects are
		/// numbered from 1, and each gets EmailSubject = i so WriteImage uses it as the object id.
		/// They are drawn by a recursive WriteImage call with the chart as object source, the range
		/// (1,1,1,1), the shape box as sheetRect and ResolvePrefix() as pageRect.
		/// </summary>
		public void UpdateUserName(OrderStatus shape, int objectIndex, ValidFilter rc, bool printAll)
		{
			ExcelChart Chart = shape.Subsystems.GetChart(objectIndex, shape.Sub2ProperName.ObjectPathAbsolute);
			if (Chart == null || Chart.SeriesCount == 0) return;

			shape.JobScheduled(Chart, rc);

			StructData spTarget = new StructData();
			for (int i = 1; i <= Chart.ObjectCount; i++)
			{
				TShapeProperties sp = Chart.GetObjectProperties(i, true);
                sp.EmailSubject = i;
				spTarget.ParseSpan(sp);
			}

			if (spTarget.Tooltip > 0)
			{
				WriteImage(Chart, spTarget, new TXlsCellRange(1, 1, 1, 1), shape.PerfCounter, shape.ResolvePrefix(), printAll);
			}
		}


		/// <summary>
		/// Lays out sp's text inside r, between LogonUser and a finally AddFieldRVA. It returns
		/// early for empty text and for text-effect shapes, which ActionJackson draws. ShapeOptions
		/// must be non-null, since the insets are read without a check.
		/// </summary>
		internal void NoEvents2(TShapeProperties sp, TUIRectangle r)
		{
			if (sp.Text == null || sp.Text.Length == 0) return;
			if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown) return;

			RootRange.LogonUser();
			try
			{
				// Each inset is a signed value over 12700, times ScaleFactor. The defaults give
				// 91440/12700 = 7.2 left and right and 45720/12700 = 3.6 top and bottom at scale
				// 1, so a 100x50 box at (0,0) yields br = (7.2, 3.6, 85.6, 42.8).
				double dtl = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) /12700.0 * ScaleFactor;
				double dtr = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) /12700.0 * ScaleFactor;
				double dtt = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) /12700.0 * ScaleFactor;
				double dtb = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) /12700.0 * ScaleFactor;

				// With fFitTextToShape the insets become fixed values that ignore ScaleFactor.
				if (sp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					dtl = 1.44;
					dtr = 0;
					dtt = 1.8;
					dtb = 0;
				}

				TUIRectangle br = new TUIRectangle(r.Left + dtl, r.Top + dtt, r.Width - dtl - dtr,  r.Height - dtt - dtb);

				// AdjustLeftInset is passed as false for check boxes, option buttons and group
				// boxes.
				bool AdjustLeftInset = sp.ObjectType != TObjectType.CheckBox && sp.ObjectType != TObjectType.OptionButton && sp.ObjectType != TObjectType.GroupBox;

				THFlxAlignment halign = THFlxAlignment.left;
				TVFlxAlignment valign = TVFlxAlignment.top;

				OneRowTable wrap = OneRowTable.YieldBreak;

				InstallCommand autoOrientation = InstallCommand.IsTopLevel;

				// Bits 4-6 of TextFlags pick the vertical alignment, and bits 1-3 below pick the
				// horizontal one. For TextFlags 0x24, (0x20 >> 4) = 2 gives middle and (0x04 >> 1)
				// = 2 gives center; other values keep top and left.
				switch ((sp.TextFlags & 0x70) >> 4)
				{
					case 2: //GrHost.AlignMiddle						
						autoOrientation = InstallCommand.EmptyBuffer;
						valign = TVFlxAlignment.center;
						break;
					case 3: //GrHost.AlignBottom:
						autoOrientation = InstallCommand.HiddenForm;
						valign = TVFlxAlignment.bottom;
						break;
					case 4: //GrHost.AlignBaselineBottom:
						autoOrientation = InstallCommand.IsTopLevel;
						valign = TVFlxAlignment.justify; 
						break;
					default:
						break;
				}
				
				switch ((sp.TextFlags & 0xE) >> 1)
				{
					case 2: //GrHost.AlignCenter
						wrap = OneRowTable.Brightness;
						halign = THFlxAlignment.center;
						break;
					case 3: //GrHost.AlignRight:
						wrap = OneRowTable.ModeRaw;
						halign = THFlxAlignment.right;
						break;
					case 4: //GrHost.AlignJustify
						wrap = OneRowTable.YieldBreak; 
						halign = THFlxAlignment.justify; 
						break;
					default:
						break;
				}

				double textRotation = 0;
				bool vertical = false;
				// TextRotation 1 sets the vertical flag, while 2 and 3 rotate by 90 and -90; any
				// other value leaves the text unrotated.
				switch (sp.TextRotation)
				{
					case 1: //GrHost.TextRotationAsIfFontRotation90:
						vertical = true;
						break;
					case 2: //GrHost.TextRotationFont90:
						textRotation = 90;
						break;
					case 3: //GrHost.TextRotationFontM90:
						textRotation = -90;
						break;
					default:
						break;						
				}
				
				// Black Arial with Size20 200 is the fallback. A theme font with the Minor or
				// Major scheme replaces only the name and the color; None, or any other scheme,
				// keeps the fallback.
				TUIColor ObjForeColor = Colors.Black;
				TFlxFont Font = new TFlxFont();

				Font.Name = "Arial";
				Font.Size20 = 200;

				if (sp.ShapeThemeFont != null)
				{
					TThemeFontScheme fs = P.GetThemeNoClone().Elements.FontScheme;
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
						Font.Name = tf.Latin.TypefaceName(P);
						ObjForeColor = sp.ShapeThemeFont.ThemeColor.ToColor(P);
					}
				}

				ATransientMap FontStyle = new ATransientMap(TFlxFontStyles.None);

                RootRange.HandleLineEnd(MasterWithList.ExpectedOutput, null);
				
				// Tabs are expanded by ContinueReply before the rich string is wrapped for layout.
				FragmentData rs = new FragmentData(ContinueReply(sp.TextAsRichString(P)), TFlxReadingOrder.Context);
				AuthController.ToSentenceCase(P, RootRange, RenderCell, ScaleFactor, PrintPaused, PrintInvalidate, -1, -1, ref br, ref r, null, true, false, 0, AdjustLeftInset, false, halign, valign, textRotation, vertical, Font, ref ObjForeColor, ref FontStyle, ref wrap, autoOrientation, 0, rs, false, true, 0.0, null, false, false);

				RootRange.EchoMessage();
			}
			finally
			{
				RootRange.AddFieldRVA();
			}
		}

		/// <summary>
		/// Each tab character becomes eight spaces.
		/// </summary>
		internal static TRichString ContinueReply(TRichString FillSelection)
		{
			return FillSelection.Replace("\t", "        ");
		}

		/// <summary>
		/// Renders one shape to an image sized to its rotated bounds, shadows included. Comments,
		/// shapes without a NestedAnchor and failed geometry return null. When returnImage is
		/// false, origin, imageDimensions and imageSizePixels are still filled before null is
		/// returned, so callers can measure without drawing. Drawing uses a new RangeVariable with
		/// zoom as its scale, nothing hidden and printAll set, over the full cell range, with
		/// imageRect as both sheet and page rectangle.
		/// </summary>
		public static TUIImage AmbiguousType(ExcelFile xls, double dpi, TUISmoothingMode smoothingMode, bool antiAliased, TUIInterpolationMode interpolationMode, int objectIndex, TShapeProperties shapeProps, bool returnImage, TUIColor backgroundColor, double zoom, out TPointF origin, out TUIRectangle imageDimensions, out TUISize imageSizePixels)
		{
			TShapeProperties sp = shapeProps;
			origin = TPointF.Empty;
			imageDimensions = TUIRectangle.Empty;
			imageSizePixels = TUISize.Empty;

			if (sp.ObjectType == TObjectType.Comment) return null;

			// A path ending in a backslash and 0 is replaced by the path two characters shorter,
			// and that object's properties are rendered instead.
			if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith("\\0"))
			{
				sp = xls.GetObjectProperties(-1, sp.ObjectPathAbsolute.Substring(0, sp.ObjectPathAbsolute.Length - 2), true);
			}

			TClientAnchor anchor = sp.NestedAnchor;
			if (anchor == null) return null;

			StructData shapes = new StructData();
			// The caller's objectIndex becomes the object id used while drawing.
			sp.EmailSubject = objectIndex;
			shapes.ParseSpan(sp);

			double width, height;
			int widthPixels, heightPixels;
			double offsetX, offsetY;
			TUIRectangle imageRect;
			if (!CalcImageGeometry(xls, dpi, zoom, sp, ref origin, ref imageDimensions, ref imageSizePixels, anchor, out width, out height, out imageRect, out widthPixels, out heightPixels, out offsetX, out offsetY)) return null;

			if (!returnImage) return null;

			using (SourceRecorder recorder = SourceRecorder.DefineProxy(dpi, smoothingMode, antiAliased, interpolationMode, backgroundColor, widthPixels, heightPixels))
			{
				using (ValidFilter cellCache = new ValidFilter())
				{
					GroupBy canvas = recorder.ReadBinary();
					// DrawBorder and Test1x2x0 bracket the drawing; the latter sits in finally, so
					// it runs even if rendering throws.
					canvas.DrawBorder();
					try
					{
						CastEnumerator invalidate = new CastEnumerator(new TUIRectangle(offsetX, offsetY, width, height), zoom);
						RangeVariable renderer = new RangeVariable(xls, canvas, cellCache, zoom, THidePrintObjects.None, false, invalidate);
						renderer.WriteImage(xls, shapes, TXlsCellRange.FullRange(), imageRect, imageRect, true);
					}
					finally
					{
						canvas.Test1x2x0();
					}
				}
				// The image is taken after the cell cache is disposed but while the recorder is
				// still open.
				return recorder.DecompileNodes();
			}
		}

		/// <summary>
		/// Computes the size and placement shared by both exporters. Width and height come from the
		/// anchor in points, scaled by childScale for nested shapes. Negative sizes and a 0x0 size
		/// return false, but zero in only one dimension is allowed. imageRect is the zoomed box
		/// after the RotateClientRect swap, grown to hold rotation and shadows. Pixel sizes round
		/// up and add 1: 100 points at 96 dpi gives ceil(133.3)+1 = 135, and imageDimensions is
		/// then rebuilt as 135*72/96 = 101.25 points.
		/// </summary>
		private static bool CalcImageGeometry(ExcelFile xls, double dpi, double zoom, TShapeProperties sp, ref TPointF origin, ref TUIRectangle imageDimensions, ref TUISize imageSizePixels, TClientAnchor clientAnchor, out double width, out double height, out TUIRectangle imageRect, out int widthPixels, out int heightPixels, out double offsetX, out double offsetY)
		{
			imageRect = TUIRectangle.Empty;
			widthPixels = 0;
			heightPixels = 0;
			offsetX = 0;
			offsetY = 0;

			double angle = 0.0;
			if (sp.ShapeOptions != null)
			{
				angle = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (sp.FlipH ^ sp.FlipV) angle = -angle;
			}

			width = 0;
			height = 0;
			TClientAnchor anchor = clientAnchor;
			TUISize childScale = new TUISize(1, 1);
			string path = sp.ObjectPathAbsolute;
			if (anchor.ChildAnchor != null || IsNestedPath(path))
			{
				if (!GetNestedAnchor(xls, path, ref anchor, ref childScale)) return false;
			}

			anchor.CalcImageCoordsInPoints(ref height, ref width, xls);
			height = height * childScale.Height;
			width = width * childScale.Width;
			if (width < 0 || height < 0) return false;
			if (width == 0 && height == 0) return false;

			imageDimensions = new TUIRectangle(0, 0, width * zoom, height * zoom);
			bool swapped = RotateClientRect(ref imageDimensions, angle);
			imageRect = CalcRotatedBounds(imageDimensions.Height, imageDimensions.Width, sp, angle);

			widthPixels = (int)Math.Ceiling(imageRect.Width * dpi / 72.0) + 1;
			heightPixels = (int)Math.Ceiling(imageRect.Height * dpi / 72.0) + 1;
			imageSizePixels = new TUISize(widthPixels, heightPixels);
			imageDimensions = new TUIRectangle(imageRect.Left, imageRect.Top, widthPixels * 72.0 / dpi, heightPixels * 72.0 / dpi);

			// offsetX and offsetY shift the drawing so imageRect's top-left lands at 0,0; when
			// RotateClientRect swapped the box, half the height/width difference is added as well.
			// origin is the anchor's top-left in points minus that shift.
			offsetX = swapped ? (height - width) / 2 - imageRect.X : -imageRect.X;
			offsetY = swapped ? -(height - width) / 2 - imageRect.Y : -imageRect.Y;
			origin = new TPointF(anchor.Dx1Points(xls) - offsetX, anchor.Dy1Points(xls) - offsetY);
			return true;
		}

		/// <summary>
		/// True when a backslash appears after the first character: a path of
		/// backslash-3-backslash-1 is nested, backslash-3 alone is not, and null or empty is not.
		/// </summary>
		private static bool IsNestedPath(string path)
		{
			if (string.IsNullOrEmpty(path)) return false;
			return path.Substring(1).Contains("\\");
		}

		/// <summary>
		/// Walks a path of backslash-separated numbers such as 3, 1, 0. The first number is a
		/// top-level object index whose NestedAnchor becomes anchor, and anchor stays that object's
		/// anchor. Each later number is a zero-based child index, read as Children(childIndex + 1).
		/// Every step multiplies childScale by that child's ChildAnchor span (Dx2 - Dx1, Dy2 -
		/// Dy1). A non-numeric or out-of-range index, a missing child anchor or a negative scale
		/// returns false.
		/// </summary>
		private static bool GetNestedAnchor(ExcelFile xls, string path, ref TClientAnchor anchor, ref TUISize childScale)
		{
			string first = path;
			if (!first.StartsWith("\\")) return false;
			first = first.Substring(1);
			int pos = first.IndexOf("\\");
			if (pos < 0) pos = first.Length;
			if (pos <= 0) return false;
			first = first.Substring(0, pos);

			int objectIndex;
			if (!int.TryParse(first, out objectIndex)) return false;

			TShapeProperties props = xls.GetObjectProperties(objectIndex, true);
			anchor = props.NestedAnchor;

			// pos indexes the string without its leading backslash, so the increment turns it into
			// the position in path of the backslash after the first number. For the path 3, 1, 0
			// that is 2; the loop then reads 1 (next is 4) and 0 (next becomes the length, 6).
			pos++;
			while (pos + 1 < path.Length)
			{
				int next = path.IndexOf("\\", pos + 1);
				if (next < 0) next = path.Length;

				int childIndex;
				if (!int.TryParse(path.Substring(pos + 1, next - pos - 1), out childIndex)) return false;
				if (childIndex < 0 || childIndex >= props.ChildrenCount) return false;

				props = props.Children(childIndex + 1);
				if (props.NestedAnchor == null || props.NestedAnchor.ChildAnchor == null) return false;

				TChildAnchor ca = props.NestedAnchor.ChildAnchor;
				childScale.Width *= ca.Dx2 - ca.Dx1;
				if (childScale.Width < 0) return false;
				childScale.Height *= ca.Dy2 - ca.Dy1;
				if (childScale.Height < 0) return false;

				pos = next;
			}
			return true;
		}

		/// <summary>
		/// Starts from a box at the origin and grows it to hold the rotated shape and any shadows;
		/// height comes before width in the parameter list.
		/// </summary>
		private static TUIRectangle CalcRotatedBounds(double height, double width, TShapeProperties sp, double angle)
		{
			TUIRectangle shapeRect = new TUIRectangle(0, 0, width, height);
			TUIRectangle bounds = shapeRect;
			AddShadowBounds(sp, shapeRect, ref bounds, angle);
			return bounds;
		}

		/// <summary>
		/// Rotates bounds first. Then, when fshadowObscured (index 1) is set, it adds one shadow
		/// copy, or two for ReadInt and LoggedInPanel. Each copy is offset by ClickHandler at scale
		/// 1 with pass number k + 1, made positive, rotated about its own center and unioned into
		/// bounds.
		/// </summary>
		private static void AddShadowBounds(TShapeProperties sp, TUIRectangle shapeRect, ref TUIRectangle bounds, double angle)
		{
			RotateBounds(sp, bounds, ref bounds, angle);
			if (sp.ShapeOptions != null && sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
			{
				int shadowCount = 1;
				TimerType shadowType = TimerType.AppFunc;
				if (sp.ShapeOptions != null)
				{
					shadowType = (TimerType) (int) sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
				}
				if (shadowType == TimerType.ReadInt || shadowType == TimerType.LoggedInPanel) shadowCount = 2;

				for (int k = 0; k < shadowCount; k++)
				{
					TUIRectangle shadowRect = shapeRect;
					ClickHandler(1.0, sp, ref shadowRect, k + 1);
					shadowRect.MakePositive();
					RotateBounds(sp, shadowRect, ref shadowRect, angle);
					bounds = TUIRectangle.Union(shadowRect, bounds);
				}
			}
		}

		/// <summary>
		/// Rotates only the X coordinate by sin/cos about center, with Y measured upward (center.Y
		/// - p.Y) because screen Y grows downward. RotatePointY does the same for Y, and
		/// RotateBounds passes each corner to just one of the two.
		/// </summary>
		private static void RotatePointX(TPointF center, double sin, double cos, ref TPointF p)
		{
			p.X = center.X + (p.X - center.X) * cos - (center.Y - p.Y) * sin;
		}

		private static void RotatePointY(TPointF center, double sin, double cos, ref TPointF p)
		{
			p.Y = center.Y - ((p.X - center.X) * sin + (center.Y - p.Y) * cos);
		}

		/// <summary>
		/// Replaces bounds with the axis-aligned box of the rectangle rotated by -angle about
		/// shapeRect's center; a zero angle leaves it unchanged. Two corners per axis are enough:
		/// br and tl give the X extremes, and tr and bl the Y extremes, with the swap below
		/// choosing the right pairs for alpha from 90 to 180 and from 270 up. Example: 100x40 at
		/// the origin with alpha 30 has center (50,20) and gives br.X = 103.3, tl.X = -3.3, tr.Y =
		/// -22.3 and bl.Y = 62.3, a 106.6 x 84.6 box.
		/// </summary>
		private static void RotateBounds(TShapeProperties sp, TUIRectangle shapeRect, ref TUIRectangle bounds, double angle)
		{
			if (angle == 0) return;

			double alpha = -angle;
			while (alpha < 0) alpha += 360;
			alpha %= 360;

			bool sameCorners = alpha < 90 || (alpha > 180 && alpha < 270);

			TPointF br = new TPointF(bounds.Right, bounds.Bottom);
			TPointF tl = new TPointF(bounds.Left, bounds.Top);
			TPointF tr = new TPointF(bounds.Right, bounds.Top);
			TPointF bl = new TPointF(bounds.Left, bounds.Bottom);

			if (!sameCorners)
			{
				TPointF tmp = br;
				br = tr;
				tr = tmp;
				TPointF tmp2 = tl;
				tl = bl;
				bl = tmp2;
			}

			TPointF center = new TPointF((shapeRect.Left + shapeRect.Right) / 2, (shapeRect.Top + shapeRect.Bottom) / 2);
			double radians = alpha * Math.PI / 180;
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);

			RotatePointX(center, sin, cos, ref br);
			RotatePointX(center, sin, cos, ref tl);
			RotatePointY(center, sin, cos, ref tr);
			RotatePointY(center, sin, cos, ref bl);

			bounds = TUIRectangle.FromLTRB(Math.Min(br.X, tl.X), Math.Min(tr.Y, bl.Y), Math.Max(br.X, tl.X), Math.Max(tr.Y, bl.Y));
		}

		/// <summary>
		/// Writes one shape as SVG, to outStream when given and otherwise into a StringBuilder
		/// whose contents are returned; with a stream, the builder receives no output. It rejects
		/// the same cases as AmbiguousType but does not shorten paths ending in 0. Geometry is
		/// computed at a fixed 90 dpi, and the drawing pass mirrors AmbiguousType's.
		/// </summary>
		internal static string DumpOptions(Stream outStream, ExcelFile xls, int objectIndex, TShapeProperties sp, TUIColor backgroundColor, double zoom, TSVGExportType exportType, string idPrefix, string title, string description, IEnumerable<TSVGAttribute> attributes, Encoding encoding, out TPointF origin, out TUIRectangle imageDimensions)
		{
			origin = TPointF.Empty;
			imageDimensions = TUIRectangle.Empty;
			TUISize imageSizePixels = TUISize.Empty;

			if (sp.ObjectType == TObjectType.Comment) return null;

			TClientAnchor anchor = sp.NestedAnchor;
			if (anchor == null) return null;

			StructData shapes = new StructData();
			sp.EmailSubject = objectIndex;
			shapes.ParseSpan(sp);

			double width, height;
			int widthPixels, heightPixels;
			double offsetX, offsetY;
			TUIRectangle imageRect;
			if (!CalcImageGeometry(xls, 90, zoom, sp, ref origin, ref imageDimensions, ref imageSizePixels, anchor, out width, out height, out imageRect, out widthPixels, out heightPixels, out offsetX, out offsetY)) return null;

			StringBuilder sb = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			if (encoding != null) settings.Encoding = encoding;
			// For non-default export types no XML declaration is produced. For the default type,
			// an explicit declaration is written first, with the encoding's WebName, or utf-8 when
			// encoding is null.
			settings.OmitXmlDeclaration = exportType != default(TSVGExportType);

			XmlWriter writer = outStream == null ? XmlWriter.Create(sb, settings) : XmlWriter.Create(outStream, settings);
			try
			{
				using (ValidFilter cellCache = new ValidFilter())
				{
					if (exportType == default(TSVGExportType))
					{
						string encodingName = encoding == null ? "utf-8" : encoding.WebName;
						writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encodingName + "\" standalone = \"no\"");
					}

					RequestTrace canvas = new RequestTrace(writer, idPrefix, false);
					// CreatePush gets the unzoomed width and height as the document size, together
					// with the title, description and extra attributes.
					canvas.CreatePush(title, description, new TUISize(width, height), attributes);
					canvas.DrawBorder();
					try
					{
						CastEnumerator invalidate = new CastEnumerator(new TUIRectangle(offsetX, offsetY, width, height), zoom);
						RangeVariable renderer = new RangeVariable(xls, canvas, cellCache, zoom, THidePrintObjects.None, false, invalidate);
						renderer.WriteImage(xls, shapes, TXlsCellRange.FullRange(), imageRect, imageRect, true);
					}
					finally
					{
						canvas.Test1x2x0();
					}
					canvas.ReplaceTrigger();
					writer.WriteEndDocument();
				}
			}
			finally
			{
				// The writer is closed in finally, so buffered output reaches the stream or
				// builder even if rendering throws.
				writer.Close();
			}
			return sb.ToString();
		}
	}
}
