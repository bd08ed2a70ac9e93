/*
 * Draws worksheet drawing objects (shapes, groups, text, hyperlinks, form controls and charts)
 * onto a SourceWithList target, and can also render a single shape into a bitmap or an SVG
 * document. SetSourceValue walks a shape list and calls GetMockRealm several times per shape: a
 * clipping pass, one or two shadow passes, and a final pass that draws the body, its text and its
 * links, recursing into group children. FromHexString turns an anchor into a rectangle from cells,
 * from chart coordinates on a 0..4000 scale, or from a parent group's rectangle, and swaps width
 * and height for rotations near 90 or 270 degrees. Rotation is passed to the target by
 * CloseInternal and matched by CreateBindData in finally blocks. AddReader and InactiveIf size the
 * output from the anchor, rotation and shadow bounds, then run a fresh instance over just that one
 * shape.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Each instance is bound to one drawing target and one set of options; the static entry points
	/// build a new one for every exported shape.
	/// </summary>
	internal class GreenFunction
	{
		#region Variables
		/// <summary>
		/// Workbook used to resolve theme fonts and colors and to give the shape renderers access
		/// to the file.
		/// </summary>
		private ExcelFile InXmlMode;
		/// <summary>
		/// Drawing target that receives every call made while rendering; it is shared by the whole
		/// recursion over groups and charts.
		/// </summary>
		private SourceWithList AutoMappers;
		/// <summary>
		/// Passed on unchanged to form-control renderers and to the text layout call in Test2x1x2.
		/// </summary>
		private Bundles RcWork;
		/// <summary>
		/// Scale factor that multiplies shadow offsets in CreateMarker and is handed to every shape
		/// renderer.
		/// </summary>
		private double Unauthorized;
		/// <summary>
		/// Hide flags: Images suppresses all drawing in SetSourceValue, and Hyperlynks suppresses
		/// link regions.
		/// </summary>
		private THidePrintObjects GoogleTab;
		private bool ResultEmitter;
		/// <summary>
		/// Converts a cell-based anchor into a rectangle (PageEvery) and is passed to list-type
		/// control renderers.
		/// </summary>
		private Model5 WaitQueueSize;
		#endregion

		#region Constants
		internal const double ConstantType = 5.0;

		#endregion

		/// <summary>
		/// Only stores its arguments; nothing is drawn until SetSourceValue is called.
		/// </summary>
		internal GreenFunction(ExcelFile Magenta, SourceWithList TestValue, 
			Bundles HasWidget, double IsPublicAPI, THidePrintObjects TypeOfParsing, bool ByStreams, Model5 Invoked)
		{
			this.InXmlMode = Magenta;
			this.AutoMappers = TestValue;
			this.RcWork = HasWidget;
			this.Unauthorized = IsPublicAPI;
			this.GoogleTab = TypeOfParsing;
			this.ResultEmitter = ByStreams;
			this.WaitQueueSize = Invoked;
		}

		
		/// <summary>
		/// Normalises the angle to 0..360 and, for angles in [45,135) or [225,315), swaps width and
		/// height around the same centre, returning true. Example: X=0, Y=0, W=100, H=40 at 90
		/// degrees gives centre (50,20), then X=30, Y=-30, W=40, H=100. Any other angle leaves the
		/// rectangle untouched and returns false.
		/// </summary>
		private static bool GetBlobName(ref TUIRectangle OutputValues, double SimpleValue)
		{
			while (SimpleValue < 0) SimpleValue += 360;
			// The while loop has already made the angle non-negative, so -90 first becomes 270 and
			// is then swapped like 90.
			SimpleValue %= 360;

			if ((SimpleValue >= 45 && SimpleValue < 135) || (SimpleValue >= 225 && SimpleValue < 315))
			{
				double cx = OutputValues.X + OutputValues.Width / 2;
				double cy = OutputValues.Y + OutputValues.Height / 2;
				double hw = OutputValues.Width / 2;
				double hh = OutputValues.Height / 2;
				OutputValues.X = cx - hh;
				OutputValues.Y = cy - hw;

				double tw = OutputValues.Width;
				OutputValues.Width = OutputValues.Height;
				OutputValues.Height = tw;
				return true;
			}

			return false;
		}


		/// <summary>
		/// Computes a shape's unrotated rectangle from its anchor. Returns false, leaving the
		/// output Empty, when a cell anchor lies wholly outside the visible range; otherwise it
		/// applies the child anchor and then the rotation swap, and returns true.
		/// </summary>
		private bool PageEvery(TClientAnchor AreSame, TXlsCellRange MD5Checksum,
			TUIRectangle ImExplicit, double VersionFile, out TUIRectangle BlobStorage)
		{
			BlobStorage = TUIRectangle.Empty;
			TClientAnchor anchor = AreSame;

            if (anchor.ChartCoords)
            {
                // Chart-coordinate anchors use a 0..4000 scale over the area inset by 5 on each
                // side. Example: Left=0, Width=410, Col1=2000 gives 0 + 5 + 400*2000/4000 = 205.
                BlobStorage = TUIRectangle.FromLTRB(
					ImExplicit.Left + 5 + (ImExplicit.Width - 10) * anchor.Col1 / 4000 ,
                    ImExplicit.Top + 5 + (ImExplicit.Height - 10) * anchor.Row1 / 4000 , 
                    ImExplicit.Left + 5 + (ImExplicit.Width - 10) * anchor.Col2 / 4000 , 
                    ImExplicit.Top + 5 + (ImExplicit.Height - 10) * anchor.Row2 / 4000 );
            }
            else
            {
                // An anchor starting beyond the range's right or bottom edge, or ending before its
                // left or top edge, cannot overlap it and is skipped.
                if (anchor.Col1 > MD5Checksum.Right || anchor.Row1 > MD5Checksum.Bottom) return false;
                if (anchor.Col2 < MD5Checksum.Left || anchor.Row2 < MD5Checksum.Top) return false;

                BlobStorage = WaitQueueSize.MDCTest2(MD5Checksum, ImExplicit, anchor);
            }
			// The child anchor narrows the rectangle before the rotation swap, so the swap acts on
			// the final sub-rectangle.
			GetBodyBytes(AreSame, ref BlobStorage);

			GetBlobName(ref BlobStorage, VersionFile);
			return true;
		}

		/// <summary>
		/// When a child anchor exists, keeps only the fractional part of the rectangle given by
		/// Dx1..Dx2 and Dy1..Dy2. Example: Width 200 with Dx1=0.25 and Dx2=0.75 moves X right by 50
		/// and sets Width to 100. Without a child anchor the rectangle is unchanged.
		/// </summary>
		private static void GetBodyBytes(TClientAnchor Durable, ref TUIRectangle Cancelled)
		{
			if (Durable.ChildAnchor != null)
			{
				double dx1 = Durable.ChildAnchor.Dx1;
				double dy1 = Durable.ChildAnchor.Dy1;
				double dx2 = Durable.ChildAnchor.Dx2;
				double dy2 = Durable.ChildAnchor.Dy2;

				// Width and height are captured first, because X and Y are changed before the new
				// size is computed.
				double fhw = Cancelled.Width;
				double fhh = Cancelled.Height;

				Cancelled.X = Cancelled.Left + fhw * dx1;
				Cancelled.Y = Cancelled.Top + fhh * dy1;
				Cancelled.Width = fhw * (dx2 - dx1);
				Cancelled.Height = fhh * (dy2 - dy1);
			}
		}

		#region Render Functions

        /// <summary>
        /// Renders every shape in the list onto AutoMappers, and returns at once if images are
        /// hidden. Each shape gets a clipping pass, a shadow pass (two for the double-shadow
        /// types), and a final pass with optional links. Flushes forces shapes that are not marked
        /// for printing to be drawn, and it is passed down into chart and control rendering.
        /// </summary>
        public void SetSourceValue(IEmbeddedObjects RealmUrl, XshdRule MySyntaxErrors, 
			TXlsCellRange SomeOtherValue, TUIRectangle TestLogger,
			bool Flushes)
		{
			if ((GoogleTab & THidePrintObjects.Images) != 0) return;
			for (int i = 0; i < MySyntaxErrors.IsEndOfStream; i++)
			{
				TShapeProperties sp = MySyntaxErrors[i];
				int index = sp.MultiView;

				// Shapes without the print flag are drawn only when Flushes is set; invisible
				// shapes and cell comments are never drawn.
				if (!sp.Print && !Flushes) continue;
				if (!sp.Visible) continue;
				if (sp.ObjectType == TObjectType.Comment) continue;

                // Opens the per-shape group with a category (charts get their own) and the
                // alternate text; ConnectSslTo at the end of the loop body follows it.
                AutoMappers.AddFilter(GetCoupleKeys(sp.ObjectType), sp.GetAlternateText());
				bool Test3x1x2 = false;

				bool Test2x1x3 = false;
                try
                {
                    NullProcessor es = new NullProcessor(ResourceName.Checksum, 1);
                    // Clipping pass. Test3x1x2 is set inside the recursion the first time a
                    // clipping pass draws anything, and the finally below then calls ToTextRun to
                    // end what TestReIndex started.
                    GetMockRealm(RealmUrl, index, sp, SomeOtherValue, TestLogger, es, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref Test3x1x2, Flushes, false);

                    // The same processor object is reused for the shadow passes; GetMockRealm may
                    // change its Chain1, and that change carries into later passes and children.
                    es.Chain1 = ResourceName.TestEvents;
                    TBaseObjectRenderer arrowType = TBaseObjectRenderer.ScriptHost;
                    if (sp.ShapeOptions != null) arrowType = (TBaseObjectRenderer)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

                    // Double-shadow types draw the second shadow (Original = 2, using the second
                    // offsets) before the first.
                    if (arrowType == TBaseObjectRenderer.Postfix || arrowType == TBaseObjectRenderer.Scavenger)
                    {
                        es.Original = 2;
                        GetMockRealm(RealmUrl, index, sp, SomeOtherValue, TestLogger, es, TClippingStyle.None, TUIRectangle.Empty, false, ref Test2x1x3, Flushes, false);
                    }

                    es.Original = 1;
                    GetMockRealm(RealmUrl, index, sp, SomeOtherValue, TestLogger, es, TClippingStyle.None, TUIRectangle.Empty, false, ref Test2x1x3, Flushes, false);
                }
                finally
                {
                    if (Test3x1x2) AutoMappers.ToTextRun();
                }
				// Final pass: the processor kind switches to XamlCodeBehind, which makes
				// GetMockRealm draw the body, text and hyperlinks instead of shadows.
				bool drawLinks = (GoogleTab & THidePrintObjects.Hyperlynks) == 0;

                NullProcessor CNT = new NullProcessor(ResourceName.XamlCodeBehind, 1);

                GetMockRealm(RealmUrl, index, sp, SomeOtherValue, TestLogger, CNT, TClippingStyle.None, TUIRectangle.Empty, false, ref Test2x1x3, Flushes, drawLinks);
                AutoMappers.ConnectSslTo();
			}
		}


		/// <summary>
		/// Picks the group category passed to AddFilter: charts get one value and every other
		/// object type gets the other.
		/// </summary>
		private SystemSettings GetCoupleKeys(TObjectType ThisName)
		{
			switch (ThisName)
			{
				case TObjectType.Chart:
                    return SystemSettings.Authenticate;
				default:
					return SystemSettings.ServiceName;
			}
		}

		/// <summary>
		/// Gathers the geometry for one shape: the rectangle, the rotation angle, whether a
		/// rectangle was found (TestString), and whether rotation must be applied (MouseSelection).
		/// When the shape has no anchor, the rectangle stays empty and both flags stay false.
		/// </summary>
		private void FromHexString(TXlsCellRange ReadWriteProp, TUIRectangle ValueToCompare, TShapeProperties RoleName, TUIRectangle IsNonUserCode,
			bool PropInt, out TUIRectangle BrushWidth, 
			out double ListStore, out bool TestString, out bool MouseSelection)
		{

			MouseSelection = false;
			BrushWidth = new TUIRectangle();
			ListStore = 0;
			if (RoleName.ShapeOptions != null)
			{
				ListStore = RoleName.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				// The rotation option is read as 16.16 fixed point and negated when exactly one of
				// the two flips is set.
				if (RoleName.FlipH ^ RoleName.FlipV) ListStore *= -1.0;
			}

			TestString = false;
			if (RoleName.Anchor != null)
			{
				// Inside a group (PropInt true), the rectangle comes from the parent group's
				// rectangle narrowed by the child anchor, not from sheet cells.
				if (PropInt)	
				{
					TestString = true;
					BrushWidth = IsNonUserCode;

					GetBodyBytes(RoleName.Anchor, ref BrushWidth);
					GetBlobName(ref BrushWidth, ListStore);
				}
				else
				{
					TestString = PageEvery(RoleName.Anchor, ReadWriteProp, ValueToCompare, ListStore, out BrushWidth);
				}
			}

			// Rotation is needed only when there is a non-zero angle and a rectangle to turn
			// around.
			if (ListStore != 0)
			{
				if (TestString) MouseSelection = true;
			}
		}

		/// <summary>
		/// Passes the rectangle's centre and the negated angle to the target after FindNodes; every
		/// call is matched by CreateBindData in a finally in GetMockRealm.
		/// </summary>
		private void CloseInternal(TUIRectangle OffsetLayer, double PropertyList)
		{
			AutoMappers.FindNodes();
			AutoMappers.IsMemberMatch(
				( OffsetLayer.Left + OffsetLayer.Right) / 2, 
				( OffsetLayer.Top + OffsetLayer.Bottom)/ 2, -PropertyList);
		}

		/// <summary>
		/// Maps the four corners through the target's Test3x1 point mapping and returns their
		/// axis-aligned bounding box, so a rotated shape still gets a rectangle that covers it.
		/// </summary>
		private static TUIRectangle CreateThunk(TUIRectangle OptionalInt, SourceWithList Locale)
		{
			TPointF p1 = Locale.Test3x1(new TPointF(OptionalInt.Left,OptionalInt.Top));
			TPointF p2 = Locale.Test3x1(new TPointF(OptionalInt.Right,OptionalInt.Top));
			TPointF p3 = Locale.Test3x1(new TPointF(OptionalInt.Left,OptionalInt.Bottom));
			TPointF p4 = Locale.Test3x1(new TPointF(OptionalInt.Right,OptionalInt.Bottom));

			double l = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X); 
			double r = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X); 
			double t = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y); 
			double b = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y); 

			return TUIRectangle.FromLTRB(l, t, r, b);
		}

		/// <summary>
		/// Moves, and for one shadow type also scales, the rectangle to where a shadow is drawn.
		/// Callers reach it only when ShapeOptions is non-null, because it is read without a check.
		/// SizeOfToken 2 selects the second shadow of the double-shadow types.
		/// </summary>
		internal static void CreateMarker(double EditMode, TShapeProperties FillColor,
			ref TUIRectangle PurgingStorage, int SizeOfToken)
		{
			TBaseObjectRenderer arrowType = (TBaseObjectRenderer)FillColor.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
			// Offsets are divided by 12700 and multiplied by the scale, so the default 20*1270 =
			// 25400 becomes 2 at scale 1.
			int dx = (int)FillColor.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 20 * 1270); 
			int dy = (int)FillColor.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 20 * 1270);

			if (SizeOfToken == 2)
			{
				if (arrowType == TBaseObjectRenderer.Postfix || arrowType == TBaseObjectRenderer.Scavenger) 
				{
					// The second shadow defaults to the mirror of the first: with no second
					// offsets stored, it moves by -dx and -dy.
					dx = (int)FillColor.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -dx);
					dy = (int)FillColor.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -dy);
				}
			}

			switch (arrowType)
			{
				case TBaseObjectRenderer.AddedReturns:
				{
					double scalex = FillColor.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
					double scaley = FillColor.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);
					double shx = dx / 12700.0 * EditMode;
					double shy = dy / 12700.0 * EditMode;
	
					double oax = FillColor.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0);
					// Unless the origin is -0.5, the scaled shadow is pushed by the size it lost.
					// Example: Width 100 with scale 0.8 adds 20 to the X shift, then Width becomes
					// 80.
					if (oax != -0.5) shx += PurgingStorage.Width * (1 - scalex);
	
					double oay = FillColor.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0);
					if (oay != -0.5) shy += PurgingStorage.Height * (1 - scaley);
	
					PurgingStorage.X += shx;
					PurgingStorage.Y += shy;

					PurgingStorage.Width *= scalex;
					PurgingStorage.Height *= scaley;
					break;
				}

				default:
					PurgingStorage.X += dx / 12700.0 * EditMode;
					PurgingStorage.Y += dy / 12700.0 * EditMode;
					break;
			}
		}

		/// <summary>
		/// Draws one shape, and its group children through recursion, for the pass chosen by
		/// Slider. Geometry is computed only in the final pass or for shapes whose shadow option is
		/// on. LibraryVersion is shared by ref across the recursion so TestReIndex runs at most
		/// once per top-level shape. DefaultKey is the area used by chart-coordinate anchors, and
		/// Version1 with UseRegex is the parent group's rectangle.
		/// </summary>
		private void GetMockRealm(IEmbeddedObjects HttpGone, int Logging, TShapeProperties IfToken,
			TXlsCellRange TokenIssuer, TUIRectangle DefaultKey, 
			NullProcessor Slider, TClippingStyle NavigateToData, TUIRectangle Version1,
			bool UseRegex, ref bool LibraryVersion, bool IsUnique, bool HRefType)
		{
            TUIRectangle r = new TUIRectangle(0, 0, 0, 0);
			bool Test3x1 = false;
			double ListStore = 0;
			bool TestString = false;

			bool Test2x2x3 = true;

			// In shadow and clipping passes, shapes without the shadow option keep r empty and
			// Test3x1 false, so only their children are visited.
			if (Slider.Chain1 == ResourceName.XamlCodeBehind || (IfToken.ShapeOptions != null && IfToken.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
				FromHexString(TokenIssuer, DefaultKey, IfToken, Version1, UseRegex, out r, out ListStore, out Test3x1, out TestString);

			// Shadow and clipping passes: only an unclipped pass moves r to the shadow position.
			// When ChildQuery is true the processor is switched to Checksum; otherwise only an
			// unclipped pass draws anything.
			if (Test3x1 && Slider.Chain1 != ResourceName.XamlCodeBehind) 
			{
				if (NavigateToData == TClippingStyle.None) CreateMarker(Unauthorized, IfToken, ref r, Slider.Original);
				if (IfToken.ShapeOptions != null && ChildQuery(IfToken))
				{
					Slider.Chain1 = ResourceName.Checksum; 
				}
				else
				{
					Test2x2x3 = NavigateToData == TClippingStyle.None;
				}
			}
			

			// Rotation is set before the try, and the outer finally calls CreateBindData on the
			// same TestString condition.
			if (TestString) CloseInternal(r, ListStore);

			TUIRectangle RenderRect = r;
            try
            {

				if (Test3x1)
				{

				    if (Test2x2x3)
				    {
						// The first drawing done in a clipping pass starts the clip state;
						// SetSourceValue ends it with ToTextRun because the flag comes back set.
						if (!LibraryVersion && NavigateToData != TClippingStyle.None) 
						{
					        LibraryVersion = true;
							AutoMappers.TestReIndex();
						}

						// Shape types in the TextPlainText..TextCanDown range also get the
						// ConsoleTable rendering before their outline.
						if (IfToken.ShapeType >= TShapeType.TextPlainText && IfToken.ShapeType <= TShapeType.TextCanDown)
						{
							ConsoleTable gs = new ConsoleTable(AutoMappers, InXmlMode, IfToken, Slider, r, Unauthorized, NavigateToData);
							gs.AddTerminal();
						}


						// Shapes carrying JobStoreClass data (other than pictures and host
						// controls) use SharpenEffect, whose result becomes the text rectangle;
						// all others go through the per-type renderers.
						if (IfToken.ShapeType != TShapeType.PictureFrame 
							&& IfToken.ShapeType != TShapeType.HostControl 
							&& IfToken.JobStoreClass != null)
						{
							SharpenEffect flag1 = new SharpenEffect(AutoMappers, InXmlMode, IfToken, Slider, r, Unauthorized, NavigateToData);
							RenderRect = flag1.ProcessBundles();
						}
						else
						{
							ReadFlyweight(HttpGone, Logging, IfToken, Slider, NavigateToData, IsUnique, ref r, ref RenderRect);
						}

						// Link regions are added only in the final pass when links are enabled,
						// and only for non-empty link text that does not point into the current
						// workbook; the area is the mapped bounding box from CreateThunk.
						if (HRefType && Slider.Chain1 == ResourceName.XamlCodeBehind && IfToken.ShapeOptions != null)
						{
							THyperLink hl = (THyperLink)IfToken.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
							if (hl != null)
							{
								TUIRectangle rr = CreateThunk(r, AutoMappers);
								if (hl.LinkType != THyperLinkType.CurrentWorkbook)
								{
									if (hl.Text != null && hl.Text.Length > 0)
										AutoMappers.NodesRemoved(rr.X, rr.Y, rr.Width, rr.Height, hl.Text, hl.Hint);
								}
							}
						}
					}
				}

				// Children are 1-based. When there is more than one child and the first is
				// NotPrimitive, its rectangle becomes the parent frame for the rest; the loop
				// starts at 2, so Children(1) is never drawn as a shape.
				if (IfToken.ChildrenCount > 0)
				{
					TUIRectangle Extension3 = new TUIRectangle();
	
					bool Extension3Test3x1 = false;
					double Extension3ListStore = 0;
					bool Extension3MouseSelection = false;
	
					try
					{
						if (IfToken.ChildrenCount > 1 && IfToken.Children(1).ShapeType == TShapeType.NotPrimitive)
						{
							FromHexString(TokenIssuer, DefaultKey, IfToken.Children(1), Version1, UseRegex, out Extension3, out Extension3ListStore, out Extension3Test3x1, out Extension3MouseSelection);
							// A rotated group frame turns everything drawn by the children; the
							// inner finally undoes it after the loop.
							if (Extension3MouseSelection) CloseInternal(Extension3, Extension3ListStore);
							Version1 = Extension3;
							UseRegex = true;
						}
	
						for (int i = 2; i <= IfToken.ChildrenCount; i++)
						{
							TShapeProperties sp = IfToken.Children(i);
							GetMockRealm(HttpGone, Logging, sp, TokenIssuer, DefaultKey, Slider, NavigateToData, Version1, UseRegex, ref LibraryVersion, IsUnique, HRefType);
						}
					}
					finally
					{
						if (Extension3MouseSelection) AutoMappers.CreateBindData();
					}
				}

				// Text that rotates with the shape is drawn while the rotation is still in effect,
				// before the finally undoes it.
				if (Test3x1 && Slider.Chain1 == ResourceName.XamlCodeBehind && IfToken.RotateTextWithShape) Test2x1x2(IfToken, RenderRect);
			}
            finally
            {
				if (TestString) AutoMappers.CreateBindData();
            }

			// Text that does not rotate with the shape is drawn after the finally has undone the
			// rotation, but still inside the unrotated RenderRect.
			if (Test3x1 && Slider.Chain1 == ResourceName.XamlCodeBehind && !IfToken.RotateTextWithShape) Test2x1x2(IfToken, RenderRect);
		}

		/// <summary>
		/// Reads the same shadow option as the check in GetMockRealm, with 0 instead of 1 as the
		/// third argument.
		/// </summary>
		private bool ChildQuery(TShapeProperties IsAssembly)
		{
			return IsAssembly.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}

        /// <summary>
        /// Tries the common shapes in SetMaxScan first and falls back to TestPut for the rest;
        /// IsNumeric receives the text rectangle a renderer returns.
        /// </summary>
        private void ReadFlyweight(IEmbeddedObjects OutlineWidth, int Value1, TShapeProperties BaseStream,
			NullProcessor Counts, TClippingStyle CurrentPolicy, bool EndTimeOfDay, ref TUIRectangle LogOnText, ref TUIRectangle IsNumeric)
		{
            GrandChild ed = new GrandChild(AutoMappers, InXmlMode, BaseStream, Counts, LogOnText, Unauthorized, CurrentPolicy);

			if (SetMaxScan(OutlineWidth, ed, Value1, EndTimeOfDay, ref IsNumeric))
					return;

			TestPut(OutlineWidth, ed, Value1, EndTimeOfDay, ref IsNumeric);


		}

		/// <summary>
		/// Returns true when the shape type was handled here. Rectangle, FlowChartProcess, TextBox
		/// and PictureFrame leave IsOnce as it was, so their text uses the anchor rectangle. The
		/// flowchart variants pass 4320 where their geometric counterparts pass 5400 to the same
		/// method.
		/// </summary>
		private bool SetMaxScan(IEmbeddedObjects ViewData, GrandChild OutputCache, 
			int MaxRedirects, bool ItemsSource, ref TUIRectangle IsOnce)
		{
			switch (OutputCache.KeyValue)
			{
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					OutputCache.AutoFormatter();
					break;

				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					IsOnce = OutputCache.CheckIdle();
					break;

				case TShapeType.PictureFrame:
					OutputCache.PopulateStore(ViewData, MaxRedirects);
					break;

				case TShapeType.FlowChartConnector:
				case TShapeType.Ellipse:
					IsOnce = OutputCache.FindChain();
					break;

				case TShapeType.FlowChartExtract:
				case TShapeType.IsocelesTriangle:
					IsOnce = OutputCache.WriteAsJson();
					break;

				case TShapeType.RightTriangle:
					IsOnce = OutputCache.CacheMidpoints();
					break;

				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					IsOnce = OutputCache.TestRgb();
					break;

				case TShapeType.FlowChartDecision:
				case TShapeType.Diamond:
					IsOnce = OutputCache.UpdateClient();
					break;

				case TShapeType.FlowChartInputOutput:
					IsOnce = OutputCache.DoEvents(4320);
					break;

				case TShapeType.Parallelogram:
					IsOnce = OutputCache.DoEvents(5400);
					break;

				case TShapeType.FlowChartManualOperation:
					IsOnce = OutputCache.GetSomeList(4320, false);
					break;

				case TShapeType.Trapezoid:
					IsOnce = OutputCache.GetSomeList(5400, false);
					break;

				case TShapeType.Octagon:
					IsOnce = OutputCache.Update3D();
					break;

				case TShapeType.Hexagon:
					IsOnce = OutputCache.TestHint(5400);
					break;

				case TShapeType.FlowChartPreparation:
					IsOnce = OutputCache.TestHint(4320);
					break;

				case TShapeType.Pentagon:
					IsOnce = OutputCache.MakePhoneCall();
					break;

				case TShapeType.Plus:
					IsOnce = OutputCache.UnsafeError();
					break;

				case TShapeType.Can:
				case TShapeType.FlowChartMagneticDisk:
					IsOnce = OutputCache.HandleTake();
					break;

				case TShapeType.Cube:
					IsOnce = OutputCache.PostCommit();
					break;

				case TShapeType.Bevel:
					IsOnce = OutputCache.TestBlueInfo();
					break;

				case TShapeType.FoldedCorner:
					IsOnce = OutputCache.GetConstructor();
					break;

				case TShapeType.SmileyFace:
					IsOnce = OutputCache.Compose();
					break;

				case TShapeType.Donut:
					IsOnce = OutputCache.FillProperties();
					break;

				case TShapeType.NoSmoking:
					IsOnce = OutputCache.GetEndRegion();
					break;

				case TShapeType.Heart:
					IsOnce = OutputCache.IgnoreMethods();
					break;

				case TShapeType.LightningBolt:
					IsOnce = OutputCache.GetVariable();
					break;

				case TShapeType.Sun:
					IsOnce = OutputCache.RequestGC();
					break;

				case TShapeType.Arc:
					IsOnce = OutputCache.FlattenImage();
					break;

				case TShapeType.Moon:
					IsOnce = OutputCache.Arguments();
					break;

				case TShapeType.BracketPair:
					IsOnce = OutputCache.CheckIdle();
					break;

				case TShapeType.Plaque:
					IsOnce = OutputCache.ActiveBuffer1();
					break;

				default:
					// Types not listed here return false so that ReadFlyweight sends them to
					// TestPut.
					return false;
			}

			return true;
		}

        #endregion

		#region Other Drawings
		/// <summary>
		/// Handles the callouts, arrows, seals, stars, the remaining flowchart shapes and host
		/// controls; any type not listed falls back to TestInstances. Every branch assigns IsAddOn.
		/// </summary>
		private void TestPut(IEmbeddedObjects StartTag, GrandChild ObjectIdValue, int Global, 
			bool UniqueId, ref TUIRectangle IsAddOn)
        {
            switch (ObjectIdValue.KeyValue)
            {
                case TShapeType.WedgeRectCallout:
                    IsAddOn = ObjectIdValue.GetMemberMap(false);
                    return;
                case TShapeType.WedgeRRectCallout:
                    IsAddOn = ObjectIdValue.GetMemberMap(true);
                    return;
                case TShapeType.WedgeEllipseCallout:
                    IsAddOn = ObjectIdValue.FindChain();
                    return;
                case TShapeType.Arrow:
                    IsAddOn = ObjectIdValue.GetForeignKey(false);
                    return;
                case TShapeType.LeftArrow:
                    IsAddOn = ObjectIdValue.GetForeignKey(true);
                    return;
                case TShapeType.UpArrow:
                    IsAddOn = ObjectIdValue.GetMapping(true);
                    return;
                case TShapeType.DownArrow:
                    IsAddOn = ObjectIdValue.GetMapping(false);
                    return;
                case TShapeType.LeftRightArrow:
                    IsAddOn = ObjectIdValue.SetHotkey();
                    return;
                case TShapeType.UpDownArrow:
                    IsAddOn = ObjectIdValue.HandleSort();
                    return;
                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                    IsAddOn = ObjectIdValue.CreateDefault();
                    return;
                case TShapeType.NotchedRightArrow:
                    IsAddOn = ObjectIdValue.FindMaster();
                    return;
                case TShapeType.StripedRightArrow:
                    IsAddOn = ObjectIdValue.WriteUInt16();
                    return;
                case TShapeType.HomePlate:
                    IsAddOn = ObjectIdValue.DirectoryCopy();
                    return;
                case TShapeType.Chevron:
                    IsAddOn = ObjectIdValue.IndexOfKey();
                    return;
                case TShapeType.Seal4:
                    IsAddOn = ObjectIdValue.LastSearch1(1, 8000);
                    return;
                case TShapeType.Seal8:
                    IsAddOn = ObjectIdValue.LastSearch1(2, 2800);
                    return;
                case TShapeType.Seal16:
                    IsAddOn = ObjectIdValue.LastSearch1(4, 2800);
                    return;
                case TShapeType.Seal24:
                    IsAddOn = ObjectIdValue.LastSearch1(6, 2800);
                    return;
                case TShapeType.Seal32:
                    IsAddOn = ObjectIdValue.LastSearch1(8, 2800);
                    return;
                case TShapeType.Star:
                    IsAddOn = ObjectIdValue.GenerateInc();
                    return;
                case TShapeType.IrregularSeal1:
                    IsAddOn = ObjectIdValue.TestTryParse();
                    return;
                case TShapeType.IrregularSeal2:
                    IsAddOn = ObjectIdValue.PostProcess();
                    return;
                case TShapeType.FlowChartTerminator:
                    IsAddOn = ObjectIdValue.GetDataForSlot();
                    return;
                case TShapeType.FlowChartManualInput:
                    IsAddOn = ObjectIdValue.SelectTrigger();
                    return;
                case TShapeType.FlowChartPunchedCard:
                    IsAddOn = ObjectIdValue.SerializeId();
                    return;
                case TShapeType.FlowChartSummingJunction:
                    IsAddOn = ObjectIdValue.InitRequest();
                    return;
                case TShapeType.FlowChartOr:
                    IsAddOn = ObjectIdValue.FormatRange();
                    return;
                case TShapeType.FlowChartCollate:
                    IsAddOn = ObjectIdValue.GetInterfaces();
                    return;
                case TShapeType.FlowChartSort:
                    IsAddOn = ObjectIdValue.SetDefinition();
                    return;
                case TShapeType.FlowChartMerge:
                    IsAddOn = ObjectIdValue.AllChars1();
                    return;
                case TShapeType.FlowChartOnlineStorage:
                    IsAddOn = ObjectIdValue.ExpandPath();
                    return;
                case TShapeType.FlowChartDelay:
                    IsAddOn = ObjectIdValue.TraceEvent();
                    return;
                case TShapeType.FlowChartOffpageConnector:
                    IsAddOn = ObjectIdValue.WriteText();
                    return;
                case TShapeType.FlowChartDisplay:
                    IsAddOn = ObjectIdValue.CreateForIL();
                    return;
                case TShapeType.FlowChartPredefinedProcess:
                    IsAddOn = ObjectIdValue.SelectItem();
                    return;
                case TShapeType.FlowChartInternalStorage:
                    IsAddOn = ObjectIdValue.GetDataFields();
                    return;
                // Host controls are split again by object type; charts and form controls are drawn
                // there.
                case TShapeType.HostControl: 
					IsAddOn = OnScopeChanged(StartTag, ObjectIdValue, Global, RcWork, UniqueId);
					return;
                default:
                    IsAddOn = ObjectIdValue.TestInstances();
                    return;
            }
		}

        /// <summary>
        /// Draws a host control by its object type and returns its text rectangle. Most types first
        /// call PopulateStore, the group box does not, and charts are drawn through SendLocation,
        /// which recurses into SetSourceValue.
        /// </summary>
        private TUIRectangle OnScopeChanged(IEmbeddedObjects HasError, GrandChild MatchCase,
			int Warnings, Bundles RequestBody, bool HasImage)
        {
            switch (MatchCase.CompilePathVar.ObjectType)
            {
                // A chart returns NoSpecInt, the same rectangle given to SendLocation as the area
                // for its objects.
                case TObjectType.Chart:
					SendLocation(new Service2(MatchCase), Warnings, RequestBody, HasImage);
                    return MatchCase.NoSpecInt;
                case TObjectType.CheckBox:
                    MatchCase.PopulateStore(HasError, Warnings);
                    return MatchCase.InitSocket(Warnings);
                case TObjectType.OptionButton:
                    MatchCase.PopulateStore(HasError, Warnings);
                    return MatchCase.DependsOnMsSql(Warnings);
                case TObjectType.GroupBox:
                    return MatchCase.ScalePoint(Warnings);
                case TObjectType.Button:
                    MatchCase.PopulateStore(HasError, Warnings);
                    return MatchCase.ChangeItemKey();
                case TObjectType.ComboBox:
                    MatchCase.PopulateStore(HasError, Warnings);
                    return MatchCase.AddSegment(Warnings, RcWork, ResultEmitter, WaitQueueSize);
                case TObjectType.ListBox:
                    MatchCase.PopulateStore(HasError, Warnings);
                    return MatchCase.IsMatch(Warnings, RcWork, ResultEmitter, WaitQueueSize);
                case TObjectType.Spinner:
                    MatchCase.PopulateStore(HasError, Warnings);
                    return MatchCase.CreateRule(Warnings, RcWork, ResultEmitter, WaitQueueSize);
                case TObjectType.ScrollBar:
                    MatchCase.PopulateStore(HasError, Warnings);
                    return MatchCase.TestNames(Warnings, RcWork, ResultEmitter, WaitQueueSize);
                default:
                    MatchCase.PopulateStore(HasError, Warnings);
                    return MatchCase.NoSpecInt;
            }
        }
        #endregion



        #region Charts
        /// <summary>
        /// Draws an embedded chart, then the chart's own drawing objects on top of it. Nothing is
        /// drawn when the chart cannot be found or has no series.
        /// </summary>
        public void SendLocation(Service2 KeyNonceStore, int XmlEncode, Bundles Surrounding, bool QueryOperators)
		{
			ExcelChart ch = KeyNonceStore.HTBOTTOM.GetChart(XmlEncode, KeyNonceStore.CompilePathVar.ObjectPathAbsolute);
			if (ch == null || ch.SeriesCount == 0) return;

			KeyNonceStore.PutLCID(ch, Surrounding);

            XshdRule Extension3 = new XshdRule();
            // Objects are 1-based; MultiView keeps each one's index for the renderers.
            for (int i = 1; i <= ch.ObjectCount; i++)
            {
                TShapeProperties sp = ch.GetObjectProperties(i, true);
                sp.MultiView = i;
                Extension3.ResolveLValue(sp);
            }

            // The 1x1 range is never used here because chart objects carry chart-coordinate
            // anchors, which map onto NoSpecInt through the 0..4000 scale in PageEvery.
            if (Extension3.IsEndOfStream > 0)
                SetSourceValue(ch, Extension3, new TXlsCellRange(1, 1, 1, 1), KeyNonceStore.NoSpecInt, QueryOperators);
        }

        #endregion

		#region Match
		/// <summary>
		/// Lays out and draws a shape's text inside InitCount minus the text margins. An empty or
		/// null text draws nothing. TestReIndex is ended by ToTextRun in the finally even if layout
		/// throws.
		/// </summary>
		internal void Test2x1x2(TShapeProperties IfMatch, TUIRectangle InitCount)
		{
			if (IfMatch.Text == null || IfMatch.Text.Length == 0) return;

			AutoMappers.TestReIndex();
			try
			{
				// Margins are divided by 12700, so the defaults 91440 and 45720 become 7.2 and
				// 3.6.
				double left = IfMatch.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700d;
				double right = IfMatch.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700d;
				double top = IfMatch.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700d;
				double bottom = IfMatch.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700d;

				// Fit-to-shape text uses fixed margins of 1.44 left and 1.8 top and none on the
				// other sides.
				if (IfMatch.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					left = 0.5 * 2.88;
					right = 0;
					top = 0.5 * 3.6;
					bottom = 0;
				}

				TUIRectangle Index = new TUIRectangle(InitCount.Left + left, InitCount.Top + top, InitCount.Width - left - right, InitCount.Height - top - bottom);

				bool wrap = true;

				THFlxAlignment ha = THFlxAlignment.left;
				TVFlxAlignment va = TVFlxAlignment.top;
				ModelDto2 li = ModelDto2.MinHistory;
				UpdateQuery yMode = UpdateQuery.Statement;

				// Bits 4-6 choose the vertical position and bits 1-3 the horizontal. Example:
				// TextFlags 0x32 gives (0x30 >> 4) = 3, bottom, and (0x02 >> 1) = 1, which keeps
				// the left default.
				int anchor = (IfMatch.TextFlags & 0x70) >> 4;
				switch (anchor)
				{
					case 2:
						yMode = UpdateQuery.GetOrPost;
						va = TVFlxAlignment.center;
						break;
					case 3:
						yMode = UpdateQuery.GotoStatements;
						va = TVFlxAlignment.bottom;
						break;
					case 4:
						yMode = UpdateQuery.Statement;
						va = TVFlxAlignment.justify;
						break;
				}
			
				int wrapTexts = (IfMatch.TextFlags & 0x0E) >> 1;

				switch (wrapTexts)
				{
					case 2:
						li = ModelDto2.DisableCaches;
						ha = THFlxAlignment.center;
						break;
					case 3:
						li = ModelDto2.SspiHandle;
						ha= THFlxAlignment.right;
						break;
					case 4:
						li = ModelDto2.MinHistory;
						ha= THFlxAlignment.justify;
						break;
				}
			
				double rotation = 0;

				bool useV2 = false;
				// Value 1 selects the other layout mode through useV2, 2 and 3 turn the text by 90
				// and -90, and any other value leaves it unrotated.
				switch (IfMatch.TextRotation)
				{
					case 1:
						useV2 = true;
						break;
					case 2:
						rotation = 90;
						break;
					case 3:
						rotation = -90;
						break;
				}


				TUIColor cAAName = Colors.Black;

				TFlxFont ded = new TFlxFont();
				ded.Name = "Arial";
				ded.Size20 = 200;

				// Only a Minor or Major theme font replaces the Arial default and the black color;
				// None keeps both defaults.
				if (IfMatch.ShapeThemeFont != null)
				{
					TThemeFontScheme scheme = InXmlMode.GetThemeNoClone().Elements.FontScheme;
					TThemeFont fn = null;
					switch (IfMatch.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							fn = null;
							break;
						case TFontScheme.Minor:
							fn = scheme.MinorFont;
							break;
						case TFontScheme.Major:
							fn = scheme.MajorFont;
							break;
					}
					if (fn != null)
					{
						ded.Name = fn.Latin.TypefaceName(InXmlMode);
						cAAName = IfMatch.ShapeThemeFont.ThemeColor.ToColor(InXmlMode);
					}
				}
				Manifest suffixApi = new Manifest(TFlxFontStyles.None);

				AutoMappers.AddFilter(SystemSettings.FdPrivate, null);
				// Text is laid out with wrapping on and tabs expanded by Example2, inside the
				// group opened by the AddFilter call above.
				Procedure.IsBaseMethod(InXmlMode, AutoMappers, RcWork, Unauthorized, ResultEmitter, WaitQueueSize, -1, -1,
					ref Index, ref InitCount, null,
					true, false, 0, wrap, false, ha, va, rotation, useV2,
					ded, ref cAAName, ref suffixApi, ref li, yMode, 0,
					Example2(IfMatch.TextAsRichString(InXmlMode)), false,
					true, 0,null, TFlxReadingOrder.Context, false);

				AutoMappers.ConnectSslTo();
			}
			finally
			{
				AutoMappers.ToTextRun();
			}
		}
		/// <summary>
		/// Replaces each tab with eight spaces before layout.
		/// </summary>
		internal static TRichString Example2(TRichString InitialCatalog)
		{
			return InitialCatalog.Replace("\t", "        ");
		}
		#endregion

		#region Create Chart / Shape Picture
        /// <summary>
        /// Renders one shape into a new bitmap and returns it, giving through the out values where
        /// to place it, its extent in points and its size in pixels. Returns null for comments,
        /// shapes without NestedAnchor, and anchors with a negative or zero size. When CurrentBlock
        /// is false it also returns null, but only after the out values are filled, so a caller can
        /// get the geometry without drawing.
        /// </summary>
        public static TUIImage AddReader(ExcelFile BoundType, 
			double ADouble, TUISmoothingMode TimeDelta, bool Endpoint, 
			TUIInterpolationMode ConnectionName, int Projections, TShapeProperties TheCookie, bool CurrentBlock, 
			TUIColor Selector, double Durable, out TPointF ExplainEndKey, out TUIRectangle IsVirtual, out TUISize TokenNotFound)
		{
			ExplainEndKey = TPointF.Empty;
			IsVirtual = TUIRectangle.Empty;
			TokenNotFound = TUISize.Empty;
			if (TheCookie.ObjectType == TObjectType.Comment) return null;

			TClientAnchor anchor = TheCookie.NestedAnchor;
			if (anchor == null) return null;

                
			XshdRule render = new XshdRule();
			TheCookie.MultiView = Projections;
			render.ResolveLValue(TheCookie);

			double w2, h2;
			int wi, hi;
			double xx, yy;
			TUIRectangle rr;
			if (!Test2x2x2(BoundType, ADouble, Durable, TheCookie, ref ExplainEndKey, ref IsVirtual, ref TokenNotFound, anchor, out w2, out h2, out rr, out wi, out hi,
				out xx, out yy)) 
					return null;

            if (!CurrentBlock) return null;

            // The bitmap is wi by hi pixels at ADouble resolution. The target's TestNotEmpty is
            // closed by TextBoxLoaded in the finally, and a fresh instance with no hide flags
            // draws the shape even if it is not marked for printing.
            using (Thoroughfare Item = Thoroughfare.YahooFinance(ADouble, TimeDelta, Endpoint, ConnectionName, Selector, wi, hi))
            {
					using (Bundles rw = new Bundles())
					{
						SourceWithList er = Item.UseNancy();
						er.TestNotEmpty();
						try
						{
                            EventC ear = new EventC(new TUIRectangle(xx, yy, w2, h2), Durable);
                            GreenFunction Critical = new GreenFunction(BoundType, er, rw, Durable, THidePrintObjects.None, false, ear);
                            Critical.SetSourceValue(BoundType, render, TXlsCellRange.FullRange(), rr, true);
						}
                        finally
                        {
							er.TextBoxLoaded();
						}
					}
                    return Item.GetIndexName();
            }
        }

		/// <summary>
		/// Works out the sizes for a single-shape export from the anchor size in points, the
		/// rotation and the shadows. Outputs: the unscaled width and height, the padded bounds,
		/// pixel counts, and the shift that moves the bounds to the origin. Returns false when the
		/// anchor size is negative or both dimensions are zero.
		/// </summary>
		private static bool Test2x2x2(ExcelFile DocComment, double OnFirstWrite, double Value5, TShapeProperties CompareTo, 
			ref TPointF ErrorStream, ref TUIRectangle MinimumItems, ref TUISize BeginRegex, TClientAnchor IndentChar,
			out double TheGuid2, out double DefaultOffset, out TUIRectangle TotalBytesSent, out int AliasToken, out int HandlerFactory, out double FixedToken, out double UrlReferrer)
		{
			TotalBytesSent = TUIRectangle.Empty;
			AliasToken = 0;
			HandlerFactory = 0;
			FixedToken = 0;
			UrlReferrer = 0;

                double r = 0;
                if (CompareTo.ShapeOptions != null)
                {
                    r = CompareTo.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                    if (CompareTo.FlipH ^ CompareTo.FlipV) r = -r;
                }
                TheGuid2 = 0;
                DefaultOffset = 0;

                IndentChar.CalcImageCoordsInPoints(ref DefaultOffset, ref TheGuid2, DocComment);
				if (TheGuid2 < 0 || DefaultOffset < 0) return false;
                if (TheGuid2 == 0 && DefaultOffset == 0) return false;

				// The drawing area is the anchor size times the scale, placed at the origin.
				MinimumItems = new TUIRectangle(0, 0, TheGuid2 * Value5, DefaultOffset * Value5);

				bool Extension5 = GetBlobName(ref MinimumItems, r);

				TotalBytesSent = OnReconnecting(MinimumItems.Height, MinimumItems.Width, CompareTo, r);
				// Pixel counts round up and add one spare pixel. Example: 100 points at 96 per
				// inch is 133.33, which gives 134 + 1 = 135; the next line turns that back into
				// 135*72/96 = 101.25 points.
				AliasToken = (int)(Math.Ceiling(TotalBytesSent.Width * OnFirstWrite / 72) + 1);
				HandlerFactory = (int)(Math.Ceiling(TotalBytesSent.Height * OnFirstWrite / 72) + 1);
	
				MinimumItems = new TUIRectangle(TotalBytesSent.Left, TotalBytesSent.Top, AliasToken * 72 / OnFirstWrite, HandlerFactory * 72 / OnFirstWrite);

				// The shift moves the bounds' top-left to the origin; when width and height were
				// swapped, half the difference between height and width also re-centres the turned
				// shape.
				FixedToken = Extension5 ? (DefaultOffset - TheGuid2) / 2 - TotalBytesSent.X : -TotalBytesSent.X;
				UrlReferrer = Extension5 ? -(DefaultOffset - TheGuid2) / 2 - TotalBytesSent.Y : -TotalBytesSent.Y;
	
				// The placement point is the anchor's top-left corner in points, moved by the same
				// shift, so the padded image lines up with the shape on the sheet.
				ErrorStream = new TPointF(IndentChar.Dx1Points(DocComment) - FixedToken, IndentChar.Dy1Points(DocComment) - UrlReferrer);
				BeginRegex = new TUISize(AliasToken, HandlerFactory);
			return true;
		}

		/// <summary>
		/// Builds a rectangle at the origin from the width (OriginalItems) and height (MaxLines)
		/// and grows it to cover the rotated shape and its shadows.
		/// </summary>
		private static TUIRectangle OnReconnecting(double MaxLines, double OriginalItems, TShapeProperties IsExpando, double HttpSession)
        {
            TUIRectangle ProxyType = new TUIRectangle(0, 0, OriginalItems, MaxLines);

            TUIRectangle tr = ProxyType;
            CreateJson(IsExpando, ProxyType, ref tr, HttpSession);
			return tr;
		}

		/// <summary>
		/// Turns the bounds by the angle, then, for shapes with the shadow option, unions in one or
		/// two shadow rectangles. Each shadow is offset at scale 1, normalised by MakePositive and
		/// turned the same way.
		/// </summary>
		private static void CreateJson(TShapeProperties Secondaries, 
			TUIRectangle OtherId, ref TUIRectangle IsUnknownBang, double SourceValue)
		{
			FormatLines(Secondaries, IsUnknownBang, ref IsUnknownBang, SourceValue);

			if (Secondaries.ShapeOptions != null && Secondaries.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
			{
				int c = 1;

				TBaseObjectRenderer arrowType = TBaseObjectRenderer.ScriptHost;
				if (Secondaries.ShapeOptions != null) arrowType = (TBaseObjectRenderer)Secondaries.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
				if (arrowType == TBaseObjectRenderer.Postfix || arrowType == TBaseObjectRenderer.Scavenger) c = 2;

				for (int i = 1; i <= c; i++)
				{
					TUIRectangle r = OtherId;
					CreateMarker(1, Secondaries, ref r, i);
					r.MakePositive();

					FormatLines(Secondaries, r, ref r, SourceValue);

					IsUnknownBang = TUIRectangle.Union(r, IsUnknownBang);
				}
			}
		}

		/// <summary>
		/// Rotates only the X of a point around a centre, using sine and cosine in a Y-up frame: X
		/// = cx + dx*cos - (cy - y)*sin.
		/// </summary>
		private static void FindMethod(TPointF DBProvider, double RunCommandFunc, double SmtpUserName, ref TPointF Template)
		{
			Template.X = DBProvider.X + (Template.X - DBProvider.X) * SmtpUserName - (DBProvider.Y - Template.Y) * RunCommandFunc;
		}
		/// <summary>
		/// Rotates only the Y of a point around a centre, using the same Y-up convention as
		/// FindMethod: Y = cy - (dx*sin + (cy - y)*cos).
		/// </summary>
		private static void SetValue(TPointF IndexSize, double WMajority, double FieldOfView, ref TPointF NSDiag)
		{
			NSDiag.Y = IndexSize.Y - ((NSDiag.X - IndexSize.X) * WMajority + (IndexSize.Y - NSDiag.Y) * FieldOfView);
		}

		/// <summary>
		/// Replaces AccountKey with the bounding box of itself turned by HasInput around
		/// TargetType's centre; a zero angle leaves it unchanged. Only one coordinate of each
		/// corner is turned, because c1 and c2 set the X extent and c3 and c4 set the Y extent.
		/// </summary>
		private static void FormatLines(TShapeProperties Delete, TUIRectangle TargetType, ref TUIRectangle AccountKey, double HasInput)
		{
			if (HasInput == 0) return;

			double ff = -HasInput;
			while (ff < 0) ff += 360;
			ff %= 360;

			// The angle decides which opposite corners reach the extreme X and Y, so the pairs are
			// swapped outside these ranges. Example: 90 degrees on (0,0,100,40) gives ff = 270,
			// not linear; the result is L=30, T=-30, R=70, B=70, the same 40 by 100 box that
			// GetBlobName produces.
			bool linear = ((ff >= 0) && (ff < 90)) || ((ff > 180) && (ff < 270));

			TPointF c1 = new TPointF(AccountKey.Right, AccountKey.Bottom) ;
			TPointF c2 = new TPointF(AccountKey.Left, AccountKey.Top) ;
			TPointF c3 = new TPointF(AccountKey.Right, AccountKey.Top) ;
			TPointF c4 = new TPointF(AccountKey.Left, AccountKey.Bottom) ;

			if (!linear)
			{
				TPointF t1;
				t1 = c1;
				c1 = c3;
				c3 = t1;
			
				t1 = c2;
				c2 = c4;
				c4 = t1;
			}

			TPointF aa = new TPointF((TargetType.Left +TargetType.Right) / 2, (TargetType.Top + TargetType.Bottom) / 2);
			double fff = ff * Math.PI / 180;
			double WMajority = Math.Cos(fff);
			double FieldOfView = Math.Sin(fff);

			FindMethod(aa, FieldOfView, WMajority, ref c1);
			FindMethod(aa, FieldOfView, WMajority, ref c2);
			SetValue(aa, FieldOfView, WMajority, ref c3);
			SetValue(aa, FieldOfView, WMajority, ref c4);

			AccountKey = TUIRectangle.FromLTRB(Math.Min(c1.X, c2.X), Math.Min(c3.Y, c4.Y), Math.Max(c1.X, c2.X), Math.Max(c3.Y, c4.Y));
		}

		/// <summary>
		/// Writes one shape as an SVG document, either to RParToken or, when that is null, into a
		/// string that is returned. The geometry comes from Test2x2x2 at a fixed 90 per inch, with
		/// the same null returns as AddReader. The SVG size is the unscaled width and height in
		/// points.
		/// </summary>
		internal static string InactiveIf(System.IO.Stream RParToken, ExcelFile Definition, int UrlCategory, TShapeProperties LastCheckpoint, TUIColor SpriteImage, double IsByRef, TSVGExportType ThrowException, string MainRuleSet, string OnlyFor, string LastAccessDate, IEnumerable<TSVGAttribute> IDontWork, System.Text.Encoding Postcode, out TPointF RawString, out TUIRectangle NormalMode)
		{
			RawString = TPointF.Empty;
			NormalMode = TUIRectangle.Empty;

			TUISize ContextMethod = TUISize.Empty;
			if (LastCheckpoint.ObjectType == TObjectType.Comment) return null;

			TClientAnchor anchor = LastCheckpoint.NestedAnchor;
			if (anchor == null) return null;

			XshdRule render = new XshdRule();
			LastCheckpoint.MultiView = UrlCategory;
			render.ResolveLValue(LastCheckpoint);

			double w2, h2;
			int wi, hi;
			double xx, yy;
			TUIRectangle rr;
			if (!Test2x2x2(Definition, 90, IsByRef, LastCheckpoint, ref RawString, ref NormalMode, ref ContextMethod, anchor, out w2, out h2, out rr, out wi, out hi,
				out xx, out yy))
                return null;

                
			StringBuilder sb = new StringBuilder();
			System.Xml.XmlWriterSettings xs = new System.Xml.XmlWriterSettings();
			if (Postcode != null) xs.Encoding = Postcode;
			// The writer's own declaration is turned off and, for the All type, replaced below by
			// one that also carries standalone="no" and the encoding's web name, with utf-8 when
			// none is given.
			xs.OmitXmlDeclaration = ThrowException != TSVGExportType.All;
			// With a stream the writer goes there and the StringBuilder stays unused; without one
			// the document is built in the StringBuilder.
			System.Xml.XmlWriter xw = RParToken == null ? System.Xml.XmlWriter.Create(sb, xs): System.Xml.XmlWriter.Create(RParToken, xs);
			try
			{
				using (Bundles rw = new Bundles())
				{
					if (ThrowException == TSVGExportType.All)
					{
						string enc = Postcode == null ? "utf-8": Postcode.WebName;
						xw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + enc + "\" standalone = \"no\"");
					}

					Declarator svg = new Declarator(xw, MainRuleSet, false);
					svg.CreateAndMap(OnlyFor, LastAccessDate, new TUISize(w2, h2), IDontWork);

					// As in AddReader, TestNotEmpty on the SVG target is closed by TextBoxLoaded
					// even if drawing throws, before the document is ended.
					svg.TestNotEmpty();
					try
					{
                        EventC Extension3 = new EventC(new TUIRectangle(xx, yy, w2, h2), IsByRef);
                        GreenFunction Critical = new GreenFunction(Definition, svg, rw, IsByRef, THidePrintObjects.None, false, Extension3);
                        Critical.SetSourceValue(Definition, render, TXlsCellRange.FullRange(), rr, true);
					}
					finally
					{
						svg.TextBoxLoaded();
					}
					xw.WriteEndDocument();
				}
			}
			finally
			{
				// Close runs in the finally so the writer flushes and is released whether or not
				// drawing succeeded.
				xw.Close();
			}

			return sb.ToString();
		}

		#endregion
	}
}
