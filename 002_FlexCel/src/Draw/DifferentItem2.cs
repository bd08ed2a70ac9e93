/*
 * Turns the base class's drawing calls into Windows XAML shapes and text blocks, adding each one
 * as a child of a current target Canvas. Each rotation or scale call nests a new child Canvas that
 * carries a RenderTransform and makes it current. TrimGenId saves the current canvas on a stack
 * and TestGet pops it back, so callers bracket transform calls with that pair to undo them.
 * Coordinates first pass through GridFileInfo helpers, and a true result from those helpers
 * usually skips the drawing. Text, filled or outlined rectangles and Bezier paths are built inside
 * WithType.Run delegates, while polylines and lines are added directly.
 */
#region Using directives
using System;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using FlexCel.Core;
using System.Collections.Generic;
#endregion




namespace FlexCel.Draw
	{


		/// <summary>
		/// Every element this class creates is added to CurrentCanvas, so its value at call time
		/// decides which nested transforms apply to the element.
		/// </summary>
		internal class DifferentItem2 : RootDialog
		{
			/// <summary>
			/// Receives new elements; starts as the constructor's canvas, is replaced by each
			/// transform call and is restored by TestGet.
			/// </summary>
			private Canvas CurrentCanvas;
			/// <summary>
			/// Set to Empty in the constructor and not changed anywhere in this class; FriendlyDate
			/// returns it.
			/// </summary>
			private TUIRectangle CanvasBounds;
			/// <summary>
			/// Holds canvases saved by TrimGenId; TestGet pops from it, and Stack&lt;T&gt;.Pop
			/// throws InvalidOperationException when the stack is empty.
			/// </summary>
			private Stack<Canvas> CanvasStack;
			/// <summary>
			/// Count of FindNext calls minus GetViewSource calls; it starts at 0.
			/// </summary>
			private int NestLevel;



			internal DifferentItem2(Canvas TargetCanvas)
			{
				CurrentCanvas = TargetCanvas;

				CanvasBounds = TUIRectangle.Empty;
				CanvasStack = new Stack<Canvas>();
			}



			public override bool ColumnNumber
			{
				get
				{
					return false;
				}
			}



			/// <summary>
			/// Only the call that raises the level from 0 to 1 reaches the base: with three nested
			/// calls the level goes 1, 2, 3 and the base runs once.
			/// </summary>
			public override void FindNext()
			{
				NestLevel++;
				if (NestLevel > 1) return;
				base.FindNext ();
			}



			/// <summary>
			/// Mirrors FindNext: after three nested FindNext calls, three calls here take the level
			/// to 2, 1, 0, and only the last one runs the base. An extra unmatched call drops the
			/// level to -1 and still runs the base.
			/// </summary>
			public override void GetViewSource()
			{
				NestLevel--;
				if (NestLevel > 0) return;
				base.GetViewSource();
			}


			#region	Identity
			public override TUIRectangle FriendlyDate
			{
				get 
				{
					return CanvasBounds;
				}

			}
			#endregion

			#region Transforms
			/// <summary>
			/// If TestMapRegex returns true, no canvas is nested and CurrentCanvas stays the same,
			/// so a later TestGet still restores what TrimGenId saved. The angle is negated, so a
			/// RotationAngle of 30 becomes a RotateTransform Angle of -30 around the mapped center.
			/// </summary>
			public override void WaitForTimer(double CenterX, double CenterY, double RotationAngle)
			{
				if (GridFileInfo.TestMapRegex(ref CenterX, ref CenterY)) return;

				Canvas NewCanvas = new  Canvas();
				CurrentCanvas.Children.Add(NewCanvas); 
				
				NewCanvas.RenderTransform = new RotateTransform { Angle = -RotationAngle, CenterX = CenterX, CenterY = CenterY };
				this.CurrentCanvas = NewCanvas;
			}

			/// <summary>
			/// No center is set, so the scale is relative to the new canvas's origin, and unlike
			/// the rotation these values are not passed through GridFileInfo.
			/// </summary>
			public override void IsInline(double XScale, double YScale)
			{
				Canvas NewCanvas = new  Canvas();
				CurrentCanvas.Children.Add(NewCanvas); 
				
				NewCanvas.RenderTransform = new ScaleTransform { ScaleX = XScale, ScaleY = YScale };
				this.CurrentCanvas = NewCanvas;
			}

			/// <summary>
			/// Scales around the given center, which is used as passed without any GridFileInfo
			/// mapping.
			/// </summary>
			public override void FileUpdated(double CenterX, double CenterY, double ScaleX, double ScaleY)
			{
				Canvas NewCanvas = new  Canvas();
				CurrentCanvas.Children.Add(NewCanvas);
				
				NewCanvas.RenderTransform = new ScaleTransform { ScaleX = ScaleX, ScaleY = ScaleY, CenterX = CenterX, CenterY = CenterY };
				this.CurrentCanvas = NewCanvas;
			}

			/// <summary>
			/// Returns the point after InsertClient has adjusted it through the ref parameter.
			/// </summary>
			public override TPointF WriteLine([EndpointToken] TPointF APoint)
			{
				GridFileInfo.InsertClient(ref APoint);	

				return APoint;
			}

            /// <summary>
            /// Returns null rather than an array, so callers must handle a null result.
            /// </summary>
            public override double[] ScriptName()
            {
                return null;
            }
			/// <summary>
			/// Pairs with TestGet: restoring the saved canvas drops any transform canvases nested
			/// since then as targets, while elements already added to them stay in place.
			/// </summary>
			public override void TrimGenId()
			{
				CanvasStack.Push(CurrentCanvas);		
			}

			public override void TestGet()
			{
				CurrentCanvas = CanvasStack.Pop();
			}
			#endregion

			#region ToPage
            /// <summary>
            /// Same as Parens with no pen, so only the brush decides whether text is drawn.
            /// </summary>
            public override void ToType(ContinueOrigin Text, TUIFont Font, TUITextDecoration Decoration, TUIBrush Brush, ref double X, double Y, bool AdvanceX, double TextWidth, RestClient Context)
			{				
				Parens(Text, Font, Decoration, null, Brush, ref X, Y, AdvanceX, TextWidth, Context);
			}

			/// <summary>
			/// X is moved by GetTextStartX before the brush check, so a null brush still advances
			/// the pen position without drawing anything.
			/// </summary>
			public override void Parens(ContinueOrigin Text, TUIFont Font, TUITextDecoration Decoration, TUIPen Pen, TUIBrush Brush, ref double X, double Y, bool AdvanceX, double TextWidth, RestClient Context)
			{
				if (GridFileInfo.TestMapRegex(ref X, ref Y)) return;


				// Line breaks become '\0' for the plain-text path; the underlined path further
				// down uses the original value instead.
				string Local_TextString = Text.FnDo12.Value.Replace('\n', '\0');

				TFlxReadingOrder Local_ReadingOrder = Text.NameContains();

				// Returns the left edge for the TextBlock, and when AdvanceX is set it also moves
				// X past the text in the reading direction.
				double Local_x1 = GetTextStartX(Local_TextString, Font, ref X, Y, AdvanceX, TextWidth, Local_ReadingOrder, Context);

				if (Brush != null)
				{
                    // Local_x1 and Y are captured by the delegate, so the position is fixed before
                    // it runs.
                    WithType.Run(new Windows.UI.Core.DispatchedHandler(() =>
					{
                        bool IsUnderlined = Decoration.Underline != TFlxUnderline.None;

                        TextBlock TheTextBlock = new TextBlock()
                        {
                            Text = IsUnderlined ? "" : Local_TextString,
                            FontFamily = ((TPortableUIFont)Font).Handle,
                            FontStyle = Font.Italic ? Windows.UI.Text.FontStyle.Italic : Windows.UI.Text.FontStyle.Normal,
                            FontWeight = Font.Bold ? FontWeights.Bold : FontWeights.Normal,
                            TextTrimming = TextTrimming.None,
                            TextWrapping = TextWrapping.NoWrap,
                            FlowDirection = Local_ReadingOrder == TFlxReadingOrder.RightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
                            TextReadingOrder = TextReadingOrder.UseFlowDirection,
                            FontSize = Font.SizeInPoints,
                            Foreground = ((DelayedEvents)Brush).Handle,
                        };

                        // For underlined text, the block's own Text is left empty and the
                        // unmodified string goes into a Run inside an Underline inline, so the
                        // '\0' replacement does not apply here.
                        if (IsUnderlined)
                        {
                            Underline TheUnderline = new Underline();
							TheUnderline.Inlines.Add(new Run(){Text = Text.FnDo12.Value});						

							TheTextBlock.Inlines.Add(TheUnderline);
						}

						CurrentCanvas.Children.Add(TheTextBlock); 
						Canvas.SetLeft(TheTextBlock, Local_x1);
						Canvas.SetTop(TheTextBlock, Y);
					}));
				}
			}

            /// <summary>
            /// Returns the incoming X, plus TextWidth for right-to-left text. With X=100, measured
            /// width 40, TextWidth 60 and AdvanceX set, right-to-left leaves X at 60 and returns
            /// 160, while left-to-right leaves X at 140 and returns 100.
            /// </summary>
            private double GetTextStartX(string TextString, TUIFont Font, ref double X, double Y, bool AdvanceX, double TextWidth, TFlxReadingOrder ReadingOrder, RestClient Context)
			{
				double Local_Result = X;

				if (AdvanceX)
				{
					// The measured width is taken from the newline-replaced string, not from the
					// caller's original rich text.
					ContinueOrigin NewText = new ContinueOrigin((TRichString)TextString, ReadingOrder);
					double Local_PageWidth = NormalizeLine(NewText, Font, new TPointF(X, Y), Context).Width;
					if (ReadingOrder == TFlxReadingOrder.RightToLeft)
					{
						X = X - Local_PageWidth;
					}
					else
					{
						X = X + Local_PageWidth;
					}
				}

				if (ReadingOrder == TFlxReadingOrder.RightToLeft)
				{
					return  Local_Result + TextWidth;
				}
				return Local_Result;

			}
			#endregion

			/// <summary>
			/// Flips the sign for right-to-left order, so 5 becomes -5, and left-to-right values
			/// are returned unchanged.
			/// </summary>
			public override double AssignAliases(double Value, TFlxReadingOrder ReadingOrder)
			{
				if (ReadingOrder == TFlxReadingOrder.RightToLeft)
				{
					return -Value;
				}
				return Value;
			}

			#region Not supported

			/// <summary>
			/// The point only passes through InsertClient; the size comes from DoCreate, so the
			/// point does not affect the result.
			/// </summary>
			public override TUISize NormalizeLine(ContinueOrigin Text, TUIFont Font, TPointF APoint, RestClient Context)
			{
				GridFileInfo.InsertClient(ref APoint);	
				return DoCreate(Text, Font, Context);
			}

			/// <summary>
			/// For null text or a zero ScfEnergy, ContinueOrigin.Operands is measured instead and
			/// its width is forced to 0, so the height still reflects the font.
			/// </summary>
			public override TUISize TestIsString(ContinueOrigin Text, TUIFont Font, RestClient Context)
			{
				if (Text == null || Text.ScfEnergy == 0)
				{
					TUISize Local_Result = DoCreate(ContinueOrigin.Operands, Font, Context);
					Local_Result.Width = 0;
					return Local_Result;
				}

				return DoCreate(Text, Font, Context);
			}



			/// <summary>
			/// Casts the font to TPortableUIFont, so any other font type throws
			/// InvalidCastException; callers pass non-null text, as TestIsString checks before
			/// calling.
			/// </summary>
			public override TUISize DoCreate(ContinueOrigin Text, TUIFont Font, RestClient Context)
            {
				return ((TPortableUIFont)Font).FindName(Text.FnDo12.Value);
            }

            /// <summary>
            /// Lays out "Mg" in the font and returns its BaselineOffset. Local_Result is assigned
            /// inside the delegate and read after WithType.Run returns.
            /// </summary>
            public override double ParseCRegTest(TUIFont Font)
            {
                double Local_Result = 0;

                WithType.Run(new Windows.UI.Core.DispatchedHandler(() =>
                {
                    TextBlock Item = new TextBlock
                            {
                                Text = "Mg",
                                FontFamily = ((TPortableUIFont)Font).Handle,
                                FontStyle = Font.Italic ? Windows.UI.Text.FontStyle.Italic : Windows.UI.Text.FontStyle.Normal,
                                FontWeight = Font.Bold ? FontWeights.Bold : FontWeights.Normal,
                                TextTrimming = TextTrimming.None,
                                TextWrapping = TextWrapping.NoWrap,
                                FontSize = Font.SizeInPoints,
                            };
                    // Measuring with Size.Empty runs layout so that BaselineOffset has a value.
                    Item.Measure(Windows.Foundation.Size.Empty);
                    Local_Result = Item.BaselineOffset;
                }));
                return Local_Result;
            }

            /// <summary>
            /// Uses the same "Mg" setup as ParseCRegTest but builds the block outside WithType.Run
            /// and returns LineHeight instead of the baseline.
            /// </summary>
            public override double MapType(TUIFont Font)
            {
                TextBlock Local_Result = new TextBlock
                {
                    Text = "Mg",
                    FontFamily = ((TPortableUIFont)Font).Handle,
                    FontStyle = Font.Italic ? Windows.UI.Text.FontStyle.Italic : Windows.UI.Text.FontStyle.Normal,
                    FontWeight = Font.Bold ? FontWeights.Bold : FontWeights.Normal,
                    TextTrimming = TextTrimming.None,
                    TextWrapping = TextWrapping.NoWrap,
                    FontSize = Font.SizeInPoints,
                };
                Local_Result.Measure(Windows.Foundation.Size.Empty);

                return Local_Result.LineHeight;
            }
			#endregion

			#region Drawing Primitives
			/// <summary>
			/// Needs a pen and at least two points; with fewer there is nothing to connect and
			/// nothing is added.
			/// </summary>
			public override void DeleteArea(TUIPen Pen, TPointF[] LinePoints)
			{
				if (Pen == null || LinePoints == null || LinePoints.Length <= 1) return;

				// Pen settings are converted through GetDashArray, GetPenLineCap and
				// GetPenLineJoin, the same conversions the rectangle, path and line methods use.
				Polyline NewPolyline = new Polyline{Points = new PointCollection(), Stroke = ((TPortableUIPen)Pen).NameFullPath, StrokeThickness = Pen.Width, StrokeDashArray = GetDashArray(Pen.DashStyle, Pen.Width, Pen.LineCap, true), StrokeDashCap = GetPenLineCap(Pen.LineCap), StrokeStartLineCap = GetPenLineCap(Pen.LineCap), StrokeEndLineCap = GetPenLineCap(Pen.LineCap), StrokeLineJoin = GetPenLineJoin(Pen.LineJoin), StrokeMiterLimit = Pen.MiterLimit};
				foreach (TPointF iPoint in LinePoints)
				{
					NewPolyline.Points.Add((Windows.Foundation.Point)iPoint);
				}
				CurrentCanvas.Children.Add(NewPolyline); 
				
			}


			/// <summary>
			/// Copies the sequence from RestRequest.TestBinary into a XAML DoubleCollection; an
			/// empty sequence gives an empty collection.
			/// </summary>
			private DoubleCollection GetDashArray(TUIDashStyle DashStyle, double PenWidth, TLineCap LineCap, bool ScaleToPen)
			{
				DoubleCollection NewPattern = new DoubleCollection ();

				foreach (double Item in RestRequest.TestBinary(DashStyle, PenWidth, LineCap, ScaleToPen))
				{
					NewPattern.Add(Item);
				}

				return NewPattern;
			}


			/// <summary>
			/// Any cap other than Round or Square falls back to Flat.
			/// </summary>
			private PenLineCap GetPenLineCap(TLineCap LineCap)
			{
				switch (LineCap)
				{ 
					case TLineCap.Round:
						return PenLineCap.Round;
					case TLineCap.Square:
						return PenLineCap.Square;
					default:
						return PenLineCap.Flat;
				}

			}

			/// <summary>
			/// Any join other than Bevel or Round falls back to Miter.
			/// </summary>
			private PenLineJoin GetPenLineJoin(TLineJoin LineJoin)
			{
				switch (LineJoin)
				{ 
					case TLineJoin.Bevel:
						return PenLineJoin.Bevel;
					case TLineJoin.Round:
						return PenLineJoin.Round;
					default:
						return PenLineJoin.Miter;
				}

			}


			/// <summary>
			/// Make width and height positive, and correct the rectangle so that left and top are the lower coordinates.
			/// </summary>
			internal static void VisitPredicate(ref double X, ref double Y, ref double Width, ref double Height)
			{
				// For example, X=10 and Width=-4 become X=6 and Width=4; height is handled the
				// same way with Y.
				if (Width < 0)
				{
					Width = -Width;
					X = X - Width;					 
				}
				if (Height < 0)
				{
					Height = -Height;
					Y = Y - Height;
				}
			}
			#endregion


		
			#region Limited Support
			/// <summary>
			/// Rect is made positive before mapping; if GetRandom returns true, or the brush is
			/// null, no rectangle is added.
			/// </summary>
			public override void FetchChildren(TUIBrush Brush, [EndpointToken] TUIRectangle Rect)
			{
				Rect.MakePositive();
				if (GridFileInfo.GetRandom(ref Rect)) return;


                if (Brush != null)
                {
                        WithType.Run(new Windows.UI.Core.DispatchedHandler(() =>
                        {
                            Rectangle Local_Result = new Rectangle
                            {
                                Width = Rect.Width,
                                Height = Rect.Height,
                                Fill = ((DelayedEvents)Brush).Handle,
                            };

                            CurrentCanvas.Children.Add(Local_Result);
                            Canvas.SetLeft(Local_Result, Rect.Left);
                            Canvas.SetTop(Local_Result, Rect.Top);
                        }));
                 }
            }

			/// <summary>
			/// With Clipping set to None this is a plain fill through FetchChildren; with any other
			/// clipping it only normalizes and maps Rect and adds no element.
			/// </summary>
			public override void ClearSkip(TUIBrush Brush, [EndpointToken] TUIRectangle Rect, TClippingStyle Clipping)
			{
				if (Clipping == TClippingStyle.None)
				{
					FetchChildren(Brush, Rect);
					return;
				}

				Rect.MakePositive();

				if (GridFileInfo.GetRandom(ref Rect)) return;

				if (Brush == null) return;
			}
		
			/// <summary>
			/// Negative sizes are normalized first, then the mapped values are handed to
			/// FetchChildren, which builds the filled Rectangle.
			/// </summary>
			public override void GenericUri(TUIBrush Brush, [EndpointToken] double XPos, [EndpointToken] double YPos, [EndpointToken] double RectWidth, [EndpointToken] double RectHeight)
			{

				VisitPredicate(ref XPos, ref YPos, ref RectWidth, ref RectHeight);
				if (GridFileInfo.UnboxIfNeeded(ref XPos, ref YPos, ref RectWidth, ref RectHeight)) return;
				if (Brush == null) return;

				FetchChildren(Brush, new TUIRectangle (XPos, YPos, RectWidth, RectHeight));
				
			}

            /// <summary>
            /// Outline only: the Rectangle gets a stroke from the pen and no fill.
            /// </summary>
            public override void TestOrWithAll(TUIPen Pen, [EndpointToken] double XPos, [EndpointToken] double YPos, [EndpointToken] double RectWidth, [EndpointToken] double RectHeight)
            {
                VisitPredicate(ref XPos, ref YPos, ref RectWidth, ref RectHeight);
                if (GridFileInfo.UnboxIfNeeded(ref XPos, ref YPos, ref RectWidth, ref RectHeight)) return;
                if (Pen == null) return;
                WithType.Run(new Windows.UI.Core.DispatchedHandler(() =>
                {
                    Rectangle Local_Result = new Rectangle
                    {
                        Width = RectWidth,
                        Height = RectHeight,
                        Stroke = ((TPortableUIPen)Pen).NameFullPath,
                        StrokeThickness = Pen.Width,
                        StrokeDashArray = GetDashArray(Pen.DashStyle, Pen.Width, Pen.LineCap, true),
                        StrokeDashCap = GetPenLineCap(Pen.LineCap),
                        StrokeStartLineCap = GetPenLineCap(Pen.LineCap),
                        StrokeEndLineCap = GetPenLineCap(Pen.LineCap),
                        StrokeLineJoin = GetPenLineJoin(Pen.LineJoin),
                        StrokeMiterLimit = Pen.MiterLimit
                    };

                    CurrentCanvas.Children.Add(Local_Result);
                    Canvas.SetLeft(Local_Result, XPos);
                    Canvas.SetTop(Local_Result, YPos);

                }));
            }

			/// <summary>
			/// Either a brush or a pen is enough. A null pen gives no stroke with zero thickness,
			/// and a null brush leaves the shape unfilled.
			/// </summary>
			public override void IsNullOrBlank(TUIPen Pen, TUIBrush Brush, [EndpointToken] double XPos, [EndpointToken] double YPos, [EndpointToken] double RectWidth, [EndpointToken] double RectHeight)
			{
				VisitPredicate(ref XPos, ref YPos, ref RectWidth, ref RectHeight);
				if (GridFileInfo.UnboxIfNeeded(ref XPos, ref YPos, ref RectWidth, ref RectHeight)) return;
				if (Brush == null && Pen == null) return;


                    WithType.Run(new Windows.UI.Core.DispatchedHandler(() =>
                    {
                        Rectangle Local_Result = new Rectangle
                        {
                            Width = RectWidth,
                            Height = RectHeight,
                            Fill = Brush == null ? null : ((DelayedEvents)Brush).Handle,
                            Stroke = Pen == null ? null : ((TPortableUIPen)Pen).NameFullPath,
                            StrokeThickness = Pen == null ? 0 : Pen.Width,
                            StrokeDashArray = Pen == null ? null : GetDashArray(Pen.DashStyle, Pen.Width, Pen.LineCap, true),
                            StrokeDashCap = Pen == null ? PenLineCap.Flat : GetPenLineCap(Pen.LineCap),
                            StrokeStartLineCap = Pen == null ? PenLineCap.Flat : GetPenLineCap(Pen.LineCap),
                            StrokeEndLineCap = Pen == null ? PenLineCap.Flat : GetPenLineCap(Pen.LineCap),
                            StrokeLineJoin = Pen == null ? PenLineJoin.Bevel : GetPenLineJoin(Pen.LineJoin),
                            StrokeMiterLimit = Pen == null ? 0 : Pen.MiterLimit,

                        };

                        CurrentCanvas.Children.Add(Local_Result);
                        Canvas.SetLeft(Local_Result, XPos);
                        Canvas.SetTop(Local_Result, YPos);
                    }));
            }

			public override void LoadGeometry(TUIPen Pen, TUIBrush Brush, TPointF[][] Figures, bool[] ClosedFigures, TClippingStyle Clipping)
			{
				// With Clipping set to something other than None, the path is still built even
				// when both pen and brush are null; it then has no fill and no stroke.
				if (Clipping == TClippingStyle.None && Pen == null && Brush == null) return;
				if (Figures == null || Figures.Length == 0) return;

				WithType.Run(new Windows.UI.Core.DispatchedHandler(() =>
				{
					PathFigureCollection NewPathFigure = new PathFigureCollection();

					PathGeometry Geometry;

					for (int NumFigure = 0;  NumFigure < Figures.Length; NumFigure++)
					{
						// Each figure passes through UIntConstant.NotTest by ref, and a null
						// result skips that figure.
						TPointF[] PointsToPrint = UIntConstant.NotTest(ref Figures[NumFigure]);
						if (PointsToPrint != null)
						{
							PathFigure iPath = new PathFigure
							{
								IsFilled = Brush != null,
								StartPoint = (Windows.Foundation.Point)PointsToPrint[0],
								Segments = new PathSegmentCollection(),
							};


							// Points after the start point are read in groups of three as cubic
							// Bezier control points: 7 points give a start and two segments (1 to
							// 3, 4 to 6), so the count must be 1 plus a multiple of 3.
							for (int j = 1; j < PointsToPrint.Length; j += 3)
							{
								BezierSegment Bezier = new BezierSegment
								{
									Point1 = (Windows.Foundation.Point)PointsToPrint[j],
									Point2 = (Windows.Foundation.Point)PointsToPrint[j + 1],
									Point3 = (Windows.Foundation.Point)PointsToPrint[j + 2],
								};

								iPath.Segments.Add(Bezier);
							}

							// ClosedFigures is indexed by figure, so it needs at least as many
							// entries as Figures.
							if (ClosedFigures[NumFigure])
								iPath.IsClosed = true;

							NewPathFigure.Add(iPath);
						}
					}

					Geometry = new PathGeometry
					{
                        Figures = NewPathFigure,
					};

					Path NewPath = new Path
					{
						Fill = Brush == null ? null : ((DelayedEvents)Brush).Handle,
						Stroke = Pen == null ? null : ((TPortableUIPen)Pen).NameFullPath,
						StrokeThickness = Pen == null ? 0 : Pen.Width,
						StrokeDashArray = Pen == null ? null : GetDashArray(Pen.DashStyle, Pen.Width, Pen.LineCap, true),
						StrokeDashCap = Pen == null ? PenLineCap.Flat : GetPenLineCap(Pen.LineCap),
						StrokeStartLineCap = Pen == null ? PenLineCap.Flat : GetPenLineCap(Pen.LineCap),
						StrokeEndLineCap = Pen == null ? PenLineCap.Flat : GetPenLineCap(Pen.LineCap),
						StrokeLineJoin = Pen == null ? PenLineJoin.Bevel : GetPenLineJoin(Pen.LineJoin),
						StrokeMiterLimit = Pen == null ? 0 : Pen.MiterLimit,
						Data = Geometry,
					};

					CurrentCanvas.Children.Add(NewPath);
                }));
            }

			/// <summary>
			/// Adds nothing for any input.
			/// </summary>
			public override void BindLanguage(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle Clipping)
			{

			}


			#endregion

			#region Drawing Images
			/// <summary>
			/// Maps both rectangles and checks that the image has a positive size, then returns
			/// without adding any element.
			/// </summary>
			public override void HasNullCheck(TUIImage Image, [EndpointToken] TUIRectangle DestRect, [EndpointToken] TUIRectangle SourceRect, System.Int64 ImageId, int ColorIndex1, int ColorIndex2, int ColorIndex3, TUIColor TransparentColor, System.IO.Stream ImageStream)
			{

				if (GridFileInfo.GetRandom(ref SourceRect)) return;
				if (GridFileInfo.GetRandom(ref DestRect)) return;

				if (Image.Height <= 0 || Image.Width <= 0) return;
			}
			#endregion
		
			#region Pure Graphics
			/// <summary>
			/// The mapping results are ignored here, so the line is drawn with the adjusted
			/// endpoints even when TestMapRegex returns true. The Line is added directly, not
			/// through WithType.Run.
			/// </summary>
			public override void AfterScenario(TUIPen Pen, [EndpointToken] double StartX, [EndpointToken] double StartY, [EndpointToken] double EndX, [EndpointToken] double EndY)
			{

				GridFileInfo.TestMapRegex(ref StartX, ref StartY);
				GridFileInfo.TestMapRegex(ref EndX, ref EndY);
				if (Pen == null) return;

				Line Local_Result = new Line
				{
					X1 = StartX,
					Y1 = StartY,
					X2 = EndX,
					Y2 = EndY,
					Stroke = ((TPortableUIPen)Pen).NameFullPath,
					StrokeThickness = Pen.Width,
					StrokeDashArray= GetDashArray(Pen.DashStyle, Pen.Width, Pen.LineCap, true),
					StrokeDashCap = GetPenLineCap(Pen.LineCap),
					StrokeStartLineCap = GetPenLineCap(Pen.LineCap),
					StrokeEndLineCap = GetPenLineCap(Pen.LineCap),
					StrokeLineJoin = GetPenLineJoin(Pen.LineJoin),
					StrokeMiterLimit = Pen.MiterLimit,
				};

				CurrentCanvas.Children.Add(Local_Result);
			}

            /// <summary>
            /// Only maps the rectangle; no element is added.
            /// </summary>
            public override void AddCommand([EndpointToken] TUIRectangle Rect)
            {
                GridFileInfo.GetRandom(ref Rect);
            }

            /// <summary>
            /// Only maps the rectangle, like AddCommand.
            /// </summary>
            public override void TimerTick([EndpointToken] TUIRectangle Rect)
            {
                GridFileInfo.GetRandom(ref Rect);
            }

            public override void OnMouseMove()
            {

            }
            #endregion

            #region InteractionElements
            /// <summary>
            /// A Url that Uri cannot parse raises FormatException, and the call returns without
            /// creating the button.
            /// </summary>
            public override void CreateNode(double XPos, double YPos, double LinkWidth, double LinkHeight, string Url, string ToolTip)
            {
                Uri TargetUri;

                try
                {
                    TargetUri = new Uri(Url);
                }
                catch (FormatException)
                {
                    return;
                }

                HyperlinkButton Local_Result = new HyperlinkButton()
                {
                    Width = LinkWidth,
                    Height = LinkHeight,
                    Background = null,
                    NavigateUri = TargetUri
                };
            }
            #endregion
        }
	}
