/*
 * Renders pie and doughnut series and radar series for charts. Start2 picks the ring radii for
 * each series and hands off to GetParamProps. GetParamProps splits a full turn in proportion to
 * absolute values, offsets exploded slices through ParseArgs, builds each slice outline with
 * GetNeutralKey and places data labels through ReadStringAt and its helpers. EndAbortCopy scales
 * each radar value against the value axis (RpcTypes) and rotates it onto its spoke with Test3x2,
 * then draws either a filled polygon or a line with markers. Labels with no per-point entry are
 * created from the series default and stored back into the label collection.
 */
using System;
using System.Linq;
using FlexCel.Core;
using System.Globalization;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal partial class RatioOps: ParentType
	{
        #region Polar
		/// <summary>
		/// Builds the outline of one slice as a point list with doubled corner points.
		/// Groups/NeedTime are the center, Participant/InitLocals the outer radii,
		/// AnotherId/IntroSent the inner radii, and HasFile/StateUrl the start and end angles in
		/// radians.
		/// </summary>
		internal static TPointF[] GetNeutralKey(double Groups, double NeedTime, double Participant, double InitLocals, double AnotherId, double IntroSent, double HasFile, double StateUrl)
		{
			TPointF[] Chunk = RenderStatus.TriggersPaused(Groups, NeedTime, Participant, InitLocals, 0, HasFile, StateUrl);
			
			// Zero inner radii give a wedge. With a 4-point arc A0..A3 and center C, the result is
			// C, C, A0, A0, A1, A2, A3, A3, C, C: the center and both arc ends are doubled.
			if (AnotherId == 0 && IntroSent == 0)
			{
				TPointF[] res = new TPointF[Chunk.Length + 6];

				Array.Copy(Chunk, 0, res, 3, Chunk.Length);
		
				res[0] = new TPointF(Groups, NeedTime);
				res[1] = res[0];
				res[2] = res[3];

				int n = res.Length - 3;
				res[n] = res[n - 1];
				res[n+1] = res[0];
				res[n+2] = res[0];

				return res;
			}
			
			// Ring case: the inner arc is written backwards at the end of the array, so the
			// outline runs out along the outer arc and back along the inner one.
			TPointF[] Chunk2 = RenderStatus.TriggersPaused(Groups, NeedTime, AnotherId, IntroSent, 0, HasFile, StateUrl);

			TPointF[] res2 = new TPointF[Chunk.Length + Chunk2.Length + 5];

			Array.Copy(Chunk, 0, res2, 3, Chunk.Length);
			for (int i = 0; i < Chunk2.Length; i++)
				res2[res2.Length - 1 - i] = Chunk2[i];

			// With 4-point arcs O and I, the 13 points are I0, I0, O0, O0, O1, O2, O3, O3, I3, I3,
			// I2, I1, I0, which ends where it started.
			res2[0] = Chunk2[0];
			res2[1] = res2[0];
			res2[2] = res2[3];

			int cend = 3 + Chunk.Length;
			res2[cend] = res2[cend - 1];
			// cend + 2 is the first reversed inner slot, so this doubles the end point of the
			// inner arc.
			res2[cend + 1] = res2[cend + 2];
			return res2;
		}

        /// <summary>
        /// Gives the size of point OldProxy: its absolute value when the cell holds a double,
        /// otherwise 0, so text, empty or error cells take no angle.
        /// </summary>
        private static double FalseReturnsF(ChartSeries Hierarchical, int OldProxy)
		{
            double val = 0;

            if (Hierarchical.DataValues[OldProxy] is double)
            {
                val = Convert.ToDouble(Hierarchical.DataValues[OldProxy], System.Globalization.CultureInfo.CurrentCulture);

                if (val < 0) val = -val;
            }

            return val;
		}

        /// <summary>
        /// Draws series HasError out of QueryTimeout series. Callers must visit the series in order
        /// and pass the same VerifyText variable each time, because it carries the inner radius
        /// percent of the next ring.
        /// </summary>
        private void Start2(ChartSeries BlobStorage, int HasError, int QueryTimeout, ExcelChart DataUri, ListItem InsertionTime, UnknownType ServicePath, TUIRectangle StatusLine, TPieChartOptions IsUnknownBang, ref double VerifyText, EndArgSym BindableWidth)
        {
            var box = BlobStorage;
            if (box == null || box.DataValues == null) return;
            if (IsUnknownBang.IsDoughnut)
            {
                double tRadius = IsUnknownBang.DoughnutRadius;
                if (HasError == 0) VerifyText = tRadius;
                // Ring k ends at hole + (k+1)/n of the remaining width, so a hole of 50 with 2
                // series gives rings 50-75 and 75-100. The first ring starts at the hole because
                // VerifyText was reset just above.
                double tOuter = tRadius + (HasError + 1) / (double)QueryTimeout * (100 - tRadius);
                // Only the outermost ring is allowed to explode.
                GetParamProps(box, DataUri, InsertionTime, StatusLine, IsUnknownBang, VerifyText, tOuter, (HasError == QueryTimeout - 1), BindableWidth);
                VerifyText = tOuter;
            }
            else
            {
                // A plain pie draws only the first series, across the full radius.
                if (HasError > 0) return;
                GetParamProps(box, DataUri, InsertionTime, StatusLine, IsUnknownBang, 0, 100, true, BindableWidth);
            }
        }

        /// <summary>
        /// Moves the slice center (FilterString, WindowSettings) outward along angle TravelTime by
        /// SliceDistance percent of radius COMPLETED. A slice distance of 20 with radius 100 moves
        /// it 20 units. Without pie options the center is returned unchanged.
        /// </summary>
        private static void ParseArgs(double FilterString, double WindowSettings, ChartSeriesOptions AsBytes, double TravelTime, double COMPLETED, out double BoolProperty, out double IsZero)
        {
            BoolProperty = FilterString;
            IsZero = WindowSettings;
            if (AsBytes == null || AsBytes.PieOptions == null) return;

            var offset = AsBytes.PieOptions.SliceDistance * COMPLETED / 100.0;
            BoolProperty += offset * Math.Cos(TravelTime);
            IsZero += offset * Math.Sin(TravelTime);
        }

        /// <summary>
        /// Places the data label of one slice. BusinessPhones/AllLanguages is the slice center
        /// (possibly exploded), Questions the outer radius, Serializers the inner radius, and
        /// OnceProperties/IsUserDefined the start and end angles. StreamId always gets the point on
        /// the outer arc at the mid angle.
        /// </summary>
        private static void ReadStringAt(TaggerUtil PROMPT, double BusinessPhones, double AllLanguages, double Questions, double Serializers, double OnceProperties, double IsUserDefined, TUIRectangle Param2, TUIRectangle NewImageWidth, bool TypeParsers, TUIRectangle AuthType)
        {
            var midAngle = (OnceProperties + IsUserDefined) / 2.0;
            PROMPT.StreamId = new TPointF(BusinessPhones + Questions * (Math.Cos(midAngle)), AllLanguages + Questions * Math.Sin(midAngle));

            // A nonzero inner radius (doughnut) forces a centered label whatever the label options
            // say.
            var lp = Serializers != 0 ? TDataLabelPosition.Center : PROMPT.Upgrading.LabelOptions.Position;
            if (lp == TDataLabelPosition.Any)
            {
                // A stored offset that is not in the 0-to-4000 form moves the label. Y scales the
                // radius by 1 + Y/500 and X turns it by X degrees, so Y = 100 and X = 10 give 1.2
                // times the radius, 10 degrees further on. A negative radius leaves the label
                // unplaced.
                if (PROMPT.Upgrading.PositionZeroBased == null && !PROMPT.Upgrading.PositionXls.PointIs0to4000)
                {
                    TPoint points = PROMPT.Upgrading.PositionXls.Point;
                    var labelRadius = Questions * (1 + points.Y / 500.0);
                    if (labelRadius < 0) return;
                    var labelAngle = midAngle + points.X * Math.PI / 180.0;

                    DrawSeparators(PROMPT, BusinessPhones, AllLanguages, labelRadius, labelAngle);
                    return;
                }

                // Without that offset, the label goes outside the arc. TestMethod is then replaced
                // by what NoopConsumer.GetCairoColor returns for the rectangle that CreateSeats
                // derives from it.
                DrawSeparators(PROMPT, BusinessPhones, AllLanguages, Questions, midAngle);
                PROMPT.TestMethod = NoopConsumer.GetCairoColor(Param2, NewImageWidth, AuthType, CreateSeats(PROMPT.TestMethod.Deserializer), PROMPT.Upgrading, 1, 1, false);
                return;
            }

            switch (lp)
            {
                case TDataLabelPosition.Center:
                    PerformEnter(PROMPT, BusinessPhones, AllLanguages, Questions, Serializers, midAngle);
                    break;
                case TDataLabelPosition.Inside:
                    GetErrorNumber(PROMPT, BusinessPhones, AllLanguages, Questions, midAngle);
                    break;
                // Automatic positions start inside the slice. They also record, in a DockBar, the
                // outside anchor and alignments from TypeForward1 as an alternative placement.
                case TDataLabelPosition.Automatic:
                case TDataLabelPosition.AutoPie:
                    GetErrorNumber(PROMPT, BusinessPhones, AllLanguages, Questions, midAngle);
                    PROMPT.NewThreadState = new DockBar(BusinessPhones, AllLanguages, Questions, OnceProperties, IsUserDefined);
                    TypeForward1(BusinessPhones, AllLanguages, Questions, midAngle, out PROMPT.NewThreadState.IsLocked, out PROMPT.NewThreadState.Restrictions, out PROMPT.NewThreadState.Intrinsic, out PROMPT.NewThreadState.NoInlining, out PROMPT.NewThreadState.SecParent);
                    break;
                default:
                    DrawSeparators(PROMPT, BusinessPhones, AllLanguages, Questions, midAngle);
                    break;
            }
        }

		/// <summary>
		/// Places a label outside the arc by writing TypeForward1's anchor, alignments and offsets
		/// straight into the label's fields.
		/// </summary>
		private  static void DrawSeparators(TaggerUtil QualifiedName, double Histogram, double RequestCount, double AllowDropOrder, double ServiceClient)
		{
            TypeForward1(Histogram, RequestCount, AllowDropOrder, ServiceClient, out QualifiedName.TestMethod.Deserializer, out QualifiedName.AllKeys, out QualifiedName.Literal, out QualifiedName.LocalMachine, out QualifiedName.CharsRest);
		}
		
        /// <summary>
        /// Computes a label anchor at distance AuthorAge * MaxOrbital from the center along angle
        /// Producers, plus an alignment for each axis. Within 45 degrees of horizontal, the
        /// horizontal alignment follows the side of the circle and CachedChunks stays 0. Nearer
        /// vertical, the alignment is fixed and CachedChunks = (1 - cos/sin45)/2 slides from 0 to
        /// 1: cos = 0 gives 0.5 and cos = sin45 gives 0. Template does the same for the vertical
        /// axis using sin.
        /// </summary>
        private static void TypeForward1(double PrimaryKeySql, double TheBool1, double AuthorAge, double Producers, out TUIRectangle ValidatorType, out LeafOneMethod IsWindows, out MongoQueryable EndLine, out double CachedChunks, out double Template)
		{
			CachedChunks = 0;
			Template = 0;
			var dist = AuthorAge * MaxOrbital;
			
			var sinA = Math.Sin(Producers);
			var cosA = Math.Cos(Producers);
			var limit = Math.Sin(Math.PI / 4);

			ValidatorType = new TUIRectangle(PrimaryKeySql + dist * cosA, TheBool1 + dist * sinA, 0, 0);

            if (Math.Abs(sinA) < limit)
            {
                if (cosA > 0) IsWindows = LeafOneMethod.OriginalAsset;
                else IsWindows = LeafOneMethod.NegativeOne;
            }
            else
            {
                IsWindows = LeafOneMethod.OriginalAsset;
                CachedChunks = (1.0 - cosA / limit) / 2.0;
            }

            if (Math.Abs(cosA) < limit)
            {
                if (sinA > 0) EndLine = MongoQueryable.BaseTypes;
                else EndLine = MongoQueryable.MonitoringBus;
            }
            else
            {
                EndLine = MongoQueryable.BaseTypes;
                Template = (1.0 - sinA / limit) / 2.0;
            }
        }

        /// <summary>
        /// Centered label: placed at the mean of inner radius HardwareId and outer radius
        /// ShowMinButton, so 40 and 100 put it at 70, with fixed alignments.
        /// </summary>
        private static void PerformEnter(TaggerUtil Acknowledged, double CompiledType, double Traits, double ShowMinButton, double HardwareId, double MaxHistory)
		{
			var midRadius = (HardwareId + ShowMinButton) / 2.0;
			Acknowledged.TestMethod = new RedirectType(new TUIRectangle(CompiledType + midRadius * Math.Cos(MaxHistory), Traits + midRadius * Math.Sin(MaxHistory), 0, 0));
			Acknowledged.AllKeys = LeafOneMethod.Epochs;
			Acknowledged.Literal = MongoQueryable.ForwardTimeout;
        }

        /// <summary>
        /// Inside label: placed at four fifths of the outer radius (100 gives 80), with the same
        /// fixed alignments as a centered label.
        /// </summary>
        private static void GetErrorNumber(TaggerUtil Backend, double LoggingRules, double SecretColumn, double IsFinal, double Int16Property)
        {
            var labelRadius = IsFinal * 4.0 / 5.0;
            Backend.TestMethod = new RedirectType(new TUIRectangle(LoggingRules + labelRadius * Math.Cos(Int16Property), SecretColumn + labelRadius * Math.Sin(Int16Property), 0, 0));
            Backend.AllKeys = LeafOneMethod.Epochs;
            Backend.Literal = MongoQueryable.ForwardTimeout;
        }
		
        /// <summary>
        /// Draws every slice of one series. ToolWindow and ShowExpander are the inner and outer
        /// radius as percentages of the pie radius. OrderBy allows exploded slices, and
        /// EraseSelection, when given, receives the label placements.
        /// </summary>
        private void GetParamProps(ChartSeries LogOnToolTip, ExcelChart LabelToken, ListItem RetryToolTip, TUIRectangle RichStatus, TPieChartOptions CopiedFiles, double ToolWindow, double ShowExpander, bool OrderBy, EndArgSym EraseSelection)
        {
            if (LogOnToolTip == null || LogOnToolTip.DataValues == null || LogOnToolTip.DataValues.Length == 0) return;

            double sum = 0;
            for (int i = 0; i < LogOnToolTip.DataValues.Length; i++)
            {
                var val = FalseReturnsF(LogOnToolTip, i);

                sum += val;
            }
            // If all values are zero or non-numeric, the sweep below would divide by zero, so
            // nothing is drawn.
            if (sum == 0) return;

            // FirstSliceAngle is in degrees. 90 is subtracted before converting, so a first slice
            // angle of 0 starts at -pi/2 radians.
            double angle = (CopiedFiles.FirstSliceAngle - 90) * Math.PI / 180;
            double CenterX = RichStatus.Left + RichStatus.Width / 2;
            double CenterY = RichStatus.Top + RichStatus.Height / 2;
            double r = Math.Min(RichStatus.Width / 2, RichStatus.Height / 2);
            double sliceDistance = 0;
            // The series-wide options (index -1) override the chart-level slice distance for xlsx
            // charts and for plain pies.
            if (CopiedFiles.SeriesOptions != null && CopiedFiles.SeriesOptions.PieOptions != null)
                sliceDistance = CopiedFiles.SeriesOptions.PieOptions.SliceDistance;
            if (LogOnToolTip.Options != null)
            {
                bool Doughnut = CopiedFiles.IsDoughnut;
                if (LabelToken.IsXlsxChart || !Doughnut)
                {
                    ChartSeriesOptions allOptions = LogOnToolTip.Options[-1];
                    if (allOptions != null && allOptions.PieOptions != null)
                         sliceDistance = allOptions.PieOptions.SliceDistance;
                }
            }
            // Shrinks the radius so exploded slices stay inside the rectangle: radius 120 with
            // slice distance 20 becomes 100.
            r = r / (1.0 + sliceDistance / 100.0);
            double iRadius = r;
            var innerRadius = ToolWindow * r / 100.0;
            for (int i = 0; i < LogOnToolTip.DataValues.Length; i++)
            {
                using (TUIPen slicePen = ClusterRecover(CopiedFiles, CopiedFiles.SeriesOptions, LogOnToolTip.Options[-1], LogOnToolTip.Options[i], i, true, LogOnToolTip.DataValues.Length))
                {
                    var val2 = FalseReturnsF(LogOnToolTip, i);
                    // Each slice sweeps its share of a full turn: a value of 1 out of a total of 4
                    // gives pi/2.
                    double angle2 = angle + val2 / sum * 2 * Math.PI;
                    // Explode options come from IsVoid only when explosion is allowed. Null keeps
                    // the slice at the center.
                    ChartSeriesOptions explodeOptions = OrderBy ? IsVoid(CopiedFiles.SeriesOptions, LogOnToolTip.Options, i) : null;
                    double owout, owin;
                    ParseArgs(CenterX, CenterY, explodeOptions, (angle + angle2) / 2.0, iRadius * ShowExpander / 100.0, out owout, out owin);

                    if (EraseSelection != null)
                    {
                        var pt = EraseSelection[i];
                        bool ptDefined = pt != null;
                        // A point with no label of its own falls back to the series default at
                        // index -1.
                        if (!ptDefined) pt = EraseSelection[-1];
                        if (pt != null && !pt.Upgrading.LabelOptions.Deleted)
                        {
                            bool showLeader;
                            ChartLineOptions leaderOptions;
                            CreateVim(EraseSelection, pt, out showLeader, out leaderOptions);

                            if (ptDefined) 
                            {
                                // AllModifiers stores the slice's fraction of the total, from 0 to
                                // 1.
                                ReadStringAt(pt, owout, owin, iRadius * ShowExpander / 100.0,  innerRadius, angle, angle2, RetryToolTip.ContextMock2, RetryToolTip.RetryPolicies, SameBundle, RichStatus);
                                pt.AllModifiers = val2/sum;
                                pt.EnclosingClass = showLeader;
                                pt.GenderLabel = leaderOptions;
                            }
                            else
                            {
                                // For a default label, a new per-point label is built, placed and
                                // stored at index i, so later reads find it as defined.
                                var p2 = new TaggerUtil(TUIRectangle.Empty, pt.Upgrading, 0, showLeader, leaderOptions);
                                ReadStringAt(p2, owout, owin, iRadius * ShowExpander / 100.0,  innerRadius, angle, angle2, RetryToolTip.ContextMock2, RetryToolTip.RetryPolicies, SameBundle, RichStatus);
                                EraseSelection.ImportField(i, p2);
                                p2.AllModifiers = val2 / sum;
                            }
                        }
                    }

                    using (TUIBrush sliceBrush = IsReferencedBy(RetryToolTip.AfterTaskAdded, SeqNoComparer, RichStatus, CopiedFiles, CopiedFiles.SeriesOptions, LogOnToolTip.Options[-1], LogOnToolTip.Options[i], i, ModulusRole, LogOnToolTip.DataValues.Length))
                    {
                        // The pen and brush are disposed after each slice. The angle then advances
                        // so the next slice starts where this one ended.
                        RetryToolTip.CtorNullStore(null, null, slicePen, sliceBrush, GetNeutralKey(owout, owin, iRadius * ShowExpander / 100.0, iRadius * ShowExpander / 100.0, innerRadius, innerRadius, angle, angle2), true);
                    }

                    angle = angle2;
                }
            }
        }

		/// <summary>
		/// True for the Any, AutoPie and Automatic positions.
		/// </summary>
		private static bool Compare(TDataLabelPosition DefaultLocator)
		{
			return DefaultLocator == TDataLabelPosition.Any || DefaultLocator == TDataLabelPosition.AutoPie || DefaultLocator == TDataLabelPosition.Automatic;
		}

		#endregion

		#region RadarTransform
		private static readonly double SubStructInfo = 0.0005;

        /// <summary>
        /// Rotates PrefSize around FormattingMode by the angle whose sine is AccelGroup and whose
        /// cosine is TestString. Y is flipped to an upward axis, rotated and flipped back. On a
        /// y-down surface, a point 10 above the center with sine 1 and cosine 0 ends up 10 to its
        /// left.
        /// </summary>
        public static TPointF Test3x2(TPointF FormattingMode, double AccelGroup, double TestString, TPointF PrefSize)
		{
			return new TPointF(
						FormattingMode.X + (PrefSize.X - FormattingMode.X) * TestString - (FormattingMode.Y - PrefSize.Y) * AccelGroup,
						FormattingMode.Y - ((PrefSize.X - FormattingMode.X) * AccelGroup + (FormattingMode.Y - PrefSize.Y) * TestString)
				);
		}
		#endregion

        /// <summary>
        /// Draws one radar series over Dispatcher categories inside the square centered in
        /// NotAvailable. Subdomain is the value axis and Screen the category axis. ShowEventIndex
        /// selects the filled path, which also returns the points in ExpectedType. Thumbnail
        /// receives label placements and Channels receives markers.
        /// </summary>
        private void EndAbortCopy(ExcelChart CallMethod, ChartSeries SeatName, ListItem EmailAddress, TUIRectangle NotAvailable, TChartOptions ResizePalette, TChartRadarStyle Typeface, RpcTypes Screen, RpcTypes Subdomain, bool ShowEventIndex, int Dispatcher, ref TPointF[] ExpectedType, EndArgSym Thumbnail, WeirdType Channels)
		{
			var series = SeatName;
			
			if (series == null || series.DataValues == null) return;
			
			TPointF Middle = new TPointF((NotAvailable.Left + NotAvailable.Right) / 2, (NotAvailable.Top + NotAvailable.Bottom) / 2);
			double R = Math.Min(NotAvailable.Width, NotAvailable.Height);
			TUIRectangle AuthData = new TUIRectangle(Middle.X - R / 2, Middle.Y - R / 2, R,R);
			double Range = AuthData.Height;			
			bool[] emptyPoints = null;
			
			// One slot more than the number of categories, so the outline can be closed by
			// repeating the first point.
			TPointF[] tmpPoints = new TPointF[Dispatcher + 1];
			
			int[] indexMap = new int[tmpPoints.Length];
			for (int i = 0; i < indexMap.Length; i++)
				indexMap[i] = -1;
			
			int j = 0;

			double yMin = AuthData.Top;
			double yMax = AuthData.Bottom;
			bool hasExplode = false;

			for (int i = 0; i < Dispatcher; i++)
			{
				double Xdiv = Dispatcher > 0 ? Dispatcher : 1;
				// Categories are spaced evenly around the circle: 4 categories give 0, -90, -180
				// and -270 degrees. The category axis's Occupancy flag flips the sign.
				double Angle = -(i / Xdiv) * 2.0 * Math.PI;
				
				if (Screen.Occupancy)
					Angle = -Angle;
				
				double x = Math.Cos(Angle);
				double y = Math.Sin(Angle);

				// realIndex counts only the slots actually used. Skipped categories leave no slot,
				// while gaps keep one.
				int realIndex = j;
				double v = 0;
				double d = 0;
				// Categories past the end of the data stop the loop. In line style, the first such
				// index is marked as a gap.
				if (i >= series.DataValues.Length)
				{
					if (!ShowEventIndex)
					{
						if (emptyPoints == null)
							emptyPoints = new bool[tmpPoints.Length];
						emptyPoints[i] = true;
					}
					break;
				}

				if (!ShowEventIndex && StepIn(series.DataValues[i])) continue;
				
				// Empty values: Interpolated skips the category so the line joins its neighbours.
				// NotPlotted leaves a gap in line style, or pulls the point to the axis minimum in
				// filled style. Any other setting leaves v at 0.
				if (series.DataValues[i] == null || StepIn(series.DataValues[i]))
				{
					switch (CallMethod.PlotEmptyCells)
					{
						case TPlotEmptyCells.Interpolated:
							continue;
						case TPlotEmptyCells.NotPlotted:
							if (!ShowEventIndex)
							{
								if (emptyPoints == null)
									emptyPoints = new bool[tmpPoints.Length];

								emptyPoints[realIndex] = true;
								j++;
								continue;
							}
							else
							{
								v = Subdomain.ConditionType;
							}
							break;
					}						
				}
				else if (series.DataValues[i] is double)
				{
					// Numbers go through the axis transform, so on a log axis 0 or a negative
					// value becomes infinity or NaN, and that point becomes a gap. Values that are
					// neither null nor double keep v = 0.
					d = Convert.ToDouble(series.DataValues[i], CultureInfo.CurrentCulture);
					v = Subdomain.GetViewFolder(d);
					if (double.IsNaN(v) || double.IsInfinity(v))
					{
						if (emptyPoints == null)
							emptyPoints = new bool[tmpPoints.Length];

						emptyPoints[realIndex] = true;
						j++;
						continue;
					}
				}
 
				// h is the distance down from the top of the square: AllRules maps to the rim and
				// ConditionType to the center. With a 0-10 range and a 200 square, v = 5 gives h =
				// 50, halfway along the spoke. A reversed value axis measures from the other end.
				double h = (Subdomain.AllRules - v) * Range / (Subdomain.AllRules - Subdomain.ConditionType) / 2.0;
				if (Subdomain.Occupancy) 
					h = (-Subdomain.ConditionType + v) * Range / (Subdomain.AllRules - Subdomain.ConditionType) / 2.0;

				TPointF P = new TPointF(Middle.X, AuthData.Top + h);

				// The point is built on the upward spoke and then rotated to this category's
				// angle.
				tmpPoints[realIndex] = RatioOps.Test3x2(Middle, y, x, P);
				indexMap[realIndex] = i;

				if (Thumbnail != null)
				{
					// Label handling mirrors the pie code: fall back to the series default at -1,
					// and store a new per-point label when none exists.
					var tb = Thumbnail[i];
					bool tbdef = tb != null;
					if (!tbdef) tb = Thumbnail[-1];
					if (tb != null && !tb.Upgrading.LabelOptions.Deleted)
					{						
						bool showLeader;
						ChartLineOptions leaderOptions;
						CreateVim(Thumbnail, tb, out showLeader, out leaderOptions);
						if (tbdef) 
						{
							UnwrapPing(tb, tmpPoints[realIndex], EmailAddress.ContextMock2, EmailAddress.RetryPolicies, AuthData, x, y, NavPage3);
							tb.FakeDnsJson = null; 
							tb.Executing = null;
							tb.EnclosingClass = showLeader;
							tb.GenderLabel = leaderOptions;
							tb.StreamId = tmpPoints[realIndex];
						}
						else
						{
							var p2 = new TaggerUtil(TUIRectangle.Empty, tb.Upgrading, 0, showLeader, leaderOptions);
							UnwrapPing(p2, tmpPoints[realIndex], EmailAddress.ContextMock2, EmailAddress.RetryPolicies, AuthData, x, y, NavPage3);
							Thumbnail.ImportField(i, p2);
							p2.FakeDnsJson = null;
							p2.Executing = null;
							p2.StreamId = tmpPoints[realIndex];
						}
					}
				}

				// yMax tracks the smallest Y (the topmost point) and yMin the largest, so together
				// they bound the drawn points vertically.
				if (tmpPoints[realIndex].Y < yMax) yMax = tmpPoints[realIndex].Y;
				if (tmpPoints[realIndex].Y > yMin) yMin = tmpPoints[realIndex].Y;

				j++;
				if (IsSaneTest(ResizePalette.ChangeColorsOnEachSeries, series.Options[i])) 
					hasExplode = true;
			}

			// A closing point is added unless the first slot is a gap.
			int iAddRadarPoint = emptyPoints != null && emptyPoints.Length > 0 && emptyPoints[0] ? 0 : 1;
			if (j + iAddRadarPoint < tmpPoints.Length)
			{
				// Line style trims the unused slots. Filled style keeps the length and repeats the
				// last used point, so the polygon stays closed.
				if (!ShowEventIndex)
				{
					TPointF[] points2 = new TPointF[j + iAddRadarPoint];
					Array.Copy(tmpPoints, 0, points2, 0, points2.Length);
					tmpPoints = points2;						
				}
				else
				{
					int last = j > 0 ? j - 1 : 0;
					for (int i = j; i < Dispatcher; i++)
						tmpPoints[i] = tmpPoints[last];
				}
			}
			
			bool[] ignoredPoints = emptyPoints;
			var mySeries =  DbPathDescr.FindBy(ResizePalette, -1, series);
			using (TUIPen linePen = ClusterRecover(ResizePalette, ResizePalette.SeriesOptions, mySeries.GitCommitHash, mySeries.SEALED, mySeries.RequestCodec, ShowEventIndex, mySeries.ForKeywordRole))
			{
				if (iAddRadarPoint > 0)
				{
					// Closes the outline by copying the first point into the last slot.
					tmpPoints[tmpPoints.Length - 1].X = tmpPoints[0].X;
					tmpPoints[tmpPoints.Length - 1].Y = tmpPoints[0].Y;
				}

				if (ShowEventIndex)
				{
					ExpectedType = tmpPoints;
					TUIRectangle fillRect = AuthData;
					// The fill rectangle is narrowed to the vertical band that the points cover.
					if (yMax < yMin)
						fillRect = new TUIRectangle(AuthData.Left, yMax, AuthData.Width, yMin - yMax);
					using (TUIBrush fillBrush = IsReferencedBy(EmailAddress.AfterTaskAdded, SeqNoComparer, fillRect, ResizePalette, ResizePalette.SeriesOptions, mySeries.GitCommitHash, mySeries.SEALED, mySeries.RequestCodec, ModulusRole, mySeries.ForKeywordRole))
					{
						TestIdentifier(EmailAddress, null, null, linePen, fillBrush, tmpPoints, emptyPoints);
					}
                }
				else
				{
                    DemandAdmin(SeatName, EmailAddress, ResizePalette, null, null, ShowEventIndex, linePen, tmpPoints, emptyPoints, hasExplode, null, true);
					// Markers are added only in Marker style with more than one point. The bound
					// passed to HoldItem is reduced by iAddRadarPoint when the closing copy was
					// added.
					if (Typeface == TChartRadarStyle.Marker && tmpPoints.Length > 1)
						Channels.GetContent(new LinqToMongo(SeatName, null, HoldItem(tmpPoints, 0, tmpPoints.Length - 1 - iAddRadarPoint), ignoredPoints, ResizePalette, null, null));
				}
			}
		}
    }
}
