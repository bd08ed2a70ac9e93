/*
 * Draws onto a GDI+ Graphics through the toolkit's brush, pen, font and image types, casting each
 * to its GDI+ handle. FindToken and DispatchTo share a reference count: the first FindToken
 * creates the cached black and white brushes, the black pen and the two string formats, and the
 * matching final DispatchTo releases them. The text methods need FindToken first, because they use
 * those formats. Save and restore calls share a stack of graphics states and must be paired. Most
 * drawing calls first pass coordinates through RouteParameter checks and do nothing when the check
 * returns true.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Draw
{
    /// <summary>
    /// Wraps a GDI+ Graphics object for drawing.
    /// </summary>
    internal class ReferencedList : GuidGenerator
    {
        /// <summary>
        /// Creates a wrapper around a GDI+ Graphics object.
        /// </summary>
        /// <param name="Graphics">The Graphics object to draw on.</param>
        internal ReferencedList(Graphics Graphics)
        {
            g = Graphics;
            gs = new Stack<GraphicsState>();
        }

        /// <summary>
        /// Left-to-right text format, built by FindToken and used for drawing and measuring; null
        /// until FindToken and after the final DispatchTo.
        /// </summary>
        StringFormat FSf;
        /// <summary>
        /// Copy of FSf with the right-to-left direction flag added.
        /// </summary>
        StringFormat FRtlSf;



        Graphics g;

        private TUIBrush fBlackBrush;
        private TUIBrush fWhiteBrush;
        private TUIPen fBlackPen;
        /// <summary>
        /// Number of FindToken calls not yet matched by DispatchTo.
        /// </summary>
        private int CreateCount;

        /// <summary>
        /// States pushed by EndOfLine4 and popped by EndPeekMessage, last in first out.
        /// </summary>
        private Stack<GraphicsState> gs;
        /// <summary>
        /// LeftToRight and Context both use the left-to-right format; any other reading order gets
        /// the right-to-left one.
        /// </summary>
        private StringFormat MaybeDestroy(TFlxReadingOrder Order)
        {
            switch (Order)
            {
                case TFlxReadingOrder.LeftToRight:
                    return FSf;
                case TFlxReadingOrder.Context:
                    return FSf;
            }
            return FRtlSf;
        }

        public void FindToken()
        {
            CreateCount++;
            // Later calls only raise the count, so nested users share one set of objects.
            if (CreateCount > 1) return;
            fBlackBrush = TUISolidBrush.Create(Colors.Black);
            fWhiteBrush = TUISolidBrush.Create(Colors.White);
            fBlackPen = TUIPen.Create(Colors.Black);
            // GenericTypographic hands back a format that the using block disposes, so FSf keeps a
            // clone. If changing the clone throws, the clone is disposed and the field cleared
            // before the exception is rethrown.
            using (StringFormat sf = StringFormat.GenericTypographic)
            {
                FSf = (StringFormat)sf.Clone();
                try
                {
                    FSf.Alignment = StringAlignment.Near;
                    FSf.Trimming = StringTrimming.None;
                    FSf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    FSf.FormatFlags &= ~StringFormatFlags.LineLimit;
                    // LineAlignment Far places text so that the y coordinate marks its bottom edge
                    // rather than its top.
                    FSf.LineAlignment = StringAlignment.Far;
                }
                catch
                {
                    FSf.Dispose();
                    FSf = null;
                    throw;
                }

                // Cloning FSf after its settings are applied means the right-to-left format
                // inherits all of them.
                FRtlSf = (StringFormat)FSf.Clone();
                try
                {
                    FRtlSf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                catch
                {
                    FRtlSf.Dispose();
                    FRtlSf = null;
                    throw;
                }
            }
        }

        /// <summary>
        /// Disposes the objects used by the graphics wrapper.
        /// </summary>
        public void DispatchTo()
        {
            CreateCount--;
            // Resources are released only when the count falls to zero; with unbalanced calls the
            // count can go negative, and each further call repeats the release on fields that are
            // already null.
            if (CreateCount > 0) return;
            if (fBlackBrush != null) fBlackBrush.Dispose(); fBlackBrush = null;
            if (fWhiteBrush != null) fWhiteBrush.Dispose(); fWhiteBrush = null;
            if (fBlackPen != null) fBlackPen.Dispose(); fBlackPen = null;
            if (FSf != null) FSf.Dispose(); FSf = null;
            if (FRtlSf != null) FRtlSf.Dispose(); FRtlSf = null;
        }

        /// <summary>
        /// Returns the bounds of the drawing area, on which the graphics can draw
        /// </summary>
        public TUIRectangle Navigate
        {
            get { return g.ClipBounds; }
        }

        /// <summary>
        /// Rotates by the negated angle around the given point. Prepend applies the rotation before
        /// the existing transform, so it works in the caller's current coordinates.
        /// </summary>
        public void TrueAndFalse(double FontHeight, double EndpointFilter, double DateTimeNull)
        {
            if (RouteParameter.IsPluginLoaded(ref FontHeight, ref EndpointFilter)) return;
            // Graphics.Transform returns a copy, so the copy is disposed here and must be assigned
            // back for the change to take effect.
            using (Matrix Matrix = g.Transform)
            {
                Matrix.RotateAt((float)-DateTimeNull, new PointF((float)FontHeight, (float)EndpointFilter), MatrixOrder.Prepend);
                g.Transform = Matrix;
            }
        }

        /// <summary>
        /// Applies the current 2x3 affine matrix to the point: x' = m0*x + m2*y + m4 and y' = m1*x
        /// + m3*y + m5. For example, a pure translation by (10, 20) maps (1, 1) to (11, 21).
        /// </summary>
        public TPointF MatchEvaluator(TPointF RedirectUrl)
        {
            RouteParameter.TestPut(ref RedirectUrl);
            using (Matrix Matrix = g.Transform)
            {
                float[] m = Matrix.Elements;
                return new TPointF(m[0] * RedirectUrl.X + m[2] * RedirectUrl.Y + m[4], m[1] * RedirectUrl.X + m[3] * RedirectUrl.Y + m[5]);
            }
        }

        /// <summary>
        /// Returns the six matrix elements converted by PInvokeInfo.InsertAfter; the GDI+ copy of
        /// the matrix is disposed afterwards.
        /// </summary>
        public double[] CreateSeed()
        {
            using (Matrix Matrix = g.Transform)
            {
                return PInvokeInfo.InsertAfter(Matrix.Elements);
            }
        }

        /// <summary>
        /// Scales the current transform, prepended so the scale acts before any existing rotation
        /// or translation.
        /// </summary>
        public void PutIfAbsent(double IsModified, double IsFriend)
        {
            using (Matrix Matrix = g.Transform)
            {
                Matrix.Scale((float)IsModified, (float)IsFriend, MatrixOrder.Prepend);
                g.Transform = Matrix;
            }
        }

        public void TestQueryNotIn()
        {
            EndOfLine4();
        }

        public void SimpleEdit1()
        {
            EndPeekMessage();
        }

        /// <summary>
        /// Each push must be matched by one EndPeekMessage; popping with the stack empty makes
        /// Stack.Pop throw InvalidOperationException.
        /// </summary>
        public void EndOfLine4()
        {
            gs.Push(g.Save());
        }

        public void EndPeekMessage()
        {
            g.Restore(gs.Pop());
        }

        /// <summary>
        /// Needs FindToken to have run, since MaybeDestroy hands back the cached formats. Line
        /// feeds are swapped for NUL characters in a local copy; the caller's string is not
        /// changed.
        /// </summary>
        public void GetTagsFull(string ReqStream, TUIFont CompleteCalled, TUIBrush IsExtracted, double ParameterType, double ExpectedType, TFlxReadingOrder Wanted)
        {
            if (RouteParameter.IsPluginLoaded(ref ParameterType, ref ExpectedType)) return;
            ReqStream = ReqStream.Replace('\x0A', '\x00');
            g.DrawString(ReqStream, ((TGdipUIFont)CompleteCalled).Handle, ((IGdipUIBrush)IsExtracted).Handle, (float)ParameterType, (float)ExpectedType, MaybeDestroy(Wanted));
        }

        /// <summary>
        /// Either part is optional: a non-null brush fills the glyphs, and a non-null pen outlines
        /// them by drawing the text as a GraphicsPath. The fill comes first so the outline lies on
        /// top.
        /// </summary>
        public void StringAndNull(string RemotePath, TUIFont StatsPeriodSec, TUIPen ContentType, TUIBrush BuiltinType, double DependencyType, double Attendance, TFlxReadingOrder IndentChar)
        {
            if (RouteParameter.IsPluginLoaded(ref DependencyType, ref Attendance)) return;
            RemotePath = RemotePath.Replace('\x0A', '\x00');

            if (BuiltinType != null) g.DrawString(RemotePath, ((TGdipUIFont)StatsPeriodSec).Handle, ((IGdipUIBrush)BuiltinType).Handle, (float)DependencyType, (float)Attendance, MaybeDestroy(IndentChar));
            if (ContentType != null)
            {
                using (GraphicsPath gp = new GraphicsPath())
                {
                    // AddString takes the font size as an em size in world units, and the size in
                    // points is passed as that value.
                    gp.AddString(RemotePath, ((TGdipUIFont)StatsPeriodSec).FontFamily, (int)StatsPeriodSec.Style, (float)StatsPeriodSec.SizeInPoints, new PointF((float)DependencyType, (float)Attendance), MaybeDestroy(IndentChar));
                    g.DrawPath(((TGdipUIPen)ContentType).Handle, gp);
                }
            }
        }

        /// <summary>
        /// Measures from the given origin with the left-to-right format, whatever the reading
        /// order.
        /// </summary>
        public TUISize OnPrepared(string BasePath, TUIFont Unsafe, TPointF RuntimeValue)
        {
            RouteParameter.TestPut(ref RuntimeValue);
            return g.MeasureString(BasePath, ((TGdipUIFont)Unsafe).Handle, new PointF((float)RuntimeValue.X, (float)RuntimeValue.Y), FSf);
        }

        /// <summary>
        /// An empty or null string still returns the font's line height: "Mg" is measured for its
        /// height and the width is then set to 0.
        /// </summary>
        public TUISize GetSqlName(string ReadCallCount, TUIFont Quoting)
        {
            if (ReadCallCount == null || ReadCallCount.Length == 0)
            {
                TUISize r = ReadLineInfo("Mg", Quoting);
                r.Width = 0;
                return r;
            }
            return ReadLineInfo(ReadCallCount, Quoting);
        }

        public TUISize ReadLineInfo(string IssuedUtc, TUIFont SimpleProperty)
        {
            return g.MeasureString(IssuedUtc, ((TGdipUIFont)SimpleProperty).Handle, new PointF(0, 0), FSf);
        }

        public double TwoPartial(TUIFont HasBody)
        {
            return HasBody.FontDescent();
        }

        public double MapAliases(TUIFont Replacement)
        {
            return Replacement.FontLinespacing();
        }

        public void AddExtension(TUIPen TenantName, TPointF[] StatusLine)
        {
            // At least two points are needed to draw connected lines; with fewer, or with no pen,
            // nothing is drawn.
            if (TenantName == null || StatusLine == null || StatusLine.Length <= 1) return;
            PointF[] Points = PInvokeInfo.RemoveAccent(StatusLine);
            if (Points == null) return;
            g.DrawLines(((TGdipUIPen)TenantName).Handle, Points);
        }

        /// <summary>
        /// Turns a rectangle with negative width or height into an equivalent one with positive
        /// size by moving its origin. For example, x=10 and width=-4 become x=6 and width=4.
        /// </summary>
        internal static void GetViewSource(ref double Repeatcount, ref double RelativePath, ref double Instances, ref double Headliner)
        {
            if (Instances < 0)
            {
                Instances = -Instances;
                Repeatcount -= Instances;
            }
            if (Headliner < 0)
            {
                Headliner = -Headliner;
                RelativePath -= Headliner;
            }
        }

        public void CanInlineInto(TUIBrush MetadataType, TUIRectangle ShortcutKey)
        {
            // The rectangle is normalized before the check, so reversed corners still fill the
            // intended area.
            ShortcutKey.MakePositive();
            if (RouteParameter.OverloadName(ref ShortcutKey)) return;
            if (MetadataType != null) g.FillRectangle(((IGdipUIBrush)MetadataType).Handle, ShortcutKey);
        }

        /// <summary>
        /// With a clipping style other than None, nothing is painted: the rectangle is excluded
        /// from or intersected with the clip instead. A null brush returns before any clipping
        /// takes place.
        /// </summary>
        public void ScrollToLine(TUIBrush Ordinal, TUIRectangle GenericType, TClippingStyle IsUndecided)
        {
            GenericType.MakePositive();
            if (RouteParameter.OverloadName(ref GenericType)) return;
            if (Ordinal == null) return;
            if (IsUndecided == TClippingStyle.None)
            {
                g.FillRectangle(((IGdipUIBrush)Ordinal).Handle, GenericType);
                return;
            }
            using (GraphicsPath Path = new GraphicsPath())
            {
                Path.AddRectangle(GenericType);
                switch (IsUndecided)
                {
                    case TClippingStyle.Exclude:
                        g.SetClip(Path, CombineMode.Exclude);
                        break;
                    case TClippingStyle.Include:
                        g.SetClip(Path, CombineMode.Intersect);
                        break;
                }
            }
        }

        public void CheckedResolve(TUIBrush Adress, double AssemblyId, double Substring, double Picture, double NativeType)
        {
            GetViewSource(ref AssemblyId, ref Substring, ref Picture, ref NativeType);

            // The size is made positive first, so the check and the fill both see a normalized
            // rectangle.
            if (RouteParameter.CreditCard(ref AssemblyId, ref Substring, ref Picture, ref NativeType)) return;
            if (Adress == null) return;
            g.FillRectangle(((IGdipUIBrush)Adress).Handle, (float)AssemblyId, (float)Substring, (float)Picture, (float)NativeType);
        }

        public void SetServiceName(TUIPen Products, double UnderlyingName, double WordNavigator, double ArrayItemCount, double HttpPort)
        {
            GetViewSource(ref UnderlyingName, ref WordNavigator, ref ArrayItemCount, ref HttpPort);

            if (RouteParameter.CreditCard(ref UnderlyingName, ref WordNavigator, ref ArrayItemCount, ref HttpPort)) return;
            if (Products == null) return;
            g.DrawRectangle(((TGdipUIPen)Products).Handle, (float)UnderlyingName, (float)WordNavigator, (float)ArrayItemCount, (float)HttpPort);
        }

        /// <summary>
        /// The fill is drawn before the outline so that the border stays visible on top.
        /// </summary>
        public void HandleRequest(TUIPen Incoming, TUIBrush DateProperty, double InnerValidator, double IfRange, double IsAuthorized, double HasNamed)
        {
            GetViewSource(ref InnerValidator, ref IfRange, ref IsAuthorized, ref HasNamed);

            if (RouteParameter.CreditCard(ref InnerValidator, ref IfRange, ref IsAuthorized, ref HasNamed)) return;
            if (DateProperty != null) g.FillRectangle(((IGdipUIBrush)DateProperty).Handle, (float)InnerValidator, (float)IfRange, (float)IsAuthorized, (float)HasNamed);
            if (Incoming != null) g.DrawRectangle(((TGdipUIPen)Incoming).Handle, (float)InnerValidator, (float)IfRange, (float)IsAuthorized, (float)HasNamed);
        }

        public void CreateLayout(TUIPen Favorited, TUIBrush SysInfo, TPointF[] TextVersion)
        {
            ConstructUri(Favorited, SysInfo, TextVersion, TClippingStyle.None);
        }

        /// <summary>
        /// GDI+ Bezier curves need 3n+1 points. Shorter or uneven arrays are padded with copies of
        /// the last point: 2 points become 4, 5 become 7 and 9 become 10. A null array is not
        /// handled and throws on the length check.
        /// </summary>
        public void ConstructUri(TUIPen DeletedSize, TUIBrush MaxResults, TPointF[] PrimaryKey, TClippingStyle OptionalInput)
        {
            //B requirement: 4, 7, 10, 13, 16, 19...
            if (PrimaryKey.Length < 4 || (PrimaryKey.Length - 4) % 3 != 0)
            {
                int l = 4;
                if (PrimaryKey.Length > l) l = 7 + ((PrimaryKey.Length - 5) / 3) * 3;

                TPointF[] np = new TPointF[l];
                System.Array.Copy(PrimaryKey, np, PrimaryKey.Length);
                for (int i = PrimaryKey.Length; i < l; i++)
                    np[i] = PrimaryKey[PrimaryKey.Length - 1];

                PrimaryKey = np;
            }


            PointF[] Points = PInvokeInfo.RemoveAccent(PrimaryKey);
            if (Points == null) return;

            // Filling or clipping happens only with a brush; with a null brush the clip styles
            // have no effect.
            if (MaxResults != null)
            {
                using (GraphicsPath Path = new GraphicsPath())
                {
                    Path.AddBeziers(Points);
                    switch (OptionalInput)
                    {
                        case TClippingStyle.Exclude:
                            g.SetClip(Path, CombineMode.Exclude);
                            break;
                        case TClippingStyle.Include:
                            g.SetClip(Path, CombineMode.Intersect);
                            break;
                        default:
                            g.FillPath(((IGdipUIBrush)MaxResults).Handle, Path);
                            break;
                    }
                }
            }
            // The outline is drawn only in normal mode; clipping calls never stroke the curve.
            if (DeletedSize != null && OptionalInput == TClippingStyle.None) g.DrawBeziers(((TGdipUIPen)DeletedSize).Handle, Points);
        }

        public void TestBookmark(TUIPen UnderlyingList, TUIBrush LastExpr, TPointF[] SuperClassMap)
        {
            WrapAccessor(UnderlyingList, LastExpr, SuperClassMap, TClippingStyle.None);
        }

        /// <summary>
        /// Closed polygon with the same rules as ConstructUri: a brush fills it or sets the clip,
        /// and the pen outlines it only when the style is None.
        /// </summary>
        public void WrapAccessor(TUIPen CreateInstance, TUIBrush PeopleList, TPointF[] DatabaseReset, TClippingStyle LayoutNames)
        {
            PointF[] Points = PInvokeInfo.RemoveAccent(DatabaseReset);
            if (Points == null) return;
            if (PeopleList != null)
            {
                if (LayoutNames == TClippingStyle.None) g.FillPolygon(((IGdipUIBrush)PeopleList).Handle, Points);
                else using (GraphicsPath Path = new GraphicsPath())
                    {
                        // AddLines closes nothing by itself, but SetClip treats the path as a
                        // closed area.
                        Path.AddLines(Points);
                        switch (LayoutNames)
                        {
                            case TClippingStyle.Exclude:
                                g.SetClip(Path, CombineMode.Exclude);
                                break;
                            case TClippingStyle.Include:
                                g.SetClip(Path, CombineMode.Intersect);
                                break;
                        }
                    }
            }
            if (CreateInstance != null
                && LayoutNames == TClippingStyle.None)
                g.DrawPolygon(((TGdipUIPen)CreateInstance).Handle, Points);
        }

        /// <summary>
        /// Unlike ConstructUri, the points are not padded here, so the caller must pass a 3n+1
        /// array.
        /// </summary>
        public void TestIndexOf(TUIPen EndKey, TPointF[] ParentAssembly)
        {
            if (EndKey == null) return;
            PointF[] Points = PInvokeInfo.RemoveAccent(ParentAssembly);
            if (Points == null) return;

            g.DrawBeziers(((TGdipUIPen)EndKey).Handle, Points);
        }

        /// <summary>
        /// Draws the ClientUsername part of the image into the Append rectangle. JobHasFired, when
        /// not -1, packs a transparent color with red in the low byte, green in the next and blue
        /// in the third; for example 0x00FF0000 makes pure blue transparent.
        /// </summary>
        public void BuildRoute(TUIImage Information, TUIRectangle Append, TUIRectangle ClientUsername, long JobHasFired, int AddingSnapshot, int InfoMessages, int DisplayText, TUIColor ParentControl, System.IO.Stream ReaderStrategy)
        {
            if (RouteParameter.OverloadName(ref ClientUsername)) return;
            if (RouteParameter.OverloadName(ref Append)) return;
            if (Information.Height <= 0 || Information.Width <= 0) return;

            // The values AddingSnapshot 0, InfoMessages 65536, DisplayText 0 and an empty
            // ParentControl mean no color change; any other value routes drawing through
            // ImageAttributes.
            bool AdjustColors = AddingSnapshot != 0 || InfoMessages != 65536 || DisplayText != 0 || ParentControl != TUIColor.Empty;
            ImageAttributes ia = null;
            try
            {
                if (JobHasFired != -1)
                {
                    long Bkg = JobHasFired;
                    Color c = Color.FromArgb((int)(Bkg & 0xFF), (int)((Bkg & 0xFF00) >> 8), (int)((Bkg & 0x00FF0000) >> 16));
                    ia = new ImageAttributes();
                    ia.SetColorKey(c, c);
                }

                if (DisplayText != 0)
                {
                    if (ia == null) ia = new ImageAttributes();
                    // Gamma is in units of 1/65536, so 65536 gives a gamma of 1.0 and 32768 gives
                    // 0.5.
                    ia.SetGamma(((uint)DisplayText) / 65536f);
                }

                // The fast path is taken only when the whole image is drawn and no attributes are
                // needed. If GDI+ then fails with an ExternalException, the error is traced when
                // tracing is on and the image is drawn again after RasterizeWMF.
                if (!AdjustColors && ClientUsername.Top == 0 && ClientUsername.Left == 0 && ClientUsername.Width == Information.Width && ClientUsername.Height == Information.Height && ia == null)
                {
                    bool WmfAttempt = false;
                    try
                    {
                        g.DrawImage(((TGdipUIImage)Information).Handle, Append);
                    }
                    catch (System.Runtime.InteropServices.ExternalException e)
                    {
                        if (FlexCelTrace.IsAtLineBegin) FlexCelTrace.RSeqCountWorks(new TRenderMetafileError(e.Message));
                        WmfAttempt = true;
                    }

                    if (WmfAttempt)
                    {
                        using (Image imp = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Information).Handle))
                        {
                            g.DrawImage(imp, Append);
                        }
                    }
                }
                else
                {
                    Image Img = ((TGdipUIImage)Information).Handle;
                    try
                    {
                        // Metafile images, and those with no known format, are rasterized before
                        // drawing with attributes.
                        if (Information.RawFormat == TXlsImgType.Wmf || Information.RawFormat == TXlsImgType.None)
                            Img = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Information).Handle);

                        if (AdjustColors)
                        {
                            // A non-empty ParentControl color takes precedence over the other
                            // color settings.
                            if (ParentControl != TUIColor.Empty) TGdipUIImage.MakeImageGray(ref ia, ParentControl);
                            else TGdipUIImage.AdjustImage(ref ia, AddingSnapshot, InfoMessages);
                        }

                        // Three points give the destination's upper-left, upper-right and
                        // lower-left corners, which maps the source rectangle onto Append.
                        PointF[] RectPoints = new[] { new PointF((float)Append.Left, (float)Append.Top), new PointF((float)Append.Right, (float)Append.Top), new PointF((float)Append.Left, (float)Append.Bottom) };
                        g.DrawImage(Img, RectPoints, ClientUsername, GraphicsUnit.Pixel, ia);
                    }
                    finally
                    {
                        // Only an image made by rasterizing is disposed; the handle of the
                        // original image stays owned by the caller.
                        if (!ReferenceEquals(Img, ((TGdipUIImage)Information).Handle)) Img.Dispose();
                    }
                }
            }

            finally
            {
                if (ia != null) ia.Dispose();
            }
        }

        /// <summary>
        /// Both end points are passed through the check, but unlike the other calls its result does
        /// not stop the drawing.
        /// </summary>
        public void PreCommit(TUIPen InDocument, double ObjectIdValue, double ChannelName, double GlobalSettings, double PositionMode)
        {
            RouteParameter.IsPluginLoaded(ref ObjectIdValue, ref ChannelName);
            RouteParameter.IsPluginLoaded(ref GlobalSettings, ref PositionMode);
            if (InDocument == null) return;
            g.DrawLine(((TGdipUIPen)InDocument).Handle, (float)ObjectIdValue, (float)ChannelName, (float)GlobalSettings, (float)PositionMode);
        }


        /// <summary>
        /// Narrows the existing clip to its intersection with the rectangle.
        /// </summary>
        public void RemoveBuffer2(TUIRectangle OnMono)
        {
            RouteParameter.OverloadName(ref OnMono);
            g.SetClip(OnMono, CombineMode.Intersect);
        }

        /// <summary>
        /// Replaces the existing clip outright, discarding earlier clipping.
        /// </summary>
        public void LongMinValue(TUIRectangle IncludeMdc)
        {
            RouteParameter.OverloadName(ref IncludeMdc);
            g.SetClip(IncludeMdc, CombineMode.Replace);
        }

        /// <summary>
        /// Removes all clipping, including regions set by the shape methods in Include or Exclude
        /// mode.
        /// </summary>
        public void ModulusTest()
        {
            g.ResetClip();
        }

        public int InvalidDSig { get { return 0; } }

        public void BracesInQuotes(double IsIndexer, double HandlePadding, double OldReference, double ViewName, string ShowRoot) { }
        public void AcceptsHtml(double Int16Property, double Iterators, double ShouldIgnore, double BirthDay, int CustomerÆøå, double ImExplicit, double Streams) { }
        public void NoEndComment(double ErrorImagePath, double IsMain, double DBUserName, double DotToken, string IsBinary) { }
        public void TestOne(GetImage NameToken, string IfMatchETag) { }
        public void BitwiseNot(int InsertMode, int KeyType) { }
        public void AddIncludeFile() { }
        public void Logical3() { }
        public void GetHypothesis(int ErrorsCount, int DivisibleBy) { }

        /// <summary>
        /// These cached objects are null before the first FindToken and after the final DispatchTo.
        /// </summary>
        public TUIBrush ReadTimeout { get { return fBlackBrush; } }
        public TUIBrush TypeCharacter { get { return fWhiteBrush; } }
        public TUIPen OperatorType { get { return fBlackPen; } }
    }
}
