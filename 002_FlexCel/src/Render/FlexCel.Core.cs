/*
 * Lays out and draws one data series whose points are spaced evenly or placed by numeric category,
 * plus the extras around it: error bars, drop lines, high-low lines, up/down bars and data labels.
 * AddSeparators turns each data value into a screen point and places each label. It then either
 * closes the points into an outline drawn through MergeStatus, when PlotEachSeries is set, or
 * hands them to AddCommand. State passes between successive calls through ref arrays and the
 * MD5Hash token: ReadUnit accumulates stack offsets, PrevHorzAxis keeps the previous outline, and
 * the token gathers per-index extremes and copies of series points. EnumEvents and ParseGlobal
 * read that token, so they need it filled by earlier AddSeparators calls.
 */
using System;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Globalization;
using System.ComponentModel;
using System.Security.Cryptography;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal partial class SnippetElement: CompilerAssign
	{
		#region Private Methods
		
		/// <summary>
		/// Draws the error bar for point index OwnerDocument around screen point Remove, scaling
		/// data amounts by IndicatorCount. Nothing is drawn for a null bar set, null ValuesPlus, an
		/// index past ValuesPlus, BarType None, or an end that is NaN or infinite.
		/// </summary>
		private void ForceSpace(double LabelLineOffset, SettingsModel NoEmptyUsername, 
			SettingsModel TipStatement, StateFlags FnFalse, TPointF Remove, TChartErrorBars ToCategory, 
			TChartErrorBarDirection IsChange, int OwnerDocument, double IndicatorCount)
		{
			if (ToCategory == null) return;
			if (ToCategory.ValuesPlus == null) return;

			if (OwnerDocument >= ToCategory.ValuesPlus.Length) return;

			// The pen is created once and shared by the bar and its caps; the using block disposes
			// it on every return path inside.
			using (TUIPen pe = Dereference(ToCategory.LineOptions, AzureADClaims.Gen2Size, true))
			{
				// xy is the coordinate along the bar's direction and evn the fixed coordinate
				// across it, so for Horizontal they are X and Y.
				double xy = IsChange == TChartErrorBarDirection.Horizontal ? Remove.X : Remove.Y;
				double evn = IsChange == TChartErrorBarDirection.Horizontal ? Remove.Y : Remove.X;

				// For StdDev the bar is centred on StdAvg instead of the point: horizontally
				// measured from NoEmptyUsername.Textview, vertically back from
				// TipStatement.NameField, both scaled and shifted by LabelLineOffset.
				if (ToCategory.ErrorType == TChartErrorBarErrorType.StdDev)
				{
					if (IsChange == TChartErrorBarDirection.Horizontal)
					{
						xy = LabelLineOffset + (-NoEmptyUsername.Textview + ToCategory.StdAvg) * IndicatorCount;
					}
					else
					{
						xy =  LabelLineOffset -  (TipStatement.NameField - ToCategory.StdAvg) * IndicatorCount;
					}
				}


				// Both ends start at the centre and only the sides chosen by BarType move.
				// Example, vertical, centre 100, scale 2, plus 5, minus 3, Both: maxx 110, minx
				// 94, so the bar runs from Y 94 to Y 110.
				double maxx = xy;
				double minx = xy;

				switch (ToCategory.BarType)
				{
					case TChartErrorBarBarType.None:
						return;
					case TChartErrorBarBarType.Plus:
						maxx += ToCategory.ValuesPlus[OwnerDocument] * IndicatorCount;
						break;
					case TChartErrorBarBarType.Minus:
						minx -= ToCategory.ValuesMinus[OwnerDocument] * IndicatorCount;
						break;
					case TChartErrorBarBarType.Both:
						maxx += ToCategory.ValuesPlus[OwnerDocument] * IndicatorCount;
						minx -= ToCategory.ValuesMinus[OwnerDocument] * IndicatorCount;
						break;
				}

				// An end made NaN or infinite by the stored values or the scale drops the whole
				// bar rather than drawing part of it.
				if (Double.IsNaN(minx) || Double.IsInfinity(minx)) return;
				if (Double.IsNaN(maxx) || Double.IsInfinity(maxx)) return;

				if (IsChange == TChartErrorBarDirection.Horizontal)
				{
					FnFalse.ChooseReader(NoEmptyUsername, TipStatement, pe, minx, evn, maxx, evn);

					// T caps are perpendicular ticks 4.5 units long in total, 2.25 each side,
					// drawn only at the ends BarType extended.
					if (ToCategory.IsTShaped)
					{
						const double Tlength = 4.5/2;

						if (ToCategory.BarType == TChartErrorBarBarType.Minus || ToCategory.BarType == TChartErrorBarBarType.Both)
						{
							FnFalse.ChooseReader(NoEmptyUsername, TipStatement, pe, minx, evn + Tlength, minx, evn - Tlength);
						}

						if (ToCategory.BarType == TChartErrorBarBarType.Plus || ToCategory.BarType == TChartErrorBarBarType.Both)
						{
							FnFalse.ChooseReader(NoEmptyUsername, TipStatement, pe, maxx, evn + Tlength, maxx, evn - Tlength);
						}
					}
				}
				else
				{
					// In the vertical case evn equals Remove.X, so the bar and its caps sit on the
					// point's X.
					FnFalse.ChooseReader(NoEmptyUsername, TipStatement, pe, Remove.X, minx, Remove.X, maxx);

					if (ToCategory.IsTShaped)
					{
						const double Tlength = 4.5/2;

						if (ToCategory.BarType == TChartErrorBarBarType.Minus || ToCategory.BarType == TChartErrorBarBarType.Both)
						{
							FnFalse.ChooseReader(NoEmptyUsername, TipStatement, pe, Remove.X + Tlength, minx, Remove.X - Tlength, minx);
						}

						if (ToCategory.BarType == TChartErrorBarBarType.Plus || ToCategory.BarType == TChartErrorBarBarType.Both)
						{
							FnFalse.ChooseReader(NoEmptyUsername, TipStatement, pe, Remove.X + Tlength, maxx, Remove.X - Tlength, maxx);
						}
					}
				}


			}
		}

        /// <summary>
        /// Draws a drop line from each point straight to Y ValuesNAN at the same X; AddSeparators
        /// passes the Y of axis value UseRegexText. Skipped when no DropLines style is set.
        /// </summary>
        private void RecordHandled(StateFlags Documents, TPointF[] ValidFilter, 
			TChartDropBars LanguageFlags, SettingsModel VisitedNode, SettingsModel IsFibAdd, double ValuesNAN)
        {
            if (LanguageFlags.DropLines == null) return;

            using (TUIPen er = Dereference(LanguageFlags.DropLines, AzureADClaims.IsStruct, false))
            {
                for (int i = 0; i < ValidFilter.Length; i++)
                {
					Documents.ChooseReader(VisitedNode, IsFibAdd, er, ValidFilter[i].X, ValidFilter[i].Y, ValidFilter[i].X, ValuesNAN);
				}
			}
        }

        /// <summary>
        /// Draws one segment from StdAvg to Values with a pen from VisitorBase; does nothing when
        /// VisitorBase is null.
        /// </summary>
        private void MarshalAsI4(StateFlags ShowConflicts, TPointF StdAvg, TPointF Values, ChartLineOptions VisitorBase,
            SettingsModel IsNumeric, SettingsModel OutTraits)
        {
            if (VisitorBase == null) return;

            using (TUIPen p = Dereference(VisitorBase, AzureADClaims.ExtraLow, false))
            {
				ShowConflicts.ChooseReader(IsNumeric, OutTraits, p, StdAvg.X, StdAvg.Y, Values.X, Values.Y);
            }

        }

        /// <summary>
        /// Makes VisitorState at least as long as StackParameters and never shrinks it: null
        /// becomes a copy, a shorter array is extended with StackParameters' entries at the new
        /// indices. Example: lengths 2 and 5 keep entries 0-1 and take 2-4 from StackParameters.
        /// </summary>
        private static void ToBgraColor(ref TPointF[] VisitorState, TPointF[] StackParameters)
        {
            if (VisitorState == null)
            {
                VisitorState = (TPointF[])StackParameters.Clone();
                return;
            }

            if (VisitorState.Length < StackParameters.Length)
            {
                TPointF[] np = new TPointF[StackParameters.Length];

                Array.Copy(VisitorState, 0, np, 0, VisitorState.Length);
                Array.Copy(StackParameters, VisitorState.Length, np, VisitorState.Length, 
					unchecked(StackParameters.Length - VisitorState.Length));
                
                VisitorState = np;
            }
        }

        /// <summary>
        /// Folds one series' points into the token, keeping per index the point with the smallest Y
        /// in Streams and the largest Y in MemberRef; EnumEvents later joins these pairs.
        /// DropShadow marks indexes with no point in this series.
        /// </summary>
        private static void OnMouseMove(TPointF[] ValidFilter, MD5Hash ScreenPlainText, bool[] DropShadow, TChartDropBars LanguagesVariable)
        {
            if (ValidFilter == null || ValidFilter.Length == 0) return;

            // UsernameRegex[i] true means index i has no real value yet, so the next real point
            // overwrites Streams and MemberRef unconditionally. Seeding from DropShadow gives gaps
            // in the first series that flag, since their copied slots hold no real data.
            if (ScreenPlainText.UsernameRegex == null)
            {
                if (DropShadow == null)
                    ScreenPlainText.UsernameRegex = new bool[ValidFilter.Length];
                else
                    ScreenPlainText.UsernameRegex = (bool[])DropShadow.Clone();
            }

            // Grown slots are seeded with this series' points, which is why flags added by the
            // growth steps below start false.
            ToBgraColor(ref ScreenPlainText.MemberRef, ValidFilter);
            ToBgraColor(ref ScreenPlainText.Streams, ValidFilter);

			// The two growth steps keep UsernameRegex at least as long as both DropShadow and
			// ValidFilter, so the loop's indexing stays in range.
			if (DropShadow != null && ScreenPlainText.UsernameRegex.Length < DropShadow.Length)
			{
				bool[] newUseUpDown = new bool[DropShadow.Length];

				Array.Copy(ScreenPlainText.UsernameRegex, 0, newUseUpDown, 0, ScreenPlainText.UsernameRegex.Length);
				
				ScreenPlainText.UsernameRegex = newUseUpDown;
			}

			if (ScreenPlainText.UsernameRegex.Length < ValidFilter.Length)
			{
				bool[] newUseUpDown = new bool[ValidFilter.Length];

				Array.Copy(ScreenPlainText.UsernameRegex, 0, newUseUpDown, 0, ScreenPlainText.UsernameRegex.Length);
				
				ScreenPlainText.UsernameRegex = newUseUpDown;
			}

			// The drop bars of the latest call win; EnumEvents and ParseGlobal take their styles
			// from Persist.
			ScreenPlainText.Persist = LanguagesVariable;
            for (int i = 0; i < ValidFilter.Length; i++)
            {
                if (DropShadow == null || !DropShadow[i])
                {
                    if (ScreenPlainText.UsernameRegex[i] || ValidFilter[i].Y < ScreenPlainText.Streams[i].Y)
                    {
						ScreenPlainText.Streams[i].Y = ValidFilter[i].Y;
						ScreenPlainText.Streams[i].X = ValidFilter[i].X;
                    }

					if (ScreenPlainText.UsernameRegex[i] || ValidFilter[i].Y > ScreenPlainText.MemberRef[i].Y)
                    {
						ScreenPlainText.MemberRef[i].Y = ValidFilter[i].Y;
						ScreenPlainText.MemberRef[i].X = ValidFilter[i].X;
                    }

					// Once any series has a point at i, that index joins normal min/max
					// comparisons.
					ScreenPlainText.UsernameRegex[i] = false;
                }
            }
        }

        /// <summary>
        /// Draws high-low lines from the accumulated token, one segment per index from Streams[i]
        /// to MemberRef[i], skipping indexes still flagged as valueless. Nothing is drawn when the
        /// three arrays differ in length or no HiLoLines style exists.
        /// </summary>
        private void EnumEvents(StateFlags InvalidHooks, MD5Hash VisitorCorrupt, SettingsModel FsNode, SettingsModel RegexNumericValue)
        {
            if (VisitorCorrupt.Persist == null) return;
            if (VisitorCorrupt.Persist.HiLoLines == null) return;

            if (VisitorCorrupt.Streams.Length != VisitorCorrupt.MemberRef.Length) return;
            if (VisitorCorrupt.Streams.Length != VisitorCorrupt.UsernameRegex.Length) return;

            using (TUIPen OpenBracket = Dereference(VisitorCorrupt.Persist.HiLoLines, AzureADClaims.ReturnPressed, false))
            {
                for (int i = 0; i < VisitorCorrupt.MemberRef.Length; i++)
                {
                    if (!VisitorCorrupt.UsernameRegex[i])
                    {
						InvalidHooks.ChooseReader(FsNode, RegexNumericValue, OpenBracket, VisitorCorrupt.Streams[i].X, VisitorCorrupt.Streams[i].Y, VisitorCorrupt.MemberRef[i].X, VisitorCorrupt.MemberRef[i].Y);
                    }
                }
            }
        }

        /// <summary>
        /// Draws up/down bars between PrevInAEL and ReadWrite, the point copies AddSeparators
        /// stores when FormatNewValues or TestValues is set. Indexes flagged in LineDirty are
        /// skipped, and the loop ends at the first index past ReadWrite's end.
        /// </summary>
        private void ParseGlobal(StateFlags HexArray, MD5Hash ExtraEvent, SettingsModel GwNumericValue, SettingsModel DescendantColumn)
        {
            if (ExtraEvent.Persist == null) return;
            if (ExtraEvent.PrevInAEL == null || ExtraEvent.ReadWrite == null) return;

            for (int i = 0; i < ExtraEvent.PrevInAEL.Length; i++)
            {
                if (ExtraEvent.LineDirty == null || !ExtraEvent.LineDirty[i])
                {
                    if(i >= ExtraEvent.ReadWrite.Length) return;
                    // UpBar is chosen when the PrevInAEL point has the larger Y; with the Y
                    // formula in AddSeparators, larger Y means a smaller value when BlacklistHosts
                    // exceeds IdMemberMap.
                    bool upBar = ExtraEvent.PrevInAEL[i].Y > ExtraEvent.ReadWrite[i].Y;
                    TChartOneDropBar oneBar = upBar ? ExtraEvent.Persist.UpBar : ExtraEvent.Persist.DownBar;
                    if (oneBar != null)
                    {
                        // History holds the segment width; width is half the bar after the gap.
                        // Example: segment 60, GapWidth 150 gives 60 / 2.5 / 2 = 12, a bar 24
                        // units wide around the points.
                        double width = ExtraEvent.History / (1 + oneBar.GapWidth / 100.0) / 2.0;
                        TUIRectangle r = TUIRectangle.FromLTRB(ExtraEvent.PrevInAEL[i].X - width,
                            Math.Min(ExtraEvent.PrevInAEL[i].Y, ExtraEvent.ReadWrite[i].Y),
                            ExtraEvent.ReadWrite[i].X + width,
                            Math.Max(ExtraEvent.PrevInAEL[i].Y, ExtraEvent.ReadWrite[i].Y));

                        AzureADClaims oneBarUI = upBar ? AzureADClaims.Web : AzureADClaims.Permalink;
                        using (TUIPen p = Dereference(oneBar.Frame.LineOptions, oneBarUI, false))
                        using (TUIBrush b = GetClient(HexArray.LinkTo, RegisterMap, r, oneBar.Frame.FillOptions,
							oneBarUI, ModuleName, false))
                        {
							HexArray.ExecuteGit(GwNumericValue, DescendantColumn, p, b, r.X, r.Y, r.Width, r.Height);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places one data label at CallbackData by its Position, writing its rectangle to
        /// TypeofGenList and the matching DevStore and Contravariant values. IndentSize turns Any
        /// into Center; GogetmrProc swaps Left and Right, LexerRoom swaps Above and Below.
        /// </summary>
        private static void NewObj(WarningMessage SubjectName, TPointF CallbackData, TUIRectangle ModulePath, 
			TUIRectangle MaximaFragment, TUIRectangle IfEvent, bool IndentSize, double ValueNotNull, 
			bool GogetmrProc, bool LexerRoom)
        {
            TDataLabelPosition lPos = SubjectName.Runnable.LabelOptions.Position;

            if (IndentSize && lPos == TDataLabelPosition.Any)
            {
                lPos = TDataLabelPosition.Center;
            }

            if (GogetmrProc)
            {
                switch (lPos)
                {
                    case TDataLabelPosition.Right:
                        lPos = TDataLabelPosition.Left;
                        break;

                    case TDataLabelPosition.Left:
                        lPos = TDataLabelPosition.Right;
                        break;
                }
            }

            if (LexerRoom)
            {
                switch (lPos)
                {
                    case TDataLabelPosition.Below:
                        lPos = TDataLabelPosition.Above;
                        break;

                    case TDataLabelPosition.Above:
                        lPos = TDataLabelPosition.Below;
                        break;
                }
            }

            // The same two flags become factors of -1 or 1 for the Any and default placements.
            double XDirection = GogetmrProc ? -1 : 1;
            double YDirection = LexerRoom ? -1 : 1;

            switch (lPos)
            {
                // Any starts from the fallback spot, then LoggerCacheKey.Recalculate moves it
                // using the three rectangles.
                case TDataLabelPosition.Any:
                    OnTextEntered(IndentSize, ValueNotNull, SubjectName, CallbackData, GogetmrProc, XDirection);
                    SubjectName.TypeofGenList = LoggerCacheKey.Recalculate(ModulePath, MaximaFragment, IfEvent, GetDataForSlot(SubjectName.TypeofGenList.MaxDepth), SubjectName.Runnable, XDirection, YDirection, false);
                    break;

                case TDataLabelPosition.Center:
                    // Center moves down by half of ValueNotNull only when IndentSize is set.
                    // Example: point Y 100, ValueNotNull 40 gives Y 120.
                    double centerDif = IndentSize ? ValueNotNull : 0;

                    SubjectName.TypeofGenList = new DestObject(new TUIRectangle(CallbackData.X, CallbackData.Y + centerDif / 2, 0, 0));
                    SubjectName.DevStore = AirportInfo.FreeDelivery;
                    SubjectName.Contravariant = RgbFunction.ByValueDict;
                    break;

                // Fixed placements sit 5 units off the point with a zero-size rectangle, so only
                // the anchor position matters.
                case TDataLabelPosition.Above:
                    SubjectName.TypeofGenList = new DestObject(new TUIRectangle(CallbackData.X, CallbackData.Y - 5, 0, 0));
                    SubjectName.DevStore = AirportInfo.FreeDelivery;
                    SubjectName.Contravariant = RgbFunction.AllWarnings;
                    break;

                case TDataLabelPosition.Below:
                    SubjectName.TypeofGenList = new DestObject(new TUIRectangle(CallbackData.X, CallbackData.Y + 5, 0, 0));
                    SubjectName.DevStore = AirportInfo.FreeDelivery;
                    SubjectName.Contravariant = RgbFunction.TcpEndpoint;
                    break;

                case TDataLabelPosition.Left:
                    SubjectName.TypeofGenList = new DestObject(new TUIRectangle(CallbackData.X - 5, CallbackData.Y, 0, 0));
                    SubjectName.DevStore = AirportInfo.UselessOption1;
                    SubjectName.Contravariant = RgbFunction.ByValueDict;
                    break;

                case TDataLabelPosition.Right:
                    SubjectName.TypeofGenList = new DestObject(new TUIRectangle(CallbackData.X + 5, CallbackData.Y, 0, 0));
                    SubjectName.DevStore = AirportInfo.SbWhere;
                    SubjectName.Contravariant = RgbFunction.ByValueDict;
                    break;

                default:
                    OnTextEntered(IndentSize, ValueNotNull, SubjectName, CallbackData, GogetmrProc, XDirection);
                    break;
            }
        }

        /// <summary>
        /// Places a label 15 times Scale units back from Origin, against direction (DirX, DirY).
        /// Example: Scale 2, DirX 0, DirY 1 puts it at Origin.Y - 30. For Any, Recalculate refines
        /// the spot with the three rectangles.
        /// </summary>
        private static void PushEach(WarningMessage Label, TPointF Origin, TUIRectangle FirstRect,
			TUIRectangle SecondRect, TUIRectangle ThirdRect, double DirY, double DirX, double Scale)
        {
            TDataLabelPosition lPos = Label.Runnable.LabelOptions.Position;
            double dist = 15 * Scale;
            double x = Origin.X - dist * DirX;
            double y = Origin.Y - dist * DirY;

            Label.TypeofGenList = new DestObject(new TUIRectangle(x, y, 0, 0));
            Label.DevStore = AirportInfo.FreeDelivery;
            Label.Contravariant = RgbFunction.ByValueDict;

            if (lPos == TDataLabelPosition.Any)
            {
                Label.TypeofGenList = LoggerCacheKey.Recalculate(FirstRect, SecondRect, ThirdRect, GetDataForSlot(Label.TypeofGenList.MaxDepth), Label.Runnable, 1, 1, false);
            }
        }

        /// <summary>
        /// Fallback placement: with ShowExpander the label is centred and moved down by half of
        /// DesiredValue; otherwise it sits 5 units to the side given by ProactiveState, and
        /// LastModified picks the DevStore value the Left or Right case would use.
        /// </summary>
        private static void OnTextEntered(bool ShowExpander, double DesiredValue, WarningMessage PropertyKeys, 
			TPointF Whatever, bool LastModified, double ProactiveState)
        {
            double difY = ShowExpander ? DesiredValue : 0;
			double difX = ShowExpander ? 0 : 5 * ProactiveState;

			PropertyKeys.TypeofGenList = new DestObject(new TUIRectangle(Whatever.X + difX, Whatever.Y + difY / 2, 0, 0));

			if (ShowExpander)
			{
				PropertyKeys.DevStore = AirportInfo.FreeDelivery;
			}
			else
			{
				if (LastModified)
					PropertyKeys.DevStore = AirportInfo.UselessOption1;
				else
					PropertyKeys.DevStore = AirportInfo.SbWhere;
			}

			PropertyKeys.Contravariant = RgbFunction.ByValueDict;
        }
        #endregion

        #region Core

        /// <summary>
        /// Computes one series' screen points inside DefaultValue and draws them. Results go to
        /// caller state: ReadUnit (running stack per index), PrevHorzAxis (this outline for the
        /// next stacked series), NewNameWasUsed (categories, defaulted from the series), labels in
        /// RecordFields and the Token. It may also clear PipeChange.RootStatement, which then stays
        /// off for later calls sharing that object.
        /// </summary>
        private void AddSeparators(ExcelChart excelChart, ChartSeries Series, StateFlags StackName, 
			TUIRectangle DefaultValue, TChartOptions Global, TChartDropBars EmptyReplacement, 
			SettingsModel PipeChange, SettingsModel ConsoleColors, 
            bool PlotEachSeries, int PointsInSerie, double[] ReadUnit, 
            ref TPointF[] PrevHorzAxis, AnyPattern RecordFields, MD5Hash Token, 
			bool FormatNewValues, bool TestValues, NancyEngine WithFill, ref object[] NewNameWasUsed)
        {
            if (Series == null) { return; }
            if (Series.DataValues == null) { return; }

            DestValue si = null;
            // With RootStatement set, X comes from numeric categories through si; without
            // categories, or when JobResumed fails while InstanceField is set, spacing falls back
            // to uniform.
            if (PipeChange.RootStatement)
            {
                if (NewNameWasUsed == null)
                {
                    NewNameWasUsed = Series.CategoriesValues;
                }

                si = new DestValue(RegisterMap);
                if (NewNameWasUsed == null || (!si.JobResumed(Series, PipeChange.Anchors, NewNameWasUsed) && PipeChange.InstanceField))
                {
					//If there is an error, we won't use the categories.
					PipeChange.RootStatement = false;
					si = null;
                }
            }

            double width = DefaultValue.Width;
            double height = DefaultValue.Height;

            // usedWidthFactor is 1 or 0 (see Simple) and chooses points centred in segments or on
            // segment edges.
            int usedWidthFactor = Simple(PipeChange); 
            bool useAllSpace = PlotEachSeries;

            int numTrim = 0;
            // With PlotEachSeries the array holds PointsInSerie points plus two closing points;
            // stacking on a previous outline adds PointsInSerie - 2 more, 2 times PointsInSerie in
            // total, room for this series forward and the previous one backward.
            if (PlotEachSeries && Global.IsStacked() && PrevHorzAxis != null)
            {
                numTrim = checked(PointsInSerie - 2);
            }
                    
            bool[] noPoints = null;
            TPointF[] curHorzAxis = new TPointF[checked(PointsInSerie + (useAllSpace ? 2 : 0) + numTrim)];
            // indexes maps each slot of curHorzAxis back to its data index j; -1 marks slots never
            // filled.
            int[] indexes = new int[curHorzAxis.Length];
            for (int i = 0; i < indexes.Length; i++) { indexes[i] = -1; }
            int hasPoints = 0;

            // bottom starts at Top and top at Bottom so the first plotted Y replaces both, after
            // which they track the outline's Y extent.
            double bottom = DefaultValue.Top;
            double top = DefaultValue.Bottom;
            
            bool changeAllPointColors = false;

            // Example, width 300, 4 points: factor 1 gives 4 segments of 75 and X offsets 37.5,
            // 112.5, 187.5, 262.5; factor 0 gives 3 segments of 100 and offsets 0, 100, 200, 300.
            // The clamp keeps a single point with factor 0 from dividing by zero.
            int divWidthBy = checked(PointsInSerie - (1 - usedWidthFactor));
            if (divWidthBy < 1) divWidthBy = 1;
            
            double segWidth = width / divWidthBy;
            
            // PlotEmptyCells applies only to non-stacked charts; stacked charts plot missing
            // values as 0.
            bool stackedWithNoAlwaysShowZero = !Global.IsStacked();
            
            for (int j = 0; j < PointsInSerie; j++)
            {
                // Without categories, slots fill in the order points are plotted, so skipped
                // values leave no hole; with categories, si picks the slot for j.
                int ipoint = (si == null ? hasPoints : si.MakeUsingScope(j));

                double stackedValue = 0;
                double serValue = 0;
                
                // Interpolated skips the value without using a slot; NotPlotted uses a slot and
                // marks it in noPoints; other settings fall through and plot 0. noPoints is
                // allocated on first use, so null means no slot is marked.
                if (j >= Series.DataValues.Length)
                {
					if (stackedWithNoAlwaysShowZero)
					{
						switch (excelChart.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;

							case TPlotEmptyCells.NotPlotted:
								noPoints ??= new bool[curHorzAxis.Length];

								noPoints[ipoint] = true;
								hasPoints++;
								continue;
						}
					}
                    //data value doesnt exist. Later it will be translated to 0.
                }
                else if (si != null && Series.CategoriesValues != null && j >= Series.CategoriesValues.Length)
                {
					if (stackedWithNoAlwaysShowZero)
					{
						switch (excelChart.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;

							case TPlotEmptyCells.NotPlotted:
								noPoints ??= new bool[curHorzAxis.Length];

								noPoints[ipoint] = true;
								hasPoints++;
								continue;
						}
					}
                }
                else if (!useAllSpace && stackedWithNoAlwaysShowZero && EvaluateTest(Series.DataValues[j]))
                {
					continue;
                }
                else if (stackedWithNoAlwaysShowZero && (Series.DataValues[j] == null || EvaluateTest(Series.DataValues[j])))
                {
					switch (excelChart.PlotEmptyCells)
					{
						case TPlotEmptyCells.Interpolated:
							continue;

						case TPlotEmptyCells.NotPlotted:
							noPoints ??= new bool[curHorzAxis.Length];

							noPoints[ipoint] = true;
							hasPoints++;
							continue;
					}
                }
                else if (Series.DataValues[j] is double)
                {
                    serValue = Convert.ToDouble(Series.DataValues[j], CultureInfo.CurrentCulture);
                    stackedValue = ConsoleColors.TryMove(serValue);
                    
                    if (Double.IsNaN(stackedValue) || Double.IsInfinity(stackedValue))
                    {
						noPoints ??= new bool[curHorzAxis.Length];

						noPoints[ipoint] = true;
						hasPoints++;
						continue;
                    }
                }

                // ReadUnit holds what earlier series stacked per index: raw value sums when
                // AllValidators is set, plot-unit offsets otherwise. Example for the second case:
                // BlacklistHosts 100, IdMemberMap 0, height 200, stackedValue 25 with 50 already
                // stacked gives size 150 - 50 = 100.
                double stackedSize = ReadUnit == null ? 0 : ReadUnit[j];
                double size;
                if (stackedSize != 0 && ConsoleColors.AllValidators)
                {
                    //Negative serie
                    size = (ConsoleColors.BlacklistHosts - ConsoleColors.TryMove(serValue + stackedSize)) * height / (ConsoleColors.BlacklistHosts - ConsoleColors.IdMemberMap);

                    if (Double.IsNaN(size) || Double.IsInfinity(size))
                    {
						noPoints ??= new bool[curHorzAxis.Length];

						noPoints[ipoint] = true;
						hasPoints++;
						continue;
                    }
                }
                else
                {
                    size = (ConsoleColors.BlacklistHosts - stackedValue) * height / (ConsoleColors.BlacklistHosts - ConsoleColors.IdMemberMap) - stackedSize;
                }

                // A missing or non-double category leaves the point unplaced and uses no slot.
                if (PipeChange.RootStatement)
                {
					if (NewNameWasUsed == null || j >= NewNameWasUsed.Length || !(NewNameWasUsed[j] is double))
					{
						continue;
					}

                    double gapWidth = si.ResetVisited((double)NewNameWasUsed[j], PipeChange.Anchors);
                    
                    if (si.IsThreadSafe > 0)
                    {
						// GetXmlRoot also rewrites segWidth, which later feeds the closing points
						// and Token.History; with IsThreadSafe at 0 or below the point goes to the
						// middle of the plot.
						curHorzAxis[ipoint].X = GetXmlRoot(DefaultValue.Left, PipeChange, si, width, usedWidthFactor, ref segWidth, gapWidth);
                    }
                    else
                    {
						curHorzAxis[ipoint].X =  (DefaultValue.Left + DefaultValue.Right)/2;
                    }
                   
                }
                else
                {
					curHorzAxis[ipoint].X = DefaultValue.Left + (j + usedWidthFactor / 2.0) * segWidth;
                }
				// size is measured down from the top edge, so Y = Top + size.
				curHorzAxis[ipoint].Y = DefaultValue.Top + size;

                indexes[ipoint] = j;

                // A label comes from RecordFields[j], or from the entry at -1 when j has none; a
                // label built from that entry is stored at j through TestUnion.
                if (RecordFields != null)
                {
                    WarningMessage pLabel = RecordFields[j];
                    bool existingLabel = true;
                    if (pLabel == null)
                    {
                        existingLabel = false;
						pLabel = RecordFields[-1];
                    }

					if (pLabel != null && pLabel.Runnable.LabelOptions.Deleted == false)
					{
						// yDif is the value's height in plot units; with the point's Y it gives
						// GetStatsValues the box whose Height NewObj uses.
						double yDif = stackedValue * height / (ConsoleColors.BlacklistHosts - ConsoleColors.IdMemberMap);
						TUIRectangle LabelSize = GetStatsValues(ConsoleColors.PipeBusy, ref DefaultValue,
							new TUIRectangle(0, DefaultValue.Top + size, 0, yDif), stackedValue >= 0);

						bool emptyMaximaPair;
						ChartLineOptions mLineOptions;
						GetMaximaPair(RecordFields, pLabel, out emptyMaximaPair, out mLineOptions);

						if (existingLabel)
						{
							NewObj(pLabel, curHorzAxis[ipoint], StackName.Recieved, StackName.BoundaryName, DefaultValue, PlotEachSeries, LabelSize.Height, PipeChange.GlobalMarkC, ConsoleColors.GlobalMarkC);
							pLabel.Scanned = PipeChange;
							pLabel.MongoDefault = ConsoleColors;
							pLabel.HeaderName = emptyMaximaPair;
							pLabel.GroupNames = mLineOptions;

							pLabel.Stsfld = curHorzAxis[ipoint];
						}
						else
						{
							WarningMessage nLabel = new WarningMessage(TUIRectangle.Empty, pLabel.Runnable, 0,
								emptyMaximaPair, mLineOptions);

							NewObj(nLabel, curHorzAxis[ipoint], StackName.Recieved, StackName.BoundaryName, DefaultValue, PlotEachSeries, LabelSize.Height, PipeChange.GlobalMarkC, ConsoleColors.GlobalMarkC);

							RecordFields.TestUnion(j, nLabel);
							nLabel.Scanned = PipeChange;
							nLabel.MongoDefault = ConsoleColors;
							nLabel.Stsfld = curHorzAxis[ipoint];
						}
					}
                }

				// top and bottom later bound the brush rectangle of the outline.
				if (curHorzAxis[ipoint].Y < top) top = curHorzAxis[ipoint].Y;
				if (curHorzAxis[ipoint].Y > bottom) bottom = curHorzAxis[ipoint].Y;

                hasPoints++;

                // Must mirror the two size formulas above: AllValidators stacks raw values,
                // otherwise plot-unit heights.
                if (ReadUnit != null)
                {
                    if (ConsoleColors.AllValidators)
                    {
                        ReadUnit[j] += serValue;
                    }
                    else
                    {
                        ReadUnit[j] += stackedValue * height / (ConsoleColors.BlacklistHosts - ConsoleColors.IdMemberMap);
                    }
                }

				if (LastIndexOf(Global.ChangeColorsOnEachSeries, Series.Options[j]))
                {
                    changeAllPointColors = true;
                }
            }

            // Without PlotEachSeries the array is cut to the filled slots; with it, the size is
            // kept and the last filled point, or slot 0 if none, is repeated into unused slots
            // before PointsInSerie so the closing points still join on.
            if (hasPoints < curHorzAxis.Length)
            {
                if (!PlotEachSeries)
                {
                    TPointF[] np = new TPointF[hasPoints];
                    Array.Copy(curHorzAxis, 0, np, 0, np.Length);

                    //This could pose problems, as we want to concatenate positive and negative serie in the same pass, not to loose points when changing
                    //scales, but other part of logic expects chartPoints.length to match the serie actualy drawn.
                    curHorzAxis = np;
                }
                else
                {
                    for (int i = hasPoints; i < PointsInSerie; i++)
                    {
                        int last = hasPoints > 0 ? hasPoints - 1 : 0;
                        curHorzAxis[i] = curHorzAxis[last];
                    }
                }
            }


            // Without PlotEachSeries, error bars go through IsUsingLine with indexes before the
            // series is drawn; with it, after the outline.
            if (!PlotEachSeries)
            {
				IsUsingLine(DefaultValue, PipeChange, ConsoleColors, StackName, curHorzAxis, noPoints, Series.HorizontalErrorBars, Series.VerticalErrorBars, indexes);
            }


            CookieValue pc = Enumerable.ImportScope(Global, -1, Series);
            using (TUIPen p = HasAttribute(Global, Global.SeriesOptions, pc.Getter, pc.YyGindex, pc.YRepeat, PlotEachSeries, pc.CaretAdorner))
            {
				if (PlotEachSeries)
                {
                    if (Global.IsStacked() && PrevHorzAxis != null)
                    {
                        // Appends the previous outline backwards so the shape runs along this
                        // series and back along the one before. Example, PointsInSerie 3: slots 3,
                        // 4, 5 get previous points 2, 1, 0.
                        for (int i = checked(PointsInSerie - 1); i >= 0; i--)
                        {
							curHorzAxis[checked(PointsInSerie + PointsInSerie - 1 - i)].X = PrevHorzAxis[i].X;
							curHorzAxis[checked(PointsInSerie + PointsInSerie - 1 - i)].Y = PrevHorzAxis[i].Y;

							if (PrevHorzAxis[i].Y < top) top = PrevHorzAxis[i].Y;
							if (PrevHorzAxis[i].Y > bottom) bottom = PrevHorzAxis[i].Y;
                        }
                    }
                    else
                    {
                        // Without a previous outline, two closing points drop to the Y of axis
                        // value UseRegexText at the right then left edge, inset by half a segment
                        // when points are centred.
                        double Y0Auto = ConsoleColors.UseRegexText;
						curHorzAxis[PointsInSerie].X = DefaultValue.Right - usedWidthFactor * segWidth / 2;
                        curHorzAxis[PointsInSerie].Y = DefaultValue.Top + (ConsoleColors.BlacklistHosts - Y0Auto) * height / (ConsoleColors.BlacklistHosts - ConsoleColors.IdMemberMap);
						curHorzAxis[checked(PointsInSerie + 1)].X = DefaultValue.Left + usedWidthFactor * segWidth / 2;
						curHorzAxis[checked(PointsInSerie + 1)].Y = curHorzAxis[PointsInSerie].Y;

						if (curHorzAxis[PointsInSerie].Y < top) top = curHorzAxis[PointsInSerie].Y;
						if (curHorzAxis[PointsInSerie].Y > bottom) bottom = curHorzAxis[PointsInSerie].Y;
                    }

                    // The whole array, closing points included, passes to the next stacked series,
                    // which reads only its first PointsInSerie entries.
                    PrevHorzAxis = curHorzAxis;

					TUIRectangle r = DefaultValue;
					// The brush rectangle covers only the outline's Y extent; if no point widened
					// it, the whole plot rectangle is used.
					if (top < bottom)
					{
						r = new TUIRectangle(DefaultValue.Left, top, DefaultValue.Width, bottom - top);
					}

					using (TUIBrush BackgroundColor = StepRange(StackName.LinkTo, RegisterMap, r, Global, Global.SeriesOptions, pc.Getter, pc.YyGindex, pc.YRepeat, ModuleName, pc.CaretAdorner))
                    {
						MergeStatus(StackName, PipeChange, ConsoleColors, p, BackgroundColor, curHorzAxis, noPoints);
					}
                }
                else
                {
                    // Besides drawing through AddCommand, the points are queued into WithFill as a
                    // CachedRequest.
                    AddCommand(Series, StackName, Global, PipeChange, ConsoleColors, PlotEachSeries, p, curHorzAxis, noPoints, changeAllPointColors, si, false);

                    WithFill.AsDelete(new CachedRequest(Series, null, curHorzAxis, noPoints, Global, PipeChange, ConsoleColors));
                }
            }

            if (PlotEachSeries)
            {
				IsUsingLine(DefaultValue, PipeChange, ConsoleColors, StackName, curHorzAxis, noPoints, Series.HorizontalErrorBars, Series.VerticalErrorBars, indexes);
            }

            if (EmptyReplacement != null)
            {
				// Drop lines end at the Y of UseRegexText, the same level as the closing points
				// above.
				RecordHandled(StackName, curHorzAxis, EmptyReplacement, PipeChange, ConsoleColors, DefaultValue.Top + (ConsoleColors.BlacklistHosts - ConsoleColors.UseRegexText) * height / (ConsoleColors.BlacklistHosts - ConsoleColors.IdMemberMap));
				if (Token != null)
				{
					OnMouseMove(curHorzAxis, Token, noPoints, EmptyReplacement);
				}

				if (Token != null)
				{
					// Token gets segWidth for bar widths, a copy of this series' points in
					// PrevInAEL when FormatNewValues is set and in ReadWrite when TestValues is
					// set, and LineDirty as the union of empty slots.
					Token.History = segWidth;

					if (FormatNewValues) 
					{
						Token.PrevInAEL = (TPointF[])curHorzAxis.Clone();
					}

					if (TestValues) 
					{
						Token.ReadWrite = (TPointF[])curHorzAxis.Clone();
					}

					if (noPoints != null && (FormatNewValues || TestValues))
					{
						if (Token.LineDirty == null) 
						{
							Token.LineDirty = (bool[])noPoints.Clone();
						}
						else
						{
							// Merges only over the shorter length, and flags are never cleared, so
							// an index empty in any contributing series gets no up/down bar.
							for (int i = 0; i < Math.Min(Token.LineDirty.Length, noPoints.Length); i++)
							{
								if (noPoints[i]) Token.LineDirty[i] = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads leader-line settings from the label at index -1, only when TestParse accepts the
		/// label's Position; otherwise the outputs stay false and null.
		/// </summary>
		private static void GetMaximaPair(AnyPattern Domains, WarningMessage Regex, out bool NamespaceMissing, 
			out ChartLineOptions TestValid)
        {
            NamespaceMissing = false;
            TestValid = null;

			if (TestParse(Regex.Runnable.LabelOptions.Position) == false)
            {
                return;
            }

			WarningMessage Id = Domains[-1];

			if (Id != null && Id.Runnable != null)
            {
				NamespaceMissing = Id.Runnable.LeaderLines;
				TestValid = Id.Runnable.LeaderLineStyle;
            }
        }

        /// <summary>
        /// Computes X for category value Iath. tot is RaResult times GetSegment of the anchors,
        /// xPos is ForceSet divided by IsThreadSafe plus tot, and ElementDef becomes xPos times
        /// tot. Example: width 300, IsThreadSafe 4, tot 1 gives xPos 60 and segment 60; Iath 2 with
        /// DetailsString 0 gives Left + 2.5 × 60 = Left + 150.
        /// </summary>
        private static double GetXmlRoot(double DefaultVisible, SettingsModel Options, DestValue Document, 
			double ForceSet, int RaResult, ref double ElementDef, double Iath)
        {
            double tot = checked(RaResult * DestValue.GetSegment(Options.Anchors));
            double xPos = ForceSet / (Document.IsThreadSafe + tot);
            ElementDef = xPos * tot;
            return DefaultVisible + (Iath - Document.DetailsString + tot / 2) * xPos;
        }

		/// <summary>
		/// Returns 1 when WholeWord is null or DefaultSort holds, and 0 only when WholeWord is set
		/// and DefaultSort is false.
		/// </summary>
		private static int Simple(SettingsModel Unittestname)
		{
			bool hasData = false;

			if (Unittestname.WholeWord != null)
			{
				if (!DefaultSort(Unittestname))
				{
					hasData = true;
				}
			}

			return !hasData ? 1 : 0;
		}

		/// <summary>
		/// True when NoPrefix holds, otherwise WholeWord's ValueAxisBetweenCategories; Simple calls
		/// it only with WholeWord set.
		/// </summary>
		private static bool DefaultSort(SettingsModel WrappedNode)
		{
			if (NoPrefix(WrappedNode))
			{
				return true;
			}
			return WrappedNode.WholeWord.ValueAxisBetweenCategories;
		}

		/// <summary>
		/// True only when RxBool is false, WholeWord exists with MultiLevelLabels set, and ForceEnv
		/// is present with a second dimension longer than 1.
		/// </summary>
		private static bool NoPrefix(SettingsModel HandlerName)
		{
			if (HandlerName.RxBool)
			{
				return false;
			}

			if (HandlerName.WholeWord == null)
			{
				return false;
			}

			if (HandlerName.WholeWord.MultiLevelLabels == false)
			{
				return false;
			}

			if (HandlerName.ForceEnv == null || HandlerName.ForceEnv.GetLength(1) <= 1)
			{
				return false;
			}

			return true;
		}
        #endregion
    }
}
