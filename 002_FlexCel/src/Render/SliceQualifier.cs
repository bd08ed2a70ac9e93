/*
 * Draws the icons of conditional-format icon sets into a given rectangle, with the shape and
 * colours chosen by the icon set and the icon index. GetVarNames dispatches on the TCondFmtIconSet
 * value to one private method per set. Each of those creates the pens and brushes it needs, picks
 * a shape helper by index, and disposes what it created once the shape is drawn. Every shape is
 * built from points scaled to the rectangle and handed, with a pen and brush, to the CommentBug
 * held in StartArray, which also supplies some pens and brushes of its own. A set missing from the
 * first switch draws nothing, and so does an index that no shape-selecting switch matches.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Render
{
	/// <summary>
	/// Holds no state besides StartArray, so one instance can draw any number of icons in turn.
	/// </summary>
	class SliceQualifier
	{
		/// <summary>
		/// Receives every draw call, and supplies the TopExpression pen and the Repeat and
		/// InMainThread brushes used by the framed traffic-light, quarter and star shapes. These
		/// borrowed objects are never disposed here, unlike the pens and brushes this class
		/// creates.
		/// </summary>
		CommentBug StartArray;

		public SliceQualifier(CommentBug Adjustments)
		{
			StartArray = Adjustments;
		}

		/// <summary>
		/// MultiMedia is the area the icon fills and OutputType is the icon's position within the
		/// set, starting at 0. Each case forwards both values to the method for that set and
		/// returns.
		/// </summary>
		public void GetVarNames(TUIRectangle MultiMedia, TCondFmtIconSet IsByReference, int OutputType)
		{
			switch (IsByReference)
			{
				case TCondFmtIconSet.Set3Arrows:
					RouteUrl(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set3ArrowsGray:
					FindWord4(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set3Flags:
					BuildCommit(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set3TrafficLights1:
					HeaderExpose(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set3TrafficLights2:
					TestEditBlue(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set3Signs:
					GetPropSig(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set3Symbols:
					SetServiceName(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set3Symbols2:
					OnViewCreate(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set4Arrows:
					AddAndClause(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set4ArrowsGray:
					LeftBalance(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set4RedToBlack:
					AddBreakpoint(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set4Rating:
					AddReader(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set4TrafficLights:
					ResetDbType(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set5Arrows:
					BuildGraph(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set5ArrowsGray:
					DoInitialize(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set5Rating:
					ConditionalAnd(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set5Quarters:
					InternalCreate(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set3Triangles:
					Unprocessed(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set3Stars:
					AttachedEvent(MultiMedia, OutputType);
					return;

				case TCondFmtIconSet.Set5Boxes:
					GetStoryboard(MultiMedia, OutputType);
					return;
			}
		}

		#region Help Functions

		/// <summary>
		/// For index 0 the colours are a red gradient and a dark red pen, for 1 yellow and gold,
		/// and for anything else green. InsertImpl then picks the arrow direction. The using blocks
		/// dispose the pen first and the brush last.
		/// </summary>
		private void RouteUrl(TUIRectangle PingWindow, int SchemaProvider)
		{
			using (TUIBrush bh = GetRoDataRVA(PingWindow, SchemaProvider))
			{
				using (TUIPen pen = EndNode(SchemaProvider))
				{
					InsertImpl(SchemaProvider, pen, bh, PingWindow);
				}
			}
		}
		/// <summary>
		/// Gray variant of RouteUrl: the same arrows from InsertImpl, but with one light gray
		/// gradient and one dark gray pen for every index.
		/// </summary>
		private void FindWord4(TUIRectangle StartCalled, int SimpleProperty)
		{
			using (TUIBrush bh = GetBuffer(StartCalled))
			{
				using (TUIPen pen = ForceSeek())
				{
					InsertImpl(SimpleProperty, pen, bh, StartCalled);
				}
			}
		}

		/// <summary>
		/// The colours follow the index as in RouteUrl, while PlaceOnNewLine draws the same flag
		/// shape for every index.
		/// </summary>
		private void BuildCommit(TUIRectangle IDontWork, int CommandType)
		{
			using (TUIBrush bh = GetRoDataRVA(IDontWork, CommandType))
			{
				using (TUIPen pen = EndNode(CommandType))
				{
					PlaceOnNewLine(pen, bh, IDontWork);
				}
			}
		}


		/// <summary>
		/// Only the colour depends on the index; the circle from GetLastLine fills the whole
		/// rectangle.
		/// </summary>
		private void HeaderExpose(TUIRectangle BreakBefore, int NonSerialized)
		{
			using (TUIBrush bh = GetRoDataRVA(BreakBefore, NonSerialized))
			{
				using (TUIPen pen = EndNode(NonSerialized))
				{
					GetLastLine(pen, bh, BreakBefore);
				}
			}
		}

		/// <summary>
		/// FromHexChar first draws a backing shape over the full rectangle with StartArray's own
		/// pen and brush. The coloured circle is then drawn on top of it in a rectangle shrunk by
		/// an eighth of the width and height. Reversing the two steps would let the backing shape
		/// cover the circle.
		/// </summary>
		private void TestEditBlue(TUIRectangle WasDisposed, int MaxLevel)
		{
			FromHexChar(StartArray.TopExpression, StartArray.Repeat, WasDisposed);
			using (TUIBrush bh = GetRoDataRVA(WasDisposed, MaxLevel))
			{
				using (TUIPen pen = EndNode(MaxLevel))
				{
					// Example: for a 16 by 16 rectangle the Inflate amounts are -2 and -2.
					GetLastLine(pen, bh, TUIRectangle.Inflate(WasDisposed, -WasDisposed.Width / 8, -WasDisposed.Height / 8));
				}
			}
		}

		/// <summary>
		/// The colours come from the index, and GetRegisterSet picks a diamond, triangle or circle
		/// for 0, 1 and 2.
		/// </summary>
		private void GetPropSig(TUIRectangle SysInfo, int TheImage)
		{
			using (TUIBrush bh = GetRoDataRVA(SysInfo, TheImage))
			{
				using (TUIPen pen = EndNode(TheImage))
				{
					GetRegisterSet(TheImage, pen, bh, SysInfo);
				}
			}
		}

		/// <summary>
		/// Colours by index, then PolySort draws a circle with a white-filled mark inside it.
		/// </summary>
		private void SetServiceName(TUIRectangle NextChar, int ValueIUser)
		{
			using (TUIBrush bh = GetRoDataRVA(NextChar, ValueIUser))
			{
				using (TUIPen pen = EndNode(ValueIUser))
				{
					PolySort(ValueIUser, pen, bh, NextChar);
				}
			}
		}
		/// <summary>
		/// Draws the same marks as SetServiceName but without the circle: GetStart uses the index
		/// colours directly and insets by a sixteenth.
		/// </summary>
		private void OnViewCreate(TUIRectangle ImplClassName, int EncodedValue)
		{
			using (TUIBrush bh = GetRoDataRVA(ImplClassName, EncodedValue))
			{
				using (TUIPen pen = EndNode(EncodedValue))
				{
					GetStart(EncodedValue, pen, bh, ImplClassName);
				}
			}
		}

		/// <summary>
		/// GetFullName and TestReturn map index 0 to red, 1 and 2 to yellow, and 3 and above to
		/// green. GetPackages turns the arrow through down, down-right, up-right and up.
		/// </summary>
		private void AddAndClause(TUIRectangle Boolean1, int IsCancelled)
		{
			using (TUIBrush bh = GetFullName(Boolean1, IsCancelled))
			{
				using (TUIPen pen = TestReturn(IsCancelled))
				{
					GetPackages(IsCancelled, pen, bh, Boolean1);
				}
			}
		}

		/// <summary>
		/// Gray variant of AddAndClause, with the same four directions for every index.
		/// </summary>
		private void LeftBalance(TUIRectangle MatchLength, int ResponseNonce)
		{
			using (TUIBrush bh = GetBuffer(MatchLength))
			{
				using (TUIPen pen = ForceSeek())
				{
					GetPackages(ResponseNonce, pen, bh, MatchLength);
				}
			}
		}

		/// <summary>
		/// GetSaveSize gives solid black, gray, pink or red for 0, 1, 2 and higher. ThenHasSingle
		/// returns null for the pen, and a using block accepts null without calling Dispose, so
		/// only the brush is released.
		/// </summary>
		private void AddBreakpoint(TUIRectangle FloatGlobalId, int CaretBlinkTime)
		{
			using (TUIBrush bh = GetSaveSize(CaretBlinkTime))
			{
				using (TUIPen pen = ThenHasSingle(CaretBlinkTime))
				{
					GetLastLine(pen, bh, FloatGlobalId);
				}
			}
		}

		/// <summary>
		/// Passes ClientMode + 1 as the number of highlighted bars, so index 0 highlights one bar
		/// and index 3 all four. The four nested usings create two pens and two brushes, and
		/// GetDbPathHash picks between them for each bar.
		/// </summary>
		private void AddReader(TUIRectangle JoinExpression, int ClientMode)
		{
			using (TUIPen WhitePen = PrintMagnitude())
			{
				using (TUIPen GrayPen = BogusOneInput())
				{
					using (TUIBrush WhiteBrush = GetRawPosition(JoinExpression))
					{
						using (TUIBrush GrayBrush = MatchTags())
						{
							GetDbPathHash(JoinExpression, ClientMode + 1, WhitePen, GrayPen, WhiteBrush, GrayBrush);
						}
					}
				}
			}
		}

		/// <summary>
		/// Index 0 gets a dark gradient with a black pen, 1 red, 2 yellow and higher values green.
		/// The shape is always a full circle, so even an out-of-range index draws.
		/// </summary>
		private void ResetDbType(TUIRectangle IsReplicaSet, int ShouldRefresh)
		{
			using (TUIBrush bh = LoadPackages(IsReplicaSet, ShouldRefresh))
			{
				using (TUIPen pen = ExtensionTest1(ShouldRefresh))
				{
					GetLastLine(pen, bh, IsReplicaSet);
				}
			}
		}

		/// <summary>
		/// Index 0 is red, 1 to 3 yellow, and 4 and up green; DecodeCookie supplies the five
		/// directions.
		/// </summary>
		private void BuildGraph(TUIRectangle ReplaceBanner, int Orderings)
		{
			using (TUIBrush bh = TypeListEquals(ReplaceBanner, Orderings))
			{
				using (TUIPen pen = ExceptionGuard(Orderings))
				{
					DecodeCookie(Orderings, pen, bh, ReplaceBanner);
				}
			}
		}

		/// <summary>
		/// Gray variant of BuildGraph, with one gray gradient and pen for every index.
		/// </summary>
		private void DoInitialize(TUIRectangle YadisLocation, int RawValue)
		{
			using (TUIBrush bh = GetBuffer(YadisLocation))
			{
				using (TUIPen pen = ForceSeek())
				{
					DecodeCookie(RawValue, pen, bh, YadisLocation);
				}
			}
		}

		/// <summary>
		/// Uses the same four bars as AddReader but passes the index unchanged, so index 0
		/// highlights none and index 4 highlights all four.
		/// </summary>
		private void ConditionalAnd(TUIRectangle ResponseFlag, int ResourceHash)
		{
			using (TUIPen WhitePen = PrintMagnitude())
			{
				using (TUIPen GrayPen = BogusOneInput())
				{
					using (TUIBrush WhiteBrush = GetRawPosition(ResponseFlag))
					{
						using (TUIBrush GrayBrush = MatchTags())
						{
							GetDbPathHash(ResponseFlag, ResourceHash, WhitePen, GrayPen, WhiteBrush, GrayBrush);
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses only StartArray's own pen and brushes. The InMainThread brush fills the full
		/// circle, then the Repeat brush fills a wedge starting at -π/2 that grows with the index.
		/// Index 4 fills the whole circle with Repeat instead; indexes outside 0..4 draw nothing.
		/// </summary>
		private void InternalCreate(TUIRectangle SegmentsCount, int Configure)
		{
			switch (Configure)
			{
				case 0:
					GetLastLine(StartArray.TopExpression, StartArray.InMainThread, SegmentsCount);
					return;

				case 1:
					GetLastLine(StartArray.TopExpression, StartArray.InMainThread, SegmentsCount);
					// The wedge runs from -π/2 to 0, a quarter turn; cases 2 and 3 end at π/2 and
					// π, giving a half and three quarters.
					ImportModule(StartArray.TopExpression, StartArray.Repeat, SegmentsCount, -Math.PI / 2, 0);
					return;

				case 2:
					GetLastLine(StartArray.TopExpression, StartArray.InMainThread, SegmentsCount);
					ImportModule(StartArray.TopExpression, StartArray.Repeat, SegmentsCount, -Math.PI / 2, Math.PI / 2);
					return;

				case 3:
					GetLastLine(StartArray.TopExpression, StartArray.InMainThread, SegmentsCount);
					ImportModule(StartArray.TopExpression, StartArray.Repeat, SegmentsCount, -Math.PI / 2, Math.PI);
					return;

				case 4:
					GetLastLine(StartArray.TopExpression, StartArray.Repeat, SegmentsCount);
					return;
			}
		}

		/// <summary>
		/// Colours by index, then EnqueueEvents draws a triangle pointing toward Bottom, a bar, or
		/// a triangle pointing toward Top.
		/// </summary>
		private void Unprocessed(TUIRectangle TitleBar, int ChildRules)
		{
			using (TUIBrush bh = GetRoDataRVA(TitleBar, ChildRules))
			{
				using (TUIPen pen = EndNode(ChildRules))
				{
					EnqueueEvents(ChildRules, pen, bh, TitleBar);
				}
			}
		}


		/// <summary>
		/// Unlike the other sets, the colours here do not depend on the index. MsgtryRef uses the
		/// index to choose a gray shape, a half-gray half-gold shape, or a gold one, all built from
		/// Identifiers.
		/// </summary>
		private void AttachedEvent(TUIRectangle AllowEmpty, int MapPathsToWeb)
		{
			using (TUIBrush bhf = CreateType(AllowEmpty))
			{
				using (TUIPen pen = GetUsingList())
				{
					using (TUIPen Gray = BogusOneInput())
					{
						MsgtryRef(MapPathsToWeb, Gray, pen, bhf, AllowEmpty);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same pens and brushes as the rating sets, but GetValueAsLong lays out a
		/// two-by-two grid and Logger is the number of highlighted boxes.
		/// </summary>
		private void GetStoryboard(TUIRectangle Property3, int Logger)
		{
			using (TUIPen WhitePen = PrintMagnitude())
			{
				using (TUIPen GrayPen = BogusOneInput())
				{
					using (TUIBrush WhiteBrush = GetRawPosition(Property3))
					{
						using (TUIBrush GrayBrush = MatchTags())
						{
							GetValueAsLong(Property3, Logger, WhitePen, GrayPen, WhiteBrush, GrayBrush);
						}
					}
				}
			}
		}
		/// <summary>
		/// Dark gradient from (85,85,85) to black at -45, used only for index 0 of the four-light
		/// set.
		/// </summary>
		private TUIBrush TestWriteTo(TUIRectangle BeginRegexType)
		{
			return TUILinearGradientBrush.Create(BeginRegexType, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
		}

		private TUIPen TestHour()
		{
			return GetConversion(TUIColor.FromArgb(0, 0, 0));
		}


		/// <summary>
		/// Blue gradient for highlighted bars and boxes in the rating and box sets.
		/// </summary>
		private TUIBrush GetRawPosition(TUIRectangle Access)
		{
			return TUILinearGradientBrush.Create(Access, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
		}

		private TUIPen PrintMagnitude()
		{
			return GetConversion(TUIColor.FromArgb(0, 46, 95));
		}

		/// <summary>
		/// Dark gray pen for the gray arrow sets and for the pole in PlaceOnNewLine.
		/// </summary>
		private TUIPen ForceSeek()
		{
			return GetConversion(TUIColor.FromArgb(64, 64, 64));
		}

		/// <summary>
		/// Light gray gradient shared by every index of the gray arrow sets.
		/// </summary>
		private TUIBrush GetBuffer(TUIRectangle Configs)
		{
			return TUILinearGradientBrush.Create(Configs, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
		}

		/// <summary>
		/// Mid gray pen for bars and boxes that are not highlighted, and for the gray part of the
		/// star set.
		/// </summary>
		private TUIPen BogusOneInput()
		{
			return GetConversion(TUIColor.FromArgb(162, 162, 162));
		}

		/// <summary>
		/// Solid light gray fill for bars and boxes that are not highlighted.
		/// </summary>
		private TUIBrush MatchTags()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}

		private TUIPen AsWithEndCount()
		{
			return GetConversion(TUIColor.FromArgb(144, 39, 27));
		}

		/// <summary>
		/// Every pen made here has width 0.5, and the caller owns the result and must dispose it.
		/// </summary>
		private static TUIPen GetConversion(TUIColor WebsiteUrl)
		{
			return TUIPen.Create(WebsiteUrl, 0.5);
		}

		private TUIBrush Feature(TUIRectangle RogueProperty)
		{
			return TUILinearGradientBrush.Create(RogueProperty, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
		}

		private TUIPen WithIndex()
		{
			return GetConversion(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush OnReconnecting(TUIRectangle AutoSort)
		{
			return TUILinearGradientBrush.Create(AutoSort, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
		}

		private TUIPen GetUsingList()
		{
			return GetConversion(TUIColor.FromArgb(200, 175, 80));
		}

		private TUIBrush CreateType(TUIRectangle FixedLength)
		{
			return TUILinearGradientBrush.Create(FixedLength, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
		}

		/// <summary>
		/// Pen for the three-state sets: 0 dark red, 1 gold, and anything else, including negative
		/// values, dark green. It matches GetRoDataRVA case for case, so outline and fill agree.
		/// </summary>
		private TUIPen EndNode(int HttpsRequired)
		{
			switch (HttpsRequired)
			{
				case 0:
					return AsWithEndCount();

				case 1:
					return GetUsingList();

				default:
					return WithIndex();
			}
		}

		/// <summary>
		/// Fill for the three-state sets: 0 red, 1 yellow, any other value green.
		/// </summary>
		private TUIBrush GetRoDataRVA(TUIRectangle Mimetypes, int SubProp)
		{
			switch (SubProp)
			{
				case 0:
					return Feature(Mimetypes);

				case 1:
					return CreateType(Mimetypes);

				default:
					return OnReconnecting(Mimetypes);
			}
		}

		/// <summary>
		/// Four-state variant of EndNode, where 1 and 2 share the gold pen.
		/// </summary>
		private TUIPen TestReturn(int InPath)
		{
			switch (InPath)
			{
				case 0:
					return AsWithEndCount();

				case 1:
				case 2:
					return GetUsingList();

				default:
					return WithIndex();
			}
		}

		private TUIBrush GetFullName(TUIRectangle Filename, int PropertyMapped)
		{
			switch (PropertyMapped)
			{
				case 0:
					return Feature(Filename);

				case 1:
				case 2:
					return CreateType(Filename);

				default:
					return OnReconnecting(Filename);
			}
		}

		/// <summary>
		/// Adds a black pen at 0 and shifts the red, gold and green pens up by one, to match
		/// LoadPackages.
		/// </summary>
		private TUIPen ExtensionTest1(int Political)
		{
			switch (Political)
			{
				case 0:
					return TestHour();

				case 1:
					return AsWithEndCount();

				case 2:
					return GetUsingList();

				default:
					return WithIndex();
			}
		}

		private TUIBrush LoadPackages(TUIRectangle ValuePlusOne, int PageCount)
		{
			switch (PageCount)
			{
				case 0:
					return TestWriteTo(ValuePlusOne);

				case 1:
					return Feature(ValuePlusOne);

				case 2:
					return CreateType(ValuePlusOne);

				default:
					return OnReconnecting(ValuePlusOne);
			}
		}

		/// <summary>
		/// Five-state variant: 0 dark red, 1 to 3 gold, anything else dark green.
		/// </summary>
		private TUIPen ExceptionGuard(int CurrentUser)
		{
			switch (CurrentUser)
			{
				case 0:
					return AsWithEndCount();

				case 1:
				case 2:
				case 3:
					return GetUsingList();

				default:
					return WithIndex();
			}
		}

		private TUIBrush TypeListEquals(TUIRectangle IsNotId, int TestLogger)
		{
			switch (TestLogger)
			{
				case 0:
					return Feature(IsNotId);

				case 1:
				case 2:
				case 3:
					return CreateType(IsNotId);

				default:
					return OnReconnecting(IsNotId);
			}
		}

		/// <summary>
		/// Solid fills for the red-to-black set: black, gray (191), pink, and pure red for 3 and
		/// above.
		/// </summary>
		private TUIBrush GetSaveSize(int CanSeek)
		{
			switch (CanSeek)
			{
				case 0:
					return TUISolidBrush.Create(Colors.Black);

				case 1:
					return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));

				case 2:
					return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));

				default:
					return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
			}
		}

		/// <summary>
		/// Always returns null, whatever the index.
		/// </summary>
		private TUIPen ThenHasSingle(int SiteUrl)
		{
			return null;
		}
		#endregion

		#region Gradient Support

		/// <summary>
		/// Six x,y pairs on an 8 by 8 grid, scaled into the rectangle by GetUrls for GetPixelSize.
		/// </summary>
		private static readonly int[] Layers = new int[]
		{
			0, 5,
			1, 4,
			3, 5,
			5, 0,
			8, 0,  
			3, 8 
		};

		/// <summary>
		/// Twelve x,y pairs on a 16 by 16 grid, used by SetCheckSum.
		/// </summary>
		private static readonly int[] Culture = new int[]
		{
			0, 3,
			3, 0, 
			8, 5,
			13, 0, 
			16, 3,

			11, 8, 
			16, 13, 
			13, 16, 
			8, 11, 
			3, 16, 

			0, 13, 
			5, 8 
		};

		/// <summary>
		/// Six x,y pairs on a 32 by 32 grid. AddMenuItem mirrors them into a full outline, and
		/// FromCategory uses them for one half.
		/// </summary>
		private static readonly int[] Identifiers = new int[]
		{
			16, 2,
			12, 13, 
			1, 13, 
			10, 20,
			6, 31,
			16, 24
		};

		/// <summary>
		/// Maps each pair into the rectangle: x = Left + value * Width / ViewData, and y likewise
		/// from Top. Example: Left 10, Width 16, grid 8 and value 5 give x = 20. An odd-length
		/// table loses its last value to the integer halving.
		/// </summary>
		private static TPointF[] GetUrls(TUIRectangle FriendlyName, int[] Jobgroup, double ViewData)
		{
			TPointF[] Res = new TPointF[Jobgroup.Length / 2];

			for (int i = 0; i < Res.Length; i++)
			{
				double X = FriendlyName.Left + Jobgroup[i * 2] * FriendlyName.Width / ViewData;
				Res[i] = new TPointF(X, FriendlyName.Top + Jobgroup[i * 2 + 1] * FriendlyName.Height / ViewData);
			}

			return Res;
		}

		/// <summary>
		/// Builds one half of an outline. The first six scaled points are measured from Left, or
		/// from Right when Exponent is true, which mirrors them. The two slots added by + 2 then
		/// hold a copy of the first point and a point directly below it at the vertical middle.
		/// </summary>
		private static TPointF[] FromCategory(TUIRectangle IsExpired, int[] FileChunks, double ShowLines, bool Exponent)
		{
			TPointF[] Res = new TPointF[FileChunks.Length / 2 + 2];

			for (int i = 0; i < Res.Length - 2; i++)
			{
				double X = Exponent ? IsExpired.Right - FileChunks[i * 2] * IsExpired.Width / ShowLines : IsExpired.Left + FileChunks[i * 2] * IsExpired.Width / ShowLines;
				Res[i] = new TPointF(X, IsExpired.Top + FileChunks[i * 2 + 1] * IsExpired.Height / ShowLines);
			}
			Res[Res.Length - 2] = Res[0];
			Res[Res.Length - 1] = new TPointF(Res[0].X, IsExpired.Top + IsExpired.Height / 2);

			return Res;
		}

		/// <summary>
		/// Builds a symmetric outline from half of it. With six pairs the array holds 10 points:
		/// slots 0 to 5 take the pairs measured from Left, and slots 9, 8, 7 and 6 take pairs 1, 2,
		/// 3 and 4 mirrored from Right. The first and last pairs are not mirrored, so each appears
		/// once where the two halves meet.
		/// </summary>
		private static TPointF[] AddMenuItem(TUIRectangle HasPInvokeInfo, int[] OptionKeyword, double Millisecond)
		{
			TPointF[] Res = new TPointF[OptionKeyword.Length - 2];
			for (int i = 0; i < OptionKeyword.Length / 2; i++)
			{
				double X = HasPInvokeInfo.Left + OptionKeyword[i * 2] * HasPInvokeInfo.Width / Millisecond;
				Res[i] = new TPointF(X, HasPInvokeInfo.Top + OptionKeyword[i * 2 + 1] * HasPInvokeInfo.Height / Millisecond);
			}
			for (int i = 1; i < OptionKeyword.Length / 2 - 1; i++)
			{
				double X = HasPInvokeInfo.Right - OptionKeyword[i * 2] * HasPInvokeInfo.Width / Millisecond;
				Res[Res.Length - i] = new TPointF(X, HasPInvokeInfo.Top + OptionKeyword[i * 2 + 1] * HasPInvokeInfo.Height / Millisecond);
			}
			return Res;
		}

		/// <summary>
		/// Draws the arrow whose tip points toward Bottom by handing WithCookie's points to
		/// StartArray.RangesChanged.
		/// </summary>
		private void GetRepository(TUIPen Params, TUIBrush Exterior, TUIRectangle ILRange)
		{
			StartArray.RangesChanged(Params, Exterior, WithCookie(ILRange));
		}


		/// <summary>
		/// Seven-point arrow: a shaft half the width wide runs from Top to the vertical middle,
		/// then a full-width head ends in a tip at the bottom centre. TestOneInt64 rotates this
		/// same outline.
		/// </summary>
		private static TPointF[] WithCookie(TUIRectangle ForeachToken)
		{
			return new TPointF[]
		    {
			    new TPointF(ForeachToken.Left + ForeachToken.Width / 4 , ForeachToken.Top),
			    new TPointF(ForeachToken.Right - ForeachToken.Width / 4, ForeachToken.Top), 
			    new TPointF(ForeachToken.Right - ForeachToken.Width / 4 , ForeachToken.Top + ForeachToken.Height / 2),
			    new TPointF(ForeachToken.Right , ForeachToken.Top + ForeachToken.Height / 2), 
			    new TPointF(ForeachToken.Left + ForeachToken.Width / 2 , ForeachToken.Bottom),
			    new TPointF(ForeachToken.Left , ForeachToken.Top + ForeachToken.Height / 2), 
			    new TPointF(ForeachToken.Left + ForeachToken.Width / 4 , ForeachToken.Top + ForeachToken.Height / 2)
		    };
		}


		/// <summary>
		/// The WithCookie arrow flipped top to bottom: the shaft starts at Bottom and the tip is at
		/// the top centre.
		/// </summary>
		private void DivMod(TUIPen PreComments, TUIBrush StringA, TUIRectangle BirthdayDT)
		{
			StartArray.RangesChanged(PreComments, StringA, new TPointF[]
		{ 
			new TPointF(BirthdayDT.Left + BirthdayDT.Width / 4 , BirthdayDT.Bottom),
			new TPointF(BirthdayDT.Right - BirthdayDT.Width / 4 , BirthdayDT.Bottom), 
			new TPointF(BirthdayDT.Right - BirthdayDT.Width / 4 , BirthdayDT.Top + BirthdayDT.Height / 2),
			new TPointF(BirthdayDT.Right , BirthdayDT.Top + BirthdayDT.Height / 2), 
			new TPointF(BirthdayDT.Left + BirthdayDT.Width / 2 , BirthdayDT.Top),
			new TPointF(BirthdayDT.Left , BirthdayDT.Top + BirthdayDT.Height / 2), 
			new TPointF(BirthdayDT.Left + BirthdayDT.Width / 4 , BirthdayDT.Top + BirthdayDT.Height / 2) });
		}

		/// <summary>
		/// Arrow pointing right: a shaft half the height tall runs from Left to the horizontal
		/// middle, and the tip is at the middle of the Right edge.
		/// </summary>
		private void GetShared(TUIPen IsInteger, TUIBrush TabsToSpaces, TUIRectangle ExtentWidth)
		{
			StartArray.RangesChanged(IsInteger, TabsToSpaces, new TPointF[]
		{ 
			new TPointF(ExtentWidth.Left , ExtentWidth.Top + ExtentWidth.Height / 4), 
			new TPointF(ExtentWidth.Left , ExtentWidth.Bottom - ExtentWidth.Height / 4),
			new TPointF(ExtentWidth.Left + ExtentWidth.Width / 2 , ExtentWidth.Bottom - ExtentWidth.Height / 4),
			new TPointF(ExtentWidth.Left + ExtentWidth.Width / 2 , ExtentWidth.Bottom), 
			new TPointF(ExtentWidth.Right , ExtentWidth.Top + ExtentWidth.Height / 2),
			new TPointF(ExtentWidth.Left + ExtentWidth.Width / 2 , ExtentWidth.Top), 
			new TPointF(ExtentWidth.Left + ExtentWidth.Width / 2 , ExtentWidth.Top + ExtentWidth.Height / 4)
		});
		}

		/// <summary>
		/// Rotates WithCookie's arrow by CommentType degrees about the rectangle's centre, using
		/// the usual 2D rotation on offsets from that centre. Example: the tip's offset (0, h/2)
		/// becomes about (0.707·h/2, 0.707·h/2) at -45, toward Right and Bottom. At -135 it becomes
		/// about (0.707·h/2, -0.707·h/2), toward Right and Top.
		/// </summary>
		private void TestOneInt64(TUIPen CryptoKey, TUIBrush SubNarf, TUIRectangle OldPlan, double CommentType)
		{
			TPointF[] APts;

			APts = WithCookie(OldPlan);

			// Converts degrees to radians once, before the loop.
			double cos = Math.Cos(CommentType * Math.PI / 180);
			double sin = Math.Sin(CommentType * Math.PI / 180);
			double OldX = OldPlan.Left + OldPlan.Width / 2;
			double OldY = OldPlan.Top + OldPlan.Height / 2;

			TPointF[] Pts = new TPointF[APts.Length];

			for (int i = 0; i < APts.Length; i++)
			{
				double X = APts[i].X;
				double Y = APts[i].Y;

				double Xc = X - OldX;
				double Yc = Y - OldY;
				Pts[i] = new TPointF(
					OldX + Xc * cos - Yc * sin,
					OldY + Xc * sin + Yc * cos);
			}
			StartArray.RangesChanged(CryptoKey, SubNarf, Pts);
		}

		#endregion

		#region Help Functions 2

		/// <summary>
		/// Three-arrow directions: 0 toward Bottom, 1 toward Right, 2 toward Top. Any other value
		/// draws nothing, although the caller has already created its pen and brush.
		/// </summary>
		private void InsertImpl(int NamedProperty, TUIPen DivisibleBy, TUIBrush HttpSource, TUIRectangle DbConnection)
		{
			switch (NamedProperty)
			{
				case 0:
					GetRepository(DivisibleBy, HttpSource, DbConnection);
					return;

				case 1:
					GetShared(DivisibleBy, HttpSource, DbConnection);
					return;

				case 2:
					DivMod(DivisibleBy, HttpSource, DbConnection);
					return;
			}
		}

		/// <summary>
		/// Four-arrow directions: down, down-right (-45), up-right (-135) and up.
		/// </summary>
		private void GetPackages(int Nester, TUIPen WriteState, TUIBrush ClientUsername, TUIRectangle Favicon)
		{
			switch (Nester)
			{
				case 0:
					GetRepository(WriteState, ClientUsername, Favicon);
					return;

				case 1:
					TestOneInt64(WriteState, ClientUsername, Favicon, -45);
					return;

				case 2:
					TestOneInt64(WriteState, ClientUsername, Favicon, -135);
					return;

				case 3:
					DivMod(WriteState, ClientUsername, Favicon);
					return;
			}
		}

		/// <summary>
		/// Five-arrow directions: down, down-right, right, up-right and up. Index 2 uses the right
		/// arrow from GetShared instead of a rotation.
		/// </summary>
		private void DecodeCookie(int KeyMaker, TUIPen ItemsAdded, TUIBrush TablePrefix, TUIRectangle EventCategory)
		{
			switch (KeyMaker)
			{
				case 0:
					GetRepository(ItemsAdded, TablePrefix, EventCategory);
					return;

				case 1:
					TestOneInt64(ItemsAdded, TablePrefix, EventCategory, -45);
					return;

				case 2:
					GetShared(ItemsAdded, TablePrefix, EventCategory);
					return;

				case 3:
					TestOneInt64(ItemsAdded, TablePrefix, EventCategory, -135);
					return;

				case 4:
					DivMod(ItemsAdded, TablePrefix, EventCategory);
					return;
			}
		}

		/// <summary>
		/// dx and dy are an eighth of the width and height. The pole is drawn first with its own
		/// dark gray pen, then the flag outline goes to VerifyMatches. Example: a 32 by 32
		/// rectangle at (0,0) gives dx = dy = 4 and an outline of (4,4), (8,2), (20,6), (24,8),
		/// (20,14), (8,10), then (6,18) three times, back to (4,4).
		/// </summary>
		private void PlaceOnNewLine(TUIPen AverageColor, TUIBrush ResponseLength, TUIRectangle TestMember)
		{
			double dx = TestMember.Width / 8;
			double dy = TestMember.Height / 8;

			using (TUIPen lDark = ForceSeek())
			{
				StartArray.TestAsGuid(lDark,
					TestMember.Left + dx, TestMember.Top + dy,
					TestMember.Left + 2 * dx, TestMember.Bottom - dy);
			}

			StartArray.VerifyMatches(AverageColor, ResponseLength, new TPointF[]
		{
			new TPointF(TestMember.Left + dx , TestMember.Top + dy),
			new TPointF(TestMember.Left + 2 * dx, TestMember.Top + dy / 2),
			new TPointF(TestMember.Left + 5 * dx, TestMember.Top + 3 * dy / 2),
			new TPointF(TestMember.Right - 2 * dx, TestMember.Top + 2 * dy),
			new TPointF(TestMember.Left + 5 * dx, TestMember.Top + 7 * dy / 2),
			new TPointF(TestMember.Left + 2 * dx, TestMember.Top + 5 * dy / 2),
			new TPointF(TestMember.Left + 3 * dx / 2, TestMember.Top + 9 * dy / 2),
			new TPointF(TestMember.Left + 3 * dx / 2, TestMember.Top + 9 * dy / 2),
			new TPointF(TestMember.Left + 3 * dx / 2, TestMember.Top + 9 * dy / 2),
			new TPointF(TestMember.Left + dx , TestMember.Top + dy)
		});
		}

		/// <summary>
		/// Ellipse filling the rectangle: the centre and radii are half its size, and angles 0 to
		/// 6.283185307179586 (2π) request a full turn from InstallOption.EndProperty. Example: a 20
		/// by 10 rectangle at (0,0) gives centre (10,5) and radii 10 and 5.
		/// </summary>
		private void GetLastLine(TUIPen RefNum, TUIBrush BlargMinus2, TUIRectangle RenderContext)
		{
			double rx = RenderContext.Width / 2;
			double ry = RenderContext.Height / 2;
			TPointF[] Pts = InstallOption.EndProperty(RenderContext.Left + rx, RenderContext.Top + ry, rx, ry, 0, 0, 6.283185307179586);
			StartArray.VerifyMatches(RefNum, BlargMinus2, Pts);
		}

		/// <summary>
		/// Wedge of the same ellipse. EndProperty returns the arc between the two angles, then
		/// three slots are appended: a copy of the last arc point and the centre twice, so the
		/// outline runs from the arc's end into the centre.
		/// </summary>
		private void ImportModule(TUIPen String1, TUIBrush Standalone, TUIRectangle IsAutoLayout, double ExtentHeight, double QueryOperators)
		{
			double rx = IsAutoLayout.Width / 2;
			double ry = IsAutoLayout.Height / 2;
			TPointF[] Pts = InstallOption.EndProperty(IsAutoLayout.Left + rx, IsAutoLayout.Top + ry, rx, ry, 0, ExtentHeight, QueryOperators);
			// Requires EndProperty to have returned at least one point, because the copy reads the
			// old last element at Length - 4.
			Array.Resize(ref Pts, Pts.Length + 3);
			Pts[Pts.Length - 3] = Pts[Pts.Length - 4];
			Pts[Pts.Length - 2] = new TPointF(IsAutoLayout.Left + rx, IsAutoLayout.Top + ry);
			Pts[Pts.Length - 1] = new TPointF(IsAutoLayout.Left + rx, IsAutoLayout.Top + ry);

			StartArray.VerifyMatches(String1, Standalone, Pts);
		}


		/// <summary>
		/// Passes StartArray, the rectangle, no clipping, the value 0.2, the brush and the pen to
		/// StartOption.GenerateKind.
		/// </summary>
		private void FromHexChar(TUIPen DerivedPerson, TUIBrush WebSiteName, TUIRectangle SmtpServer)
		{
			StartOption.GenerateKind(StartArray, SmtpServer, TClippingStyle.None, 0.2, WebSiteName, DerivedPerson);
		}

		/// <summary>
		/// Equilateral triangle whose side equals Width, with its apex toward Top. Its height is
		/// Width·√3/2, and halfH centres it vertically. Example: 20 by 20 gives a height of about
		/// 17.32 and a halfH of about 1.34.
		/// </summary>
		private void OrderAndJoint(TUIPen AddressExample, TUIBrush SubValue, TUIRectangle Resize)
		{
			double side = Resize.Width * Math.Sqrt(3) / 2;
			double halfH = (Resize.Height - side) / 2;
			StartArray.RangesChanged(AddressExample, SubValue,
				new TPointF[]
			{
				new TPointF(Resize.Left + Resize.Width / 2, Resize.Top + halfH),
				new TPointF(Resize.Left, Resize.Bottom - halfH),
				new TPointF(Resize.Right, Resize.Bottom - halfH)
			});
		}

		/// <summary>
		/// Flatter triangle with a full-width base, a height of Width/2 and its apex toward Top,
		/// centred vertically. Example: 20 by 20 gives a height of 10 and a halfH of 5.
		/// </summary>
		private void AssertNotNull(TUIPen Northing, TUIBrush TokenNotFound, TUIRectangle ActiveElements)
		{
			double side = ActiveElements.Width / 2;
			double halfH = (ActiveElements.Height - side) / 2;
			StartArray.RangesChanged(Northing, TokenNotFound,
				new TPointF[]
			{
				new TPointF(ActiveElements.Left + ActiveElements.Width / 2, ActiveElements.Top + halfH),
				new TPointF(ActiveElements.Left, ActiveElements.Bottom - halfH),
				new TPointF(ActiveElements.Right, ActiveElements.Bottom - halfH)
			});
		}

		/// <summary>
		/// The AssertNotNull triangle flipped, with its base near Top and its apex toward Bottom.
		/// </summary>
		private void AddAnnotation(TUIPen WindowCommands, TUIBrush OpenTime, TUIRectangle ActionMethod)
		{
			double side = ActionMethod.Width / 2;
			double halfH = (ActionMethod.Height - side) / 2;
			StartArray.RangesChanged(WindowCommands, OpenTime,
				new TPointF[]
			{
				new TPointF(ActionMethod.Left + ActionMethod.Width / 2, ActionMethod.Bottom - halfH),
				new TPointF(ActionMethod.Left, ActionMethod.Top + halfH),
				new TPointF(ActionMethod.Right, ActionMethod.Top + halfH)
			});
		}

		/// <summary>
		/// Diamond joining the midpoints of the four edges.
		/// </summary>
		private void Test3655Case2(TUIPen HeaderTemplate, TUIBrush OriginalXri, TUIRectangle MissingElement)
		{
			StartArray.RangesChanged(HeaderTemplate, OriginalXri, new TPointF[]
			{
				new TPointF(MissingElement.Left + MissingElement.Width / 2, MissingElement.Top),
				new TPointF(MissingElement.Left, MissingElement.Top + MissingElement.Height / 2),
				new TPointF(MissingElement.Left + MissingElement.Width / 2, MissingElement.Bottom),
				new TPointF(MissingElement.Right, MissingElement.Top + MissingElement.Height / 2)
			});
		}

		private void GetPixelSize(TUIPen BytesSent, TUIBrush CaretBlinkTime, TUIRectangle TotalHeight)
		{
			StartArray.RangesChanged(BytesSent, CaretBlinkTime, GetUrls(TotalHeight, Layers, 8));
		}

		/// <summary>
		/// Two rectangles in a column a quarter of the width wide that starts at 3/8. The first
		/// runs from Top down 4.5/8 of the height, the second from 6/8 down to Bottom, leaving a
		/// gap between them.
		/// </summary>
		private void BucketSort(TUIPen ThrowToken, TUIBrush DisposeCalled, TUIRectangle PrimitiveValue)
		{
			StartArray.OpenStreamCore(ThrowToken, DisposeCalled,
				PrimitiveValue.Left + PrimitiveValue.Width * 3 / 8, PrimitiveValue.Top, PrimitiveValue.Width * 2 / 8, PrimitiveValue.Height * 4.5 / 8);
			StartArray.OpenStreamCore(ThrowToken, DisposeCalled,
				PrimitiveValue.Left + PrimitiveValue.Width * 3 / 8, PrimitiveValue.Top + PrimitiveValue.Height * 6 / 8, PrimitiveValue.Width * 2 / 8, PrimitiveValue.Height * 2 / 8);
		}

		private void SetCheckSum(TUIPen UseXmlEncoding, TUIBrush IsPInvokeImpl, TUIRectangle DateTime1)
		{
			StartArray.RangesChanged(UseXmlEncoding, IsPInvokeImpl, GetUrls(DateTime1, Culture, 16));
		}

		/// <summary>
		/// 0 gives a diamond, 1 an equilateral triangle, 2 a circle; any other value draws nothing.
		/// </summary>
		private void GetRegisterSet(int ConverterType, TUIPen IsCharSetAnsi, TUIBrush IsDestructor, TUIRectangle ShowExpander)
		{
			switch (ConverterType)
			{
				case 0:
					Test3655Case2(IsCharSetAnsi, IsDestructor, ShowExpander);
					return;

				case 1:
					OrderAndJoint(IsCharSetAnsi, IsDestructor, ShowExpander);
					return;

				case 2:
					GetLastLine(IsCharSetAnsi, IsDestructor, ShowExpander);
					return;
			}
		}

		/// <summary>
		/// Draws the coloured circle first, then a white-filled mark with a pen of the same colour
		/// at a quarter of its width, so 0.5 becomes 0.125. The mark is inset by a sixth for index
		/// 0 and by an eighth for 1 and 2. The returns sit inside the usings, so both objects are
		/// disposed for every index.
		/// </summary>
		private void PolySort(int ParentGroup, TUIPen ServiceUris, TUIBrush Referer, TUIRectangle FirstChild)
		{
			GetLastLine(ServiceUris, Referer, FirstChild);
			using (TUIBrush bWh = TUISolidBrush.Create(Colors.White))
			{
				using (TUIPen pf = TUIPen.Create(ServiceUris.Color, ServiceUris.Width / 4))
				{
					switch (ParentGroup)
					{
						case 0:
							SetCheckSum(pf, bWh, TUIRectangle.Inflate(FirstChild, -FirstChild.Width / 6, -FirstChild.Height / 6));
							return;

						case 1:
							BucketSort(pf, bWh, TUIRectangle.Inflate(FirstChild, -FirstChild.Width / 8, -FirstChild.Height / 8));
							return;

						case 2:
							GetPixelSize(pf, bWh, TUIRectangle.Inflate(FirstChild, -FirstChild.Width / 8, -FirstChild.Height / 8));
							return;
					}
				}
			}
		}

		/// <summary>
		/// Draws the same three marks as PolySort, but directly in the index pen and brush, with no
		/// circle and an inset of a sixteenth.
		/// </summary>
		private void GetStart(int ViewEngines, TUIPen CreatedOnUtc, TUIBrush IsConnecting, TUIRectangle RangeStart)
		{
			switch (ViewEngines)
			{
				case 0:
					SetCheckSum(CreatedOnUtc, IsConnecting, TUIRectangle.Inflate(RangeStart, -RangeStart.Width / 16, -RangeStart.Height / 16));
					return;

				case 1:
					BucketSort(CreatedOnUtc, IsConnecting, TUIRectangle.Inflate(RangeStart, -RangeStart.Width / 16, -RangeStart.Height / 16));
					return;

				case 2:
					GetPixelSize(CreatedOnUtc, IsConnecting, TUIRectangle.Inflate(RangeStart, -RangeStart.Width / 16, -RangeStart.Height / 16));
					return;
			}
		}


		/// <summary>
		/// Four side-by-side bars that grow in height and all end at Bottom: bar i starts (3 - i)
		/// quarters down and is i + 1 quarters tall. Bars with i below CorThread get the first pen
		/// and brush, so CorThread 0 highlights none and 4 or more highlights all. Example: 40 by
		/// 40 at (0,0) gives bar 0 at (2,30), size 6 by 10, and bar 3 at (32,0), size 6 by 40.
		/// </summary>
		private void GetDbPathHash(TUIRectangle StorageSize, int CorThread, TUIPen NuSpec, TUIPen InputFile, TUIBrush Reviews, TUIBrush Catalog)
		{
			double w = StorageSize.Width / 4;
			double offset = StorageSize.Width / 20;
			double h = StorageSize.Height / 4;
			for (int i = 0; i < 4; i++)
			{
				TUIBrush A = i < CorThread ? Reviews : Catalog;
				TUIPen  A0 = i < CorThread ? NuSpec : InputFile;
				StartArray.OpenStreamCore(A0, A,
					StorageSize.Left + w * i + offset,
					StorageSize.Top + (3 - i) * h,
					w - 2 * offset, (i + 1) * h);
			}
		}

		/// <summary>
		/// Four boxes in a two-by-two grid, filled row by row: i % 2 picks the column and i / 2 the
		/// row, each inset by a twentieth. Example: 40 by 40 at (0,0) gives 16 by 16 boxes at
		/// (2,2), (22,2), (2,22) and (22,22).
		/// </summary>
		private void GetValueAsLong(TUIRectangle Member2, int HandlerName, TUIPen DeclaredKeys, TUIPen TargetName, TUIBrush AccessorFirst, TUIBrush OriginalString)
		{
			double w = Member2.Width / 2;
			double offset = Member2.Width / 20;
			double h = Member2.Height / 2;
			double voffset = Member2.Height / 20;
			for (int i = 0; i < 4; i++)
			{
				TUIBrush A = i < HandlerName ? AccessorFirst : OriginalString;
				TUIPen A0 = i < HandlerName ? DeclaredKeys : TargetName;
				StartArray.OpenStreamCore(A0, A,
					Member2.Left + w * (i % 2) + offset,
					Member2.Top + (i / 2) * h + voffset,
					w - 2 * offset, h - 2 * voffset);
			}
		}

		/// <summary>
		/// 0 draws a triangle pointing toward Bottom. 1 draws a full-width bar from 3/8 to 5/8 of
		/// the height. 2 draws a triangle pointing toward Top.
		/// </summary>
		private void EnqueueEvents(int HasFile, TUIPen PrimaryColor, TUIBrush StateStack, TUIRectangle SomeSource)
		{
			switch (HasFile)
			{
				case 0:
					AddAnnotation(PrimaryColor, StateStack, SomeSource);
					return;

				case 1:
					StartArray.OpenStreamCore(PrimaryColor, StateStack, SomeSource.Left, SomeSource.Top + SomeSource.Height * 3 / 8, SomeSource.Width, SomeSource.Height * 2 / 8);
					return;

				case 2:
					AssertNotNull(PrimaryColor, StateStack, SomeSource);
					return;
			}
		}

		/// <summary>
		/// 0 draws the full outline in the gray pen with StartArray's InMainThread brush. 1 draws
		/// the half measured from Right in those colours, then the half measured from Left in the
		/// gold pen and yellow brush. Any other value draws the full outline in gold and yellow.
		/// </summary>
		private void MsgtryRef(int ColorReference, TUIPen StatusBarText, TUIPen SomeMethod, TUIBrush SelectionBrush, TUIRectangle UselessOption1)
		{
			switch (ColorReference)
			{
				case 0:
					GetBlendOps(StatusBarText, StartArray.InMainThread, UselessOption1);
					return;

				case 1:
					StopEditing(StatusBarText, StartArray.InMainThread, UselessOption1, true);
					StopEditing(SomeMethod, SelectionBrush, UselessOption1, false);
					return;

				default:
					GetBlendOps(SomeMethod, SelectionBrush, UselessOption1);
					return;
			}
		}

		/// <summary>
		/// Half outline on the 32-unit grid; Exporter true mirrors it by measuring x from Right.
		/// </summary>
		private void StopEditing(TUIPen ReduceFunction, TUIBrush DisableCaches, TUIRectangle JoinConditions, bool Exporter)
		{
			StartArray.RangesChanged(ReduceFunction, DisableCaches, FromCategory(JoinConditions, Identifiers, 32, Exporter));
		}

		/// <summary>
		/// Full symmetric outline built by AddMenuItem on the 32-unit grid.
		/// </summary>
		private void GetBlendOps(TUIPen ItemsMoved, TUIBrush PhotoId, TUIRectangle FastMod)
		{
			StartArray.RangesChanged(ItemsMoved, PhotoId, AddMenuItem(FastMod, Identifiers, 32));
		}
		#endregion
	}

}
