/*
 * Draws the borders and default lines of a cell range onto a rectangle through AssetLinks, and
 * works out how crossing borders meet. Replace7 creates one black pen and makes two passes over
 * the range. AddFermionTerm walks row by row and draws the top edge of each cell. TestBsonMaxKey
 * then walks column by column and draws each left edge; one extra row and column past the range
 * give the closing bottom and right edges. Each pass gathers neighbouring cells with the same
 * colour and style into runs, and GetStructInfo draws each finished run, using FillEllipse,
 * TestTicks and NullableCasts to lengthen or trim its ends. TestMapInt32 and ParseBooleanOr decide
 * where a run must be split, and TestIdLength and GetLeaseState draw the diagonals.
 */
using System;
using System.IO;
using FlexCel.Core;

#nullable disable
namespace FlexCel.Render
{ /// <summary>
  /// This object can decide which borders need to be stylized accorting to the HTML standard.
  /// It is very convoluted because it needs to aggregate borders and take conflict resolution into account.
  /// </summary>
  internal partial class HtmlStylizer : ErrorModel
	{
		/// <summary>
		/// Measures how far one end of a run reaches past its cell edge. BoolValue and Guilty are
		/// the borders and AddPrefix extent of the cell (CommandSuffix, TaskContentML) for side
		/// FindNews. Optimisation and RouteIndex are the same for the cell offset by (Permanant,
		/// NullByteArray); when that cell lies outside rows 1..Max_Rows+1 or columns
		/// 1..Max_Columns+1, Optimisation stays null and RouteIndex equals Guilty. LogToConsole is
		/// the larger of the two extents. GetStructInfo passes an offset of (-1, 0) or (0, -1), so
		/// the neighbour is the cell above or the cell to the left.
		/// </summary>
		private void FillEllipse(int CommandSuffix, int TaskContentML, int Permanant, int NullByteArray, TXlsCellRange CustomKeys, Model7 FindNews, Model7 IsModifiable, TFlxBorderStyle Capacity, bool SendCallbacks, out TFlxBorders BoolValue, out double Guilty, out TFlxBorders Optimisation, out double RouteIndex, out double LogToConsole)
		{	BoolValue = KeyDown3(CommandSuffix, TaskContentML, CustomKeys);
			Guilty = AddPrefix(BoolValue, FindNews);

			Optimisation = null;
			if (CommandSuffix + Permanant >= 1 && CommandSuffix + Permanant <= FlxConsts.Max_Rows + 1 && TaskContentML + NullByteArray >= 1 && TaskContentML + NullByteArray <= FlxConsts.Max_Columns + 1)
			{	Optimisation = KeyDown3(CommandSuffix + Permanant, TaskContentML + NullByteArray, CustomKeys);
			}

			RouteIndex = Guilty;
			if (Optimisation != null) RouteIndex = AddPrefix(Optimisation, FindNews);
			LogToConsole= Math.Max(RouteIndex, Guilty);

			// SendCallbacks is the conflict flag for this end. All three extents are negated and
			// reduced by a further 0.36 * Confidential, so the line stops inside the edge instead
			// of overshooting it. Example: extent 1 with Confidential 1 becomes -1.36. The
			// double-line checks below are skipped.
			if (SendCallbacks)
			{	LogToConsole = - LogToConsole - 0.36 * Confidential;
				RouteIndex = - RouteIndex - 0.36 * Confidential;
				Guilty = - Guilty - 0.36 * Confidential;
				return;
			}

			// With a double run style, only the two direct cells are compared. Otherwise, when
			// exactly one of them is double on side FindNews, ToggleOption also checks the next
			// cell along direction IsModifiable.
			bool BoolValueIsDouble = AtomHat1(BoolValue, FindNews).Style == TFlxBorderStyle.Double;
			bool OptimisationIsDouble = Optimisation != null && AtomHat1(Optimisation, FindNews).Style == TFlxBorderStyle.Double;
			bool IsModifiableIsDouble = false;

			if (Capacity != TFlxBorderStyle.Double && (BoolValueIsDouble ^ OptimisationIsDouble))
			{	IsModifiableIsDouble = ToggleOption(CommandSuffix, TaskContentML, CustomKeys, FindNews, IsModifiable);
			}

			// When at least two of the three cells are double on that side, every extent shrinks
			// by 2 * ExpiredMessage. Example: Guilty 3, RouteIndex 2, LogToConsole 3 with
			// ExpiredMessage 1 become 1, 0, 1.
			if (BoolValueIsDouble && OptimisationIsDouble
				|| BoolValueIsDouble && IsModifiableIsDouble
				|| OptimisationIsDouble && IsModifiableIsDouble)
			{	double width = 2 * ExpiredMessage;
				LogToConsole = LogToConsole - width;
				RouteIndex = RouteIndex - width;
				Guilty = Guilty - width;
			}
		}

		/// <summary>
		/// Reports whether the cell one step from (MarkerType, JsonEncode) in direction RBraceToken
		/// has a double border on side CustomMapper. CommandLine and IdNumber step one column left
		/// or right, and Csharp3 and InlineI step one row up or down. Any other value leaves both
		/// offsets at zero, so the starting cell itself is tested. A step outside rows
		/// 1..Max_Rows+1 or columns 1..Max_Columns+1 gives false.
		/// </summary>
		private bool ToggleOption(int MarkerType, int JsonEncode, TXlsCellRange ImageLoader, Model7 RBraceToken, Model7 CustomMapper)
		{	int nexti = 0;
			int nextj = 0;

			switch (RBraceToken)
			{	case Model7.CommandLine: //Left
					nextj = -1;
					break;
				case Model7.IdNumber: //Right
					nextj = 1;
					break;
				case Model7.Csharp3: //Up
					nexti = -1;
					break;
				case Model7.InlineI: //Down
					nexti = 1;
					break;
			}


			if (MarkerType + nexti >= 1 && MarkerType + nexti <= FlxConsts.Max_Rows + 1 && JsonEncode + nextj >= 1 && JsonEncode + nextj <= FlxConsts.Max_Columns + 1)
			{	return AtomHat1(KeyDown3(MarkerType + nexti, JsonEncode + nextj, ImageLoader), CustomMapper).Style == TFlxBorderStyle.Double;
			}
			return false;
		}

		/// <summary>
		/// Used to make sure we don't cross a cell with double borders.
		/// </summary>
		private void TestTicks(TFlxBorders LBracketToken, TFlxBorders HasSet, Model7 Wanted, ref double Predecessor, ref double ColumnTemplate)
		{	var Current = AtomHat1(LBracketToken, Wanted);
			var Other = HasSet == null ? null : AtomHat1(HasSet, Wanted);

			bool CurrentLeftDouble = Current.Style == TFlxBorderStyle.Double;
			bool OtherLeftDouble = Other != null && Other.Style == TFlxBorderStyle.Double;

			// When exactly one of the two sides is double, the other extent takes the double
			// side's old value, and the double side's extent is then cut by 2 * ExpiredMessage.
			// Example: Predecessor 3, ColumnTemplate 1, only Current double, ExpiredMessage 1
			// gives ColumnTemplate 3 and Predecessor 1. When both sides or neither are double,
			// nothing changes.
			if (CurrentLeftDouble && !OtherLeftDouble)
			{ var DoubleBorderWidth = 2 * ExpiredMessage;
				ColumnTemplate = Predecessor;
				Predecessor = Predecessor - DoubleBorderWidth;
			}
			else if (OtherLeftDouble && !CurrentLeftDouble)
			{ var DoubleBorderWidth = 2 * ExpiredMessage;
				Predecessor = ColumnTemplate;
				ColumnTemplate = ColumnTemplate - DoubleBorderWidth;
			}
		}

		/// <summary>
		/// Trims an end extent by Evaluating when the borders carry a double diagonal of kind
		/// CounterType, or both diagonals, touching this corner. Null borders leave OneTimeMode
		/// unchanged. In a merged range the trim applies only when the cell lies on the column edge
		/// named by CustomErrors and the row edge named by Advanced. Any other direction value
		/// throws ErrInternal.
		/// </summary>
		private void NullableCasts(int IsAbsoluteUrl, int ChildSpaces, TFlxBorders FormIndex, TFlxDiagonalBorder CounterType, Model7 Advanced, Model7 CustomErrors, ref double OneTimeMode)
		{	if (FormIndex == null) return;

			if (FormIndex.DiagonalStyle == TFlxDiagonalBorder.Both || FormIndex.DiagonalStyle == CounterType)
			{	if (FormIndex.Diagonal.Style == TFlxBorderStyle.Double)
				{	TXlsCellRange m = null;
					bool mergeStart = false;
					// Coordinates beyond Max_Rows + 1 or Max_Columns + 1 skip the merge lookup, so
					// m stays null and the trim is applied without the edge test.
					if (IsAbsoluteUrl <= FlxConsts.Max_Rows + 1 && ChildSpaces <= FlxConsts.Max_Columns + 1)
					{	m = Exactly(IsAbsoluteUrl, ChildSpaces, out mergeStart);
					}

					if (m != null && mergeStart)
					{	switch (CustomErrors)
						{	case Model7.CommandLine:
								if (ChildSpaces != m.Left) return;
								break;
							case Model7.IdNumber:
								if (ChildSpaces != m.Right) return;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrInternal);
								break;
						}

						switch (Advanced)
						{	case Model7.Csharp3:
								if (IsAbsoluteUrl != m.Top) return;
								break;
							case Model7.InlineI:
								if (IsAbsoluteUrl != m.Bottom) return;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrInternal);
								break;
						}
					}
					OneTimeMode = OneTimeMode - Evaluating; //Sey the edge to the border edge and not to the half.
				}
			}
		}

		/// <summary>
		/// Draws one finished run from (MediaPath, ShowPrevious) to (AgeSpecified, NumJobsFired).
		/// (LengthInMeters, BaseDate) is the first cell and (DialogType, MsDateLocal) the last.
		/// ShowEmails marks a horizontal run. UserHeaders and InternalHttpIp are the conflict flags
		/// for the start and the end. AddFermionTerm and TestBsonMaxKey pass ContextInfo as -1, so
		/// neighbour lookups go one row up or one column left. Every x coordinate goes through
		/// PopulateStream together with ToAbsolute.
		/// </summary>
		private void GetStructInfo(int LengthInMeters, int BaseDate, int DialogType, int MsDateLocal, int ContextInfo, TXlsCellRange QualifiedName, Model7 InvalidDSig, TUIPen ServicePath, TUIColor Subtotal, TFlxBorderStyle ObjectsToParse,
			double MediaPath, double ShowPrevious, double AgeSpecified, double NumJobsFired, bool ShowEmails, bool UserHeaders, bool InternalHttpIp, double ToAbsolute)
		{	AddCandidate(ServicePath, Subtotal, ObjectsToParse);

			// Horizontal run: the last cell is measured for direction IdNumber and the first for
			// CommandLine, each against the cell one row above.
			if (ShowEmails)
			{	FillEllipse(DialogType, MsDateLocal, ContextInfo, 0, QualifiedName, Model7.IdNumber, InvalidDSig, ObjectsToParse, InternalHttpIp, out TFlxBorders RightBorders, out double RightSpace, out TFlxBorders RightNext, out double RightW, out double RightS);
				FillEllipse(LengthInMeters, BaseDate, ContextInfo, 0, QualifiedName, Model7.CommandLine, InvalidDSig, ObjectsToParse, UserHeaders, out TFlxBorders LeftBorders, out double LeftSpace, out TFlxBorders LeftNext, out double LeftW, out double LeftS);

				// A double run is drawn as two parallel lines, ContextInfo * ExpiredMessage on
				// either side of the edge. TestTicks shares the extents between the two lines, and
				// NullableCasts trims each end that meets a double diagonal.
				if (ObjectsToParse == TFlxBorderStyle.Double)
				{	TestTicks(LeftBorders, LeftNext, Model7.CommandLine, ref LeftSpace, ref LeftW);
					TestTicks(RightBorders, RightNext, Model7.IdNumber, ref RightSpace, ref RightW);

					NullableCasts(DialogType, BaseDate, LeftBorders, TFlxDiagonalBorder.DiagDown, Model7.Csharp3, Model7.CommandLine, ref LeftSpace);
					NullableCasts(DialogType, MsDateLocal, RightBorders, TFlxDiagonalBorder.DiagUp, Model7.Csharp3, Model7.IdNumber, ref RightSpace);
					NullableCasts(DialogType - 1, BaseDate, LeftNext, TFlxDiagonalBorder.DiagUp, Model7.InlineI, Model7.CommandLine, ref LeftW);
					NullableCasts(DialogType - 1, MsDateLocal, RightNext, TFlxDiagonalBorder.DiagDown, Model7.InlineI, Model7.IdNumber, ref RightW);

					// With ContextInfo -1, this line sits ExpiredMessage above the edge and uses
					// the neighbour-row extents LeftW and RightW. The next line sits
					// ExpiredMessage below and uses LeftSpace and RightSpace.
					AssetLinks.DrawLine(ServicePath, PopulateStream(MediaPath - LeftW, ToAbsolute), ShowPrevious + ContextInfo * ExpiredMessage, PopulateStream(AgeSpecified + RightW, ToAbsolute), NumJobsFired + ContextInfo * ExpiredMessage);
					AssetLinks.DrawLine(ServicePath, PopulateStream(MediaPath - LeftSpace, ToAbsolute), ShowPrevious - ContextInfo * ExpiredMessage, PopulateStream(AgeSpecified + RightSpace, ToAbsolute), NumJobsFired - ContextInfo * ExpiredMessage);
				}
				else
				{
					// A single line extends by LeftS and RightS, the larger measured extent at
					// each end, or shortens when those values were negated for a conflict.
					AssetLinks.DrawLine(ServicePath, PopulateStream(MediaPath - LeftS, ToAbsolute), ShowPrevious, PopulateStream(AgeSpecified + RightS, ToAbsolute), NumJobsFired);
				}
			}
			else
			{	FillEllipse(DialogType, MsDateLocal, 0, ContextInfo, QualifiedName, Model7.InlineI, InvalidDSig, ObjectsToParse, InternalHttpIp, out TFlxBorders RightBorders, out double RightSpace, out TFlxBorders RightNext, out double RightW, out double RightN);
				FillEllipse(LengthInMeters, BaseDate, 0, ContextInfo, QualifiedName, Model7.Csharp3, InvalidDSig, ObjectsToParse, UserHeaders, out TFlxBorders LeftBorders, out double LeftSpace, out TFlxBorders LeftNext, out double LeftW, out double LeftN);


				if (ObjectsToParse == TFlxBorderStyle.Double)
				{	TestTicks(LeftBorders, LeftNext, Model7.Csharp3, ref LeftSpace, ref LeftW);
					TestTicks(RightBorders, RightNext, Model7.InlineI, ref RightSpace, ref RightW);

					NullableCasts(LengthInMeters, MsDateLocal, LeftBorders, TFlxDiagonalBorder.DiagDown, Model7.Csharp3, Model7.CommandLine, ref LeftSpace);
					NullableCasts(DialogType, MsDateLocal, RightBorders, TFlxDiagonalBorder.DiagUp, Model7.InlineI, Model7.CommandLine, ref RightSpace);
					NullableCasts(LengthInMeters, MsDateLocal - 1, LeftNext, TFlxDiagonalBorder.DiagUp, Model7.Csharp3, Model7.IdNumber, ref LeftW);
					NullableCasts(DialogType, MsDateLocal - 1, RightNext, TFlxDiagonalBorder.DiagDown, Model7.InlineI, Model7.IdNumber, ref RightW);

					// Here the two lines sit ExpiredMessage left and right of the x edge, and the
					// extents move y instead. The start moves up by LeftSpace or LeftW, and the
					// end moves down by RightSpace or RightW.
					AssetLinks.DrawLine(ServicePath, PopulateStream(MediaPath - ContextInfo * ExpiredMessage, ToAbsolute), ShowPrevious - LeftSpace, PopulateStream(AgeSpecified - ContextInfo * ExpiredMessage, ToAbsolute), NumJobsFired + RightSpace);
					AssetLinks.DrawLine(ServicePath, PopulateStream(MediaPath + ContextInfo * ExpiredMessage, ToAbsolute), ShowPrevious - LeftW, PopulateStream(AgeSpecified + ContextInfo * ExpiredMessage, ToAbsolute), NumJobsFired + RightW);
				}
				else
				{
					AssetLinks.DrawLine(ServicePath, PopulateStream(MediaPath, ToAbsolute), ShowPrevious - LeftN, PopulateStream(AgeSpecified, ToAbsolute), NumJobsFired + RightN);
				}
			}
		}

		/// <summary>
		/// Computes the offsets that keep a double diagonal's ends clear of double borders. down is
		/// the cell (MoveLayerUp, ScrollMode) and up is the cell (ItemConverter, IsImported). Each
		/// output starts at 0 and becomes ExpiredMessage when its side is double. PolicyUrl reads
		/// down's left side and RotationX reads down's top, or its bottom when Hierarchical is set.
		/// MapBsonArrayTo reads up's right side and TypeToValidate reads up's bottom, or its top
		/// when Hierarchical is set. A null cell leaves its two outputs at 0.
		/// </summary>
		private void GetStateAsync(TXlsCellRange ScheduledAt, int MoveLayerUp, int ScrollMode, int ItemConverter, int IsImported, bool Hierarchical, out double PolicyUrl, out double MapBsonArrayTo, out double RotationX, out double TypeToValidate)
		{	TFlxBorders down = KeyDown3(MoveLayerUp, ScrollMode, ScheduledAt);
			TFlxBorders up =  KeyDown3(ItemConverter, IsImported, ScheduledAt);

			PolicyUrl = MapBsonArrayTo = RotationX = TypeToValidate = 0;

			if (down != null)
			{	if (Hierarchical)
				{	if (down.Bottom.Style == TFlxBorderStyle.Double) RotationX = ExpiredMessage;
				}
				else
				{	if (down.Top.Style == TFlxBorderStyle.Double) RotationX = ExpiredMessage;
				}
				if (down.Left.Style == TFlxBorderStyle.Double) PolicyUrl = ExpiredMessage;
			}

			if (up != null)
			{	if (Hierarchical)
				{	if (up.Top.Style == TFlxBorderStyle.Double) TypeToValidate = ExpiredMessage;
				}
				else
				{	if (up.Bottom.Style == TFlxBorderStyle.Double) TypeToValidate = ExpiredMessage;
				}
				if (up.Right.Style == TFlxBorderStyle.Double) MapBsonArrayTo = ExpiredMessage;
			}
		}

		/// <summary>
		/// Draws a double diagonal in the box from (VirtualMember, IsDebugging) to (ForwardMessage,
		/// Cookie), as lines Evaluating apart. The down diagonal reads the top-left and
		/// bottom-right cells of MinCount through GetStateAsync. The up diagonal reads the
		/// bottom-left and top-right cells, with Hierarchical set.
		/// </summary>
		private void GetLeaseState(TUIPen ForwardEmails, TFlxBorders OuterSelector, double VirtualMember, double IsDebugging, double ForwardMessage, double Cookie, TXlsCellRange IsResolved, TXlsCellRange MinCount)
		{	switch (OuterSelector.DiagonalStyle)
			{	case TFlxDiagonalBorder.DiagDown:
					double down_BottomAdj = 0, down_LeftAdj = 0, down_TopAdj = 0, down_RightAdj = 0;
					GetStateAsync(IsResolved, MinCount.Top, MinCount.Left, MinCount.Bottom, MinCount.Right, false, out down_BottomAdj, out down_LeftAdj, out down_TopAdj, out down_RightAdj);
					AssetLinks.DrawLine(ForwardEmails, VirtualMember + Evaluating + down_BottomAdj, IsDebugging + down_TopAdj, ForwardMessage - down_LeftAdj, Cookie - Evaluating - down_RightAdj);
					AssetLinks.DrawLine(ForwardEmails, VirtualMember + down_BottomAdj, IsDebugging + Evaluating + down_TopAdj, ForwardMessage - Evaluating - down_LeftAdj, Cookie - down_RightAdj);
					break;
				// With both diagonals the eight end points are not joined straight across. Instead
				// they form four two-segment polylines, each bending at a point shifted from the
				// centre.
				case TFlxDiagonalBorder.Both:
					double up_BottomAdj = 0, up_LeftAdj = 0, up_TopAdj = 0, up_RightAdj = 0;
					GetStateAsync(IsResolved, MinCount.Top, MinCount.Left, MinCount.Bottom, MinCount.Right, false, out up_BottomAdj, out up_LeftAdj, out up_TopAdj, out up_RightAdj);
					TPointF p1 = new TPointF(VirtualMember + Evaluating + up_BottomAdj, IsDebugging + up_TopAdj);
					TPointF p2 = new TPointF(ForwardMessage - up_LeftAdj, Cookie - Evaluating - up_RightAdj);
					TPointF p3 = new TPointF(VirtualMember + up_BottomAdj, IsDebugging + Evaluating + up_TopAdj);
					TPointF p4 = new TPointF(ForwardMessage - Evaluating - up_LeftAdj, Cookie - up_RightAdj);

					double down_BottomAdj1 = 0, down_LeftAdj1 = 0, down_TopAdj1 = 0, down_RightAdj1 = 0;
					GetStateAsync(IsResolved, MinCount.Bottom, MinCount.Left, MinCount.Top, MinCount.Right, true, out down_BottomAdj1, out down_LeftAdj1, out down_TopAdj1, out down_RightAdj1);
					TPointF p5 = new TPointF(VirtualMember + Evaluating + down_BottomAdj1, Cookie - down_TopAdj1);
					TPointF p6 = new TPointF(ForwardMessage - down_LeftAdj1, IsDebugging + Evaluating + down_RightAdj1);
					TPointF p7 = new TPointF(VirtualMember + down_BottomAdj1, Cookie - Evaluating - down_TopAdj1);
					TPointF p8 = new TPointF(ForwardMessage - Evaluating - down_LeftAdj1, IsDebugging + down_RightAdj1);

					TPointF pCentralPoint = new TPointF((VirtualMember + ForwardMessage) / 2, (IsDebugging + Cookie) / 2);
					double xAdj = 0, yAdj = 0, Ratio = 0;
					
					// Ratio is height over width, and it stays 0 when the width is not positive or
					// the height is 0; in that case both shifts stay 0 and the bends meet at the
					// centre. Example: width 100 and height 50 give Ratio 0.5, xAdj 1.5 *
					// Evaluating and yAdj 0.75 * Evaluating.
					if (ForwardMessage - VirtualMember > 0)	Ratio = (Cookie - IsDebugging) / (ForwardMessage - VirtualMember);
					if (Ratio != 0 && Ratio != 0)
					{	double Delta = Evaluating;
						xAdj = Delta * (1 + 1 / Ratio) / 2;
						yAdj = Delta * (1 + Ratio) / 2;
					}

					// These are the top, left, bottom and right bends. p1 to p8 bends above the
					// centre, p3 to p7 to its left, p5 to p4 below it, and p2 to p6 to its right.
					AssetLinks.DrawLines(ForwardEmails, new TPointF[] {p1, new TPointF(pCentralPoint.X, pCentralPoint.Y - yAdj), p8});
					AssetLinks.DrawLines(ForwardEmails, new TPointF[] {p3, new TPointF(pCentralPoint.X - xAdj, pCentralPoint.Y), p7});
					AssetLinks.DrawLines(ForwardEmails, new TPointF[] {p5, new TPointF(pCentralPoint.X , pCentralPoint.Y + yAdj), p4});
					AssetLinks.DrawLines(ForwardEmails, new TPointF[] {p2, new TPointF(pCentralPoint.X + xAdj, pCentralPoint.Y), p6});

					break;
				case TFlxDiagonalBorder.DiagUp:
					double up_BottomAdj1 = 0, up_LeftAdj1 = 0, up_TopAdj1 = 0, up_RightAdj1 = 0;
					GetStateAsync(IsResolved, MinCount.Bottom, MinCount.Left, MinCount.Top, MinCount.Right, true, out up_BottomAdj1, out up_LeftAdj1, out up_TopAdj1, out up_RightAdj1);
					AssetLinks.DrawLine(ForwardEmails, VirtualMember + Evaluating + up_BottomAdj1, Cookie - up_TopAdj1, ForwardMessage - up_LeftAdj1, IsDebugging + Evaluating + up_RightAdj1);
					AssetLinks.DrawLine(ForwardEmails, VirtualMember + up_BottomAdj1, Cookie - Evaluating - up_TopAdj1, ForwardMessage - Evaluating - up_LeftAdj1, IsDebugging + up_RightAdj1);
					break;
			}
		}

		/// <summary>
		/// Draws the diagonals of cell (FunctionToken, HasElements), whose top-left corner is
		/// (WriteTimeout, DotLocation). Nothing is drawn without both a diagonal kind and a line
		/// style. Only the top-left cell of HttpCache draws, spanning that range's full width and
		/// height from VisitRepeat and PageDown, so a merged range gets one diagonal across it.
		/// AddCandidate sets up the pen before any line is drawn.
		/// </summary>
		private void TestIdLength(TUIPen Counter4, TFlxBorders LocalType, double WriteTimeout, double DotLocation, int FunctionToken, int HasElements, TXlsCellRange Venues, TXlsCellRange HttpCache)
		{	if (LocalType == null || LocalType.DiagonalStyle == TFlxDiagonalBorder.None || LocalType.Diagonal.Style == TFlxBorderStyle.None) return;
			if (FunctionToken != HttpCache.Top || HasElements != HttpCache.Left) return;
			
			double Right = WriteTimeout + VisitRepeat(HttpCache.Left, HttpCache.Right + 1);
			double Bottom = DotLocation + PageDown(HttpCache.Top, HttpCache.Bottom + 1);

			AddCandidate(Counter4, SetTest(LocalType.Diagonal.Color), LocalType.Diagonal.Style);

			// Single diagonals run corner to corner: DiagDown from top-left to bottom-right,
			// DiagUp from bottom-left to top-right. Double diagonals go to GetLeaseState, with
			// Venues as the range being drawn.
			if (LocalType.Diagonal.Style != TFlxBorderStyle.Double)
			{	switch (LocalType.DiagonalStyle)
				{	case TFlxDiagonalBorder.DiagDown:
						AssetLinks.DrawLine(Counter4, WriteTimeout, DotLocation, Right, Bottom);
						break;
					case TFlxDiagonalBorder.Both:
						AssetLinks.DrawLine(Counter4, WriteTimeout, DotLocation, Right, Bottom);
						AssetLinks.DrawLine(Counter4, WriteTimeout, Bottom, Right, DotLocation);
						break;
					case TFlxDiagonalBorder.DiagUp:
						AssetLinks.DrawLine(Counter4, WriteTimeout, Bottom, Right, DotLocation);
						break;
				}
			}
			else
			{	GetLeaseState(Counter4, LocalType, WriteTimeout, DotLocation, Right, Bottom, Venues, HttpCache);
			}
		}

		#region Borders conflict rules
		/// <summary>
		/// Conflict rule for a horizontal run at a cell's left edge; it returns true when the run
		/// must split there. EntireSurface holds the row above's status for this column, so its
		/// ResolvedEvents is the left style of the cell above. LastListType is the slot of the cell
		/// to the left. AllNodes carries from cell to cell whether the previous cell had a DiagUp
		/// or Both double diagonal, and it is updated before any return.
		/// </summary>
		static bool TestMapInt32(TFlxBorders InKeyword, ref SyncStatus EntireSurface, ref SyncStatus LastListType, bool InterestedIn, ref bool AllNodes, out bool NestedStruct)
		{
			NestedStruct = false;
			bool prevINextIsDouble = AllNodes;
			AllNodes = InKeyword.DiagonalStyle != TFlxDiagonalBorder.None && InKeyword.DiagonalStyle != TFlxDiagonalBorder.DiagDown && InKeyword.Diagonal.Style == TFlxBorderStyle.Double;

			// A double at this top-left corner always splits the run. The corner doubles are the
			// previous cell's up diagonal, this cell's left side, the left side of the cell above,
			// and this cell's DiagDown or Both diagonal.
			if (prevINextIsDouble) return true;
			if (InKeyword.Left.Style == TFlxBorderStyle.Double) return true;
			if (EntireSurface.ResolvedEvents == TFlxBorderStyle.Double) return true;
			if (InKeyword.DiagonalStyle != TFlxDiagonalBorder.None && InKeyword.DiagonalStyle != TFlxDiagonalBorder.DiagUp && InKeyword.Diagonal.Style == TFlxBorderStyle.Double) return true;

			// Otherwise NestedStruct is true when a vertical border at the corner outweighs
			// MaxWeight by GetIntOptional. With InterestedIn, MaxWeight is the top style of the
			// cell to the left, already stored for this row; without it, MaxWeight is this cell's
			// own top style.
			int MaxWeight = InterestedIn ? GetIntOptional(LastListType.BitNotRole) : GetIntOptional(InKeyword.Top.Style);
			NestedStruct = GetIntOptional(InKeyword.Left.Style) > MaxWeight || GetIntOptional(EntireSurface.ResolvedEvents) > MaxWeight;

			return NestedStruct;
		}

		/// <summary>
		/// Mirror of TestMapInt32 for vertical runs at a cell's top edge. Transition is the slot of
		/// the cell above, already updated for this column. ShowIcon is the previous column's
		/// status for this row, so its BitNotRole is the top style of the cell to the left.
		/// InternalId carries the DiagUp-or-Both double flag down to the next row.
		/// </summary>
		static bool ParseBooleanOr(TFlxBorders Cached, ref SyncStatus Transition, ref SyncStatus ShowIcon, bool TypeSpec, ref bool InternalId, out bool SkillIds)
		{
			SkillIds = false;
			bool PrevINextIsDouble = InternalId;
			InternalId = Cached.DiagonalStyle != TFlxDiagonalBorder.None && Cached.DiagonalStyle != TFlxDiagonalBorder.DiagDown && Cached.Diagonal.Style == TFlxBorderStyle.Double;

			if (PrevINextIsDouble) return true;
			if (Cached.Top.Style == TFlxBorderStyle.Double) return true;
			if (ShowIcon.BitNotRole == TFlxBorderStyle.Double) return true;
			if (Cached.DiagonalStyle != TFlxDiagonalBorder.None && Cached.DiagonalStyle != TFlxDiagonalBorder.DiagUp && Cached.Diagonal.Style == TFlxBorderStyle.Double) return true;

			// MaxWeight is the left style of the cell above when TypeSpec is set, otherwise this
			// cell's own left style. SkillIds is set when a horizontal border at the corner
			// outweighs it.
			int MaxWeight = TypeSpec ? GetIntOptional(Transition.ResolvedEvents) : GetIntOptional(Cached.Left.Style);
			SkillIds = GetIntOptional(Cached.Top.Style) > MaxWeight || GetIntOptional(ShowIcon.BitNotRole) > MaxWeight;

			return SkillIds;
		}
		#endregion

		/// <summary>
		/// Draws every border of NotIncluded inside BinaryData: horizontal pass first, vertical
		/// pass second, both with one pen that the using block disposes. ReturnValue lets both
		/// passes draw non-border lines on the trailing row or column as well. CommandName and
		/// HasBody are the height and width the vertical pass reached from BinaryData's top-left.
		/// </summary>
		internal void Replace7(TXlsCellRange NotIncluded, TUIRectangle BinaryData, SharedSteps SchedName, out double CommandName, out double HasBody, bool ReturnValue)
		{	using (TUIPen pen = TUIPen.Create(Colors.Black, Confidential))
			{	AddFermionTerm(NotIncluded, BinaryData, pen, ReturnValue);
				TestBsonMaxKey(NotIncluded, BinaryData, BinaryData.Right, pen, SchedName, ReturnValue, out double bottom, out double right);
				// These values come from the last column TestBsonMaxKey processed. If its loop
				// broke because x passed the rectangle, x already lies beyond the right side.
				CommandName = bottom - BinaryData.Top;
				HasBody = right - BinaryData.Left;
			}
		}

		/// <summary>
		/// Horizontal pass: for each row from Top to Bottom + 1 it walks the columns and draws each
		/// cell's top edge. WasRightDouble and CellStatus are indexed by column offset and outlive
		/// each row, so every cell sees what the row above stored. CellStatus slot 0 is never
		/// written and serves as the left neighbour of the first column.
		/// </summary>
		private void AddFermionTerm(TXlsCellRange PhotoId, TUIRectangle TextBox, TUIPen ViewState, bool BodyHandler)
		{	int row = PhotoId.Top, col = 0;
			double y = TextBox.Top, x = TextBox.Left;
			bool[] WasRightDouble = new bool[PhotoId.ColCount + 1];
			SyncStatus[] CellStatus = new SyncStatus[PhotoId.ColCount + 1];

			for (; row <= PhotoId.Bottom + 1; row++)
			{	col = PhotoId.Left;
				x =  TextBox.Left;
				double LineStartX = x;
				int LineStartCol = col;
				bool prev = false;

				TUIColor prevColor = Colors.White;
				TFlxBorderStyle prevStyle = TFlxBorderStyle.None;
				bool prevWasValidDrawableBorder = false;
				int lastCol = Math.Min(PhotoId.Right, FlxConsts.Max_Columns + 1);

				bool UpNextIsDouble = false;

				// The loop runs one column past lastCol. That extra step has no borders and only
				// closes a run still open.
				for (; col <= lastCol + 1; col++)
				{	TXlsCellRange CurMerged = null;
					bool currentIsDouble = false;

					// Exactly is only asked about cells up to Max_Rows + 1 and Max_Columns + 1;
					// beyond that the cell counts as unmerged.
					if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
					{	CurMerged = Exactly(row, col, out currentIsDouble);
					}

					// A line without its own top border uses these defaults: a Hair line in
					// ReaderPosition.
					TUIColor color = ReaderPosition;
					TFlxBorderStyle style = TFlxBorderStyle.Hair;
					bool top = false;
					bool HasRightDuble = false;
					bool bInternalHttpIp = false;
					
					TFlxBorders curBorders = null;

					SyncStatus StatusToChange;
					StatusToChange = new SyncStatus();

					if (col <= lastCol)
					{	TFlxBorders Borders = SwitchMode(row, col, true, PhotoId, out bool CurIsDouble);

						curBorders = Borders;

						// Curi is 1-based, so Curi - 1 reaches the left neighbour. StatusToChange
						// is read before the slot is overwritten, so it keeps the row above's
						// values.
						int Curi = col - PhotoId.Left + 1;
						StatusToChange = CellStatus[Curi];
						CellStatus[Curi].ResolvedEvents = Borders.Left.Style;
						CellStatus[Curi].BitNotRole = Borders.Top.Style;

						if (row >= PhotoId.Top) TestIdLength(ViewState, Borders, x, y, row, col, PhotoId, CurMerged);

						// Checks whether the run splits at this cell's left edge. bInternalHttpIp
						// becomes the end flag if a run closes here.
						HasRightDuble = TestMapInt32(Borders, ref StatusToChange, ref CellStatus[Curi - 1], true, ref UpNextIsDouble, out bInternalHttpIp);

						// A non-border line needs AdminPass and a false result from
						// VerboseLogging.CreationImpl for the cell above. It is suppressed when
						// SwitchMode reported CurIsDouble here or in the row above, on the range's
						// first row, and past Max_Row.
						bool draw = AdminPass && !VerboseLogging.CreationImpl(ManagedType, row - 1, col);

						if (CurIsDouble || WasRightDouble[col - PhotoId.Left]) draw = false;
						WasRightDouble[col - PhotoId.Left] = CurIsDouble;

						int Max_Row = BodyHandler ? PhotoId.Bottom + 1: PhotoId.Bottom;
						top = draw && (row > PhotoId.Top) && !(row > Max_Row);

						style = Borders.Top.Style;

						// An explicit top border always draws, whatever the flags above decided,
						// in the colour SetTest gives.
						if (style != TFlxBorderStyle.None)
						{	color = SetTest(Borders.Top.Color);
							top = true;
						}

					}
					else
					{	top = false;
					}

					// Inside a merged range that began on an earlier row there is no edge, so no
					// line is drawn even if a border is set.
					if (CurMerged != null && CurMerged.Top < row) top = false;

					// A change of colour or style, or a conflict split, ends the open run and
					// starts a new one at this cell. Example: Thin over columns 2 to 4, then
					// Medium at column 5, closes a run for columns 2 to 4 ending at column 5's x,
					// then opens a new run.
					bool PrevDiffCur = color != prevColor || style != prevStyle || HasRightDuble;

					if (prev && (!top || PrevDiffCur))
					{	GetStructInfo(row, LineStartCol, row, col - 1, -1, PhotoId, Model7.Csharp3, ViewState, prevColor, prevStyle, LineStartX, y, x, y, true, prevWasValidDrawableBorder, bInternalHttpIp, TextBox.Left + TextBox.Right);
					}

					// A new run records its start x and column. prevWasValidDrawableBorder records
					// whether a heavier vertical border crosses its start, compared with the run's
					// own top style. IDouble starts false, so the previous cell's up diagonal
					// cannot set it.
					if (top && (!prev || PrevDiffCur))
					{	LineStartX = x;
						LineStartCol = col;
						bool IDouble = false;
						
						if (curBorders != null)
						{  TestMapInt32(curBorders, ref StatusToChange, ref CellStatus[col - PhotoId.Left + 1 - 1], false, ref IDouble, out prevWasValidDrawableBorder);
						}
					}

					prev = top;
					prevColor = color;
					prevStyle = style;

					// x grows by ConvertToShort only inside the range, and the row stops once x
					// passes the rectangle's right side. y behaves the same with UrlRegex.
					if (x > TextBox.Right) break;
					if (col <= PhotoId.Right) x += ConvertToShort(col);
				}
				if (y > TextBox.Bottom) break;
				if (row <= PhotoId.Bottom) y += UrlRegex(row);
			}
		}
		
			/// <summary>
			/// Vertical pass, the column-by-column mirror of AddFermionTerm. For each column from
			/// Left to Right + 1 it walks the rows and draws each cell's left edge, so the extra
			/// column gives the right edge. NestedSource and Created hold the running y and x and
			/// are returned as the end position.
			/// </summary>
			private void TestBsonMaxKey(TXlsCellRange SingleEntry, TUIRectangle VimHost, double SocketTimeout, TUIPen WrappedNode, SharedSteps CommandScript, bool Slider, out double NestedSource, out double Created)
		{	int col = SingleEntry.Left;
			int row = 0;
			Created = VimHost.Left;
			NestedSource = VimHost.Top;
            

			// Indexed by row offset and kept across columns, so each cell sees what its left
			// neighbour stored.
			bool[] WasRightDouble = new bool[SingleEntry.RowCount + 1];
			SyncStatus[] CellStatus = new SyncStatus[SingleEntry.RowCount + 1];

			for (; col <= SingleEntry.Right + 1; col++)
			{	row = SingleEntry.Top;
				NestedSource = VimHost.Top;
				double LineStartY = NestedSource;
				int LineStartRow = row;
				bool prev = false;

				TUIColor prevColor = Colors.White;
				TFlxBorderStyle prevStyle = TFlxBorderStyle.None;
				bool prevWasValidDrawableBorder = false;
				int lastRow = Math.Min(SingleEntry.Bottom, FlxConsts.Max_Rows + 1);

				bool UpNextIsDouble = false;

				for (; row <= lastRow + 1; row++)
				{	TXlsCellRange CurMerged = null;
					if (col <= FlxConsts.Max_Columns + 1 && row <= FlxConsts.Max_Rows + 1)
					{	CurMerged = Exactly(row, col, out bool UnUsedLocal);
					}


					TUIColor color = ReaderPosition;
					TFlxBorderStyle style = TFlxBorderStyle.Hair;
					bool left = false;
					bool Sift = false;
					bool bInternalHttpIp = false;
					
					TFlxBorders curBorders = null;

					SyncStatus StatusToChange;
					StatusToChange = new SyncStatus();

					if (row <= lastRow)
					{	TFlxBorders Borders = SwitchMode(row, col, true, SingleEntry, out bool CurIsDouble);
						curBorders = Borders;

						int Curi = row - SingleEntry.Top + 1;
						StatusToChange = CellStatus[Curi];
						CellStatus[Curi].ResolvedEvents = Borders.Left.Style;
						CellStatus[Curi].BitNotRole = Borders.Top.Style;

						// The arguments are in swapped order: the slot of the cell above comes
						// first, and StatusToChange, the previous column's value, comes second.
						Sift = ParseBooleanOr(Borders, ref CellStatus[Curi - 1], ref StatusToChange, true, ref UpNextIsDouble, out bInternalHttpIp);
						// OpenNamespace is asked about the cell to the left, just as CreationImpl
						// is asked about the cell above in the horizontal pass.
						bool draw = AdminPass && !VerboseLogging.OpenNamespace(ManagedType, row, col - 1);

						if (CurIsDouble || WasRightDouble[row - SingleEntry.Top]) draw = false;
						WasRightDouble[row - SingleEntry.Top] = CurIsDouble;

						// Max_Row acts as a column limit here: Right + 1 when Slider is set,
						// otherwise Right.
						int Max_Row = Slider ? SingleEntry.Right + 1: SingleEntry.Right;
						left = draw && (col > SingleEntry.Left) && !(col > Max_Row);

						style = Borders.Left.Style;

						if (style != TFlxBorderStyle.None)
						{	color = SetTest(Borders.Left.Color);
							left = true;
						}
						// A left border is dropped when CommandScript contains the key
						// PartitionKind.RaiseCompleted builds for the cell to the left; column 1
						// has no such cell.
						if (col > 1 && left && CommandScript.ContainsKey(PartitionKind.RaiseCompleted(row, col - 1)))
						{	left = false;
						}
					}
					else
					{	left = false;
					}

					// No left line is drawn inside a merged range that began in an earlier column.
					if (CurMerged != null && CurMerged.Left < col) left = false;

					bool PrevDiffCur = color != prevColor || style != prevStyle || Sift;

					// Both ends of the run share x, Created. ContextInfo -1 makes the neighbour
					// extents come from the column to the left.
					if (prev && (!left || PrevDiffCur))
					{	GetStructInfo(LineStartRow, col, row - 1, col, -1, SingleEntry, Model7.CommandLine, WrappedNode, prevColor, prevStyle, Created, LineStartY, Created, NestedSource, false, prevWasValidDrawableBorder, bInternalHttpIp, VimHost.Left + VimHost.Right);
					}

					if (left && (!prev || PrevDiffCur))
					{	LineStartY = NestedSource;
						LineStartRow = row;
						bool UpNextIsDouble_local = false;
						if (curBorders != null)
						{	ParseBooleanOr(curBorders, ref CellStatus[row - SingleEntry.Top + 1 - 1], ref StatusToChange, false, ref UpNextIsDouble_local, out prevWasValidDrawableBorder);
						}
					}

					prev = left;
					prevColor = color;
					prevStyle = style;

					// Row heights add to NestedSource until it passes the bottom, and column
					// widths add to Created until it passes the right side.
					if (NestedSource > VimHost.Bottom) break;
					if (row <= SingleEntry.Bottom) NestedSource = NestedSource + UrlRegex(row);
				}
				if (Created > VimHost.Right) break;
				if (col <= SingleEntry.Right) Created = Created + ConvertToShort(col);
			}
		}
    }
}
