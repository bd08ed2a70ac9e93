/*
 * Renders a page of a worksheet onto the drawing surface held in Checkpointer. It draws row and
 * column headings with their lines and labels, sets the clip rectangles for the page, and walks
 * the rows and cells of the range to paint ordinary cells and merged blocks that cross the range
 * edges. It then paints objects and comments. It also resolves each cell border against its
 * neighbour's, drops borders inside merged ranges, and turns border styles into dash styles and
 * line widths. When InputVariables is set, horizontal layout is measured from the right edge
 * instead of the left. Heading positions come from one pass over columns and rows (GetWriteLock)
 * that hands each span to a drawing callback.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class PasteAction : PinnedType
    {
        /// <summary>
        /// Draws the heading band with a black pen of width Locals. One pass over columns and rows
        /// draws each heading cell through callbacks and returns the far corner of the grid. That
        /// corner then bounds the heading separator lines and the outer frame.
        /// </summary>
        private void AllColumns(TUIRectangle ConsumerSecret, double RegisterText, TUIRectangle ResponseNonce, double SequenceID, double IsLcid, TXlsCellRange IsRetargetable, HslColor DisplayTime, int IndentLengths)
        {
			bool FPrintHeadings = ParamCount.PrintHeadings;
			TFlxFont FCtrlFont = ParamCount.GetDefaultFontNormalStyle;

			// The UI font is looked up from InitialStart by the workbook's normal-style font and
			// ActionType, so every heading label uses the same font.
			TUIFont Local_AFont = InitialStart.GetOrDefault(FCtrlFont, ActionType);
			TUITextDecoration Local_ATextDecoration = ExcelFont.ConvertTextDecoration(FCtrlFont);

			// The pen is created once and shared by both callbacks and the frame drawing; the
			// using block disposes it after the last line is drawn.
			using (TUIPen Local_APen = TUIPen.Create(Colors.Black, ActionType))
			{
				Local_APen.Width = Locals;

                double FCornerX;
                double FCornerY;
                // Columns are walked first, then rows. FCornerX and FCornerY come back as the
                // right edge of the last column and the bottom edge of the last row, including the
                // heading offsets when headings are printed.
                GetWriteLock(ConsumerSecret, SequenceID, IsLcid, IsRetargetable, DisplayTime, IndentLengths, FPrintHeadings, 
                    delegate(double AImplementation, double ThumbnailLine, int ContextSecMgr) 
                        {
                            ValidateString(ConsumerSecret, RegisterText, IsLcid, AImplementation, ThumbnailLine, Local_APen, ContextSecMgr, Local_AFont, Local_ATextDecoration); 
                        }, 
                    delegate(double ALocalY, double ABN, int ACorrespondingPropertyGlobalIndex) 
                        { 
                            GetByOffset(ConsumerSecret, RegisterText, SequenceID, IndentLengths, ALocalY, ABN, Local_APen, ACorrespondingPropertyGlobalIndex, Local_AFont, Local_ATextDecoration); 
                        }, out FCornerX, out FCornerY);


				// Each heading callback narrows the clip to its own cell, so the clip must be
				// widened to ResponseNonce again before the long separator lines and the frame are
				// drawn.
				if (FPrintHeadings || ParamCount.PrintGridLines)
				{
					Checkpointer.SetClipReplace(ResponseNonce);
				}

			    if (FPrintHeadings)
			    {
			        // FRightX is where the heading band starts; FDownX adds the row-heading width
			        // Length(IndentLengths) plus one pen width, giving the right edge of the
			        // row-heading column.
			        double FRightX = ProcessScript(ConsumerSecret.Left + SequenceID, RegisterText);
			        double FDownX = ProcessScript(ConsumerSecret.Left + SequenceID + Length(IndentLengths) + Locals, RegisterText);

			        // Both x values here are equal, so this is the vertical line between row
			        // numbers and cells, running from the top of the heading band down to the last
			        // row.
			        Checkpointer.DrawLine(Local_APen, FDownX, ConsumerSecret.Top + IsLcid, ProcessScript(ConsumerSecret.Left + Length(IndentLengths) + Locals + SequenceID, RegisterText), FCornerY);
			        // Horizontal line under the column headings, where TestDeepClone() is the
			        // heading height, from the band start to the right edge of the last column.
			        Checkpointer.DrawLine(Local_APen, FRightX, ConsumerSecret.Top + IsLcid + TestDeepClone() + Locals, ProcessScript(FCornerX, RegisterText), ConsumerSecret.Top + TestDeepClone() + Locals + IsLcid);
			    }

			    if (FPrintHeadings || ParamCount.PrintGridLines)
			    {
					// Frame around headings plus cells, from the offset origin to the corner
					// returned by GetWriteLock; the zero arguments add no extra inset.
					TUIRectangle FRect = StackAnalysis(ConsumerSecret, RegisterText, SequenceID, IsLcid, FCornerX, FCornerY, 0, 0);
			        Checkpointer.DrawRectangle(Local_APen, FRect.Left, FRect.Top, FRect.Width, FRect.Height);
			    }
			}
        }

        ///Horizontal and vertical headings
        private void GetWriteLock(TUIRectangle UserQuestion, double UpdateObject, double LastIndexSize, TXlsCellRange Representation, HslColor TopMessage, int NoConflicts, bool Discard, Action<double, double, int> AskForLocation, Action<double, double, int> Value2, out double TypeOfParsing, out double DummyProp)
        {
            // When headings are printed, x starts past the row-heading width, then past the left
            // offset and one pen width. Each later x is the previous x plus the column width.
            TypeOfParsing = Discard ? Length(NoConflicts) : 0;
            TypeOfParsing = TypeOfParsing + (UserQuestion.Left + Locals + UpdateObject);

            // The loop starts SetterMethod(Left) columns before the range so that extra leading
            // columns are laid out first. Example: Left=10, SetterMethod(10)=2 and AliasRole=1
            // give I=8→II=1 and I=9→II=2, then I=10 onward maps to itself.
            for (int I = Representation.Left - TopMessage.SetterMethod(Representation.Left); I <= Representation.Right; I++)
            {
                int II = I;
                if (I < Representation.Left)
                {
                    II = TopMessage.AliasRole + (I - Representation.Left + TopMessage.SetterMethod(Representation.Left));
                }

                // FSavX is the column's right edge. The callback receives the left edge, the right
                // edge and the column index actually drawn, and only when headings are printed.
                double FSavX = TypeOfParsing + Capitalize(II);
                if (Discard && AskForLocation != null)
                {
                    AskForLocation(TypeOfParsing, FSavX, II);
                }

                // After the loop TypeOfParsing holds the right edge of the last column, which
                // becomes the out value FCornerX for the caller.
                TypeOfParsing = FSavX;
            }

            // Rows repeat the column logic: the start is pushed down by the column-heading height
            // when headings are printed, and leading rows come from ChunkEdge with MsgtryPkg(Top)
            // extra rows.
            DummyProp = (Discard ? TestDeepClone() : 0);
            DummyProp = DummyProp + (UserQuestion.Top + Locals + LastIndexSize);

            for (int I = Representation.Top - TopMessage.MsgtryPkg(Representation.Top); I <= Representation.Bottom; I++)
            {
                int II = I;
                if (I < Representation.Top)
                {
                    II = TopMessage.ChunkEdge + (I - Representation.Top + TopMessage.MsgtryPkg(Representation.Top));
                }

                // Each row advances y by its height TryAction(II); the callback gets the top, the
                // bottom and the row index.
                double FSavY = DummyProp + TryAction(II);
                if (Discard && Value2 != null)
                {
                    Value2(DummyProp, FSavY, II);
                }

                DummyProp = FSavY;
            }
        }

        /// <summary>
        /// Draws one row heading: a separator line at the row's top, then the row number centred in
        /// the heading column. Address1 and PoolSize are the row's top and bottom.
        /// </summary>
        private void GetByOffset(TUIRectangle EscapedValue, double ContinueToken, double IndexValue, int ExtentWidth, double Address1, double PoolSize, TUIPen Finallyblock, int DataSubtype, TUIFont IsSuccess, TUITextDecoration Primitive)
        {
            double FX1 = ProcessScript(EscapedValue.Left + IndexValue, ContinueToken);
            double FX2 = ProcessScript(EscapedValue.Left + IndexValue + Length(ExtentWidth) + Locals, ContinueToken);

            // The clip extends one pen width above and below the row so the separator line at
            // Address1 is not cut off. GetNLogIcon orders the x values in case ProcessScript
            // swapped them.
            Checkpointer.SetClipReplace(GetNLogIcon(FX1, Address1 - Locals, FX2, PoolSize + Locals));
            Checkpointer.DrawLine(Finallyblock, FX1, Address1, FX2, Address1);

            // The label is skipped for rows no taller than a tenth of the pen width, which keeps
            // numbers out of rows that are effectively hidden.
            if (PoolSize - Address1 > Locals * 0.1)
            {
                Checkpointer.SetClipReplace(GetNLogIcon(FX1, Address1, FX2, PoolSize));
                TTextAndUnicodeInfo FStr = new TTextAndUnicodeInfo(DataSubtype.ToString(System.Globalization.CultureInfo.CurrentCulture), TFlxReadingOrder.Context);

                double FWidth = Checkpointer.MeasureString(FStr, IsSuccess, new TPointF(0, 0), null).Width;
                // The measured width is negated when InputVariables is set, so the centring offset
                // also flips direction.
                double FSignedWidth = InputVariables ? -FWidth : FWidth;

                // Centring example: a heading width of 40 and a label width of 10 give an offset
                // of (40-10)/2=15 from the start of the heading column.
                double FRh = ProcessScript(EscapedValue.Left + IndexValue + (Length(ExtentWidth) - FSignedWidth) / 2, ContinueToken);

                // The y passed is the row's bottom edge, and the label is drawn in black with the
                // heading font and decoration.
                Checkpointer.DrawString(FStr, IsSuccess, Primitive, Checkpointer.BrushesBlack, ref FRh, PoolSize, false, FWidth, null);
            }
        }

        /// <summary>
        /// Draws one column heading: a vertical separator at the column's left x (AddComments),
        /// then the column label centred between AddComments and TodayLower.
        /// </summary>
        private void ValidateString(TUIRectangle Param2, double Devices, double WordWrap, double AddComments, double TodayLower, TUIPen IsAtSafePoint, int CultureService, TUIFont LockHandler, TUITextDecoration AsToken)
        {
            double FX = ProcessScript(AddComments, Devices);
            // The clip is one pen width wider than the column on each side so the vertical line at
            // the left edge is drawn whole.
            Checkpointer.SetClipReplace(GetNLogIcon(ProcessScript(AddComments - Locals, Devices), Param2.Top + WordWrap, ProcessScript(TodayLower + Locals, Devices), Param2.Top + WordWrap + TestDeepClone() + Locals));
            Checkpointer.DrawLine(IsAtSafePoint, FX, Param2.Top + WordWrap, FX, Param2.Top + WordWrap + TestDeepClone() + Locals);

            // Columns narrower than a tenth of the pen width get a line but no label.
            if (TodayLower - AddComments > Locals * 0.1)
            {
                Checkpointer.SetClipReplace(GetNLogIcon(FX, Param2.Top + WordWrap, ProcessScript(TodayLower, Devices), Param2.Top + WordWrap + TestDeepClone() + Locals));
                // The label is the column number under the R1C1 option and the column letters
                // otherwise, as made by EncodeColumn.
                TTextAndUnicodeInfo FStr = new TTextAndUnicodeInfo(Surname.OptionsR1C1 ? CultureService.ToString(System.Globalization.CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(CultureService), TFlxReadingOrder.Context);

                double FWidth = Checkpointer.MeasureString(FStr, LockHandler, new TPointF(0, 0), null).Width;
                double FSignedWidth = InputVariables ? -FWidth : FWidth;

                // Example: a column from 100 to 164 with a label width of 20 gives a start of
                // (100+164-20)/2=122 before ProcessScript maps it.
                double FRh = ProcessScript((AddComments + TodayLower - FSignedWidth) / 2, Devices);

                // The y passed is the bottom of the heading band (top offset plus heading height).
                Checkpointer.DrawString(FStr, LockHandler, AsToken, Checkpointer.BrushesBlack, ref FRh, Param2.Top + WordWrap + TestDeepClone(), false, FWidth, null);
            }
        }

        private TUIRectangle StackAnalysis(TUIRectangle ArgumentCount, double OperatorName, double VerifyText, double IsPublicAPI, double Relation, double LockOnInsert, double NSDiag, double CustomerId)
        {
            // FWidth is the distance from the offset left edge to the corner x (Relation). NSDiag
            // and CustomerId are extra insets on the left and top.
            double FWidth = Relation - ArgumentCount.Left - VerifyText;
            // In the mirrored layout the mapped left x is moved back by the width, so the
            // rectangle spans toward the left. Example: Left=0, VerifyText=5, Relation=105,
            // NSDiag=0 give FWidth=100 and x=ProcessScript(5)-100.
            double FSignedWidth = InputVariables ? FWidth - NSDiag : 0;

            return new TUIRectangle(ProcessScript(ArgumentCount.Left + VerifyText + NSDiag, OperatorName) - FSignedWidth,
                ArgumentCount.Top + IsPublicAPI + CustomerId,
                FWidth - NSDiag,
                LockOnInsert - ArgumentCount.Top - IsPublicAPI - CustomerId);
        }

        private TUIRectangle GetNLogIcon(double CacheManager, double QnAServices, double FormValues, double InnerRoot)
        {
            // The x values may arrive in either order after ProcessScript, so they are sorted to
            // keep the width non-negative. The y values are used as given, so callers must pass
            // top before bottom.
            if (CacheManager > FormValues)
            {
                return TUIRectangle.FromLTRB(FormValues, QnAServices, CacheManager, InnerRoot);
            }
            else
            {
                return TUIRectangle.FromLTRB(CacheManager, QnAServices, FormValues, InnerRoot);
            }
        }
        #region Control
        /// <summary>
        /// Paints one page area. It sets the outer clip, paints the cells unless only headings are
        /// wanted, and then, when CurrentStepIn is false, paints objects, comments and the two
        /// remaining passes.
        /// </summary>
        protected void AddOptions(bool CloseCount, TUIRectangle BindingParser, TXlsCellRange InMainThread, bool CurrentStepIn, TcpStats IsFaulted, ExecutionState BarValue2, bool Uppercase, EraserTool DataUnitType)
        {
            // The total clip is the page rectangle grown by one pen width on every side, so lines
            // on the edge are not cut.
            TUIRectangle FTotalClip = TUIRectangle.FromLTRB(BindingParser.Left - Locals, BindingParser.Top - Locals, BindingParser.Right + Locals, BindingParser.Bottom + Locals);

            TUIRectangle FClipForPageHeader;
            if (InputVariables)
            {
                // The header clip is as wide as the range's columns and as tall as its rows,
                // capped at the total clip. In the mirrored layout it is anchored to the right
                // edge.
                double FHeadingWidth = Math.Min(FTotalClip.Width, Intern(InMainThread.Left, InMainThread.Right + 1));
                FClipForPageHeader = new TUIRectangle(FTotalClip.Right - FHeadingWidth, FTotalClip.Top, FHeadingWidth, Math.Min(FTotalClip.Height, EndpointForNew(InMainThread.Top, InMainThread.Bottom + 1)));
            }
            else
            {
                FClipForPageHeader = new TUIRectangle(FTotalClip.Left, FTotalClip.Top, Math.Min(FTotalClip.Width, Intern(InMainThread.Left, InMainThread.Right + 1)), Math.Min(FTotalClip.Height, EndpointForNew(InMainThread.Top, InMainThread.Bottom + 1)));
            }

            // Only headings are drawn when CloseCount is false, or when the range is a single cell
            // and GetGrantUrl reports an empty sheet.
            bool FHeadingOnly = !CloseCount || (InMainThread.RowCount <= 1 && InMainThread.ColCount <= 1 && GetGrantUrl());

            Checkpointer.SetClipReplace(FTotalClip);
            TUIRectangle FContentsClip = BindingParser;

            if (!FHeadingOnly)
            {
                if (CurrentStepIn)
                {
                    ClearBackStack(InMainThread, BindingParser);
                    // Content tagging opens only for the header kinds AddSubClassMap knows, and
                    // its return value decides whether the matching TagContentEnd is emitted.
                    bool FAddInheritedContent = AddSubClassMap(DataUnitType);
                    ImportString(ref BindingParser, InMainThread, IsFaulted, ref FClipForPageHeader, DataUnitType);
                    if (FAddInheritedContent) Checkpointer.TagContentEnd();
                }
                else
                {
                    double FClipFYPH;
                    double FClipFXPH;
                    Checkpointer.SetClipReplace(TUIRectangle.Inflate(FTotalClip, ForPattern, ForPattern));
                    // The other path paints with a clip grown by ForPattern and gets back the
                    // height and width actually painted.
                    HandleKeyPress(InMainThread, BindingParser, IsFaulted, out FClipFYPH, out FClipFXPH, Uppercase);
                    // When headings or the OnNext flag apply, later drawing is clipped to the
                    // painted extent, anchored to the right edge in the mirrored layout.
                    if (OnNext || ParamCount.PrintHeadings)
                    {
                        if (InputVariables)
                        {
                            FContentsClip = new TUIRectangle(BindingParser.Right - FClipFXPH, BindingParser.Top, FClipFXPH, FClipFYPH);
                        }
                        else
                        {
                            FContentsClip = new TUIRectangle(BindingParser.Left, BindingParser.Top, FClipFXPH, FClipFYPH);
                        }
                        Checkpointer.SetClipReplace(FContentsClip);
                    }
                }
            }
            if (!CurrentStepIn)
            {
                // Objects are drawn in a first pass; the second pass (true) is for comments and
                // returns early unless comments print as displayed.
                BuildObject(InMainThread, FContentsClip, BarValue2, false);
                BuildObject(InMainThread, FContentsClip, BarValue2, true);
                DeployElevated(InMainThread, FContentsClip);
                ScriptNames(InMainThread, FContentsClip);
            }

        }
		private bool GetGrantUrl()
		{
			// Scans rows from last to first and answers false at the first row holding any cell.
			// Only a sheet with no cells reaches the check on row 1's format.
			for (int I = Surname.RowCount; I >= 1; I--)
			{
				if (Surname.ColCountInRow(I) > 0)
					return false;
			}

			return !(SetPath(ParamCount.GetFormat(ParamCount.GetRowFormat(1))));
		}

        private bool AddSubClassMap(EraserTool InlineResults)
        {
            // Opens a tagged content block named for the header kind and returns true so the
            // caller closes it. Any other kind opens nothing and returns false.
            switch (InlineResults)
            {
                case EraserTool.LocalHost:
                    Checkpointer.TagContentBegin(CustomFrame.UlOffset, "Header rows");
                    return true;
                case EraserTool.Delete1:
                    Checkpointer.TagContentBegin(CustomFrame.ShowReturnType, "Header columns");
                    return true;
                case EraserTool.Darken:
                    Checkpointer.TagContentBegin(CustomFrame.VimDataImpl, "Header rows and columns");
                    return true;

                default:
                    return false;
            }
        }
        private void BuildObject(TXlsCellRange RenderContext, TUIRectangle FileID, ExecutionState CompareToValue, bool AsOfUtc)
        {
            // The comment pass runs only when comments are printed as displayed; the object pass
            // always continues.
            if (AsOfUtc && Surname.PrintComments != TPrintComments.AsDisplayed) return;

            // Equivalent to ObjectCount > 0: nothing is built for a sheet without objects.
            if (ParamCount.ObjectCount + 1 > 1)
            {
                CodeBlockEntry Objects = null;
                if (CallCache != null)
                {
                    // With a cache, only the objects in the range's rows and columns are taken
                    // from it.
                    Objects = CallCache[PartialContent].SaveToMemento(
                        RenderContext.Top,
                        RenderContext.Left,
                        RenderContext.Bottom,
                        RenderContext.Right);
                }
                else
                {
                    // Without a cache every object is collected, and OrderID gets its 1-based
                    // index so drawing order follows the sheet order.
                    Objects = new CodeBlockEntry();
                    for (int I = 1; I <= ParamCount.ObjectCount; I++)
                    {
                        TShapeProperties Ob = ParamCount.GetObjectProperties(I, true);
                        Ob.OrderID = I;
                        Objects.InOrder(Ob);
                    }
                }
                CompareToValue.GetTagByName(ParamCount, Objects, RenderContext, FileID, FileID, false, AsOfUtc);
            }
        }

        private void ImportString(ref TUIRectangle Evaluated, TXlsCellRange IsSerializable, TcpStats TargetObject, ref TUIRectangle TypeInstance, EraserTool InterestedIn)
        {
            ConfirmtName(ref Evaluated, IsSerializable, TargetObject, ref TypeInstance, InterestedIn);
        }

		private void Test1x2x2(ref TUIRectangle Expand, ref TXlsCellRange MyChild, TcpStats SimpleProperty, ref TUIRectangle Padding,
			int GuidValue, int Optimisation, double ShowError, double ExternAlias, ref int Unloaded, EraserTool TestClient)
		{
			bool FAscent;
			// For a cell on the first row of the range, looks for a merged block that starts above
			// that row, so part of it lies outside the range.
			TXlsCellRange FExcess = Test2x2x0(GuidValue, Optimisation, out FAscent);
			if(FExcess != null && FExcess.Top < GuidValue)
			{
				// Such a block is painted only if it starts at or right of the range's first
				// column; its offsets come from Intern and EndpointForNew between the range start
				// and the block start.
				if(FExcess.Left >= MyChild.Left)
				{
					double FEcy = FExcess.Top == GuidValue ? ShowError : EndpointForNew(MyChild.Top, FExcess.Top);
					double FEcx = FExcess.Left == Optimisation ? ExternAlias : Intern(MyChild.Left, FExcess.Left);
					TUIRectangle FExcessRect = AddEnumMember(FExcess.Top, FExcess.Left, FEcy, FEcx, ref Expand, ref MyChild);
					MergeTo2(FExcess.Left, FExcess.Top, Optimisation, GuidValue, FExcessRect, Padding, SimpleProperty, true, false, SortBy.DisposeMe, TestClient); 
				}
				// Unloaded becomes the block's right column, so the caller skips the other cells
				// of the same block on this row.
				Unloaded = FExcess.Right;
			}
		}

		private void TestAscending2(ref TUIRectangle NormalizedUri, ref TXlsCellRange OnMissing, TcpStats PrimalityTest, ref TUIRectangle AnythingElse,
			int ControlWorkQ, int BeginCount, double SpaRoom1, double Repeatinterval, ref int MojeIme, EraserTool SourceFooValue)
		{
			bool FAscent;
			// For the cell in the range's first column, finds the merged block around it, if any.
			TXlsCellRange FExcess = Test2x2x0(ControlWorkQ, BeginCount, out FAscent);
			// A one-cell result is not treated as a block; the test needs more than one row or
			// column.
			if(FExcess != null && !(FExcess.Top == FExcess.Bottom && FExcess.Left == FExcess.Right))
			{
				// The block is painted when it starts left of or above the current cell and lies
				// at or below the range top or starts left of the range.
				if((FExcess.Left < BeginCount || FExcess.Top < ControlWorkQ) && (FExcess.Top >= OnMissing.Top || FExcess.Left < OnMissing.Left) )
				{
					double FEcy = FExcess.Top == ControlWorkQ ? SpaRoom1 : EndpointForNew(OnMissing.Top, FExcess.Top);
					double FEcx = FExcess.Left == BeginCount ? Repeatinterval : Intern(OnMissing.Left, FExcess.Left);
					TUIRectangle FExcessRect = AddEnumMember(FExcess.Top, FExcess.Left, FEcy, FEcx, ref NormalizedUri, ref OnMissing);
					MergeTo2(FExcess.Left, FExcess.Top, BeginCount, ControlWorkQ, FExcessRect, AnythingElse, PrimalityTest, true, false, SortBy.Adapters, SourceFooValue); 
				}
				// MojeIme is set to the block's bottom row so the caller does not look at this
				// block again for the rows it covers.
				MojeIme = FExcess.Bottom;
			}
			else if(TestMultiply(ControlWorkQ, BeginCount))
			{
				// A cell that is not a block but passes TestMultiply is painted alone, with the y
				// offset passed in and x offset 0.
				TUIRectangle FExcessRect = AddEnumMember(ControlWorkQ, BeginCount, SpaRoom1, Repeatinterval, ref NormalizedUri, ref OnMissing);
				MergeTo2(BeginCount, ControlWorkQ, BeginCount, ControlWorkQ, FExcessRect, AnythingElse, PrimalityTest, true, true, SortBy.Adapters, SourceFooValue);
			}
		}

		private void DoExecuteAsGet(ref TUIRectangle PresetBorder, ref TXlsCellRange FlowDirection, TcpStats EventFilter, ref TUIRectangle CreatingStream,
			int AutoCrop, int CascadeMode, double NotMapped2, double DateTimeUtc, ref int FloatGlobalId, EraserTool MapReduce)
		{
			bool FAscent;
			TXlsCellRange FExcess = Test2x2x0(AutoCrop, CascadeMode, out FAscent);
			// At the range's last column a real block is only recorded, not painted, so the caller
			// skips its remaining rows.
			if(FExcess != null && !(FExcess.Top == FExcess.Bottom && FExcess.Left == FExcess.Right))
			{
				FloatGlobalId = FExcess.Bottom;
			}
			else if(TestMultiply(AutoCrop, CascadeMode))
			{
				// Otherwise the cell at the right edge is painted alone when TestMultiply holds,
				// placed at x offset FXo, the width of columns Left..Right.
				TUIRectangle FExcessRect = AddEnumMember(AutoCrop, CascadeMode, NotMapped2, DateTimeUtc, ref PresetBorder, ref FlowDirection);
				MergeTo2(CascadeMode, AutoCrop, CascadeMode, AutoCrop, FExcessRect, CreatingStream, EventFilter, true, true, SortBy.RecordType, MapReduce);
			}
		}
        private void ConfirmtName(ref TUIRectangle TestRegister, TXlsCellRange Anchor, TcpStats ReplaceMode, ref TUIRectangle PasswordFormat, EraserTool BreakAfter)
        {
            // FCornerY is the top of the current row; it starts at the page top and grows by each
            // row's height.
            double FCornerY = TestRegister.Top;

            int MojeIme = Anchor.Top;
            // Both markers start at -1 so the edge checks run on the first row; after a block is
            // found they hold its bottom row.
            int FSBG = -1, FPropEx = -1;
            double FXo = Intern(Anchor.Left, Anchor.Right);

            for (; MojeIme <= Anchor.Bottom; MojeIme++)
            {
                double FCornerX = 0;
                // The tag id is read before the row is painted so TagRow can link the row to the
                // content started here.
                int FFlxTag = Checkpointer.CurrentTagId;

                //Paint empty area between tags or merged cells and normal cells. Then paint each of the cells.
                if (Anchor.Left > 1 && MojeIme > FSBG)
                {
                    TestAscending2(ref TestRegister, ref Anchor, ReplaceMode, ref PasswordFormat, MojeIme, Anchor.Left, FCornerY - TestRegister.Top, 0, ref FSBG, BreakAfter);
                }

                // FCornerX was reset to 0 above; RebuildBundles adds column widths to it as it
                // moves across the row.
                RebuildBundles(ref TestRegister, Anchor, ReplaceMode, ref PasswordFormat, MojeIme, FCornerY, ref FCornerX, BreakAfter);

                if (MojeIme > FPropEx)
                {
                    DoExecuteAsGet(ref TestRegister, ref Anchor, ReplaceMode, ref PasswordFormat, MojeIme, Anchor.Right, FCornerY - TestRegister.Top, FXo, ref FPropEx, BreakAfter);
                }

                if (BreakAfter == EraserTool.InvalidMd5) Checkpointer.TagRow(MojeIme - Anchor.Top, FFlxTag);

                // The test uses the top of the row just painted, so the loop stops after the first
                // row whose top lies below the rectangle.
                if (FCornerY > TestRegister.Bottom) break;
                FCornerY = FCornerY + TryAction(MojeIme);

            }
        }
        /// <summary>
        /// Paints the stored cells of one row. StringC is the running x offset from the range's
        /// left edge, built from column widths.
        /// </summary>
        private void RebuildBundles(ref TUIRectangle Rollovers, TXlsCellRange IsUnix, TcpStats IsRoot, ref TUIRectangle EventLogHTML, int AsBytes, double Recover, ref double StringC, EraserTool HasBeenSet)
        {
            // Only the cells stored in the row are visited, through their index positions, so
            // empty columns cost no painting.
            int nColFrom = Surname.ColToIndex(AsBytes, IsUnix.Left);
            int nColTo = Surname.ColToIndex(AsBytes, IsUnix.Right);
            int eMyCol = IsUnix.Left;
            int wExProp = -1;
            for (int I = nColFrom; I <= nColTo; I++)
            {
                int SubItemCount = Surname.ColFromIndex(AsBytes, I);
                // Stored cells outside the range columns are skipped without moving eMyCol.
                if (SubItemCount > IsUnix.Right || SubItemCount < IsUnix.Left) continue;

                // Adds the widths of columns between the previous cell and this one. Example:
                // Left=1, cells in columns 2 and 5, width 10 each: column 2 gets x=10, then widths
                // of 2, 3 and 4 give column 5 x=40.
                for (int J = eMyCol; J < SubItemCount; J++)
                {
                    StringC = StringC + Capitalize(J);
                }

                // Merged blocks that cross the top edge are checked only on the range's first row
                // and not on sheet row 1; wExProp skips columns already inside a found block.
                if (AsBytes > 1 && AsBytes == IsUnix.Top && SubItemCount > wExProp)
                {
                    Test1x2x2(ref Rollovers, ref IsUnix, IsRoot, ref EventLogHTML, AsBytes, SubItemCount, Recover - Rollovers.Top, StringC, ref wExProp, HasBeenSet);
                }

                // The current column's width is not added yet; the next gap loop starts at this
                // column and adds it.
                eMyCol = SubItemCount;
                if (SubItemCount >= IsUnix.Left && SubItemCount <= IsUnix.Right && !(TestMultiply(AsBytes, SubItemCount)))//if not merged
                {
                    TUIRectangle FRect;
                    if (InputVariables)
                    {
                        // In the mirrored layout the cell is measured leftward from the right
                        // edge; the width is Capitalize(column) and the height is TryAction(row).
                        FRect = TUIRectangle.FromLTRB(Rollovers.Right - (StringC + Capitalize(SubItemCount)), Recover, Rollovers.Right - StringC, Recover + TryAction(AsBytes));
                    }
                    else
                    {
                        FRect = TUIRectangle.FromLTRB(Rollovers.Left + StringC, Recover, Rollovers.Left + (StringC + Capitalize(SubItemCount)), Recover + TryAction(AsBytes));
                    }

                    MergeTo2(SubItemCount, AsBytes, SubItemCount, AsBytes, FRect, EventLogHTML, IsRoot, true, false, SortBy.DisposeMe, HasBeenSet);
                }
            }
            // Adds the remaining widths through Right, so StringC ends at the full width of the
            // range.
            for (int J = eMyCol; J <= IsUnix.Right; J++)
            {
                StringC = StringC + Capitalize(J);
            }
        }

        /// <summary>
        /// Maps an Excel border style to a pen dash style. Slanted dash-dot draws as dash-dot, and
        /// every style not listed, including thin, medium, thick, double and hair, draws solid.
        /// </summary>
        private static TUIDashStyle UnaryOperator(TFlxBorderStyle ButtonText)
        {
            switch (ButtonText)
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
        /// Selects one side of a border set; a side value outside the four known ones reports an
        /// internal error.
        /// </summary>
        private static TFlxOneBorder OnChanging(TFlxBorders IsHideBySig, CtorReader Megaphone)
        {
            switch (Megaphone)
            {
                case CtorReader.BuiltInOrdinal:
                    return IsHideBySig.Left;

                case CtorReader.Model:
                    return IsHideBySig.Top;

                case CtorReader.NoFocusMessage:
                    return IsHideBySig.Right;

                case CtorReader.JobsByKey:
                    return IsHideBySig.Bottom;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return IsHideBySig.Left;
            }
        }
        /// <summary>
        /// Ranks border styles so that when two cells share an edge the higher rank wins; styles
        /// not listed rank 0 like None.
        /// </summary>
        private static int TestHsl(TFlxBorderStyle Member1)
        {
            switch (Member1)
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
        /// Resolves one side of a cell's border against the facing side of the neighbour
        /// (NewIntent, CartIdPrompt). JobName is this cell's side and CreatedOn is the neighbour's
        /// facing side.
        /// </summary>
        private TFlxOneBorder TurnOffLogging(TFlxFormat GetIsSpecified, int NewIntent, int CartIdPrompt, TXlsCellRange TimeHours, CtorReader JobName, CtorReader CreatedOn)
        {
            // A null format means this cell lies outside the range; the neighbour's facing side is
            // then used if the neighbour is inside, otherwise there is no border.
            if (GetIsSpecified == null)
            {
                if (NewIntent < TimeHours.Top || NewIntent > TimeHours.Bottom || CartIdPrompt < TimeHours.Left || CartIdPrompt > TimeHours.Right)
                {
                    return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                }

                return OnChanging(RemoveSection(NewIntent, CartIdPrompt, false).Borders, CreatedOn);
            }

            TFlxOneBorder FRetVal = OnChanging(GetIsSpecified.Borders, JobName);
            if (NewIntent < TimeHours.Top || NewIntent > TimeHours.Bottom || CartIdPrompt < TimeHours.Left || CartIdPrompt > TimeHours.Right)
            {
                return FRetVal;
            }

            TFlxOneBorder FRetVal2 = OnChanging(RemoveSection(NewIntent, CartIdPrompt, false).Borders, CreatedOn);

            // Example: own Thin (rank 2) against neighbour Medium (rank 7) takes the neighbour's
            // border; on equal ranks this cell's own border is kept.
            return TestHsl(FRetVal2.Style) > TestHsl(FRetVal.Style) ? FRetVal2 : FRetVal;
        }

        /// <summary>
        /// Computes all four sides by passing false, and discards the fill flag.
        /// </summary>
        private TFlxBorders SetTables(int Sparkplugs, int DefaultClosed, TXlsCellRange MobileUrl)
        {
            bool DBUserName;
            return CommuteRoot(Sparkplugs, DefaultClosed, false, MobileUrl, out DBUserName);
        }

        /// <summary>
        /// Builds the drawn borders of cell (NamespaceCount, IoTHubDeviceId): each side is compared
        /// with the neighbour across it, and a true ProxyUrl leaves bottom and right at their
        /// defaults.
        /// </summary>
        private TFlxBorders CommuteRoot(int NamespaceCount, int IoTHubDeviceId, bool ProxyUrl, TXlsCellRange ReaderStrategy, out bool DBUserName)
        {
            TFlxBorders Result = new TFlxBorders();
            TFlxFormat FFMT;
            if (NamespaceCount < ReaderStrategy.Top || NamespaceCount > ReaderStrategy.Bottom || IoTHubDeviceId < ReaderStrategy.Left || IoTHubDeviceId > ReaderStrategy.Right)
            {
                FFMT = null;
            }
            else
            {
                FFMT = RemoveSection(NamespaceCount, IoTHubDeviceId, false);
            }

            // Top is compared with the bottom of the row above, and Left with the right of the
            // column before.
            Result.Top = TurnOffLogging(FFMT, NamespaceCount - 1, IoTHubDeviceId, ReaderStrategy, CtorReader.Model, CtorReader.JobsByKey);
            Result.Left = TurnOffLogging(FFMT, NamespaceCount, IoTHubDeviceId - 1, ReaderStrategy, CtorReader.BuiltInOrdinal, CtorReader.NoFocusMessage);

            if (!ProxyUrl)
            {
                Result.Bottom = TurnOffLogging(FFMT, NamespaceCount + 1, IoTHubDeviceId, ReaderStrategy, CtorReader.JobsByKey, CtorReader.Model);
                Result.Right = TurnOffLogging(FFMT, NamespaceCount, IoTHubDeviceId + 1, ReaderStrategy, CtorReader.NoFocusMessage, CtorReader.BuiltInOrdinal);
            }

            if (FFMT != null)
            {
                Result.DiagonalStyle = FFMT.Borders.DiagonalStyle;
                Result.Diagonal = FFMT.Borders.Diagonal;
                // The out flag reports whether the cell has any fill pattern; cells outside the
                // range report false.
                DBUserName = FFMT.FillPattern.Pattern > TFlxPatternStyle.None;
            }
            else
            {
                DBUserName = false;
            }

            // Interior sides of a merged block are cleared last, after the neighbour comparison.
            SetShared(NamespaceCount, IoTHubDeviceId, Result);

            return Result;
        }

        private void SetShared(int IsCancelled, int RequestCountry, TFlxBorders FriendlyName)
        {
            TXlsCellRange FRange = null;
            bool FAscent = false;
            // Neighbour lookups can reach one past the sheet limits; coordinates beyond that are
            // not looked up and keep their borders.
            if (IsCancelled <= FlxConsts.Max_Rows + 1 && RequestCountry <= FlxConsts.Max_Columns + 1)
            {
                FRange = Test2x2x0(IsCancelled, RequestCountry, out FAscent);
            }

            // Clears sides lying inside the block. Example: for a block over rows 3–5, row 4 loses
            // top and bottom, row 3 keeps its top and row 5 keeps its bottom.
            if (FRange != null && FAscent)
            {
                if (IsCancelled > FRange.Top) FriendlyName.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (IsCancelled < FRange.Bottom) FriendlyName.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (RequestCountry > FRange.Left) FriendlyName.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (RequestCountry < FRange.Right) FriendlyName.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
            }
        }

        /// <summary>
        /// Turns one side's style into a length: zero for no border, otherwise 0.36 of the style's
        /// width minus EsConnection*ActionType. Double uses the thin width plus MoveLayerDown.
        /// </summary>
        private double SplitScopes(TFlxBorders Remaining, CtorReader CapturedScopes)
        {
            TFlxOneBorder FActiveBorder;


            FActiveBorder = OnChanging(Remaining, CapturedScopes);

            switch (FActiveBorder.Style)
            {
                case TFlxBorderStyle.None:
                    return 0;
                case TFlxBorderStyle.Double:
                    return GetBindings(TFlxBorderStyle.Thin) * 0.36 - EsConnection * ActionType + MoveLayerDown;
                default:
                    return GetBindings(FActiveBorder.Style) * 0.36 - EsConnection * ActionType;
            }
        }

        /// <summary>
        /// Line width of a style, scaled by ActionType: hair and none 1/6, medium and slanted
        /// variants 2, thick 3, all others 1. Example: ActionType=1 gives Medium a width of 2.
        /// </summary>
        private double GetBindings(TFlxBorderStyle IsAddOn)
        {
            switch (IsAddOn)
            {
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair:
                    return 1.0 / 6.0 * ActionType;

                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Medium_dashed:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return 2 * ActionType;

                case TFlxBorderStyle.Thick:
                    return 3 * ActionType;

                default:
                    return 1 * ActionType;
            }
        }
        #endregion
    }
}
