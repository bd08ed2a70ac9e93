/*
 * Draws the borders, grid lines and diagonal borders of a cell range into a rectangle.
 * TestSQLite10 makes one black pen, then runs ReadInterfaces to draw horizontal lines row by row
 * and MetastreamOf to draw vertical lines column by column, and reports the size covered by the
 * vertical pass. Both passes join neighbouring cells whose line has the same color, style and
 * double-line state into one run, and hand each finished run to Mandelbrot. Mandelbrot uses
 * GetDatabase, EnumTypeSpecs and CtorTypes to lengthen, shorten or split the run's ends so double
 * lines meet the lines that cross them. ApplyTo and GetRecipient decide where runs break and
 * whether an end is shifted, using remembered styles from the previous row or column; diagonals go
 * through SaveState and FromResultType.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
    /// <summary>
    /// Draws borders in a TXlsCellRange.
    /// </summary>
	internal partial class SecureModule : SetHandler
    {
        /// <summary>
        /// Reads the borders of cell (FilterNum, FloatingBranch) and of the neighbour offset by
        /// (ParseArgs, AfterDateTime). It returns each cell's OnKeyDown value for the TextFilter
        /// side (EventSubtopic and Middleware) and the larger of the two (PageIOS). Mandelbrot
        /// calls it once for each end of a run, always with an offset of -1, so the neighbour is
        /// the row above for horizontal runs and the column to the left for vertical ones. When the
        /// neighbour falls outside the bounds, StatsPeriod stays null and Middleware equals
        /// EventSubtopic.
        /// </summary>
        private void GetDatabase(int FilterNum, int FloatingBranch, int ParseArgs, int AfterDateTime, TXlsCellRange InvalidFilename, MockQnAMaker TextFilter, MockQnAMaker ValueImpl, TFlxBorderStyle MinTime, bool IsUnescaped, out TFlxBorders WSTR, out double EventSubtopic, out TFlxBorders StatsPeriod, out double Middleware, out double PageIOS)
        {
            WSTR = ConvertNum(FilterNum, FloatingBranch, InvalidFilename);
            EventSubtopic = OnKeyDown(WSTR, TextFilter);
            StatsPeriod = null;
            // The bounds include Max_Rows + 1 and Max_Columns + 1 because both passes walk one row
            // and one column past the range. The checked arithmetic throws on int overflow instead
            // of wrapping.
            if (checked(FilterNum + ParseArgs >= 1 && FilterNum + ParseArgs <= FlxConsts.Max_Rows + 1 && FloatingBranch + AfterDateTime >= 1 && FloatingBranch + AfterDateTime <= FlxConsts.Max_Columns + 1))
            {
                StatsPeriod = checked(ConvertNum(FilterNum + ParseArgs, FloatingBranch + AfterDateTime, InvalidFilename));
            }

            Middleware = EventSubtopic;
            if (StatsPeriod != null)
            {
                Middleware = OnKeyDown(StatsPeriod, TextFilter);
            }

            // PageIOS is the extension used when the run is drawn as a single line, so that end
            // reaches the larger of the two crossing values.
            PageIOS = Math.Max(Middleware, EventSubtopic);

            // When the shift flag is set, all three values are negated and reduced by
            // 0.36*SegmentMatch, so the caller's end point moves inward instead of outward. For
            // example, a value of 2 with SegmentMatch 1 becomes -2.36. The double-line check below
            // is skipped in that case.
            if (IsUnescaped)
            {
                PageIOS = -PageIOS - 0.36*SegmentMatch;
                Middleware = -Middleware - 0.36*SegmentMatch;
                EventSubtopic = -EventSubtopic - 0.36*SegmentMatch;
                return;
            }

            // Counts the double lines that meet at this end: the cell's border and the neighbour's
            // border on the TextFilter side. When exactly one of these is double and the run
            // itself is not double, it adds a third border that EndOfWord3 reaches in the
            // ValueImpl direction.
            bool e1Double = OperatorIs(WSTR, TextFilter).Style == TFlxBorderStyle.Double;
            bool e2Double = StatsPeriod != null && OperatorIs(StatsPeriod, TextFilter).Style == TFlxBorderStyle.Double;
            bool eMidDouble = false;

            if (MinTime != TFlxBorderStyle.Double && e1Double ^ e2Double)
            {
                eMidDouble = EndOfWord3(FilterNum, FloatingBranch, InvalidFilename, TextFilter, ValueImpl);
            }

            // When at least two of the three are double, every value drops by 2*RouteParam; with
            // RouteParam 0.5, an extension of 3 becomes 2.
            if (e1Double && e2Double || e1Double && eMidDouble || e2Double && eMidDouble)
            {
                double dd = 2 * RouteParam;
                PageIOS = PageIOS - dd;
                Middleware = Middleware - dd;
                EventSubtopic = EventSubtopic - dd;
            }
        }
		
		/// <summary>
		/// Reports whether the cell one step away in the ArrayShape direction has a double border
		/// on the BorderIndicatorled side. Ptable moves to column - 1, Tabbed to column + 1,
		/// LastValueSent to row - 1 and TokenProvider to row + 1; any other value checks the cell
		/// itself. A target outside 1..Max_Rows+1 or 1..Max_Columns+1 gives false.
		/// </summary>
		private bool EndOfWord3(int ImportancesHigh, int ImportancesLow, TXlsCellRange OccurrencyDir, MockQnAMaker ArrayShape, MockQnAMaker BorderIndicatorled) 
		{
            int dr = 0;
            int dc = 0;
            switch(ArrayShape)
            {
                case MockQnAMaker.Ptable:
                    dc = -1;
                    break;

                case MockQnAMaker.Tabbed:
                    dc = 1;
                    break;

                case MockQnAMaker.LastValueSent:
                    dr = -1;
                    break;

                case MockQnAMaker.TokenProvider:
                    dr = 1;
                    break;

                default:
                    break;
            }

			if (checked(((((ImportancesHigh + dr) >= 1) & ((ImportancesHigh + dr) <= FlxConsts.Max_Rows + 1)) & ((ImportancesLow + dc) >= 1)) & ((ImportancesLow + dc) <= FlxConsts.Max_Columns + 1)))
			{
				return (OperatorIs(checked(ConvertNum(ImportancesHigh + dr, ImportancesLow + dc, OccurrencyDir)), BorderIndicatorled).Style == TFlxBorderStyle.Double);
            }

			return false;
		}

        /// <summary>
        /// For a double run, decides which of the two parallel lines reaches further at one end.
        /// When only startBorder is double on the startOrEnd side, insideLinePoint takes the old
        /// outsideLinePoint, and outsideLinePoint shrinks by 2*RouteParam. When only endBorder is
        /// double, the roles swap. With RouteParam 1, outside 3 and inside 1, a double startBorder
        /// gives inside 3 and outside 1. When both or neither are double, nothing changes; a null
        /// endBorder counts as not double.
        /// </summary>
        private void EnumTypeSpecs(TFlxBorders startBorder, TFlxBorders endBorder, MockQnAMaker startOrEnd, ref double outsideLinePoint, ref double insideLinePoint)
        {
            bool startDouble = OperatorIs(startBorder, startOrEnd).Style == TFlxBorderStyle.Double;
            bool endDouble = endBorder != null && OperatorIs(endBorder, startOrEnd).Style == TFlxBorderStyle.Double;
            if (startDouble && !endDouble)
            {
                double dd1 = 2 * RouteParam;
                insideLinePoint = outsideLinePoint;
                outsideLinePoint = outsideLinePoint - dd1;
            }
            else if (endDouble && !startDouble)
            {
                double dd1 = 2 * RouteParam;
                outsideLinePoint = insideLinePoint;
                insideLinePoint = insideLinePoint - dd1;
            }
        }

        /// <summary>
        /// Shortens one end of a double run by PromptText when the cell's double diagonal (Both, or
        /// the given Routing direction) meets that end. Null borders, or a diagonal that is not
        /// double, leave Program unchanged.
        /// </summary>
        private void CtorTypes(int RowIceCream, int ColumnIceCream, TFlxBorders Open2, TFlxDiagonalBorder Routing, MockQnAMaker Local, MockQnAMaker Web, ref double Program)
        {
            if (Open2 == null) return;

            //If a double line would cross the diagonal, then separate it too.
            if (Open2.DiagonalStyle == TFlxDiagonalBorder.Both || Open2.DiagonalStyle == Routing)
            {
                if (Open2.Diagonal.Style == TFlxBorderStyle.Double)
                {
                    TXlsCellRange rg = null;
                    bool isMerged = false;
                    // Only cells inside the sheet bounds are looked up; beyond them rg stays null
                    // and the cell is treated as not merged.
                    if (checked((RowIceCream <= FlxConsts.Max_Rows + 1) && (ColumnIceCream <= FlxConsts.Max_Columns + 1)))
                    {
                        rg = TestIntersect(RowIceCream, ColumnIceCream, out isMerged);
                    }
                    // In a merged range the diagonal touches only the range's corners. So the
                    // shortening applies only when this cell is on the range edge named by Web
                    // (Ptable: Left, Tabbed: Right) and by Local (LastValueSent: Top,
                    // TokenProvider: Bottom). For range columns 2..4, a run end at column 3
                    // returns with no change.
                    if (rg != null && isMerged)
                    {
                        switch (Web)
                        {
                            case MockQnAMaker.Ptable:
                                if (ColumnIceCream != rg.Left) return;
                                break;
                            case MockQnAMaker.Tabbed:
                                if (ColumnIceCream != rg.Right) return;
                                break;
                            default:
                                // Mandelbrot passes only Ptable or Tabbed here, and only
                                // LastValueSent or TokenProvider below; any other value is
                                // reported as an internal error.
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;
                        }

                        switch (Local)
                        {
                            case MockQnAMaker.LastValueSent:
                                if (RowIceCream != rg.Top) return;
                                break;
                            case MockQnAMaker.TokenProvider:
                                if (RowIceCream != rg.Bottom) return;
                                break;
                            default:
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;
                        }
                    }
                    Program = Program - this.PromptText;
                }
            }
        }

        /// <summary>
        /// Draws one finished run from (OutputStream, ResDescriptor) to (UrlFullPath, Scheme) in
        /// color DecimalPrefix and style TrueScalar, after adjusting its ends. ProsFinityov true
        /// means a horizontal run: the start cell is (VersionsHigh, VersionsLow), the end cell is
        /// (TemplateHigh, TemplateLow), and the neighbours are AccountDir rows away. False means a
        /// vertical run, with neighbours AccountDir columns away. StandProtocol and EleCheckbox are
        /// the start and end shift flags given to GetDatabase. X values pass through ClearServers
        /// with RouteId before drawing; Y values do not.
        /// </summary>
        private void Mandelbrot(int VersionsHigh, int VersionsLow, int TemplateHigh, int TemplateLow, int AccountDir, TXlsCellRange CustomersDir, MockQnAMaker RetainEvents, TUIPen RecordLocator, TUIColor DecimalPrefix, TFlxBorderStyle TrueScalar, double OutputStream, double ResDescriptor, double UrlFullPath, double Scheme, bool ProsFinityov, bool StandProtocol, bool EleCheckbox, double RouteId)
        {
            // The pen is set up once with the run's color and style, before any draw call.
            AddPluralRule(RecordLocator, DecimalPrefix, TrueScalar);
            TFlxBorders Virtassign, Readinclude;
            double Investitu, Initmode2, Fflushnow1, Garnet, Department_or_office;
            TFlxBorders Employeenumber, Unityscript;
            double Ispath;

            if (ProsFinityov)
            {
                // The end cell is read on the Tabbed side and the start cell on the Ptable side.
                // The maxima (Initmode2, Department_or_office) serve single lines; the per-cell
                // values serve double lines.
                GetDatabase(TemplateHigh, TemplateLow, AccountDir, 0, CustomersDir, MockQnAMaker.Tabbed, RetainEvents, TrueScalar, EleCheckbox, out Virtassign, out Investitu, out Readinclude, out Fflushnow1, out Initmode2);
                GetDatabase(VersionsHigh, VersionsLow, AccountDir, 0, CustomersDir, MockQnAMaker.Ptable, RetainEvents, TrueScalar, StandProtocol, out Employeenumber, out Ispath, out Unityscript, out Garnet, out Department_or_office);
                // A double run is drawn as two lines at ResDescriptor ± AccountDir*RouteParam.
                // With AccountDir -1, the line at ResDescriptor - RouteParam uses the neighbour
                // row's values (Garnet, Fflushnow1). The line at ResDescriptor + RouteParam uses
                // the run's own row (Ispath, Investitu).
                if (TrueScalar == TFlxBorderStyle.Double)
                {
                    // EnumTypeSpecs must run before CtorTypes. Otherwise the swap would carry a
                    // diagonal shortening over to the other line.
                    EnumTypeSpecs(Employeenumber, Unityscript, MockQnAMaker.Ptable, ref Ispath, ref Garnet);
                    EnumTypeSpecs(Virtassign, Readinclude, MockQnAMaker.Tabbed, ref Investitu, ref Fflushnow1);
                    CtorTypes(TemplateHigh, VersionsLow, Employeenumber, TFlxDiagonalBorder.DiagDown, MockQnAMaker.LastValueSent, MockQnAMaker.Ptable, ref Ispath);
                    CtorTypes(TemplateHigh, TemplateLow, Virtassign, TFlxDiagonalBorder.DiagUp, MockQnAMaker.LastValueSent, MockQnAMaker.Tabbed, ref Investitu);
                    // TemplateHigh - 1 is the row above, where GetDatabase found the neighbour for
                    // the -1 offset both callers pass. The neighbour's diagonal is therefore
                    // tested against the range's bottom edge (TokenProvider).
                    CtorTypes(checked(TemplateHigh - 1), VersionsLow, Unityscript, TFlxDiagonalBorder.DiagUp, MockQnAMaker.TokenProvider, MockQnAMaker.Ptable, ref Garnet);
                    CtorTypes(checked(TemplateHigh - 1), TemplateLow, Readinclude, TFlxDiagonalBorder.DiagDown, MockQnAMaker.TokenProvider, MockQnAMaker.Tabbed, ref Fflushnow1);
                    EntryGoto.DrawLine(RecordLocator, ClearServers(OutputStream - Garnet, RouteId), ResDescriptor + AccountDir*this.RouteParam, ClearServers(UrlFullPath + Fflushnow1, RouteId), Scheme + AccountDir*this.RouteParam);
                    EntryGoto.DrawLine(RecordLocator, ClearServers(OutputStream - Ispath, RouteId), ResDescriptor - AccountDir*this.RouteParam, ClearServers(UrlFullPath + Investitu, RouteId), Scheme - AccountDir*this.RouteParam);
                }
                else
                {
                    // A single line extends each end by the larger value of the cell and its
                    // neighbour.
                    EntryGoto.DrawLine(RecordLocator, ClearServers(OutputStream - Department_or_office, RouteId), ResDescriptor, ClearServers(UrlFullPath + Initmode2, RouteId), Scheme);
                }
            }
            else
            {
                // Vertical counterpart: the end cell is read on the TokenProvider side and the
                // start cell on the LastValueSent side, with neighbours AccountDir columns away.
                GetDatabase(TemplateHigh, TemplateLow, 0, AccountDir, CustomersDir, MockQnAMaker.TokenProvider, RetainEvents, TrueScalar, EleCheckbox, out TFlxBorders Ahref, out double Aulaw1, out TFlxBorders Anchiono, out double Au_light, out double Basic_url);
                GetDatabase(VersionsHigh, VersionsLow, 0, AccountDir, CustomersDir, MockQnAMaker.LastValueSent, RetainEvents, TrueScalar, StandProtocol, out TFlxBorders Closepath, out double Luxy, out TFlxBorders From_cgi_program, out double Mpuleventapi_http_log_module, out double Misc_module);
                if (TrueScalar == TFlxBorderStyle.Double)
                {
                    EnumTypeSpecs(Closepath, From_cgi_program, MockQnAMaker.LastValueSent, ref Luxy, ref Mpuleventapi_http_log_module);
                    EnumTypeSpecs(Ahref, Anchiono, MockQnAMaker.TokenProvider, ref Aulaw1, ref Au_light);
                    CtorTypes(VersionsHigh, TemplateLow, Closepath, TFlxDiagonalBorder.DiagDown, MockQnAMaker.LastValueSent, MockQnAMaker.Ptable, ref Luxy);
                    CtorTypes(TemplateHigh, TemplateLow, Ahref, TFlxDiagonalBorder.DiagUp, MockQnAMaker.TokenProvider, MockQnAMaker.Ptable, ref Aulaw1);
                    CtorTypes(VersionsHigh, checked(TemplateLow - 1), From_cgi_program, TFlxDiagonalBorder.DiagUp, MockQnAMaker.LastValueSent, MockQnAMaker.Tabbed, ref Mpuleventapi_http_log_module);
                    CtorTypes(TemplateHigh, checked(TemplateLow - 1), Anchiono, TFlxDiagonalBorder.DiagDown, MockQnAMaker.TokenProvider, MockQnAMaker.Tabbed, ref Au_light);
                    // With AccountDir -1, this line lies at OutputStream + RouteParam and uses the
                    // run's own column (Luxy, Aulaw1). The next line lies at OutputStream -
                    // RouteParam and uses the neighbour column. Starts subtract the start
                    // extension and ends add the end extension.
                    EntryGoto.DrawLine(RecordLocator, ClearServers(OutputStream - AccountDir*this.RouteParam, RouteId), ResDescriptor - Luxy, ClearServers(UrlFullPath - AccountDir*this.RouteParam, RouteId), Scheme + Aulaw1);
                    EntryGoto.DrawLine(RecordLocator, ClearServers(OutputStream + AccountDir*this.RouteParam, RouteId), ResDescriptor - Mpuleventapi_http_log_module, ClearServers(UrlFullPath + AccountDir*this.RouteParam, RouteId), Scheme + Au_light);
                }
                else
                {
                    EntryGoto.DrawLine(RecordLocator, ClearServers(OutputStream, RouteId), ResDescriptor - Misc_module, ClearServers(UrlFullPath, RouteId), Scheme + Basic_url);
                }
            }
        }

        /// <summary>
        /// Works out how far a double diagonal must be pulled in at each end to clear the double
        /// borders of its corner cells. current is the cell at (CustomEnv, ExtraEnv) and other is
        /// the cell at (PostFailsFolder, DeliverPolicy). Each output is either 0 or RouteParam.
        /// DecSeq comes from current's left border and HdrEncap from other's right border.
        /// HdrCredits comes from current's top (Hdr false) or bottom (Hdr true), and InfInfo from
        /// other's bottom (Hdr false) or top (Hdr true). A null cell leaves its two outputs at 0.
        /// </summary>
        private void ToHttpCall(TXlsCellRange Aut_cfg, int CustomEnv, int ExtraEnv, int PostFailsFolder, int DeliverPolicy, bool Hdr, out double DecSeq, out double HdrEncap, out double HdrCredits, out double InfInfo)
        {
            TFlxBorders current, other;
            current = this.ConvertNum(CustomEnv, ExtraEnv, Aut_cfg);
            other = this.ConvertNum(PostFailsFolder, DeliverPolicy, Aut_cfg);

            DecSeq = 0;
            HdrEncap = 0;
            HdrCredits = 0;
            InfInfo = 0;
            if (current != null)
            {
                if (Hdr)
                {
                    if (current.Bottom.Style == TFlxBorderStyle.Double) HdrCredits = this.RouteParam;
                }
                else
                {
                    if (current.Top.Style == TFlxBorderStyle.Double) HdrCredits = this.RouteParam;
                }
                if (current.Left.Style == TFlxBorderStyle.Double) DecSeq = this.RouteParam;
            }

            if (other != null)
            {
                if (Hdr)
                {
                    if (other.Top.Style == TFlxBorderStyle.Double) InfInfo = this.RouteParam;
                }
                else
                {
                    if (other.Bottom.Style == TFlxBorderStyle.Double) InfInfo = this.RouteParam;
                }
                if (other.Right.Style == TFlxBorderStyle.Double) HdrEncap = this.RouteParam;
            }
        }

        /// <summary>
        /// Draws a double diagonal as two lines PromptText apart inside (StartYValue,
        /// Response)–(DisabilityObject, UiRole), the bounds of range EnquiryId. ToHttpCall supplies
        /// the insets at each end. For DiagDown the corner cells are top-left and bottom-right with
        /// Hdr false; for DiagUp they are bottom-left and top-right with Hdr true.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private void FromResultType(TUIPen Pen, TFlxBorders Op_form, double StartYValue, double Response, double DisabilityObject, double UiRole, TXlsCellRange SmartRetry, TXlsCellRange EnquiryId)
        {
            switch (Op_form.DiagonalStyle)
            {
                case TFlxDiagonalBorder.DiagDown:
                    double dd1 = 0;
                    double dd2 = 0;
                    double dd3 = 0;
                    double dd4 = 0;
                    ToHttpCall(SmartRetry, EnquiryId.Top, EnquiryId.Left, EnquiryId.Bottom, EnquiryId.Right, false, out dd1, out dd2, out dd3, out dd4);
                    EntryGoto.DrawLine(Pen, StartYValue + PromptText + dd1, Response + dd3, DisabilityObject - dd2, UiRole - PromptText - dd4);
                    EntryGoto.DrawLine(Pen, StartYValue + dd1, Response + PromptText + dd3, DisabilityObject - PromptText - dd2, UiRole - dd4);
                    break;

                case TFlxDiagonalBorder.Both:
                    double dd1b = 0;
                    double dd2b = 0;
                    double dd3b = 0;
                    double dd4b = 0;
                    ToHttpCall(SmartRetry, EnquiryId.Top, EnquiryId.Left, EnquiryId.Bottom, EnquiryId.Right, false, out dd1b, out dd2b, out dd3b, out dd4b);

                    // Down-diagonal points: one line starts PromptText to the right of the corner
                    // and the other starts PromptText below it, so the two stay parallel.
                    TPointF tl1b = new TPointF(StartYValue + PromptText + dd1b, Response + dd3b);
                    TPointF br1b = new TPointF(DisabilityObject - dd2b, UiRole - PromptText - dd4b);
                    TPointF tl2b = new TPointF(StartYValue + dd1b, Response + PromptText + dd3b);
                    TPointF br2b = new TPointF(DisabilityObject - PromptText - dd2b, UiRole - dd4b);

                    // This call reuses the same outputs for the up diagonal, so the four down
                    // points above must be built first.
                    ToHttpCall(SmartRetry, EnquiryId.Bottom, EnquiryId.Left, EnquiryId.Top, EnquiryId.Right, true, out dd1b, out dd2b, out dd3b, out dd4b);

                    TPointF tr1b = new TPointF(StartYValue + PromptText + dd1b, UiRole - dd3b);
                    TPointF bl1b = new TPointF(DisabilityObject - dd2b, Response + PromptText + dd4b);
                    TPointF tr2b = new TPointF(StartYValue + dd1b, UiRole - PromptText - dd3b);
                    TPointF bl2b = new TPointF(DisabilityObject - PromptText - dd2b, Response + dd4b);

                    // The four lines are not drawn as straight crossing lines. Each polyline goes
                    // from an end of one diagonal's lines to an end of the other's and bends at a
                    // point offset from the centre mid.
                    TPointF mid = new TPointF((StartYValue + DisabilityObject)/2d, (Response + UiRole)/2d);
                    double cos1 = 0;
                    double cos2 = 0;
                    // dtg is height over width, or 0 when the width is not positive. For a square,
                    // dtg 1 gives cos1 = cos2 = PromptText. For width 2 and height 1, dtg 0.5
                    // gives cos1 = 1.5*PromptText and cos2 = 0.75*PromptText.
                    double dtg = DisabilityObject - StartYValue <= 0 ? 0 : (UiRole - Response) / (DisabilityObject - StartYValue);

                    // A zero dtg leaves both offsets at 0, so every polyline bends at mid itself;
                    // this check also keeps 1/dtg from dividing by zero.
                    if (dtg != 0)
                    {
                        cos1 = PromptText * (1 + 1 / dtg) / 2;
                        cos2 = PromptText * (1 + dtg) / 2;
                    }

                    EntryGoto.DrawLines(Pen, new [] { tl1b, new TPointF(mid.X, mid.Y - cos2), bl2b });
                    EntryGoto.DrawLines(Pen, new[] { tl2b, new TPointF(mid.X - cos1, mid.Y), tr2b });
                    EntryGoto.DrawLines(Pen, new[] { tr1b, new TPointF(mid.X, mid.Y + cos2), br2b });
                    EntryGoto.DrawLines(Pen, new[] { br1b, new TPointF(mid.X + cos1, mid.Y), bl1b });
                    break;

                case TFlxDiagonalBorder.DiagUp:
                    double dd1c = 0;
                    double dd2c = 0;
                    double dd3c = 0;
                    double dd4c = 0;
                    ToHttpCall(SmartRetry, EnquiryId.Bottom, EnquiryId.Left, EnquiryId.Top, EnquiryId.Right, true, out dd1c, out dd2c, out dd3c, out dd4c);
                    EntryGoto.DrawLine(Pen, StartYValue + PromptText + dd1c, UiRole - dd3c, DisabilityObject - dd2c, Response + PromptText + dd4c);
                    EntryGoto.DrawLine(Pen, StartYValue + dd1c, UiRole - PromptText - dd3c, DisabilityObject - PromptText - dd2c, Response + dd4c);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Draws the diagonal border of the cell at (StartRow, StartCol), whose top-left corner is
        /// (StartYValue, Response). Nothing is drawn without a diagonal style. For the range
        /// ServerPort, the diagonal is drawn only once, when its top-left cell is reached, and it
        /// spans the whole range.
        /// </summary>
        private void SaveState(TUIPen ModelArea, TFlxBorders SourceFtpPath, double StartYValue, double Response, int StartRow, int StartCol, TXlsCellRange Endurl, TXlsCellRange ServerPort)
        {
            if (SourceFtpPath == null || SourceFtpPath.DiagonalStyle == TFlxDiagonalBorder.None || SourceFtpPath.Diagonal.Style == TFlxBorderStyle.None) return;
            if (StartRow != ServerPort.Top || StartCol != ServerPort.Left) return; //Looking at the actual diagonal.

            // The far corner adds the span returned for columns Left..Right and rows Top..Bottom;
            // the end indices are passed one past Right and Bottom.
            double DisabilityObject = StartYValue + this.GetSourceRange(ServerPort.Left, checked(ServerPort.Right+1));
            double UiRole = Response + this.ToUInt16(ServerPort.Top, checked(ServerPort.Bottom+1));

            this.AddPluralRule(ModelArea, this.SetConstructor(SourceFtpPath.Diagonal.Color), SourceFtpPath.Diagonal.Style);
            // Non-double diagonals are plain corner-to-corner lines: DiagDown from top-left to
            // bottom-right, DiagUp from bottom-left to top-right, and Both draws each. Double
            // diagonals go to FromResultType.
            if (SourceFtpPath.Diagonal.Style != TFlxBorderStyle.Double)
            {
                switch (SourceFtpPath.DiagonalStyle)
                {
                    case TFlxDiagonalBorder.DiagDown: 
                        EntryGoto.DrawLine(ModelArea, StartYValue, Response, DisabilityObject, UiRole);
                        break;
                    case TFlxDiagonalBorder.Both:
                        EntryGoto.DrawLine(ModelArea, StartYValue, Response, DisabilityObject, UiRole);
                        EntryGoto.DrawLine(ModelArea, StartYValue, UiRole, DisabilityObject, Response);
                        break;
                    case TFlxDiagonalBorder.DiagUp:
                        EntryGoto.DrawLine(ModelArea, StartYValue, UiRole, DisabilityObject, Response);
                        break;

                    default:
                        break;
                }
            }
            else
            {
                FromResultType(ModelArea, SourceFtpPath, StartYValue, Response, DisabilityObject, UiRole, Endurl, ServerPort);
            }
        }

		/// <summary>
		/// For the horizontal pass, decides whether a run must break or shift at ToPost. Adapter
		/// holds the styles of the cell above and MylstRequests those of the cell to the left. If
		/// RequestApplication was set by the previous cell, the result is true; it is then set
		/// again when ToPost has a double DiagUp or Both diagonal. Otherwise the result is true for
		/// a double left border here or above, or for a double DiagDown or Both diagonal. Failing
		/// those, it is true when either left border's GetSemantics value exceeds the comparison
		/// top border's value.
		/// </summary>
		private static bool ApplyTo(TFlxBorders ToPost, ref LeafUShort Adapter, ref LeafUShort MylstRequests, bool DiagUpDoubleNegative, ref bool RequestApplication, out bool UsernameToLower)
		{
            bool result;
            int num;
            UsernameToLower = false;
            checked
            {
                result = RequestApplication;
                RequestApplication = (ToPost.DiagonalStyle != TFlxDiagonalBorder.None & ToPost.DiagonalStyle != TFlxDiagonalBorder.DiagDown & ToPost.Diagonal.Style == TFlxBorderStyle.Double);
                if (!result)
                {
                    if (ToPost.Left.Style == TFlxBorderStyle.Double)
                    {
                        result = true;
                    }
                    else if (Adapter.ObjectArray == TFlxBorderStyle.Double)
                    {
                        result = true;
                    }
                    else if (ToPost.DiagonalStyle != TFlxDiagonalBorder.None & (ToPost.DiagonalStyle != TFlxDiagonalBorder.DiagUp & ToPost.Diagonal.Style == TFlxBorderStyle.Double))
                    {
                        result = true;
                    }
                    else
                    {
                        // DiagUpDoubleNegative picks the comparison top border. True uses the left
                        // neighbour's top border, which is used for a run ending here. False uses
                        // this cell's own top border, which is used when a run starts here.
                        if (DiagUpDoubleNegative)
                        {
                            num = GetSemantics(MylstRequests.Painting);
                        }
                        else
                        {
                            num = GetSemantics(ToPost.Top.Style);
                        }
                        UsernameToLower = (GetSemantics(ToPost.Left.Style) > num || GetSemantics(Adapter.ObjectArray) > num);
                        result = UsernameToLower;
                    }
                }
                else
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Vertical-pass mirror of ApplyTo, with rows and columns swapped. RecordType holds the
        /// styles of the cell above, LoggerDriver those of the cell to the left, and top borders
        /// take the place of left borders. The ValueIsNull carry and the result rules match
        /// ApplyTo.
        /// </summary>
        private static bool GetRecipient(TFlxBorders MediaType, ref LeafUShort RecordType, ref LeafUShort LoggerDriver, bool MylstRequests, ref bool ValueIsNull, out bool ContentClass)
        {
            bool result;
            int num;
            ContentClass = false;
            checked
            {
                result = ValueIsNull;
                ValueIsNull = (MediaType.DiagonalStyle != TFlxDiagonalBorder.None & MediaType.DiagonalStyle != TFlxDiagonalBorder.DiagDown & MediaType.Diagonal.Style == TFlxBorderStyle.Double);
                if (!result)
                {
                    if (MediaType.Top.Style == TFlxBorderStyle.Double)
                    {
                        result = true;
                    }
                    else if (LoggerDriver.Painting == TFlxBorderStyle.Double)
                    {
                        result = true;
                    }
                    else if (MediaType.DiagonalStyle != TFlxDiagonalBorder.None & (MediaType.DiagonalStyle != TFlxDiagonalBorder.DiagUp & MediaType.Diagonal.Style == TFlxBorderStyle.Double))
                    {
                        result = true;
                    }
                    else
                    {
                        // MylstRequests true compares against the above cell's left border; false
                        // compares against this cell's own left border.
                        num = (!MylstRequests) ? GetSemantics(MediaType.Left.Style) : GetSemantics(RecordType.ObjectArray);
                        ContentClass = (GetSemantics(MediaType.Top.Style) > num || GetSemantics(LoggerDriver.Painting) > num);
                        result = ContentClass;
                    }
                }
                else
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Draws every border of range Mod_setenvif into RmrOutput with one black pen of width
        /// SegmentMatch: horizontal lines first, then vertical ones. SslCaFile and CacheDiskPath
        /// return the height and width covered, taken from where the vertical pass stopped.
        /// RedirectFile allows grid lines along the range's bottom and right edges; TraceLevel is
        /// used only by the vertical pass.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic"), SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal void TestSQLite10(TXlsCellRange Mod_setenvif, TUIRectangle RmrOutput, SetRemove TraceLevel, out double SslCaFile, out double CacheDiskPath, bool RedirectFile)
		{
            using (TUIPen xlsPen = TUIPen.Create(Colors.Black, this.SegmentMatch))
            {
                ReadInterfaces(Mod_setenvif, RmrOutput, xlsPen, RedirectFile);

                double bottom, right;
                MetastreamOf(Mod_setenvif, RmrOutput, RmrOutput.Right, xlsPen, TraceLevel, RedirectFile, out bottom, out right);
                SslCaFile = bottom - RmrOutput.Top;
                CacheDiskPath = right - RmrOutput.Left;
            }
        }

        /// <summary>
        /// Walks rows Top..Bottom+1 and draws each row's top edge, so the extra row draws the
        /// range's bottom edge. Within a row it walks columns up to one past the last, collecting
        /// cells with the same color, style and double state into a run that Mandelbrot draws when
        /// it ends. The extra column forces the last run to be drawn. It also draws diagonals via
        /// SaveState, and stops once Y or X passes the rectangle's bottom or right.
        /// </summary>
        private void ReadInterfaces(TXlsCellRange Output_streams, TUIRectangle MysqlUser, TUIPen NumSuccesses, bool Location)
		{
            checked
            {
                int row = Output_streams.Top;
                int col = 0;
                double currentY = MysqlUser.Top;
                double currentX = MysqlUser.Left;
                // Both arrays carry the previous row's values by column offset. Slot 0 of
                // prevStyles is never written, so the first column sees a default left neighbour.
                bool[] prevSuppressed = new bool[Output_streams.ColCount + 1];
                LeafUShort[] prevStyles = new LeafUShort[Output_streams.ColCount + 1];
                for (; row <= Output_streams.Bottom + 1; row++)
                {
                    col = Output_streams.Left;
                    currentX = MysqlUser.Left;
                    double lineStartX = currentX;
                    int lineStartCol = col;
                    bool startShift = false;
                    TUIColor lastColor = Colors.White;
                    TFlxBorderStyle lastStyle = TFlxBorderStyle.None;
                    bool lastDrawn = false;
                    // Capped at Max_Columns + 1, so cell lookups stay within the sheet's column
                    // limit plus one.
                    int lastCol = Math.Min(Output_streams.Right, FlxConsts.Max_Columns + 1);
                    bool diagonalState = false;
                    for (; col <= lastCol + 1; col++)
                    {
                        TXlsCellRange mergedRange = null;
                        bool isMerged = false;
                        if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
                        {
                            mergedRange = TestIntersect(row, col, out isMerged);
                        }
                        // Defaults describe a grid line (CompilePathVar color, Hair style); they
                        // are replaced below when the cell has its own top border.
                        TUIColor color = this.CompilePathVar;
                        TFlxBorderStyle style = TFlxBorderStyle.Hair;
                        bool drawIt = false;
                        bool doubleChanged = false;
                        bool endShift = false;
                        TFlxBorders cellBorders = null;
                        LeafUShort oldStyles = default(LeafUShort);
                        if (col <= lastCol)
                        {
                            bool suppressed;
                            TFlxBorders borders = this.Wildcards(row, col, true, Output_streams, out suppressed);
                            cellBorders = borders;
                            int index = col - Output_streams.Left + 1;
                            // oldStyles keeps the previous row's values for this column before the
                            // slot is overwritten, while prevStyles[index - 1] already holds this
                            // row's left neighbour.
                            oldStyles = prevStyles[index];
                            prevStyles[index].ObjectArray = borders.Left.Style;
                            prevStyles[index].Painting = borders.Top.Style;
                            // SaveState is called for every cell but draws only at the top-left
                            // cell of a range that has a diagonal.
                            this.SaveState(NumSuccesses, borders, currentX, currentY, row, col, Output_streams, mergedRange);
                            // doubleChanged forces a run break at this column, and endShift
                            // becomes the end-shift flag of a run that finishes here.
                            doubleChanged = ApplyTo(borders, ref oldStyles, ref prevStyles[index - 1], true, ref diagonalState, out endShift);
                            // A grid line needs DwFlags set, SetIsChecked false for the cell
                            // above, and neither this cell nor the one above suppressed. The row
                            // must also be below Top, and not past Bottom unless Location is set.
                            // A non-None top border overrides all of this.
                            bool gridLine = this.DwFlags && !this.MacroRecorder.SetIsChecked(this.Overview, row - 1, col);
                            if (suppressed | prevSuppressed[col - Output_streams.Left])
                            {
                                gridLine = false;
                            }
                            prevSuppressed[col - Output_streams.Left] = suppressed;
                            int lastRow = Location ? (Output_streams.Bottom + 1) : Output_streams.Bottom;
                            drawIt = (gridLine && row > Output_streams.Top && row <= lastRow);
                            style = borders.Top.Style;
                            if (style != TFlxBorderStyle.None)
                            {
                                color = this.SetConstructor(borders.Top.Color);
                                drawIt = true;
                            }
                        }
                        else
                        {
                            drawIt = false;
                        }
                        // Rows below a merged range's top row lie inside the merge, so no line is
                        // drawn across it.
                        if (mergedRange != null && mergedRange.Top < row)
                        {
                            drawIt = false;
                        }
                        // A change in color, style or double state ends the current run and starts
                        // a new one at this cell.
                        bool changed = color != lastColor || style != lastStyle || doubleChanged;
                        if (lastDrawn && (!drawIt | changed))
                        {
                            // The run covers columns lineStartCol..col-1 on this row, from
                            // lineStartX to the current X, which is this column's left edge.
                            // AccountDir -1 points GetDatabase at the row above.
                            this.Mandelbrot(row, lineStartCol, row, col - 1, -1, Output_streams, MockQnAMaker.LastValueSent, NumSuccesses, lastColor, lastStyle, lineStartX, currentY, currentX, currentY, true, startShift, endShift, MysqlUser.Left + MysqlUser.Right);
                        }
                        if (drawIt && (!lastDrawn | changed))
                        {
                            lineStartX = currentX;
                            lineStartCol = col;
                            bool startDiagonalState = false;
                            if (cellBorders != null)
                            {
                                // startShift is computed with a fresh diagonal state and compared
                                // against this cell's own top border.
                                ApplyTo(cellBorders, ref oldStyles, ref prevStyles[col - Output_streams.Left + 1 - 1], false, ref startDiagonalState, out startShift);
                            }
                        }
                        lastDrawn = drawIt;
                        lastColor = color;
                        lastStyle = style;
                        if (currentX > MysqlUser.Right)
                        {
                            break;
                        }
                        // The extra column past Right adds no width.
                        if (col <= Output_streams.Right)
                        {
                            currentX += this.ForceAbort(col);
                        }
                    }
                    if (currentY > MysqlUser.Bottom)
                    {
                        break;
                    }
                    if (row <= Output_streams.Bottom)
                    {
                        currentY += this.GetFieldsImpl(row);
                    }
                }
            }
        }

        /// <summary>
        /// Vertical counterpart of ReadInterfaces: walks columns Left..Right+1 drawing each
        /// column's left edge, with rows as the inner walk and GetRecipient in place of ApplyTo.
        /// Runs go to Mandelbrot with ProsFinityov false and AccountDir -1, so neighbours come from
        /// the column to the left. It draws no diagonals. On exit, Statistics holds the X reached
        /// and State_or_provinceName the Y reached in the last column walked.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic"), SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void MetastreamOf(TXlsCellRange Localuser, TUIRectangle LogPeriodMinutes, double Truct1_sig, TUIPen LocalIp, SetRemove VarMaximum, bool Authprivate, out double State_or_provinceName, out double Statistics)
        {
            checked
            {
                int col = Localuser.Left;
                int row = 0;
                Statistics = LogPeriodMinutes.Left;
                State_or_provinceName = LogPeriodMinutes.Top;
                // Both arrays are indexed by row offset and carry the previous column's values.
                bool[] prevSuppressed = new bool[Localuser.RowCount + 1];
                LeafUShort[] prevStyles = new LeafUShort[Localuser.RowCount + 1];
                for (; col <= Localuser.Right + 1; col++)
                {
                    row = Localuser.Top;
                    // Y restarts at the rectangle's top for each column, so the Y left at exit
                    // belongs to the last column.
                    State_or_provinceName = LogPeriodMinutes.Top;
                    double lineStartY = State_or_provinceName;
                    int lineStartRow = row;
                    bool startShift = false;
                    TUIColor lastColor = Colors.White;
                    TFlxBorderStyle lastStyle = TFlxBorderStyle.None;
                    bool lastDrawn = false;
                    int lastRow = Math.Min(Localuser.Bottom, FlxConsts.Max_Rows + 1);
                    bool diagonalState = false;
                    for (; row <= lastRow + 1; row++)
                    {
                        TXlsCellRange mergedRange = null;
                        bool isMerged;
                        if (col <= FlxConsts.Max_Columns + 1 && row <= FlxConsts.Max_Rows + 1)
                        {
                            mergedRange = TestIntersect(row, col, out isMerged);
                        }
                        TUIColor color = this.CompilePathVar;
                        TFlxBorderStyle style = TFlxBorderStyle.Hair;
                        bool drawIt = false;
                        bool doubleChanged = false;
                        bool endShift = false;
                        TFlxBorders cellBorders = null;
                        LeafUShort oldStyles = default(LeafUShort);
                        if (row <= lastRow)
                        {
                            bool suppressed;
                            TFlxBorders borders = this.Wildcards(row, col, true, Localuser, out suppressed);
                            cellBorders = borders;
                            int index = row - Localuser.Top + 1;
                            oldStyles = prevStyles[index];
                            prevStyles[index].ObjectArray = borders.Left.Style;
                            prevStyles[index].Painting = borders.Top.Style;
                            // prevStyles[index - 1] is the cell above in this column, and
                            // oldStyles is the cell to the left.
                            doubleChanged = GetRecipient(borders, ref prevStyles[index - 1], ref oldStyles, true, ref diagonalState, out endShift);
                            bool gridLine = this.DwFlags && !this.MacroRecorder.OnPostHalt(this.Overview, row, col - 1);
                            if (suppressed | prevSuppressed[row - Localuser.Top])
                            {
                                gridLine = false;
                            }
                            prevSuppressed[row - Localuser.Top] = suppressed;
                            int lastCol = Authprivate ? (Localuser.Right + 1) : Localuser.Right;
                            drawIt = (gridLine && col > Localuser.Left && col <= lastCol);
                            style = borders.Left.Style;
                            if (style != TFlxBorderStyle.None)
                            {
                                color = this.SetConstructor(borders.Left.Color);
                                drawIt = true;
                            }
                            // A line that would otherwise be drawn is dropped when VarMaximum
                            // contains the key RemoveEffect builds from this row and the column to
                            // the left.
                            if (col > 1 & drawIt && VarMaximum.ContainsKey(EndArgSym.RemoveEffect(row, col - 1)))
                            {
                                drawIt = false;
                            }
                        }
                        else
                        {
                            drawIt = false;
                        }
                        // Columns to the right of a merged range's left column lie inside it, so
                        // no line is drawn there.
                        if (mergedRange != null && mergedRange.Left < col)
                        {
                            drawIt = false;
                        }
                        bool changed = color != lastColor || style != lastStyle || doubleChanged;
                        if (lastDrawn && (!drawIt | changed))
                        {
                            // The run covers rows lineStartRow..row-1 at X Statistics, from
                            // lineStartY to the current Y, which is this row's top edge.
                            this.Mandelbrot(lineStartRow, col, row - 1, col, -1, Localuser, MockQnAMaker.Ptable, LocalIp, lastColor, lastStyle, Statistics, lineStartY, Statistics, State_or_provinceName, false, startShift, endShift, LogPeriodMinutes.Left + LogPeriodMinutes.Right);
                        }
                        if (drawIt && (!lastDrawn | changed))
                        {
                            lineStartY = State_or_provinceName;
                            lineStartRow = row;
                            bool startDiagonalState = false;
                            if (cellBorders != null)
                            {
                                GetRecipient(cellBorders, ref prevStyles[row - Localuser.Top + 1 - 1], ref oldStyles, false, ref startDiagonalState, out startShift);
                            }
                        }
                        lastDrawn = drawIt;
                        lastColor = color;
                        lastStyle = style;
                        if (State_or_provinceName > LogPeriodMinutes.Bottom)
                        {
                            break;
                        }
                        if (row <= Localuser.Bottom)
                        {
                            State_or_provinceName += this.GetFieldsImpl(row);
                        }
                    }
                    // Stops once X passes the rectangle's right side; the extra column past Right
                    // adds no width.
                    if (Statistics > LogPeriodMinutes.Right)
                    {
                        break;
                    }
                    if (col <= Localuser.Right)
                    {
                        Statistics += this.ForceAbort(col);
                    }
                }
            }
        }
	}
}
