/*
 * Draws the cell borders of a sheet range onto TableHeap. IsFixed first runs AddBuilder, which
 * walks the range row by row to draw horizontal border runs and each cell's diagonal. It then runs
 * TryGetOneEntry, which walks the range column by column to draw the vertical runs. Each walk
 * joins neighbouring cells with equal color and style into one run and hands the run to
 * GetBsonBuilder. GetBsonBuilder gets each end's trim or extension from TryDeleteIndex, and for
 * double borders adjusts both strokes through AddData and TestNor. Diagonals go through
 * IsRegistered, and double ones are drawn by Uninstall with end corrections from HasNewUrl.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class JTokenType : BranchingType
	{
		/// <summary>
		/// Works out how far one end of a run moves, for the cell at row DelaySign, column
		/// ShowSpinner and for its neighbour DayEntryHTML rows and Geolocation columns away.
		/// ServiceCfg and DefaultSchema are GetMetaObject's values on side UnsafeToken for the cell
		/// and for the neighbour. AllowNullItems is the larger of the two, and LongCaption and
		/// InputDateTime are the two cells' borders. GetBsonBuilder passes HandleSize as the delta
		/// in one direction and 0 in the other, so the neighbour is the cell across the line being
		/// drawn.
		/// </summary>
		private void TryDeleteIndex(int DelaySign, int ShowSpinner, int DayEntryHTML, int Geolocation, TXlsCellRange IsEditing, BsonChunk UnsafeToken, BsonChunk CatchClauses, TFlxBorderStyle Privacy, bool ShowNext, out TFlxBorders LongCaption, out double ServiceCfg, out TFlxBorders InputDateTime, out double DefaultSchema, out double AllowNullItems)
		{
			LongCaption = ToLineRange(DelaySign, ShowSpinner, IsEditing);
			ServiceCfg = GetMetaObject(LongCaption, UnsafeToken);
			InputDateTime = null;
			// Valid rows are 1..Max_Rows + 1 and valid columns 1..Max_Columns + 1. A neighbour
			// outside that span leaves InputDateTime null, and DefaultSchema then keeps the cell's
			// own value.
			if (DelaySign + DayEntryHTML >= 1 && DelaySign + DayEntryHTML <= FlxConsts.Max_Rows + 1 && ShowSpinner + Geolocation >= 1 && ShowSpinner + Geolocation <= FlxConsts.Max_Columns + 1)
			{
				InputDateTime = ToLineRange(DelaySign + DayEntryHTML, ShowSpinner + Geolocation, IsEditing);
			}

			DefaultSchema = ServiceCfg;
			if (InputDateTime != null) DefaultSchema = GetMetaObject(InputDateTime, UnsafeToken);

			AllowNullItems = Math.Max(DefaultSchema, ServiceCfg);
			if(ShowNext)
			{
				// Callers subtract these values at a run's start and add them at its end, so a
				// positive value lengthens the run. ShowNext negates them and takes off a further
				// 0.36 of FinishButton, which IsFixed also uses as the pen width, so the end is
				// pulled back instead. For example, 1 with FinishButton 1 becomes -1.36.
				AllowNullItems = -AllowNullItems - 0.36 * FinishButton;
				DefaultSchema = -DefaultSchema - 0.36 * FinishButton;
				ServiceCfg = -ServiceCfg - 0.36 * FinishButton;
			}
			else
			{
				// IsModal and IfToken tell whether the cell and its neighbour have a double border
				// on side UnsafeToken.
				bool IsModal = GetSystemStats(LongCaption, UnsafeToken).Style == TFlxBorderStyle.Double;
				bool IfToken = InputDateTime != null && GetSystemStats(InputDateTime, UnsafeToken).Style == TFlxBorderStyle.Double;

				bool AllowNonAsciiCharacters = false;
				// PositionMenu looks one cell further along UnsafeToken for a double border on
				// side CatchClauses. It is asked only when the run itself is not double and
				// exactly one of the two sides is double.
				if (Privacy != TFlxBorderStyle.Double && IsModal ^ IfToken) AllowNonAsciiCharacters = PositionMenu(DelaySign, ShowSpinner, IsEditing, UnsafeToken, CatchClauses);

				// All three values drop when at least two of the three checks hold. Since the
				// third check is only made in the exclusive case, that means both sides are
				// double, or one side and the continuing cell. For example, 1.5 with IsSynthetic
				// 0.5 becomes 0.5.
				if (IsModal && IfToken || IsModal && AllowNonAsciiCharacters || IfToken && AllowNonAsciiCharacters)
				{
					double offset = 2 * IsSynthetic;

					AllowNullItems -= offset;
					DefaultSchema -= offset;
					ServiceCfg -= offset;
				}
			}
		}

		/// <summary>
		/// Steps one cell from (HourlyWage, HasReturnLabel) in the direction Yellow names:
		/// JumpListRaw is column - 1, Dict1 column + 1, FlagVirtual row - 1 and Latest row + 1, and
		/// any other value stays on the cell. It then tells whether that cell's border on side
		/// TargetForm is double. A step outside rows 1..Max_Rows + 1 or columns 1..Max_Columns + 1
		/// returns false.
		/// </summary>
		private bool PositionMenu(int HourlyWage, int HasReturnLabel, TXlsCellRange ViewBag, BsonChunk Yellow, BsonChunk TargetForm)
		{
			int olda = 0;
			int oldc = 0;

			switch (Yellow)
			{
				case BsonChunk.JumpListRaw: oldc = -1; break;
				case BsonChunk.Dict1: oldc = 1; break;
				case BsonChunk.FlagVirtual: olda = -1; break;
				case BsonChunk.Latest: olda = 1; break;
			}

			if (HourlyWage + olda >= 1 && HourlyWage + olda <= FlxConsts.Max_Rows + 1 && HasReturnLabel + oldc >= 1 && HasReturnLabel + oldc <= FlxConsts.Max_Columns + 1)
				return GetSystemStats(ToLineRange(HourlyWage + olda, HasReturnLabel + oldc, ViewBag), TargetForm).Style == TFlxBorderStyle.Double;

			return false;
		}

		/// <summary>
		/// Gives the two strokes of a double run their own end values: ListenPort for the cell
		/// NoOptimization and NoElement for the neighbour ContextColumn, and a null ContextColumn
		/// counts as not double. When only one of them is double on side CommandSuffix, the other
		/// stroke takes its value and its own is cut by 2 * IsSynthetic. For example, ListenPort 3,
		/// NoElement 1, IsSynthetic 0.5 with only the cell double gives NoElement 3 and ListenPort
		/// 2. When both or neither are double, nothing changes.
		/// </summary>
		private void AddData(TFlxBorders NoOptimization, TFlxBorders ContextColumn, BsonChunk CommandSuffix,ref double ListenPort, ref double NoElement)
		{
			bool Custom = GetSystemStats(NoOptimization, CommandSuffix).Style == TFlxBorderStyle.Double;
			bool CustomOld = ContextColumn != null && GetSystemStats(ContextColumn, CommandSuffix).Style == TFlxBorderStyle.Double;
			if (Custom && !CustomOld)
			{
				double iDoublLineOffset = 2 * IsSynthetic;
				NoElement = ListenPort;
				ListenPort = ListenPort - iDoublLineOffset;
			}
			else
				if (CustomOld && !Custom)
				{
					double iDoublLineOffset = 2 * IsSynthetic;
					ListenPort = NoElement;
					NoElement = NoElement - iDoublLineOffset;
				}
		}

		/// <summary>
		/// Cuts one stroke end by RecursionLimit when the cell at (CharValue, VolumeInfo) has a
		/// double diagonal of kind RefireCount or Both. A null IsUnix leaves InternalId unchanged.
		/// In a merged range the cut applies only at the corner named by HttpPort (JumpListRaw is
		/// the left edge, Dict1 the right) and by Contexts (FlagVirtual is the top, Latest the
		/// bottom). Any other direction value raises ErrInternal.
		/// </summary>
		private void TestNor(int CharValue, int VolumeInfo, TFlxBorders IsUnix, TFlxDiagonalBorder RefireCount, BsonChunk Contexts, BsonChunk HttpPort, ref double InternalId)
		{
			if (IsUnix == null) return;
			if (IsUnix.DiagonalStyle == TFlxDiagonalBorder.Both || IsUnix.DiagonalStyle == RefireCount)
				if (IsUnix.Diagonal.Style == TFlxBorderStyle.Double)
			{
				TXlsCellRange Range = null;
				bool IsMergedCell = false;
				// Beyond Max_Rows + 1 or Max_Columns + 1, GetCommit is not called, Range stays
				// null and the cell is handled as unmerged.
				if (CharValue <= FlxConsts.Max_Rows + 1 &&
				VolumeInfo <= FlxConsts.Max_Columns + 1)
				{
					Range = GetCommit(CharValue, VolumeInfo, out IsMergedCell);
				}
				if (Range != null && IsMergedCell)
				{
					switch (HttpPort)
					{
						case BsonChunk.JumpListRaw:
							if (VolumeInfo != Range.Left) return;
							break;
						case BsonChunk.Dict1:
							if (VolumeInfo != Range.Right) return;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrInternal);
							break;
					}
					switch (Contexts)
					{
						case BsonChunk.FlagVirtual:
							if (CharValue != Range.Top) return;
							break;
						case BsonChunk.Latest:
							if (CharValue != Range.Bottom) return;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrInternal);
							break;
					}
				}
				InternalId -= RecursionLimit;
			}
		}

		/// <summary>
		/// Draws one border run. When ShowTitleBar is set the run is horizontal: from column
		/// UseV1MD5 to Bootstrapper, from x FoundRoutes to OsVersion, at y AdapterType. Otherwise
		/// it is vertical: from row TopLeftPoint to WasDisposed, from y AdapterType to HasElements,
		/// at x FoundRoutes. HandleSize is the step to the cell across the line, MaximumSize the
		/// side being drawn, and IntProperty and CompletionTime the ShowNext flags for the start
		/// and the end. Every x goes through Invert with Snapshot.
		/// </summary>
		private void GetBsonBuilder(int TopLeftPoint, int UseV1MD5, int WasDisposed, int Bootstrapper, int HandleSize, TXlsCellRange AllFolders, BsonChunk MaximumSize, TUIPen ExpiresColumn, TUIColor Dropped, TFlxBorderStyle SmtpServer, double FoundRoutes, double AdapterType, double OsVersion, double HasElements, bool ShowTitleBar, bool IntProperty, bool CompletionTime, double Snapshot)
		{
			// TestOkMissing gets the pen with the run's color and style before any line is drawn.
			TestOkMissing(ExpiresColumn, Dropped, SmtpServer);
			if ((ShowTitleBar))
			{
				TFlxBorders MaxVal;
				double TopBorder;
				TFlxBorders BottomBorder;
				double OldTopBorder;
				double OldBottomBorder;
				// The end cell is measured toward Dict1 and the start cell toward JumpListRaw,
				// each against the cell HandleSize rows away.
				TryDeleteIndex(WasDisposed, Bootstrapper, HandleSize, 0, AllFolders, BsonChunk.Dict1, MaximumSize, SmtpServer, CompletionTime, out MaxVal, out TopBorder, out BottomBorder, out OldTopBorder, out OldBottomBorder);
				TFlxBorders MaxVal2;
				double BottomBorder2;
				TFlxBorders TopBorder2;
				double OldBottomBorder2;
				double OldTopBorder2;
				TryDeleteIndex(TopLeftPoint, UseV1MD5, HandleSize, 0, AllFolders, BsonChunk.JumpListRaw, MaximumSize, SmtpServer, IntProperty, out MaxVal2, out BottomBorder2, out TopBorder2, out OldBottomBorder2, out OldTopBorder2);
				// A double run is drawn as two strokes, one at y + HandleSize * IsSynthetic and
				// one opposite. The first uses the neighbour's end values (OldBottomBorder2,
				// OldTopBorder) and the second the cell's own (BottomBorder2, TopBorder).
				if (SmtpServer == TFlxBorderStyle.Double)
				{
					AddData(MaxVal2, TopBorder2, BsonChunk.JumpListRaw, ref BottomBorder2, ref OldBottomBorder2);
					AddData(MaxVal, BottomBorder, BsonChunk.Dict1, ref TopBorder, ref OldTopBorder);
					// Each TestNor call names the diagonal that passes through that corner:
					// DiagDown at a top-left or bottom-right corner, DiagUp at a top-right or
					// bottom-left one.
					TestNor(WasDisposed, UseV1MD5, MaxVal2, TFlxDiagonalBorder.DiagDown, BsonChunk.FlagVirtual, BsonChunk.JumpListRaw, ref BottomBorder2);
					TestNor(WasDisposed, Bootstrapper, MaxVal, TFlxDiagonalBorder.DiagUp, BsonChunk.FlagVirtual, BsonChunk.Dict1, ref TopBorder);
					TestNor(WasDisposed - 1, UseV1MD5, TopBorder2, TFlxDiagonalBorder.DiagUp, BsonChunk.Latest, BsonChunk.JumpListRaw, ref OldBottomBorder2);
					TestNor(WasDisposed - 1, Bootstrapper, BottomBorder, TFlxDiagonalBorder.DiagDown, BsonChunk.Latest, BsonChunk.Dict1, ref OldTopBorder);
					TableHeap.DrawLine(ExpiresColumn, Invert(FoundRoutes - OldBottomBorder2, Snapshot), AdapterType + HandleSize * IsSynthetic, Invert(OsVersion + OldTopBorder, Snapshot), HasElements + HandleSize * IsSynthetic);
					TableHeap.DrawLine(ExpiresColumn, Invert(FoundRoutes - BottomBorder2, Snapshot), AdapterType - HandleSize * IsSynthetic, Invert(OsVersion + TopBorder, Snapshot), HasElements - HandleSize * IsSynthetic);
				}
				else
				{
					// A single stroke takes the larger of the two cells' values at each end.
					TableHeap.DrawLine(ExpiresColumn, Invert(FoundRoutes - OldTopBorder2, Snapshot), AdapterType, Invert(OsVersion + OldBottomBorder, Snapshot), HasElements);
				}
			}
			else
			{
				TFlxBorders MaxVal;
				double TopBorder;
				TFlxBorders BottomBorder;
				double OldTopBorder;
				double OldBottomBorder;
				// Here the column delta is HandleSize, so the neighbour sits beside the line. The
				// end row is measured toward Latest and the start row toward FlagVirtual.
				TryDeleteIndex(WasDisposed, Bootstrapper, 0, HandleSize, AllFolders, BsonChunk.Latest, MaximumSize, SmtpServer, CompletionTime, out MaxVal, out TopBorder, out BottomBorder, out OldTopBorder, out OldBottomBorder);
				TFlxBorders MaxVal2;
				double BottomBorder2;
				TFlxBorders TopBorder2;
				double OldBottomBorder2;
				double OldTopBorder2;
				TryDeleteIndex(TopLeftPoint, UseV1MD5, 0, HandleSize, AllFolders, BsonChunk.FlagVirtual, MaximumSize, SmtpServer, IntProperty, out MaxVal2, out BottomBorder2, out TopBorder2, out OldBottomBorder2, out OldTopBorder2);

				if (SmtpServer == TFlxBorderStyle.Double)
				{
					AddData(MaxVal2, TopBorder2, BsonChunk.FlagVirtual, ref BottomBorder2, ref OldBottomBorder2);
					AddData(MaxVal, BottomBorder, BsonChunk.Latest, ref TopBorder, ref OldTopBorder);
					TestNor(TopLeftPoint, Bootstrapper, MaxVal2, TFlxDiagonalBorder.DiagDown, BsonChunk.FlagVirtual, BsonChunk.JumpListRaw, ref BottomBorder2);
					TestNor(WasDisposed, Bootstrapper, MaxVal, TFlxDiagonalBorder.DiagUp, BsonChunk.Latest, BsonChunk.JumpListRaw, ref TopBorder);
					TestNor(TopLeftPoint, Bootstrapper - 1, TopBorder2, TFlxDiagonalBorder.DiagUp, BsonChunk.FlagVirtual, BsonChunk.Dict1, ref OldBottomBorder2);
					TestNor(WasDisposed, Bootstrapper - 1, BottomBorder, TFlxDiagonalBorder.DiagDown, BsonChunk.Latest, BsonChunk.Dict1, ref OldTopBorder);
					// The strokes sit HandleSize * IsSynthetic on either side of x FoundRoutes.
					// The cell's values move the stroke on its side, and the neighbour's values
					// move the other.
					TableHeap.DrawLine(ExpiresColumn, Invert(FoundRoutes - HandleSize * IsSynthetic, Snapshot), AdapterType - BottomBorder2, Invert(OsVersion - HandleSize * IsSynthetic, Snapshot), HasElements + TopBorder);
					TableHeap.DrawLine(ExpiresColumn, Invert(FoundRoutes + HandleSize * IsSynthetic, Snapshot), AdapterType - OldBottomBorder2, Invert(OsVersion + HandleSize * IsSynthetic, Snapshot), HasElements + OldTopBorder);
				}
				else
				{
					TableHeap.DrawLine(ExpiresColumn, Invert(FoundRoutes, Snapshot), AdapterType - OldTopBorder2, Invert(OsVersion, Snapshot), HasElements + OldBottomBorder);
				}
			}
		}

		/// <summary>
		/// Reports, as IsSynthetic or 0, which borders of two corner cells are double. Cell 1 at
		/// (DateTimeUtc, CanAccept) sets QuoteName from its left border and CustomerName from its
		/// top, or from its bottom when UndoPrimitives is set. Cell 2 at (LastExtent, SpaWaxing)
		/// sets FeatureArgs from its right border and FollowUpDays from its bottom, or from its top
		/// when UndoPrimitives is set. A cell with null borders leaves both of its outputs at 0.
		/// </summary>
		private void HasNewUrl(TXlsCellRange OptionName, int DateTimeUtc, int CanAccept, int LastExtent, int SpaWaxing, bool UndoPrimitives, out double QuoteName, out double FeatureArgs, out double CustomerName, out double FollowUpDays)
		{
			TFlxBorders Cell1Borders = ToLineRange(DateTimeUtc, CanAccept, OptionName);
			TFlxBorders Cell2Borders = ToLineRange(LastExtent, SpaWaxing, OptionName);

			QuoteName = 0;
			FeatureArgs = 0;
			CustomerName = 0;
			FollowUpDays = 0;

			if (Cell1Borders != null)
			{
				if(UndoPrimitives)
				{
					if (Cell1Borders.Bottom.Style == TFlxBorderStyle.Double) CustomerName = IsSynthetic;
				}
				else
				{
					if (Cell1Borders.Top.Style == TFlxBorderStyle.Double) CustomerName = IsSynthetic; //Top border, mirrored version of below.
				}

				if (Cell1Borders.Left.Style == TFlxBorderStyle.Double) QuoteName = IsSynthetic;
			}

			if (Cell2Borders != null)
			{
				if(UndoPrimitives)
				{
					if (Cell2Borders.Top.Style == TFlxBorderStyle.Double) FollowUpDays = IsSynthetic;
				}
				else
				{
					if (Cell2Borders.Bottom.Style == TFlxBorderStyle.Double) FollowUpDays = IsSynthetic;
				}
				if (Cell2Borders.Right.Style == TFlxBorderStyle.Double) FeatureArgs = IsSynthetic;
			}
		}

		/// <summary>
		/// Draws a double diagonal across the box from (LinkMetaData, WriteLineImpl) to (QuoteChar,
		/// IsDefinition) as two strokes RecursionLimit apart. HasNewUrl, run on corner cells of
		/// JobStoreClass, supplies corrections that move each stroke end off the double borders of
		/// those cells. A DiagonalStyle outside the three cases draws nothing.
		/// </summary>
		private void Uninstall(TUIPen StateValue, TFlxBorders ImageLoader, double LinkMetaData, double WriteLineImpl, double QuoteChar, double IsDefinition, TXlsCellRange Pencil, TXlsCellRange JobStoreClass)
		{
			TFlxDiagonalBorder Diagonal = ImageLoader.DiagonalStyle;
			switch (Diagonal)
			{
				case TFlxDiagonalBorder.DiagDown:
					{
						double LeftCorrection = 0;
						double TopCorrection = 0;
						double RightCorrection = 0;
						double BottomCorrection = 0;
						HasNewUrl(Pencil, JobStoreClass.Top, JobStoreClass.Left, JobStoreClass.Bottom, JobStoreClass.Right, false, out LeftCorrection, out TopCorrection, out RightCorrection, out BottomCorrection);
						TableHeap.DrawLine(StateValue, LinkMetaData + RecursionLimit + LeftCorrection, WriteLineImpl + RightCorrection, QuoteChar - TopCorrection, IsDefinition - RecursionLimit - BottomCorrection);
						TableHeap.DrawLine(StateValue, LinkMetaData + LeftCorrection, WriteLineImpl + RecursionLimit + RightCorrection, QuoteChar - RecursionLimit - TopCorrection, IsDefinition - BottomCorrection);
						break;
					}
				case TFlxDiagonalBorder.Both:
					{
						double LeftCorrection = 0;
						double TopCorrection = 0;
						double RightCorrection = 0;
						double BottomCorrection = 0;
						HasNewUrl(Pencil, JobStoreClass.Top, JobStoreClass.Left, JobStoreClass.Bottom, JobStoreClass.Right, false, out LeftCorrection, out TopCorrection, out RightCorrection, out BottomCorrection);

						TPointF P0 = new TPointF(LinkMetaData + RecursionLimit + LeftCorrection, WriteLineImpl + RightCorrection);
						TPointF P1 = new TPointF(QuoteChar - TopCorrection, IsDefinition - RecursionLimit - BottomCorrection);
						TPointF P2 = new TPointF(LinkMetaData + LeftCorrection, WriteLineImpl + RecursionLimit + RightCorrection);
						TPointF P3 = new TPointF(QuoteChar - RecursionLimit - TopCorrection, IsDefinition - BottomCorrection);

						// The up diagonal uses the bottom-left and top-right cells with
						// UndoPrimitives set, and reuses the same correction variables for P4..P7.
						HasNewUrl(Pencil, JobStoreClass.Bottom, JobStoreClass.Left, JobStoreClass.Top, JobStoreClass.Right, true, out LeftCorrection, out TopCorrection, out RightCorrection, out BottomCorrection);

						TPointF P4 = new TPointF(LinkMetaData + RecursionLimit + LeftCorrection, IsDefinition - RightCorrection);
						TPointF P5 = new TPointF(QuoteChar - TopCorrection, WriteLineImpl + RecursionLimit + BottomCorrection);
						TPointF P6 = new TPointF(LinkMetaData + LeftCorrection, IsDefinition - RecursionLimit - RightCorrection);
						TPointF P7 = new TPointF(QuoteChar - RecursionLimit - TopCorrection, WriteLineImpl + BottomCorrection);
						TPointF PM = new TPointF((LinkMetaData + QuoteChar) / 2, (WriteLineImpl + IsDefinition) / 2);

						double HO = 0;
						double HO2 = 0;
						double max = 0;
						// max is the box's height over its width, and HO and HO2 move the bend
						// points away from the centre PM. For example, a 40 by 20 box with
						// RecursionLimit 1 gives max 0.5, HO = 1 * (1 + 2) / 2 = 1.5 and HO2 = 1.5
						// / 2 = 0.75, while a square gives HO = HO2 = RecursionLimit. A zero or
						// negative width, or a zero height, leaves both shifts at 0.
						if (QuoteChar - LinkMetaData > 0)
						{
							max = (IsDefinition - WriteLineImpl) / (QuoteChar - LinkMetaData);
						}
						if (max != 0)
						{
							HO = RecursionLimit * (1 + 1 / max) / 2;
							HO2 = RecursionLimit * (1 + max) / 2;
						}

						// Each polyline joins an end of one diagonal to an end of the other
						// through a point beside PM. This gives four bent strokes (top, left,
						// bottom, right) in place of two crossing pairs.
						TableHeap.DrawLines(StateValue, new TPointF[]{P0, new TPointF(PM.X, PM.Y - HO2), P7});
						TableHeap.DrawLines(StateValue, new TPointF[]{P2, new TPointF(PM.X - HO, PM.Y), P6});
						TableHeap.DrawLines(StateValue, new TPointF[]{P4, new TPointF(PM.X, PM.Y + HO2), P3});
						TableHeap.DrawLines(StateValue, new TPointF[]{P1, new TPointF(PM.X + HO, PM.Y), P5});
						break;
					}

				case TFlxDiagonalBorder.DiagUp:
					{
						double LeftCorrection = 0;
						double TopCorrection = 0;
						double RightCorrection = 0;
						double BottomCorrection = 0;
						HasNewUrl(Pencil, JobStoreClass.Bottom, JobStoreClass.Left, JobStoreClass.Top, JobStoreClass.Right, true, out LeftCorrection, out TopCorrection, out RightCorrection, out BottomCorrection);
						TableHeap.DrawLine(StateValue, LinkMetaData + RecursionLimit + LeftCorrection, IsDefinition - BottomCorrection, QuoteChar - TopCorrection, WriteLineImpl + RecursionLimit + RightCorrection);
						TableHeap.DrawLine(StateValue, LinkMetaData + LeftCorrection, IsDefinition - RecursionLimit - BottomCorrection, QuoteChar - RecursionLimit - TopCorrection, WriteLineImpl + RightCorrection);
						break;
					}
			}
		}

		/// <summary>
		/// Draws the diagonal of the cell at (OperatorToken, IntProperty2), whose top-left corner
		/// is at (IsDefType, CurrentOS). Nothing is drawn for null borders, or for a diagonal whose
		/// kind or style is None.
		/// </summary>
		private void IsRegistered(TUIPen ShouldShow, TFlxBorders PassedModules, double IsDefType, double CurrentOS, int OperatorToken, int IntProperty2, TXlsCellRange IsBsonDateTime, TXlsCellRange ShortName)
		{
			if (PassedModules == null) return;
			if (PassedModules.DiagonalStyle == TFlxDiagonalBorder.None || PassedModules.Diagonal.Style == TFlxBorderStyle.None) return;
			if (OperatorToken != ShortName.Top || IntProperty2 != ShortName.Left) return; //Diagonal is only drawn on top-left cell of a range.

			// The diagonal spans all of ShortName. tw and th add to the corner what IsXmlType
			// returns for columns Left to Right + 1 and what UnBind returns for rows Top to Bottom
			// + 1.
			double tw = IsDefType + IsXmlType(ShortName.Left, ShortName.Right + 1);
			double th = CurrentOS + UnBind(ShortName.Top, ShortName.Bottom + 1);

			TestOkMissing(ShouldShow, GetCredentials(PassedModules.Diagonal.Color), PassedModules.Diagonal.Style);
			// A single diagonal is a straight line: DiagDown runs top-left to bottom-right, DiagUp
			// bottom-left to top-right, and Both draws the two.
			if (PassedModules.Diagonal.Style != TFlxBorderStyle.Double)
			{
				switch (PassedModules.DiagonalStyle)
				{
					case TFlxDiagonalBorder.DiagDown:
						TableHeap.DrawLine(ShouldShow, IsDefType, CurrentOS, tw, th);
						break;
					case TFlxDiagonalBorder.Both:
						TableHeap.DrawLine(ShouldShow, IsDefType, CurrentOS, tw, th);
						TableHeap.DrawLine(ShouldShow, IsDefType, th, tw, CurrentOS);
						break;
					case TFlxDiagonalBorder.DiagUp:
						TableHeap.DrawLine(ShouldShow, IsDefType, th, tw, CurrentOS);
						break;
				}
			}
			else
			{
				Uninstall(ShouldShow, PassedModules, IsDefType, CurrentOS, tw, th, IsBsonDateTime, ShortName);
			}
		}

		/// <summary>
		/// Decides whether a horizontal run must break at the left edge of cell Fullscreen.
		/// EndCount holds the styles stored for the cell above and IsBsonSymbol those for the cell
		/// to the left. IsSilhouette carries along the row: it turns true for a double DiagUp or
		/// Both diagonal, and forces a break at the next cell.
		/// </summary>
		private static bool OnScriptError(TFlxBorders Fullscreen, ref VersionClass EndCount, ref VersionClass IsBsonSymbol, bool Whitespace, ref bool IsSilhouette, out bool AStringArray)
		{
			AStringArray = false;
			bool oldIsD = IsSilhouette;
			IsSilhouette = Fullscreen.DiagonalStyle != TFlxDiagonalBorder.None && Fullscreen.DiagonalStyle != TFlxDiagonalBorder.DiagDown && Fullscreen.Diagonal.Style == TFlxBorderStyle.Double;
			if (oldIsD) return true; //Double diagonal appears at the site on the left.

			// A double vertical border at this corner, on this cell or on the one above, breaks
			// the run. So does a double DiagDown or Both diagonal starting at the cell's top-left.
			if (Fullscreen.Left.Style == TFlxBorderStyle.Double) return true;
			if (EndCount.LineTrackers == TFlxBorderStyle.Double) return true;

			if (Fullscreen.DiagonalStyle != TFlxDiagonalBorder.None && Fullscreen.DiagonalStyle != TFlxDiagonalBorder.DiagUp && Fullscreen.Diagonal.Style == TFlxBorderStyle.Double) return true;

			// Otherwise the run breaks only when a vertical border at the corner ranks higher by
			// SerializeNull than the horizontal one. The horizontal one is the left cell's top
			// style when Whitespace is set, else this cell's top. For example, ranks 2 against 1
			// give true. AStringArray records this case.
			int MyStyle = Whitespace ? SerializeNull(IsBsonSymbol.Brtrue) : SerializeNull(Fullscreen.Top.Style);
			AStringArray = SerializeNull(Fullscreen.Left.Style) > MyStyle || SerializeNull(EndCount.LineTrackers) > MyStyle;
			return AStringArray;
		}

		/// <summary>
		/// Counterpart of OnScriptError for vertical runs down a column, testing top borders where
		/// that one tests left borders. DummyProp holds the styles stored for the cell to the left,
		/// SchemaProvider those for the cell above, and IfToken carries down the column.
		/// </summary>
		private static bool ToSpeakString(TFlxBorders BackgroundFill, ref VersionClass SchemaProvider, ref VersionClass DummyProp, bool Details, ref bool IfToken, out bool TimeRangeType)
		{
			TimeRangeType = false;
			bool oldIsD = IfToken;
			IfToken = BackgroundFill.DiagonalStyle != TFlxDiagonalBorder.None && BackgroundFill.DiagonalStyle != TFlxDiagonalBorder.DiagDown && BackgroundFill.Diagonal.Style == TFlxBorderStyle.Double;
			if (oldIsD) return true; //Double diagonal appears at the site on the left.

			if (BackgroundFill.Top.Style == TFlxBorderStyle.Double) return true;
			if (DummyProp.Brtrue == TFlxBorderStyle.Double) return true;

			if (BackgroundFill.DiagonalStyle != TFlxDiagonalBorder.None && BackgroundFill.DiagonalStyle != TFlxDiagonalBorder.DiagUp && BackgroundFill.Diagonal.Style == TFlxBorderStyle.Double) return true;

			int MyStyle = Details ? SerializeNull(SchemaProvider.LineTrackers) : SerializeNull(BackgroundFill.Left.Style);
			TimeRangeType = SerializeNull(BackgroundFill.Top.Style) > MyStyle || SerializeNull(DummyProp.Brtrue) > MyStyle;
			return TimeRangeType;
		}

		/// <summary>
		/// Draws every border of FireTimestamp inside NotAString with one black pen FinishButton
		/// wide: horizontal runs and diagonals first, then vertical runs. ElementNames and ClassMap
		/// return how far down and right the vertical walk reached from the rectangle's top-left
		/// corner.
		/// </summary>
		internal void IsFixed(TXlsCellRange FireTimestamp, TUIRectangle NotAString, FakeRegistry FieldProps, out double ElementNames, out double ClassMap, bool HotelTypes)
		{
			using (TUIPen MakePaper = TUIPen.Create(Colors.Black, FinishButton))
			{
				AddBuilder(FireTimestamp, NotAString, MakePaper, HotelTypes);
				double top;
				double left;
				TryGetOneEntry(FireTimestamp, NotAString, NotAString.Right, MakePaper, FieldProps, HotelTypes, out top, out left);

				ElementNames = top - NotAString.Top;
				ClassMap = left - NotAString.Left;
			}
		}

		/// <summary>
		/// Walks rows Top..Bottom + 1 and columns Left..maxj + 1: the extra row gives the range's
		/// bottom edge and the extra column closes the last run. top and left follow the cell's
		/// corner and stop the walk once they pass ClassSize. A run of equal top color and style
		/// grows until it must end, then goes to GetBsonBuilder from column xLeftCount at x
		/// xTopCount.
		/// </summary>
		private void AddBuilder(TXlsCellRange IsDebugEnabled, TUIRectangle ClassSize, TUIPen DepartureTime, bool IntProperty3)
		{
			int row = IsDebugEnabled.Top;
			int col = 0;

			double top = ClassSize.Top;
			double left = ClassSize.Left;

			// IsVisible keeps each column's SaveLayouts flag from the previous row. LTBorder keeps
			// each column's left and top styles, and slot 0 is never written.
			bool[] IsVisible = new bool[IsDebugEnabled.ColCount + 1];
			VersionClass[] LTBorder = new VersionClass[IsDebugEnabled.ColCount + 1];
			for (; row <= IsDebugEnabled.Bottom + 1; row++)
			{
				col = IsDebugEnabled.Left;
				left = ClassSize.Left;
				double xTopCount = left;
				int xLeftCount = col;
				bool InHiddenCol = false;
				TUIColor xBC = Colors.White;
				TFlxBorderStyle xBS = TFlxBorderStyle.None;
				bool xPaint = false;
				int maxj = Math.Min(IsDebugEnabled.Right, FlxConsts.Max_Columns + 1);
				bool IsRelevantBot = false;
				for (; col <= maxj + 1; col++)
				{
					TXlsCellRange rg = null;
					bool InMergedArea = false;
					if (row <= FlxConsts.Max_Rows + 1 &&
					col <= FlxConsts.Max_Columns + 1)
					{
						rg = GetCommit(row, col, out InMergedArea);
					}

					// With no explicit border, the candidate is a Hair line in ConstantIdsVar.
					TUIColor ActualColor = ConstantIdsVar;
					TFlxBorderStyle ActualStyle = TFlxBorderStyle.Hair;
					bool Paint = false;
					bool PaintFB = false;
					bool CBE = false;
					TFlxBorders MaxVal = null;
					VersionClass Next5 = new VersionClass();
					if (col <= maxj)
					{
						bool IsHiddenCol;
						TFlxBorders curborders = SaveLayouts(row, col, true, IsDebugEnabled, out IsHiddenCol);
						MaxVal = curborders;
						int MyLoc = col - IsDebugEnabled.Left + 1;
						// Next5 takes the previous row's entry before it is overwritten.
						// OnScriptError therefore sees the cell above in Next5 and the cell to the
						// left in LTBorder[MyLoc - 1].
						Next5 = LTBorder[MyLoc];
						LTBorder[MyLoc].LineTrackers = curborders.Left.Style;
						LTBorder[MyLoc].Brtrue = curborders.Top.Style;

						IsRegistered(DepartureTime, curborders, left, top, row, col, IsDebugEnabled, rg);

						PaintFB = OnScriptError(curborders, ref Next5, ref LTBorder[MyLoc - 1], true, ref IsRelevantBot, out CBE);

						// A default line needs Canceled and a false MakeLevelsAuto for the row
						// above. It is cancelled when SaveLayouts flags this cell or the one
						// above, and it appears only past the first row, up to Bottom, or Bottom +
						// 1 when IntProperty3 is set.
						bool Visible = Canceled && !Postpend.MakeLevelsAuto(IsSingleton, row - 1, col);

						if (IsHiddenCol || IsVisible[col - IsDebugEnabled.Left]) Visible = false;
						IsVisible[col - IsDebugEnabled.Left] = IsHiddenCol;

						int MaxVal2 = IntProperty3 ? IsDebugEnabled.Bottom + 1 : IsDebugEnabled.Bottom;
						Paint = Visible && (row > IsDebugEnabled.Top && row <= MaxVal2);

						// An explicit top border paints regardless of those tests.
						ActualStyle = curborders.Top.Style;
						if (ActualStyle != TFlxBorderStyle.None)
						{
							ActualColor = GetCredentials(curborders.Top.Color);
							Paint = true;
						}
					}
					else
					{
						Paint = false;
					}

					// No line is drawn inside a merged range below its top row.
					if (rg != null && rg.Top < row)
					{
						Paint = false;
					}

					// AutoStyle ends the open run and starts a new one on a color or style change,
					// or when OnScriptError asks for a break.
					bool AutoStyle = (ActualColor != xBC || ActualStyle != xBS) | PaintFB;

					// ! binds before |, which binds before &&, so this reads xPaint && (!Paint |
					// AutoStyle). The finished run uses the previous xBC and xBS, and CBE from
					// this corner as its end flag.
					if (xPaint && !Paint | AutoStyle)
					{
						//Draw the line if we need to finish it
						GetBsonBuilder(row, xLeftCount, row, col - 1, -1, IsDebugEnabled, BsonChunk.FlagVirtual, DepartureTime, xBC, xBS, xTopCount, top, left, top, true, InHiddenCol, CBE, ClassSize.Left + ClassSize.Right);
					}

					// The second OnScriptError call, with Whitespace false and a throwaway
					// diagonal flag, sets InHiddenCol as the new run's start flag.
					if (Paint && !xPaint | AutoStyle)
					{
						xTopCount = left;
						xLeftCount = col;
						bool xIsHiddenCol = false;
						if (MaxVal != null) OnScriptError(MaxVal, ref Next5, ref LTBorder[col - IsDebugEnabled.Left + 1 - 1], false, ref xIsHiddenCol, out InHiddenCol);
					}

					xPaint = Paint;
					xBC = ActualColor;
					xBS = ActualStyle;

					if (left > ClassSize.Right) break;
					// The column after Right adds no width.
					if (col <= IsDebugEnabled.Right) left += LoadModule(col);
				}

				if (top > ClassSize.Bottom) break;

				if (row <= IsDebugEnabled.Bottom) top += FillProperty(row);
			}
		}

		/// <summary>
		/// Column-by-column counterpart of AddBuilder for left borders: it walks columns
		/// Left..Right + 1 and rows Top..maxj + 1, and draws vertical runs through GetBsonBuilder.
		/// DarkColor is top from the last column pass, and SpecialsBag is left where the walk
		/// stopped.
		/// </summary>
		private void TryGetOneEntry(TXlsCellRange DbAccessor, TUIRectangle StrokeColor, double IsCompound, TUIPen ExternAlias, FakeRegistry OnLabel, bool Config, out double DarkColor, out double SpecialsBag)
		{
			int col = DbAccessor.Left;
			int row = 0;

			double top = StrokeColor.Top;
			double left = StrokeColor.Left;
			bool[] IsVisible = new bool[DbAccessor.RowCount + 1];
			VersionClass[] LTBorder = new VersionClass[DbAccessor.RowCount + 1];
			for (; col <= DbAccessor.Right + 1; col++)
			{
				row = DbAccessor.Top;
				top = StrokeColor.Top;
				double xTopCount = top;
				int xLeftCount = row;
				bool InHiddenCol = false;
				TUIColor xBC = Colors.White;
				TFlxBorderStyle xBS = TFlxBorderStyle.None;
				bool xPaint = false;
				int maxj = Math.Min(DbAccessor.Bottom, FlxConsts.Max_Rows + 1);
				bool IsRelevantBot = false;
				for (; row <= maxj + 1; row++)
				{
					TXlsCellRange rg = null;
					bool InMergedArea;
					if (col <= FlxConsts.Max_Columns + 1 &&
					row <= FlxConsts.Max_Rows + 1)
					{
						rg = GetCommit(row, col, out InMergedArea);
					}

					TUIColor ActualColor = ConstantIdsVar;
					TFlxBorderStyle ActualStyle = TFlxBorderStyle.Hair;
					bool Paint = false;
					bool PaintFB = false;
					bool CBE = false;
					TFlxBorders MaxVal = null;
					VersionClass Next5 = new VersionClass();
					if (row <= maxj)
					{
						bool IsHiddenCol;
						TFlxBorders curborders = SaveLayouts(row, col, true, DbAccessor, out IsHiddenCol);
						MaxVal = curborders;
						int MyLoc = row - DbAccessor.Top + 1;
						Next5 = LTBorder[MyLoc];
						LTBorder[MyLoc].LineTrackers = curborders.Left.Style;
						LTBorder[MyLoc].Brtrue = curborders.Top.Style;

						PaintFB = ToSpeakString(curborders, ref LTBorder[MyLoc - 1], ref Next5, true, ref IsRelevantBot, out CBE);

						// HueSaturation is asked about this row and the column to the left, as
						// MakeLevelsAuto is asked about the row above in AddBuilder.
						bool Visible = Canceled && !Postpend.HueSaturation(IsSingleton, row, col - 1);

						if (IsHiddenCol || IsVisible[row - DbAccessor.Top]) Visible = false;
						IsVisible[row - DbAccessor.Top] = IsHiddenCol;

						int MaxVal2 = Config ? DbAccessor.Right + 1 : DbAccessor.Right;
						Paint = Visible && (col > DbAccessor.Left && col <= MaxVal2);

						ActualStyle = curborders.Left.Style;
						if (ActualStyle != TFlxBorderStyle.None)
						{
							ActualColor = GetCredentials(curborders.Left.Color);
							Paint = true;
						}
						// A left border is also dropped when OnLabel holds the key AbortCopyImpl
						// builds from this row and the column to its left. Column 1 skips this
						// lookup.
						if (col > 1 && Paint && OnLabel.ContainsKey(TFChunkReader.AbortCopyImpl(row, col - 1))) Paint = false;
					}
					else
					{
						Paint = false;
					}

					// Cells right of their merged range's left column get no vertical line.
					if (rg != null && rg.Left < col)
					{
						Paint = false;
					}


					bool AutoStyle = (ActualColor != xBC || ActualStyle != xBS) | PaintFB;

					if (xPaint && !Paint | AutoStyle)
					{
						//Draw the line if we need to finish it
						GetBsonBuilder(xLeftCount, col, row - 1, col, -1, DbAccessor, BsonChunk.JumpListRaw, ExternAlias, xBC, xBS, left, xTopCount, left, top, false, InHiddenCol, CBE, StrokeColor.Left + StrokeColor.Right);
					}

					if (Paint && !xPaint | AutoStyle)
					{
						xTopCount = top;
						xLeftCount = row;
						bool xIsHiddenCol = false;
						if (MaxVal != null) ToSpeakString(MaxVal, ref LTBorder[row - DbAccessor.Top + 1 - 1], ref Next5, false, ref xIsHiddenCol, out InHiddenCol);
					}

					xPaint = Paint;
					xBC = ActualColor;
					xBS = ActualStyle;

					if (top > StrokeColor.Bottom) break;
					// Height grows only for rows inside the range, and the pass stops once top
					// passes StrokeColor.Bottom.
					if (row <= DbAccessor.Bottom) top += FillProperty(row);
				}
				if (left > StrokeColor.Right) break;

				if (col <= DbAccessor.Right) left += LoadModule(col);
			}

			DarkColor = top;
			SpecialsBag = left;
		}
	}
}
