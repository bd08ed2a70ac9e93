/*
 * Draws onto an Android Canvas: text, filled and outlined rectangles, polygons, Bézier paths,
 * lines and bitmaps, along with canvas transforms and clipping. Each primitive builds a fresh
 * Paint from the stored flags, fills it from a brush through ListTest or from a pen through
 * FailMismatch, and then makes the canvas call; when both are given, the fill is drawn before the
 * stroke. BindConvert and Shorthand form a counted pair: the outermost BindConvert saves two
 * canvas levels and creates default brushes and a pen, and the matching last Shorthand restores
 * both levels and disposes them. Each clipping call records its state so that ReadIA64Image can
 * later undo the clip.
 */
#region Using directives

using System;

using FlexCel.Core;
using System.IO;
#pragma warning disable 1591

using Android.Graphics;
using Style = Android.Graphics.Paint.Style;
using Android.Runtime;
using Paint = Android.Graphics.Paint;
using PaintFlags = Android.Graphics.PaintFlags;

#endregion

namespace FlexCel.Draw
{
	internal class VenuesResponse:SC_ACTION_TYPE
	{
		#region Variables
		/// <summary>
		/// Target of every drawing call. Test1Handler sets it to null.
		/// </summary>
		private Canvas FNativeCanvas;
		/// <summary>
		/// Flags given to every Paint created here. FilterBitmap is always set, and AntiAlias is
		/// added when the constructor is asked for anti-aliasing.
		/// </summary>
		private Android.Graphics.PaintFlags FTextBaseAlignment;
		/// <summary>
		/// Decides whether Test1Handler disposes the canvas or leaves it to the caller.
		/// </summary>
		private bool FOwnsNativeCanvas;
		/// <summary>
		/// True once a clip has been set through this class. ReadIA64Image acts only while it is
		/// true.
		/// </summary>
		private bool FTempClip;
		/// <summary>
		/// Rectangle from the last SetFinalize, or Empty after any other clip or reset.
		/// CacheManager returns it.
		/// </summary>
		private TUIRectangle FTempExtension;

		/// <summary>
		/// Default black brush, white brush and black pen. They exist only between the outermost
		/// BindConvert and its matching Shorthand, and are null otherwise.
		/// </summary>
		private TUIBrush Foperands;
		private TUIBrush Fassign;
		private TUIPen Fpen;
		
		/// <summary>
		/// Passed to font paint creation so that text follows the same anti-alias choice as shapes.
		/// </summary>
		private bool AntiAliasing;
		#endregion

		/// <summary>
		/// ValueProvider is the canvas, NavigateUri turns on anti-aliasing, and ViewBag says
		/// whether this object owns the canvas.
		/// </summary>
		internal VenuesResponse(Canvas ValueProvider, bool NavigateUri, bool ViewBag)
		{
			FNativeCanvas = ValueProvider;
			FOwnsNativeCanvas = ViewBag;
			FTempClip = false;
			AntiAliasing = NavigateUri;
			FTempExtension = TUIRectangle.Empty;
			FTextBaseAlignment = PaintFlags.FilterBitmap;
			if (NavigateUri) FTextBaseAlignment |= PaintFlags.AntiAlias;

		}

		#region IDisposable Members

		/// <summary>
		/// Disposes the canvas only when it is owned, but always drops the reference, so a second
		/// call does nothing.
		/// </summary>
		public void Test1Handler()
		{
			if (FNativeCanvas != null)
			{
				if (FOwnsNativeCanvas)
				{
					FNativeCanvas.Dispose();
				}
				FNativeCanvas = null;
			}			
		}

		#endregion
		/// <summary>
		/// Number of BindConvert calls not yet matched by Shorthand.
		/// </summary>
		private int FBindConvert;
		
		#region Graphics
		/// <summary>
		/// Only the call that raises the count to 1 does setup. With BindConvert, BindConvert,
		/// Shorthand, Shorthand, setup runs on the first call and teardown on the last.
		/// </summary>
		public void BindConvert()
		{
			
			FBindConvert++;
			if (FBindConvert > 1) return;
			// Two save levels are pushed. Shorthand restores both, and ReadIA64Image restores and
			// re-saves the top one, so the depth stays balanced.
			GetMemberMap();
			GetMemberMap();
			Foperands = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Black);
			Fassign = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White);
			Fpen = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black);
		}



		/// <summary>
		/// Teardown runs only when the count returns to exactly 0. A call with no earlier
		/// BindConvert leaves the count at -1 and skips it.
		/// </summary>
		public void Shorthand()
		{
			FBindConvert--;
			if (FBindConvert != 0) return;
			if (FNativeCanvas != null)
			{
				// Pops the two levels pushed by BindConvert. This holds only if every AndTest was
				// matched by Test0x0.
				BlockAndBail();
				BlockAndBail();
				TestTwoSymbols(false, TUIRectangle.Empty);
			}
			if (Foperands != null) Foperands.Dispose(); Foperands = null;
			if (Fassign != null) Fassign.Dispose(); Fassign = null;
			if (Fpen != null) Fpen.Dispose(); Fpen = null;
		}

		/// <summary>
		/// Clip rectangle recorded by the last SetFinalize, or Empty after any other clip or reset.
		/// </summary>
		public TUIRectangle CacheManager
		{
			get
			{
				return FTempExtension;
			}
		}

		/// <summary>
		/// Rotates by CreatedType degrees about the point (DataTokens, PreField) by translating to
		/// the point, rotating and translating back. The angle is negated before it reaches
		/// Canvas.Rotate.
		/// </summary>
		public void EqualityTests(double DataTokens, double PreField, double CreatedType)
		{
			// When AboutDialog.CompareFloat returns true for the point, no rotation is applied.
			if (AboutDialog.CompareFloat(ref DataTokens, ref PreField)) return;
			FNativeCanvas.Translate((float)DataTokens, (float)PreField);
			FNativeCanvas.Rotate((float)(-CreatedType));
			FNativeCanvas.Translate((float)(-DataTokens), (float)(-PreField));
		}

		public void SetHeight(double IsFriend, double Latitude)
		{
			FNativeCanvas.Scale((float)IsFriend, (float)Latitude);
		}

		/// <summary>
		/// Scales about the point (Metrics, ForToken) so that this point stays fixed. For example,
		/// with the point at x=10 and a scale of 2, x=10 stays at 10 and x=20 maps to 30.
		/// </summary>
		public void GetScopeProps(double Metrics, double ForToken, double PeopleCustom, double PublishedDate)
		{
			FNativeCanvas.Translate((float)Metrics, (float)ForToken);
			FNativeCanvas.Scale((float)PeopleCustom, (float)PublishedDate);
			FNativeCanvas.Translate((float)(-Metrics), (float)(-ForToken));
		}

		/// <summary>
		/// Maps a point through the canvas matrix. Android stores the values row-major, so x' =
		/// v0·x + v1·y + v2 and y' = v3·x + v4·y + v5; the perspective row is ignored.
		/// </summary>
		public TPointF IndexOfItem(TPointF LastContact)
		{
			AboutDialog.Logical1(ref LastContact);
			Android.Graphics.Matrix m = FNativeCanvas.Matrix;
			
			float[] v = new float[9];
			m.GetValues(v);
			return new TPointF(v[0] * LastContact.X + v[1] * LastContact.Y + v[2],
				v[3] * LastContact.X + v[4] * LastContact.Y + v[5]);
		}

		/// <summary>
		/// Applies a six-value affine array in the order TextSpecBasics returns. With
		/// {1,0,0,1,5,7}, the point (2,3) becomes (7,10).
		/// </summary>
		public TPointF HasTable(TPointF IsAttribute, double[] NullableGuid)
		{
			return new TPointF(NullableGuid[0] * IsAttribute.X + NullableGuid[2] * IsAttribute.Y + NullableGuid[4],
				NullableGuid[1] * IsAttribute.X + NullableGuid[3] * IsAttribute.Y + NullableGuid[5]);
		}

		/// <summary>
		/// Reorders Android's row-major values into [scaleX, skewY, skewX, scaleY, transX, transY],
		/// the layout HasTable reads.
		/// </summary>
		public double[] TextSpecBasics()
		{
			Android.Graphics.Matrix m = FNativeCanvas.Matrix;
			
			float[] v = new float[9];
			m.GetValues(v);
			return new double[] { v[0], v[3], v[1], v[4], v[2], v[5] };
		}
		public void AndTest()
		{
			GetMemberMap();
		}

		public void Test0x0()
		{
			BlockAndBail();
		}

		public void GetMemberMap()
		{
			FNativeCanvas.Save();
		}

		public void BlockAndBail()
		{
			FNativeCanvas.Restore();
		}

		/// <summary>
		/// Copies the pen's colour and width into the paint. Any style other than Solid adds a dash
		/// effect with the intervals from AddMemberMap.
		/// </summary>
		private void FailMismatch(Paint InMemory, TUIPen Suspended)
		{

			InMemory.Color = (Android.Graphics.Color)Suspended.Color;
			InMemory.StrokeWidth = 	(float)Suspended.Width;
			if (Suspended.DashStyle != TUIDashStyle.Solid)
			{
				using (var Dp = new DashPathEffect(AddMemberMap(Suspended.DashStyle), 0))
				{
					InMemory.SetPathEffect(Dp);
				}
			}
		}

		/// <summary>
		/// Always false.
		/// </summary>
		public bool ResultType
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Draws filled text only, because no pen is passed.
		/// </summary>
		public void OnMouseDown(Create BreakBefore, TUIFont ViewModelType, TUITextDecoration CellEditor, TUIBrush IsAbsolute, ref double QueueLimit, double DBUserName, bool ArrowVisible, double Postal, ShellService OriginalString)
		{
			SetGamma(BreakBefore, ViewModelType, CellEditor, null, IsAbsolute, ref QueueLimit, DBUserName, ArrowVisible, Postal, OriginalString);
		}

		/// <summary>
		/// Draws a single line of text at (ForumId, IsMacro), filled by the brush and then outlined
		/// by the pen. When IsSpecialCss is set, ForumId is advanced by the measured width, or
		/// moved back by it for right-to-left text.
		/// </summary>
		public void SetGamma(Create NameStyle, TUIFont SupportsMeta, TUITextDecoration TokenNotFound, TUIPen SeatInfoId, TUIBrush OnErrorHook, ref double ForumId, double IsMacro, bool IsSpecialCss, double VisualElement, ShellService MainBundlePath)
		{
			// Holds the start position before ForumId is advanced, so the text is drawn where it
			// begins.
			double X = ForumId;
			double w = WithFallback(NameStyle, SupportsMeta, new TPointF(ForumId, IsMacro), MainBundlePath).Width;
			if (IsSpecialCss)
			{
				ForumId += EmitToField(w, NameStyle.WriteUserEvent());
			}

			// Right-to-left text is right-aligned inside a box of width VisualElement. For
			// example, with x=100, a box of 50 and text 30 wide, drawing starts at 120 and ends at
			// 150.
			if (NameStyle.WriteUserEvent() == TFlxReadingOrder.RightToLeft) X += VisualElement - w;
			// This return comes after ForumId has been advanced, so the position still moves even
			// when nothing is drawn.
			if (AboutDialog.GetTcpStats(X, IsMacro)) return;
			
			// Newlines become '\0', so DrawText outputs everything on one line.
			var intm = NameStyle.Logged.Value.Replace('\n', '\0');
			using (var Paint = ((TDroidUIFont)SupportsMeta).CreateMiniNode(AntiAliasing, TokenNotFound))
			{ 
				if (OnErrorHook != null)
				{
					OnErrorHook.ListTest(Paint);
					Paint.SetStyle(Style.Fill);

					FNativeCanvas.DrawText(intm, (float)X, (float)IsMacro, Paint);
					// Clears any shader the brush set, so the pen pass below is not drawn with it.
					Paint.SetShader(null);
				}
				if (SeatInfoId != null)
				{
					FailMismatch(Paint, SeatInfoId);
					Paint.SetStyle(Style.Stroke);
					FNativeCanvas.DrawText(intm, (float)X, (float)IsMacro, Paint);
				}
			}
		}

		/// <summary>
		/// Width comes from MeasureText, the advance width, and height comes from the glyph bounds
		/// of this exact text. The point and the last parameter do not affect the result.
		/// </summary>
		public TUISize WithFallback(Create MergeLayerDown, TUIFont Existing, TPointF AsLocalTime, ShellService RouteLength)
		{
			AboutDialog.Logical1(ref AsLocalTime);
			var instr = MergeLayerDown.Logged.Value.Replace('\n', '\0');
			using (Paint Paint = ((TDroidUIFont)Existing).CreateMiniNode(AntiAliasing, default(TUITextDecoration)))
			{
				Rect MyName = new Rect();
				Paint.GetTextBounds(instr, 0, instr.Length, MyName);
				return new TUISize(Paint.MeasureText(instr), MyName.Height());
			}
		}

		public TUISize GetObjectData(Create OpenImpl, TUIFont MaxRecursions, ShellService Website)
		{
			// For null or empty text, Create.NullableOf is measured to get a height and the width
			// is forced to 0.
			if (OpenImpl == null || OpenImpl.Standalone == 0)
			{
				
				var s = GetEventRecord(Create.NullableOf, MaxRecursions, Website);
				s.Width = 0;
				return s;
			}
			return GetEventRecord(OpenImpl, MaxRecursions, Website);
		}

		public TUISize GetEventRecord(Create ZipFileName, TUIFont BindableWidth, ShellService BindingCreator)
		{
			return WithFallback(ZipFileName, BindableWidth, new TPointF(0, 0), BindingCreator);
		}

		/// <summary>
		/// Gives the width as a signed advance, negative for right-to-left text.
		/// </summary>
		public double EmitToField(double TrimWhiteSpace, TFlxReadingOrder OnlyFor)
		{
			if (OnlyFor == TFlxReadingOrder.RightToLeft) return -TrimWhiteSpace;
			return TrimWhiteSpace;
		}

		public double SeqToTypeArray(TUIFont IsConnecting)
		{
			return IsConnecting.FontDescent();
		}

		public double HasSet(TUIFont MovedItems)
		{
			return MovedItems.FontLinespacing();
		}

		/// <summary>
		/// On/off interval lengths for the dash effect. DashDot, for example, is 4 on, 2 off, 2 on,
		/// 2 off. Solid and any other value give null.
		/// </summary>
		private float[] AddMemberMap(TUIDashStyle Scores)
		{
			switch (Scores)
			{
				case TUIDashStyle.Dot:
					return new float[]{1, 1};
				case TUIDashStyle.Dash:
					return new float[]{2, 1};
				case TUIDashStyle.DashDot:
					return new float[]{4, 2, 2, 2};
				case TUIDashStyle.DashDotDot:
					return new float[]{4, 2, 2, 2, 2, 2};
				default:
					return null;
			}
		}

		/// <summary>
		/// Needs at least two points. LogRecordType.IntConst turns n points into n-1 separate
		/// segments.
		/// </summary>
		public void SetTagCache(TUIPen Property3, TPointF[] DateTimeLocal)
		{
			if (Property3 == null || DateTimeLocal == null || DateTimeLocal.Length <= 1) return;
			using (var Paint = new Paint(FTextBaseAlignment))
			{
				FailMismatch(Paint, Property3);
				Paint.SetStyle(Style.Stroke);
				FNativeCanvas.DrawLines(LogRecordType.IntConst(DateTimeLocal), Paint);
			}
		}
		/// <summary>
		/// Turns a negative width or height positive and moves the origin to match. For example,
		/// x=10 with w=-4 becomes x=6 with w=4.
		/// </summary>
		internal static void AddNullValue(ref double DefaultLocator,  ref double LoadPalette, ref double PreviousUrl, ref double TildeToken)
		{
			if (PreviousUrl < 0)
			{
				PreviousUrl = -PreviousUrl;
				DefaultLocator -= PreviousUrl;
			}
			if (TildeToken < 0)
			{
				TildeToken = -TildeToken;
				LoadPalette -= TildeToken;
			}

		}
		/// <summary>
		/// Fills a rectangle after normalising it. Nothing is drawn when AboutDialog.ForMember
		/// returns true or the brush is null.
		/// </summary>
		public void ToReading(TUIBrush PackageId, TUIRectangle KeyNonceStore)
		{
			KeyNonceStore.MakePositive();
			if (AboutDialog.ForMember(ref KeyNonceStore)) return;
			if (PackageId != null)
			{
				using (var Paint = new Paint(FTextBaseAlignment))
				{
					PackageId.ListTest(Paint);
					Paint.SetStyle(Style.Fill);
					FNativeCanvas.DrawRect((RectF)KeyNonceStore, Paint);
				}
			}
		}

		/// <summary>
		/// With None, the rectangle is filled. Otherwise it becomes an intersect or exclude clip
		/// instead of being drawn, and a null brush returns before any clip is set.
		/// </summary>
		public void GetDomainBase(TUIBrush IsBuffering, TUIRectangle MaxBatchSize, TClippingStyle DataForSpan)
		{
			if (DataForSpan == TClippingStyle.None)
			{
				ToReading(IsBuffering, MaxBatchSize);
				return;
			}
			MaxBatchSize.MakePositive();
			if (AboutDialog.ForMember(ref MaxBatchSize)) return;
			if (IsBuffering == null) return;
			switch(DataForSpan)
			{
				case TClippingStyle.Include:
					FNativeCanvas.ClipRect((RectF)MaxBatchSize, Android.Graphics.Region.Op.Intersect);
					TestTwoSymbols(true, TUIRectangle.Empty);
					break;

				case TClippingStyle.Exclude:
					FNativeCanvas.ClipRect((RectF)MaxBatchSize, Android.Graphics.Region.Op.Difference);
					TestTwoSymbols(true, TUIRectangle.Empty);
					break;

			}

		}

		/// <summary>
		/// Fills a rectangle given as x, y, width and height, after normalising negative sizes.
		/// </summary>
		public void FromRgba(TUIBrush PendingInvite, double IsElevated, double LineId, double OutputCache, double HttpForbidden)
		{
			AddNullValue(ref IsElevated, ref LineId, ref OutputCache, ref HttpForbidden);
			if (AboutDialog.EnableLogging(ref IsElevated, ref LineId, ref OutputCache, ref HttpForbidden)) return;
			if (PendingInvite == null) return;
			ToReading(PendingInvite, new TUIRectangle(IsElevated, LineId, OutputCache, HttpForbidden));
		}

		/// <summary>
		/// Outlines the normalised rectangle, whose right and bottom edges are x+width and
		/// y+height.
		/// </summary>
		public void AsObservable(TUIPen AThing, double BytesReceived, double Flushes, double ScopeCompleted, double NodeValue)
		{
			AddNullValue(ref BytesReceived, ref Flushes, ref ScopeCompleted, ref NodeValue);
			if (AboutDialog.EnableLogging(ref BytesReceived, ref Flushes, ref ScopeCompleted, ref NodeValue)) return;
			if (AThing == null) return;
			using (var Paint = new Paint(FTextBaseAlignment))
			{
				FailMismatch(Paint, AThing);
				Paint.SetStyle(Style.Stroke);
				FNativeCanvas.DrawRect((float)BytesReceived, (float)Flushes, (float)(BytesReceived + ScopeCompleted), (float)(Flushes + NodeValue), Paint);
			}
		}

		/// <summary>
		/// Normalises once, then fills with the brush and outlines with the pen.
		/// </summary>
		public void ProcessObject(TUIPen UnexpectedType, TUIBrush OptionKeyword, double IsCharSetAuto, double ChildPopup, double Chrome, double NamedProperty)
		{
			AddNullValue(ref IsCharSetAuto, ref ChildPopup, ref Chrome, ref NamedProperty);
			if (AboutDialog.EnableLogging(ref IsCharSetAuto, ref ChildPopup, ref Chrome, ref NamedProperty)) return;
			
			if (OptionKeyword != null)
			{
				FromRgba(OptionKeyword, IsCharSetAuto, ChildPopup, Chrome, NamedProperty);
			}
			if (UnexpectedType != null)
			{
				AsObservable(UnexpectedType, IsCharSetAuto, ChildPopup, Chrome, NamedProperty);
			}
		}

		public void CreateTables(TUIPen SomeField1, TUIBrush XrdsAutoAnswer, TPointF[] OptAttributes)
		{
			GetSearchUrl(SomeField1, XrdsAutoAnswer, OptAttributes, TClippingStyle.None);
		}

		public void GetSearchUrl(TUIPen ExceptionCode, TUIBrush Int32Property, TPointF[] IsFreeOfCharge, TClippingStyle SharedSet)
		{
			ApplyRules(ExceptionCode, Int32Property, new TPointF[][] { IsFreeOfCharge }, SharedSet);
		}

		/// <summary>
		/// Joins every subpath into one Path. An Include or Exclude style clips with the path and
		/// returns without painting; otherwise the path is filled, then stroked.
		/// </summary>
		public void ApplyRules(TUIPen Locale, TUIBrush AllFoldings, TPointF[][] Friends, TClippingStyle StatusValue)
		{
			if (AllFoldings == null && Locale == null) return;
			if (Friends == null || Friends.Length == 0) return;

			using (var Path = new Android.Graphics.Path())
			{
				for (int i = 0; i < Friends.Length; i++)
				{
					// Each subpath is expected to be a start point followed by groups of three
					// control points. Every complete group is drawn. For example, 7 points give
					// (7-1)/3 = 2 curves, so points 1 to 6 are used.
					TPointF[] Pght = LRUItem.MapWithRemap3(ref Friends[i]);
					// A subpath for which LRUItem.MapWithRemap3 returns null is skipped.
					if (Pght == null) continue;
					Path.MoveTo((float)Pght[0].X, (float)Pght[0].Y);
					for (int j = 0; j < (Pght.Length - 1) / 3; j++)
					{
						Path.CubicTo((float)Pght[1 + j * 3].X, (float)Pght[1 + j * 3].Y, 
							(float)Pght[2 + j * 3].X, (float)Pght[2 + j * 3].Y, (float)Pght[3 + j * 3].X, (float)Pght[3 + j * 3].Y);
					}
				}
				switch(StatusValue)
				{
					case TClippingStyle.Include:
						FNativeCanvas.ClipPath(Path, Android.Graphics.Region.Op.Intersect);
						TestTwoSymbols(true, TUIRectangle.Empty);
						return;

					case TClippingStyle.Exclude:
						FNativeCanvas.ClipPath(Path, Android.Graphics.Region.Op.Difference);
						TestTwoSymbols(true, TUIRectangle.Empty);
						return;

				}
				if (AllFoldings != null)
				{
					using (var Paint = new Paint(FTextBaseAlignment))
					{
						AllFoldings.ListTest(Paint);
						Paint.SetStyle(Style.Fill);
						FNativeCanvas.DrawPath(Path, Paint);
					}
				}
				if (Locale != null)
				{
					using (var Paint = new Paint(FTextBaseAlignment))
					{
						FailMismatch(Paint, Locale);
						Paint.SetStyle(Style.Stroke);
						FNativeCanvas.DrawPath(Path, Paint);
						
					}
				}
			}
		}

		public void CreateEndNode(TUIPen IsBsonArray, TUIBrush OriginalXri, TPointF[] ServicePoint)
		{
			AppRelative(IsBsonArray, OriginalXri, ServicePoint, TClippingStyle.None);
		}

		/// <summary>
		/// Builds a closed polygon from the points. As in ApplyRules, a clip style clips and
		/// returns, and otherwise the polygon is filled, then outlined.
		/// </summary>
		public void AppRelative(TUIPen ToolName, TUIBrush HoistedReturn, TPointF[] OnFound, TClippingStyle ProfileName)
		{
			if (OnFound == null || OnFound.Length == 0) return;
			if (HoistedReturn == null && ToolName == null) return;
			using (var Path = new Android.Graphics.Path())
			{
				Path.MoveTo((float)OnFound[0].X, (float)OnFound[0].Y);
				for (int i = 1; i < OnFound.Length; i++)
				{
					Path.LineTo((float)OnFound[i].X, (float)OnFound[i].Y);
				}
				Path.Close();
				switch(ProfileName)
				{
					case TClippingStyle.Include:
						FNativeCanvas.ClipPath(Path, Android.Graphics.Region.Op.Intersect);
						TestTwoSymbols(true, TUIRectangle.Empty);
						return;

					case TClippingStyle.Exclude:
						FNativeCanvas.ClipPath(Path, Android.Graphics.Region.Op.Difference);
						TestTwoSymbols(true, TUIRectangle.Empty);
						return;

				}
				if (HoistedReturn != null)
				{
					using (var Paint = new Paint(FTextBaseAlignment))
					{
						HoistedReturn.ListTest(Paint);
						Paint.SetStyle(Style.Fill);
						FNativeCanvas.DrawPath(Path, Paint);
					}
				}
				if (ToolName != null)
				{
					using (var Paint = new Paint(FTextBaseAlignment))
					{
						FailMismatch(Paint, ToolName);
						Paint.SetStyle(Style.Stroke);
						FNativeCanvas.DrawPath(Path, Paint);
					}
				}
			}
		}

		/// <summary>
		/// Outlines a Bézier path with no fill.
		/// </summary>
		public void Collation(TUIPen PropertyChain, TPointF[] OrderbyToken)
		{
			CreateTables(PropertyChain, null, OrderbyToken);
		}

		/// <summary>
		/// Draws the HasEndTag region of the image scaled into AppliesTo. The bitmap is drawn
		/// directly only when no processing is needed and the region covers the whole image;
		/// otherwise MediaBubbling5 builds a bitmap, which is disposed after drawing.
		/// </summary>
		public void GetBundles(TUIImage PreviousPath, TUIRectangle AppliesTo, TUIRectangle HasEndTag, long LocationsBag, int CustomState, int IsRendering, int WasDisposed, TUIColor PrivateBinPath, Stream ModifierToken)
		{
			if (AboutDialog.ForMember(ref HasEndTag)) return;
			if (AboutDialog.ForMember(ref AppliesTo)) return;

			if (PreviousPath.Height <= 0 || PreviousPath.Width <= 0) return;
			// Convert.ToInt32 rounds to the nearest whole number, so a source width of 0.4 counts
			// as 0 and nothing is drawn.
			if (Convert.ToInt32(HasEndTag.Width) <= 0 || Convert.ToInt32(HasEndTag.Height) <= 0) return;

			// Processing is needed when any of these parameters differs from its neutral value: 0,
			// 0x10000, 0 and an empty colour.
			bool ApplyColorKeying = CustomState != 0 || IsRendering != 0x10000 || WasDisposed != 0 || PrivateBinPath != TUIColor.Empty;
			
			ApplyColorKeying |= PreviousPath.RawFormat != TXlsImgType.Jpeg && LocationsBag != -1;
			if (!ApplyColorKeying && HasEndTag.Top == 0 && HasEndTag.Left == 0 && HasEndTag.Width == PreviousPath.Width && HasEndTag.Height == PreviousPath.Height)
			{
				FNativeCanvas.DrawBitmap((PreviousPath as TDroidUIImage).Handle, null, (RectF)AppliesTo, null); 
				return;
			}
			using (var bmp = PreviousPath.MediaBubbling5(HasEndTag, LocationsBag, CustomState, IsRendering, WasDisposed, PrivateBinPath, ApplyColorKeying))
			{
				FNativeCanvas.DrawBitmap((bmp as TDroidUIImage).Handle, null, (RectF)AppliesTo, null);
			}
		}

		/// <summary>
		/// The results of AboutDialog.CompareFloat are ignored, so the line is always drawn when a
		/// pen is given.
		/// </summary>
		public void CharLeft(TUIPen IsDouble, double XamlSource, double DownloadPath, double IsShuttingDown, double IsVariadic)
		{
			AboutDialog.CompareFloat(ref XamlSource, ref DownloadPath);
			AboutDialog.CompareFloat(ref IsShuttingDown, ref IsVariadic);

			if (IsDouble == null) return;
			using (var Paint = new Paint(FTextBaseAlignment))
			{
				FailMismatch(Paint, IsDouble);
				Paint.SetStyle(Style.Stroke);
				FNativeCanvas.DrawLine((float)XamlSource, (float)DownloadPath, (float)IsShuttingDown, (float)IsVariadic, Paint);
			}
		}

		/// <summary>
		/// Records whether a clip is active and the rectangle CacheManager will return.
		/// </summary>
		private void TestTwoSymbols(bool CodeColumn, TUIRectangle ArrowToken)
		{
			FTempClip = CodeColumn;
			FTempExtension = ArrowToken;
		}

		/// <summary>
		/// Intersects the current clip with the rectangle. The recorded extent stays Empty.
		/// </summary>
		public void SquarePositive(TUIRectangle RotationX)
		{
			AboutDialog.ForMember(ref RotationX);

			FNativeCanvas.ClipRect((RectF)RotationX, Android.Graphics.Region.Op.Intersect);
			TestTwoSymbols(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Replaces the current clip with the rectangle and records it for CacheManager.
		/// </summary>
		public void SetFinalize(TUIRectangle ListItemText)
		{
			AboutDialog.ForMember(ref ListItemText);
			FNativeCanvas.ClipRect((RectF)ListItemText, Android.Graphics.Region.Op.Replace);
			TestTwoSymbols(true, ListItemText);
		}

		/// <summary>
		/// Removes an active clip by restoring the top saved level and saving again, which keeps
		/// the depth Shorthand expects. Transforms applied since that save are undone as well.
		/// </summary>
		public void ReadIA64Image()
		{
			if (!FTempClip) return;
			BlockAndBail();
			GetMemberMap();
			TestTwoSymbols(false, TUIRectangle.Empty);
		}

		
		#endregion



		/// <summary>
		/// Has no effect.
		/// </summary>
		public void TryAddRule(double ValueTwo, double NavigatePage, double BuiltinTypes, double RangeStart, string LayoutNames, string IsUnix)
		{

		}

		/// <summary>
		/// Has no effect.
		/// </summary>
		public void OnSizeMotion(double CurrentUser, double CurrentManager, double IsProbingOnly, double IsUnrealized, int MetaObject, double RequestedBy, double PrevTokenKind)
		{

		}

		/// <summary>
		/// Has no effect.
		/// </summary>
		public void OperatorPlus(double BackingField, double Rulers, double WriteCallCount, double UrlReferrer, string AssemblyId)
		{

		}

		/// <summary>
		/// Has no effect.
		/// </summary>
		public void MinusEq(Statement ByteValue, string SomeString)
		{ 
		}

		/// <summary>
		/// Has no effect.
		/// </summary>
		public void Escape(int RequestDate, int CurrentExtents)
		{ 
		}

		/// <summary>
		/// Has no effect.
		/// </summary>
		public void GetNodeSeq()
		{ 
		}

		/// <summary>
		/// Has no effect.
		/// </summary>
		public void GetActions()
		{
			
		}

		/// <summary>
		/// Has no effect.
		/// </summary>
		public void DefWindowProc(int MovementType, int ArrayLength) 
		{
		}

		/// <summary>
		/// Always 0.
		/// </summary>
		public int WindowCommands
		{
			get { return 0; }
		}
		
		/// <summary>
		/// Default black brush, which is null outside a BindConvert and Shorthand span.
		/// </summary>
		public TUIBrush Operands
		{
			get { return Foperands; }
		}

		/// <summary>
		/// Default white brush, which is null outside a BindConvert and Shorthand span.
		/// </summary>
		public TUIBrush AssignToken
		{
			get { return Fassign; }
		}

		/// <summary>
		/// Default black pen, which is null outside a BindConvert and Shorthand span.
		/// </summary>
		public TUIPen UserStackFrame
		{
			get { return Fpen; }
		}
	}
}
