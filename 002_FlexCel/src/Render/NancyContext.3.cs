/*
 * Draws one page of a worksheet range: the row and column headings and the grid outline, the cells
 * row by row (including ranges that begin outside the printed area), and the objects over them. It
 * also resolves the border of each cell edge against the neighbouring cell and turns border styles
 * into pen settings. StartRender walks the columns and rows through EmitBranchable and hands each
 * heading to TypeAttr or ListIterations as a callback. VerifyBsonType is the entry for a page:
 * EnumAppDomains visits the rows and MakeTreeNode the cells of each row. Pen width and the
 * TrialsCount and ParentModels sizes are fields shared by every drawing step.
 */
using FlexCel.Core;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace FlexCel.Render
{
	internal partial class NancyContext : ServiceRemoved
	{

		/// <summary>
		/// Renders the row and column headings and the gridline outline. Headliner and
		/// AssignmentsId offset the cell area inside AsNullableGuid, and Deselect is handed to
		/// TranslatedAdd to size the row-heading column.
		/// </summary>
		private void StartRender(TUIRectangle AsNullableGuid, double SafePaths, TUIRectangle Cached, double Headliner, double AssignmentsId, TXlsCellRange HmacProvider, ProjectionTask HistorySize, int Deselect)
		{
			// Headings are drawn only when the sheet asks for them. The same flag decides whether
			// EmitBranchable leaves room for them.
			bool b = Committing.PrintHeadings;

			TFlxFont c = Committing.GetDefaultFontNormalStyle;
			TUIFont Local_AFont = PropertyTest.SchedulePurge(c, TrialsCount);
			TUITextDecoration Local_ATextDecoration = ExcelFont.ConvertTextDecoration(c);

			using (TUIPen Local_APen = TUIPen.Create(Colors.Black, TrialsCount))
			{
				// Every heading separator and the outer frame share this pen width.
				Local_APen.Width = ParentModels;

				// The two delegates capture the font, decoration and pen, so each column and row
				// heading is drawn while EmitBranchable advances its x or y position. cellsRight
				// and cellsBottom come back as the far edges of the cell area.
				EmitBranchable(AsNullableGuid, Headliner, AssignmentsId, HmacProvider, HistorySize, Deselect, b, delegate(double PipelineHooks, double TypeHandle, int CornerRadius) { TypeAttr(AsNullableGuid, SafePaths, AssignmentsId, PipelineHooks, TypeHandle, Local_APen, CornerRadius, Local_AFont, Local_ATextDecoration); }, 
						delegate(double OpeningBracket, double IsOverridable, int AbsoluteUrl) { ListIterations(AsNullableGuid, SafePaths, Headliner, Deselect, OpeningBracket, IsOverridable, Local_APen, AbsoluteUrl, Local_AFont, Local_ATextDecoration); }, 
						out double cellsRight, out double cellsBottom);

				if (b || Committing.PrintGridLines) ZeroPosition.SearchMulti(Cached);
                if (b)
                {
                    // Despite their names, top and bottom are x coordinates: the left edge of the
                    // heading area and the right edge of the row-heading column.
                    double top = KeyFrameBlock(AsNullableGuid.Left + Headliner, SafePaths);
                    double bottom = KeyFrameBlock(AsNullableGuid.Left + Headliner + TranslatedAdd(Deselect) + ParentModels, SafePaths);
					// Vertical separator between the row-heading column and the cells, running
					// from the top of the heading area down to cellsBottom.
					ZeroPosition.IsEnabled(Local_APen, bottom, AsNullableGuid.Top + AssignmentsId, KeyFrameBlock(AsNullableGuid.Left + TranslatedAdd(Deselect) + ParentModels + Headliner, SafePaths), cellsBottom);
					// Horizontal separator under the column headings, from the left edge across to
					// cellsRight.
					ZeroPosition.IsEnabled(Local_APen, top, AsNullableGuid.Top + AssignmentsId + AfterScenario() + ParentModels, KeyFrameBlock(cellsRight, SafePaths), AsNullableGuid.Top + AfterScenario() + ParentModels + AssignmentsId);
				}

				if (b || Committing.PrintGridLines)
				{
					// Zero extra offsets give the whole block from the heading offset to
					// cellsRight and cellsBottom.
					TUIRectangle clip = AllocConsole(AsNullableGuid, SafePaths, Headliner, AssignmentsId, cellsRight, cellsBottom, 0, 0);
					ZeroPosition.ReadAux(Local_APen, clip.Left, clip.Top, clip.Width, clip.Height);
				}
			}
		}

        /// <summary>
        /// Accumulates column x edges and row y edges for the range, calling the callbacks once per
        /// column and row when headings are shown. It returns the final right and bottom edges
        /// through OldNode and ConnectFailure.
        /// </summary>
        private void EmitBranchable(TUIRectangle OriginalXri, double HashBitLength, double LockStatistics, TXlsCellRange MTA2STA, ProjectionTask MenuOrder, int NewReference, bool SpaRoom7, Action<double, double, int> FSyncTrue, Action<double, double, int> ColumnType,
			out double OldNode, out double ConnectFailure)
		{
			// With headings shown, the first column starts after the row-heading width.
			OldNode = SpaRoom7 ? TranslatedAdd(NewReference) : 0;

			OldNode += OriginalXri.Left + ParentModels + HashBitLength;

			// The loop starts EndOpenWrite(Left) positions before the range. Example: Left 5 and
			// EndOpenWrite 2 start at c = 3, which maps to column DocA2, then c = 4 maps to DocA2
			// + 1, and c = 5 onward are the range's own columns.
			for (int c = checked(MTA2STA.Left - MenuOrder.EndOpenWrite(MTA2STA.Left)); c <= MTA2STA.Right; c++)
			{
				int col = c;
				if (c < MTA2STA.Left) col = checked(MenuOrder.DocA2 + (c - MTA2STA.Left + MenuOrder.EndOpenWrite(MTA2STA.Left)));
				double right = OldNode + ParsePaths(col);
				// Positions still advance when headings are off, so the returned edges are valid
				// either way.
				if (SpaRoom7 && FSyncTrue != null)
				{
					FSyncTrue(OldNode, right, col);
				}
				OldNode = right;
			}

			ConnectFailure = SpaRoom7 ? AfterScenario() : 0;

			ConnectFailure += OriginalXri.Top + ParentModels + LockStatistics;

			// Rows mirror the column loop: LogLevelTest(Top) rows taken from Placed come before
			// the range's rows.
			for (int c = checked(MTA2STA.Top - MenuOrder.LogLevelTest(MTA2STA.Top)); c <= MTA2STA.Bottom; c++)
			{
				int row = c;
				if (c < MTA2STA.Top) row = checked(MenuOrder.Placed + (c - MTA2STA.Top + MenuOrder.LogLevelTest(MTA2STA.Top)));
				double bottom = ConnectFailure + TranslateTake(row);
				if (SpaRoom7 && ColumnType != null)
				{
					ColumnType(ConnectFailure, bottom, row);
				}
				ConnectFailure = bottom;
			}
		}

		/// <summary>
		/// Draws one row heading. TokenResponse and NumberOfYields are the row's top and bottom y,
		/// and UnsafeToken is the row number shown.
		/// </summary>
		private void ListIterations(TUIRectangle HmacLength, double BeginLine, double OverloadedData, int SpaSwedish, double TokenResponse, double NumberOfYields, TUIPen NLogDir, int UnsafeToken, TUIFont Tenant, TUITextDecoration ChannelType)
		{
			double x1 = KeyFrameBlock(HmacLength.Left + OverloadedData, BeginLine);
			double x2 = KeyFrameBlock(HmacLength.Left + OverloadedData + TranslatedAdd(SpaSwedish) + ParentModels, BeginLine);

			// The band is widened by ParentModels above and below so the separator line at
			// TokenResponse falls inside it.
			ZeroPosition.SearchMulti(Failure(x1, TokenResponse - ParentModels, x2, NumberOfYields + ParentModels));
            ZeroPosition.IsEnabled(NLogDir, x1, TokenResponse, x2, TokenResponse);

			// Rows shorter than a tenth of ParentModels get only the separator, with no number.
			if (NumberOfYields - TokenResponse > ParentModels / 10)
			{
				ZeroPosition.SearchMulti(Failure(x1, TokenResponse, x2, NumberOfYields));

				// The row number is formatted with the current culture.
				DefRangeSym r = new DefRangeSym(UnsafeToken.ToString(CultureInfo.CurrentCulture), TFlxReadingOrder.Context);
				double w = ZeroPosition.ToFullPath(r, Tenant, new TPointF(0, 0), null).Width;

                double rightToLeft = IpLeft ? -w : w;
                // Centres the text in the heading column. Example: heading width 40 and text width
                // 10 give offset 15, or 25 in right-to-left where w is negated.
                double xr = KeyFrameBlock(HmacLength.Left + OverloadedData + (TranslatedAdd(SpaSwedish) - rightToLeft) / 2, BeginLine);

                ZeroPosition.NotOutputJson1(r, Tenant, ChannelType, ZeroPosition.UsageTypes, ref xr, NumberOfYields, false, w, null);
			}
		}

		/// <summary>
		/// Draws one column heading. CommentUri and RollbackCalled are the column's left and right
		/// x, and SpaceId is the column number.
		/// </summary>
		private void TypeAttr(TUIRectangle IntoVariable, double FinallyToken, double SpriteImage, double CommentUri, double RollbackCalled, TUIPen OffLabel, int SpaceId, TUIFont VisualLineMode, TUITextDecoration SeatName)
		{
			double x = KeyFrameBlock(CommentUri, FinallyToken);

			// The heading band spans one ParentModels past each column edge and the full heading
			// height.
			ZeroPosition.SearchMulti(Failure(KeyFrameBlock(CommentUri - ParentModels, FinallyToken), IntoVariable.Top + SpriteImage, KeyFrameBlock(RollbackCalled + ParentModels, FinallyToken), IntoVariable.Top + SpriteImage + AfterScenario() + ParentModels));
			ZeroPosition.IsEnabled(OffLabel, x, IntoVariable.Top + SpriteImage, x, IntoVariable.Top + SpriteImage + AfterScenario() + ParentModels);

			// Columns narrower than a tenth of ParentModels get only the separator line.
			if (RollbackCalled - CommentUri > ParentModels / 10)
			{
				ZeroPosition.SearchMulti(Failure(x, IntoVariable.Top + SpriteImage, KeyFrameBlock(RollbackCalled, FinallyToken), IntoVariable.Top + SpriteImage + AfterScenario() + ParentModels));

				// In R1C1 mode the heading is the column number; otherwise it is the letter form
				// from TCellAddress.EncodeColumn.
				DefRangeSym r = new DefRangeSym(HasFile.OptionsR1C1 ? SpaceId.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(SpaceId), TFlxReadingOrder.Context);

				double w = ZeroPosition.ToFullPath(r, VisualLineMode, new TPointF(0, 0), null).Width;
				double rightToLeft = IpLeft ? -w : w;

				// Centres the label between the column edges, shifting by w the other way in
				// right-to-left.
				double yr = KeyFrameBlock((CommentUri + RollbackCalled - rightToLeft) / 2, FinallyToken);
				ZeroPosition.NotOutputJson1(r, VisualLineMode, SeatName, ZeroPosition.UsageTypes, ref yr, IntoVariable.Top + SpriteImage + AfterScenario(), false, w, null);
			}
		}

		/// <summary>
		/// Builds the rectangle from the heading offset (MisfireTime plus ControlName) to the right
		/// edge ThreadStack and the bottom NeedDetail. In right-to-left it is moved left by its own
		/// width so it still covers the same span.
		/// </summary>
		private TUIRectangle AllocConsole(TUIRectangle LastFinished, double RParToken, double MisfireTime, double HasWidget, double ThreadStack, double NeedDetail, double ControlName, double IsEmail)
		{
			double hr = ThreadStack - LastFinished.Left - MisfireTime;
			double w = hr - ControlName;

			double xh = IpLeft ? w : 0;

			return new TUIRectangle(KeyFrameBlock(LastFinished.Left + MisfireTime + ControlName, RParToken) - xh, LastFinished.Top + HasWidget + IsEmail, w, NeedDetail - LastFinished.Top - HasWidget - IsEmail);
		}

		/// <summary>
		/// Builds a rectangle from two x values in either order. Only x is swapped, so the y
		/// arguments must already be top then bottom.
		/// </summary>
		private TUIRectangle Failure(double MainAssembly, double LastReading, double IntProperty, double RemoteUrl)
		{
			if (MainAssembly > IntProperty)
			{
				return TUIRectangle.FromLTRB(IntProperty, LastReading, MainAssembly, RemoteUrl);
			}
			else
			{
				return TUIRectangle.FromLTRB(MainAssembly, LastReading, IntProperty, RemoteUrl);
			}
		}

        /// <summary>
        /// Page entry point. It sets up the area around OtherGuid, then either draws the cells
        /// through EnumConstant when FormatVersion is true, or draws the heading corner through
        /// GetMapping. After that, the objects and the remaining layers are drawn when
        /// FormatVersion is false.
        /// </summary>
        protected void VerifyBsonType(bool PluralName, TUIRectangle OtherGuid, TXlsCellRange JumpList, bool FormatVersion, NotMatcher Departures,
            OcticonImage FloatValue, bool MergePolicy, AdhocOutliner Values1)
        {
			// The area is grown by ParentModels on every side.
			TUIRectangle inf = TUIRectangle.FromLTRB(OtherGuid.Left - ParentModels, OtherGuid.Top - ParentModels, OtherGuid.Right + ParentModels, OtherGuid.Bottom + ParentModels);

			TUIRectangle color;
			if (IpLeft)
			{
				// The width is capped at the range's total column width. In right-to-left the
				// rectangle is anchored to the right edge instead of the left.
				double width = Math.Min(inf.Width, LowerBound(JumpList.Left, checked(JumpList.Right + 1)));
				color = new TUIRectangle(inf.Right - width, inf.Top, width, Math.Min(inf.Height, PrepareAsync(JumpList.Top, checked(JumpList.Bottom + 1))));
			}
			else
			{
				color = checked(new TUIRectangle(inf.Left, inf.Top, Math.Min(inf.Width, LowerBound(JumpList.Left, JumpList.Right + 1)), Math.Min(inf.Height, PrepareAsync(JumpList.Top, JumpList.Bottom + 1))));
			}

			// Nothing is drawn when PluralName is false, or when a single-cell range sits on a
			// sheet that GetLine reports as empty.
			bool t = !PluralName || (JumpList.RowCount <= 1 && JumpList.ColCount <= 1 && GetLine());

			ZeroPosition.SearchMulti(inf);

			TUIRectangle topScroll = OtherGuid;
			if (!t)
			{
				if (FormatVersion)
				{
					CountDocs(JumpList, OtherGuid);
                    // ImportRuleSet opens a labelled section only for the three heading outliner
                    // values. The InvocableRule call below runs only when one was opened, which
                    // keeps the two calls paired.
                    bool b = ImportRuleSet(Values1);
                    EnumConstant(ref OtherGuid, JumpList, Departures, ref color, Values1);
					if (b) ZeroPosition.InvocableRule();
				}
				else
				{
					double headerHeight = 0;
					double headerWidth = 0;
					// The area passed here is inflated by twice ParentModels, wider than the area
					// used above.
					ZeroPosition.SearchMulti(TUIRectangle.Inflate(inf, ParentModels * 2, ParentModels * 2));
					GetMapping(JumpList, OtherGuid, Departures, out headerHeight, out headerWidth, MergePolicy);

					// topScroll starts as the whole page. It is narrowed to the heading corner
					// only when headings are in use, and the object layers below then receive that
					// corner.
					if (Filesystem || Committing.PrintHeadings)
					{
						if (IpLeft)
						{
							topScroll = new TUIRectangle(OtherGuid.Right - headerWidth, OtherGuid.Top, headerWidth, headerHeight);
						}
						else
						{
							topScroll = new TUIRectangle(OtherGuid.Left, OtherGuid.Top, headerWidth, headerHeight);
						}
						
						ZeroPosition.SearchMulti(topScroll);
					}
				}
			}

			if (!FormatVersion)
			{
				GetHeaderSize(JumpList, topScroll, FloatValue);
				Percent1(JumpList, topScroll);
				OnBuildToolBar(JumpList, topScroll);
			}
		}

		/// <summary>
		/// Returns false as soon as any row holds a cell. For a sheet with no cells, the answer
		/// depends on the format of row 1.
		/// </summary>
		private bool GetLine()
		{
			for (int r = HasFile.RowCount, i = 1; i <= r; i = checked(i + 1)) if (HasFile.ColCountInRow(i) > 0) return false;

			return !DeleteBlob(Committing.GetFormat(Committing.GetRowFormat(1)));
		}

        /// <summary>
        /// Returns whether a section was started, so the caller knows to close it.
        /// </summary>
        private bool ImportRuleSet(AdhocOutliner BoolProperty)
        {
			switch (BoolProperty)
			{
				case AdhocOutliner.Writing: ZeroPosition.AnchorDeleted(PUTAttribute.SplitSeparator, "Header rows"); return true;
				case AdhocOutliner.ReplyMessage: ZeroPosition.AnchorDeleted(PUTAttribute.ReleaseAccess, "Header columns"); return true;
				case AdhocOutliner.FilePath: ZeroPosition.AnchorDeleted(PUTAttribute.ProtectThunk, "Header rows and columns"); return true;
			}
			return false;
		}

        /// <summary>
        /// The checked sum is greater than 1 only when the sheet holds at least one object.
        /// </summary>
        private void GetHeaderSize(TXlsCellRange PropertyMapped, TUIRectangle IsHoisted, OcticonImage IsPointer)
        {
			if (checked(Committing.ObjectCount + 1) > 1)
			{
				ToDoStrings objs = null;
				if (AfterInsertion != null)
				{
					// Uses the stored lookup for ExpectedOutput, limited to the range's rows and
					// columns, when one exists.
					objs = AfterInsertion[ExpectedOutput].SimpleEdit2(PropertyMapped.Top, PropertyMapped.Left, PropertyMapped.Bottom, PropertyMapped.Right);
				}
				else
				{
					objs = new ToDoStrings();
					for (int obj = 1; obj <= Committing.ObjectCount; obj=checked(obj+1))
					{
						TShapeProperties p = Committing.GetObjectProperties(obj, true);
						// Each property set is tagged with its 1-based object index before it is
						// added to the list.
						p.LastException = obj;
						objs.GetReader(p);
					}
				}

				IsPointer.UnwrapPackage(Committing, objs, PropertyMapped, IsHoisted, IsHoisted, false);
			}
		}

        private void EnumConstant(ref TUIRectangle PoolSize, TXlsCellRange SubClassMaps, NotMatcher RequestLimit,
            ref TUIRectangle DefaultMode, AdhocOutliner Member5)
        {
			EnumAppDomains(ref PoolSize, SubClassMaps, RequestLimit, ref DefaultMode, Member5);
		}

        /// <summary>
        /// Handles a cell on the first row of the range whose RebuildTree range starts above that
        /// row. It draws that range once, then sets IsAbstract to the range's right column so later
        /// columns inside it are skipped.
        /// </summary>
        private void Reformat(ref TUIRectangle UniqueKey, ref TXlsCellRange Briefcase, NotMatcher IssueDate, ref TUIRectangle KeyType, int SecretLength, int SmartInterior, ref int IsAbstract, AdhocOutliner FacebookName)
        {
			bool isExplicit;
			TXlsCellRange ih = RebuildTree(SecretLength, SmartInterior, out isExplicit);
			if (ih != null && ih.Top < SecretLength) 
			{
				// The range is drawn here only when it does not start left of the printed area;
				// GetSaveSize covers that case.
				if (ih.Left >= Briefcase.Left)
				{
				TUIRectangle rect = GetFakePeoples(ih.Top, ih.Left, ref UniqueKey, ref Briefcase);
				CastTest(ih.Left, ih.Top, SmartInterior, SecretLength, rect, KeyType, IssueDate, true, false, TextChanged.IsExpression, FacebookName);
				}

				IsAbstract = ih.Right;				
			}
		}

        /// <summary>
        /// Handles the first column of a row when the range does not start at column 1. The cell is
        /// drawn with the MethodData flag either as a single cell, or as a larger range that begins
        /// to the left or above.
        /// </summary>
        private void GetSaveSize(ref TUIRectangle HasOverrides, ref TXlsCellRange IsMultiline, NotMatcher FakeContainer,
            ref TUIRectangle ByExpressions, int UserStackFrame, int FauxHomePath, ref int PasswordFormat, AdhocOutliner MaxRecursions)
        {
			bool isExplicit;
			TXlsCellRange ihRow = RebuildTree(UserStackFrame, FauxHomePath, out isExplicit);
			// No range, or a one-cell range, means a plain cell. It is drawn only when
			// ReadMetadata approves, and PasswordFormat is left unchanged.
			if (ihRow == null || (ihRow.Top == ihRow.Bottom && ihRow.Left == ihRow.Right))
			{
				if (ReadMetadata(UserStackFrame, FauxHomePath))
				{
				TUIRectangle rect = GetFakePeoples(UserStackFrame, FauxHomePath, ref HasOverrides, ref IsMultiline);
				CastTest(FauxHomePath, UserStackFrame, FauxHomePath, UserStackFrame, rect, ByExpressions, FakeContainer, true, true, TextChanged.MethodData, MaxRecursions);
				}
				return;
			}

			if ((ihRow.Left < FauxHomePath || ihRow.Top < UserStackFrame) && (ihRow.Top >= IsMultiline.Top || ihRow.Left < IsMultiline.Left))
			{
                    TUIRectangle rect = GetFakePeoples(ihRow.Top, ihRow.Left, ref HasOverrides, ref IsMultiline);
				CastTest(ihRow.Left, ihRow.Top, FauxHomePath, UserStackFrame, rect, ByExpressions, FakeContainer, true, false, TextChanged.MethodData, MaxRecursions);
			}

			// The caller skips rows up to this bottom, so a tall range is not drawn again on each
			// row it covers.
			PasswordFormat = ihRow.Bottom;
		}

        /// <summary>
        /// Handles the last column of a row. A single cell there is drawn with the CreateChunk
        /// flag; otherwise the range's bottom row is stored so later rows skip the check.
        /// </summary>
        private void IsDictionary(ref TUIRectangle ScopeVariables, ref TXlsCellRange SecondaryMail, NotMatcher LengthLength,
            ref TUIRectangle PositionTagger, int InnerRule, int NullObject, ref int ParentId, AdhocOutliner HasVariables)
        {
			bool isExplicit;
			TXlsCellRange mergeRow = RebuildTree(InnerRule, NullObject, out isExplicit);
			if (mergeRow == null || (mergeRow.Top == mergeRow.Bottom && mergeRow.Left == mergeRow.Right))
			{
				if (ReadMetadata(InnerRule, NullObject))
				{
				TUIRectangle rect = GetFakePeoples(InnerRule, NullObject, ref ScopeVariables, ref SecondaryMail);
				CastTest(NullObject, InnerRule, NullObject, InnerRule, rect, PositionTagger, LengthLength, true, true, TextChanged.CreateChunk, HasVariables);
				}
				return;
			}

			ParentId = mergeRow.Bottom;
		}

        /// <summary>
        /// Walks the range row by row, keeping the y of each row's top. For every row it calls
        /// GetSaveSize, MakeTreeNode and then IsDictionary.
        /// </summary>
        private void EnumAppDomains(ref TUIRectangle CanTimeout, TXlsCellRange CursorID, NotMatcher LockTime,
            ref TUIRectangle SourceColumn, AdhocOutliner ObjectIdType)
        {
			double top = CanTimeout.Top;
			int row = CursorID.Top;
			// Both markers start at -1 so the first row always runs the edge checks.
			int prevRow = -1;
            int SpaTime = -1;
			for (; row <= CursorID.Bottom; row=checked(row+1))
			{
				double left = 0;

				// The value is read before the row is drawn, so OnHelp receives the state from the
				// start of the row together with the row's 0-based index.
				int cookie = ZeroPosition.Acknowledged;

				if (CursorID.Left > 1 && row > prevRow) GetSaveSize(ref CanTimeout, ref CursorID, LockTime, ref SourceColumn, row, CursorID.Left, ref prevRow, ObjectIdType);
				MakeTreeNode(ref CanTimeout, CursorID, LockTime, ref SourceColumn, row, top, ref left, ObjectIdType);
                if (row > SpaTime) IsDictionary(ref CanTimeout, ref CursorID, LockTime, ref SourceColumn, row, CursorID.Right, ref SpaTime, ObjectIdType);
				if (ObjectIdType == 0)
				{
					ZeroPosition.OnHelp(checked(row - CursorID.Top), cookie);
				}

				// The check comes after drawing, so the first row whose top lies below the page
				// bottom is still processed before the loop stops.
				if (top > CanTimeout.Bottom) break;
				top += TranslateTake(row);
			}
		}

        /// <summary>
        /// Draws the cells of one row. ItemConverter is the row's top y, and SessionMode is the
        /// running x offset, which ends at the full width of the range's columns.
        /// </summary>
        private void MakeTreeNode(ref TUIRectangle MappedId, TXlsCellRange ContainerName, NotMatcher HttpStatusCode,
            ref TUIRectangle MissingElement, int IsMandatory, double ItemConverter, ref double SessionMode, AdhocOutliner AskForDetail)
        {
			// Only cells stored in the row are visited, through the row's own column index. Empty
			// columns are stepped over while their widths are still summed.
			int startCol = HasFile.ColToIndex(IsMandatory, ContainerName.Left);
			int endCol = HasFile.ColToIndex(IsMandatory, ContainerName.Right);

			int col = ContainerName.Left;
			int prevCol = -1;

			for (int c = startCol; c <= endCol; c = checked(c + 1))
			{
				int cn = HasFile.ColFromIndex(IsMandatory, c);
				if (cn > ContainerName.Right || cn < ContainerName.Left) continue;

				// Only on the first row of the range, and not on sheet row 1, can a range begin
				// above the printed area.
				if (IsMandatory > 1 && IsMandatory == ContainerName.Top && cn > prevCol) Reformat(ref MappedId, ref ContainerName, HttpStatusCode, ref MissingElement, IsMandatory, cn, ref prevCol, AskForDetail);

				// Adds the widths of the columns from the previous cell up to, but not including,
				// cn.
				for (int i = col; i < cn; i = checked(i + 1)) SessionMode += ParsePaths(i);

				col = cn;

				// Cells for which ReadMetadata returns true are left to the edge handlers and are
				// not drawn here.
				if (cn < ContainerName.Left || cn > ContainerName.Right || ReadMetadata(IsMandatory, cn)) continue;

				TUIRectangle r;

				double xr;
                
				if (IpLeft)
				{
				    // In right-to-left, x runs leftward from MappedId.Right.
				    xr = MappedId.Right - (SessionMode + ParsePaths(cn));
					r = TUIRectangle.FromLTRB(xr, ItemConverter, MappedId.Right - SessionMode, ItemConverter + TranslateTake(IsMandatory));
				}
				else
				{
                     xr = MappedId.Left + SessionMode;
					r = TUIRectangle.FromLTRB(xr, ItemConverter, MappedId.Left + (SessionMode + ParsePaths(cn)), ItemConverter + TranslateTake(IsMandatory));
				}

                CastTest(cn, IsMandatory, cn, IsMandatory, r, MissingElement, HttpStatusCode, true, false, TextChanged.IsExpression, AskForDetail);
			}

			// Adds the trailing column widths, so every call advances SessionMode by the range's
			// full width.
			for (int i = col; i <= ContainerName.Right; i = checked(i + 1)) SessionMode += ParsePaths(i);
		}

		/// <summary>
		/// Converts a border style to a dash pattern. Thin, Medium, Thick, Double, Hair and None
		/// all give Solid.
		/// </summary>
		private static TUIDashStyle QueryStructure(TFlxBorderStyle WriterList)
		{
			switch (WriterList)
			{
				case TFlxBorderStyle.Dash_dot:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return TUIDashStyle.DashDot;

				case TFlxBorderStyle.Dash_dot_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
					return TUIDashStyle.LongDashDotDot;

				case TFlxBorderStyle.Dashed:
				case TFlxBorderStyle.Medium_dashed:
					return TUIDashStyle.Dash;

				case TFlxBorderStyle.Dotted:
					return TUIDashStyle.Dot;

				default:
					return TUIDashStyle.Solid;
			}
		}

		/// <summary>
		/// Picks one side of a border set. Any value other than the four sides raises an internal
		/// error.
		/// </summary>
		private static TFlxOneBorder KeyDown4(TFlxBorders TokenDuration, PortsHelper CommitStampEnd)
		{
			switch (CommitStampEnd)
			{
				case PortsHelper.CharRight:
					return TokenDuration.Left;

				case PortsHelper.Results:
					return TokenDuration.Top;

				case PortsHelper.ReaderType:
					return TokenDuration.Right;

				case PortsHelper.PollRate:
					return TokenDuration.Bottom;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return TokenDuration.Left;
			}
		}

		/// <summary>
		/// Ranks border styles for CreateFolder, where a higher rank wins a shared edge. Styles not
		/// listed rank 0, the same as None.
		/// </summary>
		private static int SetOrder(TFlxBorderStyle ProviderTypes)
		{
			switch (ProviderTypes)
			{
				case TFlxBorderStyle.None:
					return 0;

				case TFlxBorderStyle.Hair:
					return 1;

				case TFlxBorderStyle.Thin:
					return 2;

				case TFlxBorderStyle.Dotted:
					return 3;

				case TFlxBorderStyle.Dashed:
					return 4;

				case TFlxBorderStyle.Dash_dot:
					return 5;

				case TFlxBorderStyle.Dash_dot_dot:
					return 6;

				case TFlxBorderStyle.Medium:
					return 7;

				case TFlxBorderStyle.Medium_dashed:
					return 8;

				case TFlxBorderStyle.Medium_dash_dot:
					return 9;

				case TFlxBorderStyle.Medium_dash_dot_dot:
					return 10;

				case TFlxBorderStyle.Slanted_dash_dot:
					return 11;

				case TFlxBorderStyle.Thick:
					return 12;

				case TFlxBorderStyle.Double:
					return 13;
			}

			return 0;
		}

		/// <summary>
		/// Resolves the border on an edge shared with the neighbour at row WindowIsOpen, column
		/// BaseReader. RepeatCount is the cell's own format, or null outside the range.
		/// IsListCreated is the cell's side and BytesSent is the neighbour's facing side.
		/// </summary>
		private TFlxOneBorder CreateFolder(TFlxFormat RepeatCount, int WindowIsOpen, int BaseReader, TXlsCellRange CanSetText, PortsHelper IsListCreated, PortsHelper BytesSent)
		{
			if (RepeatCount == null)
			{
				// With no own format, the neighbour's facing side is used, or no border when the
				// neighbour is also outside the range.
				if (WindowIsOpen < CanSetText.Top || WindowIsOpen > CanSetText.Bottom || BaseReader < CanSetText.Left || BaseReader > CanSetText.Right) return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				TFlxFormat f = SetIsEnabled(WindowIsOpen, BaseReader);
				return KeyDown4(f.Borders, BytesSent);
			}

			TFlxOneBorder bd = KeyDown4(RepeatCount.Borders, IsListCreated);
			if (WindowIsOpen < CanSetText.Top || WindowIsOpen > CanSetText.Bottom || BaseReader < CanSetText.Left || BaseReader > CanSetText.Right) return bd;

			TFlxFormat b2 = SetIsEnabled(WindowIsOpen, BaseReader);
			TFlxOneBorder newBd = KeyDown4(b2.Borders, BytesSent);
			// The neighbour wins only with a strictly higher rank. Example: own Thin (2) against
			// the neighbour's Medium (7) gives Medium, and a tie keeps the cell's own border.
			if (SetOrder(newBd.Style) > SetOrder(bd.Style))
			{
				return newBd;
			}
			return bd;
		}

		/// <summary>
		/// Sets the pen from a border. The color is skipped when LassoPolygon is set, and the width
		/// is scaled by ConfigItems as a percentage. Example: Medium gives 2 * TrialsCount, halved
		/// when ConfigItems is 50.
		/// </summary>
		private void IsRedirectable(TUIPen TotalIndexSize, TUIColor CreateDirs, TFlxBorderStyle TypeArgument)
		{
			if (!LassoPolygon && TotalIndexSize.Color != CreateDirs) TotalIndexSize.Color = CreateDirs;
			TUIDashStyle d = QueryStructure(TypeArgument);
			if (TotalIndexSize.DashStyle != d) TotalIndexSize.DashStyle = d;
			double w = TryGetIndex(TypeArgument);
			TotalIndexSize.Width = w * ConfigItems / 100;
		}


		/// <summary>
		/// Resolves all four sides of a cell and discards the fill flag.
		/// </summary>
		private TFlxBorders ReadStartArray(int IsTypeBuilder, int IncludeLength, TXlsCellRange IsConnected)
		{
			bool preComments;
			return InsertChild(IsTypeBuilder, IncludeLength, false, IsConnected, out preComments);
		}

		/// <summary>
		/// Builds the borders actually drawn for the cell at row EnableSsl, column CreatedForm.
		/// Each side is merged with the neighbouring cell's facing side. Bottom and Right are
		/// resolved only when RelatedSymbols is false, and PreComments reports whether the cell has
		/// a fill pattern.
		/// </summary>
		private TFlxBorders InsertChild(int EnableSsl, int CreatedForm, bool RelatedSymbols, TXlsCellRange AllDayLower, out bool PreComments)
		{
			TFlxBorders rv = new TFlxBorders();

			TFlxFormat f;

			if (EnableSsl < AllDayLower.Top || EnableSsl > AllDayLower.Bottom || CreatedForm < AllDayLower.Left || CreatedForm > AllDayLower.Right)
			{
				f = null;
			}
			else f = SetIsEnabled(EnableSsl, CreatedForm);

			// Top is compared with the Bottom of the row above, and Left with the Right of the
			// column to the left.
			rv.Top = CreateFolder(f, checked(EnableSsl - 1), CreatedForm, AllDayLower, PortsHelper.Results, PortsHelper.PollRate);
			rv.Left = CreateFolder(f, EnableSsl, checked(CreatedForm - 1), AllDayLower, PortsHelper.CharRight, PortsHelper.ReaderType);

			if (!RelatedSymbols)
			{
				rv.Bottom = CreateFolder(f, checked(EnableSsl + 1), CreatedForm, AllDayLower, PortsHelper.PollRate, PortsHelper.Results);
				rv.Right = CreateFolder(f, EnableSsl, checked(CreatedForm + 1), AllDayLower, PortsHelper.ReaderType, PortsHelper.CharRight);
			}

            if (f != null)
            {
			    // Diagonals are not shared with neighbours, so they are copied from the cell's own
			    // format only.
			    rv.DiagonalStyle = f.Borders.DiagonalStyle;
			    rv.Diagonal = f.Borders.Diagonal;

			    PreComments = f.FillPattern.Pattern > TFlxPatternStyle.None;
            }
            else
            {
                PreComments = false;
            }

			// Borders inside a range are cleared last, overriding the merged sides.
			ContainsDate(EnableSsl, CreatedForm, rv);
			return rv;
		}


		/// <summary>
		/// Clears the borders that lie inside the cell's explicit range, keeping only the sides on
		/// the range's outer edge. Example: for rows 3 to 5, row 4 loses both top and bottom.
		/// </summary>
		private void  ContainsDate(int RunCount, int OutputValues, TFlxBorders EmptySubject)
		{
			TXlsCellRange ih = null;
			bool isExpl = false;
			// Neighbour lookups can reach one past the sheet limits, so the range is only looked
			// up within those limits.
			if (RunCount <= FlxConsts.Max_Rows + 1 && OutputValues <= FlxConsts.Max_Columns + 1)
			{
                ih = RebuildTree(RunCount, OutputValues, out isExpl);
			}

			if (ih != null && isExpl)
			{
				if (RunCount > ih.Top) EmptySubject.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (RunCount < ih.Bottom) EmptySubject.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (OutputValues > ih.Left) EmptySubject.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (OutputValues < ih.Right) EmptySubject.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic); 
			}
		}

		/// <summary>
		/// Returns an offset for one side from the border's width: 0 for no border. Example: Thick
		/// gives 3 * TrialsCount * 0.36 minus ContinuePrompt * TrialsCount.
		/// </summary>
		private double IsProtocolUrl(TFlxBorders Formats, PortsHelper ScrollMode)
		{
			TFlxOneBorder bd = KeyDown4(Formats, ScrollMode);
			if (bd.Style == TFlxBorderStyle.None) return 0;

			if (bd.Style == TFlxBorderStyle.Double)
			{
				// A double border is measured as thin, with ProxyType added on top.
				return TryGetIndex(TFlxBorderStyle.Thin) * 0.36 - ContinuePrompt * TrialsCount + ProxyType;
			}
			return TryGetIndex(bd.Style) * 0.36 - ContinuePrompt * TrialsCount;
		}

		/// <summary>
		/// Gives the line width of a style in units of TrialsCount: one sixth for None and Hair, 2
		/// for the medium and slanted styles, 3 for Thick, and 1 for the rest, Double included.
		/// </summary>
		private double TryGetIndex(TFlxBorderStyle Mechanism)
		{
			switch (Mechanism)
			{
				case TFlxBorderStyle.None:
				case TFlxBorderStyle.Hair:
					return (1.0 / 6) * TrialsCount;

				case TFlxBorderStyle.Medium:
				case TFlxBorderStyle.Medium_dashed:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return 2 * TrialsCount;

				case TFlxBorderStyle.Thick:
					return 3 * TrialsCount;

				default:
					return 1 * TrialsCount;
			}
		}
	}
}
