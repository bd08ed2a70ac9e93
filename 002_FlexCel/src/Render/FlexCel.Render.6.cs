/*
 * Draws one spreadsheet cell, including its conditional-format data bar or icon and its text.
 * CastTest first resolves the merged range that holds the cell. If the cell is not the range's
 * top-left corner, CastTest calls itself on that corner with a rectangle grown to cover the whole
 * range. If the cell is empty, it calls itself on the nearest non-empty neighbours so that their
 * text can overflow into it. ConvertEnum lays out the formatted lines, shrinks them or lowers
 * their precision with HomeIs when they don't fit, and lets text spill over empty columns through
 * WeakSeparator. When IpLeft is set, horizontal positions are measured from the right edge of the
 * rectangle, so the geometry is mirrored.
 */
using System;
using FlexCel.Core;
using System.Drawing;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    internal partial class NancyContext : ServiceRemoved
    {
        #region  Private methods

        /// <summary>
        /// APIToken is the column and NonSerialized is the row; row 0 or column 0 is drawn as a
        /// heading. AcceptChanges is the cell's rectangle. SourceBarValue limits the search for
        /// neighbours: CreateChunk stops the leftward search and ShiftLastChunk stops the rightward
        /// one.
        /// </summary>
        private void CastTest(int APIToken, int NonSerialized, int VarianceToken, int ShowMinimized, TUIRectangle AcceptChanges, TUIRectangle MoveLayerDown, NotMatcher NumberOfErrors, bool Desription, bool Screen, TextChanged SourceBarValue, AdhocOutliner DefaultTimeout)
        {
            // Worked example: CellMarginFactor 2, ConfigItems 100 and TrialsCount 1 give a margin
            // of 2 on each side.
            double SideMargins = HasFile.CellMarginFactor * ConfigItems * TrialsCount / 100;

            // These defaults remain in effect for heading cells, because the block that reads the
            // value and the format only runs for real cells.
            bool WillWrap = false;
            THFlxAlignment hAlign = THFlxAlignment.general;
            TVFlxAlignment vAlign = TVFlxAlignment.bottom;
            double Angle = 0;
            bool VerticalText = false;
            bool ReallyVerticalText = false;
            TUIColor TextColor = Colors.Black;
            TFlxFont NewFont = Committing.GetDefaultFont;
            ShellExecutor FontStyle = new ShellExecutor(TFlxFontStyles.None);
            TypeArguments hAlignment = TypeArguments.Captures;
            ExceptionJob TextVAlignment = ExceptionJob.GridFSSettings;
            double OffsetX = 0;
            bool IsIcon = false;
            TRichString Description = new TRichString();
            TFlxReadingOrder dropdownItemCount = TFlxReadingOrder.Context;
            bool IsHidden = false;
            bool IsEmptyString = false;
            double NEtx = 0;
            double VerticalTextWidth = 0;

            if (Committing == null) return;

            TAdaptativeFormats prompter = null;
            bool IsMerged = false;

            TUIRectangle ClipSlash;
            // Only cells with a row and a column of at least 1 have a value and a format to look
            // up.
            if (NonSerialized > 0 && APIToken > 0)
            {
                // RebuildTree returns the range that contains the cell and reports whether that
                // range is merged.
                TXlsCellRange cr = RebuildTree(NonSerialized, APIToken, out IsMerged);
                if (IsMerged && Screen) return;

                // Clears the NumberOfErrors entries on this row for columns APIToken through
                // cr.Right - 1. These are keyed the same way as the entries WeakSeparator clears
                // when text spills across columns.
                if (!IsMerged && cr.Right > APIToken && NumberOfErrors != null)
                {
                    for (int col = APIToken; col < cr.Right; col++)
                        NumberOfErrors[Topics.LoadFullName(NonSerialized, col)] = null;
                }

                // LowerBound(a, b) serves as the width of columns a to b-1. With IpLeft set, the
                // rectangle is anchored on its right edge, so X is moved back by the columns to
                // the right of this cell. For example, when drawing column B of the merge B:D, X
                // moves back by the widths of C and D.
                if (IpLeft)
                {
                    if (cr.Left != cr.Right) AcceptChanges.Width = LowerBound(cr.Left, cr.Right + 1);
                    if (APIToken < cr.Right) AcceptChanges.X -= LowerBound(APIToken + 1, cr.Right + 1);
                }
                else
                {
                    // Without IpLeft, X is moved back by the widths of the merged columns to the
                    // left of this cell, so the rectangle starts at cr.Left.
                    if (APIToken > cr.Left) AcceptChanges.X -= LowerBound(cr.Left, APIToken);
                    if (cr.Left != cr.Right) AcceptChanges.Width = LowerBound(cr.Left, cr.Right + 1);
                }

                // PrepareAsync does for rows what LowerBound does for columns: it moves Y up to
                // cr.Top and sets the height of the merged rows.
                if (NonSerialized > cr.Top) AcceptChanges.Y -= PrepareAsync(cr.Top, NonSerialized);
                if (cr.Top != cr.Bottom) AcceptChanges.Height = PrepareAsync(cr.Top, cr.Bottom + 1);

                // A merged range is drawn only from its top-left cell, using the rectangle that
                // already covers the whole merge. The return keeps the content from being drawn a
                // second time.
                if (APIToken > cr.Left || NonSerialized > cr.Top)
                {
                    CastTest(cr.Left, cr.Top, VarianceToken, ShowMinimized, AcceptChanges, MoveLayerDown, NumberOfErrors, Desription, Screen, SourceBarValue, DefaultTimeout);
                    return;
                }

                object val = IsPrimType(NonSerialized, APIToken);

                TFormula f = val as TFormula;
                if (f != null)
                {
                    // When UsingClauses is set, the formula text is shown; otherwise the cached
                    // result converted by TExcelTypes.ArrayShort is shown.
                    if (UsingClauses) val = f.Text;
                    else
                    {
                        val = TExcelTypes.ArrayShort(f.Result);
                    }
                }

                TDrawingConditionalFormat dr;
                TFlxFormat format = GetXsdType(NonSerialized, APIToken, IsMerged, Desription, out dr);
                dropdownItemCount = format.ReadingOrder;
                // Sets the default horizontal alignment from the value's type. It sets
                // ReallyVerticalText for text values, and it stores numbers in VerticalTextWidth
                // so that ConvertEnum can later reformat them to fit.
                CreateBrowser(val, format, ref ReallyVerticalText, ref VerticalTextWidth, ref hAlignment);
                WillWrap = format.WillWrap;
                // For values that CreateBrowser did not flag as text, wrapping is dropped unless
                // TestTearDown on the number format with '\n' succeeds.
                if (!ReallyVerticalText && WillWrap && !Projection.TestTearDown(format.Format, '\n')) WillWrap = false;

                TextColor = format.Font.Color.ToColor(HasFile, Colors.Black);
                NewFont = (TFlxFont)format.Font.Clone();
                // The data bar or icon is drawn before the text. NEtx receives the width the icon
                // takes up, and IsHidden reports whether the conditional format hides the value.
                if (Desription && !LassoPolygon) GetText(HasFile, format, dr, NewFont, AcceptChanges, SideMargins, out NEtx, out IsHidden);

                FontStyle = new ShellExecutor(format.Font.Style);

                Angle = StripQuote(format.Rotation, out VerticalText, IpLeft);
                // Shrink-to-fit only applies when the text does not wrap. ConvertEnum receives
                // this as AppSettings and uses it to scale a single line that is too wide.
                IsIcon = format.ShrinkToFit && !format.WillWrap;
                hAlign = format.HAlignment;
                // An explicit horizontal alignment overrides the type-based default. General
                // alignment keeps that default and sets IsEmptyString.
                ReadNativeType(hAlign, ref hAlignment, out IsEmptyString);

                vAlign = format.VAlignment;
                OutputJson2(vAlign, Angle, ref TextVAlignment);

                bool IsTime;
                bool IsDate;
                // Formatting can change TextColor, and it can return adaptive formats in prompter.
                Description = TFlxNumberFormat.FormatValue(val, format.Format, ref TextColor, Committing, out IsTime, out IsDate, out prompter);
                if (prompter != null && !prompter.IsEmpty)
                    Description = new TRichString(prompter.ApplySeparators(Description.ToString()));
                Description = BlobRequest.AddListener(Description, StatsPeriodSec, format.ReadingOrder, LogicalTime);

                if (format.Indent != 0)
                {
                    // Worked example: an indent of 2 with a space width of 10 gives an offset of 2
                    // * 3 * 10 * 0.743 = 44.58 before print scaling.
                    OffsetX = format.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(HasFile) * 0.743;
                    switch (HasFile.CellIndentationRendering)
                    {
                        case TCellIndentationRendering.ScaleIndentationWithPrintScale:
                            OffsetX *= TrialsCount;

                            break;
                        case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
                            if (HasFile.PrintHeadings) OffsetX *= TrialsCount;
                            break;

                    }
                }
            }
            // In a row heading, the text is shown bold and navy when that row does not have an
            // automatic height.
            if (APIToken == 0 && NonSerialized > 0 & !HasFile.GetAutoRowHeight(NonSerialized)) //Show Row Height
            {
                NewFont.Style |= TFlxFontStyles.Bold;
                TextColor = Colors.Navy;
            }
            // Headings use the alignment that ReadNativeType assigns to center. Column headings
            // take their text from UseEncoding and row headings from GetFolderValue, while the
            // corner cell (0,0) keeps empty text.
            if (APIToken == 0 || NonSerialized == 0) //Row / Col Headings.
            {
                hAlignment = TypeArguments.Evaluating;
                if (NonSerialized == 0 && APIToken != 0) Description = UseEncoding(APIToken);
                else if (NonSerialized != 0) Description = GetFolderValue(NonSerialized);
            }

            // ReadMetadata is the same test WeakSeparator uses to keep spreading text into a cell.
            // Such a cell draws nothing of its own; instead it redraws the neighbours whose text
            // may overflow into it.
            if (ReadMetadata(NonSerialized, APIToken))
            {
                if (SourceBarValue != TextChanged.CreateChunk) //Try to find a previous cell that is not empty and use it.
                {
                    // Walks back through the row's cell indexes, skipping cells that pass
                    // ReadMetadata, until it finds a candidate or index 0.
                    int c = Committing.ColToIndex(NonSerialized, APIToken) - 1;
                    for (; c > 0 && ReadMetadata(NonSerialized, Committing.ColFromIndex(NonSerialized, c)); c--) { }
                    if (c > 0)
                    {
                        int aCol = Committing.ColFromIndex(NonSerialized, c);
                        // ForbiddenIfNot is the same check WeakSeparator makes before growing text
                        // to the right. The neighbour is redrawn in its own rectangle, which
                        // AssertPoint derives from this cell's rectangle.
                        if (ForbiddenIfNot(NonSerialized, aCol))
                        {
                            double fLeft;
                            double fRight;
                            AssertPoint(APIToken, ref AcceptChanges, aCol, out fLeft, out fRight);
                            CastTest(aCol, NonSerialized, VarianceToken, ShowMinimized, TUIRectangle.FromLTRB(fLeft, AcceptChanges.Top, fRight, AcceptChanges.Bottom), MoveLayerDown, NumberOfErrors, Desription, Screen, SourceBarValue, DefaultTimeout);
                        }
                    }
                }
                if (SourceBarValue != TextChanged.ShiftLastChunk) // Try to find the next cell
                {
                    int c = Committing.ColToIndex(NonSerialized, APIToken);
                    // Walks forward through the cell indexes while they stay within ColCountInRow
                    // and the cells pass ReadMetadata.
                    for (; c > 0 && c <= Committing.ColCountInRow(NonSerialized) && ReadMetadata(NonSerialized, Committing.ColFromIndex(NonSerialized, c)); c++) { }
                    if (c > 0 && c <= Committing.ColCountInRow(NonSerialized))
                    {
                        int bCol = Committing.ColFromIndex(NonSerialized, c);

                        // BaseCtorCall mirrors the check WeakSeparator makes before growing text
                        // to the left.
                        if (BaseCtorCall(NonSerialized, bCol))
                        {
                            double fLeft;
                            double fRight;
                            AssertPoint(APIToken, ref AcceptChanges, bCol, out fLeft, out fRight);
                            CastTest(bCol, NonSerialized, VarianceToken, ShowMinimized, TUIRectangle.FromLTRB(fLeft, AcceptChanges.Top, fRight, AcceptChanges.Bottom), MoveLayerDown, NumberOfErrors, Desription, Screen, SourceBarValue, DefaultTimeout);
                        }
                    }
                }
                return;
            }

            // The text area starts after the icon. For example, a 15-wide icon in a cell at Left
            // 100 and Width 60 leaves a text area at Left 115 with Width 45.
            ClipSlash = (NEtx > 0) ? new TUIRectangle(AcceptChanges.Left + NEtx, AcceptChanges.Top, AcceptChanges.Width - NEtx, AcceptChanges.Height) : AcceptChanges;

            // OnMouseClick and InvocableRule run as a pair around the drawing when Desription is
            // set and DefaultTimeout is Create.
            if (Desription && DefaultTimeout == AdhocOutliner.Create) ZeroPosition.OnMouseClick(ShowMinimized, VarianceToken);

            if (!IsHidden)
            {
                DefRangeSym Description2 = new DefRangeSym(Description, dropdownItemCount);
                // The method passes this as NameTable so that ConvertEnum can call back into
                // WeakSeparator to let the text spill over neighbouring columns.
                ConvertEnum(Committing, ZeroPosition, PropertyTest, TrialsCount, StatsPeriodSec, this, APIToken, NonSerialized, ref ClipSlash, ref MoveLayerDown, NumberOfErrors, Desription, Screen, SideMargins, WillWrap, IsEmptyString, hAlign, vAlign, Angle, VerticalText, NewFont, ref TextColor, ref FontStyle, ref hAlignment, TextVAlignment,
                    OffsetX, Description2, IsMerged, ReallyVerticalText, VerticalTextWidth, prompter, IsIcon, IpLeft);
            }
            if (Desription && DefaultTimeout == AdhocOutliner.Create) ZeroPosition.InvocableRule();
        }

        /// <summary>
        /// Computes the left and right edges of column IsExecuting from the rectangle of column
        /// IsErrorEnabled. Without IpLeft, if Opened.Left is 100, LowerBound(5, 7) is 100 and
        /// LowerBound(5, 8) is 160, the edges of column 7 are 200 and 260. With IpLeft, the same
        /// widths are subtracted from Opened.Right.
        /// </summary>
        private void AssertPoint(int IsErrorEnabled, ref TUIRectangle Opened, int IsExecuting, out double IsSane, out double FooterView)
        {
            if (IpLeft)
            {
                IsSane = Opened.Right - LowerBound(IsErrorEnabled, IsExecuting + 1);
                FooterView = Opened.Right - LowerBound(IsErrorEnabled, IsExecuting);
            }
            else
            {
                IsSane = Opened.Left + LowerBound(IsErrorEnabled, IsExecuting);
                FooterView = Opened.Left + LowerBound(IsErrorEnabled, IsExecuting + 1);
            }
        }

        /// <summary>
        /// Mirrors a horizontal offset inside a width when IpLeft is set. For example, offset 30 in
        /// width 100 becomes 70; otherwise the offset is returned unchanged.
        /// </summary>
        private double KeyFrameBlock(double OutputProp, double PreviousLevel)
        {
            if (IpLeft) return PreviousLevel - OutputProp;
            return OutputProp;
        }

        /// <summary>
        /// Draws the conditional format's data bar, then its icon, but the icon only for unrotated
        /// cells. SourceValue is the icon's width, or 0 if there is none. TypeParsers becomes true
        /// if either the bar or the icon hides values.
        /// </summary>
        private void GetText(ExcelFile Expanded, TFlxFormat RestCMD, TDrawingConditionalFormat NextLine, TFlxFont DBProvider, TUIRectangle MinimumValue, double KeepTemp, out double SourceValue, out bool TypeParsers)
        {
            SourceValue = 0;
            TypeParsers = false;
            if (NextLine == null) return;

            if (NextLine.DataBar.HasDataBar)
            {
                if (!TypeParsers) TypeParsers = NextLine.DataBar.HideValues;
                Descendants(NextLine, MinimumValue);
            }
            if (NextLine.IconSet.HasIcon && RestCMD.Rotation == 0)
            {
                if (!TypeParsers) TypeParsers = NextLine.IconSet.HideValues;
                EnsureState(RestCMD, NextLine, DBProvider, MinimumValue, out SourceValue);
            }
        }

        private void Descendants(TDrawingConditionalFormat TargetResult, TUIRectangle BTreeMatches)
        {
            // Unlike the margin in CastTest, this margin is not divided by 100 and does not use
            // ConfigItems.
            double SideMargins = HasFile.CellMarginFactor * TrialsCount;
            TUIRectangle rect = TargetResult.DataBar.Rectangle;
            // DataBar.Rectangle holds fractions of the cell's inner area. For example, with a cell
            // width of 100 and margins of 2, the inner width is 96, and a Left of 0.25 with a
            // Width of 0.5 puts a 48-wide bar 24 past the margin.
            double wt = (BTreeMatches.Width - SideMargins * 2) * rect.Width;
            if (wt < 0) return;
            // A negative width means the cell is narrower than its margins. A zero-width bar is
            // still worth processing when there is an axis line to draw.
            if (TargetResult.DataBar.AxisColor.IsEmpty && wt == 0) return;

            double ht = (BTreeMatches.Height - SideMargins * 2) * rect.Height;
            if (ht <= 0) return;
            TUIRectangle r = new TUIRectangle(BTreeMatches.Left + SideMargins + (BTreeMatches.Width - SideMargins * 2) * rect.Left, BTreeMatches.Top + SideMargins + (BTreeMatches.Height - SideMargins * 2) * rect.Top, wt, ht);

            ZeroPosition.SearchMulti(BTreeMatches);

            if (wt > 0)
            {
                // Either the pen or the brush may be null when its colour is empty, and the using
                // statements accept null.
                using (TUIPen p = AsJsonString(TargetResult.DataBar.BorderColor))
                using (TUIBrush br = IsDbReference(r, TargetResult.DataBar.FillColor, TargetResult.DataBar.IsGradient, TargetResult.DataBar.IsRightToLeft))
                {
                    ZeroPosition.IndexExists(p, br, r.Left, r.Top, r.Width, r.Height);
                }
            }

            if (!TargetResult.DataBar.AxisColor.IsEmpty)
            {
                using (TUIPen p = TUIPen.Create(TargetResult.DataBar.AxisColor, 0.75 * TrialsCount))
                {
                    p.DashStyle = TUIDashStyle.Dash;
                    // The dashed axis spans the full cell height, at the bar rectangle's right
                    // edge for right-to-left bars and at its left edge otherwise.
                    double posit = TargetResult.DataBar.IsRightToLeft ? TargetResult.DataBar.Rectangle.Right : TargetResult.DataBar.Rectangle.Left;
                    double offs = BTreeMatches.Left + SideMargins + (BTreeMatches.Width - 2 * SideMargins) * posit;
                    ZeroPosition.IsEnabled(p, offs, BTreeMatches.Top, offs, BTreeMatches.Bottom);
                }
            }
        }

        /// <summary>
        /// Returns a null pen, meaning no border, when the colour is empty or when LassoPolygon is
        /// set.
        /// </summary>
        private TUIPen AsJsonString(TUIColor TypeToValidate)
        {
            if (TypeToValidate.IsEmpty || LassoPolygon) return null;
            return TUIPen.Create(TypeToValidate, 0.5 * TrialsCount);
        }

        /// <summary>
        /// Returns null when there is no fill colour. A gradient blends the fill with white, and
        /// LastTag swaps which end of the gradient is white.
        /// </summary>
        private TUIBrush IsDbReference(TUIRectangle PublicBlobName, TUIColor IsRunning, bool MasterStatus, bool LastTag)
        {
            if (IsRunning.IsEmpty) return null;
            if (MasterStatus)
            {
                if (LastTag) return TUILinearGradientBrush.Create(PublicBlobName, TUIColor.FromArgb(255, 255, 255), IsRunning, 0, false);
                return TUILinearGradientBrush.Create(PublicBlobName, IsRunning, TUIColor.FromArgb(255, 255, 255), 0, false);
            }

            return TUISolidBrush.Create(IsRunning);
        }

        /// <summary>
        /// Sizes the icon as a square that is one text line high, minus the margins. Detector
        /// returns the horizontal space used. For example, a line height of 15 with a margin of 1.5
        /// gives an icon of 12 and a Detector of 15, which CastTest uses to shift the text.
        /// </summary>
        private void EnsureState(TFlxFormat UriElements, TDrawingConditionalFormat FciEnergy, TFlxFont CultureNames, TUIRectangle Expand, out double Detector)
        {
            TUIFont fm = PropertyTest.SchedulePurge(CultureNames, TrialsCount);
            double SideMargins = HasFile.CellMarginFactor * TrialsCount * 1.5; //Using a higher side margin since the icon may have transparency.
            double height = ZeroPosition.TransformLock(DefRangeSym.NegativeOne, fm, null).Height - SideMargins * 2;

            // Top alignment is the default; center and the bottom-like alignments reposition the
            // icon below.
            double top = Expand.Top + SideMargins; //| TVFlxAlignment.Top
            double left = Expand.Left + SideMargins;
            switch (UriElements.VAlignment)
            {
                case TVFlxAlignment.center:
                    top = (Expand.Top + Expand.Bottom - height) / 2;
                    break;
                case TVFlxAlignment.bottom:
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    top = Expand.Bottom - height - SideMargins;
                    break;

            }

            ZeroPosition.SearchMulti(Expand);
            new TcpFlags(ZeroPosition, TrialsCount).OnPreviewKeyUp(new TUIRectangle(left, top, height, height), FciEnergy.IconSet.Icon.IconSet, FciEnergy.IconSet.Icon.IconNumber);
            Detector = height + 2 * SideMargins;
        }

        #endregion

        /// <summary>
        /// Creates the text representation and sets the alignment for a CellValue.
        /// </summary>
        /// <exclude/>
        public static void CreateBrowser([ToDoLU("TCellValue")] object KILOMETERS, TFlxFormat Probability, ref bool CorDebug, ref double OnFound, ref TypeArguments CorILFrame)
        {
            // Mapping of the type defaults, matching ReadNativeType: Evaluating (center) for
            // booleans and errors, Captures (left) for text unless Logical4 selects CoreService,
            // and CoreService (right) for numbers and everything else.
            switch (TExcelTypes.ObjectToCellType(KILOMETERS))
            {
                case TCellType.Bool:
                case TCellType.Error:
                    CorILFrame = TypeArguments.Evaluating;
                    break;
                case TCellType.String:
                case TCellType.Unknown: //could be a formula that evaluates to a string
                    // A rich string is converted through its string cast; plain strings are taken
                    // as they are.
                    string s = (string)(KILOMETERS as TRichString);
                    if (s == null) s = KILOMETERS as string;
                    if (s != null && DefRangeSym.Logical4(s, true))
                        CorILFrame = TypeArguments.CoreService;
                    else
                        CorILFrame = TypeArguments.Captures;
                    CorDebug = true;
                    break;
                case TCellType.Number:
                    // The number is only kept for refitting when the format is empty, "@" or
                    // General. Because 0 also stands for "no number", the value zero falls back to
                    // filling with '#'.
                    if (Probability.Format == null || Probability.Format.Length == 0 ||
                        Probability.Format == "@" || String.Equals(Probability.Format, "general", StringComparison.OrdinalIgnoreCase)) OnFound = Convert.ToDouble(KILOMETERS, System.Globalization.CultureInfo.CurrentCulture);
                    CorILFrame = TypeArguments.CoreService;
                    break;
                default:
                    CorILFrame = TypeArguments.CoreService;
                    break;
            }
        }

        /// <exclude/>
        internal static void OutputJson2(TVFlxAlignment RequestTimeout, double RenderContext, ref ExceptionJob DeliveryDate)
        {
            // Justify and distributed only switch to top when the text is unrotated; rotated text
            // keeps the incoming value.
            switch (RequestTimeout)
            {
                case TVFlxAlignment.top:
                    DeliveryDate = ExceptionJob.Splorg;
                    break;
                case TVFlxAlignment.center:
                    DeliveryDate = ExceptionJob.VnodeState;
                    break;
                case TVFlxAlignment.bottom:
                    DeliveryDate = ExceptionJob.GridFSSettings;
                    break;
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    if (RenderContext == 0) DeliveryDate = ExceptionJob.Splorg;
                    break;
            }

        }

        /// <exclude/>
        internal static void ReadNativeType(THFlxAlignment IntendedFiles, ref TypeArguments AutoReload, out bool IsSorted)
        {
            IsSorted = false;
            // General leaves AutoReload unchanged and reports it through IsSorted. Alignments that
            // are not listed leave AutoReload unchanged too.
            switch (IntendedFiles)
            {
                case THFlxAlignment.left:
                    AutoReload = TypeArguments.Captures;
                    break;
                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    AutoReload = TypeArguments.Evaluating;
                    break;
                case THFlxAlignment.right:
                    AutoReload = TypeArguments.CoreService;
                    break;
                case THFlxAlignment.general:
                    IsSorted = true;
                    break;
            }
        }

        /// <summary>
        /// Fills the width with '#' characters. For example, a width of 50 with a '#' 7 wide gives
        /// 7 characters, 49 wide. If '#' measures 0, 15 characters are used.
        /// </summary>
        static private ListDependency Initialize2(SeatQuantity CurrentSchema, BigDecimalOps DefaultPoint, double Dispatched, TUIFont SecurePassword, double RawOptions)
        {
            DefRangeSym desc1 = new DefRangeSym((TRichString)"#", TFlxReadingOrder.Context);
            double tm;
            TUISize s = QSimAssert.SetWindowPos(CurrentSchema, DefaultPoint, Dispatched, SecurePassword, desc1, out tm);
            int count = s.Width == 0 ? 15 : (int)(RawOptions / s.Width);
            if (count < 0) count = 0;
            return new ListDependency(new DefRangeSym(new TRichString(new string('#', count)), TFlxReadingOrder.Context), false, s.Width * count, s.Height, null);
        }

        /// <exclude/>
        public static ListDependency HomeIs(SeatQuantity ILRanges, BigDecimalOps ScriptName, double ShowRoot, TUIFont Alignment, double DeleteAllTasks, double ReturnLabel, double CorAppDomain)
        {

            // A value of 0 means there is no number to reformat, so the width is filled with '#'
            // instead.
            if (DeleteAllTasks == 0) return Initialize2(ILRanges, ScriptName, ShowRoot, Alignment, ReturnLabel);

            TUISize found = new TUISize(0, 0);
            DefRangeSym desc2 = null;

            int enm1 = 15;
            int enm2 = 0;

            // Binary search over the "G" precision, from 1 to 16 significant digits, for the
            // largest precision whose text fits within ReturnLabel minus both margins. For
            // example, if 12345.678 fits only up to 6 digits, the result is "12345.7".
            while (enm2 <= enm1)
            {
                int middle = (enm1 + enm2) / 2;

                DefRangeSym desc1 = new DefRangeSym(new TRichString(DeleteAllTasks.ToString("G" + (middle + 1).ToString(System.Globalization.CultureInfo.CurrentCulture), System.Globalization.CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);

                double tm;
                TUISize s = QSimAssert.SetWindowPos(ILRanges, ScriptName, ShowRoot, Alignment, desc1, out tm);

                if (s.Width > ReturnLabel - 2 * CorAppDomain)
                {
                    enm1 = middle - 1;
                }
                else
                {
                    desc2 = desc1;
                    found = s;
                    enm2 = middle + 1;
                }
            }

            // If even one significant digit is too wide, the method falls back to '#' fill.
            if (desc2 != null) return new ListDependency(desc2, false, found.Width, found.Height, null);

            return Initialize2(ILRanges, ScriptName, ShowRoot, Alignment, ReturnLabel);
        }

		
		/// <exclude />
        internal static void ConvertEnum(ExcelFile PurgeStorage, SeatQuantity CreatedOn, BigDecimalOps BlobName, double JoinExpression, bool CanEvaluate, ServiceRemoved NameTable, int MessageLog, int IsRecurContext, ref TUIRectangle Maximumspeed, ref TUIRectangle Association, NotMatcher TextArea, bool IsDateTime, bool ScanInterval, double Changing, bool KeystoreName, bool NetworkWrites, THFlxAlignment IsPolymorphic, TVFlxAlignment SimpleProperty, double FormsAuth, bool SpaRoom1,
            TFlxFont SelectAll, ref TUIColor MyChild, ref ShellExecutor IDontWork, ref TypeArguments BindableWidth, ExceptionJob INCREASING, double RawString, DefRangeSym TotalHeight, bool DomainWildcard, bool TextLines, double LoadPalette, TAdaptativeFormats DaysOfWeek, bool AppSettings, bool CountryRegion)
        {
            // The font size is scaled by the style's CurrentKey times JoinExpression.
            TUIFont fn = BlobName.SchedulePurge(SelectAll, IDontWork.CurrentKey * JoinExpression);
            TUITextDecoration dec = ExcelFont.ConvertTextDecoration(SelectAll);
            double angleSin = Math.Sin(FormsAuth * Math.PI / 180.0);
            double angleCos = Math.Cos(FormsAuth * Math.PI / 180.0);

            TUISize maxSize;
            SimpleFunction getLines;
            MyCoolResolver lineStr;

            // Adaptive formats are passed on only when IsDateTime is set.
            TAdaptativeFormats ForProvider = IsDateTime ? DaysOfWeek : null;


            double k = 1;
            // The indent offset is taken off the left of the layout rectangle.
            TUIRectangle opposite = new TUIRectangle(Maximumspeed.Left + RawString, Maximumspeed.Top, Maximumspeed.Width - RawString, Maximumspeed.Height);
            BlobRequest.ToCapiKeyBlob(CreatedOn, BlobName, JoinExpression, opposite, Changing, KeystoreName, FormsAuth, SpaRoom1, TotalHeight, fn, ForProvider, out maxSize, out getLines, out lineStr);

            // With no laid-out lines there is nothing to draw, and no spill-over either.
            if (getLines.Count <= 0) return;
            // Only a single line is refitted. Text that is not shrink-to-fit is left at full
            // width, so it can spill or clip. Shrink-to-fit scales the line down. Other values
            // that are too wide are reformatted with fewer digits by HomeIs.
            if (getLines.Count == 1)
            {
                if (!AppSettings && TextLines) { }
                else
                {
                    double maxWidht = Maximumspeed.Width;
                    // For rotated text, the usable length comes from the height along the slant.
                    // For example, at 45° with a height of 100 and a line height of 10, it is
                    // 141.4 - 10 = 131.4.
                    if (FormsAuth != 0) maxWidht = Maximumspeed.Height / Math.Abs(angleSin) - getLines[0].HandlePackage * angleCos / Math.Abs(angleSin);
                    if (getLines[0].MarginControl > maxWidht - 2 * Changing)
                    {
                        if (AppSettings)
                        {
                            if (getLines[0].MarginControl > 0) k = (maxWidht - 2 * Changing) / getLines[0].MarginControl;
                            else k = 1;
                            if (k > 1) k = 1;
                            getLines[0].MarginControl *= k;
                            getLines[0].HandlePackage *= k;
                            maxSize.Width *= k;
                            maxSize.Height *= k;
                        }
                        else
                            getLines[0] = HomeIs(CreatedOn, BlobName, JoinExpression, fn, LoadPalette, maxWidht, Changing);
                    }
                }
            }


            double[] linesPos;
            double[] linesHeight;

            TUIRectangle bound = BlobRequest.SetVersion(out linesPos, out linesHeight, TotalHeight, INCREASING, ref BindableWidth, RawString,
                FormsAuth, Maximumspeed, Changing, maxSize, NetworkWrites, SpaRoom1, angleSin, angleCos, getLines, PurgeStorage.Linespacing, SimpleProperty,  CountryRegion);

            // Wrapped, merged or shrink-to-fit text that has ScanInterval set stops once it has
            // been laid out.
            if ((KeystoreName || DomainWildcard || AppSettings) && ScanInterval) return;

            TUIRectangle textExt = new TUIRectangle(Maximumspeed.Left + Changing, Maximumspeed.Top, Maximumspeed.Width - 2 * Changing, Maximumspeed.Height);

            // Only unwrapped, unmerged, non-shrunk text in a real column may spill into
            // neighbouring columns. WeakSeparator grows textExt until it holds bound.
            if (!KeystoreName && !DomainWildcard && !AppSettings && MessageLog >= 0)
            {
                NameTable.WeakSeparator(MessageLog, IsRecurContext, TextArea, BindableWidth, ref textExt, ref bound);
            }
            if (IsDateTime && TotalHeight.SmallThumbnail > 0)
            {
                BlobRequest.SetPrelight(PurgeStorage, CreatedOn, BlobName, JoinExpression, CanEvaluate, Maximumspeed, Association, textExt, bound, Changing, IsPolymorphic, SimpleProperty, FormsAuth, MyChild, IDontWork, maxSize, getLines, fn, dec, lineStr, linesPos, linesHeight, k);
            }

        }

        /// <exclude />
        public void WeakSeparator(int OuterSelector, int RawValue, NotMatcher Lexeme, TypeArguments FunctionToken, ref TUIRectangle TextVersion, ref TUIRectangle EnergyOffset)
        {
            // First loop: it grows the extent into higher column numbers. With IpLeft set, that
            // growth appears on the left, so X moves back. It stops when the text fits
            // (ShouldHave) or when the column leaves the cached range that starts at LastStatus
            // with Prepares2.Length entries. It also stops past Max_Columns + 1, at a cell that
            // fails ReadMetadata, or when OnCodeChanging reports a stop.
            int col = OuterSelector + 1;

            // c is the alignment for which no search in this direction is needed; the second loop
            // inverts it for the opposite direction.
            TypeArguments c = IpLeft ? TypeArguments.Captures: TypeArguments.CoreService;
            if (FunctionToken != c && ForbiddenIfNot(RawValue, OuterSelector)) //If hAlign is right, we don't need to search to the right.
            {
                while (ShouldHave(ref EnergyOffset, ref TextVersion, IpLeft) && col >= LastStatus && col - LastStatus < Prepares2.Length && col <= FlxConsts.Max_Columns + 1 && ReadMetadata(RawValue, col)) //we don't need to grow the line after the last column
                {
                    if (OnCodeChanging(RawValue, col)) break;

                    double w = ParsePaths(col);
                    TextVersion.Width += w;
                    if (IpLeft) TextVersion.X -= w;
                    // Clears the NumberOfErrors entry between the previous column and the one the
                    // text now covers.
                    if (Lexeme != null) Lexeme[Topics.LoadFullName(RawValue, col - 1)] = null;

                    col++;
                }
            }

            // Second loop: it grows into lower column numbers, mirroring the first loop, and
            // clears the entry keyed on the column that is entered.
            col = OuterSelector - 1;
            c = IpLeft? TypeArguments.CoreService: TypeArguments.Captures;
            if (FunctionToken != c && BaseCtorCall(RawValue, OuterSelector)) //If hAlign is left, we don't need to search to the left.
            {
                while (ShouldHave(ref EnergyOffset, ref TextVersion, !IpLeft) && col >= LastStatus && col - LastStatus < Prepares2.Length && col <= FlxConsts.Max_Columns + 1 && ReadMetadata(RawValue, col))
                {
                    if (OnCodeChanging(RawValue, col)) break;

                    double w = ParsePaths(col);
                    TextVersion.Width += w;
                    if (!IpLeft) TextVersion.X -= w;
                    if (Lexeme != null) Lexeme[Topics.LoadFullName(RawValue, col)] = null;

                    col--;
                }
            }
        }

        /// <summary>
        /// Returns whether bound still extends past the extent on the side being grown: the left
        /// edge when RequestedSeats is set, the right edge otherwise.
        /// </summary>
        private bool ShouldHave(ref TUIRectangle LuisServiceIds, ref TUIRectangle RunTrotterStep, bool RequestedSeats)
        {
            if (RequestedSeats) return LuisServiceIds.Left < RunTrotterStep.Left;
            return LuisServiceIds.Right > RunTrotterStep.Right;
        }

        #region FProtectedMethods

        /// <summary>
        /// Gets the coordinates of a certain cell.
        /// </summary>
        protected void ToMongoCommit(int Interactivity, int Details, out int ExternAliases, out int LastExtent, TXlsCellRange IsEndTag, TUIRectangle DateOfBirth, ProjectionTask IsDynamic)
        {
            // The row comes from LookupSubject and the column from Autofac, both with precision
            // 100. The precision returned is discarded.
            int yPrec;
            LookupSubject(Interactivity, out ExternAliases, IsEndTag, DateOfBirth, IsDynamic, 100, out yPrec);
            Autofac(Details, out LastExtent, IsEndTag, DateOfBirth, IsDynamic, 100, out yPrec);

        }

        private void ThrowIfFrozen(int SmallInteger, out int IdGenerator, TXlsCellRange PackageId, TUIRectangle TokenValue, ProjectionTask ViewModelType)
        {
            int yPrec;
            LookupSubject(SmallInteger, out IdGenerator, PackageId, TokenValue, ViewModelType, 100, out yPrec);
        }

        private void ReadAsJson(int Counter8, out int AsGuid, TXlsCellRange RefireCount, TUIRectangle AllowDocking, ProjectionTask AnyElement)
        {
            int xPrec;
            Autofac(Counter8, out AsGuid, RefireCount, AllowDocking, AnyElement, 100, out xPrec);
        }

        /// <summary>
        /// Gets the coordinates of a certain cell. Returns the precision used for caching purposes.
        /// </summary>
        private void LookupSubject(int DataTokens, out int MinHistory, TXlsCellRange OrderId, TUIRectangle Object2, ProjectionTask OutputCount, int Frontbrakes, out int LinkMetaData)
        {
            // Passes the vertical data to TestSort (range rows, rectangle top, height and bottom,
            // and ExactInference for the row), with a final flag of true. Autofac passes the
            // horizontal counterparts with false.
            TestSort(DataTokens, out MinHistory, OrderId.Top, OrderId.Bottom, OrderId.Bottom, Object2.Top, Object2.Height, Object2.Bottom, OutputCount.Placed, OutputCount.ExactInference(DataTokens), Frontbrakes, out LinkMetaData, true);
        }

        /// <summary>
        /// Gets the coordinates of a certain cell. Returns the precision used for caching purposes.
        /// </summary>
        private void Autofac(int NumMessages, out int Managed, TXlsCellRange Restarted, TUIRectangle UserQuestion, ProjectionTask Geography, int ApprovedScope, out int SchedulerType)
        {
            TestSort(NumMessages, out Managed, Restarted.Left, Restarted.Right, Restarted.Bottom, UserQuestion.Left, UserQuestion.Width, UserQuestion.Right, Geography.DocA2, Geography.IsStale(NumMessages), ApprovedScope, out SchedulerType, false);
        }

        /// <exclude/>
        private double VariablesNames(int HourlyWage, bool LabelIndent)
        {
            // Returns the column's width when LabelIndent is false, the same width WeakSeparator
            // adds per column; otherwise it returns TranslateTake.
            if (!LabelIndent) return ParsePaths(HourlyWage);
            return TranslateTake(HourlyWage);
        }

        /// <exclude/>
        private bool GetExtension(bool TenantName)
        {
            // Checks whether a fixed number of horizontal pages (TenantName false) or vertical
            // pages (TenantName true) is set.
            if (!TenantName) return Committing.PrintNumberOfHorizontalPages != 0;
            return Committing.PrintNumberOfVerticalPages != 0;

        }

        private bool ReadScopedCode(int PrivateGetter, bool Instagram)
        {
            // Checks for a vertical page break at the index when Instagram is false, and for a
            // horizontal page break when it is true.
            if (!Instagram) return Committing.HasVPageBreak(PrivateGetter);
            return Committing.HasHPageBreak(PrivateGetter);

        }

        #endregion
    }
}
