/*
 * Turns category-axis settings into axis-scaling state on an ActionJackson, then works out the
 * axis limits, tick units and label positions used when drawing a chart. ParseColor copies fixed
 * limits and units from a TCategoryAxis and clears the matching auto flags (CurrentNode,
 * EventType, BaseRuleSet, TxtPort). The scaling methods read those flags. SetNextNode and
 * GetStreamHead pick major units on a 1-2-5 scale that are wide enough for the labels,
 * TestOneInt64 sets up plain category axes, and FullLine sets up date axes. EvenMinuteDate splits
 * each category into bar widths, and TryGetType anchors a data label to its bar.
 */
using System;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Render
{
    #region Axis
    internal partial class PdbLine : OEM_ID
    {
		#region SetupAxisVars
		private void ParseColor(ChartSeries[] chartSeries, TChartOptions[] chartOptions, int axis, ActionJackson axisInfo, TCategoryAxis cAxis, bool primaryAxisInDocument)
		{
			axisInfo.NewBsonString = true;
			axisInfo.CurrentAwaiter = cAxis.Font;

			axisInfo.AllOperations = cAxis.NumberFormat;

			// OutlineField returns the series index for this axis, or a negative value when there
			// is none. Only the first entry of CategoriesFormats is used, and a null or empty
			// array leaves RemoveFirst unchanged.
			int serie = OutlineField(chartSeries, chartOptions, axis);
			if (serie >= 0 && chartSeries[serie].CategoriesFormats != null && chartSeries[serie].CategoriesFormats.Length > 0)
				axisInfo.RemoveFirst = chartSeries[serie].CategoriesFormats[0];

			axisInfo.Applied = cAxis.AxisLineOptions;
			axisInfo.Original = cAxis.TickOptions;
			axisInfo.BadXri = cAxis.RangeOptions;
			axisInfo.Duration = cAxis.Caption;
			if (cAxis.RangeOptions != null)
				axisInfo.InsertedText = cAxis.RangeOptions.ValueAxisAtMaxCategory;

			TCategoryAxisOptions opt = cAxis.AxisOptions;

			// For each Auto bit that is clear, the auto flag is set to false and the fixed value
			// is copied. When the bit is set, both the flag and the value are left as they were,
			// so later steps compute them.
			if ((opt & TCategoryAxisOptions.AutoMin) == 0)
			{
				axisInfo.CurrentNode = false;
				axisInfo.FpSave = cAxis.Min;
			}

			if ((opt & TCategoryAxisOptions.AutoMax) == 0)
			{
				axisInfo.EventType = false;
				axisInfo.NonScheduled = cAxis.Max;
			}

			if ((opt & TCategoryAxisOptions.AutoMajor) == 0)
			{
				axisInfo.BaseRuleSet = false;
				axisInfo.CurrentToken = cAxis.MajorValue;
			}


			if ((opt & TCategoryAxisOptions.AutoMinor) == 0)
			{
				axisInfo.TxtPort = false;
				axisInfo.Recovering = cAxis.MinorValue;
			}

			// AutoDate lets AddReference decide from the series whether this is a date axis.
			// Without it, an explicit DateAxis bit forces date mode and also sets EpochTime.
			if ((opt & TCategoryAxisOptions.AutoDate) != 0)
				axisInfo.IsAccessor = AddReference(chartSeries, chartOptions, axis);
			else if ((opt & TCategoryAxisOptions.DateAxis) != 0)
			{
				axisInfo.IsAccessor = true;
				axisInfo.EpochTime = true;
			}

			if (axisInfo.IsAccessor)
			{
				TDateUnits minDateInterval = TDateUnits.Days;
				bool findAutoBase = (opt & TCategoryAxisOptions.AutoBase) != 0;
				// The smallest date step in the data is only measured when a major or minor unit
				// is still auto or the base unit is auto. It stays Days when no series belongs to
				// the axis.
				if ((axisInfo.BaseRuleSet || axisInfo.TxtPort) || findAutoBase)
				{
					int serIdx = OutlineField(chartSeries, chartOptions, axis);
					if (serIdx >= 0)
						minDateInterval = CreateMap(chartSeries[serIdx].CategoriesValues, IsVirtual.OptionsDates1904);
				}

				if (!findAutoBase)
					axisInfo.Interfaces = cAxis.BaseUnit;
				else
					axisInfo.Interfaces = minDateInterval;

                // An auto major or minor unit takes the larger of the measured interval and the
                // base unit, compared by enum value.
                if (axisInfo.BaseRuleSet)
                    axisInfo.FlushLocker = (TDateUnits)System.Math.Max((int)minDateInterval, (int)axisInfo.Interfaces);
                else
                    axisInfo.FlushLocker = cAxis.MajorUnit;

                if (axisInfo.TxtPort)
                    axisInfo.Floatprec = (TDateUnits)System.Math.Max((int)minDateInterval, (int)axisInfo.Interfaces);
                else
                    axisInfo.Floatprec = cAxis.MinorUnit;

                // The base unit is then capped by the minor unit and after that by the major unit,
                // in enum order, so it is never above either of them.
                if (axisInfo.Interfaces > axisInfo.Floatprec)
                    axisInfo.Interfaces = axisInfo.Floatprec;

				if (axisInfo.Interfaces > axisInfo.FlushLocker)
					axisInfo.Interfaces = axisInfo.FlushLocker;
			}

			axisInfo.Easting = cAxis.CrossValue;

            if (cAxis.RangeOptions != null)
                axisInfo.Implicit = cAxis.RangeOptions.ReverseCategories;
        }
		#endregion

		#region SetAxis

		private static double TranslateTake(double range)
		{
			// Ranges whose fifth is below about 1.4e-44, zero included, return 10, which also
			// keeps Log10 away from zero. Example: range 37 gives ret 7.4, magn 1, firstPart 7.4,
			// so the result is 5. Range 80 gives 16, magn 10, firstPart 1.6, so the result is 10.
			double ret = System.Math.Abs(range) / 5;

			//ret now contains the smallest major unit needed to cover 5 individual tick marks
			if (ret < 1.401298464324817e-44) return 10;

			double magn  = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(ret)));

			//Here, magn contains the order of magnitude for ret
			double firstPart = ret / magn;

			double retHelper;
			if (firstPart < 2)
				retHelper = 1;
			else if (firstPart < 4) 
				retHelper = 2;
			else
				retHelper = 5;

			return retHelper * magn;
		}


		/// <summary>
		/// Steps a unit up to the next value on the 1-2-5 scale: 1 becomes 2, 2 becomes 5, 5
		/// becomes 10 and 20 becomes 50. Callers here only pass units greater than zero.
		/// </summary>
		private static double AutoFormatter(double mod)
		{
			double magn  = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(mod)));

			//Here, magn contains the order of magnitude for mod
			double firstPart = mod / magn;

			double semiRes;
			if (firstPart < 2) 
				semiRes = 2; 
			else if (firstPart < 4) 
				semiRes = 5; 
			else 
				semiRes = 10;

			return semiRes * magn;
		}
		#endregion

        /// <summary>
        /// Pulls an auto minimum down to 0 (or an auto maximum up to 0) unless the data sits in a
        /// narrow band far from zero. Example: min 50 and max 100 give diff 50, and 300 &gt; 100,
        /// so min becomes 0. Min 95 and max 100 give 30 &lt; 100, so min is kept.
        /// </summary>
        private static void TranslateFlag(ActionJackson axisInfo, bool changeMin, bool changeMax)
        {
            double diffMinMax = System.Math.Abs(axisInfo.IsObsolete - axisInfo.IsEditable);
            if (changeMin && axisInfo.IsEditable > 0 && (diffMinMax == 0 || diffMinMax * 6 > axisInfo.IsObsolete))
            {
                axisInfo.IsEditable = 0;
            }

            if (changeMax && axisInfo.IsObsolete < 0 && (diffMinMax == 0 || diffMinMax * 6 > System.Math.Abs(axisInfo.IsEditable)))
            {
                axisInfo.IsObsolete = 0;
            }
        }

		/// <summary>
		/// Order matters: the limits are first snapped to zero, then the major unit is computed
		/// from them, then the minor unit from the major. Only after that are the auto limits
		/// rounded to whole multiples of the major unit.
		/// </summary>
		private static void SetNextNode(Action2 canvas, TUIRectangle plotArea, MainPage page, double fontScale, ActionJackson axisInfo, bool fixedMax)
		{
			TranslateFlag(axisInfo, axisInfo.CurrentNode, axisInfo.EventType);
			GetStreamHead(canvas, plotArea, page, fontScale, axisInfo);
			// A zero major unit means no positive or negative span was found. The rounding below
			// divides by it, so the method stops here.
			if (axisInfo.EqualsArray == 0) return;

			BasicDocument(axisInfo);

			// A positive auto maximum grows by the ParamForceKey share of its span and is rounded
			// up to a multiple of the major unit: with unit 10, a value of 87.3 becomes 90. A
			// negative maximum is floored toward zero and held at 0 or below.
			if (axisInfo.EventType && axisInfo.IsObsolete != 0 && !fixedMax)
			{
				double positiveSpan = axisInfo.IsObsolete - System.Math.Max(0, axisInfo.IsEditable);
				double negativeSpan = -axisInfo.IsEditable + System.Math.Min(0, axisInfo.IsObsolete);
				if (axisInfo.IsObsolete > 0)
				{
					axisInfo.IsObsolete = System.Math.Ceiling((System.Math.Max(0, axisInfo.IsEditable) + positiveSpan * ParamForceKey) / axisInfo.EqualsArray) * axisInfo.EqualsArray;
				}
				else
				{
					axisInfo.IsObsolete = System.Math.Floor((-axisInfo.IsObsolete - negativeSpan * ColumnJobName) / axisInfo.EqualsArray) * -axisInfo.EqualsArray;
					if (axisInfo.IsObsolete > 0) axisInfo.IsObsolete = 0;
				}
			}

			// Mirrors the maximum rounding for an auto minimum. A negative minimum is pushed away
			// from zero to a multiple of the unit, and a positive one is floored but never below
			// 0.
			if (axisInfo.CurrentNode && axisInfo.IsEditable != 0)
			{
				double positiveSpan = axisInfo.IsObsolete - System.Math.Max(0, axisInfo.IsEditable);
				double negativeSpan = -axisInfo.IsEditable + System.Math.Min(0, axisInfo.IsObsolete);
				if (axisInfo.IsEditable < 0)
				{
					axisInfo.IsEditable = System.Math.Ceiling((-System.Math.Min(0, axisInfo.IsObsolete) + negativeSpan * ParamForceKey) / axisInfo.EqualsArray) * -axisInfo.EqualsArray;
				}
				else
				{
					axisInfo.IsEditable = System.Math.Floor((axisInfo.IsEditable - positiveSpan * ColumnJobName) / axisInfo.EqualsArray) * axisInfo.EqualsArray;
					if (axisInfo.IsEditable < 0) axisInfo.IsEditable = 0;
				}
			}

			// Unless TryAgain is set, auto limits are kept within -100 to 100.
			if (!axisInfo.TryAgain)
			{
				if (axisInfo.EventType && axisInfo.NonScheduled > 100) axisInfo.NonScheduled = 100;
				if (axisInfo.CurrentNode && axisInfo.FpSave < -100) axisInfo.FpSave = -100;
			}

			// An empty or inverted range skips clamping the crossing value.
			if (axisInfo.NonScheduled - axisInfo.FpSave <= 0) return;
			GetRwDataRVA(axisInfo);
		}

		private static void BasicDocument(ActionJackson axisInfo)
		{
			// An auto minor unit is a fifth of the major one, so a major unit of 10 gives 2. When
			// ReDisplay is set, the minor unit is never below 1.
			if (axisInfo.TxtPort) axisInfo.AllLayouts = axisInfo.EqualsArray / 5;
			if (axisInfo.ReDisplay && axisInfo.AllLayouts < 1) axisInfo.AllLayouts = 1;
		}

		private static void GetStreamHead(Action2 canvas, TUIRectangle plotArea, MainPage page, double fontScale, ActionJackson axisInfo)
		{
			// Only computes the major unit when it is auto. Otherwise EqualsArray keeps the value
			// it already has.
			if (!axisInfo.BaseRuleSet) return;

			double positiveUnit = 0;
			double negativeUnit = 0;
			// The positive and negative parts of the range each get a candidate unit: the plain
			// range times 1.1 when the data is all on one side of zero, and the outer value times
			// ParamForceKey otherwise. The larger candidate wins.
			if (axisInfo.IsObsolete > 0)
			{
				if (axisInfo.IsEditable > 0)
					positiveUnit = TranslateTake((axisInfo.IsObsolete - axisInfo.IsEditable) * 1.1);
				else
					positiveUnit = TranslateTake(axisInfo.IsObsolete * ParamForceKey);
			}

			if (axisInfo.IsEditable < 0)
			{
				if (axisInfo.IsObsolete < 0)
					negativeUnit = TranslateTake((-axisInfo.IsEditable + axisInfo.IsObsolete) * 1.1);
				else
					negativeUnit = TranslateTake(axisInfo.IsEditable * ParamForceKey);
			}

			axisInfo.EqualsArray = System.Math.Max(negativeUnit, positiveUnit);

			if (axisInfo.EqualsArray > 0 && axisInfo.IsObsolete - axisInfo.IsEditable > 0)
			{
				// Combobox selects the plot width as the axis length, and otherwise the height is
				// used. A length of zero or less keeps the unit unscaled.
				double axisLength = axisInfo.Combobox ? plotArea.Width : plotArea.Height;
				if (axisLength <= 0) return;

				TUIFont labelFont = page.WithCookie(axisInfo.CurrentAwaiter.Font, fontScale);
				double labelSize = canvas.Support(StubConnection.Incoming, labelFont, null).Height * 1.1;
				labelSize *= StartManually(axisInfo);

				double pointsPerUnit = axisLength / (axisInfo.IsObsolete - axisInfo.IsEditable);
				// The unit is raised until one step is at least one label tall (times the angle
				// factor). Example: 200 points over a range of 100 is 2 per unit. With labels 12
				// tall, unit 5 gives 10 < 12, so it becomes 10, giving 20.
				while (pointsPerUnit * axisInfo.EqualsArray < labelSize)
					axisInfo.EqualsArray = AutoFormatter(axisInfo.EqualsArray);
			}

			if (axisInfo.ReDisplay && axisInfo.EqualsArray < 1) axisInfo.EqualsArray = 1;
		}

		private static void TestOneInt64(TUIRectangle plotArea, ActionJackson axisInfo, int axis, ChartSeries[] chartSeries, TChartOptions[] chartOptions, int[] categoryCounts)
		{
			// Auto limits on a plain category axis run from 1 to the category count. An auto major
			// unit is 1 category, and the tick frequency is taken from the range options when they
			// exist.
			if (axisInfo.CurrentNode) axisInfo.FpSave = 1;
			if (axisInfo.EventType) axisInfo.NonScheduled = categoryCounts[axis];

			if (axisInfo.BaseRuleSet)
			{
				axisInfo.EqualsArray = 1;
				if (axisInfo.BadXri != null) axisInfo.CurrentToken = axisInfo.BadXri.TickFrequency;
			}

			if (axisInfo.TxtPort) axisInfo.AllLayouts = axisInfo.EqualsArray / 2;

			// Stores the category values of the first series that is not a pie and is drawn on
			// this axis. The search stops at the first match.
			for (int i = 0; i < chartSeries.Length; i++)
			{
				TChartOptions options = chartOptions[chartSeries[i].ChartOptionsIndex];
				if (options.ChartType != TChartType.Pie && options.AxisNumber == axis)
				{
					axisInfo.RenamedField = chartSeries[i].CategoriesValues;
					break;
				}
			}

			GetRwDataRVA(axisInfo);

			// With betweenCategories 1 there are as many slots as categories, and TaskCount is
			// half a slot. For example, width 300 with 5 categories gives 60-point slots and 30
			// points. With 0 there are count - 1 slots and TaskCount is 0.
			int betweenCategories = ReadInput(axisInfo);
			int slots = categoryCounts[axis] - (1 - betweenCategories);
			if (slots > 0)
			{
				double slotSize = (axisInfo.Combobox ? plotArea.Width : plotArea.Height) / slots;
				axisInfo.TaskCount = betweenCategories * slotSize / 2;
			}

			if (axisInfo.ReDisplay && axisInfo.EqualsArray < 1) axisInfo.EqualsArray = 1;
		}

		/// <summary>
		/// Returns how many label heights one step must span. A fixed angle gives 1 horizontally
		/// and 2.5 vertically. Otherwise the factor is 1 + 1.5 * |cos(angle)|: 2.5 for text along the
		/// axis and 1 for text across it.
		/// </summary>
		private static double StartManually(ActionJackson axisInfo)
		{
			bool fixedAngle;
			double angle = RepositoryStub.Stopping(GeoNearAs(axisInfo), out fixedAngle, false);
			if (fixedAngle)
			{
				if (axisInfo.Combobox) return 1;
				return 2.5;
			}

			if (!axisInfo.Combobox) angle -= 90;
			return 1 + 1.5 * System.Math.Abs(System.Math.Cos(angle * System.Math.PI / 180));
		}

		private void FullLine(MainPage page, ActionJackson axisInfo, ChartSeries[] chartSeries, TUIRectangle plotArea)
		{
			// Date axes start the auto major unit at 1 and raise it along the 1-2-5 scale. The
			// points per unit are scaled by DatabaseRunner.OnEndClose of the major date unit.
			if (axisInfo.BaseRuleSet)
			{
				axisInfo.EqualsArray = 1;
				if (axisInfo.NonScheduled - axisInfo.FpSave > 0)
				{
					double axisLength = axisInfo.Combobox ? plotArea.Width : plotArea.Height;
					TUIFont labelFont = page.WithCookie(axisInfo.CurrentAwaiter.Font, CheckRed);
					double labelSize = LockObject.Support(StubConnection.Incoming, labelFont, null).Height * 1.1;
					labelSize *= StartManually(axisInfo);

					double pointsPerUnit = axisLength / (axisInfo.NonScheduled - axisInfo.FpSave) * DatabaseRunner.OnEndClose(axisInfo.FlushLocker);
					// The pointsPerUnit > 0 test stops the loop from running forever when the axis
					// length or the scale factor is zero.
					while (pointsPerUnit > 0 && pointsPerUnit * axisInfo.EqualsArray < labelSize)
						axisInfo.EqualsArray = AutoFormatter(axisInfo.EqualsArray);
				}
			}

			// The crossing value is passed through DatabaseRunner.SetEndLocation with the minimum
			// and base unit, and only then clamped into range.
			axisInfo.BigInt = DatabaseRunner.SetEndLocation(axisInfo.FpSave, axisInfo.Interfaces, (int)axisInfo.BigInt - 1, IsVirtual.OptionsDates1904);
			GetRwDataRVA(axisInfo);

			if (axisInfo.NonScheduled <= axisInfo.FpSave)
			{
				axisInfo.TaskCount = 0;
				return;
			}

			int betweenCategories = ReadInput(axisInfo);
			double axisSize = axisInfo.Combobox ? plotArea.Width : plotArea.Height;
			// When betweenCategories is 1, one extra base unit is added to the span. TaskCount is
			// half of that extra width in points, and it is 0 otherwise.
			double extraSpan = betweenCategories * DatabaseRunner.OnEndClose(axisInfo.Interfaces);
			double pointsPerValue = axisSize / (axisInfo.NonScheduled - axisInfo.FpSave + extraSpan);
			axisInfo.TaskCount = pointsPerValue * extraSpan / 2;
		}

		/// <summary>
		/// Clamps the crossing value BigInt into FpSave..NonScheduled, or puts it at NonScheduled
		/// when InsertedText is set. The upper clamp runs first, so FpSave wins if the limits are
		/// inverted.
		/// </summary>
		private static void GetRwDataRVA(ActionJackson axisInfo)
		{
			if (axisInfo.InsertedText) axisInfo.BigInt = axisInfo.NonScheduled;
			if (axisInfo.BigInt > axisInfo.NonScheduled) axisInfo.BigInt = axisInfo.NonScheduled;
			if (axisInfo.BigInt < axisInfo.FpSave) axisInfo.BigInt = axisInfo.FpSave;
		}

		/// <summary>
		/// Returns false, with zero bar width and offset, when the gap and overlap settings leave
		/// no positive width. This happens when a negative overlap cancels out the bars. Widths are
		/// measured in bar widths, so a gap of 150 (1.5 bars) with 2 series and 0 overlap gives 3.5 bars per
		/// category.
		/// </summary>
		private static bool EvenMinuteDate(TUIRectangle plotArea, TBarChartOptions barOptions, bool horizontal, int categoryCount, int seriesCount, int betweenCategories,
			out double valueAxisLength, out double categoryAxisLength, out double categoryWidth, out double barWidth, out double barOffset)
		{
			categoryAxisLength = horizontal ? plotArea.Height : plotArea.Width;
			valueAxisLength = horizontal ? plotArea.Width : plotArea.Height;
			// Math.Max keeps the divisor at least 1, so one category with betweenCategories 0 does
			// not divide by zero.
			categoryWidth = categoryAxisLength / Math.Max(1, categoryCount - (1 - betweenCategories));

			// Example with gap 100, 2 series and overlap 50: 1 + 2 * 1.5 - 0.5 = 3.5 bar widths
			// per category.
			double barsInCategory = barOptions.CategoriesGap / 100.0 + seriesCount * (1 + barOptions.BarOverlap / 100.0) - barOptions.BarOverlap / 100.0;
			if (barsInCategory <= 0)
			{
				barWidth = 0;
				barOffset = 0;
				return false;
			}

			barWidth = categoryWidth / barsInCategory;
			barOffset = barWidth * barOptions.CategoriesGap / 100.0 / 2;
			// With betweenCategories 0 the category width comes from count - 1 slots, so the bars
			// start half a category earlier.
			if (betweenCategories == 0) barOffset -= categoryWidth / 2;
			return true;
		}

		private static void TryGetType(FilterInput label, TUIRectangle bar, TUIRectangle plotRect, TUIRectangle chartRect, TUIRectangle clipRect, bool horizontal, bool stacked, bool negative)
		{
			// Stacked bars with an automatic position are centered, because outside positions
			// would collide with the next segment.
			TDataLabelPosition position = label.StateData.LabelOptions.Position;
			if (position == TDataLabelPosition.Automatic && stacked) position = TDataLabelPosition.Center;

			switch (position)
			{
				case TDataLabelPosition.Center:
					PrintMagnitude(label, bar);
					return;

				// Inside puts the anchor 2.5 points in from the bar's value end (right or top, or
				// left or bottom when negative). Axis uses the end at the base of the bar instead.
				case TDataLabelPosition.Inside:
					if (horizontal)
					{
						double x = negative ? bar.Left + 2.5 : bar.Right - 2.5;
						label.TypeMembers = new IntRect(new TUIRectangle(x, (bar.Top + bar.Bottom) / 2, 0, 0));
						label.Newest = negative ? BatchRequest.Left : BatchRequest.Right;
						label.NoAuth = CookieValue.ServiceType;
						return;
					}
					else
					{
						double y = negative ? bar.Bottom - 2.5 : bar.Top + 2.5;
						label.TypeMembers = new IntRect(new TUIRectangle((bar.Left + bar.Right) / 2, y, 0, 0));
						label.Newest = BatchRequest.FnDo19;
						label.NoAuth = negative ? CookieValue.Bottom : CookieValue.Top;
						return;
					}

				case TDataLabelPosition.Axis:
					if (horizontal)
					{
						double x = !negative ? bar.Left + 2.5 : bar.Right - 2.5;
						label.TypeMembers = new IntRect(new TUIRectangle(x, (bar.Top + bar.Bottom) / 2, 0, 0));
						label.Newest = negative ? BatchRequest.Right : BatchRequest.Left;
						label.NoAuth = CookieValue.ServiceType;
						return;
					}
					else
					{
						double y = negative ? bar.Top + 2.5 : bar.Bottom - 2.5;
						label.TypeMembers = new IntRect(new TUIRectangle((bar.Left + bar.Right) / 2, y, 0, 0));
						label.Newest = BatchRequest.FnDo19;
						label.NoAuth = negative ? CookieValue.Top : CookieValue.Bottom;
						return;
					}

				// Any starts from the default outside placement. For negative values it flips the
				// sign on the value direction, then lets UrlRegistry.IsConvertible reposition the
				// label from that anchor's top-left.
				case TDataLabelPosition.Any:
					{
						OnSetup(label, horizontal, bar, negative, stacked);
						double xSign = 1;
						double ySign = 1;
						if (negative)
						{
							if (!horizontal) ySign = -ySign;
							else xSign = -xSign;
						}
						label.TypeMembers = UrlRegistry.IsConvertible(plotRect, chartRect, clipRect, FormatCommas(label.TypeMembers.ProcessedOuput), label.StateData, xSign, ySign, horizontal);
						return;
					}

				default:
					OnSetup(label, horizontal, bar, negative, stacked);
					return;
			}
		}

		/// <summary>
		/// Anchors the label at the exact middle of the bar as a zero-size rectangle.
		/// </summary>
		private static void PrintMagnitude(FilterInput label, TUIRectangle bar)
		{
			label.TypeMembers = new IntRect(new TUIRectangle((bar.Left + bar.Right) / 2, (bar.Top + bar.Bottom) / 2, 0, 0));
			label.Newest = BatchRequest.FnDo19;
			label.NoAuth = CookieValue.ServiceType;
		}

		private static TPointF FormatCommas(TUIRectangle rect)
		{
			return new TPointF(rect.Left, rect.Top);
		}

		/// <summary>
		/// The default placement is 2.5 points past the bar's value end, on the opposite side for
		/// negative values, or centered when stacked.
		/// </summary>
		private static void OnSetup(FilterInput label, bool horizontal, TUIRectangle bar, bool negative, bool stacked)
		{
			if (stacked)
			{
				PrintMagnitude(label, bar);
				return;
			}

			if (horizontal)
			{
				double x = negative ? bar.Left - 2.5 : bar.Right + 2.5;
				label.TypeMembers = new IntRect(new TUIRectangle(x, (bar.Top + bar.Bottom) / 2, 0, 0));
				label.Newest = negative ? BatchRequest.Right : BatchRequest.Left;
				label.NoAuth = CookieValue.ServiceType;
				return;
			}

			double y = negative ? bar.Bottom + 2.5 : bar.Top - 2.5;
			label.TypeMembers = new IntRect(new TUIRectangle((bar.Left + bar.Right) / 2, y, 0, 0));
			label.Newest = BatchRequest.FnDo19;
			label.NoAuth = negative ? CookieValue.Top : CookieValue.Bottom;
		}

    }
    #endregion
}
