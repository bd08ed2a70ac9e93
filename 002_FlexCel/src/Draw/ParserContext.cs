/*
 * Wraps a GDI+ Graphics object so callers can draw text, rectangles, lines, polygons, Bézier
 * shapes and images, and can set clipping and transforms, through toolkit-neutral brush, pen, font
 * and image types. Each drawing call checks or normalizes its coordinates with ExitProcessor
 * helpers, casts the neutral objects to their GDI+ wrappers and calls the matching Graphics
 * method. Shared brushes, a pen and two string formats are created by GetNLogIcon and released by
 * LinkedResource under a reference count, so those calls must come in pairs and text drawing needs
 * GetNLogIcon first. Graphics states saved by DeleteBlobImpl or IsHostInList are kept on a stack
 * and must be restored in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using FlexCel.Core;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
namespace FlexCel.Draw
{
	/// <summary>
	/// Extends GDI+ for FlexCel internal use.
	/// </summary>
	internal class ParserContext: MainClass
    {
        #region Private Variables
        /// <summary>
        /// The Graphics target that every drawing, clipping, measuring and transform call goes to;
        /// it is passed in by the caller and never disposed here.
        /// </summary>
        private readonly Graphics TheContentType;
        /// <summary>
        /// Left-to-right text format; it is null until GetNLogIcon runs and again after the last
        /// LinkedResource.
        /// </summary>
        private StringFormat SearchBox;
        /// <summary>
        /// Copy of SearchBox with the right-to-left flag added, used when the reading order is
        /// RightToLeft.
        /// </summary>
        private StringFormat Convention;
        /// <summary>
        /// Graphics states saved by DeleteBlobImpl and restored by UnclosedString in last-in,
        /// first-out order.
        /// </summary>
        private readonly Stack<GraphicsState> PutPointer;

        /// <summary>
        /// Black brush and white brush built by GetNLogIcon and exposed through ConnectionType and
        /// Assets.
        /// </summary>
        private TUIBrush Permanent;
        private TUIBrush AppNLogOutput;

        /// <summary>
        /// Black pen built by GetNLogIcon and exposed through BaseTimeUtc.
        /// </summary>
        private TUIPen IteratorClass;

        /// <summary>
        /// Count of outstanding GetNLogIcon calls; resources are built when it goes from 0 to 1 and
        /// freed when it drops back to 0.
        /// </summary>
        private int KeepAlive;
        #endregion

        #region Constructor
        internal ParserContext(Graphics IsDisplayClass)
        {
            TheContentType = IsDisplayClass;
            PutPointer = new Stack<GraphicsState>();

        }
        #endregion

        #region Private Methods


        /// <summary>
        /// Picks the string format for a reading order: only RightToLeft gets Convention, and
        /// Context, LeftToRight and any other value share SearchBox.
        /// </summary>
        private StringFormat Checkpoint(TFlxReadingOrder TotalBytesSent)
        {
            switch (TotalBytesSent)
            {
                case TFlxReadingOrder.Context: return SearchBox;
                case TFlxReadingOrder.LeftToRight: return SearchBox;
                case TFlxReadingOrder.RightToLeft: return Convention;
                default: return SearchBox;
            }
        }
        #endregion

        #region IDisposable Members

		/// <summary>
		/// Acquires the shared brushes, pen and string formats. Only the first of several nested
		/// calls builds them; each call raises KeepAlive and must be matched by one LinkedResource.
		/// </summary>
		public void GetNLogIcon()
        {
            KeepAlive++;
            if (KeepAlive > 1) return; //still holding other objects.

            Permanent = TUISolidBrush.Create(Colors.Black);
            AppNLogOutput = TUISolidBrush.Create(Colors.White);

            IteratorClass = TUIPen.Create(Colors.Black);
            // The generic typographic format is cloned, so the copy can be changed and kept after
            // the using block disposes the source.
            using (StringFormat sf = StringFormat.GenericTypographic)
            {
                SearchBox = (StringFormat)sf.Clone();
                try
                {
                    SearchBox.Alignment = StringAlignment.Near;
                    SearchBox.Trimming = StringTrimming.None;
                    // Trailing spaces are counted when measuring and text is not clipped to a
                    // layout box, so measured widths include spaces at the end of a string.
                    SearchBox.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    // Clearing LineLimit lets a partly visible line still be drawn.
                    SearchBox.FormatFlags &= ~StringFormatFlags.LineLimit;
                    // Far line alignment places text relative to the y coordinate by its far edge
                    // rather than its top, for both drawing and measuring.
                    SearchBox.LineAlignment = StringAlignment.Far;
                }
                catch
                {
                    // A failed setup disposes the half-built format and clears the field before
                    // the exception goes on, so no broken format is left for Checkpoint.
                    SearchBox.Dispose();
                    SearchBox = null;
                    throw;
                }

                // The right-to-left format starts as a copy of the finished left-to-right one, so
                // the two differ only in the direction flag.
                Convention = (StringFormat)SearchBox.Clone();
                try
                {
                    Convention.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                catch
                {
                    Convention.Dispose();
                    Convention = null;
                    throw;
                }
            }
        }

		/// <summary>
		/// Releases one hold taken by GetNLogIcon. Objects are disposed and set to null only when
		/// the count reaches zero, so text drawing after that sees null formats.
		/// </summary>
		public void LinkedResource()
        {
            KeepAlive--;
            if (KeepAlive > 0) return; //still holding other objects.

            if (Permanent != null) Permanent.Dispose();
            Permanent = null;
            if (AppNLogOutput != null) AppNLogOutput.Dispose();
            AppNLogOutput = null;

            if (IteratorClass != null) IteratorClass.Dispose();
            IteratorClass = null;

            if (SearchBox != null) SearchBox.Dispose();
            SearchBox = null;

            if (Convention != null) Convention.Dispose();
            Convention = null;
        }
        #endregion

        #region IGdiPlusContext Members

        /// <summary>
        /// Returns the current clip bounds of the Graphics, converted to the neutral rectangle
        /// type.
        /// </summary>
        public TUIRectangle LeftMost
        {
            get
            {
                return TheContentType.ClipBounds;
            }
        }

        /// <summary>
        /// Rotates later drawing by MinLength degrees, negated before it goes to GDI+, around the
        /// point (Company, Wrapper). Prepend makes the rotation act on coordinates before the
        /// transform already set. Nothing changes when ExitProcessor.NoContinuation accepts the
        /// pivot.
        /// </summary>
        public void TestSafeMode(double Company, double Wrapper, double MinLength) //lgtm [cs/too-many-ifs]
        {
            if (ExitProcessor.NoContinuation(Company, Wrapper)) return;

            // Transform returns a copy of the matrix, so it is changed and then assigned back; the
            // using disposes that copy.
            using (Matrix oldMatrix = TheContentType.Transform)
            {
                oldMatrix.RotateAt((float)-MinLength, new PointF((float)Company, (float)Wrapper), MatrixOrder.Prepend);
                TheContentType.Transform = oldMatrix;
            }
        }

        /// <summary>
        /// Scales later drawing by (Parent, DownloadPath) about the point (Normalize, IsRetryable).
        /// Because each step is prepended, points are first moved so the pivot is at the origin,
        /// then scaled, then moved back. With pivot (10, 10) and scale 2, the point (15, 10) goes
        /// to (5, 0), (10, 0), then (20, 10).
        /// </summary>
        public void OnNavigatedTo(double Normalize, double IsRetryable, double Parent, double DownloadPath) //lgtm [cs/too-many-ifs]
        {
            using (Matrix oldMatrix = TheContentType.Transform)
            {
                oldMatrix.Translate((float)Normalize, (float)IsRetryable, MatrixOrder.Prepend);
                oldMatrix.Scale((float)Parent, (float)DownloadPath, MatrixOrder.Prepend);
                oldMatrix.Translate((float)(-Normalize), (float)(-IsRetryable), MatrixOrder.Prepend);
                TheContentType.Transform = oldMatrix;
            }
        }

        /// <summary>
        /// Prepends a scale, so coordinates are scaled about the origin before the current
        /// transform applies.
        /// </summary>
        public void SaveNewValue(double NaughtyStuff, double CopyId) //lgtm [cs/too-many-ifs]
        {
            using (Matrix oldMatrix = TheContentType.Transform)
            {
                oldMatrix.Scale((float)NaughtyStuff, (float)CopyId, MatrixOrder.Prepend);
                TheContentType.Transform = oldMatrix;
            }
        }

        /// <summary>
        /// Maps a point through the current world transform. GDI+ lists matrix elements as m11,
        /// m12, m21, m22, dx, dy, so x' = m11*x + m21*y + dx and y' = m12*x + m22*y + dy. With a
        /// pure translation of (5, 7), the point (1, 2) becomes (6, 9). The point is first passed
        /// through ExitProcessor.NotJson1.
        /// </summary>
        public TPointF CountFrom(TPointF Notnull)
        {
            ExitProcessor.NotJson1(ref Notnull);
            using (Matrix oldMatrix = TheContentType.Transform)
            {
                float[] m = oldMatrix.Elements;
                return new TPointF(m[0] * Notnull.X + m[2] * Notnull.Y + m[4],
                    m[1] * Notnull.X + m[3] * Notnull.Y + m[5]);
            }
        }

        /// <summary>
        /// Applies the same affine formula as CountFrom, but with a caller-supplied six-element
        /// array in element order instead of the Graphics transform.
        /// </summary>
        public TPointF CreateProperty(TPointF Schedule, double[] Surface)
        {
            return new TPointF(Surface[0] * Schedule.X + Surface[2] * Schedule.Y + Surface[4],
                Surface[1] * Schedule.X + Surface[3] * Schedule.Y + Surface[5]);
        }


        /// <summary>
        /// Returns the current transform's six elements, passed through LeafUShort.TestGuidRefId.
        /// </summary>
        public double[] LoadIcon()
        {
            using (Matrix oldMatrix = TheContentType.Transform)
            {
                return LeafUShort.TestGuidRefId(oldMatrix.Elements);
            }
        }

        /// <summary>
        /// Saves the Graphics state on the stack; each call needs one later AtMinute or
        /// UnclosedString.
        /// </summary>
        public void IsHostInList()
        {
            DeleteBlobImpl();
        }

        /// <summary>
        /// Restores the most recently saved state.
        /// </summary>
        public void AtMinute()
        {
            UnclosedString();
        }


        /// <summary>
        /// Turns a rectangle with a negative width or height into the same area with positive sizes
        /// by moving the origin. For x = 10 and width = -4, the width becomes 4 and x becomes 6, so
        /// the rectangle still covers 6 to 10.
        /// </summary>
        internal static void TestDayOfWeek(ref double CorObjectValue, ref double HttpContext, ref double AsDouble, ref double AppSettings) //lgtm [cs/too-many-ifs]
        {
            if (AsDouble < 0)
            {
                AsDouble = -AsDouble;
                CorObjectValue -= AsDouble;
            }

            if (AppSettings < 0)
            {
                AppSettings = -AppSettings;
                HttpContext -= AppSettings;
            }
        }
        #endregion

        #region IUIContext Members

        public void DeleteBlobImpl()
        {
            // Graphics.Save returns a state token that is kept on the stack for the matching
            // restore.
            PutPointer.Push(TheContentType.Save());
        }

        public void UnclosedString()
        {
            // Pop throws if no state was saved, so restores must never outnumber saves.
            TheContentType.Restore(PutPointer.Pop());
        }

        public int BodyHandler => 0;


        /// <summary>
        /// Draws a text run with the brush at (Favicon, Lastname) in the run's reading order. When
        /// RequestCount is set, Favicon is also moved past the text through CheckStream, so the
        /// caller's x is ready for the next run.
        /// </summary>
        public void OpenFileMethod(CurrentChain FullNameCache, TUIFont HasBeenSet, TUITextDecoration CalendarBase, TUIBrush Streamable, ref double Favicon, double Lastname, bool RequestCount, double AllMemberMaps, AdoAdapter Capabilities)//lgtm [cs/too-many-ifs]
        {
            if (ExitProcessor.NoContinuation(Favicon, Lastname)) return;


            // Newlines become NUL characters, and measuring and drawing both use this same changed
            // string.
            string NewWMF = FullNameCache.InKeywordRole.Value.Replace('\n', '\0');
            TFlxReadingOrder CurrentMode = FullNameCache.NoCycle();
            double startX = CheckStream(NewWMF, HasBeenSet, ref Favicon, Lastname, RequestCount, AllMemberMaps, CurrentMode, Capabilities);

            BlobSizeHeader(HasBeenSet, CalendarBase, Streamable, Lastname, NewWMF, CurrentMode, startX);
        }


        /// <summary>
        /// Returns the given font when there is no decoration; otherwise it returns a new Font with
        /// underline and strikeout added, which the caller must dispose.
        /// </summary>
        private Font DumpOptions(Font KeepFileOpen, TUITextDecoration CreateDirs)
        {
            if (CreateDirs.IsEmpty) return KeepFileOpen;
            return new Font(KeepFileOpen, KeepFileOpen.Style | ArrayUShort(CreateDirs));
        }

        /// <summary>
        /// Turns a text decoration into font style bits: any underline kind gives Underline and any
        /// strikeout kind gives Strikeout. Other style bits are left off.
        /// </summary>
        private FontStyle ArrayUShort(TUITextDecoration IsAlive)
        {
            FontStyle Result = FontStyle.Regular;
            if (IsAlive.Underline != TUnderline.None) Result |= FontStyle.Underline;
            if (IsAlive.Strikeout != TGdiPlusStrikeout.None) Result |= FontStyle.Strikeout;

            return Result;
        }

        /// <summary>
        /// Works out where a text run is drawn and, when GetOnly is set, moves the ref x past the
        /// run by its measured width. Left-to-right runs move right and right-to-left runs move
        /// left. The returned start is the original x, plus Layout for right-to-left. For example,
        /// x = 100, width 30, right-to-left and Layout 50 gives x = 70 and a start of 150.
        /// </summary>
        private double CheckStream(string VerticalOffset, TUIFont DateTimeLocal, ref double FileNames, double Desription, bool GetOnly, double Layout, TFlxReadingOrder RotateCW, AdoAdapter DropDatabase) //lgtm [cs/too-many-ifs]
        {
            double startX = FileNames;
            if (GetOnly)
            {
                CurrentChain chain = new CurrentChain(VerticalOffset,
                    RotateCW);
                // The width is measured with the same reading order the run is drawn with, so the
                // advance matches the drawn text.
                double vw = GetDefinition(chain,
                    DateTimeLocal,
                    new TPointF(FileNames, Desription),
                    DropDatabase).Width;
                if (RotateCW == TFlxReadingOrder.RightToLeft) FileNames -= vw;
                else FileNames += vw;
            }
            if (RotateCW == TFlxReadingOrder.RightToLeft) startX += Layout;
            return startX;
        }

        /// <summary>
        /// Gives a distance a sign from the reading order: negative for right-to-left, so adding it
        /// moves leftward.
        /// </summary>
        public double LogCustomEvent(double IsSentinel, TFlxReadingOrder SerializedType)
        {
            return SerializedType == TFlxReadingOrder.RightToLeft ? -IsSentinel : IsSentinel;
        }

        /// <summary>
        /// Draws a text run, filled with the brush if one is given and outlined with the pen if one
        /// is given. The cursor is moved the same way as in OpenFileMethod.
        /// </summary>
        public void GetStatusAfter(CurrentChain CastType, TUIFont IntoKeyword, TUITextDecoration ServerTimeout, TUIPen IsMapReduce, TUIBrush OuterSelector, ref double ExtentHeight, double NextActionTime, bool TimeHours,
            double SaveAll, AdoAdapter BuiltInClient) //lgtm [cs/too-many-ifs]
        {
            if (ExitProcessor.NoContinuation(ExtentHeight, NextActionTime)) return;

            string NewWMF = CastType.InKeywordRole.Value.Replace('\n', '\0');
            TFlxReadingOrder CurrentMode = CastType.NoCycle();
            double startX = CheckStream(NewWMF, IntoKeyword, ref ExtentHeight, NextActionTime, TimeHours, SaveAll, CurrentMode, BuiltInClient);

            if (OuterSelector != null)
                BlobSizeHeader(IntoKeyword, ServerTimeout, OuterSelector, NextActionTime, NewWMF, CurrentMode, startX);

            if (IsMapReduce != null)
            {
                // The outline is drawn by turning the text into a path. The style bits of the font
                // and of the decoration are combined, so underline and strikeout are part of the
                // outline too.
                using (GraphicsPath gp = new GraphicsPath())
                {
                    gp.AddString(NewWMF, ((TGdipUIFont)IntoKeyword).FontFamily, (int)IntoKeyword.Style | (int)ArrayUShort(ServerTimeout), (float)IntoKeyword.SizeInPoints, new PointF((float)startX, (float)NextActionTime),
                        Checkpoint(CurrentMode));

                    TheContentType.DrawPath(((TGdipUIPen)IsMapReduce).Handle, gp);
                }
            }
        }

        /// <summary>
        /// Draws the string at (UniqueKey, VerifiedEmail) with the decorated font and the format
        /// for the reading order.
        /// </summary>
        private void BlobSizeHeader(TUIFont AutoLoggerName, TUITextDecoration EraseSelection, TUIBrush ViewModelPath, double VerifiedEmail, string CurrentEntries, TFlxReadingOrder AsBsonNull, double UniqueKey)
        {
            Font NewFont = null;
            Font TrackBackStr = ((TGdipUIFont)AutoLoggerName).Handle;
            try
            {
                NewFont = DumpOptions(TrackBackStr, EraseSelection);
                TheContentType.DrawString(CurrentEntries,
                    NewFont, ((IGdipUIBrush)ViewModelPath).Handle, (float)UniqueKey, (float)VerifiedEmail, Checkpoint(AsBsonNull));
            }
            finally
            {
                // Only a font that DumpOptions created is disposed; the wrapper's own font handle
                // is left alive.
                if (NewFont != null && NewFont != TrackBackStr) NewFont.Dispose();
            }
        }


        /// <summary>
        /// Measures the text from the given origin, after ExitProcessor.NotJson1 processes that
        /// origin, using the format for the run's reading order.
        /// </summary>
        public TUISize GetDefinition(CurrentChain InnerContent, TUIFont FolderSize,
                                                     TPointF RequiredList, AdoAdapter Values6)
        {
            ExitProcessor.NotJson1(ref RequiredList);

            string NewWMF = InnerContent.InKeywordRole.Value.Replace('\n', '\0');
            return TheContentType.MeasureString(NewWMF,
                ((TGdipUIFont)FolderSize).Handle,
                new PointF((float)RequiredList.X, (float)RequiredList.Y),
                Checkpoint(InnerContent.NoCycle()));
        }

        /// <summary>
        /// Measures text from the origin. For a null or empty string it measures
        /// CurrentChain.Readers and keeps that height but sets the width to 0, so an empty run
        /// still has a line height.
        /// </summary>
        public TUISize SubtractTest(CurrentChain InstanceId, TUIFont ServerCount, AdoAdapter WholeSalePrice)
        {
            if (string.IsNullOrEmpty(InstanceId.InKeywordRole))
            {
                TUISize zerosize = IsNullable(CurrentChain.Readers, ServerCount, WholeSalePrice);
                zerosize.Width = 0;
                return zerosize;
            }

            return IsNullable(InstanceId, ServerCount, WholeSalePrice);
        }

        /// <summary>
        /// Measures the text from the point (0, 0), with newlines replaced in the same way as when
        /// drawing.
        /// </summary>
        public TUISize IsNullable(CurrentChain ImageSize,
                                                     TUIFont AssemblyNames, AdoAdapter TopExpression)
        {
            string NewWMF = ImageSize.InKeywordRole.Value.Replace('\n', '\0');

            return TheContentType.MeasureString(NewWMF,
                ((TGdipUIFont)AssemblyNames).Handle,
                new PointF(0, 0),
                Checkpoint(ImageSize.NoCycle()));
        }

        /// <summary>
        /// Font metrics come straight from the font object's own descent and line-spacing methods.
        /// </summary>
        public double OnSend(TUIFont EmptyMember)
        {
            return EmptyMember.FontDescent();
        }

        public double AddKeyToIndex(TUIFont ProxyFormat)
        {
            return ProxyFormat.FontLinespacing();
        }


        /// <summary>
        /// Draws connected line segments. Nothing is drawn without a pen or with fewer than two
        /// points, or when LeafUShort.SplitAndTrim returns null.
        /// </summary>
        public void AsFile(TUIPen LocalEndPoint, TPointF[] TopMessage) //lgtm [cs/too-many-ifs]
        {
            if (LocalEndPoint == null || TopMessage == null || TopMessage.Length <= 1) return;

            PointF[]
            pts = LeafUShort.SplitAndTrim(TopMessage);

            if (pts == null) return;

            TheContentType.DrawLines(((TGdipUIPen)LocalEndPoint).Handle, pts);
        }

        /// <summary>
        /// Fills a rectangle after changing any negative size to a positive one. Nothing is drawn
        /// when ExitProcessor.GetWindowText rejects the rectangle or the brush is null.
        /// </summary>
        public void WindowClosed(TUIBrush HasSecurity, TUIRectangle CultureName) //lgtm [cs/too-many-ifs]
        {
            CultureName.MakePositive();
            if (ExitProcessor.GetWindowText(ref CultureName)) return;

            if (HasSecurity != null)
                TheContentType.FillRectangle(((IGdipUIBrush)HasSecurity).Handle, CultureName);
        }

        /// <summary>
        /// Either fills the rectangle or, for a clipping style, narrows the clip to it (Include) or
        /// removes it from the clip (Exclude). In clipping mode nothing is painted.
        /// </summary>
        public void IsModule(TUIBrush PairwiseUnique, TUIRectangle Translations, TClippingStyle NetworkWrites) //lgtm [cs/too-many-ifs]
        {
            Translations.MakePositive();
            if (ExitProcessor.GetWindowText(ref Translations)) return;

            if (PairwiseUnique == null) return;

            if (NetworkWrites == TClippingStyle.None)
                TheContentType.FillRectangle(((IGdipUIBrush)PairwiseUnique).Handle, Translations);
            else
            {
                using (GraphicsPath gp = new GraphicsPath())
                {
                    gp.AddRectangle(Translations);
                    switch (NetworkWrites)
                    {
                        case TClippingStyle.Exclude:
                            TheContentType.SetClip(gp, CombineMode.Exclude);
                            break;

                        case TClippingStyle.Include:
                            TheContentType.SetClip(gp, CombineMode.Intersect);
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Fills a rectangle given as x, y, width and height. Negative sizes are changed to
        /// positive ones first, and ExitProcessor.TrimFragment may then adjust the values or end
        /// the call.
        /// </summary>
        public void EmitBranchable(TUIBrush BackTitle, double Transition, double RepeatInterval, double LivePreview, double FrameIndex) //lgtm [cs/too-many-ifs]
        {
            TestDayOfWeek(ref Transition, ref RepeatInterval, ref LivePreview, ref FrameIndex);
            if (ExitProcessor.TrimFragment(ref Transition, ref RepeatInterval, ref LivePreview, ref FrameIndex)) return;

            if (BackTitle == null) return;

            TheContentType.FillRectangle(((IGdipUIBrush)BackTitle).Handle,
                (float)Transition,
                (float)RepeatInterval,
                (float)LivePreview,
                (float)FrameIndex);
        }

        /// <summary>
        /// Draws a rectangle outline with the same size checks as EmitBranchable.
        /// </summary>
        public void FindMembers(TUIPen Predecessor, double RewriteHtml, double FillColor, double ControllerType, double NullOne) //lgtm [cs/too-many-ifs]
        {
            TestDayOfWeek(ref RewriteHtml, ref FillColor, ref ControllerType, ref NullOne);
            if (ExitProcessor.TrimFragment(ref RewriteHtml, ref FillColor, ref ControllerType, ref NullOne)) return;

            if (Predecessor == null) return;

            TheContentType.DrawRectangle(((TGdipUIPen)Predecessor).Handle,
                (float)RewriteHtml,
                (float)FillColor,
                (float)ControllerType,
                (float)NullOne);
        }

        /// <summary>
        /// Fills and then outlines the same rectangle, so the outline is painted over the fill's
        /// edge; either the pen or the brush may be null.
        /// </summary>
        public void CreateColumns(TUIPen NumberOfErrors, TUIBrush AllValues, double LanguageVendor, double IntProperty1, double Denominator, double ReplaceBanner) //lgtm [cs/too-many-ifs]
        {
            TestDayOfWeek(ref LanguageVendor, ref IntProperty1, ref Denominator, ref ReplaceBanner);
            if (ExitProcessor.TrimFragment(ref LanguageVendor, ref IntProperty1, ref Denominator, ref ReplaceBanner)) return;

            if (AllValues != null)
                TheContentType.FillRectangle(((IGdipUIBrush)AllValues).Handle,
                    (float)LanguageVendor,
                    (float)IntProperty1,
                    (float)Denominator,
                    (float)ReplaceBanner);

            if (NumberOfErrors != null)
                TheContentType.DrawRectangle(((TGdipUIPen)NumberOfErrors).Handle,
                    (float)LanguageVendor,
                    (float)IntProperty1,
                    (float)Denominator,
                    (float)ReplaceBanner);
        }

        /// <summary>
        /// Fills and outlines a single closed Bézier shape by wrapping it as a one-figure
        /// EmitEpilogue call.
        /// </summary>
        public void DeepClone(TUIPen CorModule2, TUIBrush ObjectsToParse, TPointF[] InputType)
        {
            TestBool(CorModule2, ObjectsToParse, InputType, TClippingStyle.None);
        }


        public void TestBool(TUIPen LastLineNumber, TUIBrush Indices, TPointF[] AdapterType, TClippingStyle SessionHandle)
        {
            EmitEpilogue(LastLineNumber, Indices,
                new TPointF[][] { AdapterType }, SessionHandle);
        }

        /// <summary>
        /// Builds one path from several closed Bézier figures, then fills it or uses it as a clip.
        /// The outline is drawn figure by figure, only when the clipping style is None. Each figure
        /// is padded through GetDiagnostics, which may replace the array held in Cancel.
        /// </summary>
        public void EmitEpilogue(TUIPen TagCacheData, TUIBrush Renderers, TPointF[][] Cancel, TClippingStyle OutputType)
        {
            if (Cancel == null || Cancel.Length < 1) return;

            if (Renderers != null)
            {
                using (GraphicsPath gp = new GraphicsPath())
                {
                    for (int i = 0; i < Cancel.Length; i++)
                    {
                        PointF[] Pts = GetDiagnostics(ref Cancel[i]);
                        if (Pts != null)
                        {
                            gp.StartFigure();
                            gp.AddBeziers(Pts);
                            gp.CloseFigure();
                        }
                    }
                    // When no figure produced points, this return also skips the outline pass
                    // below.
                    if (gp.PointCount == 0) return;
                    switch (OutputType)
                    {
                        case TClippingStyle.Include:
                            TheContentType.SetClip(gp, CombineMode.Intersect);
                            break;

                        case TClippingStyle.Exclude:
                            TheContentType.SetClip(gp, CombineMode.Exclude);
                            break;

                        default:
                            TheContentType.FillPath(((IGdipUIBrush)Renderers).Handle, gp);
                            break;
                    }
                }
            }

            if (TagCacheData != null && OutputType == TClippingStyle.None)
                for (int i = 0; i < Cancel.Length; i++)
                {
                    PointF[] Pts = GetDiagnostics(ref Cancel[i]);
                    if (Pts != null)
                        TheContentType.DrawBeziers(((TGdipUIPen)TagCacheData).Handle, Pts);
                }


        }

        /// <summary>
        /// Pads a Bézier point list to a valid count of 4 + 3k by repeating its last point, then
        /// passes it to LeafUShort.SplitAndTrim. Two points become four; five or six become seven
        /// (7 + (5-5)/3*3 = 7); eight become ten. Seven points already fit and are not changed.
        /// </summary>
        private static PointF[] GetDiagnostics(ref TPointF[] Param1)
        {
            if (Param1.Length < 4 || (Param1.Length - 4) % 3 != 0)
            {
                int NewNumPoints = 4;
                if (Param1.Length > NewNumPoints)
                {
                    NewNumPoints = 7 + (Param1.Length - 5) / 3 * 3;
                }
                TPointF[] NewPointF = new TPointF[NewNumPoints];
                Array.Copy(Param1, NewPointF, Param1.Length);
                for (int i = Param1.Length; i < NewNumPoints; i++)
                {
                    NewPointF[i] = Param1[Param1.Length - 1];
                }

                Param1 = NewPointF;
            }

            return LeafUShort.SplitAndTrim(Param1);
        }

        /// <summary>
        /// Fills and outlines a polygon with no clipping.
        /// </summary>
        public void TestDropDups(TUIPen ExcludePaths, TUIBrush IsResolved, TPointF[] PrefixText)
        {
            MozTransform(ExcludePaths, IsResolved, PrefixText, TClippingStyle.None);
        }

        /// <summary>
        /// Fills the polygon or uses it as a clip region; the outline is drawn only when the style
        /// is None. A null point list from SplitAndTrim ends the call.
        /// </summary>
        public void MozTransform(TUIPen IsInt32, TUIBrush WaitingForLock, TPointF[] DBUserName, TClippingStyle ClassName)//lgtm [cs/too-many-ifs]
        {
            PointF[] pts = LeafUShort.SplitAndTrim(DBUserName);
            if (pts == null) return;

            if (WaitingForLock != null)
            {
                if (ClassName == TClippingStyle.None)
                    TheContentType.FillPolygon(((IGdipUIBrush)WaitingForLock).Handle, pts);
                else
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddLines(pts);
                        switch (ClassName)
                        {
                            case TClippingStyle.Exclude:
                                TheContentType.SetClip(gp, CombineMode.Exclude);
                                break;

                            case TClippingStyle.Include:
                                TheContentType.SetClip(gp, CombineMode.Intersect);
                                break;
                        }
                    }
            }
            if (IsInt32 != null && ClassName == TClippingStyle.None)
                TheContentType.DrawPolygon(((TGdipUIPen)IsInt32).Handle, pts);
        }


        /// <summary>
        /// Draws an open Bézier curve with the pen; nothing is drawn without a pen or points.
        /// </summary>
        public void DoEnsure(TUIPen ColorInLow, TPointF[] AreSame)//lgtm [cs/too-many-ifs]
        {
            if (ColorInLow == null) return;

            PointF[] pts = LeafUShort.SplitAndTrim(AreSame);
            if (pts == null) return;

            TheContentType.DrawBeziers(((TGdipUIPen)ColorInLow).Handle, pts);
        }


        /// <summary>
        /// Draws the Categories part of the image, in pixels, into the Variable rectangle. It can
        /// apply a transparent color key, gamma, grayscale or other adjustments, and it falls back
        /// to rasterizing metafiles.
        /// </summary>
        public void GetPackages(TUIImage MisfireTime, TUIRectangle Variable,
            TUIRectangle Categories, long MapValue, int SnapshotAge, int IsAtLineBegin, int WindowSettings,
            TUIColor ColumnName, System.IO.Stream RankCode)//lgtm [cs/too-many-ifs]
        {
            if (ExitProcessor.GetWindowText(ref Categories)) return;
            if (ExitProcessor.GetWindowText(ref Variable)) return;
            if (MisfireTime.Height <= 0 || MisfireTime.Width <= 0) return;

            // The image counts as adjusted when SnapshotAge is nonzero, IsAtLineBegin differs from
            // 65536, WindowSettings is nonzero or a gray color is given; any of these forces the
            // slower drawing path.
            bool AdjustImage = (SnapshotAge != 0 || IsAtLineBegin != 65536 || WindowSettings != 0 || ColumnName != TUIColor.Empty);
            ImageAttributes ia = null;
            try
            {
                // A MapValue with all 64 bits set means no transparent color. Otherwise its low
                // three bytes give red, green and blue in that order, so 0x0000FF keys out pure
                // red.
                if (MapValue != unchecked((long)0xFFFFFFFFFFFFFFFF))
                {
                    long BackColor = MapValue;
                    Color APaint = Color.FromArgb((int)(BackColor & 0xFF), (int)((BackColor & 0xFF00) >> 8), (int)((BackColor & 0xFF0000) >> 16));
                    ia = new ImageAttributes();
                    ia.SetColorKey(APaint, APaint);
                }
                if (WindowSettings != 0)
                {
                    if (ia == null) ia = new ImageAttributes();
                    // Gamma is WindowSettings divided by 65536, so 131072 gives a gamma of 2.0.
                    ia.SetGamma((uint)WindowSettings / 65536F);
                }
                // Shortcut for an unadjusted image whose source rectangle is the whole image: it
                // is drawn straight into the destination rectangle.
                if (!AdjustImage && Categories.Top == 0 && Categories.Left == 0 && Categories.Width == MisfireTime.Width &&
                    Categories.Height == MisfireTime.Height && ia == null) //the only case that we can be sure we can use faster DrawImage(Image, RectangleF
                {
                    bool trywmf = false;
                    try
                    {
                        TheContentType.DrawImage(((TGdipUIImage)MisfireTime).Handle, Variable);
                    }
                    catch (ExternalException ex)
                    {
                        if (FlexCelTrace.Process)
                            FlexCelTrace.AddWithAlias(new TRenderMetafileError(ex.Message));
                        trywmf = true;
                    }
                    
                    if (trywmf)
                    using (Image rest = TGdipUIImage.RasterizeWMF(((TGdipUIImage)MisfireTime).Handle))
                    {                           
                        TheContentType.DrawImage(rest, Variable);
                    }
                }
                else
                {
                    Image img = ((TGdipUIImage)MisfireTime).Handle;
                    try
                    {
                        // Images whose raw format is Wmf or None are rasterized before the slow
                        // path draws them.
                        if (MisfireTime.RawFormat == TXlsImgType.Wmf || MisfireTime.RawFormat == TXlsImgType.None)
                            img = TGdipUIImage.RasterizeWMF(((TGdipUIImage)MisfireTime).Handle);

                        if (AdjustImage)
                        {
                            if (ColumnName != TUIColor.Empty)
                                TGdipUIImage.MakeImageGray(ref ia, ColumnName);
                            else
                                TGdipUIImage.AdjustImage(ref ia, SnapshotAge, IsAtLineBegin);
                        }
                        // The three points are the destination's top-left, top-right and
                        // bottom-left corners, which is how this DrawImage overload places the
                        // image.
                        PointF[] pts = new PointF[] { new PointF((float)Variable.Left, (float)Variable.Top),
                        new PointF((float)Variable.Right, (float)Variable.Top), new PointF((float)Variable.Left, (float)Variable.Bottom)};

                        TheContentType.DrawImage(img, pts, Categories, GraphicsUnit.Pixel, ia);
                    }   
                    finally
                    {
                        // Only a rasterized copy is disposed; the wrapper's own image is left for
                        // its owner.
                        if (img != (Image)((TGdipUIImage)MisfireTime).Handle) img.Dispose();
                    }
                }
            }
            finally
            {
                if (ia != null) ia.Dispose();
            }
        }


        /// <summary>
        /// Draws a line between two points after each point is passed through
        /// ExitProcessor.ExceptionTest4; with no pen, nothing is drawn.
        /// </summary>
        public void CreateNewType(TUIPen EndpointOrder, double LockOnInsert, double CanAccept, double KeysAsRegexs, double SomeBool)
        {
            ExitProcessor.ExceptionTest4(ref LockOnInsert, ref CanAccept);
            ExitProcessor.ExceptionTest4(ref KeysAsRegexs, ref SomeBool);

            if (EndpointOrder == null) return;
            TheContentType.DrawLine(((TGdipUIPen)EndpointOrder).Handle,
                (float)LockOnInsert,
                (float)CanAccept,
                (float)KeysAsRegexs,
                (float)SomeBool);
        }

        /// <summary>
        /// Narrows the current clip to the rectangle. The result of GetWindowText is ignored here,
        /// so clipping happens even if it rejects the rectangle.
        /// </summary>
        public void AcquireChunk(TUIRectangle Active)
        {
            ExitProcessor.GetWindowText(ref Active);
            TheContentType.SetClip(Active, CombineMode.Intersect);
        }

        /// <summary>
        /// Replaces the clip with the rectangle, with the same check ignored as in AcquireChunk.
        /// </summary>
        public void CreateTestData(TUIRectangle AuthorAge)
        {
            ExitProcessor.GetWindowText(ref AuthorAge);
            TheContentType.SetClip(AuthorAge, CombineMode.Replace);
        }

        /// <summary>
        /// Removes all clipping, including clips set by the clipping-style modes above.
        /// </summary>
        public void WriteEndObject()
        {
            TheContentType.ResetClip();
        }

        /// <summary>
        /// These members take their arguments and do nothing on a GDI+ context.
        /// </summary>
        public void OnScrollEvent(double OptionalList, double TokenSecret, double ToolBar, double Chrome, string SubJoinQuery, string IsInReplace)
        { }

        public void ThisExplicit(double EmployeeId, double ImExplicit, double CaretOpacity, double EventDate, int ColonToken, double Unloaded, double CaretDisplay)
        { }

        public void ClearSkip(double BindByName, double LogOnType, double InternalHttpIp, double IsPublic, string OperatorType)
        { }

        /// <summary>
        /// These properties return the shared objects created by GetNLogIcon, or null outside a
        /// GetNLogIcon/LinkedResource pair.
        /// </summary>
        public TUIBrush ConnectionType => Permanent;

        public TUIBrush Assets => AppNLogOutput;

        public TUIPen BaseTimeUtc => IteratorClass;

        /// <summary>
        /// Always false here.
        /// </summary>
        public bool IsSane => false;

        public void AddEvent(SessionState TestServer, string AssetLinks)
        { }

        public void AddConstructor(int PageCount, int Protocol)
        { }

        public void GetCommand()
        { }

        public void ResetMarkedContentIds()
        { }

        public void IsCollection(int WebSiteName, int CurrentPath)
        { }

        #endregion
    }
}
