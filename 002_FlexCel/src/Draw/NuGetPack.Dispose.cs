/*
 * Draws text, lines, rectangles, closed polygons, Bézier paths and images on an Android Canvas,
 * and sets clipping on it. Every shape call builds a short-lived Paint from the shared Flags.
 * ArrayOrder and RemoveApiKey form a counted pair: only the outermost ArrayOrder saves the canvas
 * twice and creates the black and white brushes and the black pen, and only the RemoveApiKey call
 * that brings the count back to zero restores twice, clears the clip state and disposes those
 * objects. The clip methods record HasClip and ClipBounds, which SortBundles uses to reset
 * clipping.
 */
using System;
using FlexCel.Core;
using Android.Graphics;
using Java.Lang;

namespace FlexCel.Draw
{
    internal class NuGetPack: OAuthPrincipal
	{
        #region Private Fields
        /// <summary>
        /// Set to null by UpdateRules. The drawing methods use it without a null check, so they
        /// must not be called after that.
        /// </summary>
        private Canvas DrawCanvas;
        private TUIBrush BlackBrush;
        private TUIBrush WhiteBrush;
        private TUIPen BlackPen;
        /// <summary>
        /// Nesting depth of ArrayOrder calls not yet matched by RemoveApiKey.
        /// </summary>
        private int CreateCount;
        private bool AntiAlias;
        /// <summary>
        /// When true, UpdateRules disposes the canvas. When false, it only drops the reference
        /// because the canvas belongs to the caller.
        /// </summary>
        private bool DisposeCanvas;
        /// <summary>
        /// FilterBitmap is always set, and AntiAlias is added when requested. Shape paints start
        /// from these flags, while text paints come from the font.
        /// </summary>
        private PaintFlags Flags;
        /// <summary>
        /// True after any clip call until SortBundles or the final RemoveApiKey resets it.
        /// </summary>
        private bool HasClip;
        /// <summary>
        /// Empty unless the clip was replaced by a single rectangle in ToPercent.
        /// </summary>
        private TUIRectangle ClipBounds;
        #endregion

        #region Constructors
        /// <summary>
        /// PathAndQuery is the target canvas, EndTimeUtc turns on antialiasing, and HttpSession
        /// says whether UpdateRules disposes the canvas.
        /// </summary>
        internal NuGetPack(Canvas PathAndQuery, bool EndTimeUtc, bool HttpSession)
		{
          DrawCanvas = PathAndQuery;
          DisposeCanvas = HttpSession;
          HasClip = false;
          AntiAlias = EndTimeUtc;
          ClipBounds = TUIRectangle.Empty;

          Flags = PaintFlags.FilterBitmap;

          if (EndTimeUtc)
              Flags |= PaintFlags.AntiAlias;
		}
        #endregion

        public void UpdateRules()
        {
            if (DrawCanvas != null)
            {
                if (DisposeCanvas)
                  DrawCanvas.Dispose();

                DrawCanvas = null;
            }
        }

        /// <summary>
        /// Saving twice leaves a second save level. SortBundles can restore that level to drop
        /// clips and then save again, while RemoveApiKey's two restores still unwind both levels.
        /// </summary>
        public void ArrayOrder()
        {
            CreateCount++;

            if (CreateCount > 1)
                return;

            CountedWrap();
            CountedWrap();

            BlackBrush = TUISolidBrush.Create(Colors.Black);
            WhiteBrush = TUISolidBrush.Create(Colors.White);
            BlackPen = TUIPen.Create(Colors.Black);
        }

        /// <summary>
        /// Calls that do not bring the count to zero only decrement it. Brushes stay alive for the
        /// outer caller.
        /// </summary>
        public void RemoveApiKey()
        {
            CreateCount--;

            if (CreateCount != 0)
                return;

            if (DrawCanvas != null)
            {
                CreateRegex();
                CreateRegex();
                // The two restores have already removed any clip from the canvas, so the recorded
                // clip state is cleared to match.
                SetClip(false, TUIRectangle.Empty);
            }

            if (BlackBrush != null)
                BlackBrush.Dispose();
            BlackBrush = null;

            if (WhiteBrush != null)
                WhiteBrush.Dispose();
            WhiteBrush = null;

            if (BlackPen != null)
                BlackPen.Dispose();
            BlackPen = null;
        }

        public TUIRectangle AnyElement
        {
            get { return ClipBounds; }
        }

        #region IGraphics Members

        /// <summary>
        /// Rotating between a translate to (x, y) and a translate back makes the canvas turn around
        /// that point instead of the origin. The angle is negated before Canvas.Rotate, which takes
        /// degrees.
        /// </summary>
        public void AfterTestRun(double CaretOffset, double LocalSettings, double Workspaces)
        {
            if (Whatever.AssertLog(ref CaretOffset, ref LocalSettings)) return;

            DrawCanvas.Translate((float)CaretOffset, (float)LocalSettings);
            DrawCanvas.Rotate((float)(-Workspaces));
            DrawCanvas.Translate((float)(-CaretOffset), (float)(-LocalSettings));
        }

        /// <summary>
        /// Maps the point through the current canvas matrix using the first two rows of the
        /// row-major 3x3 values; the perspective row is ignored. For example, scale 2 with
        /// translate 10 gives values 2,0,10,0,2,10, so (3,4) becomes (16,18).
        /// </summary>
        public TPointF FindView(TPointF PingWindow)
        {
			Whatever.OnOrderUpdated(ref PingWindow);

            Matrix m = DrawCanvas.Matrix;
        	float[] values = new float[9];
            m.GetValues(values);

        	return new TPointF(values[0] * PingWindow.X + values[1] * PingWindow.Y + values[2], 	
		                         values[3] * PingWindow.X + values[4] * PingWindow.Y + values[5]); 
		}

        /// <summary>
        /// Android stores the matrix as scaleX, skewX, transX, skewY, scaleY, transY. The result is
        /// reordered to a, b, c, d, e, f, where x' = a·x + c·y + e and y' = b·x + d·y + f.
        /// </summary>
        public double[] RecordEvents()
        {
            Matrix m = DrawCanvas.Matrix;
            float[] values = new float[9];
            m.GetValues(values);

            double[] result = new double[6];
            result[0] = values[0];
            result[1] = values[3];
            result[2] = values[1];
            result[3] = values[4];
            result[4] = values[2];
            result[5] = values[5];

            return result;
		}

        public void InitNew(double FinallyToken, double PhysicalPaths)
        {
            DrawCanvas.Scale((float)FinallyToken, (float)PhysicalPaths);
        }

        /// <summary>
        /// IsEndToken and AddDependency are a plain save/restore pair and must be balanced by the
        /// caller.
        /// </summary>
        public void IsEndToken()
        {
            CountedWrap();
        }

        public void AddDependency()
        {
            CreateRegex();
        }

        public void CountedWrap()
        {
            DrawCanvas.Save();
        }

        public void CreateRegex()
        {
            DrawCanvas.Restore();
        }

        /// <summary>
        /// Dash intervals from GetDashPattern are fixed canvas lengths and are not multiplied by
        /// the pen width. A solid pen leaves the path effect untouched.
        /// </summary>
        private void SetupPen(Paint IfNoneMatch, TUIPen ListDatabases)
        {
            IfNoneMatch.Color = (Android.Graphics.Color)ListDatabases.Color;
            IfNoneMatch.StrokeWidth = (float)ListDatabases.Width;

            if (ListDatabases.DashStyle != TUIDashStyle.Solid)
            {
                using (var e = new DashPathEffect(GetDashPattern(ListDatabases.DashStyle), 0)) 
                    IfNoneMatch.SetPathEffect(e);
            }
        }

        /// <summary>
        /// Draws filled text only, by passing a null pen to ResolveOrThrow.
        /// </summary>
        public void GetRequestId(string FirstRecord, TUIFont Exporter, TUIBrush IsBackground, double DBUserName, double HasFile, TFlxReadingOrder Persistence)
		{
            ResolveOrThrow(FirstRecord, Exporter, null, IsBackground, DBUserName, HasFile, Persistence);
		}

        /// <summary>
        /// The text is filled first and then stroked with the same Paint, so the outline is drawn
        /// on top.
        /// </summary>
        public void ResolveOrThrow(string TimeLocked, TUIFont PositionTagger, TUIPen EmptyMember, TUIBrush Member3, double OverflowAction, double Stylizer, TFlxReadingOrder BookPrice)
        {
            if (Whatever.AssertLog(ref OverflowAction, ref Stylizer)) return;

            // Line feeds become NUL characters, so DrawText draws the string on one baseline.
            TimeLocked = TimeLocked.Replace('\n', '\0');
			
			using(Paint p = ((TDroidUIFont)PositionTagger).PageEvery(AntiAlias))
            {
				if (Member3 != null)
				{
                    Member3.ParseGetAcl(p);
                    p.SetStyle(Paint.Style.Fill);
                    DrawCanvas.DrawText(TimeLocked, (float)OverflowAction, (float)Stylizer, p);
                    // Android shaders override the paint colour, so the shader set by the brush is
                    // cleared before the same Paint is reused for the outline.
                    p.SetShader(null);
				}
				
				if (EmptyMember != null)
				{
                    SetupPen(p, EmptyMember);
                    p.SetStyle(Paint.Style.Stroke);
                    DrawCanvas.DrawText(TimeLocked, (float)OverflowAction, (float)Stylizer, p);
				}
			}
        }

        /// <summary>
        /// Returns the tight ink bounds from GetTextBounds, not the advance width. Line feeds are
        /// replaced as in ResolveOrThrow so the measured text matches the drawn text.
        /// </summary>
        public TUISize GetLanguage(string UserHeaders, TUIFont ReadState, TPointF NoInlining) 
        {
			Whatever.OnOrderUpdated(ref NoInlining);

            UserHeaders = UserHeaders.Replace('\n', '\0');
			
            using (Paint p = ((TDroidUIFont)ReadState).PageEvery(AntiAlias))
            {
                Rect r = new Rect();

                p.GetTextBounds(UserHeaders, 0, UserHeaders.Length, r);

                return new TUISize(r.Width(), r.Height());
			}
		}
		
        /// <summary>
        /// An empty or null string still gets a line height: "Mg" is measured for its height and
        /// the width is forced to 0.
        /// </summary>
        public TUISize LoadSession(string WriterList, TUIFont DoToken)
		{
            if (WriterList == null || WriterList.Length == 0)
            {
				TUISize size = ToLongString("Mg", DoToken);
				size.Width = 0;
				return size;
			}
			
            return ToLongString(WriterList, DoToken);
		}

        public TUISize ToLongString(string TestStreamName, TUIFont IsAlive)
        {
            return GetLanguage(TestStreamName, IsAlive, new TPointF(0, 0));
		}

        public double NewDate(TUIFont SomeField1)
		{
			return SomeField1.FontDescent();
		}
		
        public double GetJMCStatus(TUIFont IsOptional)
		{
			return IsOptional.FontLinespacing();
		}

        /// <summary>
        /// Values are on/off interval lengths. For example, DashDot is 4 on, 2 off, 2 on, 2 off.
        /// Solid and any other style return null.
        /// </summary>
        private float[] GetDashPattern(TUIDashStyle Mobile)
        {
            switch (Mobile)
            {
                case TUIDashStyle.Dot: return new float [] {1,1};
                case TUIDashStyle.Dash: return new float [] {2,1};
                case TUIDashStyle.DashDot: return new float[] {4,2,2,2};
                case TUIDashStyle.DashDotDot: return new float[] {4,2,2,2,2,2};
                default: return null;
            }
		}

        /// <summary>
        /// Draws an open polyline. ApplyNavigator turns n points into n−1 separate segments for
        /// DrawLines, and fewer than two points draws nothing.
        /// </summary>
        public void NestedParens(TUIPen IsWriteable, TPointF[] ColorReference)
        {
            if (IsWriteable == null || ColorReference == null || ColorReference.Length <= 1)
                return;

            using (var p = new Paint(Flags))
            {
                SetupPen(p, IsWriteable);
                p.SetStyle(Paint.Style.Stroke);

                DrawCanvas.DrawLines(ReaderNode.ApplyNavigator(ColorReference), p);
            }
        }

        /// <summary>
        /// Turns a negative width or height positive by moving the origin back by that amount. For
        /// example, x=10 with width −4 becomes x=6 with width 4.
        /// </summary>
        internal static void TestOneMinKey(ref double ReferencedType, ref double PreviousChar, ref double IsProtected, ref double AsToken)
        {
            if (IsProtected < 0)
            {
                IsProtected = -IsProtected;
                ReferencedType = ReferencedType - IsProtected;
            }

            if (AsToken < 0)
            {
                AsToken = -AsToken; //height can't be negative
                PreviousChar = PreviousChar - AsToken;
            }
        }

        /// <summary>
        /// Fills the rectangle after normalising it with MakePositive. A null brush draws nothing.
        /// </summary>
        public void CreateModel(TUIBrush IsFooBarred, TUIRectangle MaxPageSize)
        {
            MaxPageSize.MakePositive();
            if (Whatever.Static(ref MaxPageSize)) return; //empty rect

            if (IsFooBarred != null)
            {
                using (var p = new Paint(Flags))
                {
                    IsFooBarred.ParseGetAcl(p);
                    p.SetStyle(Paint.Style.Fill);

                    DrawCanvas.DrawRect((RectF)MaxPageSize, p);
                }
            }
        }

        /// <summary>
        /// With TClippingStyle.None the rectangle is filled. Otherwise it changes the clip and is
        /// never painted. A null brush returns before clipping as well.
        /// </summary>
        public void ToMont(TUIBrush IsLiteral, TUIRectangle CodeSize, TClippingStyle ILRange)
        {
			if (ILRange == TClippingStyle.None)
			{
                CreateModel(IsLiteral, CodeSize);
				return;
			}

			CodeSize.MakePositive();
            if (Whatever.Static(ref CodeSize)) return; //empty rect

			if (IsLiteral == null) return;

            switch (ILRange)
            {
				case TClippingStyle.Exclude:
						DrawCanvas.ClipRect((RectF)CodeSize, Region.Op.Difference);
						// The result of a difference is not a single rectangle, so only HasClip is
						// recorded and ClipBounds is left empty.
						SetClip(true, TUIRectangle.Empty);
					break;
				case TClippingStyle.Include:
						DrawCanvas.ClipRect((RectF)CodeSize, Region.Op.Intersect);
						SetClip(true, TUIRectangle.Empty);
					break;
            }
        }

        /// <summary>
        /// Takes x, y, width and height, normalises negative sizes, then fills through CreateModel.
        /// </summary>
        public void ResumeJob(TUIBrush EditMode, double SetupState, double TypeToValidate, double MediaPath, double Charset)
        {
            TestOneMinKey(ref SetupState, ref TypeToValidate, ref MediaPath, ref Charset);
            if (Whatever.TestPrimary(ref SetupState, ref TypeToValidate, ref MediaPath, ref Charset)) return; //Will produce empty rect

            if (EditMode == null)
            {
                return;
            }

            CreateModel(EditMode, new TUIRectangle(SetupState, TypeToValidate, MediaPath, Charset));
        }

        public void TryReadNull(TUIPen IsExpando, double ValueIUser, double ADouble, double PublicAccess, double AffectedEntity)
        {
            TestOneMinKey(ref ValueIUser, ref ADouble, ref PublicAccess, ref AffectedEntity);
            if (Whatever.TestPrimary(ref ValueIUser, ref ADouble, ref PublicAccess, ref AffectedEntity)) return; //Will produce empty rect

            if (IsExpando == null) return;

            using (var p = new Paint(Flags))
            {
                SetupPen(p, IsExpando);
                p.SetStyle(Paint.Style.Stroke);

                // Android wants left, top, right and bottom, so the right and bottom edges are
                // computed as x+width and y+height.
                DrawCanvas.DrawRect((float)ValueIUser, (float)ADouble, (float)(ValueIUser + PublicAccess), (float)(ADouble + AffectedEntity), p);
            }
        }

        /// <summary>
        /// Fills before outlining so the pen stroke stays visible over the fill.
        /// </summary>
        public void StripQuotes(TUIPen Employee, TUIBrush LastExpr, double UnixEpoch, double IsUnpausing, double ReadRole, double HasText)
        {
            TestOneMinKey(ref UnixEpoch, ref IsUnpausing, ref ReadRole, ref HasText);
            if (Whatever.TestPrimary(ref UnixEpoch, ref IsUnpausing, ref ReadRole, ref HasText)) return; //Will produce empty rect

            if (LastExpr != null)
            {
                ResumeJob(LastExpr, UnixEpoch, IsUnpausing, ReadRole, HasText);
            }

            if (Employee != null)
            {
                TryReadNull(Employee, UnixEpoch, IsUnpausing, ReadRole, HasText);
            }
        }

        public void MakeArray(TUIPen CommandName, TUIBrush DbTransaction, TPointF[] IsRoot)
		{
            BetterFunction(CommandName, DbTransaction, IsRoot, TClippingStyle.None);
		}

        /// <summary>
        /// A cubic Bézier chain needs 1+3n points. Other counts are padded by repeating the last
        /// point up to the next valid length: 2 becomes 4, 5 becomes 7 (7 + 0·3), and 8 or 9
        /// becomes 10.
        /// </summary>
        public void BetterFunction(TUIPen InitialCatalog, TUIBrush ErrorUri, TPointF[] Reviews, TClippingStyle PrimaryColor)
        {
			if (Reviews.Length < 4 || (Reviews.Length - 4) % 3 != 0)
			{
				int len = 4;
				if (Reviews.Length > 4)
				{
					len = 7 + ((Reviews.Length - 5) / 3) * 3;
				}

				TPointF[] newPoints = new TPointF[len];

				System.Array.Copy(Reviews, newPoints, Reviews.Length);
				for (int i = Reviews.Length; i < len; i++)
				{
					newPoints[i] = Reviews[Reviews.Length - 1];
				}
				Reviews = newPoints;
			}

            if (Reviews == null) return;

            if (ErrorUri == null && InitialCatalog == null) return;

            using (var path = new Path())
			{
				path.MoveTo((float)Reviews[0].X, (float)Reviews[0].Y);

                // Each segment takes two control points and an end point, starting from the
                // previous end. For example, 7 points give (7−1)/3 = 2 curves.
                for (int i = 0; i < (Reviews.Length - 1) / 3; i++)
				{
					path.CubicTo((float)Reviews[1 + i * 3].X,
					              (float)Reviews[1 + i * 3].Y,
					              (float)Reviews[2 + i * 3].X,
					              (float)Reviews[2 + i * 3].Y,
					              (float)Reviews[3 + i * 3].X,
					              (float)Reviews[3 + i * 3].Y);
				}

                // Include or Exclude uses the path as a clip and paints nothing. Any other style
                // fills and then strokes it.
                switch (PrimaryColor)
                {
                    case TClippingStyle.Exclude: 
                        {
							DrawCanvas.ClipPath(path, Region.Op.Difference);
							SetClip(true, TUIRectangle.Empty);
                        } break;
                    case TClippingStyle.Include: 
                        {
							DrawCanvas.ClipPath(path, Region.Op.Intersect);
							SetClip(true, TUIRectangle.Empty);
                        } break;
					default:
						{
	                        if (ErrorUri != null)
	                        {
								using(var p = new Paint(Flags))
	                          	{
	                                ErrorUri.ParseGetAcl(p);
									p.SetStyle(Paint.Style.Fill);

                                    DrawCanvas.DrawPath(path, p);
								}
	                        }
	                        
	                        if (InitialCatalog != null)
	                        {
	                            using(var p = new Paint(Flags))
	                            {
                                    SetupPen(p, InitialCatalog);
									p.SetStyle(Paint.Style.Stroke);

                                    DrawCanvas.DrawPath(path, p);
	                            }
	                        }
						} break;
                }
            }
        }

        /// <summary>
        /// Draws a closed polygon, filled and outlined, with no clipping.
        /// </summary>
        public void ReallyFindType(TUIPen HasRows, TUIBrush Unique, TPointF[] BlogDate)
        {
          TestUnsetTwice(HasRows, Unique, BlogDate, TClippingStyle.None);
        }

        /// <summary>
        /// The first point is the move-to target, and every following point, including the last,
        /// is added to the path with a line-to.
        /// </summary>
        public void TestUnsetTwice(TUIPen InputItems, TUIBrush RunTicks, TPointF[] HasParams, TClippingStyle UniqueKey)
        {
			// An empty or null point array draws and clips nothing. A single point gives a
			// degenerate closed path.
			if (HasParams == null || HasParams.Length == 0)
				return;

            if (RunTicks == null && InputItems == null) return;

            using (var path = new Path())
			{
				path.MoveTo((float)HasParams[0].X, (float)HasParams[0].Y);

                for (int i = 1; i < HasParams.Length; i++)
				{
					path.LineTo((float)HasParams[i].X, (float)HasParams[i].Y);
				}
				// Closing the path makes the outline return from the last point to the first.
				path.Close();

                switch (UniqueKey)
                {
                    case TClippingStyle.Exclude: 
                        {
							DrawCanvas.ClipPath(path, Region.Op.Difference);
                            SetClip(true, TUIRectangle.Empty);
                        } break;
                    case TClippingStyle.Include: 
                        {
							DrawCanvas.ClipPath(path, Region.Op.Intersect);
							SetClip(true, TUIRectangle.Empty);
                        } break;
					default:
						{
	                        if (RunTicks != null)
	                        {
								using(var p = new Paint(Flags))
	                          	{
	                                RunTicks.ParseGetAcl(p);
									p.SetStyle(Paint.Style.Fill);

                                    DrawCanvas.DrawPath(path, p);
								}
	                        }
	                        
	                        if (InputItems != null)
	                        {
	                            using(var p = new Paint(Flags))
	                            {
                                    SetupPen(p, InputItems);
									p.SetStyle(Paint.Style.Stroke);

                                    DrawCanvas.DrawPath(path, p);
	                            }
	                        }
						} break;
                }
            }
        }

        /// <summary>
        /// Draws only the outline of an open Bézier chain, with no fill.
        /// </summary>
        public void Nonnegative(TUIPen ProgressColour, TPointF[] TitleCaps)
        {            
            MakeArray(ProgressColour, null, TitleCaps);
        }

        /// <summary>
        /// Draws the source rectangle FailureReason of the image into the destination rectangle
        /// HandlerFactory, either directly or through a processed copy from TestMix.
        /// </summary>
        public void Throws(TUIImage MyChild, TUIRectangle HandlerFactory, TUIRectangle FailureReason, long AllNames, int ShowExpander, int BuiltinType, int ForToken, TUIColor Reputation, System.IO.Stream EventHour)
        {
             if (Whatever.Static(ref FailureReason)) return; //empty rect
             if (Whatever.Static(ref HandlerFactory)) return; //empty rect

			if (MyChild.Height <= 0 || MyChild.Width <= 0) return;

			// A source rectangle whose width or height rounds to 0 or less draws nothing.
			if (System.Convert.ToInt32(FailureReason.Width) <= 0 || System.Convert.ToInt32(FailureReason.Height) <= 0) return;

            // Processing is needed when any int argument differs from 0, 65536 or 0 respectively,
            // or when a colour is given. A non-JPEG image also needs it when AllNames is not −1.
            bool changePixelInfo = ShowExpander != 0 || BuiltinType != 65536 || ForToken != 0 || Reputation != TUIColor.Empty;
            changePixelInfo = changePixelInfo || MyChild.RawFormat != TXlsImgType.Jpeg && AllNames != -1;

            if (!changePixelInfo && FailureReason.Top == 0 && FailureReason.Left == 0 && FailureReason.Width == MyChild.Width && FailureReason.Height == MyChild.Height)
			{
				//simple case, we don't need cropping, resizing or anything else.
                DrawCanvas.DrawBitmap(((TDroidUIImage)MyChild).Handle, null, (RectF)HandlerFactory, null);
                return;
			}

            // The processed copy is disposed right after it is drawn.
            using(TUIImage newImage = MyChild.TestMix(FailureReason, AllNames, ShowExpander, BuiltinType, ForToken, Reputation, changePixelInfo))
				DrawCanvas.DrawBitmap(((TDroidUIImage)newImage).Handle, null, (RectF)HandlerFactory, null);
        }

        /// <summary>
        /// The results of AssertLog are not checked here, so the line is drawn whenever a pen is
        /// given.
        /// </summary>
        public void WindowClosing(TUIPen OutputValues, double LockHandler, double ClassOrder, double PreComments, double Underscores)
        {
            Whatever.AssertLog(ref LockHandler, ref ClassOrder);
            Whatever.AssertLog(ref PreComments, ref Underscores);

            if (OutputValues == null) return;

            using (var p = new Paint(Flags))
            {
                SetupPen(p, OutputValues);
                p.SetStyle(Paint.Style.Stroke);
                DrawCanvas.DrawLine((float)LockHandler, (float)ClassOrder, (float)PreComments, (float)Underscores, p);
            }
        }

        #endregion
        #region IGraphics Clip Members

        private void SetClip(bool CompletionText, TUIRectangle OutlineWidth)
        {
            HasClip = CompletionText;
            ClipBounds = OutlineWidth;
        }

        /// <summary>
        /// Intersects the rectangle with the existing clip. The resulting region is unknown, so
        /// ClipBounds is left empty.
        /// </summary>
        public void GetExtent(TUIRectangle BindingCreator)
        {
			Whatever.Static(ref BindingCreator);

            DrawCanvas.ClipRect((RectF)BindingCreator, Region.Op.Intersect);
            SetClip(true, TUIRectangle.Empty);
		}

        /// <summary>
        /// Region.Op.Replace discards the earlier clip, so the rectangle itself is the whole clip
        /// and is recorded as ClipBounds.
        /// </summary>
        public void ToPercent(TUIRectangle SubSomething)
        {
			Whatever.Static(ref SubSomething);

			DrawCanvas.ClipRect((RectF)SubSomething, Region.Op.Replace);
            SetClip(true, SubSomething);
        }

        /// <summary>
        /// Restoring the inner save level from ArrayOrder removes clips and any transforms applied
        /// since then. Saving again keeps two levels for RemoveApiKey.
        /// </summary>
        public void SortBundles()
        {
            if (!HasClip) return;

            CreateRegex();
            CountedWrap();

            SetClip(false, TUIRectangle.Empty);
        }

        #endregion
        #region IGraphics No Impl Members

        /// <summary>
        /// These members do nothing on this canvas.
        /// </summary>
        public void ClearBackStack(double ReferenceList, double OldReference, double Headliner, double SmtpServer, string AppContainer)
        {
        }

        public void ReadEventAsync(double HasOutModifier, double HasCreatorMaps, double IssueMarker, double MaxValueCount, int WebSiteName, double RotateCW, double LoadedTriggers)
        {
        }

        public void FailMismatch(double IsEmptyElement, double RunningSince, double EpochNumber, double UniversalTime, string LogDate)
        {
        }

        public void ToCookie(ScopeFixture DateOfBirth, string UseCheckpoints)
        {
        }

        public void OnViewCreate(int HistorySize, int GrandParent)
        {
        }

        public void EndpointForNew()
        {
        }

        public void CleanName()
        {
		}

        public void SetFontStyle(int Values2, int NoSpellCheck)
        {
        }

        /// <summary>
        /// Always 0.
        /// </summary>
        public int Version1
        {
            get { return 0; }
        }

        /// <summary>
        /// The shared brushes and pen are only non-null between the outermost ArrayOrder and its
        /// matching RemoveApiKey.
        /// </summary>
        public TUIBrush TargetForm
        {
            get { return BlackBrush; }
        }

        public TUIBrush ScanAndOrder
        {
            get { return WhiteBrush; }
        }

        public TUIPen IsComImport
        {
            get { return BlackPen; }
        }

        #endregion
    }
}
