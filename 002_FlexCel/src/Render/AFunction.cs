/*
 * Draws the icons of conditional-format icon sets into a rectangle through the SourceWithList
 * target held in StateFocused. PostMetadata picks a per-set method from the TCondFmtIconSet value.
 * That method creates a fill brush and a border pen from the icon index and keeps them alive in
 * using blocks. It then passes them to a shape dispatcher that switches on the same index. The
 * shape helpers turn the rectangle into point lists, either written out inline or scaled from the
 * static integer grids, and hand them to StateFocused's drawing calls. Pens and brushes read from
 * StateFocused's own members are used as they are and are never created or disposed here.
 */
#pragma warning disable 1591

using System;
using FlexCel.Core;

namespace FlexCel.Render
{
#region AFunction data

/// <summary>
/// This class draws the icons of conditional formatting icon sets.
/// </summary>
internal class AFunction
	{

		//Icon Sets...
		private static readonly int[] DataContext = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };

		/// <summary>
		/// A flat list of x,y pairs on a 16-unit grid. IsInteger passes it to CreateEventA with
		/// divisor 16, so its 24 values become 12 points. DataContext above is read the same way by
		/// LoadSettings on an 8-unit grid, and its 12 values give 6 points.
		/// </summary>
		private static readonly int[] JoinOuter = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
		/// <summary>
		/// Twelve values forming six x,y pairs on a 32-unit grid, shared by both star builders.
		/// TestFunctions mirrors the inner pairs to make a full outline, and VariadicArgs2 turns
		/// the pairs into one closed side.
		/// </summary>
		private static readonly int[] ComparisonFunc = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };

		/// <summary>
		/// The drawing target for every shape, assigned once by the constructor. It is also the
		/// source of the shared MenuBar pen and the IsWrapper and IsSorted brushes, which are used
		/// here without a using block.
		/// </summary>
		private readonly SourceWithList StateFocused;

		public AFunction( SourceWithList IsBusy)
		{
			StateFocused=IsBusy;
		}

		/// <summary>
		/// PolygonCount is the icon's index within its set and flows unchanged into the per-set
		/// method, which uses it to pick both colors and shape. Set kinds not listed in this switch
		/// draw nothing.
		/// </summary>
		public void PostMetadata(TUIRectangle IsRegex, TCondFmtIconSet KeyCategoryCache, int PolygonCount)
		{
			switch(KeyCategoryCache)
			{
				case TCondFmtIconSet.Set3Arrows:
					GetTitle(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set3ArrowsGray:
					AdjustUrlPath(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set3Flags:
					TestFetchDBRef(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set3TrafficLights1:
					NewString(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set3TrafficLights2:
					OnErrorMethod(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set3Signs:
					TestClear(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set3Symbols:
					CompleteChunk(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set3Symbols2:
					MinusKey1(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set4Arrows:
					MakeConstant(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set4ArrowsGray:
					GetTcpStats(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set4RedToBlack:
					HasChanges(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set4Rating:
					AtomDigits(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set4TrafficLights:
					ReadSections(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set5Arrows:
					OnFrameEnter(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set5ArrowsGray:
					TestManyPoints(IsRegex,PolygonCount);
					break;
				case TCondFmtIconSet.Set5Rating:
					EmitOperator(IsRegex,PolygonCount);
					break;
				case TCondFmtIconSet.Set5Quarters:
					BindTake(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set3Triangles:
					OnClear(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set3Stars:
					AnchorPoint2(IsRegex, PolygonCount);
					break;
				case TCondFmtIconSet.Set5Boxes:
					Select(IsRegex, PolygonCount);
					break;
			}
		}

		/// <summary>
		/// SetVerbose and ReadTypes choose the brush and pen from the index, and SetShowCmd chooses
		/// the direction. Indexes 0, 1 and 2 therefore pair the first, second and default color
		/// with a down, right and up outline. Both objects are disposed only after SetShowCmd
		/// returns.
		/// </summary>
		private void GetTitle(TUIRectangle AppPoolType, int TopologicalType)
		{

			using (TUIBrush FillBrush = SetVerbose(AppPoolType, TopologicalType))
			using (TUIPen BorderPen = ReadTypes(TopologicalType))
				SetShowCmd(TopologicalType, BorderPen, FillBrush, AppPoolType);
		}


		/// <summary>
		/// The same brush and pen serve every index, so only the shape chosen by SetShowCmd changes
		/// with SurfaceType.
		/// </summary>
		private void AdjustUrlPath(TUIRectangle CosmosRoot, int SurfaceType)
		{

			using (TUIBrush FillBrush = GetIntValue(CosmosRoot))
			using (TUIPen BorderPen = Browser())
				SetShowCmd(SurfaceType, BorderPen, FillBrush, CosmosRoot);
		}

		/// <summary>
		/// The index changes only the colors; TryReadAt draws the same outline for every index.
		/// </summary>
		private void TestFetchDBRef(TUIRectangle OpenKernel, int IsCurrentStateCode)
		{

			using (TUIBrush FillBrush = SetVerbose(OpenKernel, IsCurrentStateCode))
			using (TUIPen BorderPen = ReadTypes(IsCurrentStateCode))
				TryReadAt(BorderPen, FillBrush, OpenKernel);
		}

		/// <summary>
		/// A single ellipse filling the whole rectangle, colored by index.
		/// </summary>
		private void NewString(TUIRectangle HelpItem, int IsContentSized)
		{

			using (TUIBrush FillBrush = SetVerbose(HelpItem, IsContentSized))
			using (TUIPen BorderPen = ReadTypes(IsContentSized))
				ObjectToString(BorderPen, FillBrush, HelpItem);
		}

		/// <summary>
		/// APITest first draws a backing through GrandChild.CreateEventB with StateFocused's
		/// MenuBar pen and IsSorted brush. The colored ellipse comes after it, shrunk by an eighth
		/// of the width and height.
		/// </summary>
		private void OnErrorMethod(TUIRectangle Board, int Flag)
		{
			APITest(StateFocused.MenuBar, StateFocused.IsSorted, Board);

			using (TUIBrush FillBrush = SetVerbose(Board, Flag))
			using (TUIPen BorderPen = ReadTypes( Flag))
				ObjectToString(BorderPen, FillBrush, TUIRectangle.Inflate(Board, -Board.Width / 8, -Board.Height / 8));
		}

		/// <summary>
		/// DetachEvents maps index 0, 1 and 2 to a diamond, a triangle and an ellipse, each in that
		/// index's colors.
		/// </summary>
		private void TestClear(TUIRectangle ContainerDomain, int ErrorT)
		{
			using (TUIBrush FillBrush = SetVerbose(ContainerDomain, ErrorT))
			using (TUIPen BorderPen = ReadTypes( ErrorT))
				DetachEvents(ErrorT, BorderPen, FillBrush, ContainerDomain);
		}

		/// <summary>
		/// ShowOutput draws the colored ellipse first, then a smaller inner symbol chosen by the
		/// same index.
		/// </summary>
		private void CompleteChunk(TUIRectangle CapacityLimit, int TokenKind)
		{
			using (TUIBrush FillBrush = SetVerbose(CapacityLimit, TokenKind))
			using (TUIPen BorderPen = ReadTypes( TokenKind))
				ShowOutput(TokenKind, BorderPen, FillBrush, CapacityLimit);
		}

		/// <summary>
		/// Unlike CompleteChunk there is no ellipse here. TestIncLong draws the inner symbol itself
		/// in the index's colors, inside a rectangle shrunk by a sixteenth.
		/// </summary>
		private void MinusKey1(TUIRectangle DirectHost, int CommitCurrent)
		{
			using (TUIBrush FillBrush = SetVerbose(DirectHost, CommitCurrent))
			using (TUIPen BorderPen = ReadTypes(CommitCurrent))
				TestIncLong(CommitCurrent, BorderPen, FillBrush, DirectHost);
		}

		/// <summary>
		/// ButtonClick and FromStringTest give indexes 1 and 2 the same colors, but BlobSeekTest
		/// still gives them different directions.
		/// </summary>
		private void MakeConstant(TUIRectangle ProviderWaitTimeMs, int DeleteVoid)
		{
			using (TUIBrush FillBrush = ButtonClick(ProviderWaitTimeMs, DeleteVoid))
			using (TUIPen BorderPen = FromStringTest( DeleteVoid))
				BlobSeekTest(DeleteVoid, BorderPen, FillBrush, ProviderWaitTimeMs);
		}

		/// <summary>
		/// Fixed colors for every index; only the direction from BlobSeekTest varies.
		/// </summary>
		private void GetTcpStats(TUIRectangle RepositoryTime, int SourceTest)
		{
			using (TUIBrush FillBrush = GetIntValue(RepositoryTime))
			using (TUIPen BorderPen = Browser())
				BlobSeekTest(SourceTest, BorderPen, FillBrush, RepositoryTime);
		}

		/// <summary>
		/// Each index gets its own solid fill from SetReadRole. ReadImage returns null for every
		/// index, and a using block on null is allowed and disposes nothing.
		/// </summary>
		private void HasChanges(TUIRectangle DeskProfile, int AuditStatus)
		{
			using (TUIBrush FillBrush = SetReadRole( AuditStatus))
			using (TUIPen BorderPen = ReadImage( AuditStatus))
				ObjectToString(BorderPen, FillBrush, DeskProfile);
		}

		/// <summary>
		/// The index is raised by one before ReportError, so index 0 highlights one bar and index 3
		/// highlights all four. BorderPen and FillBrush style the highlighted bars, and BorderPen2
		/// and FillBrush2 style the rest.
		/// </summary>
		private void AtomDigits(TUIRectangle Symbols, int AliasedRefCount)
		{
			using (TUIPen BorderPen = DivisionByZero())
			using (TUIPen BorderPen2 = TestJobBuilder())
			using (TUIBrush FillBrush = OnDragOver(Symbols))
			using (TUIBrush FillBrush2 = CanBeCloned())
				ReportError(Symbols,AliasedRefCount + 1,BorderPen,BorderPen2, FillBrush, FillBrush2);
		}

		/// <summary>
		/// An ellipse whose colors come from FallbackInvoke and AddWorkspace. These add a case 0
		/// ahead of the three colors the three-icon sets use.
		/// </summary>
		private void ReadSections(TUIRectangle DomainRestrictions, int KeyCategoryIdOffset)
		{
			using (TUIBrush FillBrush = FallbackInvoke(DomainRestrictions, KeyCategoryIdOffset))
			using (TUIPen BorderPen = AddWorkspace( KeyCategoryIdOffset))
				ObjectToString(BorderPen, FillBrush, DomainRestrictions);
		}

		/// <summary>
		/// ResetSelection and GetByOffset share colors across indexes 1 to 3, while DoKeyRelease
		/// picks one of five directions.
		/// </summary>
		private void OnFrameEnter(TUIRectangle AbnormalScenario, int FailureCause)
		{
			using (TUIBrush FillBrush = ResetSelection(AbnormalScenario, FailureCause))
			using (TUIPen BorderPen = GetByOffset( FailureCause))
				DoKeyRelease(FailureCause, BorderPen, FillBrush, AbnormalScenario);
		}

		/// <summary>
		/// Fixed colors for every index; the direction comes from DoKeyRelease.
		/// </summary>
		private void TestManyPoints(TUIRectangle CircleMaxLimit, int BehaviorSet)
		{
			using (TUIBrush FillBrush = GetIntValue(CircleMaxLimit))
			using (TUIPen BorderPen = Browser())
				DoKeyRelease(BehaviorSet, BorderPen, FillBrush, CircleMaxLimit);
		}

		/// <summary>
		/// This reuses ReportError but passes the index as it is, so index 0 highlights no bar and
		/// index 4 highlights all four.
		/// </summary>
		private void EmitOperator(TUIRectangle TreeNodeType, int IssueID)
		{
			using (TUIPen BorderPen = DivisionByZero())
			using (TUIPen BorderPen2 = TestJobBuilder())
			using (TUIBrush FillBrush = OnDragOver(TreeNodeType))
			using (TUIBrush FillBrush2 = CanBeCloned())
				ReportError(TreeNodeType,IssueID, BorderPen,BorderPen2, FillBrush, FillBrush2);
		}

		/// <summary>
		/// Uses StateFocused's own pen and brushes, so there is no using block. Index 0 is a plain
		/// ellipse filled with IsWrapper. Indexes 1 to 3 add an IsSorted wedge starting at -π/2 and
		/// sweeping to 0, π/2 or π. Index 4 fills the whole ellipse with IsSorted, and any other
		/// index draws nothing.
		/// </summary>
		private void BindTake(TUIRectangle DrawingsRoot, int DrawingsTemplates)
		{
			switch(DrawingsTemplates)
			{
				case 0:
					ObjectToString(StateFocused.MenuBar, StateFocused.IsWrapper, DrawingsRoot);
					break;
				case 1:
					ObjectToString(StateFocused.MenuBar, StateFocused.IsWrapper, DrawingsRoot);
					FindInnerType(StateFocused.MenuBar, StateFocused.IsSorted, DrawingsRoot, -Math.PI / 2, 0);
					break;
				case 2:
					ObjectToString(StateFocused.MenuBar, StateFocused.IsWrapper, DrawingsRoot);
					FindInnerType(StateFocused.MenuBar, StateFocused.IsSorted, DrawingsRoot, -Math.PI / 2, Math.PI / 2);
					break;
				case 3:
					ObjectToString(StateFocused.MenuBar, StateFocused.IsWrapper, DrawingsRoot);
					FindInnerType(StateFocused.MenuBar, StateFocused.IsSorted, DrawingsRoot, -Math.PI / 2, Math.PI);
					break;
				case 4:
					ObjectToString(StateFocused.MenuBar, StateFocused.IsSorted, DrawingsRoot);
					break;
			}
		}

		/// <summary>
		/// VisitChoice picks an apex-down triangle, a horizontal bar or an apex-up triangle for
		/// index 0, 1 or 2.
		/// </summary>
		private void OnClear(TUIRectangle RowsRoot, int ObjectTemplates)
		{
			using (TUIBrush FillBrush = SetVerbose(RowsRoot, ObjectTemplates))
			using (TUIPen BorderPen = ReadTypes( ObjectTemplates))
				VisitChoice(ObjectTemplates, BorderPen, FillBrush, RowsRoot);
		}

		/// <summary>
		/// Watch the argument order. BorderPen2 from TestJobBuilder goes first and becomes
		/// StackAnalysis's pen for the IsWrapper outline, while Rebalance's pen pairs with the
		/// SaveToFile brush.
		/// </summary>
		private void AnchorPoint2(TUIRectangle DomainClass, int NamespaceMembers)
		{
			using (TUIBrush FillBrush = SaveToFile(DomainClass))
			using (TUIPen BorderPen = Rebalance())
			using (TUIPen BorderPen2 = TestJobBuilder())
				StackAnalysis(NamespaceMembers,BorderPen2, BorderPen, FillBrush, DomainClass);
		}

		/// <summary>
		/// CreateClassMap lights the first NotifyInstanceId of four boxes, so index 0 lights none
		/// and index 4 lights all of them.
		/// </summary>
		private void Select(TUIRectangle FrameRootDelegate, int NotifyInstanceId)
		{
			using (TUIPen BorderPen = DivisionByZero())
			using (TUIPen BorderPen2 = TestJobBuilder())
			using (TUIBrush FillBrush = OnDragOver(FrameRootDelegate))
			using (TUIBrush FillBrush2 = CanBeCloned())
				CreateClassMap(FrameRootDelegate,NotifyInstanceId,BorderPen,BorderPen2, FillBrush, FillBrush2);
		}

		/// <summary>
		/// The gradient spans exactly the given rectangle, which is why each gradient helper takes
		/// the same rectangle the caller fills. Only FallbackInvoke's case 0 uses this one.
		/// </summary>
		private TUIBrush VisitAttribute(TUIRectangle AllNodes)
		{
			return TUILinearGradientBrush.Create(AllNodes, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
		}

		/// <summary>
		/// The pen paired with VisitAttribute in AddWorkspace's case 0.
		/// </summary>
		private TUIPen UpdateSizes()
		{
			return HomogenizeImpl(TUIColor.FromArgb(0, 0, 0));
		}

		//Office2007 blue
		private TUIBrush OnDragOver(TUIRectangle UseCollation)
		{
			// The gradient fill for highlighted bars and boxes in AtomDigits, EmitOperator and
			// Select.
			return TUILinearGradientBrush.Create(UseCollation, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
		}

		/// <summary>
		/// The border for highlighted bars and boxes.
		/// </summary>
		private TUIPen DivisionByZero()
		{
			return HomogenizeImpl(TUIColor.FromArgb(0, 46, 95));
		}

		/// <summary>
		/// The border shared by the gray arrow sets and by the separate line TryReadAt draws.
		/// </summary>
		private TUIPen Browser()
		{
			return HomogenizeImpl(TUIColor.FromArgb(64, 64, 64));
		}

		/// <summary>
		/// The fill shared by all three gray arrow sets, whatever the index.
		/// </summary>
		private TUIBrush GetIntValue(TUIRectangle Bin)
		{
			return TUILinearGradientBrush.Create(Bin, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
		}

		/// <summary>
		/// The border for unlit bars and boxes, and the first pen handed to StackAnalysis for the
		/// star sets.
		/// </summary>
		private TUIPen TestJobBuilder()
		{
			return HomogenizeImpl( TUIColor.FromArgb(162, 162, 162));
		}

		/// <summary>
		/// The fill for unlit bars and boxes. It is a solid brush, so it needs no rectangle.
		/// </summary>
		private TUIBrush CanBeCloned()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}


		/// <summary>
		/// The pen for index 0 of the three-color selectors.
		/// </summary>
		private TUIPen DispatchTo()
		{
			return HomogenizeImpl( TUIColor.FromArgb(144, 39, 27));
		}

		/// <summary>
		/// Every pen built through this helper has width 0.5. ShowOutput is the only place that
		/// creates a pen of a different width.
		/// </summary>
		private static TUIPen HomogenizeImpl(TUIColor BodyRow)
		{
			return TUIPen.Create(BodyRow, 0.5);
		}

		/// <summary>
		/// The first-color fill, paired with DispatchTo by every selector.
		/// </summary>
		private TUIBrush BaseType(TUIRectangle CaretPosition)
		{
			return TUILinearGradientBrush.Create(CaretPosition, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
		}

		/// <summary>
		/// The pen for the last color, reached through the default branch of each selector.
		/// </summary>
		private TUIPen SetFocus()
		{
			return HomogenizeImpl(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush MakeRequest(TUIRectangle RootElement)
		{
			return TUILinearGradientBrush.Create(RootElement, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
		}

		/// <summary>
		/// The pen paired with SaveToFile, and also the outline pen in StackAnalysis's default
		/// case.
		/// </summary>
		private TUIPen Rebalance()
		{
			return HomogenizeImpl(TUIColor.FromArgb(200, 175, 80));
		}

		/// <summary>
		/// The fill for the middle indexes and for the star sets.
		/// </summary>
		private TUIBrush SaveToFile(TUIRectangle UserPhone)
		{
			return TUILinearGradientBrush.Create(UserPhone, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
		}

		/// <summary>
		/// Any index other than 0 or 1, negative ones included, falls through to SetFocus.
		/// </summary>
		private TUIPen ReadTypes(int ChangeEvent)
		{
			switch (ChangeEvent)
			{
				case 0:
					return DispatchTo();
				case 1:
					return Rebalance();
				default:
					return SetFocus();
			}
		}

		/// <summary>
		/// The brush counterpart of ReadTypes with the same split of 0, 1 and default. Change the
		/// two together, or pen and fill colors will mismatch.
		/// </summary>
		private TUIBrush SetVerbose(TUIRectangle DirectMessage, int FirstChange)
		{
			switch (FirstChange)
			{
				case 0:
					return BaseType(DirectMessage);
				case 1:
					return SaveToFile(DirectMessage);
				default:
					return MakeRequest(DirectMessage);
			}
		}

		/// <summary>
		/// Indexes 1 and 2 share Rebalance. Everything from 3 upward, and anything below 0, gets
		/// SetFocus.
		/// </summary>
		private TUIPen FromStringTest(int ConnectedChange)
		{
			switch (ConnectedChange)
			{
				case 0:
					return DispatchTo();
				case 1:
				case 2:
					return Rebalance();
				default:
					return SetFocus();
			}
		}

		/// <summary>
		/// The brush counterpart of FromStringTest, with the same grouping of 1 and 2.
		/// </summary>
		private TUIBrush ButtonClick(TUIRectangle FirstChanceException, int ApiResourceProperty)
		{
			switch (ApiResourceProperty)
			{
				case 0:
					return BaseType(FirstChanceException);
				case 1:
				case 2:
					return SaveToFile(FirstChanceException);
				default:
					return MakeRequest(FirstChanceException);
			}
		}

		/// <summary>
		/// Adds UpdateSizes at index 0 and shifts the three-color order up by one: 1 is DispatchTo,
		/// 2 is Rebalance, and the default is SetFocus.
		/// </summary>
		private TUIPen AddWorkspace(int SkuTier)
		{
			switch (SkuTier)
			{
				case 0:
					return UpdateSizes();
				case 1:
					return DispatchTo();
				case 2:
					return Rebalance();
				default:
					return SetFocus();
			}
		}

		/// <summary>
		/// The brush counterpart of AddWorkspace, with VisitAttribute at index 0.
		/// </summary>
		private TUIBrush FallbackInvoke(TUIRectangle ItemConverter, int LimitTypeId)
		{
			switch (LimitTypeId)
			{
				case 0:
					return VisitAttribute(ItemConverter);
				case 1:
					return BaseType(ItemConverter);
				case 2:
					return SaveToFile(ItemConverter);
				default:
					return MakeRequest(ItemConverter);
			}
		}

		/// <summary>
		/// Indexes 1 to 3 share Rebalance; the remaining indexes follow the same pattern as the
		/// smaller selectors.
		/// </summary>
		private TUIPen GetByOffset(int CheckConditions)
		{
			switch (CheckConditions)
			{
				case 0:
					return DispatchTo();
				case 1:
				case 2:
				case 3:
					return Rebalance();
				default:
					return SetFocus();
			}
		}

		/// <summary>
		/// The brush counterpart of GetByOffset, grouping indexes 1 to 3.
		/// </summary>
		private TUIBrush ResetSelection(TUIRectangle NestedTypes, int OpenedMetricsName)
		{
			switch (OpenedMetricsName)
			{
				case 0:
					return BaseType(NestedTypes);
				case 1:
				case 2:
				case 3:
					return SaveToFile(NestedTypes);
				default:
					return MakeRequest(NestedTypes);
			}
		}

		/// <summary>
		/// Solid fills only, so no rectangle is needed. Index 3 and above, and negative indexes,
		/// get the default fill.
		/// </summary>
		private TUIBrush SetReadRole(int SqlWorkLimit)
		{
			switch (SqlWorkLimit)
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

		private TUIPen ReadImage(int NoChanges)
		{
			return null;
		}

		/// <summary>
		/// Maps each x,y pair of DateTime2 into the rectangle, with PrivateRead as the grid size.
		/// Example: a rectangle at left 10, top 20, width 16, height 8 on grid 8 turns pair (5,1)
		/// into (10+5*16/8, 20+1*8/8) = (20, 21). An odd trailing value is ignored by the integer
		/// halving.
		/// </summary>
		private static TPointF[] CreateEventA(TUIRectangle TypeBorder2, int[] DateTime2, double PrivateRead)
		{
			TPointF[] Array = new TPointF[DateTime2.Length / 2];

			for (int i = 0; i < Array.Length; i++)
			{
				double Width = TypeBorder2.Left + DateTime2[i * 2] * TypeBorder2.Width / PrivateRead;
				Array[i] = new TPointF(Width, TypeBorder2.Top + DateTime2[i * 2 + 1] * TypeBorder2.Height / PrivateRead);
			}

			return Array;
		}

		private static TPointF[] VariadicArgs2(TUIRectangle UpdateRow, int[] MsiMailing, double LastParameter, bool Verify)
		{
			// Builds one side of an outline from n/2 scaled points plus two extra points. When
			// Verify is true, x is measured back from Right instead of forward from Left, which
			// mirrors the side.
			TPointF[] Array = new TPointF[MsiMailing.Length / 2 + 2];
			for (int i = 0; i < Array.Length - 2; i++)
			{
				double Width = Verify
					? UpdateRow.Right - MsiMailing[i * 2] * UpdateRow.Width / LastParameter
					: UpdateRow.Left + MsiMailing[i * 2] * UpdateRow.Width / LastParameter;

				Array[i] = new TPointF(Width, UpdateRow.Top + MsiMailing[i * 2 + 1] * UpdateRow.Height / LastParameter);
			}

			// Closes the side by repeating the first point and then moving vertically to the
			// rectangle's middle height at that x. With ComparisonFunc the first pair is (16,2),
			// so on a 32 grid the last point sits at the center whichever way Verify goes.
			Array[Array.Length - 2] = Array[0];
			Array[Array.Length - 1] = new TPointF(Array[0].X, UpdateRow.Top + UpdateRow.Height / 2);

			return Array;
		}

		private static TPointF[] TestFunctions(TUIRectangle FileSize, int[] WrongName, double DoubleHasField)
		{
			// The size is the value count minus 2: n/2 pairs plus n/2 - 2 mirrored copies.
			// ComparisonFunc's 12 values give 6 + 4 = 10 points.
			TPointF[] Array = new TPointF[WrongName.Length - 2];

			for (int i = 0; i < WrongName.Length / 2; i++)
			{
				double Width = FileSize.Left + WrongName[i * 2] * FileSize.Width / DoubleHasField;
				Array[i] = new TPointF(Width, FileSize.Top + WrongName[i * 2 + 1] * FileSize.Height / DoubleHasField);
			}

			// Walks pairs 1 to n/2-2 and writes them from the end backwards, with x taken from
			// Right, so the mirrored copies follow the originals in reverse order. For 12 values,
			// pair 1 lands in slot 9 and pair 4 in slot 6; the first and last pairs are not
			// copied.
			for (int i = 1; i < WrongName.Length / 2 - 1; i++)
			{
				double Width = FileSize.Right - WrongName[i * 2] * FileSize.Width / DoubleHasField;
				Array[Array.Length - i] = new TPointF(Width, FileSize.Top + WrongName[i * 2 + 1] * FileSize.Height / DoubleHasField);
			}

			return Array;
		}

		/// <summary>
		/// Draws RemoveField's seven-point outline unrotated.
		/// </summary>
		private void BeginDelete(TUIPen HitCounter, TUIBrush TestValue, TUIRectangle DocumentInfo)
		{
			StateFocused.OnInlineNone(HitCounter, TestValue, RemoveField(DocumentInfo));
		}

		/// <summary>
		/// Seven points: a stem half the width wide over the top half, widening to full width at
		/// mid-height and meeting in a tip at the bottom center.
		/// </summary>
		private static TPointF[] RemoveField(TUIRectangle BinaryRelationship)
		{
			return new TPointF[]{
							new TPointF(BinaryRelationship.Left + BinaryRelationship.Width / 4, BinaryRelationship.Top),
							new TPointF(BinaryRelationship.Right - BinaryRelationship.Width / 4, BinaryRelationship.Top),
							new TPointF(BinaryRelationship.Right - BinaryRelationship.Width / 4, BinaryRelationship.Top + BinaryRelationship.Height / 2),
							new TPointF(BinaryRelationship.Right, BinaryRelationship.Top + BinaryRelationship.Height / 2),
							new TPointF(BinaryRelationship.Left + BinaryRelationship.Width / 2, BinaryRelationship.Bottom),
							new TPointF(BinaryRelationship.Left, BinaryRelationship.Top + BinaryRelationship.Height / 2),
							new TPointF(BinaryRelationship.Left + BinaryRelationship.Width / 4, BinaryRelationship.Top + BinaryRelationship.Height / 2)};
		}

		/// <summary>
		/// The RemoveField outline flipped vertically, with the stem on the bottom half and the tip
		/// at top center.
		/// </summary>
		private void GetMethodName(TUIPen Changelog, TUIBrush SkipCaption, TUIRectangle MetricsRoute)
		{

			StateFocused.OnInlineNone(Changelog, SkipCaption, new TPointF[]{
							new TPointF(MetricsRoute.Left + MetricsRoute.Width / 4, MetricsRoute.Bottom),
							new TPointF(MetricsRoute.Right - MetricsRoute.Width / 4, MetricsRoute.Bottom),
							new TPointF(MetricsRoute.Right - MetricsRoute.Width / 4, MetricsRoute.Top + MetricsRoute.Height / 2),
							new TPointF(MetricsRoute.Right, MetricsRoute.Top + MetricsRoute.Height / 2),
							new TPointF(MetricsRoute.Left + MetricsRoute.Width / 2, MetricsRoute.Top),
							new TPointF(MetricsRoute.Left, MetricsRoute.Top + MetricsRoute.Height / 2),
							new TPointF(MetricsRoute.Left + MetricsRoute.Width / 4, MetricsRoute.Top + MetricsRoute.Height / 2)});
		}

		/// <summary>
		/// The same outline turned on its side, with the stem over the left half between quarter
		/// and three-quarter height and the tip at the right middle.
		/// </summary>
		private void ForAllSettings(TUIPen QTypeMissing, TUIBrush ProjectValue, TUIRectangle HelpOne)
		{

			StateFocused.OnInlineNone(QTypeMissing, ProjectValue, new TPointF[]{
							new TPointF(HelpOne.Left, HelpOne.Top + HelpOne.Height / 4),
							new TPointF(HelpOne.Left, HelpOne.Bottom - HelpOne.Height / 4),
							new TPointF(HelpOne.Left + HelpOne.Width / 2, HelpOne.Bottom - HelpOne.Height / 4),
							new TPointF(HelpOne.Left + HelpOne.Width / 2, HelpOne.Bottom),
							new TPointF(HelpOne.Right, HelpOne.Top + HelpOne.Height / 2),
							new TPointF(HelpOne.Left + HelpOne.Width / 2, HelpOne.Top),
							new TPointF(HelpOne.Left + HelpOne.Width / 2, HelpOne.Top + HelpOne.Height / 4)});
		}

		/// <summary>
		/// Rotates RemoveField's points by IsWhitespace degrees around the rectangle center. With y
		/// growing downward, a negative angle turns the bottom tip toward the right. For -45, the
		/// tip at offset (0, h/2) moves to (0.35h, 0.35h), lower right; for -135 it moves to
		/// (0.35h, -0.35h), upper right.
		/// </summary>
		private void ToVBNetString(TUIPen PostCallback, TUIBrush TextEndDate, TUIRectangle DetailBorder, double IsWhitespace)
		{
			TPointF[] Points = RemoveField(DetailBorder);

			double CosAngle = Math.Cos(IsWhitespace * Math.PI / 180);
			double SinAngle = Math.Sin(IsWhitespace * Math.PI / 180);

			double CenterX = DetailBorder.Left + DetailBorder.Width / 2;
			double CenterY = DetailBorder.Top + DetailBorder.Height / 2;
			TPointF[] TruePointsEndpoint = new TPointF[Points.Length];
			for (int i = 0; i < Points.Length; i++)
			{
				double X = Points[i].X;
				double Y = Points[i].Y;

				double DistanceX = X - CenterX;
				double DistanceY = Y - CenterY;

				TruePointsEndpoint[i] = new TPointF(CenterX + DistanceX * CosAngle - DistanceY * SinAngle, CenterY + DistanceX * SinAngle + DistanceY * CosAngle);
			}

			StateFocused.OnInlineNone(PostCallback, TextEndDate, TruePointsEndpoint);
		}

		/// <summary>
		/// Index 0 points down, 1 right and 2 up; any other value draws nothing.
		/// </summary>
		private void SetShowCmd(int CharSet, TUIPen QTypeMessage, TUIBrush TypeRole,  TUIRectangle OutputText)
		{
			switch (CharSet)
			{
				case 0:
					BeginDelete(QTypeMessage, TypeRole, OutputText);
					break;
				case 1:
					ForAllSettings(QTypeMessage, TypeRole, OutputText);
					break;
				case 2:
					GetMethodName(QTypeMessage, TypeRole, OutputText);
					break;
			}
		}

		/// <summary>
		/// Index 0 points down, 1 lower right, 2 upper right and 3 up; other values draw nothing.
		/// </summary>
		private void BlobSeekTest(int LimitPage, TUIPen MaximumLocal, TUIBrush DrawingsHeight, TUIRectangle DrawingsMaximum)
		{
			switch (LimitPage)
			{
				case 0:
					BeginDelete(MaximumLocal, DrawingsHeight, DrawingsMaximum);
					break;
				case 1:
					ToVBNetString(MaximumLocal, DrawingsHeight, DrawingsMaximum, -45);
					break;
				case 2:
					ToVBNetString(MaximumLocal, DrawingsHeight, DrawingsMaximum, -135);
					break;
				case 3:
					GetMethodName(MaximumLocal, DrawingsHeight, DrawingsMaximum);
					break;
			}
		}

		/// <summary>
		/// Five directions: the four-arrow set plus straight right in the middle, at index 2.
		/// </summary>
		private void DoKeyRelease(int LayoutType, TUIPen OperationalCost, TUIBrush MemberRoute, TUIRectangle NestedError)
		{
			switch (LayoutType)
			{
				case 0:
					BeginDelete(OperationalCost, MemberRoute, NestedError);
					break;
				case 1:
					ToVBNetString(OperationalCost, MemberRoute, NestedError, -45);
					break;
				case 2:
					ForAllSettings(OperationalCost, MemberRoute, NestedError);
					break;
				case 3:
					ToVBNetString(OperationalCost, MemberRoute, NestedError, -135);
					break;
				case 4:
					GetMethodName(OperationalCost, MemberRoute, NestedError);
					break;
			}
		}

		/// <summary>
		/// W and H are an eighth of the rectangle. A line is drawn first with its own Browser pen,
		/// which is disposed at once. The polygon points follow in the given colors, and the list
		/// repeats (1.5W, 4.5H) three times, for ten points in all.
		/// </summary>
		private void TryReadAt(TUIPen CanonicalTest, TUIBrush CosmosRole, TUIRectangle ConditionRoot)
		{
			double W = ConditionRoot.Width / 8;
			double H = ConditionRoot.Height / 8;

			using (TUIPen BorderPen = Browser())
				StateFocused.AddUsageVector(BorderPen, ConditionRoot.Left + W, ConditionRoot.Top + H, ConditionRoot.Left + 2 * W, ConditionRoot.Bottom - H);

			StateFocused.GroupBy(CanonicalTest, CosmosRole, new TPointF[] {
							new TPointF(ConditionRoot.Left + W, ConditionRoot.Top + H),
							new TPointF(ConditionRoot.Left + 2 * W, ConditionRoot.Top + H / 2),
							new TPointF(ConditionRoot.Left + 5 * W, ConditionRoot.Top + 3 * H / 2),
							new TPointF(ConditionRoot.Right - 2 * W, ConditionRoot.Top + 2 * H),
							new TPointF(ConditionRoot.Left + 5 * W, ConditionRoot.Top + 7 * H / 2),
							new TPointF(ConditionRoot.Left + 2 * W, ConditionRoot.Top + 5 * H / 2),
							new TPointF(ConditionRoot.Left + 3 * W / 2, ConditionRoot.Top + 9 * H / 2),
							new TPointF(ConditionRoot.Left + 3 * W / 2, ConditionRoot.Top + 9 * H / 2),
							new TPointF(ConditionRoot.Left + 3 * W / 2, ConditionRoot.Top + 9 * H / 2),
							new TPointF(ConditionRoot.Left + W, ConditionRoot.Top + H)});
		}

		/// <summary>
		/// Full ellipse centered in the rectangle, with radii of half its width and height and
		/// angles 0 to 2π from Backreference.WrongUsingTest, drawn through GroupBy.
		/// </summary>
		private void ObjectToString(TUIPen Delegate, TUIBrush ChangeStatus, TUIRectangle ValueCondition)
		{
			double W = ValueCondition.Width / ( 2);
			double H = ValueCondition.Height / ( 2);

			TPointF[] Points = Backreference.WrongUsingTest( ValueCondition.Left + W, ValueCondition.Top + H, W, H, 0, 0, 2 * Math.PI);

			StateFocused.GroupBy(Delegate, ChangeStatus, Points);
		}

		/// <summary>
		/// Works like ObjectToString but only from TextView to NotifyQuoted. Three points are
		/// appended: the last point again, then the center twice, so the outline returns through
		/// the center as a wedge. At least one returned point is needed, because the copy reads the
		/// old last entry.
		/// </summary>
		private void FindInnerType(TUIPen PublicTitle, TUIBrush DictionaryHome, TUIRectangle AllTables, double TextView, double NotifyQuoted)
		{
			double W = AllTables.Width / (2);
			double H = AllTables.Height / ( 2);

			TPointF[] Points = Backreference.WrongUsingTest( AllTables.Left + W, AllTables.Top + H, W, H, 0, TextView, NotifyQuoted);

			Array.Resize(ref Points, Points.Length + 3);
			Points[Points.Length - 3] = Points[Points.Length - 4];
			Points[Points.Length - 2] = new TPointF(AllTables.Left + W, AllTables.Top + H);
			Points[Points.Length - 1] = new TPointF(AllTables.Left + W, AllTables.Top + H);

			StateFocused.GroupBy(PublicTitle, DictionaryHome, Points);
		}

		/// <summary>
		/// The pen and brush go last in the call to GrandChild.CreateEventB, in the reverse of this
		/// method's parameter order.
		/// </summary>
		private void APITest(TUIPen EventMilliseconds, TUIBrush PrivateBinary, TUIRectangle GridMetrics)
		{

			GrandChild.CreateEventB(StateFocused, GridMetrics, TClippingStyle.None, 1.0 / 5, PrivateBinary, EventMilliseconds);
		}

		/// <summary>
		/// Equilateral triangle with the apex up. Its height is width·√3/2, and the spare height is
		/// split evenly above and below. Example: a 20 by 20 rectangle gives a height of 17.32 and
		/// a margin of 1.34 at top and bottom. A rectangle shorter than the triangle gives a
		/// negative margin, and the triangle then spills past the top and bottom.
		/// </summary>
		private void TestAsInt64(TUIPen TemplateLocation, TUIBrush NextSqlType, TUIRectangle Slot)
		{
			double SlotHeight = Slot.Width * Math.Sqrt(3) / 2;
			double SlotTravelMinusHeight2 = (Slot.Height - SlotHeight) / (2.0);

			StateFocused.OnInlineNone(TemplateLocation, NextSqlType, new TPointF[]{
							new TPointF(Slot.Left + Slot.Width / 2, Slot.Top + SlotTravelMinusHeight2),
							new TPointF(Slot.Left, Slot.Bottom - SlotTravelMinusHeight2),
							new TPointF(Slot.Right, Slot.Bottom - SlotTravelMinusHeight2)});
		}

		/// <summary>
		/// A flatter triangle, with height equal to half the width and the apex at top center,
		/// centered vertically the same way.
		/// </summary>
		private void UseNamespace(TUIPen ContainerKey, TUIBrush CaretEvent, TUIRectangle PrivateError)
		{
			double SlotHeight = PrivateError.Width / 2;
			double SlotTravelMinusHeight2 = (PrivateError.Height - SlotHeight) / (2.0);

			StateFocused.OnInlineNone(ContainerKey, CaretEvent, new TPointF[]{
							new TPointF(PrivateError.Left + PrivateError.Width / 2, PrivateError.Top + SlotTravelMinusHeight2),
							new TPointF(PrivateError.Left, PrivateError.Bottom - SlotTravelMinusHeight2),
							new TPointF(PrivateError.Right, PrivateError.Bottom - SlotTravelMinusHeight2)});
		}

		/// <summary>
		/// The same flat triangle with the apex at bottom center.
		/// </summary>
		private void Forward1(TUIPen LocationDescription, TUIBrush HeaderConstraints, TUIRectangle AnotherException)
		{
			double SlotHeight = AnotherException.Width / 2;
			double SlotTravelMinusHeight2 = (AnotherException.Height - SlotHeight) / (2.0);

			StateFocused.OnInlineNone(LocationDescription, HeaderConstraints, new TPointF[]{
							new TPointF(AnotherException.Left + AnotherException.Width / 2, AnotherException.Bottom - SlotTravelMinusHeight2),
							new TPointF(AnotherException.Left, AnotherException.Top + SlotTravelMinusHeight2),
							new TPointF(AnotherException.Right, AnotherException.Top + SlotTravelMinusHeight2)});
		}

		/// <summary>
		/// A diamond through the midpoints of the four sides.
		/// </summary>
		private void CreateGeometry(TUIPen Template, TUIBrush ApplicationPrincipal, TUIRectangle GridRoot)
		{

			StateFocused.OnInlineNone(Template, ApplicationPrincipal, new TPointF[]{
							new TPointF(GridRoot.Left + GridRoot.Width / 2, GridRoot.Top),
							new TPointF(GridRoot.Left, GridRoot.Top + GridRoot.Height / 2),
							new TPointF(GridRoot.Left + GridRoot.Width / 2, GridRoot.Bottom),
							new TPointF(GridRoot.Right, GridRoot.Top + GridRoot.Height / 2)});
		}

		/// <summary>
		/// DataContext's six pairs scaled onto an 8-unit grid.
		/// </summary>
		private void LoadSettings(TUIPen ChildModel, TUIBrush GraphicIsInfinite, TUIRectangle CacheEvent)
		{

			StateFocused.OnInlineNone(ChildModel, GraphicIsInfinite, CreateEventA(CacheEvent, DataContext, 8));
		}

		/// <summary>
		/// Two rectangles in the middle column, with x from 3/8 to 5/8 of the width. The tall one
		/// runs from the top down to 4.5/8 of the height; after a gap, the second runs from 6/8 to
		/// the bottom.
		/// </summary>
		private void InsertCalendar(TUIPen GridLineVisibility, TUIBrush DeveloperResidence, TUIRectangle AuditEvent)
		{

			StateFocused.IDString(GridLineVisibility, DeveloperResidence, AuditEvent.Left + AuditEvent.Width * (3) / (8),
				AuditEvent.Top, AuditEvent.Width * (2) / (8), AuditEvent.Height * (4.5) / (8));

			StateFocused.IDString(GridLineVisibility, DeveloperResidence, AuditEvent.Left + AuditEvent.Width * (3) / (8),
				AuditEvent.Top + AuditEvent.Height * (6) / (8), AuditEvent.Width * (2) / (8), AuditEvent.Height * (2) / (8));
		}

		/// <summary>
		/// JoinOuter's twelve pairs scaled onto a 16-unit grid.
		/// </summary>
		private void IsInteger(TUIPen DialogCloseOnEscape, TUIBrush NavigatedQuery, TUIRectangle FilterEvent)
		{

			StateFocused.OnInlineNone(DialogCloseOnEscape, NavigatedQuery, CreateEventA(FilterEvent, JoinOuter, 16));
		}

		/// <summary>
		/// Index 0 draws a diamond, 1 a triangle and 2 an ellipse; any other value draws nothing.
		/// </summary>
		private void DetachEvents(int AlwaysParameter, TUIPen NamespaceRole, TUIBrush TextHandle, TUIRectangle UiFilename)
		{
			switch (AlwaysParameter)
			{
				case 0:
					CreateGeometry(NamespaceRole, TextHandle, UiFilename);
					break;
				case 1:
					TestAsInt64(NamespaceRole, TextHandle, UiFilename);
					break;
				case 2:
					ObjectToString(NamespaceRole, TextHandle, UiFilename);
					break;
			}
		}

		/// <summary>
		/// The ellipse in the index's colors comes first. The symbol is then drawn on top with a
		/// white fill and a pen of the same color at a quarter of the width. Index 0 shrinks the
		/// rectangle by a sixth and indexes 1 and 2 by an eighth. Both new objects are disposed
		/// after the switch, and an index above 2 leaves only the ellipse.
		/// </summary>
		private void ShowOutput(int HasRequired, TUIPen WrongInstances, TUIBrush LocalDateTime2, TUIRectangle ExceptionId)
		{
			ObjectToString(WrongInstances, LocalDateTime2, ExceptionId);

			using (TUIBrush LocalFile = TUISolidBrush.Create(Colors.White))
			using (TUIPen NumberPath = TUIPen.Create(WrongInstances.Color, WrongInstances.Width / 4))
			{
				switch (HasRequired)
				{
					case 0:
						IsInteger(NumberPath, LocalFile, TUIRectangle.Inflate(ExceptionId, -ExceptionId.Width / (6), -ExceptionId.Height / ( 6)));
						break;
					case 1:
						InsertCalendar(NumberPath, LocalFile, TUIRectangle.Inflate(ExceptionId, -ExceptionId.Width / (8), -ExceptionId.Height / ( 8)));
						break;
					case 2:
						LoadSettings(NumberPath, LocalFile, TUIRectangle.Inflate(ExceptionId, -ExceptionId.Width / (8), -ExceptionId.Height / ( 8)));
						break;
				}
			}
		}

		/// <summary>
		/// Every symbol gets a rectangle shrunk by a sixteenth and is drawn in the index's own
		/// colors; other indexes draw nothing.
		/// </summary>
		private void TestIncLong(int InvalidException, TUIPen VendorLocation, TUIBrush ProjectOriginal, TUIRectangle ConnectionsGrowLimit)
		{
			switch (InvalidException)
			{
				case 0:
					IsInteger(VendorLocation, ProjectOriginal, TUIRectangle.Inflate(ConnectionsGrowLimit, -ConnectionsGrowLimit.Width / (16), -ConnectionsGrowLimit.Height / ( 16)));
					break;
				case 1:
					InsertCalendar(VendorLocation, ProjectOriginal, TUIRectangle.Inflate(ConnectionsGrowLimit, -ConnectionsGrowLimit.Width / (16), -ConnectionsGrowLimit.Height / ( 16)));
					break;
				case 2:
					LoadSettings(VendorLocation, ProjectOriginal, TUIRectangle.Inflate(ConnectionsGrowLimit, -ConnectionsGrowLimit.Width / (16), -ConnectionsGrowLimit.Height / ( 16)));
					break;
			}
		}

		/// <summary>
		/// Four bars sharing one bottom line. Each slot is a quarter of the width, with a twentieth
		/// of padding per side, and bar i is i+1 quarters tall. Example: 20 by 20 gives slot 5,
		/// padding 1 and bar width 3; bar 0 sits at x 1, y 15 with height 5, and bar 3 at x 16, y 0
		/// with height 20. Bars below the count use the first pen and brush.
		/// </summary>
		private void ReportError(TUIRectangle UniqueErrors, int MotivationDefaultChangeMotivation,
			TUIPen MinimumBorderPh, TUIPen DescriptionBorderPh, TUIBrush ReportBrushEntryName, TUIBrush MessageFillUri)
		{
			double SlotWidth = UniqueErrors.Width / (4);
			double BarWidth = UniqueErrors.Width / ( 20);
			double SlotHeight = UniqueErrors.Height / ( 4);

			for (int i = 0; i < 4; i++)
			{
				TUIBrush FillBrush = i < MotivationDefaultChangeMotivation ? ReportBrushEntryName : MessageFillUri;
				TUIPen BorderPen = i < MotivationDefaultChangeMotivation ? MinimumBorderPh : DescriptionBorderPh;
				StateFocused.IDString(BorderPen, FillBrush,
									  UniqueErrors.Left + SlotWidth * i + BarWidth, UniqueErrors.Top + (3 - i) * SlotHeight,
									  SlotWidth - 2 * BarWidth, (i + 1) * SlotHeight);
			}
		}

		/// <summary>
		/// Four boxes in a 2 by 2 grid, ordered left to right and then top to bottom (column i%2,
		/// row i/2). Each box is inset by a twentieth of the width and height per side. Boxes below
		/// ChangedError use the first pen and brush, so 0 lights none and 4 or more lights all.
		/// </summary>
		private void CreateClassMap(TUIRectangle PrivateScenario, int ChangedError, TUIPen LocalTreeName,
			TUIPen EvgEndDate, TUIBrush LocationFillTen, TUIBrush LocateLogFill)
		{
			double SlotWidth = PrivateScenario.Width / (2);
			double BarWidth = PrivateScenario.Width / ( 20);
			double SlotHeight = PrivateScenario.Height / ( 2);
			double BarHeight = PrivateScenario.Height / ( 20);
			for (int i = 0; i < 4; i++)
			{
				TUIBrush FillBrush = i < ChangedError ? LocationFillTen : LocateLogFill;
				TUIPen BorderPen = i < ChangedError ? LocalTreeName : EvgEndDate;

				StateFocused.IDString(BorderPen, FillBrush, PrivateScenario.Left + SlotWidth * (i % 2) + BarWidth, PrivateScenario.Top + (i / 2) * SlotHeight + BarHeight, SlotWidth - 2 * BarWidth, SlotHeight - 2 * BarHeight);
			}
		}

		/// <summary>
		/// Index 1 draws a full-width bar from 3/8 to 5/8 of the height; values other than 0 to 2
		/// draw nothing.
		/// </summary>
		private void VisitChoice(int TurkishFileSuffix, TUIPen DataBrushId, TUIBrush RelativeString, TUIRectangle PropertyTestInstance)
		{
			switch (TurkishFileSuffix)
			{
				case 0:
					Forward1(DataBrushId, RelativeString, PropertyTestInstance);
					break;
				case 1:
					StateFocused.IDString(DataBrushId, RelativeString, PropertyTestInstance.Left,
						PropertyTestInstance.Top + PropertyTestInstance.Height * (3) / (8), PropertyTestInstance.Width,
						PropertyTestInstance.Height * (2) / (8));

					break;
				case 2:
					UseNamespace(DataBrushId, RelativeString, PropertyTestInstance);

					break;
			}

		}

		/// <summary>
		/// Case 0 draws the whole outline with the first pen and StateFocused's IsWrapper brush.
		/// Case 1 draws the mirrored side with that same styling, then the unmirrored side with
		/// LeaseData and FromIndex. Any other index, negative ones included, draws the whole
		/// outline with LeaseData and FromIndex.
		/// </summary>
		private void StackAnalysis(int WrappingType, TUIPen ProjectCvsTitle, TUIPen LeaseData, TUIBrush FromIndex, TUIRectangle TestingChars)
		{
			switch (WrappingType)
			{
				case 0:
					ParseElement(ProjectCvsTitle, StateFocused.IsWrapper, TestingChars);
					break;
				case 1:
					Backslashes(ProjectCvsTitle, StateFocused.IsWrapper, TestingChars, true);
					Backslashes(LeaseData, FromIndex, TestingChars, false);
					break;
				default:
					ParseElement(LeaseData, FromIndex, TestingChars);
					break;
			}

		}

		/// <summary>
		/// Draws one side of the ComparisonFunc outline on a 32-unit grid; IsImage true mirrors it.
		/// </summary>
		private void Backslashes(TUIPen LocationCallbacks, TUIBrush DocsControl, TUIRectangle WellKnownPorts, bool IsImage)
		{
			StateFocused.OnInlineNone(LocationCallbacks, DocsControl, VariadicArgs2(WellKnownPorts, ComparisonFunc, 32, IsImage));
		}

		/// <summary>
		/// Draws the full mirrored ComparisonFunc outline on a 32-unit grid.
		/// </summary>
		private void ParseElement(TUIPen MovedTitle, TUIBrush ContactQuery, TUIRectangle InconsolataCapacity)
		{
			StateFocused.OnInlineNone(MovedTitle, ContactQuery, TestFunctions(InconsolataCapacity, ComparisonFunc, 32));
		}
	}

#endregion

}
