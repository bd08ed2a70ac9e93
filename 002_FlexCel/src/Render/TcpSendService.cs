/*
 * Renders workbook drawing objects (shapes, pictures, form controls, embedded charts and their
 * text) onto an OrderStatus target, and exports a single object as a bitmap or SVG. GetResolver
 * walks a list of shape properties and runs each visible object through several DrawObject passes:
 * a body pass with Exclude clipping, one or two shadow passes, and a final INDEXED pass that draws
 * the shape, its hyperlink area and its text. DrawObject computes the anchor rectangle, applies a
 * rotation transform that is undone in finally blocks, and dispatches by shape type to drawer
 * objects. It also recurses into group children, using the first child's rectangle as their clip.
 * Charts hosted in controls re-enter GetResolver through AppDomainTypes. The static JobScheduled
 * and IsAjaxRequest size the output with CalcImageBounds, build a fresh instance over an image
 * pane or SVG writer, and run the same GetResolver pass.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
	#region Renderer
	/// <summary>
	/// Holds rendering settings fixed at construction and shared by every drawing call; the static
	/// export methods build a new instance for each output target.
	/// </summary>
	internal class TcpSendService
	{
		#region Fields
		/// <summary>
		/// Used for option lookups, hyperlinks, theme fonts and rich text; it is separate from the
		/// IEmbeddedObjects given to GetResolver, which is the chart itself when a chart is
		/// rendered.
		/// </summary>
		[Borrower]
		private readonly ExcelFile fWorkbook;
		/// <summary>
		/// All drawing and transform calls go to this target, and paired calls are matched on it:
		/// ExceptionTest2 with AsNotFound, ApplyTransform's GetHeaderBytes with UpdateUserName, and
		/// each DrawChannel here is followed by Accessors.
		/// </summary>
		private readonly OrderStatus fGraphics;
		[Borrower]
		private readonly InputModel fStringCheck;
		/// <summary>
		/// Zoom multiplier applied to point-based offsets such as shadow offsets, text margins and
		/// the label widening.
		/// </summary>
		private readonly double fScaling;
		/// <summary>
		/// Tested bitwise: a set Images bit makes GetResolver draw nothing, and a set Hyperlynks
		/// bit suppresses hyperlink areas.
		/// </summary>
		private readonly THidePrintObjects fHideObj;
		private readonly bool fUseOriginalColors;
		private readonly bool fBlackWhiteMonochrome;
		private readonly bool fPrintBlackAndWhite;
		/// <summary>
		/// Maps cell anchors to target coordinates in CalcAnchorRect and is handed to the text
		/// layout and control drawers.
		/// </summary>
		private readonly SendMailJob fVirtualPageToPrinter;
		/// <summary>
		/// Given to SuperClassA as its area for ordinary shapes; the export methods set it to the
		/// picture bounds.
		/// </summary>
		private readonly TUIRectangle fPrintableArea;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new TcpSendService object.
		/// </summary>
		/// <param name="workbook">Workbook used to find objects properties.</param>
		/// <param name="graphics">Graphics used to draw on screen or printer.</param>
		/// <param name="stringCheck">A string used to check the width of texts, using the graphics Text formatting.</param>
		/// <param name="scaling">Zoom used to scale the objects.</param>
		/// <param name="hideObjects">Object types that you want to hide. Leave 0 to see all objects.</param>
		/// <param name="useOriginalColors">Set this parameter to true to show cells and objects on their original colors, and false to convert pale colors to white.</param>
		/// <param name="blackWhiteMonochrome">Set this parameter to true to convert pictures to a monochrome black and white or greyscale image.</param>
		/// <param name="virtualPageToPrinter">Converter used to transform a point on the virtual page to a point on the printer.</param>
		/// <param name="printableArea">Area where text and objects can be rendered. Usually this is smaller than the printable page to account for unprintable margins in the printer border.</param>
		internal TcpSendService(ExcelFile workbook, OrderStatus graphics, InputModel stringCheck, double scaling, THidePrintObjects hideObjects, bool useOriginalColors, bool blackWhiteMonochrome, SendMailJob virtualPageToPrinter, TUIRectangle printableArea)
		{
			fWorkbook = workbook;
			fGraphics = graphics;
			fStringCheck = stringCheck;
			fScaling = scaling;
			fHideObj = hideObjects;
			fUseOriginalColors = useOriginalColors;
			fBlackWhiteMonochrome = blackWhiteMonochrome;
			// Read from the workbook once here, not taken as a parameter, so the instance keeps
			// the value current at construction.
			fPrintBlackAndWhite = workbook.PrintBlackAndWhite;
			fVirtualPageToPrinter = virtualPageToPrinter;
			fPrintableArea = printableArea;
		}		
		#endregion


		/// <summary>
		/// For angles nearer a quarter turn than upright (45 up to 135, 225 up to 315), swaps width
		/// and height around the same center and returns true; other angles leave rect untouched
		/// and return false. Example: (0,0,100,40) at 90 has center (50,20) and becomes
		/// (30,-30,40,100).
		/// </summary>
		private static bool RotateRectangle(ref TUIRectangle rect, double rotation)
		{
			while(rotation < 0) rotation += 360;
			// The loop above makes the angle non-negative first, because % on a negative double
			// keeps its sign; -90 thus becomes 270.
			rotation = rotation % 360;
			if ((rotation >= 45 && rotation < 135) || (rotation >= 225 && rotation < 315))
			{
				double r1h2 = (rect.Height)/2;
				double r1w2 = (rect.Width)/2;
				double cx = rect.X + rect.Width/2;
				double cy = rect.Y + rect.Height/2;
				rect.X = cx - r1h2;
				rect.Y = cy - r1w2;
				double wNew = rect.Width;
				rect.Width = rect.Height;
				rect.Height = wNew;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false with an empty rect when a cell-anchored object lies completely outside the
		/// cell range, so the caller skips it. Chart-coordinate anchors are placed as fractions of
		/// parentRect, from the child anchor when present, else from the anchor's Col and Row
		/// values divided by 4000. Either way the rect then goes through CalcChildRect and the
		/// quarter-turn swap.
		/// </summary>
		private bool CalcAnchorRect(TClientAnchor anchor, TChildAnchor childAnchor, TXlsCellRange cells, TUIRectangle parentRect, double rotation, out TUIRectangle rect)
		{
			rect = TUIRectangle.Empty;
			if (anchor.ChartCoords) 	
			{
				if (childAnchor != null)
				{
					rect = TUIRectangle.FromLTRB(parentRect.Left + parentRect.Width * childAnchor.Dx1, parentRect.Top + parentRect.Height * childAnchor.Dy1, parentRect.Left + parentRect.Width * childAnchor.Dx2, parentRect.Top + parentRect.Height * childAnchor.Dy2);
				}
				else
				{
					// Example: Col1 1000 and Col2 3000 on a parent 200 wide at Left 0 give a left
					// edge of 50 and a right edge of 150.
					rect = TUIRectangle.FromLTRB(parentRect.Left + parentRect.Width * anchor.Col1 / 4000d, parentRect.Top + parentRect.Height * anchor.Row1 / 4000d, parentRect.Left + parentRect.Width * anchor.Col2 / 4000d, parentRect.Top + parentRect.Height * anchor.Row2 / 4000d);				
				}
			}
			else
			{
				// These tests reject objects that start right of or below the range, or end left
				// of or above it; an object partly inside still passes.
				if (anchor.Col1 > cells.Right || anchor.Row1 > cells.Bottom) return false;
				if (anchor.Col2 < cells.Left || anchor.Row2 < cells.Top) return false;
				rect = fVirtualPageToPrinter.Without(cells, parentRect, anchor);
			}
			rect = anchor.CalcChildRect(rect);
			RotateRectangle(ref rect, rotation);
			return true;
		}


		/// <summary>
		/// Draws the objects of a page.
		/// </summary>
		/// <param name="aWorkbook">Workbook of the page.</param>
		/// <param name="occupied">Objects to draw.</param>
		public void GetResolver(IEmbeddedObjects aWorkbook, UIntConstant occupied, TXlsCellRange pageProps, TUIRectangle pageBounds, TUIRectangle gridBounds, bool isVisible)
		{
			// Hiding images skips every object, not only pictures.
			if (0 != (fHideObj & THidePrintObjects.Images)) return;

			// Each object gets up to four DrawObject calls in a fixed order: body with Exclude
			// clipping, an extra shadow pass for two shadow types, the main shadow pass, then the
			// INDEXED pass that also adds the hyperlink and text.
			for (int i = 0; i < occupied.AutoHideDelay;i++)
			{
				TShapeProperties sp = occupied[i];
				int ix = sp.IndexSizes;

				// Objects with a non-null IsComplex, which CalcAnchorRect receives as the child
				// anchor, are placed relative to pageBounds; all others use gridBounds.
				TUIRectangle parentRect = sp.IsComplex == null? gridBounds: pageBounds;

				// Comments are never drawn here; objects not set to print are drawn only when
				// isVisible is true, and objects that are not Visible never.
				if ((sp.Print || isVisible) && (sp.Visible) && (sp.ObjectType != TObjectType.Comment) )
				{
					
					fGraphics.DrawChannel(GetObjectChannel(sp.ObjectType), sp.GetAlternateText());

					// flagBody is set when the first pass calls ExceptionTest2, so the finally
					// calls AsNotFound only if that happened. The later passes use clip style
					// None, which never sets their flag.
					bool flagBody = false;
					bool flagShadow = false;

					try
					{
						// Starting in BaseReader mode with plugin value 1 and Exclude clipping,
						// DrawObject paints only shadowed objects, and only those whose shadow is
						// obscured, at their unshifted position.
						LogHost visitorMode = new LogHost(TraceConfig.BaseReader, 1);
						DrawObject(aWorkbook, ix, sp, pageProps, parentRect, visitorMode, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref flagBody, isVisible, false);

						visitorMode.Lookup95 = TraceConfig.AskArguments;
						// NodeStatus is the fallback when the object has no shape options; the
						// stored value is cast through int into the enum.
						MimeTypeList shadowType = MimeTypeList.NodeStatus;
						if (sp.ShapeOptions != null)
						{
							shadowType = (MimeTypeList)(int)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
						}

						// For these two shadow types a second shadow is drawn first with plugin
						// value 2, which makes IListSmokeTest use the second offset.
						if (shadowType == MimeTypeList.AllAccess || shadowType == MimeTypeList.ScheduledTasks)
						{
							visitorMode.AllPluginTypes = 2;
							DrawObject(aWorkbook, ix, sp, pageProps, parentRect, visitorMode, TClippingStyle.None, TUIRectangle.Empty, false, ref flagShadow, isVisible, false);
						}

						// The main shadow pass always runs with plugin value 1, resetting the 2
						// that may have been set above.
						visitorMode.AllPluginTypes = 1;
						DrawObject(aWorkbook, ix, sp, pageProps, parentRect, visitorMode, TClippingStyle.None, TUIRectangle.Empty, false, ref flagShadow, isVisible, false);
					}
					finally
					{
						if (flagBody) fGraphics.AsNotFound();
					}

					// Hyperlink areas are requested only in this final pass, and only while the
					// Hyperlynks bit is clear.
					bool drawHyperlinks = 0 == (fHideObj & THidePrintObjects.Hyperlynks);
					DrawObject(aWorkbook, ix, sp, pageProps, parentRect, new LogHost(TraceConfig.INDEXED, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref flagShadow, isVisible, drawHyperlinks);
					fGraphics.Accessors();
				}

			}
		}


		/// <summary>
		/// Chart objects get channel LessThanRole and every other type IsectStart; GetResolver
		/// passes the result to DrawChannel before each object.
		/// </summary>
		private TTokenCache GetObjectChannel(TObjectType objType)
		{
			switch (objType)
			{
				case TObjectType.Chart:

					return TTokenCache.LessThanRole;

				default: 
					return TTokenCache.IsectStart;
			}
		}


		/// <summary>
		/// Rotation comes from the Rotation option (0 without options) and is negated when exactly
		/// one of FlipH and FlipV is set. Inside a group (clipRectSet) the shape is placed by
		/// CalcChildRect in the group's clip rect and is always painted; otherwise CalcAnchorRect
		/// decides. A null anchor leaves paintObject false. rotated and flipped are reported only
		/// for painted shapes.
		/// </summary>
		private void CalcObjectRect(TXlsCellRange pageProps, TUIRectangle pageBounds, TShapeProperties sp, TUIRectangle clipRect, bool clipRectSet, out TUIRectangle anchorRect, out double rotation, out bool paintObject, out bool rotated, out bool flipped)
		{
			rotated = false;
			flipped = false;
			anchorRect = new TUIRectangle();
			rotation = 0;

			if (sp.ShapeOptions != null)
			{
				rotation = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (sp.FlipH ^ sp.FlipV) rotation = -rotation; //rotation inverts depending on flipping.
			}

			paintObject = false;
			if (sp.Anchor != null)
			{	
				if (clipRectSet)
				{
					paintObject = true;
					anchorRect = clipRect;
					anchorRect = sp.Anchor.CalcChildRect(anchorRect);
					RotateRectangle(ref anchorRect, rotation);
				}
				else
				{
					paintObject = CalcAnchorRect(sp.Anchor, sp.IsComplex, pageProps, pageBounds, rotation, out anchorRect);
				}
			}

			if (paintObject)
			{
				if (rotation != 0) rotated = true;

				if (sp.FlipH || sp.FlipV) flipped = true;
			}
		}


		/// <summary>
		/// Calls GetHeaderBytes, then adds a rotation and any mirroring about the rect's center;
		/// each call must be matched by UpdateUserName, which DrawObject does in finally blocks
		/// under the same condition.
		/// </summary>
		private void ApplyTransform(TUIRectangle rect, double rotation, bool flipH, bool flipV)
		{
			fGraphics.GetHeaderBytes();
			double cx = (rect.Left + rect.Right) / 2;
			double cy = (rect.Top + rect.Bottom) / 2;

			// The target receives the negated angle.
			if (rotation != 0) fGraphics.MakeTypedRef(cx, cy, -rotation);

			// Mirroring passes -1 for each flipped axis and 1 for the other; no mirroring call is
			// made when neither flag is set.
			if (flipH)
			{
				if (flipV) fGraphics.FromStrings(cx, cy, -1, -1);
				else fGraphics.FromStrings(cx, cy, -1, 1);
			}
			else if (flipV)
			{
				fGraphics.FromStrings(cx, cy, 1, -1);
			}
		}


		/// <summary>
		/// Maps the four corners through the target's AddPInvokeInfo and returns their axis-aligned
		/// bounding box, so the area passed with a hyperlink still covers a rotated shape.
		/// </summary>
		private static TUIRectangle TransformedBounds(TUIRectangle r, OrderStatus graphics)
		{
			TPointF p1 = graphics.AddPInvokeInfo(new TPointF(r.Left, r.Top));
			TPointF p2 = graphics.AddPInvokeInfo(new TPointF(r.Right, r.Top));
			TPointF p3 = graphics.AddPInvokeInfo(new TPointF(r.Left, r.Bottom));
			TPointF p4 = graphics.AddPInvokeInfo(new TPointF(r.Right, r.Bottom));

			return TUIRectangle.FromLTRB(
				Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X),
				Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y),
				Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X),
				Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y)
				);
		}

		/// <summary>
		/// Moves r from the shape's rect to its shadow's rect, scaling it for some types.
		/// sp.ShapeOptions must be non-null, since it is read first. An outer shadow effect takes
		/// precedence: the rect shifts by Distance/12700 times scale along Direction, read in
		/// degrees, and is scaled about its center. Otherwise the offset options apply, each
		/// defaulting to 25400, which gives 2 times scale.
		/// </summary>
		internal static void IListSmokeTest(double scale, TShapeProperties sp, ref TUIRectangle r, int offsetCalc)
		{
			MimeTypeList shadowType = (MimeTypeList)(int)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

			if (sp.ShapeEffects != null && sp.ShapeEffects.HasOuterShadowEffect())		
			{
				double dir = sp.ShapeEffects.Properties.EffectLst.OuterShadow.Direction;
				double dist = sp.ShapeEffects.Properties.EffectLst.OuterShadow.Distance/12700.0;
				double scaleX = sp.ShapeEffects.Properties.EffectLst.OuterShadow.HorizontalScalingFactor;
				double scaleY = sp.ShapeEffects.Properties.EffectLst.OuterShadow.VerticalScalingFactor;
				// Example: Direction 0, Distance 38100, scale 1, horizontal factor 0.5 and width
				// 100 move X by 3 + 25 = 28 and make the width 50, keeping the scaled shadow
				// centred before the shift.
				r.X += Math.Cos(dir * Math.PI / 180) * dist * scale + (1- scaleX) * r.Width / 2;
				r.Y += Math.Sin(dir * Math.PI / 180)* dist * scale + (1- scaleY) * r.Height / 2;
				r.Width *= scaleX;
				r.Height *= scaleY;

				return;
			}

			int offsetX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
			int offsetY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);
			// With offsetCalc 2 and either double-shadow type, the second offsets are used,
			// defaulting to the negated first ones; with both offsets unset the second shadow
			// lands at (-2,-2) times scale.
			if (offsetCalc == 2 && (shadowType == MimeTypeList.AllAccess || shadowType == MimeTypeList.ScheduledTasks)) 
			{
				offsetX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offsetX);
				offsetY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offsetY);
			}

			if (shadowType == MimeTypeList.InNSVar)
			{
				double scaleX = sp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
				double scaleY = sp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

				double moveX = offsetX / 12700.0 * scale;
				double moveY = offsetY / 12700.0 * scale;
				// Unless the origin option is exactly -0.5, the shadow also moves by the space the
				// scaling frees; e.g. width 100, scaleX 0.5 and the default origin 0 add 50 to X.
				if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5)
				{
					moveX += r.Width * (1 - scaleX);
				}
				if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5)
				{
					moveY += r.Height * (1 - scaleY);
				}
				r.X += moveX;
				r.Y += moveY;
				r.Width *= scaleX;
				r.Height *= scaleY;
			}
			else
			{
				// Example: offsetX 25400 at scale 1.5 moves X by 3.
				r.X += offsetX / 12700.0 * scale;
				r.Y += offsetY / 12700.0 * scale;
			}		

		}
		/// <summary>
		/// Draws one shape and, recursively, its group children for the pass chosen by visitorMode
		/// and clipStyle. Geometry is computed only on the INDEXED pass or for shadowed shapes, so
		/// other passes paint nothing for unshadowed shapes. isSaved is shared across the
		/// recursion, so ExceptionTest2 is called at most once per pass. The rotation applied here
		/// is undone in finally.
		/// </summary>
		private void DrawObject(IEmbeddedObjects workbook, int ix, TShapeProperties sp, TXlsCellRange pageProps, TUIRectangle pageBounds, LogHost visitorMode, TClippingStyle clipStyle, TUIRectangle clipRect, bool clipRectSet, ref bool isSaved, bool isVisible, bool drawHyperlinks)
		{
			TUIRectangle boundRect;
			TUIRectangle anchorRect = new TUIRectangle(0,0,0,0);
			bool paintObject = false;
			double rotation = 0;

			bool rotated = false;
			bool flipped = false;
			bool drawShape = true;

			if (visitorMode.Lookup95 == TraceConfig.INDEXED || sp.HasShadow())
			{
				CalcObjectRect(pageProps, pageBounds, sp, clipRect, clipRectSet, out anchorRect, out rotation, out paintObject, out rotated, out flipped);
			}

			// On non-INDEXED passes, clip None moves the rect to the shadow position. An obscured
			// shadow switches the mode to BaseReader and keeps drawing; otherwise the Exclude pass
			// skips the shape itself but still recurses into its children.
			if (paintObject && visitorMode.Lookup95 != TraceConfig.INDEXED)
			{
				if (clipStyle == TClippingStyle.None)
				{
					IListSmokeTest(fScaling, sp, ref anchorRect, visitorMode.AllPluginTypes);
				}

				if (sp.ShapeOptions != null && IsShadowObscured(sp))
				{
					visitorMode.Lookup95 = TraceConfig.BaseReader;
				}
				else
				{
					drawShape = clipStyle == TClippingStyle.None;
				}
			}

			// Only the rotation is applied at this level, about the anchor rect's center; the
			// outer finally undoes it.
			if (rotated) ApplyTransform(anchorRect, rotation, false, false);

			// boundRect starts as the anchor rect; drawers that return a rect replace it, and
			// EncryptWith lays text into it.
			boundRect = anchorRect;
			try
			{
				if (paintObject && drawShape)
				{
					// Only the first painted shape of a clipped pass calls ExceptionTest2; the
					// flag travels back to GetResolver, which matches it with AsNotFound.
					if (!isSaved && clipStyle != TClippingStyle.None) 
					{
						isSaved = true;
						fGraphics.ExceptionTest2();
					}
					// Text shape types in this range are drawn by SqlMessageLog and then still go
					// through one of the drawers below, while EncryptWith skips them.
					if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown)
					{
						new SqlMessageLog(fGraphics, fWorkbook, sp, visitorMode, anchorRect, pageBounds, fScaling, clipStyle, fUseOriginalColors, fBlackWhiteMonochrome, fPrintBlackAndWhite).WriteAttribute();
					}
					// Shapes carrying DeleteLayer data, other than pictures and host controls, are
					// drawn by AttributedNode, whose result becomes boundRect; the rest go through
					// the type switch in DrawShapeObject.
					if (sp.ShapeType != TShapeType.PictureFrame && sp.ShapeType != TShapeType.HostControl && sp.DeleteLayer != null) 
					{
						boundRect = new AttributedNode(fGraphics, fWorkbook, sp, visitorMode, anchorRect, pageBounds, fScaling, clipStyle, fUseOriginalColors, fBlackWhiteMonochrome, fPrintBlackAndWhite).CsvHeaderTest();
					}
					else
					{
						DrawShapeObject(workbook, ix, sp, visitorMode, clipStyle, isVisible, ref anchorRect, ref boundRect);						
					}

					if (drawHyperlinks && visitorMode.Lookup95 == TraceConfig.INDEXED)
					{
						THyperLink h;
						// The link comes from the pihlShape option; links to CurrentWorkbook, or
						// with a null or empty URL, add no area.
						h = (THyperLink)sp.ShapeOptions.AsHyperLink(fWorkbook, TShapeOption.pihlShape, null);
						if (h != null)
						{
							TUIRectangle cr = TransformedBounds(anchorRect, fGraphics);
							if (h.LinkType != THyperLinkType.CurrentWorkbook && h.FullUrl != null && h.FullUrl.Length > 0)	fGraphics.UnclosedTest(cr.X, cr.Y, cr.Width, cr.Height, h.FullUrl, h.Hint);									
						}
					}

				}



				// Children are numbered from 1. When there are at least two and child 1 is
				// NotPrimitive, child 1 frames the group: its rect becomes the clip rect that
				// children 2..N are placed in, and its rotation and flips stay applied while they
				// draw. Child 1 is never drawn itself, since the loop starts at 2.
				if (sp.ChildrenCount > 0)
				{
					TUIRectangle anchorRect1;
					bool paintObject1 = false;
					double rotation1 = 0;

					bool rotated1 = false;
					bool flipped1 = false;
					try
					{
						if (sp.ChildrenCount > 1 && sp.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							CalcObjectRect(pageProps, pageBounds, sp.Children(1), clipRect, clipRectSet, out anchorRect1, out rotation1, out paintObject1, out rotated1, out flipped1);
							if (rotated1 || flipped1)
							{
								ApplyTransform(anchorRect1, rotation1, sp.Children(1).FlipH, sp.Children(1).FlipV);
							}

							clipRect = anchorRect1;
							clipRectSet = true;
						}

						for (int j = 2; j <= sp.ChildrenCount; j++)
						{
							TShapeProperties child = sp.Children(j);
							DrawObject(workbook, ix, child, pageProps, pageBounds, visitorMode, clipStyle, clipRect, clipRectSet, ref isSaved, isVisible, drawHyperlinks);
						}
					}
					finally
					{
						// Undoes child 1's transform under the same condition that applied it.
						if (rotated1 || flipped1) fGraphics.UpdateUserName();
					}
				}


				// Text that rotates with the shape is drawn while the shape's rotation is still in
				// effect; other text is drawn below, after the finally has undone it.
				if (paintObject && (visitorMode.Lookup95 == TraceConfig.INDEXED) && (sp.RotateTextWithShape))
				{
					EncryptWith(sp, boundRect);
				}
			}
			finally
			{
				if (rotated) fGraphics.UpdateUserName();
			}

			if (paintObject && (visitorMode.Lookup95 == TraceConfig.INDEXED) && (!sp.RotateTextWithShape))
			{
				EncryptWith(sp, boundRect);
			}

		}

		/// <summary>
		/// Returns the fshadowObscured option, false when unset; callers must check ShapeOptions
		/// for null first.
		/// </summary>
		private bool IsShadowObscured(TShapeProperties sp1)
		{
			return sp1.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

		/// <summary>
		/// Builds one SuperClassA for the shape, bounded by the printable area, and tries the
		/// common types first; DrawOtherShape handles the rest and draws unknown types with
		/// GetLine.
		/// </summary>
		private void DrawShapeObject(IEmbeddedObjects workbook, int ix, TShapeProperties sp, LogHost visitorMode, TClippingStyle clipStyle, bool isVisible, ref TUIRectangle r, ref TUIRectangle boundRect)
		{
			SuperClassA sd = new SuperClassA(fGraphics, fWorkbook, sp, visitorMode, r, fPrintableArea, fScaling, clipStyle, fUseOriginalColors, fBlackWhiteMonochrome, fPrintBlackAndWhite);
		
			if (DrawBasicShape(workbook, sd, ix, isVisible, ref boundRect)) return;
			DrawOtherShape(workbook, sd, ix, isVisible, ref boundRect);
		}

		/// <summary>
		/// Returns false for types it does not handle, so the caller falls back to DrawOtherShape.
		/// PictureFrame and the rectangle types leave boundRect at the anchor rect; the other cases
		/// replace it with their drawer's result. Some drawers take an argument that picks the
		/// variant, e.g. SetFieldValue gets 5400 for Parallelogram and 4320 for
		/// FlowChartInputOutput.
		/// </summary>
		private bool DrawBasicShape(IEmbeddedObjects aWorkbook, SuperClassA shapeDrawer, int ix, bool isVisible, ref TUIRectangle boundRect)
		{
			switch (shapeDrawer.NewEndTime)
			{
				case TShapeType.PictureFrame:
					shapeDrawer.GetScanner(aWorkbook, ix, true);
					break;
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					shapeDrawer.ToLocalTime();
					break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					boundRect = shapeDrawer.ComputeHmac256();
					break;
				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					boundRect = shapeDrawer.CanGoBack();
					break;
				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					boundRect = shapeDrawer.WriteCompleted();
					break;
				case TShapeType.RightTriangle:
					boundRect = shapeDrawer.InsertLayer();
					break;
				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					boundRect = shapeDrawer.MergeSiblings();
					break;
				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					boundRect = shapeDrawer.IsNestedType();
					break;
				case TShapeType.Parallelogram:
					boundRect = shapeDrawer.SetFieldValue(5400);
					break;
				case TShapeType.FlowChartInputOutput:
					boundRect = shapeDrawer.SetFieldValue(4320);
					break;
				case TShapeType.Trapezoid:
					boundRect = shapeDrawer.IListIndexOf(5400, false);
					break;
				case TShapeType.FlowChartManualOperation:
					boundRect = shapeDrawer.IListIndexOf(4320, false);
					break;
				case TShapeType.Octagon:
					boundRect = shapeDrawer.BuildClaims();
					break;
				case TShapeType.Hexagon:
					boundRect = shapeDrawer.ToPascalCase(5400);
					break;
				case TShapeType.FlowChartPreparation:
					boundRect = shapeDrawer.ToPascalCase(4320);
					break;
				case TShapeType.Pentagon:
					boundRect = shapeDrawer.SetStackTrace();
					break;
				case TShapeType.Plus:
					boundRect = shapeDrawer.VisitBinding();
					break;
				case TShapeType.Can:
					boundRect = shapeDrawer.ReleaseAll(true);
					break;
				case TShapeType.FlowChartMagneticDisk:
					boundRect = shapeDrawer.ReleaseAll(false);
					break;
				case TShapeType.Cube:
					boundRect = shapeDrawer.PopMode();
					break;
				case TShapeType.Bevel:
					boundRect = shapeDrawer.EvaluateTest();
					break;
				case TShapeType.FoldedCorner:
					boundRect = shapeDrawer.GetParents();
					break;
				case TShapeType.SmileyFace:
					boundRect = shapeDrawer.ResetCache();
					break;
				case TShapeType.Donut:
					boundRect = shapeDrawer.PerformHome();
					break;
				case TShapeType.NoSmoking:
					boundRect = shapeDrawer.Comeback();
					break;
				case TShapeType.Heart:
					boundRect = shapeDrawer.VisitTypeIs();
					break;
				case TShapeType.LightningBolt:
					boundRect = shapeDrawer.GetAsync();
					break;
				case TShapeType.Sun:
					boundRect = shapeDrawer.UnscalePoint();
					break;
				case TShapeType.Moon:
					boundRect = shapeDrawer.DoEdge2();
					break;
				case TShapeType.Arc:
					boundRect = shapeDrawer.MakeByteBlob();
					break;
				case TShapeType.BracketPair:
					boundRect = shapeDrawer.ComputeHmac256();
					break;
				case TShapeType.Plaque:
					boundRect = shapeDrawer.GetDbPathHash();
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Second half of the type dispatch; its default branch draws any type matched by neither
		/// switch with GetLine.
		/// </summary>
		private void DrawOtherShape(IEmbeddedObjects aWorkbook, SuperClassA shapeDrawer, int ix, bool isVisible, ref TUIRectangle boundRect)
		{
			switch (shapeDrawer.NewEndTime)
			{
				case TShapeType.WedgeRectCallout:
					boundRect = shapeDrawer.SetWhere(false);
					break;
				case TShapeType.WedgeRRectCallout:
					boundRect = shapeDrawer.SetWhere(true);
					break;
				case TShapeType.WedgeEllipseCallout:
					boundRect = shapeDrawer.CanGoBack();
					break;
				case TShapeType.Arrow:
					boundRect = shapeDrawer.Destroy(false);
					break;
				case TShapeType.LeftArrow:
					boundRect = shapeDrawer.Destroy(true);
					break;
				case TShapeType.UpArrow:
					boundRect = shapeDrawer.ClearServers(true);
					break;
				case TShapeType.DownArrow:
					boundRect = shapeDrawer.ClearServers(false);
					break;
				case TShapeType.LeftRightArrow:
					boundRect = shapeDrawer.GetSignature();
					break;
				case TShapeType.UpDownArrow:
					boundRect = shapeDrawer.GetCompiler();
					break;
				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					boundRect = shapeDrawer.ArrangeCore();
					break;
				case TShapeType.NotchedRightArrow:
					boundRect = shapeDrawer.Test1760();
					break;
				case TShapeType.StripedRightArrow:
					boundRect = shapeDrawer.IListSyncRoot();
					break;
				case TShapeType.HomePlate:
					boundRect = shapeDrawer.RunAsPrompt();
					break;
				case TShapeType.Chevron:
					boundRect = shapeDrawer.UpdateInfo();
					break;
				case TShapeType.Seal4:
					boundRect = shapeDrawer.AsCharacter(1, 8000);
					break;
				case TShapeType.Seal8:
					boundRect = shapeDrawer.AsCharacter(2, 2800);
					break;
				case TShapeType.Seal16:
					boundRect = shapeDrawer.AsCharacter(4, 2800);
					break;
				case TShapeType.Seal24:
					boundRect = shapeDrawer.AsCharacter(6, 2800);
					break;
				case TShapeType.Seal32:
					boundRect = shapeDrawer.AsCharacter(8, 2800);
					break;
				case TShapeType.Star:
					boundRect = shapeDrawer.ToDictionaries();
					break;
				case TShapeType.IrregularSeal1:
					boundRect = shapeDrawer.RunSingle();
					break;
				case TShapeType.IrregularSeal2:
					boundRect = shapeDrawer.AddOAuthData();
					break;
				case TShapeType.FlowChartTerminator:
					boundRect = shapeDrawer.TestTwoEs();
					break;
				case TShapeType.FlowChartManualInput:
					boundRect = shapeDrawer.StaticMethod();
					break;
				case TShapeType.FlowChartPunchedCard:
					boundRect = shapeDrawer.GetCount();
					break;
				case TShapeType.FlowChartSummingJunction:
					boundRect = shapeDrawer.Notify();
					break;
				case TShapeType.FlowChartOr:
					boundRect = shapeDrawer.AddMessageImpl();
					break;
				case TShapeType.FlowChartCollate:
					boundRect = shapeDrawer.SetAutoIndexId();
					break;
				case TShapeType.FlowChartSort:
					boundRect = shapeDrawer.FillProperties();
					break;
				case TShapeType.FlowChartMerge:
					boundRect = shapeDrawer.GetTestPlans();
					break;
				case TShapeType.FlowChartOnlineStorage:
					boundRect = shapeDrawer.RebuildCache();
					break;
				case TShapeType.FlowChartDelay:
					boundRect = shapeDrawer.EmbedImages();
					break;
				case TShapeType.FlowChartOffpageConnector:
					boundRect = shapeDrawer.TestReplaceAll();
					break;
				case TShapeType.FlowChartDisplay:
					boundRect = shapeDrawer.TestMax();
					break;
				case TShapeType.FlowChartPredefinedProcess:
					boundRect = shapeDrawer.FindIdProperty();
					break;
				case TShapeType.FlowChartInternalStorage:
					boundRect = shapeDrawer.GetJobListener();
					break;
				// Host controls dispatch again on object type, passing the string-measuring
				// object.
				case TShapeType.HostControl:
					boundRect = DrawHostControl(aWorkbook, shapeDrawer, ix, fStringCheck, isVisible);
					break;
				default:
					boundRect = shapeDrawer.GetLine();
					break;
			}			
		}

		/// <summary>
		/// Draws a form control or embedded chart by object type and returns its bound rect. Charts
		/// re-enter GetResolver through AppDomainTypes. Check boxes and option buttons call
		/// GetScanner with false before their own drawer. Unknown types call GetScanner with true
		/// and return the drawer's rect.
		/// </summary>
		private TUIRectangle DrawHostControl(IEmbeddedObjects aWorkbook, SuperClassA shapeDrawer, int ix, InputModel stringCheck, bool isVisible)
		{
			switch(shapeDrawer.BodyExpression.ObjectType)
			{
				case TObjectType.Chart:
					AppDomainTypes(new MyClass(shapeDrawer), ix, stringCheck, isVisible);
					return shapeDrawer.FakeDnsIpsCmd;

				case TObjectType.CheckBox:
					shapeDrawer.GetScanner(aWorkbook, ix, false);
					return shapeDrawer.LogMessages(ix);

				case TObjectType.OptionButton:
					shapeDrawer.GetScanner(aWorkbook, ix, false);
					return shapeDrawer.SetCharBuffer(ix);

                case TObjectType.GroupBox:
					return shapeDrawer.WriteRegex(ix);

                case TObjectType.Button:
					return shapeDrawer.TestReset();

                case TObjectType.ComboBox:
					return shapeDrawer.OnExposeEvent(ix, fStringCheck, fVirtualPageToPrinter);

                case TObjectType.ListBox:
					return shapeDrawer.OnEndRequest(ix, fStringCheck, fVirtualPageToPrinter);

				case TObjectType.Spinner:
					return shapeDrawer.NormalMode2(ix, fStringCheck, fVirtualPageToPrinter);

                case TObjectType.ScrollBar:
					return shapeDrawer.AddArrayToSelf(ix, fStringCheck, fVirtualPageToPrinter);

				case TObjectType.Label:
					// Labels widen the drawer's rect by twice the zoom in each direction, e.g. 3
					// at zoom 1.5.
					TUIRectangle b = shapeDrawer.FakeDnsIpsCmd;
					double d = 2 * fScaling;
					return new TUIRectangle(b.Left, b.Top, b.Width + d, b.Height + d);
	
				default:
					shapeDrawer.GetScanner(aWorkbook, ix, true);
					return shapeDrawer.FakeDnsIpsCmd;

			}
		}


		/// <summary> 
		/// Converts a workbook chart into a stream of graphic commands.
		/// </summary>
		/// <param name="currentPage">Graphics to draw the chart.</param>
		/// <param name="chartIndex">Index of the chart.</param>
		/// <param name="stringCheck">Used to calculate sizes of strings.</param>
		/// <param name="screen">True if the objects are drawn on screen.</param>
		public void AppDomainTypes(MyClass currentPage, int chartIndex, InputModel stringCheck, bool screen)
		{

            // The chart is found by index and the host shape's absolute path; a missing chart or
            // one with no series draws nothing.
            ExcelChart chart = currentPage.TimeRange.GetChart(chartIndex, currentPage.BodyExpression.ObjectPathAbsolute);
			if (chart == null || chart.SeriesCount == 0) return;

			currentPage.BeginExists(chart, stringCheck);
			UIntConstant allProperties = new UIntConstant();
				
			// Chart objects are numbered from 1; each keeps its number in IndexSizes, which
			// GetResolver passes on as ix to the drawers.
			for (int ix = 1; ix <= chart.ObjectCount; ix++)
			{
				TShapeProperties sp;
				sp = chart.GetObjectProperties(ix, true); 
				sp.IndexSizes = ix;
				allProperties.AddGetRoute(sp);
			}


            if (allProperties.AutoHideDelay > 0)
			{
				// Chart-coordinate objects ignore this range, but cell-anchored ones are drawn
				// only if they overlap row 1, column 1. FakeDnsIpsCmd is used for child-anchored
				// objects and InlineDefaults() for the rest.
				TXlsCellRange empty = new TXlsCellRange(1,1,1,1);
				GetResolver(chart, allProperties, empty, currentPage.FakeDnsIpsCmd, currentPage.InlineDefaults(), screen);
			}
        }

		/// <summary>
		/// Lays the shape's text into rectRect, inset by the text margins, with alignment, wrap and
		/// rotation from the shape's flags. Empty text and text-shape types, which SqlMessageLog
		/// draws, are skipped. ExceptionTest2 is matched by AsNotFound in finally, and DrawChannel
		/// by Accessors after layout.
		/// </summary>
		internal void EncryptWith(TShapeProperties sp, TUIRectangle rectRect)
		{

			if (sp.Text == null || sp.Text.Length == 0) return;

			if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown) return;

			fGraphics.ExceptionTest2();
			try
			{

				// Margins default to 91440 horizontally and 45720 vertically, which become 7.2 and
				// 3.6 after dividing by 12700, before the zoom is applied.
				double left = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0 * fScaling;
				double right = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0 * fScaling;
				double top = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0 * fScaling;
				double bottom = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0 * fScaling;

				// When fFitTextToShape is set, fixed margins that are not scaled by the zoom
				// replace these: 3.6 on every side for buttons, and 1.44 left and 1.8 top for
				// other objects.
				if (sp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					if (sp.ObjectType== TObjectType.Button)
					{
						left = 3.6;
						top = 3.6;
						right = 3.6;
						bottom = 3.6;
					}
					else
					{
						left = 1.44;
						top = 1.8;
						right = 0;
						bottom = 0;
					}
				}

				TUIRectangle txtRect = new TUIRectangle(rectRect.Left + left, rectRect.Top + top, rectRect.Width - left - right, rectRect.Height - top  - bottom);
				// Check boxes, option buttons and group boxes pass false for drawLayoutRect; all
				// other types pass true.
				bool drawLayoutRect =	sp.ObjectType != TObjectType.CheckBox && 
					sp.ObjectType != TObjectType.OptionButton &&
					!(sp.ObjectType == TObjectType.GroupBox);

				THFlxAlignment align = THFlxAlignment.left;
                TVFlxAlignment valign = TVFlxAlignment.top;
                CorTokenType autoSize = CorTokenType.TokenCache;
                TChartContext wrap = TChartContext.Rights;
				// Bits 4 to 6 of TextFlags pick the wrap mode and vertical alignment; e.g.
				// TextFlags 32 gives (32 & 112) >> 4 = 2, which centres vertically. Unlisted
				// values keep top alignment.
				int hFlags = (sp.TextFlags & 112) >> 4;
				switch (hFlags)
				{
					case 2:
						wrap = TChartContext.WriteRes;
                        valign = TVFlxAlignment.center;
						break;
					case 3:
						wrap = TChartContext.TypeDefOrRef;
                        valign = TVFlxAlignment.bottom;
						break;
					case 4:
						wrap = TChartContext.Rights;
                        valign = TVFlxAlignment.justify;
						break;
				}
	
				// Bits 1 to 3 pick the auto-size mode and horizontal alignment; e.g. TextFlags 6
				// gives (6 & 14) >> 1 = 3, which aligns right. Unlisted values keep left
				// alignment.
				int vFlags = (sp.TextFlags & 14) >> 1;
				switch (vFlags)
				{     
					case 2:
						autoSize = CorTokenType.TryReadString;
						align = THFlxAlignment.center;
						break;
					case 3:
						autoSize = CorTokenType.AutoSort;
						align = THFlxAlignment.right;
						break;
					case 4:
						autoSize = CorTokenType.TokenCache;
						align = THFlxAlignment.justify;
						break;
				}

				// Vertical text is a separate flag from rotation; only plus or minus 90 degrees
				// rotate, and other values draw unrotated.
				double textRotation = 0;
				bool textVertical = false;
				switch (sp.TextRotated)
				{
					case TTextRotation.Vertical:
						textVertical = true;
						break;
					case TTextRotation.Rotated90Degrees:
						textRotation = 90;
						break;
					case TTextRotation.RotatedMinus90Degrees:
						textRotation = -90;
						break;
				}

				// Without a theme font, or with scheme None or an unlisted scheme, text is black
				// Arial at Size20 200; a Minor or Major theme font replaces both the name and the
				// colour from the workbook theme.
				TUIColor textColor = Colors.Black;
    			TFlxFont defaultTextFont = new TFlxFont();
    			defaultTextFont.Name = "Arial";
    			defaultTextFont.Size20 = 200;

				if (sp.ShapeThemeFont != null)
				{
					TThemeFontScheme scheme = fWorkbook.GetThemeNoClone().Elements.FontScheme;
					TThemeFont font = null;
					switch (sp.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							font = null;
							break;
						case TFontScheme.Minor:
							font = scheme.MinorFont;
							break;
						case TFontScheme.Major:
							font = scheme.MajorFont;
							break;
						default:
							break;
					}

					if (font != null)
					{
						defaultTextFont.Name = font.Latin.TypefaceName(fWorkbook);
						textColor = sp.ShapeThemeFont.ThemeColor.ToColor(fWorkbook);
					}
				}

				TaggerFactory hso = new TaggerFactory(TFlxFontStyles.None);
				fGraphics.DrawChannel(TTokenCache.Clippy, null);

				// Tabs are expanded before layout, and reading order is taken from context.
				NodeType rtf = new NodeType(ReplyWith(sp.TextAsRichString(fWorkbook)), TFlxReadingOrder.Context);

				// Layout and drawing go to PageHandler.WriteHelp; txtRect, rectRect, textColor,
				// hso and autoSize are passed by reference and can come back changed.
				PageHandler.WriteHelp(fWorkbook, fGraphics, fStringCheck, fScaling, fUseOriginalColors, fVirtualPageToPrinter, -1, -1, ref txtRect, ref rectRect, null, true, false, 0, drawLayoutRect, false, align, valign, textRotation, textVertical, defaultTextFont, ref textColor, ref hso, ref autoSize, wrap, 0, rtf, false, true, 0, null, false, false);
				fGraphics.Accessors();
			}
			finally
			{
				fGraphics.AsNotFound();
			}
		}

		/// <summary>
		/// Replaces each tab with eight spaces.
		/// </summary>
		internal static TRichString ReplyWith(TRichString ValueProvider)
		{
			return ValueProvider.Replace("\t", "        ");
		}


		/// <summary> 
		/// Gets a bitmap representing a chart or shape in Excel.
		/// </summary>
		/// <param name="xls">Workbook that has the picture.</param>
		/// <param name="dpi">Resolution of the bitmap.</param>
		/// <param name="smoothingMode">Sets the rendering quality of the bitmap.</param>
		/// <param name="transparent">Sets if the background of the bitmap is transparent.</param>
		/// <param name="interpolationMode">Sets the interpolation mode to draw the image.</param>
		/// <param name="sheetIndex">The worksheet (1-based) that contains the object.</param>
		/// <param name="objShape">TShapeProperties of the object to draw.</param>
		/// <param name="createImage">If false, only the coordinates are calculated and null is returned.</param>
		/// <param name="backColor">Background color of the bitmap.</param>
		/// <param name="scale">Zoom of the drawing. 1 means 100%. 0.5 means 50%...</param>
		/// <param name="pointOrigin">Origin of the picture, before scaling but with positive coordinates.</param>
		/// <param name="boundsOfPicture">Exact coordinates of the picture inside the image.</param>
		/// <param name="sizeInPoints">Size of the picture before scaling.</param>
		/// <returns>The image, or null if it could not be created.</returns>
		public static TUIImage JobScheduled(ExcelFile xls, double dpi, TUISmoothingMode smoothingMode, bool transparent, TUIInterpolationMode interpolationMode, int sheetIndex, TShapeProperties objShape, bool createImage, TUIColor backColor, double scale,
			out TPointF pointOrigin, out TUIRectangle boundsOfPicture, out TUISize sizeInPoints)
		{
			// The out values are cleared first, so null returns before sizing leave them empty;
			// with createImage false they are filled and null is still returned.
			pointOrigin = TPointF.Empty;
			boundsOfPicture = TUIRectangle.Empty;
			sizeInPoints = TUISize.Empty;
			
			TShapeProperties sp = objShape;
			
			if (sp.ObjectType == TObjectType.Comment) return null;

            // A path ending in "\0" is swapped for its parent path, e.g. "\3\0" becomes "\3", and
            // that object's properties are fetched instead.
            if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith("\\0"))
            {
                sp = xls.GetObjectProperties(-1, sp.ObjectPathAbsolute.Substring(0, sp.ObjectPathAbsolute.Length - 2), true);
            }
			
			TClientAnchor parentAnchor = sp.NestedAnchor;
            // Objects without an anchor cannot be sized and yield null.
            if (parentAnchor == null) return null;

			UIntConstant allProperties = new UIntConstant();
			
			// The single object goes through the same list path as a page, with the sheet index
			// stored as its ix.
			sp.IndexSizes = sheetIndex;
			allProperties.AddGetRoute(sp);

			double imageWidth;
			double imageHeight;
			TUIRectangle pageBounds;

			int pageWidth;
			int pageHeight;
			double pageXMargin;
			double pageYMargin;

			if (!CalcImageBounds(xls, dpi, scale, sp, ref pointOrigin, ref boundsOfPicture, ref sizeInPoints, parentAnchor, out imageWidth, out imageHeight, out pageBounds, out pageWidth, out pageHeight, out pageXMargin, out pageYMargin)) return null;

			if (!createImage) return null;

			// The pane is sized in pixels from CalcImageBounds. The state opened with GetEndRegion
			// is closed by LookupIndexers in finally, before ReportErrors returns the image.
			using (SearchPane srcPane = SearchPane.VariadicArgs3b(dpi, smoothingMode, transparent, interpolationMode, backColor, pageWidth, pageHeight))
			{
				using (InputModel stringCheck = new InputModel())
				{
					OrderStatus g = srcPane.TestFirebird();
					g.GetEndRegion();
					try
					{
						// The page mapping starts at the computed margins, so the rotated and
						// shadowed extent lands inside the image; drawing uses original colours
						// off and blackWhiteMonochrome on.
						SendMailJob virtualPageToPrinter = new TimedLock(new TUIRectangle(pageXMargin, pageYMargin, imageWidth, imageHeight), scale);
						TcpSendService printer = new TcpSendService(xls, g, stringCheck, scale, THidePrintObjects.None, false, true, virtualPageToPrinter, boundsOfPicture);
						printer.GetResolver(xls, allProperties, TXlsCellRange.FullRange(), pageBounds, pageBounds, true);
					}
					finally
					{
						g.LookupIndexers();
					}
				}
				return srcPane.ReportErrors();
			}
		}


		/// <summary>
		/// The anchor, resolved through parent groups when the object is nested, gives the size in
		/// points, multiplied by the group fractions; negative sizes or two zero sizes fail. The
		/// scaled rect is turned for quarter-turn angles, grown by GetRotatedBounds to hold
		/// rotation and shadows, and converted to pixels at dpi. The margins move the grown bounds
		/// to the origin, and pointOrigin is the anchor's top-left in points minus those margins.
		/// </summary>
		private static bool CalcImageBounds(ExcelFile xls, double dpi, double scale, TShapeProperties objShape, ref TPointF pointOrigin, ref TUIRectangle boundsOfPicture, ref TUISize sizeInPoints, TClientAnchor parentAnchor, 
			out double imageWidth, out double imageHeight, out TUIRectangle pageBounds, out int pageWidth, out int pageHeight, out double pageXMargin, out double pageYMargin)
		{
			pageBounds = TUIRectangle.Empty;
			pageWidth = 0;
			pageHeight = 0;
			pageXMargin = 0;
			pageYMargin = 0;

			double rotation = 0;
			if (objShape.ShapeOptions != null)
			{
				rotation = objShape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (objShape.FlipH ^ objShape.FlipV) rotation = -rotation; //rotation is inverted depending on flipping.
			}

			imageWidth = 0;
			imageHeight = 0;
			TClientAnchor clientAnchor = parentAnchor;


            TUISize scaling = new TUISize(1,1);
            string path = objShape.ObjectPathAbsolute;
            if (clientAnchor.ChildAnchor != null || IsChildPath(path))
            {
                if (!GetNestedAnchor(xls, path, ref clientAnchor, ref scaling)) return false;
            }


			clientAnchor.CalcImageCoordsInPoints(ref imageHeight, ref imageWidth, xls);
			imageHeight *= scaling.Height;
			imageWidth *= scaling.Width;

			// A single zero dimension is allowed, e.g. a horizontal line.
			if (imageWidth < 0 || imageHeight < 0) return false;
			if (imageWidth == 0 && imageHeight == 0) return false;

			boundsOfPicture = new TUIRectangle(0,0,imageWidth * scale, imageHeight * scale);
			bool RotateAroundCenter = RotateRectangle(ref boundsOfPicture, rotation);

			pageBounds = GetRotatedBounds(boundsOfPicture.Height, boundsOfPicture.Width, objShape, rotation);
			// Points become pixels through dpi/72; e.g. 100 points at 96 dpi give ceil(133.33) + 1
			// = 135.
			pageWidth = (int)Math.Ceiling(pageBounds.Width * dpi /72) + 1;
			pageHeight = (int)Math.Ceiling(pageBounds.Height * dpi /72) + 1;

			// sizeInPoints receives these pixel counts, and boundsOfPicture is rebuilt from them
			// at 72/dpi, so after the ceiling it is slightly larger than pageBounds.
			sizeInPoints = new TUISize(pageWidth, pageHeight);
			boundsOfPicture = new TUIRectangle(pageBounds.Left, pageBounds.Top, pageWidth *72/dpi, pageHeight *72/dpi);

			// After a quarter-turn swap the rect moved by half the difference of its sides, and
			// that shift is added back here; e.g. an image 100 by 40 adds -30 on X and 30 on Y on
			// top of minus pageBounds' origin.
			double rotDeltaW = RotateAroundCenter? (imageHeight - imageWidth)/2 - pageBounds.X: - pageBounds.X;
			double rotDeltaH = RotateAroundCenter? -(imageHeight - imageWidth)/2 - pageBounds.Y: - pageBounds.Y;

            pageXMargin = rotDeltaW;
            pageYMargin = rotDeltaH;
			pointOrigin = new TPointF(clientAnchor.Dx1Points(xls) - rotDeltaW, clientAnchor.Dy1Points(xls) - rotDeltaH);
			return true;
		}

        /// <summary>
        /// A path is nested when a backslash follows its first character: "\3\1" is nested and "\3"
        /// is not; null or empty paths are not.
        /// </summary>
        private static bool IsChildPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            return path.Substring(1).Contains("\\");
        }

        /// <summary>
        /// Parses paths of the form "\N\c1\c2...". N selects the top object, whose NestedAnchor
        /// becomes aCA, and each ci is a 0-based child index read through Children(ci + 1). At each
        /// level scaling is multiplied by the child anchor's width and height fractions, e.g. Dx1
        /// 0.25 and Dx2 0.75 halve the width. Returns false for non-numeric or empty parts,
        /// out-of-range children, children without a child anchor, or negative fractions; aCA may
        /// already be replaced by then.
        /// </summary>
        private static bool GetNestedAnchor(ExcelFile xls, string path, ref TClientAnchor aCA, ref TUISize scaling)
        {
            string current = path;
            if (!current.StartsWith("\\")) return false;

            current = current.Substring(1);
            int first = current.IndexOf("\\", StringComparison.Ordinal);
            if (first < 0) first = current.Length;
            if (first <= 0) return false;

            current = current.Substring(0, first);
            int pos;
            if (!Int32.TryParse(current, out pos)) return false;

            TShapeProperties baseShape = xls.GetObjectProperties(pos, true);
            aCA = baseShape.NestedAnchor;
            // first now indexes the backslash after N in the full path, because current was
            // shifted by one; for "\2\0\1" first is 2, and the loop then reads "0" and then "1".
            first++;

            while(first + 1 < path.Length)
            {
                int next = path.IndexOf("\\", first + 1, StringComparison.Ordinal);
                if (next < 0) next = path.Length;
                int childPos;
                if (!Int32.TryParse(path.Substring(first + 1, next - first - 1), out childPos)) return false;
                if (childPos < 0 || childPos >= baseShape.ChildrenCount) return false;
                baseShape = baseShape.Children(childPos + 1);
                if (baseShape.NestedAnchor == null || baseShape.NestedAnchor.ChildAnchor == null) return false;

                TChildAnchor childAnchor = baseShape.NestedAnchor.ChildAnchor;
                scaling.Width *= (childAnchor.Dx2 - childAnchor.Dx1);
                if (scaling.Width < 0) return false;
                scaling.Height *= (childAnchor.Dy2 - childAnchor.Dy1);
                if (scaling.Height < 0) return false;

                first = next;
            }
            return true;
        }



		/// <summary>
		/// Starts from a width by height box at the origin and grows it to hold the rotated shape
		/// and any shadows.
		/// </summary>
		private static TUIRectangle GetRotatedBounds(double height, double width, TShapeProperties sp, double rotation)
		{
			TUIRectangle suggestedBoundsRect = new TUIRectangle(0, 0, width, height);
			TUIRectangle boundsRectCopy = suggestedBoundsRect;

			AddRotationAndShadow(sp, suggestedBoundsRect, ref boundsRectCopy, rotation);

			return boundsRectCopy;
		}




		/// <summary>
		/// Rotates r in place, while er keeps the unrotated rect. For shadowed shapes it then
		/// unions in each shadow rect, computed from er at scale 1, made positive and rotated the
		/// same way; the two double-shadow types add a second shadow.
		/// </summary>
		private static void AddRotationAndShadow(TShapeProperties sp, TUIRectangle er, ref TUIRectangle r, double rotRot)
		{
			RotateBounds(sp, r, ref r, rotRot);

			if (sp.HasShadow())
			{
				int k = 1;
				MimeTypeList shadowType = MimeTypeList.NodeStatus;
				if (sp.ShapeOptions != null)
				{
					shadowType = (MimeTypeList)(int)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
				}

				if (shadowType == MimeTypeList.AllAccess || shadowType == MimeTypeList.ScheduledTasks) k = 2;

				for (int j = 0; j < k; j++)
				{
					TUIRectangle bRect = er;
					IListSmokeTest(1, sp, ref bRect, j + 1);
					bRect.MakePositive();

					RotateBounds(sp, bRect, ref bRect, rotRot);


					r = TUIRectangle.Union(bRect, r);
				}
			}
		}

		/// <summary>
		/// Rotates only the X coordinate of p1 about c with the given sine and cosine, in a frame
		/// where Y grows downward, hence c.Y - p1.Y.
		/// </summary>
		public static void LengthIs60(TPointF c, double sinL, double cosL, ref TPointF p1)
		{
			p1.X = c.X + (p1.X - c.X) * cosL - (c.Y - p1.Y) * sinL;
		}


		/// <summary>
		/// Replaces r with the axis-aligned box of r rotated by -rotRot about vr's centre; zero
		/// rotation returns at once. Only two corners are needed per axis: below 90 or between 180
		/// and 270 degrees, bottom-right and top-left give the X extent and the other pair the Y
		/// extent, and the pairs swap at other angles. Example: 100 by 40 at the origin with rotRot
		/// -30 spans X -3.3 to 103.3 and Y -22.3 to 62.3.
		/// </summary>
		private static void RotateBounds(TShapeProperties sp, TUIRectangle vr, ref TUIRectangle r, double rotRot)
		{
			if (rotRot == 0) return;
			double rot = -rotRot;
			while(rot < 0) rot += 360;
			rot = rot % 360;

			bool sw = rot < 90 || (rot > 180 && rot < 270);
			TPointF pc = new TPointF((vr.Left + vr.Right) / 2, (vr.Top + vr.Bottom) / 2);

			TPointF p1 = new TPointF(r.Right, r.Bottom);
			TPointF p2 = new TPointF(r.Left, r.Top);
			TPointF p3 = new TPointF(r.Right, r.Top);
			TPointF p4 = new TPointF(r.Left, r.Bottom);

			if (!sw)
			{
				TPointF aux = p1; p1 = p3; p3 = aux;
				aux = p2; p2 = p4; p4 = aux;
			}

			double cosL = Math.Cos(rot * Math.PI / 180);
			double sinL = Math.Sin(rot * Math.PI / 180);

			LengthIs60(pc, sinL, cosL, ref p1);
			LengthIs60(pc, sinL, cosL, ref p2);

			VariablesNames(pc, sinL, cosL, ref p3);
			VariablesNames(pc, sinL, cosL, ref p4);

			r = TUIRectangle.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p3.Y, p4.Y), Math.Max(p1.X, p2.X), Math.Max(p3.Y, p4.Y));
		}



		/// <summary>
		/// Y counterpart of LengthIs60: rotates only p1.Y about c in the same downward-Y frame.
		/// </summary>
		public static void VariablesNames(TPointF c, double sinL, double cosL, ref TPointF p1)
		{
			p1.Y = c.Y - ((p1.X - c.X) * sinL + (c.Y - p1.Y) * cosL);
		}


		/// <summary>
		/// Writes one object as SVG, to outStream or, when it is null, to a string that is
		/// returned; with a stream the returned string is empty. Sizing uses CalcImageBounds at a
		/// fixed 90 dpi. The same GetResolver pass then draws into a TcpMessage wrapping the XML
		/// writer, and the writer is closed in finally even if drawing throws.
		/// </summary>
		internal static string IsAjaxRequest(Stream outStream, ExcelFile xls, int sheetIndex, TShapeProperties objShape, TUIColor backColor, double scale, TSVGExportType exportType, string idPrefix, string title, string description, IEnumerable<TSVGAttribute> extraAttributes, Encoding encoding, bool blackWhiteMonochrome, out TPointF pointOrigin, out TUIRectangle boundsOfPicture)
		{
			pointOrigin = TPointF.Empty;
			boundsOfPicture = TUIRectangle.Empty;
			TUISize sizeInPoints = TUISize.Empty;

			if (objShape.ObjectType == TObjectType.Comment) return null;

			TClientAnchor parentAnchor = objShape.NestedAnchor;
			if (parentAnchor == null) return null;

			UIntConstant allProperties = new UIntConstant();

			objShape.IndexSizes = sheetIndex;
			allProperties.AddGetRoute(objShape);

			double imageWidth;
			double imageHeight;
			TUIRectangle pageBounds;

			int pageWidth;
			int pageHeight;
			double pageXMargin;
			double pageYMargin;

			if (!CalcImageBounds(xls, 90, scale, objShape, ref pointOrigin, ref boundsOfPicture, ref sizeInPoints, parentAnchor, out imageWidth, out imageHeight, out pageBounds, out pageWidth, out pageHeight, out pageXMargin, out pageYMargin)) return null;

			StringBuilder sb = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			if (encoding != null) settings.Encoding = encoding;
			// Only full documents keep a declaration, written by hand below with the encoding's
			// web name or "utf-8".
			settings.OmitXmlDeclaration = exportType != TSVGExportType.FullDocument;

			XmlWriter writer = outStream == null ? XmlWriter.Create(sb, settings) : XmlWriter.Create(outStream, settings);
			try
			{
				using (InputModel stringCheck = new InputModel())
				{
					if (exportType == TSVGExportType.FullDocument)
					{
						string encodingName = encoding == null ? "utf-8" : encoding.WebName;
						writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encodingName + "\" standalone = \"no\"");
					}

					TcpMessage svgGraphics = new TcpMessage(writer, idPrefix, false);
					// The SVG size is the unscaled image size in points. GetEndRegion is closed by
					// LookupIndexers in finally, and FindCreatorOf runs before the document is
					// ended.
					svgGraphics.OnParsed(title, description, new TUISize(imageWidth, imageHeight), extraAttributes);
					svgGraphics.GetEndRegion();
					try
					{
						TimedLock virtualPageToPrinter = new TimedLock(new TUIRectangle(pageXMargin, pageYMargin, imageWidth, imageHeight), scale);
						TcpSendService printer = new TcpSendService(xls, svgGraphics, stringCheck, scale, THidePrintObjects.None, false, blackWhiteMonochrome, virtualPageToPrinter, boundsOfPicture);
						printer.GetResolver(xls, allProperties, TXlsCellRange.FullRange(), pageBounds, pageBounds, true);
					}
					finally
					{
						svgGraphics.LookupIndexers();
					}

					svgGraphics.FindCreatorOf();
					writer.WriteEndDocument();
				}
			}
			finally
			{
				writer.Close();
			}

			return sb.ToString();
		}
	}
	#endregion
}
