/*
 * Renders drawing requests onto an Android Canvas and manages an offscreen bitmap to draw into.
 * SqlObservable wraps one Canvas and turns pens, brushes, fonts, point arrays and rectangles into
 * Canvas calls: text, lines, rectangles, polylines, polygons, Bezier paths, images, clips and
 * transforms. It builds a new Paint for each call and disposes it in a finally block. Callers open
 * with GetNLogIcon and close with LinkedResource; that nesting counter owns the two outer Save
 * levels and the shared default brushes and pen. VBLexerMemento creates a bitmap and a Canvas over
 * it, scales the Canvas by resolution/72, and hands out SqlObservable or TDroidUIGraphics over
 * that Canvas before giving up the bitmap. MathUtils, OrderDto and FakeRoute hold small
 * conversions for colors, rectangles, point arrays, gradient stops and blank bitmaps.
 */
using System;

namespace FlexCel.Draw
{

    /// <summary>
    /// Every drawing method writes to the single Canvas in FixedBoolArray. Canvas Save and Restore
    /// nest, so every save level opened through DeleteBlobImpl has to be closed through
    /// UnclosedString in matching order, or later clips and transforms land at the wrong level.
    /// </summary>
    internal class SqlObservable : FlexCel.Core.MainClass

    {
        // Fields
        private Android.Graphics.Canvas FixedBoolArray;
        /// <summary>
        /// Default black brush. The first GetNLogIcon creates it, the last LinkedResource disposes
        /// it, and ConnectionType exposes it; outside that bracket it is null.
        /// </summary>
        private FlexCel.Core.TUIBrush OldAuthors;
        /// <summary>
        /// Default white brush with the same lifetime as OldAuthors, exposed through Assets.
        /// </summary>
        private FlexCel.Core.TUIBrush FixedVariable;
        /// <summary>
        /// Default black pen with the same lifetime as OldAuthors, exposed through BaseTimeUtc.
        /// </summary>
        private FlexCel.Core.TUIPen IdName;
        /// <summary>
        /// Nesting depth of GetNLogIcon/LinkedResource pairs. Only the transition from 0 to 1 and
        /// from 1 to 0 does any work.
        /// </summary>
        private int StateLock;
        /// <summary>
        /// Passed to the font's MatchSingle whenever a text paint is built. The constructor also
        /// uses it to decide whether AntiAlias is added to GetModules.
        /// </summary>
        private bool EndTimeUtc;
        /// <summary>
        /// Ownership flag taken from the third constructor argument. GetLastLine2 disposes the
        /// Canvas only when this is true.
        /// </summary>
        private bool Cancelled;
        /// <summary>
        /// Flags for every Paint built here that is not a text paint. FilterBitmap is always set;
        /// AntiAlias is added when the constructor's second argument is true.
        /// </summary>
        private Android.Graphics.PaintFlags GetModules;
        /// <summary>
        /// True once a clip has been applied through RemoveHandlers(true, ...). WriteEndObject
        /// reads it to decide whether there is a clip to drop.
        /// </summary>
        private bool InsertLock;
        /// <summary>
        /// Rectangle reported by LeftMost. Only CreateTestData stores a real rectangle here; every
        /// other clip call and every reset stores Empty.
        /// </summary>
        private FlexCel.Core.TUIRectangle ForwardTimeout;

        // Methods
        internal SqlObservable(Android.Graphics.Canvas CompareToValue, bool BoolProperty, bool PaddingTop)
        {
            this.FixedBoolArray = CompareToValue;
            this.Cancelled = PaddingTop;
            this.InsertLock = false;
            this.EndTimeUtc = BoolProperty;
            this.ForwardTimeout = FlexCel.Core.TUIRectangle.Empty;
            // FilterBitmap is always on. The early return below leaves AntiAlias off, so a false
            // BoolProperty gives aliased edges for shapes and lines.
            this.GetModules = Android.Graphics.PaintFlags.FilterBitmap;
            if (!BoolProperty)
            {
                return;
            }
            this.GetModules = this.GetModules | Android.Graphics.PaintFlags.AntiAlias;
        }

        /// <summary>
        /// Detaches the Canvas. It is disposed only when this object was told it owns it, and the
        /// field is cleared either way.
        /// </summary>
        public void GetLastLine2()
        {
            if (this.FixedBoolArray != null)
            {
                if (this.Cancelled)
                {
                    this.FixedBoolArray.Dispose();
                }
                this.FixedBoolArray = null;
            }//End of if (this.FixedBoolArray!= null)
        }//End of method GetLastLine2.SqlObservable

        /// <summary>
        /// Opens a drawing session. Nested calls only bump the counter, so the saves and the
        /// default brushes and pen are created once, by the outermost call.
        /// </summary>
        public void GetNLogIcon()
        {
            this.StateLock++;
            if (this.StateLock > 1)
            {
                return;
            }
            // Opens two save levels. LinkedResource restores exactly two when the counter returns
            // to zero, so these counts must stay equal.
            this.DeleteBlobImpl();
            this.DeleteBlobImpl();
            this.OldAuthors = FlexCel.Core.TUISolidBrush.Create( FlexCel.Core.Colors.Black);
            this.FixedVariable = FlexCel.Core.TUISolidBrush.Create( FlexCel.Core.Colors.White);
            this.IdName = FlexCel.Core.TUIPen.Create( FlexCel.Core.Colors.Black);
        }//End of method GetNLogIcon.SqlObservable

        /// <summary>
        /// Closes a drawing session. Only the call that brings the counter back to zero releases
        /// anything; a surplus call drives the counter below zero and returns without releasing.
        /// </summary>
        public void LinkedResource()
        {
            this.StateLock--;
            if (this.StateLock != 0)
            {
                return;
            }
            if (this.FixedBoolArray != null)
            {
                // Undoes the two Saves made by GetNLogIcon. The clip flag is then cleared so a
                // later WriteEndObject does not restore past the base state.
                this.UnclosedString();
                this.UnclosedString();
                this.RemoveHandlers(false, FlexCel.Core.TUIRectangle.Empty);
            }//End of if (this.FixedBoolArray!= null)
            if (this.OldAuthors != null)
            {
                this.OldAuthors.Dispose();
            }//End of if (this.OldAuthors != null)
            this.OldAuthors = null;
            if (this.FixedVariable != null)
            {
                this.FixedVariable.Dispose();
            }//End of if (this.FixedVariable != null)
            this.FixedVariable = null;
            if (this.IdName != null)
            {
                this.IdName.Dispose();
            }//End of if (this.IdName != null)
            this.IdName = null;
        }//End of method LinkedResource.SqlObservable

        /// <summary>
        /// Returns the rectangle recorded by the last CreateTestData. It reads Empty after any
        /// other clip call, after WriteEndObject, and on a new instance.
        /// </summary>
        public FlexCel.Core.TUIRectangle LeftMost
        {
            get
            {
                return this.ForwardTimeout;
            }//End of method get LeftMost
        }//End of property LeftMost

        /// <summary>
        /// Rotates the Canvas about the point (TagCacheData, FontSize) by AllPlans degrees, with
        /// the angle negated before it reaches Canvas.Rotate. For a pivot of (10,20) and an angle
        /// of 90, the calls are Translate(10,20), Rotate(-90), Translate(-10,-20). When
        /// ExceptionTest4 returns true for the pivot, nothing changes.
        /// </summary>
        public void TestSafeMode(double TagCacheData, double FontSize, double AllPlans)
        {
            if (FlexCel.Core.ExitProcessor.ExceptionTest4(ref  TagCacheData, ref  FontSize))
            {
                return;
            }
            this.FixedBoolArray.Translate((float)TagCacheData, (float)FontSize);
            this.FixedBoolArray.Rotate((float)-AllPlans);
            this.FixedBoolArray.Translate((float)-TagCacheData, (float)-FontSize);
        }//End of method TestSafeMode.SqlObservable

        /// <summary>
        /// Scales about the origin. It multiplies into the current matrix, so the effect
        /// accumulates with earlier transforms until a Restore.
        /// </summary>
        public void SaveNewValue(double LBracketToken, double Address2)
        {
            this.FixedBoolArray.Scale((float)LBracketToken, (float)Address2);
        }//End of method SaveNewValue.SqlObservable

        /// <summary>
        /// Scales about the point (Object1, AliasToken) by shifting it to the origin, scaling, and
        /// shifting back. With center (50,50) and factor 2, the point (60,50) maps to (70,50).
        /// </summary>
        public void OnNavigatedTo(double Object1, double AliasToken, double LastCallToGo, double MaxVersion)
        {
            this.FixedBoolArray.Translate((float)Object1, (float)AliasToken);
            this.FixedBoolArray.Scale((float)LastCallToGo, (float)MaxVersion);
            this.FixedBoolArray.Translate((float)-Object1, (float)-AliasToken);
        }//End of method OnNavigatedTo.SqlObservable

        /// <summary>
        /// Maps a point through the current Canvas matrix. The first six of the nine Android matrix
        /// values are scaleX, skewX, transX, skewY, scaleY, transY; the perspective row is ignored.
        /// NotJson1 may adjust the point first.
        /// </summary>
        public FlexCel.Core.TPointF CountFrom(FlexCel.Core.TPointF BirthdayDate)
        {
            FlexCel.Core.ExitProcessor.NotJson1(ref  BirthdayDate);
            Android.Graphics.Matrix matrix = this.FixedBoolArray.Matrix;
            float[] values = new float[9];
            matrix.GetValues(values);
            return new FlexCel.Core.TPointF(values[0] * BirthdayDate.X + values[1] * BirthdayDate.Y + values[2], values[3] * BirthdayDate.X + values[4] * BirthdayDate.Y + values[5]);
        }//End of method CountFrom.SqlObservable

        /// <summary>
        /// Applies a six-element affine array in the order LoadIcon produces: x' = a0*x + a2*y + a4
        /// and y' = a1*x + a3*y + a5. With {2,0,0,3,10,20}, the point (1,1) becomes (12,23).
        /// </summary>
        public FlexCel.Core.TPointF CreateProperty(FlexCel.Core.TPointF ShowLogo, double[] EventEntryHTML)
        {
            return new FlexCel.Core.TPointF(EventEntryHTML[0] * ShowLogo.X + EventEntryHTML[2] * ShowLogo.Y + EventEntryHTML[4], EventEntryHTML[1] * ShowLogo.X + EventEntryHTML[3] * ShowLogo.Y + EventEntryHTML[5]);
        }//End of method CreateProperty.SqlObservable

        /// <summary>
        /// Reorders the Canvas matrix into the six-element layout CreateProperty reads. So
        /// CreateProperty(p, LoadIcon()) gives the same result as CountFrom(p), apart from
        /// CountFrom's NotJson1 step.
        /// </summary>
        public double[] LoadIcon()
        {
            Android.Graphics.Matrix matrix = this.FixedBoolArray.Matrix;
            float[] values = new float[9];
            matrix.GetValues(values);
            return new double[]{values[0], values[3], values[1], values[4], values[2], values[5]};
        }//End of method LoadIcon.SqlObservable

        /// <summary>
        /// Public Save with no bookkeeping. The caller must pair it with AtMinute.
        /// </summary>
        public void IsHostInList()
        {
            this.DeleteBlobImpl();
        }//End of method IsHostInList.SqlObservable

        public void AtMinute()
        {
            this.UnclosedString();
        }//End of method AtMinute.SqlObservable

        /// <summary>
        /// Every Save in this class goes through here, including the two made in GetNLogIcon and
        /// the one made in WriteEndObject.
        /// </summary>
        public void DeleteBlobImpl()
        {
            this.FixedBoolArray.Save();
        }//End of method DeleteBlobImpl.SqlObservable

        public void UnclosedString()
        {
            this.FixedBoolArray.Restore();
        }//End of method UnclosedString.SqlObservable

        /// <summary>
        /// Copies the pen's color and width onto the paint. A Solid pen returns before the path
        /// effect is touched. Any other style installs a DashPathEffect with phase 0 built from the
        /// intervals ValidState returns.
        /// </summary>
        private void GetRouteValues(Android.Graphics.Paint ContextColumn, FlexCel.Core.TUIPen ReduceFunction)
        {
            ContextColumn.Color =  (Android.Graphics.Color)ReduceFunction.Color;
            ContextColumn.StrokeWidth =  (float)ReduceFunction.Width;
            if (ReduceFunction.DashStyle == FlexCel.Core.TUIDashStyle.Solid)
            {
                return;
            }//End of if (ReduceFunction.DashStyle == FlexCel.Core.TUIDashStyle.Solid)
            using (Android.Graphics.PathEffect dashEffect = new Android.Graphics.DashPathEffect(this.ValidState(ReduceFunction.DashStyle), 0f))
            {
                ContextColumn.SetPathEffect(dashEffect);
            }
        }//End of method GetRouteValues.SqlObservable

        public bool IsSane
        {
            get
            {
                return false;
            }//End of method get IsSane
        }//End of property IsSane

        /// <summary>
        /// Draws filled text only: the pen argument to GetStatusAfter is null, so no outline pass
        /// runs.
        /// </summary>
        public void OpenFileMethod(FlexCel.Core.CurrentChain DebuggerCore, FlexCel.Core.TUIFont FormId, FlexCel.Core.TUITextDecoration CallbackHash, FlexCel.Core.TUIBrush CurrentChar, ref  double ErrorSubcode, double ShowMinButton, bool TotalBytesSent, double InnerScheduler, FlexCel.Core.AdoAdapter SmallThumbnail)
        {
            this.GetStatusAfter(DebuggerCore, FormId, CallbackHash, null, CurrentChar, ref  ErrorSubcode, ShowMinButton, TotalBytesSent, InnerScheduler, SmallThumbnail);
        }//End of method OpenFileMethod.SqlObservable

        /// <summary>
        /// Draws one line of text at (ToPath, TriggerFlags). The width is measured first. When
        /// CustomErrors is true, ToPath is advanced by that width so the caller's pen position
        /// moves past the text. This advance happens before the NoContinuation check, so it occurs
        /// even when nothing is drawn.
        /// </summary>
        public void GetStatusAfter(FlexCel.Core.CurrentChain ControllerName, FlexCel.Core.TUIFont SortDirection, FlexCel.Core.TUITextDecoration CreatedType, FlexCel.Core.TUIPen Employee, FlexCel.Core.TUIBrush VisualElement, ref  double ToPath, double TriggerFlags, bool CustomErrors, double ExitToken, FlexCel.Core.AdoAdapter FindNextText)
        {
            // Keeps the original start, so advancing ToPath below does not move where this text is
            // drawn.
            double x = ToPath;
            double textWidth = this.GetDefinition(ControllerName, SortDirection, new FlexCel.Core.TPointF(ToPath, TriggerFlags), FindNextText).Width;
            if (CustomErrors)
            {
                ToPath = ToPath + this.LogCustomEvent(textWidth, ControllerName.NoCycle());
            }//End of if (CustomErrors)
            // For right-to-left text, the run is shifted so it ends at x + ExitToken. With x =
            // 100, ExitToken = 50 and a width of 30, drawing starts at 120.
            if (ControllerName.NoCycle() == FlexCel.Core.TFlxReadingOrder.RightToLeft)
            {
                x = (x + ExitToken) - textWidth;
            }//End of if (ControllerName.NoCycle() == FlexCel.Core.TFlxReadingOrder.RightToLeft)
            if (FlexCel.Core.ExitProcessor.NoContinuation(x, TriggerFlags))
            {
                return;
            }//End of if (FlexCel.Core.ExitProcessor.NoContinuation(x, TriggerFlags))
            // Newlines become NUL characters, so DrawText, which renders a single line, gets the
            // whole string as one run.
            string text = ControllerName.InKeywordRole.Value.Replace('\n', '\x0000');
            Android.Graphics.Paint paint = ((TDroidUIFont)SortDirection).MatchSingle(this.EndTimeUtc, CreatedType);
            try
            {
                if (VisualElement != null)
                {
                    // Fill pass with the brush. The shader is cleared afterwards so that any
                    // shader on the paint does not carry into the stroke pass below.
                    VisualElement.ArrayULong(paint);
                    paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                    this.FixedBoolArray.DrawText(text, (float)x, (float)TriggerFlags, paint);
                    paint.SetShader(null);
                }//End of if (VisualElement != null)
                if (Employee != null)
                {
                    // Outline pass on the same paint after the fill, so the stroke is drawn on top
                    // of the filled glyphs.
                    this.GetRouteValues(paint, Employee);
                    paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
                    this.FixedBoolArray.DrawText(text, (float)x, (float)TriggerFlags, paint);
                }//End of if (Employee != null)
            }
            finally
            {
                if (paint != null)
                {
                    paint.Dispose();
                }
            }//end finally
        }//End of method GetStatusAfter.SqlObservable

        /// <summary>
        /// Measures text. The width comes from MeasureText, which is the advance width. The height
        /// comes from GetTextBounds, which is the ink height of these glyphs, so it changes with
        /// the characters and does not follow the font's line spacing. The point only passes
        /// through NotJson1.
        /// </summary>
        public FlexCel.Core.TUISize GetDefinition(FlexCel.Core.CurrentChain IsDouble, FlexCel.Core.TUIFont RequestOptions, FlexCel.Core.TPointF NetworkWrites, FlexCel.Core.AdoAdapter HasClrType)
        {
            FlexCel.Core.ExitProcessor.NotJson1(ref  NetworkWrites);
            string text = IsDouble.InKeywordRole.Value.Replace('\n', '\x0000');
            Android.Graphics.Paint paint = ((TDroidUIFont)RequestOptions).MatchSingle(this.EndTimeUtc, default(FlexCel.Core.TUITextDecoration));
            try
            {
                Android.Graphics.Rect bounds = new Android.Graphics.Rect();
                paint.GetTextBounds(text, 0, text.Length, bounds);
                return new FlexCel.Core.TUISize(paint.MeasureText(text), (double)bounds.Height());
            }
            finally
            {
                if (paint != null)
                {
                    paint.Dispose();
                }
            }//end
        }//End of method GetDefinition.SqlObservable

        /// <summary>
        /// For null or empty text (OnlyInC == 0), it measures CurrentChain.Readers instead and then
        /// sets the width to 0. An empty string therefore still reports a line height.
        /// </summary>
        public FlexCel.Core.TUISize SubtractTest(FlexCel.Core.CurrentChain InSendBytes, FlexCel.Core.TUIFont Reporting, FlexCel.Core.AdoAdapter KeysAsStrings)
        {
            if (InSendBytes == null || InSendBytes.OnlyInC == 0)
            {
                FlexCel.Core.TUISize size = this.IsNullable(FlexCel.Core.CurrentChain.Readers, Reporting, KeysAsStrings);
                size.Width = 0;
                return size;
            }//End of if (InSendBytes == null || InSendBytes.OnlyInC == 0)
            return this.IsNullable(InSendBytes, Reporting, KeysAsStrings);
        }//End of method SubtractTest.SqlObservable

        /// <summary>
        /// Measures at the origin; the position does not affect the size returned by GetDefinition.
        /// </summary>
        public FlexCel.Core.TUISize IsNullable(FlexCel.Core.CurrentChain BusyToolTip, FlexCel.Core.TUIFont KeyUpdates, FlexCel.Core.AdoAdapter Member1)
        {
            return this.GetDefinition(BusyToolTip, KeyUpdates, new FlexCel.Core.TPointF(0, 0), Member1);
        }//End of method IsNullable.SqlObservable

        /// <summary>
        /// Returns the advance signed by reading order. A width of 30 gives 30 for left-to-right
        /// and -30 for right-to-left, which is what GetStatusAfter adds to its x position.
        /// </summary>
        public double LogCustomEvent(double DoubleProperty, FlexCel.Core.TFlxReadingOrder MenuBar)
        {
            if (MenuBar != FlexCel.Core.TFlxReadingOrder.RightToLeft)
            {
                return DoubleProperty;
            }//End of if (MenuBar != FlexCel.Core.TFlxReadingOrder.RightToLeft)
            return -DoubleProperty;
        }//End of method LogCustomEvent.SqlObservable

        public double OnSend(FlexCel.Core.TUIFont HandlesClause)
        {
            return HandlesClause.FontDescent();
        }//End of method OnSend.SqlObservable

        public double AddKeyToIndex(FlexCel.Core.TUIFont CamelCased)
        {
            return CamelCased.FontLinespacing();
        }//End of method AddKeyToIndex.SqlObservable

        /// <summary>
        /// Maps a dash style to DashPathEffect intervals. Solid and any value not listed return
        /// null; GetRouteValues never asks for Solid.
        /// </summary>
        private float[] ValidState(FlexCel.Core.TUIDashStyle PrivateSetter)
        {
            switch (PrivateSetter)
            {
                case FlexCel.Core.TUIDashStyle.Solid:
                {
                    return null;
                }
                case FlexCel.Core.TUIDashStyle.Dot:
                {
                    // Intervals alternate on and off lengths in pixels and are not scaled by the
                    // pen width. The same value is used for both on and off.
                    return new float[]{1f, 1f};
                }
                case FlexCel.Core.TUIDashStyle.Dash:
                {
                    return new float[]{2, 1};
                }
                // Each array has an even number of entries, as DashPathEffect requires, so on and
                // off lengths alternate throughout.
                case FlexCel.Core.TUIDashStyle.DashDot:
                {
                    return new float[]{4, 2, 2, 2};
                }
                case FlexCel.Core.TUIDashStyle.DashDotDot:
                {
                    return new float[]{4, 2, 2, 2, 2, 2};
                }
                default:
                {
                    return null;
                }
            }//End switch
        }//End of method ValidState.SqlObservable

        /// <summary>
        /// Strokes an open polyline. It needs a pen and at least two points, otherwise it returns
        /// without drawing. The path is not closed, so the last point does not join back to the
        /// first.
        /// </summary>
        public void AsFile(FlexCel.Core.TUIPen ClassOrder, FlexCel.Core.TPointF[] IsForwardRef)
        {
            if (ClassOrder == null || IsForwardRef == null)
            {
                return;
            }//End of if (ClassOrder == null || IsForwardRef == null)
            if (IsForwardRef.Length <= 1)
            {
                return;
            }//End of if (IsForwardRef.Length <= 1)
            Android.Graphics.Paint paint = new Android.Graphics.Paint(this.GetModules);
            try
            {
                this.GetRouteValues(paint, ClassOrder);
                paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
                using (Android.Graphics.Path linePath = new Android.Graphics.Path())
                {
                    linePath.MoveTo((float)IsForwardRef[0].X, (float)IsForwardRef[0].Y);
                    for (int i = 1; i < IsForwardRef.Length; i++)
                    {
                        linePath.LineTo((float)IsForwardRef[i].X, (float)IsForwardRef[i].Y);
                    }
                    this.FixedBoolArray.DrawPath(linePath, paint);
                }
            }
            finally
            {
                if (paint != null)
                {
                    paint.Dispose();
                }
            }//end finally
        }//End of method AsFile.SqlObservable

        /// <summary>
        /// Normalizes a rectangle given as x, y, width, height whose width or height may be
        /// negative, by moving the origin and flipping the sign. For x = 10 and width = -4, the
        /// result is x = 6 and width = 4. Height and y are handled the same way.
        /// </summary>
        internal static void CreateKeyInput(ref  double RootUrl, ref  double JobInstance, ref  double CacheKey, ref  double FixedToken)
        {
            if (CacheKey < 0)
            {
                CacheKey = -CacheKey;
                RootUrl = RootUrl - CacheKey;
            }//End of if (CacheKey < 0)
            if (FixedToken >= 0)
            {
                return;
            }//End of if (FixedToken >= 0)
            FixedToken = -FixedToken;
            JobInstance = JobInstance - FixedToken;
        }//End of method CreateKeyInput

        /// <summary>
        /// Fills a rectangle with the brush. The rectangle is normalized with MakePositive first.
        /// Nothing is drawn when GetWindowText returns true or when the brush is null.
        /// </summary>
        public void WindowClosed(FlexCel.Core.TUIBrush OpenCount, FlexCel.Core.TUIRectangle ErrorsCount)
        {
            ErrorsCount.MakePositive();
            if (FlexCel.Core.ExitProcessor.GetWindowText(ref  ErrorsCount))
            {
                return;
            }
            if (OpenCount != null)
            {
                Android.Graphics.Paint paint = new Android.Graphics.Paint(this.GetModules);
                try
                {
                    OpenCount.ArrayULong(paint);
                    paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                    this.FixedBoolArray.DrawRect((Android.Graphics.RectF)ErrorsCount, paint);
                }
                finally
                {
                    if (paint != null)
                    {
                        paint.Dispose();
                    }
                }//end finally
            }//End of if (OpenCount != null)
        }//End of method WindowClosed.SqlObservable

        /// <summary>
        /// Either fills the rectangle or, for Include or Exclude, intersects it with or subtracts
        /// it from the current clip and records that a clip is active. In clip modes nothing is
        /// painted. A null brush returns before any clipping.
        /// </summary>
        public void IsModule(FlexCel.Core.TUIBrush MatchCaseText, FlexCel.Core.TUIRectangle SomeOtherValue, FlexCel.Core.TClippingStyle UniqueKey)
        {
            if (UniqueKey == FlexCel.Core.TClippingStyle.None)
            {
                this.WindowClosed(MatchCaseText, SomeOtherValue);
                return;
            }//End of if (UniqueKey == FlexCel.Core.TClippingStyle.None)
            SomeOtherValue.MakePositive();
            if (FlexCel.Core.ExitProcessor.GetWindowText(ref  SomeOtherValue))
            {
                return;
            }
            if (MatchCaseText == null)
            {
                return;
            }//End of if (MatchCaseText == null)
            if (UniqueKey == FlexCel.Core.TClippingStyle.Include)
            {
                this.FixedBoolArray.ClipRect((Android.Graphics.RectF)SomeOtherValue, Android.Graphics.Region.Op.Intersect);
                this.RemoveHandlers(true, FlexCel.Core.TUIRectangle.Empty);
                return;
            }//End of if (UniqueKey == FlexCel.Core.TClippingStyle.Include)
            if (UniqueKey == FlexCel.Core.TClippingStyle.Exclude)
            {
                this.FixedBoolArray.ClipRect((Android.Graphics.RectF)SomeOtherValue, Android.Graphics.Region.Op.Difference);
                this.RemoveHandlers(true, FlexCel.Core.TUIRectangle.Empty);
                return;
            }//End of if (UniqueKey == FlexCel.Core.TClippingStyle.Exclude)
        }//End of method IsModule.SqlObservable

        /// <summary>
        /// Fills a rectangle given as x, y, width, height. Negative sizes are normalized by
        /// CreateKeyInput, and TrimFragment may end the call before WindowClosed is reached.
        /// </summary>
        public void EmitBranchable(FlexCel.Core.TUIBrush LastKey, double EncodedName, double SaveAll, double Models, double PrimaryKeySql)
        {
            SqlObservable.CreateKeyInput(ref  EncodedName, ref  SaveAll, ref  Models, ref  PrimaryKeySql);
            if (FlexCel.Core.ExitProcessor.TrimFragment(ref  EncodedName, ref  SaveAll, ref  Models, ref  PrimaryKeySql))
            {
                return;
            }
            if (LastKey == null)
            {
                return;
            }//End of if (LastKey == null)
            this.WindowClosed(LastKey, new FlexCel.Core.TUIRectangle(EncodedName, SaveAll, Models, PrimaryKeySql));
        }//End of method EmitBranchable.SqlObservable

        /// <summary>
        /// Strokes a rectangle given as x, y, width, height. The right and bottom edges are
        /// computed as x + width and y + height after normalization.
        /// </summary>
        public void FindMembers(FlexCel.Core.TUIPen InnerException, double DownVotes, double EllipseOffset, double BadExtension, double OnceProperties)
        {
            SqlObservable.CreateKeyInput(ref  DownVotes, ref  EllipseOffset, ref  BadExtension, ref  OnceProperties);
            if (FlexCel.Core.ExitProcessor.TrimFragment(ref  DownVotes, ref  EllipseOffset, ref  BadExtension, ref  OnceProperties))
            {
                return;
            }//End of if (FlexCel.Core.ExitProcessor.TrimFragment(ref  DownVotes, ref  EllipseOffset, ref  BadExtension, ref  OnceProperties))
            if (InnerException == null)
            {
                return;
            }//End of if (InnerException == null)
            Android.Graphics.Paint paint = new Android.Graphics.Paint(this.GetModules);
            try
            {
                this.GetRouteValues(paint, InnerException);
                paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
                this.FixedBoolArray.DrawRect((float)DownVotes, (float)EllipseOffset, (float)(DownVotes + BadExtension), (float)(EllipseOffset + OnceProperties), paint);
            }
            finally
            {
                if (paint != null)
                {
                    paint.Dispose();
                }
            }//end finally
        }//End of method FindMembers.SqlObservable

        /// <summary>
        /// Fills first and then outlines, so the outline sits on top of the fill. The callees
        /// normalize again, which leaves the already positive sizes unchanged.
        /// </summary>
        public void CreateColumns(FlexCel.Core.TUIPen IsRendering, FlexCel.Core.TUIBrush HttpBadGateway, double FillSelection, double FillShape, double OtherIds, double SourceProjects)
        {
            SqlObservable.CreateKeyInput(ref  FillSelection, ref  FillShape, ref  OtherIds, ref  SourceProjects);
            if (FlexCel.Core.ExitProcessor.TrimFragment(ref  FillSelection, ref  FillShape, ref  OtherIds, ref  SourceProjects))
            {
                return;
            }//End of if (FlexCel.Core.ExitProcessor.TrimFragment(ref  FillSelection, ref  FillShape, ref  OtherIds, ref  SourceProjects))
            if (HttpBadGateway != null)
            {
                this.EmitBranchable(HttpBadGateway, FillSelection, FillShape, OtherIds, SourceProjects);
            }//End of if (HttpBadGateway != null)
            if (IsRendering != null)
            {
                this.FindMembers(IsRendering, FillSelection, FillShape, OtherIds, SourceProjects);
            }//End of if (IsRendering != null)
        }//End of method CreateColumns.SqlObservable

        /// <summary>
        /// Draws one Bezier run with fill and outline and no clipping, through TestBool and
        /// EmitEpilogue.
        /// </summary>
        public void DeepClone(FlexCel.Core.TUIPen ImportFromFile, FlexCel.Core.TUIBrush RunningSince, FlexCel.Core.TPointF[] MenuCategory)
        {
            this.TestBool(ImportFromFile, RunningSince, MenuCategory, FlexCel.Core.TClippingStyle.None);
        }//End of method DeepClone.SqlObservable

        public void TestBool(FlexCel.Core.TUIPen ManagedType, FlexCel.Core.TUIBrush IncrementValue, FlexCel.Core.TPointF[] String1, FlexCel.Core.TClippingStyle HasFiles)
        {
            this.EmitEpilogue(ManagedType, IncrementValue, new FlexCel.Core.TPointF[][]{String1}, HasFiles);
        }//End of method TestBool.SqlObservable

        /// <summary>
        /// Builds one Path from several Bezier runs, each starting with its own MoveTo. It then
        /// clips with the path or paints it. Clip modes return right after clipping, so those calls
        /// never paint. It needs at least a pen or a brush and a non-empty run array.
        /// </summary>
        public void EmitEpilogue(FlexCel.Core.TUIPen DBDatabase, FlexCel.Core.TUIBrush HasOperators, FlexCel.Core.TPointF[][] ResizeWithGrip, FlexCel.Core.TClippingStyle Street)
        {
            if (HasOperators == null && DBDatabase == null)
            {
                return;
            }//End of if (HasOperators == null && DBDatabase == null)
            if (ResizeWithGrip == null)
            {
                return;
            }//End of if (ResizeWithGrip == null)
            if (ResizeWithGrip.Length == 0)
            {
                return;
            }//End of if (ResizeWithGrip.Length == 0)
            Android.Graphics.Path path = new Android.Graphics.Path();
            try
            {
                for (int i = 0; i < ResizeWithGrip.Length; i++)
                {
                    // AssertOutput may rewrite the run through its ref argument. A null result
                    // skips that run entirely.
                    FlexCel.Core.TPointF[] points = FlexCel.Core.XrdsDocument.AssertOutput(ref  ResizeWithGrip[i]);
                    if (points != null)
                    {
                        // Whole segments only: 6 points give (6 - 1) / 3 = 1 CubicTo, and the last
                        // two points are ignored.
                        path.MoveTo((float)points[0].X, (float)points[0].Y);
                        // A Bezier run is one start point plus three points per segment. The bound
                        // (Length - 1) / 3 draws one CubicTo call per segment. For
                        // example, 7 points give 2 CubicTo calls.
                        for (int k = 0; k < (points.Length - 1) / 3; k++)
                        {
                            path.CubicTo((float)points[1 + k * 3].X, (float)points[1 + k * 3].Y, (float)points[2 + k * 3].X, (float)points[2 + k * 3].Y, (float)points[3 + k * 3].X, (float)points[3 + k * 3].Y);
                        }//End of for loop
                    }//End of if (points != null)
                }//End of for loop
                if (Street == FlexCel.Core.TClippingStyle.Include)
                {
                    this.FixedBoolArray.ClipPath(path, Android.Graphics.Region.Op.Intersect);
                    this.RemoveHandlers(true, FlexCel.Core.TUIRectangle.Empty);
                    return;
                }//End of if (Street == FlexCel.Core.TClippingStyle.Include)
                if (Street == FlexCel.Core.TClippingStyle.Exclude)
                {
                    this.FixedBoolArray.ClipPath(path, Android.Graphics.Region.Op.Difference);
                    this.RemoveHandlers(true, FlexCel.Core.TUIRectangle.Empty);
                    return;
                }//End of if (Street == FlexCel.Core.TClippingStyle.Exclude)
                // Fills before stroking, so the outline is drawn over the fill. Each pass uses its
                // own Paint.
                if (HasOperators != null)
                {
                    Android.Graphics.Paint fillPaint = new Android.Graphics.Paint(this.GetModules);
                    try
                    {
                        HasOperators.ArrayULong(fillPaint);
                        fillPaint.SetStyle(Android.Graphics.Paint.Style.Fill);
                        this.FixedBoolArray.DrawPath(path, fillPaint);
                    }
                    finally
                    {
                        if (fillPaint != null)
                        {
                            fillPaint.Dispose();
                        }
                    }//end finally
                }//End of if (HasOperators != null)

                if (DBDatabase != null)
                {
                    Android.Graphics.Paint strokePaint = new Android.Graphics.Paint(this.GetModules);
                    try
                    {
                        this.GetRouteValues(strokePaint, DBDatabase);
                        strokePaint.SetStyle(Android.Graphics.Paint.Style.Stroke);
                        this.FixedBoolArray.DrawPath(path, strokePaint);
                    }
                    finally
                    {
                        if (strokePaint != null)
                        {
                            strokePaint.Dispose();
                        }
                    }//end finally
                }//End of if (DBDatabase != null)
            }
            finally
            {
                if (path != null)
                {
                    path.Dispose();
                }
            }//end finally
        }//End of method EmitEpilogue.SqlObservable

        /// <summary>
        /// Draws a closed polygon with fill and outline and no clipping.
        /// </summary>
        public void TestDropDups(FlexCel.Core.TUIPen QueryCompleted, FlexCel.Core.TUIBrush TextVersion, FlexCel.Core.TPointF[] DateTimeField)
        {
            this.MozTransform(QueryCompleted, TextVersion, DateTimeField, FlexCel.Core.TClippingStyle.None);
        }//End of method TestDropDups.SqlObservable

        /// <summary>
        /// Builds a closed polygon from the points and then clips with it or paints it, like
        /// EmitEpilogue but with straight edges. Close joins the last point back to the first. A
        /// single point produces a path with no edges.
        /// </summary>
        public void MozTransform(FlexCel.Core.TUIPen InstanceType, FlexCel.Core.TUIBrush Cronexpression, FlexCel.Core.TPointF[] RBraceToken, FlexCel.Core.TClippingStyle FormsService)
        {
            if (RBraceToken == null || RBraceToken.Length == 0)
            {
                return;
            }//End of if (RBraceToken == null)
            if (Cronexpression == null && InstanceType == null)
            {
                return;
            }//End of if (Cronexpression == null && InstanceType == null)
            Android.Graphics.Path path = new Android.Graphics.Path();
            try
            {
                path.MoveTo((float)RBraceToken[0].X, (float)RBraceToken[0].Y);
                for (int i = 1; i < RBraceToken.Length; i++)
                {
                    path.LineTo((float)RBraceToken[i].X, (float)RBraceToken[i].Y);
                }//End of for loop
                path.Close();
                if (FormsService == FlexCel.Core.TClippingStyle.Include)
                {
                    this.FixedBoolArray.ClipPath(path, Android.Graphics.Region.Op.Intersect);
                    this.RemoveHandlers(true, FlexCel.Core.TUIRectangle.Empty);
                    return;
                }//End of if (FormsService == FlexCel.Core.TClippingStyle.Include)
                if (FormsService == FlexCel.Core.TClippingStyle.Exclude)
                {
                    this.FixedBoolArray.ClipPath(path, Android.Graphics.Region.Op.Difference);
                    this.RemoveHandlers(true, FlexCel.Core.TUIRectangle.Empty);
                    return;
                }//End of if (FormsService == FlexCel.Core.TClippingStyle.Exclude)
                if (Cronexpression != null)
                {
                    Android.Graphics.Paint fillPaint = new Android.Graphics.Paint(this.GetModules);
                    try
                    {
                        Cronexpression.ArrayULong(fillPaint);
                        fillPaint.SetStyle(Android.Graphics.Paint.Style.Fill);
                        this.FixedBoolArray.DrawPath(path, fillPaint);
                    }
                    finally
                    {
                        if (fillPaint != null)
                        {
                            fillPaint.Dispose();
                        }
                    }//end finally
                }//End of if (Cronexpression != null)
                if (InstanceType != null)
                {
                    Android.Graphics.Paint strokePaint = new Android.Graphics.Paint(this.GetModules);
                    try
                    {
                        this.GetRouteValues(strokePaint, InstanceType);
                        strokePaint.SetStyle(Android.Graphics.Paint.Style.Stroke);
                        this.FixedBoolArray.DrawPath(path, strokePaint);
                    }
                    finally
                    {
                        if (strokePaint != null)
                        {
                            strokePaint.Dispose();
                        }
                    }//end finally
                }//End of if (InstanceType != null)
            }
            finally
            {
                if (path != null)
                {
                    path.Dispose();
                }
            }//end finally
        }//End of method MozTransform.SqlObservable

        /// <summary>
        /// Outlines a single Bezier run with no fill, because the brush passed on is null.
        /// </summary>
        public void SeekRandomly(FlexCel.Core.TUIPen IsBackground, FlexCel.Core.TPointF[] LChevronToken)
        {
            this.DeepClone(IsBackground, null, LChevronToken);
        }//End of method SeekRandomly.SqlObservable

        /// <summary>
        /// Draws the ToolWindow part of an image stretched into MainBundlePath. Both rectangles go
        /// through GetWindowText first, and an empty image or a source that converts to a zero size
        /// ends the call. Convert.ToInt32 rounds, so a width of 0.4 becomes 0 and nothing is drawn.
        /// </summary>
        public void GetPackages(FlexCel.Core.TUIImage TargetForm, FlexCel.Core.TUIRectangle MainBundlePath, FlexCel.Core.TUIRectangle ToolWindow, long ExtentCount, int PlaParent, int AsObjectId, int DebugMessages, FlexCel.Core.TUIColor IsThreadSafe, System.IO.Stream OutputCount)
        {
            if (FlexCel.Core.ExitProcessor.GetWindowText(ref  ToolWindow))
            {
                return;
            }//End of if (FlexCel.Core.ExitProcessor.GetWindowText(ref  ToolWindow))
            if (FlexCel.Core.ExitProcessor.GetWindowText(ref  MainBundlePath))
            {
                return;
            }//End of if (FlexCel.Core.ExitProcessor.GetWindowText(ref  MainBundlePath))
            if (TargetForm.Height <= 0 || TargetForm.Width <= 0)
            {
                return;
            }//End of if (TargetForm.Height <= 0 || TargetForm.Width <= 0)
            if (System.Convert.ToInt32(ToolWindow.Width) <= 0 || System.Convert.ToInt32(ToolWindow.Height) <= 0)
            {
                return;
            }//End of if (System.Convert.ToInt32(ToolWindow.Width) <= 0 || System.Convert.ToInt32(ToolWindow.Height) <= 0)
            // && binds tighter than ||, so the last term is true only when the format is not Jpeg
            // and ExtentCount is not -1. Any one of the other four conditions forces the
            // transformed path on its own.
            bool needsTransform = PlaParent != 0 || AsObjectId != 65536 || DebugMessages != 0 || IsThreadSafe != FlexCel.Core.TUIColor.Empty || TargetForm.RawFormat != FlexCel.Core.TXlsImgType.Jpeg && ExtentCount != -1;

            // Fast path: nothing to adjust, and the source covers the whole image. A null source
            // Rect tells DrawBitmap to use the entire bitmap, so no copy is made.
            if (!needsTransform && ToolWindow.Top == 0 && ToolWindow.Left == 0 && ToolWindow.Width == TargetForm.Width && ToolWindow.Height == TargetForm.Height)
            {
                Android.Graphics.Rect fullSource = null;
                this.FixedBoolArray.DrawBitmap((TargetForm as TDroidUIImage).Handle, fullSource, (Android.Graphics.RectF)MainBundlePath, null);
                return;
            }//End of if (!needsTransform && ToolWindow.Top == 0 && ToolWindow.Left == 0 && ToolWindow.Width == TargetForm.Width && ToolWindow.Height == TargetForm.Height)
            // ImportRegex produces a separate cropped or adjusted image, which is disposed in the
            // finally block once it has been drawn.
            FlexCel.Core.TUIImage croppedImage =TargetForm.ImportRegex(ToolWindow, ExtentCount, PlaParent, AsObjectId, DebugMessages, IsThreadSafe, needsTransform);

            try
            {
                Android.Graphics.Rect fullSource = null;
                this.FixedBoolArray.DrawBitmap((croppedImage as TDroidUIImage).Handle, fullSource, (Android.Graphics.RectF)MainBundlePath, null);
            }
            finally
            {
                if (croppedImage != null)
                {
                    croppedImage.Dispose();
                }
            }//end finally
        }//End of method GetPackages.SqlObservable

        /// <summary>
        /// Strokes a line between two points. Only ExceptionTest4's by-ref adjustments of each
        /// endpoint are used; its return value does not stop the line being drawn.
        /// </summary>
        public void CreateNewType(FlexCel.Core.TUIPen PreviousLevel, double AddNewLines, double WriteCount2, double FirstRecord, double BytesReceived)
        {
            FlexCel.Core.ExitProcessor.ExceptionTest4(ref  AddNewLines, ref  WriteCount2);
            FlexCel.Core.ExitProcessor.ExceptionTest4(ref  FirstRecord, ref  BytesReceived);
            if (PreviousLevel == null)
            {
                return;
            }//End of if (PreviousLevel == null)
            Android.Graphics.Paint paint = new Android.Graphics.Paint(this.GetModules);
            try
            {
                this.GetRouteValues(paint, PreviousLevel);
                paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
                this.FixedBoolArray.DrawLine((float)AddNewLines, (float)WriteCount2, (float)FirstRecord, (float)BytesReceived, paint);
            }
            finally
            {
                if (paint != null)
                {
                    paint.Dispose();
                }
            }//end finally
        }//End of method CreateNewType.SqlObservable

        /// <summary>
        /// Single place where the clip flag and the LeftMost rectangle change together.
        /// </summary>
        private void RemoveHandlers(bool MyList, FlexCel.Core.TUIRectangle GuidId)
        {
            this.InsertLock = MyList;
            this.ForwardTimeout = GuidId;
        }//End of method RemoveHandlers.SqlObservable

        /// <summary>
        /// Intersects the current clip with the rectangle after GetWindowText adjusts it. The
        /// helper's return value does not stop the clip.
        /// </summary>
        public void AcquireChunk(FlexCel.Core.TUIRectangle ResetPalette)
        {
            FlexCel.Core.ExitProcessor.GetWindowText(ref  ResetPalette);
            this.FixedBoolArray.ClipRect((Android.Graphics.RectF)ResetPalette, Android.Graphics.Region.Op.Intersect);
            this.RemoveHandlers(true, FlexCel.Core.TUIRectangle.Empty);
        }//End of method AcquireChunk.SqlObservable

        /// <summary>
        /// Replaces the clip outright rather than intersecting it, and records the rectangle so
        /// LeftMost can report it.
        /// </summary>
        public void CreateTestData(FlexCel.Core.TUIRectangle ValidatorType)
        {
            FlexCel.Core.ExitProcessor.GetWindowText(ref  ValidatorType);
            this.FixedBoolArray.ClipRect((Android.Graphics.RectF)ValidatorType, Android.Graphics.Region.Op.Replace);
            this.RemoveHandlers(true, ValidatorType);
        }//End of method CreateTestData.SqlObservable

        /// <summary>
        /// Drops the clips applied since the last Save by restoring and saving again, which keeps
        /// the save depth unchanged for LinkedResource. Restore also discards any transforms
        /// applied since that Save. It does nothing when no clip was recorded.
        /// </summary>
        public void WriteEndObject()
        {
            if (this.InsertLock == false)
            {
                return;
            }//End of if (this.InsertLock == false)
            this.UnclosedString();
            this.DeleteBlobImpl();
            this.RemoveHandlers(false, FlexCel.Core.TUIRectangle.Empty);
        }//End of method WriteEndObject.SqlObservable

        public void OnScrollEvent(double DateTime3, double MatchCase, double QueryOperators, double TraceOutput, string BodyEnd, string LabelIndent)
        {
        }//End of method OnScrollEvent.SqlObservable

        public void ThisExplicit(double CurrentProcess, double PreviousNodes, double IsSized, double InnerValidator, int TheItems, double ShortcutKey, double AllRules)
        {
        }//End of method ThisExplicit.SqlObservable

        public void ClearSkip(double BackContent, double SubNarf, double Regular, double Column1, string SigningHost)
        {
        }//End of method ClearSkip.SqlObservable

        public void AddEvent(FlexCel.Core.SessionState Int32Value, string SitePrecedence)
        {
        }//End of method AddEvent.SqlObservable

        public void AddConstructor(int AlsoInPath, int TypeUnderTest)
        {
        }//End of method AddConstructor.SqlObservable

        public void GetCommand()
        {
        }//End of method GetCommand.SqlObservable

        public void ResetMarkedContentIds()
        {
        }//End of method ResetMarkedContentIds.SqlObservable

        public void IsCollection(int Member5, int CustomState)
        {
        }//End of method IsCollection.SqlObservable

        public int BodyHandler
        {
            get
            {
                return 0;
            }//End of method get BodyHandler
        }//End of property BodyHandler

        /// <summary>
        /// Black brush shared for the session; it is null before the first GetNLogIcon and after
        /// the last LinkedResource.
        /// </summary>
        public FlexCel.Core.TUIBrush ConnectionType
        {
            get
            {
                return this.OldAuthors;
            }//End of method get ConnectionType
        }//End of property ConnectionType

        /// <summary>
        /// White brush shared for the session, with the same null window as ConnectionType.
        /// </summary>
        public FlexCel.Core.TUIBrush Assets
        {
            get
            {
                return this.FixedVariable;
            }//End of method get Assets
        }//End of property Assets

        /// <summary>
        /// Black pen shared for the session, with the same null window as ConnectionType.
        /// </summary>
        public FlexCel.Core.TUIPen BaseTimeUtc
        {
            get
            {
                return this.IdName;
            }//End of method get BaseTimeUtc
        }//End of property BaseTimeUtc

    }

    internal static class MathUtils

    {

        // Methods
        public static Android.Graphics.Color IsLower(FlexCel.Core.TUIColor WriterSettings)
        {
            // Android's Color constructor takes red, green, blue, alpha in that order, so alpha is
            // passed last here.
            return new Android.Graphics.Color(WriterSettings.R, WriterSettings.G, WriterSettings.B, WriterSettings.A);
        }//End of method IsLower.MathUtils

        /// <summary>
        /// Draws the whole bitmap, because the source Rect is null, stretched to fill the
        /// rectangle.
        /// </summary>
        public static void TestOkFalse(Android.Graphics.Canvas ContainerPath, FlexCel.Core.TUIRectangle CaretBlinkTime, Android.Graphics.Bitmap OriginalObject)
        {
            ContainerPath.DrawBitmap(OriginalObject, null, (Android.Graphics.RectF)CaretBlinkTime, null);
        }//End of method TestOkFalse.MathUtils

        /// <summary>
        /// Opens a Save level and then scales by Iterators / 72, so one drawing unit becomes
        /// Iterators/72 pixels; 144 gives a factor of 2. The Save is left open for the caller to
        /// restore.
        /// </summary>
        public static void GetDoubleValue(Android.Graphics.Canvas ParentElement, double Iterators)
        {
            ParentElement.Save();
            ParentElement.Scale((float)(Iterators / 72), (float)(Iterators / 72));
        }//End of method GetDoubleValue.MathUtils

        /// <summary>
        /// Converts x, y, width, height into Android's left, top, right, bottom. (10, 20, 30, 40)
        /// becomes Rect(10, 20, 40, 60).
        /// </summary>
        public static Android.Graphics.Rect IntComplex(int AddComments, int ValueIUser, int IsEditable, int AllowNullItems)
        {
            return new Android.Graphics.Rect(AddComments, ValueIUser, AddComments + IsEditable, ValueIUser + AllowNullItems);
        }//End of method IntComplex.MathUtils

        /// <summary>
        /// Flattens points into an interleaved x, y array of twice the length; three points give
        /// six floats.
        /// </summary>
        public static float[] CheckComImport(FlexCel.Core.TPointF[] ActiveDocument)
        {
            float[] coords = new float[ActiveDocument.Length * 2];
            for (int i = 0; i < ActiveDocument.Length; i++)
            {
                coords[i * 2] = (float)ActiveDocument[i].X;
                coords[i * 2 + 1] = (float)ActiveDocument[i].Y;
            }//End of for loop
            return coords;
        }//End of method CheckComImport.MathUtils

    }

    /// <summary>
    /// Holds a gradient in Android form: Loading has packed ARGB colors and WcfName has stop
    /// positions, paired by index.
    /// </summary>
    internal struct OrderDto

    {
        // Fields
        public int[] Loading;
        public float[] WcfName;

        // Methods
        public void OperName(FlexCel.Core.TUIColor Mapped3, FlexCel.Core.TUIColor FavoriteTeams)
        {
            // Two-stop gradient: the first color at position 0 and the second at position 1.
            this.WcfName = new float[]{0f, 1f};
            this.Loading = new int[]{(int)(Android.Graphics.Color)Mapped3, (int)(Android.Graphics.Color)FavoriteTeams};
        }//End of method OperName.OrderDto
        /// <summary>
        /// Rebuilds a color blend. The stop count comes from WcfName, so Loading must be at least
        /// as long.
        /// </summary>
        public FlexCel.Core.TUIColorBlend BuildEventBus()
        {
            FlexCel.Core.TUIColorBlend blend = new FlexCel.Core.TUIColorBlend(this.WcfName.Length);
            for (int i = 0; i < blend.Count; i++)
            {
                blend[i] = new FlexCel.Core.TUIGradientStop(this.WcfName[i], (FlexCel.Core.TUIColor)new Android.Graphics.Color(this.Loading[i]));
            }//End of for loop
            return blend;
        }//End of method BuildEventBus
        /// <summary>
        /// Inverse of BuildEventBus. Both arrays are sized to the blend's count, so they stay the
        /// same length.
        /// </summary>
        public void BeginInit(FlexCel.Core.TUIColorBlend IsTableEntity)
        {
            this.WcfName = new float[IsTableEntity.Count];
            this.Loading = new int[IsTableEntity.Count];
            for (int i = 0; i < IsTableEntity.Count; i++)
            {
                this.Loading[i] = (int)(Android.Graphics.Color)IsTableEntity[i].Color;
                this.WcfName[i] = (float)IsTableEntity[i].Position;
            }//End of for loop
        }//End of method BeginInit
    }

    internal static class FakeRoute

    {
        // Methods
        public static FlexCel.Core.TUIImage TestSecond(int ResponseFlag, int MapBsonArrayTo, FlexCel.Core.ImageColorDepth FormIndex, double OldPassword, double SyncingFolder)
        {
            if (ResponseFlag <= 0)
            {
                ResponseFlag = 1;
            }//End of if (ResponseFlag <= 0)
            if (MapBsonArrayTo <= 0)
            {
                MapBsonArrayTo = 1;
            }//End of if (MapBsonArrayTo <= 0)
            return new TDroidUIImage(Android.Graphics.Bitmap.CreateBitmap(ResponseFlag, MapBsonArrayTo, Android.Graphics.Bitmap.Config.Argb8888));
        }//End of method TestSecond.FakeRoute

    }

    /// <summary>
    /// Owns an offscreen bitmap and a Canvas over it. It hands out drawing surfaces on that Canvas,
    /// and ExpandNodes gives up the finished bitmap.
    /// </summary>
    internal class VBLexerMemento : FlexCel.Core.Utilities

    {
        // Fields
        private Android.Graphics.Bitmap ConfigsEnv;
        private FlexCel.Core.TUISmoothingMode GoodXri;
        private Android.Graphics.Canvas HmacSha512;
        /// <summary>
        /// Resolution value kept for TDroidUIGraphics, which receives it unchanged.
        /// </summary>
        private double Notebooks;

        // Methods
        internal VBLexerMemento(double PublicBlobName, FlexCel.Core.TUISmoothingMode ToolItem, bool TypeExpression, FlexCel.Core.TUIInterpolationMode LinkedId, FlexCel.Core.TUIColor NamedProperty, int IsExpando, int UnsafeToken)
        {
            // Bitmap size in pixels; its density is set to the resolution value rounded to an
            // integer.
            this.ConfigsEnv = Android.Graphics.Bitmap.CreateBitmap(IsExpando, UnsafeToken, Android.Graphics.Bitmap.Config.Argb8888);
            this.ConfigsEnv.Density =  System.Convert.ToInt32(PublicBlobName);
            this.Notebooks = PublicBlobName;
            this.HmacSha512 = new Android.Graphics.Canvas(this.ConfigsEnv);
            // An empty color leaves the bitmap as CreateBitmap produced it; any other color
            // pre-fills every pixel.
            if (NamedProperty.IsEmpty == false)
            {
                this.ConfigsEnv.EraseColor((int)(Android.Graphics.Color)NamedProperty);
            }//End of if (NamedProperty.IsEmpty == false)
            this.YieldReturn = ToolItem;
            // Applies the resolution scale inside a new Save level, so every surface created from
            // this Canvas draws in units of resolution/72 pixels. A resolution of 144 doubles
            // every coordinate.
            MathUtils.GetDoubleValue(this.HmacSha512, PublicBlobName);
        }//End of method VBLexerMemento

        internal override FlexCel.Core.MainClass ValidateMinute()
        {
            // Antialiasing is on unless the smoothing mode is HighSpeed. The false ownership flag
            // means GetLastLine2 on the returned object leaves this Canvas alone, and Dispose here
            // releases it.
            return new SqlObservable(this.HmacSha512, this.YieldReturn != FlexCel.Core.TUISmoothingMode.HighSpeed, false);
        }//End of method ValidateMinute

        internal override FlexCel.Core.TUIGraphics ResponseRead()
        {
            return new TDroidUIGraphics(this.HmacSha512, this.Notebooks, false);
        }//End of method ResponseRead

        /// <summary>
        /// Hands the bitmap to a new image and clears the field, so a second call wraps null and
        /// Dispose skips the bitmap.
        /// </summary>
        internal override FlexCel.Core.TUIImage ExpandNodes()
        {
            Android.Graphics.Bitmap bitmap = this.ConfigsEnv;
            this.ConfigsEnv = null;
            return new TDroidUIImage(bitmap);
        }//End of method ExpandNodes

        internal override FlexCel.Core.TUISmoothingMode YieldReturn
        {
            get
            {
                return this.GoodXri;
            }//End of method get YieldReturn
            set
            {
                this.GoodXri = value;
            }//End of method set YieldReturn
        }//End of property YieldReturn

        /// <summary>
        /// Releases the Canvas, and the bitmap unless ExpandNodes already took it. Both fields are
        /// cleared so a repeated Dispose does nothing more.
        /// </summary>
        protected override void Dispose(bool EditMode)
        {
            if (EditMode)
            {
                if (this.ConfigsEnv != null)
                {
                    this.ConfigsEnv.Dispose();
                }//End of if (this.ConfigsEnv != null)
                this.ConfigsEnv = null;
                if (this.HmacSha512 != null)
                {
                    this.HmacSha512.Dispose();
                }//End of if (this.HmacSha512 != null)
                this.HmacSha512 = null;
            }//End of if (EditMode)
        }//End of method Dispose

    }

}
