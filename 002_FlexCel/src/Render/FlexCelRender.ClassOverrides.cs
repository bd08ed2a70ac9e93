/*
 * Lays out and draws three chart kinds inside a plot rectangle: scatter and bubble series, pie and
 * doughnut slices, and radar series. The scatter and radar methods turn cell values into screen
 * points through the axis objects. Values that are #N/A are skipped, and empty cells are handled
 * according to the chart's PlotEmptyCells setting. Each point's slot in the point array is linked
 * back to its source index, and any gaps are flagged in a notPlotted array. Pie and doughnut
 * drawing runs DoEmit, then OnContinue, then WriteVersion for slice outlines and RemoveAllLinks
 * for label anchors; the ref inner radius in DoEmit carries from one series call to the next, so
 * rings must be requested in series order. Data labels are placed during point layout and written
 * back into the label collection.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    #region ClassOverrides
    internal partial class ClassOverrides: LoggedEndpoint
    {
        private static readonly double NancyAssembly = 0.0005;

        #region Scatter charts
        /// <summary>
        /// Computes scatter (and bubble) point positions, data labels and error bars for one
        /// series, draws the line and markers unless the chart is a bubble chart, and passes the
        /// points on through FixedLength.FullUrl.
        /// </summary>
        private void IsKnownType(ExcelChart QueryUrl, ChartSeries ModifierTokens, ChartBubbleSeries TypeArgument, DynamicLoader IsReachable, TUIRectangle CreatedForm, TScatterChartOptions StringA, NLogger Controls, NLogger NumberReturned, FloorFunction FollowUpDays,
            TwitterConfig FixedLength)
        {
			// Nothing is drawn when values are missing or when either axis has ColumnEndTime not
			// above NLogTestUser.
			if (ModifierTokens == null || ModifierTokens.DataValues == null || ModifierTokens.CategoriesValues == null) return;
			if (NumberReturned.ColumnEndTime <= NumberReturned.NLogTestUser) return;
			if (Controls.ColumnEndTime <= Controls.NLogTestUser) return;
			
			double wid = CreatedForm.Width;
			double hig = CreatedForm.Height;
			double top = CreatedForm.Top;
			double left = CreatedForm.Left;

			Native32 tempVar = Isflat32.FindCombiner(StringA, -1, ModifierTokens);
			using (TUIPen p = ValidateSecret(StringA, StringA.SeriesOptions, tempVar.CaptionText, tempVar.ClassProps, tempVar.ModifierNone, false, tempVar.ProgramStart))
			{
				// The array is sized from CreateHtml and trimmed after the loop to the slots
				// actually used; valIndex keeps the full length and -1 marks unused slots.
				TPointF[] pos = new TPointF[CreateHtml(ModifierTokens, true)];
				int[] valIndex = new int[pos.Length];
			    for (int i = 0; i < valIndex.Length; i++) valIndex[i] = -1;

				bool differentColors = false;
				int cur = 0;
				bool[] notPlotted = null;

				for (int i = 0; i < pos.Length; i++)
				{
					// #N/A values take no slot at all, so the line joins the neighbours across
					// them.
					if (SetRawPosition(ModifierTokens.DataValues[i])) continue;

					// Empty cells: NotPlotted leaves a gap slot flagged in notPlotted, and
					// Interpolated skips the value like #N/A. Any other setting falls through and
					// plots the cell as 0.
					if (ModifierTokens.DataValues[i] == null || ModifierTokens.CategoriesValues[i] == null)
					{
						switch (QueryUrl.PlotEmptyCells)
						{
							case TPlotEmptyCells.NotPlotted:
								if (notPlotted == null) notPlotted = new bool[pos.Length];
								notPlotted[cur] = true;
								cur++;
								continue;

							case TPlotEmptyCells.Interpolated:
								continue;
						}
					}
				
					double valx = 0;
					// Only double values go through the axis transform SetDropDups; a result that
					// is NaN or infinite becomes a gap, just like an unplotted empty cell.
					if (ModifierTokens.CategoriesValues[i] is double)
					{
						valx = Convert.ToDouble(ModifierTokens.CategoriesValues[i], CultureInfo.CurrentCulture);
						valx = Controls.SetDropDups(valx);
						if (double.IsNaN(valx) || double.IsInfinity(valx)) 
						{
							if (notPlotted == null) notPlotted = new bool[pos.Length];
							notPlotted[cur] = true;
							cur++;
							continue;
						}
					}
					// A true Boolean category plots at x = 1; false and non-numeric categories
					// stay at 0.
					if (ModifierTokens.CategoriesValues[i] is Boolean && (Boolean) ModifierTokens.CategoriesValues[i]) valx = 1;

					double valy = 0;
					if (ModifierTokens.DataValues[i] is double)
					{
						valy = Convert.ToDouble(ModifierTokens.DataValues[i], CultureInfo.CurrentCulture);
						valy = NumberReturned.SetDropDups(valy);
						if (double.IsNaN(valy) || double.IsInfinity(valy))
						{
							if (notPlotted == null) notPlotted = new bool[pos.Length];
							notPlotted[cur] = true;
							cur++;
							continue;
						}
					}

					// Linear map from the axis range to the rectangle. For example, with
					// Descendents 0, MapBsonArrayTo 10, left 10 and width 200, valx 5 gives X = 10
					// + 5*200/10 = 110.
					pos[cur].X = left + (valx - Controls.Descendents) * wid / (Controls.MapBsonArrayTo - Controls.Descendents);
					// Y is measured down from the top, so it uses MapBsonArrayTo - valy. With top
					// 20, height 100 and a range of 0..10, valy 2.5 gives 20 + 7.5*100/10 = 95.
					pos[cur].Y = top + (NumberReturned.MapBsonArrayTo - valy) * hig / (NumberReturned.MapBsonArrayTo - NumberReturned.Descendents);
					valIndex[cur] = i;

                    if (FollowUpDays != null)
					{
						DockGroupType d = FollowUpDays[i];
						bool autoT = d != null;
						// When there is no label for this point, the series-level label at index
						// -1 is used as a template. A new label is then built from it and stored
						// at index i, so each point owns its own position.
						if (!autoT) d = FollowUpDays[-1];
						if (d != null && !d.StateInEquals.LabelOptions.Deleted)
						{
							bool autoPLot; ChartLineOptions line;
							CreateArgNames(FollowUpDays, d, out autoPLot, out line);
							
							if (autoT)
							{
								ToUInt(d, pos[cur], IsReachable.MasterColumn, IsReachable.Facility, CreatedForm, false, 0, Controls.Finders, NumberReturned.Finders);
								d.OldBinary = autoPLot;
								d.InlineKeyword = line;
								d.IdCounter = pos[cur];
							}
							else
							{
                                DockGroupType d1 = new DockGroupType(TUIRectangle.Empty, d.StateInEquals, 0, autoPLot, line);
								ToUInt(d1, pos[cur], IsReachable.MasterColumn, IsReachable.Facility, CreatedForm, false, 0, Controls.Finders, NumberReturned.Finders);
                                FollowUpDays.WriteIntFixed(i, d1);
                                d1.IdCounter = pos[cur];
							}
							
						}
					}


					cur++;
					// The colour check runs only for plotted points; skipped and gap points never
					// set differentColors.
					if (TestGetOptions(StringA.ChangeColorsOnEachSeries, ModifierTokens.Options[i])) differentColors = true;
				}
				// Trims the unused tail left by #N/A and Interpolated skips. notPlotted and
				// valIndex keep the original length.
				if (cur < pos.Length)
				{
					TPointF[] tmp = new TPointF[cur];
					Array.Copy(pos, 0, tmp, 0, tmp.Length);
					pos = tmp;
				}

                // Error bars are computed from the trimmed points; valIndex ties each point back
                // to its source index.
                CreateRule(CreatedForm, Controls, NumberReturned, IsReachable, pos, notPlotted, ModifierTokens.HorizontalErrorBars, ModifierTokens.VerticalErrorBars, valIndex);

            	if (StringA.ChartType != TChartType.Bubble) GoToTab(ModifierTokens, IsReachable, StringA, Controls, NumberReturned, false, p, pos, notPlotted, differentColors, new TableAttribute((object[,]) null), false);

				FixedLength.FullUrl(new SubSubSource(ModifierTokens, TypeArgument, pos, StringA, Controls, NumberReturned));
			}
        }

        /// <summary>
        /// True only for the #N/A error value; other errors and other types return false.
        /// </summary>
        private static bool SetRawPosition(object ListItemValue)
        {
            return ListItemValue is TFlxFormulaErrorValue && (TFlxFormulaErrorValue) ListItemValue == TFlxFormulaErrorValue.ErrNA;
        }
        #endregion

        #region DoughnutExplosions
        /// <summary>
        /// Returns a line that represents the union of the four circles and lines that make the border of the explosion.
        /// </summary>
        /// <returns>An array of points defining the line that goes along the border.</returns>
        internal static TPointF[] WriteVersion(double Timezone, double HoldItemPrompt, double HttpForbidden, double RequestGender, double RetryText, double ObjectsLoaded, double InsideBehavior, double ConversationId)
        {
            // Builds the outline of one pie or doughnut slice. The first arc uses radii
            // HttpForbidden and RequestGender between angles InsideBehavior and ConversationId.
            TPointF[] intLine = LastWritten.TestEmpty(Timezone, HoldItemPrompt, HttpForbidden, RequestGender, 0, InsideBehavior, ConversationId);
	        // With both second radii at zero the slice is a wedge: the path goes from the centre
	        // point (Timezone, HoldItemPrompt) to the arc, along it, and back to the centre.
	        if (RetryText == 0 && ObjectsLoaded == 0)
	        {
				// Six extra slots: each straight edge is written as a run of repeated points
				// (centre, centre, arc start at the front; arc end, centre, centre at the end), a
				// three-point step whose inner points coincide with its endpoints.
				TPointF[] newLine = new TPointF[intLine.Length + 6];
				Array.Copy(intLine, 0, newLine, 3, intLine.Length);
				newLine[0] = new TPointF(Timezone, HoldItemPrompt);
				newLine[1] = newLine[0];
				newLine[2] = newLine[3];
				int intS = newLine.Length - 3;
				newLine[intS] = newLine[intS-1];
				newLine[intS+1] = newLine[0];
				newLine[intS+2] = newLine[0];
				return newLine;
	        }

	        // Ring case: the second arc, with radii RetryText and ObjectsLoaded, is stored
	        // reversed at the end of the array, so the path returns along it to its own first
	        // point, which also starts the path.
	        TPointF[] extLine = LastWritten.TestEmpty(Timezone, HoldItemPrompt, RetryText, ObjectsLoaded, 0, InsideBehavior, ConversationId);
			TPointF[] connLine = new TPointF[intLine.Length + extLine.Length + 5];
			Array.Copy(intLine, 0, connLine, 3, intLine.Length);
			for (int i = 0; i < extLine.Length; i++)
			{
				connLine[connLine.Length - 1 - i] = extLine[i];
			}
			connLine[0] = extLine[0];
			connLine[1] = connLine[0];
			connLine[2] = connLine[3];
			// intS1 is the slot just past the first arc. The two slots after it join the first
			// arc's last point to the reversed second arc's first stored point, which is extLine's
			// last point.
			int intS1 = 3 + intLine.Length;
			connLine[intS1] =  connLine[intS1 - 1];
			connLine[intS1+1] = connLine[intS1+2];
			return connLine;
        }

        /// <summary>
        /// Pie slices use magnitudes: negative numbers count by absolute value, and non-double
        /// values count as 0.
        /// </summary>
        private static double ParseHundreds(ChartSeries ClientId, int IsDeclared)
        {
            double tmp = 0;
            if (ClientId.DataValues[IsDeclared] is double)
            {
                tmp = Convert.ToDouble(ClientId.DataValues[IsDeclared], CultureInfo.CurrentCulture);
                if (tmp < 0) tmp = -tmp;
            }

            return tmp;
        }

		/// <summary>
		/// Picks the radial band for one series. A doughnut gives series StrokeColor of
		/// IndentCaseBody an equal share of the ring between the hole and the edge; a pie draws
		/// only the first series, across the full radius.
		/// </summary>
		private void DoEmit(ChartSeries EolMarker, int StrokeColor, int IndentCaseBody, ExcelChart Spaces, DynamicLoader IsUnique, BigDecimalOps Virtual, TUIRectangle RotateCCW, TPieChartOptions MinusOne, ref double Renderer, FloorFunction FullNameCache)
        {
			if (EolMarker == null || EolMarker.DataValues == null) return;
			if (MinusOne.IsDoughnut)
			{
				double en = MinusOne.DoughnutRadius;
				// Renderer carries the previous ring's outer radius into the next call, so series
				// must be processed in increasing order starting at 0.
				if (StrokeColor == 0) Renderer = en;
				// For example, a hole of 50 with 2 series gives series 0 the band 50..75 and
				// series 1 the band 75..100.
				double ext = en + ((double) StrokeColor + 1) / (double) IndentCaseBody * (100 - en);
				// Only the outermost ring passes true, which lets its slices use their own
				// explosion options.
				OnContinue(EolMarker, Spaces, IsUnique, RotateCCW, MinusOne, Renderer, ext, (StrokeColor == IndentCaseBody - 1), FullNameCache);
				Renderer = ext;
			}
			else
			{
				if (StrokeColor > 0) return;
				OnContinue(EolMarker, Spaces, IsUnique, RotateCCW, MinusOne, 0, 100, true, FullNameCache);
			}
        }

        /// <summary>
        /// Shifts the slice centre outward along the slice's mid angle by SliceDistance percent of
        /// the radius; with no pie options the centre stays where it is. For example, SliceDistance
        /// 20 and radius 100 move it 20 units.
        /// </summary>
        private static void ParseFormData(double IsConfirmed, double CardText, ChartSeriesOptions MessageId, double LookupIndex, double ZoomToWindow, out double IdentifierType, out double OpenMethods)
        {
            IdentifierType = IsConfirmed;
            OpenMethods = CardText;
            if (MessageId == null || MessageId.PieOptions == null) return;

            double movD = MessageId.PieOptions.SliceDistance * ZoomToWindow / 100;
            IdentifierType += movD * Math.Cos(LookupIndex);
            OpenMethods += movD * Math.Sin(LookupIndex);
        }

        /// <summary>
        /// Positions one pie or doughnut data label. IdCounter gets the point on the outer radius
        /// at the slice's mid angle, and the label anchor and alignment are then chosen by
        /// position.
        /// </summary>
        private static void RemoveAllLinks(DockGroupType ExplicitWidth, double DotLocation, double ValueIndexes, double ToFormat, double IsVirtualCall, double Install, double NullableDouble, TUIRectangle Relations, TUIRectangle VirtualMember, bool CreatedOnUtc, TUIRectangle CallZone)
        {
            double mid = (Install + NullableDouble) / 2;
            ExplicitWidth.IdCounter = new TPointF(DotLocation + ToFormat * Math.Cos(mid), ValueIndexes + ToFormat * Math.Sin(mid));

            // A non-zero inner radius (doughnut) forces centred labels whatever the label asks
            // for.
            TDataLabelPosition pos = IsVirtualCall != 0 ? TDataLabelPosition.Center : ExplicitWidth.StateInEquals.LabelOptions.Position;
            if (pos == TDataLabelPosition.Any)
            {
                // Manual offset: p.X turns the angle by that many degrees and p.Y scales the
                // radius by (1 + p.Y/500). For example, p.Y 250 turns radius 100 into 150.
                if (!ExplicitWidth.StateInEquals.PositionZeroBased.HasValue && !ExplicitWidth.StateInEquals.PositionXls.PointIs0to4000)
                {
	                TPoint p = ExplicitWidth.StateInEquals.PositionXls.Point;
	                double rX = ToFormat * (1 + (double)p.Y / 500);
	                // A negative radius leaves the label's previous anchor unchanged.
	                if (rX < 0) return;
                    double aa = mid + p.X * Math.PI / 180;
                    GeoIntersects(ExplicitWidth, DotLocation, ValueIndexes, rX, aa);
                	return;
                }
                
                GeoIntersects(ExplicitWidth, DotLocation, ValueIndexes, ToFormat, mid);
                // The anchor computed just above is refined by GradientType.AppendToLog using the
                // chart rectangles and the label options.
                ExplicitWidth.NistTypeUri = GradientType.AppendToLog(Relations, VirtualMember, CallZone, TestFetchDBRef(ExplicitWidth.NistTypeUri.ImageFileName), ExplicitWidth.StateInEquals, 1, 1, false);

            	return;
            }
            
            switch (pos)
            {
                case TDataLabelPosition.Center:
                    // Centre: halfway between the outer and inner radius; see TestTwoClauses.
                    TestTwoClauses(ExplicitWidth, DotLocation, ValueIndexes, ToFormat, IsVirtualCall, mid);
                    break;

                case TDataLabelPosition.Inside:
                    CompileBlock(ExplicitWidth, DotLocation, ValueIndexes, ToFormat, mid);
                    break;                  

                // Automatic labels start inside at 80% of the radius. They also record the slice
                // geometry and an outside anchor with alignment in InNsSymbol, for later use.
                case TDataLabelPosition.Automatic:
                case TDataLabelPosition.AutoPie:
                    CompileBlock(ExplicitWidth, DotLocation, ValueIndexes, ToFormat, mid);
                    ExplicitWidth.InNsSymbol = new HttpCookie(DotLocation, ValueIndexes, ToFormat, Install, NullableDouble);
                    PutBuffer(DotLocation, ValueIndexes, ToFormat, mid, out ExplicitWidth.InNsSymbol.AutoApproval,
                        out ExplicitWidth.InNsSymbol.MaxFileCount, out ExplicitWidth.InNsSymbol.INTERFACE, out ExplicitWidth.InNsSymbol.Signers, out ExplicitWidth.InNsSymbol.SrcPtrs);

                    break;

                // Any other position anchors outside the slice at radius times EnvVar1Value.
                default:
                    GeoIntersects(ExplicitWidth, DotLocation, ValueIndexes, ToFormat, mid);
                    break;
            }
        }

        private static void GeoIntersects(DockGroupType PaddingRight, double NotBetween, double HookFormSubmit, double ResultPaths, double LowestSeqNo)
        {
            PutBuffer(NotBetween, HookFormSubmit, ResultPaths, LowestSeqNo, out PaddingRight.NistTypeUri.ImageFileName, out PaddingRight.Visitor, out PaddingRight.SwitchProxy, out PaddingRight.InputQueue,
                out PaddingRight.Modules);
        }

        /// <summary>
        /// Creates a zero-size anchor at radius CanDragDrop*EnvVar1Value along angle
        /// EventTimestamp, then picks a horizontal and a vertical alignment from the angle.
        /// </summary>
        private static void PutBuffer(double LineContent, double ReaderType, double CanDragDrop, double EventTimestamp, out TUIRectangle MethodFlags, out FakeRegistry Database, out _Child VisitorPlugins,
            out double ReadMore, out double IsUnicodeClass)
        {
            ReadMore = 0;
            IsUnicodeClass = 0;

            double rOut = CanDragDrop * EnvVar1Value;
            double sinM = Math.Sin(EventTimestamp);
            double cosM = Math.Cos(EventTimestamp);

            double SinPi4 = Math.Sin(Math.PI / 4);
            MethodFlags = new TUIRectangle(LineContent + rOut * cosM, ReaderType + rOut * sinM, 0, 0);
            // Within 45 degrees of horizontal, the sign of cos picks one of two fixed alignments,
            // and ReadMore stays 0.
            if (Math.Abs(sinM) < SinPi4)
            {
                if (cosM > 0)
                    Database = FakeRegistry.CbParams;
                else
                    Database = FakeRegistry.CatchBlockRole;
            }
            else
            {
                Database = FakeRegistry.CbParams;
                // Otherwise ReadMore runs from 0 to 1 as cos goes from sin45 to -sin45; straight
                // up or down (cos 0) gives 0.5.
                ReadMore = (1 - cosM / SinPi4) / 2;
            }

            // The same rule on the other axis: near vertical uses the sign of sin, and otherwise
            // IsUnicodeClass is interpolated from sin.
            if (Math.Abs(cosM) < SinPi4)
            {
                if (sinM > 0)
                    VisitorPlugins = _Child.ReadType;
                else
                    VisitorPlugins = _Child.Servers;
            }
            else
            {
                VisitorPlugins = _Child.ReadType;
                IsUnicodeClass = (1 - sinM / SinPi4) / 2;
            }
        }

        private static void TestTwoClauses(DockGroupType HasBody, double RelatedSymbols, double CursorId, double MainMenu, double Append, double ViewType)
        {
            // The midpoint of the outer and inner radii; for example, 100 and 50 place the label
            // at radius 75.
            double mid = (Append + MainMenu) / 2;
            HasBody.NistTypeUri = new ScriptBundle(new TUIRectangle(RelatedSymbols + mid * Math.Cos(ViewType), CursorId + mid * Math.Sin(ViewType), 0, 0));
            HasBody.Visitor = FakeRegistry.Writable;
            HasBody.SwitchProxy = _Child.NoAction;
        }

        private static void CompileBlock(DockGroupType OAuthChannel, double IsUnreadOnly, double IsImplicit, double NodeData, double ReadWriteProp)
        {
            // Inside labels sit at four fifths of the outer radius.
            double mid = NodeData * 4 / 5;
            OAuthChannel.NistTypeUri = new ScriptBundle(new TUIRectangle(IsUnreadOnly + mid * Math.Cos(ReadWriteProp), IsImplicit + mid * Math.Sin(ReadWriteProp), 0, 0));
            OAuthChannel.Visitor = FakeRegistry.Writable;
            OAuthChannel.SwitchProxy = _Child.NoAction;
        }

        /// <summary>
        /// Draws every slice of one series as a filled outline between radius percentages
        /// BirthDateRaw and ILOffset, and places each slice's label.
        /// </summary>
        private void OnContinue(ChartSeries VisibilityMask, ExcelChart StatsPeriodSec, DynamicLoader DefaultCreator, TUIRectangle NuSpec, TPieChartOptions IsModifiable, double BirthDateRaw,
            double ILOffset, bool EndpointFilter, FloorFunction BreakBefore)
        {
			if (VisibilityMask == null || VisibilityMask.DataValues == null || VisibilityMask.DataValues.Length == 0) return;

			double totalValue = 0;
			for (int i = 0; i < VisibilityMask.DataValues.Length; i++)
			{
			    double val = ParseHundreds(VisibilityMask, i);
			    totalValue += val;
			}

		    // An all-zero (or all non-numeric) series draws nothing, which also avoids dividing by
		    // zero below.
		    if (totalValue == 0) return;

			// Subtracting 90 degrees makes a first-slice angle of 0 start at the top, because
			// screen Y grows downward.
			double start = (IsModifiable.FirstSliceAngle - 90) * Math.PI / 180;
			double cx = NuSpec.Left + NuSpec.Width / 2;
			double cy = NuSpec.Top + NuSpec.Height / 2;
		    double containerRadius = Math.Min(NuSpec.Width / 2, NuSpec.Height / 2);

			double moveD = 0;
			if (IsModifiable.SeriesOptions != null && IsModifiable.SeriesOptions.PieOptions != null)
				moveD = IsModifiable.SeriesOptions.PieOptions.SliceDistance;

			// The series' own default options at index -1 override the chart's slice distance for
			// xlsx charts and for any pie.
			if (VisibilityMask.Options != null)
			{
				if (StatsPeriodSec.IsXlsxChart || !IsModifiable.IsDoughnut)
				{
					var opt = VisibilityMask.Options[-1];
					if (opt != null && opt.PieOptions != null)
						moveD = opt.PieOptions.SliceDistance;
				}
			}

			// Shrinks the radius so exploded slices still fit. For example, a container radius of
			// 120 with a distance of 20 gives 100.
			double rMoveD = containerRadius / (1 + moveD / 100);
			double rIn = rMoveD;

            // The inner (hole) radius of this band; it is 0 for a pie.
            double outRad = BirthDateRaw * rMoveD / 100d;
			
			
			for (int i = 0; i < VisibilityMask.DataValues.Length; i++)
			{
				using (TUIPen p = ValidateSecret(IsModifiable, IsModifiable.SeriesOptions, VisibilityMask.Options[-1], VisibilityMask.Options[i], i, true, VisibilityMask.DataValues.Length))
				{
				    double val = ParseHundreds(VisibilityMask, i);

				    // Each slice spans its share of the full circle; start advances to stop after
				    // drawing.
				    double stop = start + val / totalValue * 2 * Math.PI;
					double tX, tY;

                    // Only the band flagged by EndpointFilter applies per-slice explosion; inner
                    // doughnut rings get no offset.
                    ChartSeriesOptions opt = EndpointFilter ? ResetBuffer(IsModifiable.SeriesOptions, VisibilityMask.Options, i) : null;
                    ParseFormData(cx, cy, opt, (start + stop)/2, rMoveD * ILOffset / 100, out tX, out tY);

					if (BreakBefore != null)
					{
						DockGroupType d = BreakBefore[i];
						bool autoT = d != null;
						if (!autoT) d = BreakBefore[-1];
						if (d != null && !d.StateInEquals.LabelOptions.Deleted)
						{
							bool autoPLot; ChartLineOptions line;
							CreateArgNames(BreakBefore, d, out autoPLot, out line);
							
							if (autoT)
							{
								RemoveAllLinks(d, tX, tY, rMoveD * ILOffset / 100, outRad, start, stop, DefaultCreator.MasterColumn, DefaultCreator.Facility, DLeftToRight, NuSpec);
								d.SkillModeAuth = val / totalValue;
								d.OldBinary = autoPLot;
								d.InlineKeyword = line;
							}
							else
							{
								DockGroupType d1 = new DockGroupType(TUIRectangle.Empty, d.StateInEquals, 0, autoPLot, line);
								RemoveAllLinks(d1, tX, tY, rMoveD * ILOffset / 100, outRad, start, stop, DefaultCreator.MasterColumn, DefaultCreator.Facility, DLeftToRight, NuSpec);
								BreakBefore.WriteIntFixed(i, d1);
								d1.SkillModeAuth = val / totalValue;
							}
						}
					}

					using (TUIBrush b = IsEnumerable(DefaultCreator.Syncpoint, EmptyStream, NuSpec, IsModifiable, IsModifiable.SeriesOptions, VisibilityMask.Options[-1], VisibilityMask.Options[i], i, CurrentHi,
                        VisibilityMask.DataValues.Length))
					{
						DefaultCreator.CreateModel(null, null, p, b, WriteVersion(tX, tY, rMoveD * ILOffset / 100, rIn * ILOffset / 100, outRad, outRad, start, stop), true);
						start = stop;
					}
				}
			}
		}

		/// <summary>
		/// True for the label positions treated as automatic or free placement.
		/// </summary>
		private static bool CloseFigure(TDataLabelPosition InitialType)
		{
			return InitialType == TDataLabelPosition.Any || InitialType == TDataLabelPosition.AutoPie || InitialType == TDataLabelPosition.Automatic;
		}
		#endregion

        /// <summary>
        /// Rotates ModuleType about ContinueLabel by the angle whose sine is ExpirationDate and
        /// cosine is IsInternal, with Y flipped to screen coordinates. For example, a point r above
        /// the centre, rotated with sin 1 and cos 0, lands r to the left.
        /// </summary>
        public static TPointF TestToBson(TPointF ContinueLabel, double ExpirationDate, double IsInternal, TPointF ModuleType)
        {
            return new TPointF(ContinueLabel.X + (ModuleType.X - ContinueLabel.X) * IsInternal - (ContinueLabel.Y - ModuleType.Y) * ExpirationDate,
                ContinueLabel.Y - ((ModuleType.X - ContinueLabel.X) * ExpirationDate + (ContinueLabel.Y - ModuleType.Y) * IsInternal));
        }

		#region Radar charts
		/// <summary>
		/// Lays out one radar series on a square centred in NextMarker. It places points and
		/// labels, then either draws a filled area (InstanceType) or lines and markers; for filled
		/// series the points are also returned through IsZeroInteger.
		/// </summary>
		private void ColumnBlob(ExcelChart TestAnswers, ChartSeries Explain, DynamicLoader RunCommandFunc, TUIRectangle NextMarker, TChartOptions DoToken, TChartRadarStyle SubProp,
            NLogger RequestBody, NLogger IsAbsoluteUrl, bool InstanceType, int ItemIdPrompt, ref TPointF[] IsZeroInteger, FloorFunction Counter4,
			TwitterConfig TypeAttr)
		{
			if (Explain == null || Explain.DataValues == null) return;

			var cen = new TPointF((NextMarker.Left + NextMarker.Right) / 2, (NextMarker.Top + NextMarker.Bottom) / 2);
			double d = Math.Min(NextMarker.Width, NextMarker.Height);
			TUIRectangle nr = new TUIRectangle(cen.X - d / 2, cen.Y - d / 2, d, d); //normalized rectangle.
			double height = nr.Height;

			bool[] notPlotted = null;
            var pos = new TPointF[ItemIdPrompt + 1]; //+1 so we can add one extra point to close the line in line areas
			var valIndex = new int[pos.Length];
			for (int i = 0; i < valIndex.Length; i++) valIndex[i] = -1;

			int cur = 0;
			double minY = nr.Bottom, maxY = nr.Top;
		
			bool differentColors = false;


			for (int i = 0; i < ItemIdPrompt; i++)
			{
				double loopItemId = ItemIdPrompt > 0 ? ItemIdPrompt : 1;
				// Category i sits at -(i/n) of a full turn, measured from the top;
				// RequestBody.Finders reverses the direction.
				double ang = - ((double)i / loopItemId)  * 2 * Math.PI;
				if (RequestBody.Finders) ang = -ang;
				double cosA = Math.Cos(ang);
				double sinA = Math.Sin(ang);

				int cur1 = cur;
				double ratioSize = 0;
				double val = 0;


				// Past the last data value: a filled series just stops, while a line series flags
				// slot i as a gap and stops.
				if (i >= Explain.DataValues.Length)
				{
					if (InstanceType) break;
					if (notPlotted == null) notPlotted = new bool[pos.Length];
					notPlotted[i] = true;
					break; //break since all other values after this one will be not plotted.
				}

				// #N/A takes no slot on line radars; filled radars fall through and treat it like
				// an empty cell.
				if (!InstanceType && SetRawPosition(Explain.DataValues[i])) continue;

				if (Explain.DataValues[i] == null || SetRawPosition(Explain.DataValues[i]))
				{
					switch (TestAnswers.PlotEmptyCells)
					{
						case TPlotEmptyCells.Interpolated:
							continue;
						case TPlotEmptyCells.NotPlotted:
							if (InstanceType)
							{
								// Filled radars draw an unplotted empty cell at the axis minimum,
								// which keeps the area closed.
								ratioSize = IsAbsoluteUrl.Descendents;
								break;
							}
							
							if (notPlotted == null) notPlotted = new bool[pos.Length];
							notPlotted[cur1] = true;

							cur++;
							continue;
					}
				}

				if (Explain.DataValues[i] is double)
				{
					val = Convert.ToDouble(Explain.DataValues[i], CultureInfo.CurrentCulture);
					ratioSize = IsAbsoluteUrl.SetDropDups(val);

					if (double.IsNaN(ratioSize) || double.IsInfinity(ratioSize))
					{
						if (notPlotted == null) notPlotted = new bool[pos.Length];
						notPlotted[cur1] = true;
						cur++;
						continue;
					}
				}

				// Distance from the top of the square along the vertical radius: the maximum value
				// lands on the edge and the minimum at the centre. For example, a range of 0..10,
				// height 200 and value 5 give 50, which is radius 50.
				double rPos = (IsAbsoluteUrl.MapBsonArrayTo - ratioSize) * height / (IsAbsoluteUrl.MapBsonArrayTo - IsAbsoluteUrl.Descendents) / 2;
				// With IsAbsoluteUrl.Finders set, the scale runs the other way, so the minimum
				// lands on the edge.
				if (IsAbsoluteUrl.Finders) rPos = (-IsAbsoluteUrl.Descendents + ratioSize) * height / (IsAbsoluteUrl.MapBsonArrayTo - IsAbsoluteUrl.Descendents) / 2;
				TPointF unrotated = new TPointF(cen.X, nr.Top + rPos);
				pos[cur1] = TestToBson(cen, sinA, cosA, unrotated);

				valIndex[cur1] = i;

				if (Counter4 != null)
				{
					DockGroupType d1 = Counter4[i];
					bool autoT = d1 != null;
					if (!autoT) d1 = Counter4[-1];
					if (d1 != null && !d1.StateInEquals.LabelOptions.Deleted)
					{
						bool autoPLot; ChartLineOptions line;
						CreateArgNames(Counter4, d1, out autoPLot, out line);

						if (autoT)
						{
							// Radar labels also take the direction cosines; their FIsParam and
							// MsilMetaData are cleared afterwards.
							HeaderExpose(d1, pos[cur1], RunCommandFunc.MasterColumn, RunCommandFunc.Facility, nr, cosA, sinA, RunnerRaw);
							d1.FIsParam = null;
							d1.MsilMetaData = null;
							d1.OldBinary = autoPLot;
							d1.InlineKeyword = line;
							d1.IdCounter = pos[cur1];
						}
						else
						{
							DockGroupType d0 = new DockGroupType(TUIRectangle.Empty, d1.StateInEquals, 0, autoPLot, line);
							HeaderExpose(d0, pos[cur1], RunCommandFunc.MasterColumn, RunCommandFunc.Facility, nr, cosA, sinA, RunnerRaw);
							Counter4.WriteIntFixed(i, d0);
							d0.FIsParam = null;
							d0.MsilMetaData = null;
							d0.IdCounter = pos[cur1];
						}
					}
				}

				// Vertical extent of the plotted points; the area brush uses it as its rectangle.
				if (pos[cur1].Y < minY) minY = pos[cur1].Y;
				if (pos[cur1].Y > maxY) maxY = pos[cur1].Y;

				cur++;
				if (TestGetOptions(DoToken.ChangeColorsOnEachSeries, Explain.Options[i])) differentColors = true;
			}
			// nullsN is 1 when a closing copy of the first point is appended, and 0 when the first
			// slot is a gap, since the outline then cannot be closed.
			int nullsN = notPlotted != null && notPlotted.Length > 0 && notPlotted[0] ? 0 : 1;

			// Line radars trim unused slots. Filled radars keep the full length and repeat the
			// last point, so the area polygon has no stray zero points.
			if (cur + nullsN < pos.Length)
			{
				if (!InstanceType)
				{
					TPointF[] tmp = new TPointF[cur + nullsN];
					Array.Copy(pos, 0, tmp, 0, tmp.Length);
					pos = tmp;
				}
				else
				{
					for (int i = cur; i < ItemIdPrompt; i++)
					{
						int last = cur > 0 ? cur - 1 : 0;
						pos[i] = pos[last];
					}
				}
			}

			Native32 tempVar = Isflat32.FindCombiner(DoToken, -1, Explain);
			using (TUIPen p = ValidateSecret(DoToken, DoToken.SeriesOptions, tempVar.CaptionText, tempVar.ClassProps, tempVar.ModifierNone, InstanceType, tempVar.ProgramStart))
			{
				if (nullsN > 0)
				{
					// Closes the outline by repeating the first point in the last slot.
					pos[pos.Length - 1].X = pos[0].X;
					pos[pos.Length - 1].Y = pos[0].Y;
				}

				if (InstanceType)
				{
					IsZeroInteger = pos;
				    TUIRectangle normRect = nr;
				    // The brush covers only the band the points actually span, falling back to the
				    // whole square when it is flat.
				    if (minY < maxY) normRect = new TUIRectangle(nr.Left, minY, nr.Width, maxY - minY);

                    using (TUIBrush b = IsEnumerable(RunCommandFunc.Syncpoint, EmptyStream, normRect, DoToken, DoToken.SeriesOptions, tempVar.CaptionText, tempVar.ClassProps, tempVar.ModifierNone, CurrentHi, tempVar.ProgramStart))
					{
						SetOwnerThread(RunCommandFunc, null, null, p, b, pos, notPlotted);
					}
				}
				else
				{
					GoToTab(Explain, RunCommandFunc, DoToken, null, null, InstanceType, p, pos, notPlotted, differentColors, null, true);
					
					// Markers are passed on only for the marker radar style, with index bounds 0
					// and pos.Length-1-nullsN, which stop before the closing copy.
					if (SubProp == TChartRadarStyle.Marker && pos.Length > 1) TypeAttr.FullUrl(new SubSubSource(Explain, null, RequiresClaims(pos, 0, pos.Length - 1 - nullsN), DoToken, null, null));
				}
			}	
		}
		#endregion
    }
    #endregion
}
