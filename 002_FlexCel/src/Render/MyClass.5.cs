/*
 * Computes axis settings, ranges, tick steps and offsets for chart rendering, all kept on a shared
 * FavoriteSite object. EmitArrayNew or Delete6 first copies a value or category axis definition
 * into it and clears each automatic flag whose fixed value is given. FormatValue then widens the
 * remaining automatic minimum and maximum over matching series values. PlusTest and PutValue round
 * the range into steps for value axes, while IsLeapYear and IfPost do the same for plain and date
 * category axes. FindAllValues finishes each path by clamping the crossing point into the final
 * range, and UsesVariable sizes bars inside a category.
 */
using System;

namespace FlexCel.Render
{
	internal partial class MyClass : BooleanExpr
	{
		private static void FormatValue(FavoriteSite axis, FlexCel.Core.ChartSeries[] series, FlexCel.Core.TChartOptions[] chartOptions, int axisNumber, InvertIfAction dateConverter)
		{
			// These flags make the first accepted value replace whatever bound the axis held
			// before; later values can only widen it.
			bool firstMax = true;
			bool firstMin = true;

			// The loop counts from 1 and reads series[i - 1]. Series whose chart type passes
			// HandleResize are skipped, and so are series drawn on another axis number.
			for (int i = 1; i <= series.Length; i++)
			{
				int optionsIndex = series[i - 1].ChartOptionsIndex;

				FlexCel.Core.TChartOptions options = chartOptions[optionsIndex];
				if (!MyClass.HandleResize(options.ChartType))
				{
					if (options.AxisNumber == axisNumber)
					{
                        object[] values = series[i - 1].CategoriesValues;
						if (values != null)
						{
                            for (int k = 0; k < values.Length; k++)
							{
								// Only boxed doubles take part. Strings, nulls and other types in
								// the categories are ignored.
								if (values[k] is double)
								{
									double value = Convert.ToDouble(values[k], System.Globalization.CultureInfo.CurrentCulture);
									// On a date axis each value is first passed through the
									// converter with the axis base unit IntProperty2.
									if (axis.RelativeUri) value = dateConverter.OutlineMethod(value, axis.IntProperty2);
									// When KeyValueForm is set (EmitArrayNew sets it for log
									// scales), zero and negative values are skipped entirely, so
									// they affect neither bound.
									if (!axis.KeyValueForm || !(value <= 0))
									{
										double maxValue = value;
										double minValue = value;


										FlexCel.Core.TChartErrorBars errorBars = series[i - 1].HorizontalErrorBars;
										// Both ends start at the value itself, and the error bar
										// may push them outward. MinAggregate returns them
										// unchanged when there are no bars.
										MinAggregate(k, ref maxValue, ref minValue, errorBars);

										// Rotation and ObjectList stay true only for automatic
										// bounds, so a fixed maximum or minimum copied from the
										// axis definition is never overwritten here.
										if (axis.Rotation && (firstMax || maxValue > axis.CharRight))
										{
										    axis.CharRight = maxValue;
										    firstMax = false;
										}


										if (axis.ObjectList && (firstMin || minValue < axis.GeneratorLock))
										{
										    axis.GeneratorLock = minValue;
										    firstMin = false;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		private static void MinAggregate(int index, ref double maxValue, ref double minValue, FlexCel.Core.TChartErrorBars errorBars)
		{
			if (errorBars == null) return;

			// For non-StdDev bars the bar ends are computed around the point itself and replace
			// both values. For StdDev bars the ends are computed around StdAvg and only replace a
			// value when they lie further out. For example, with value 5 and a StdDev end of 8
			// above and 2 below, the result is max 8 and min 2; with value 9, max stays 9.
			if (errorBars.ErrorType != FlexCel.Core.TChartErrorBarErrorType.StdDev)
			{
			    maxValue = errorBars.EndOfLine(maxValue, index);
			    minValue = errorBars.Logical2(minValue, index);
			}
			else
			{
                double stdMax = errorBars.EndOfLine(errorBars.StdAvg, index);
				if (stdMax > maxValue)
				{
				    maxValue = stdMax;
				}

                double stdMin = errorBars.Logical2(errorBars.StdAvg, index);
				if (stdMin < minValue)
				{
				    minValue = stdMin;
				}
			}
		}

		private static void EmitArrayNew(bool isCategory, FlexCel.Core.ChartSeries[] series, FlexCel.Core.TChartOptions[] chartOptions, int axisNumber, FavoriteSite axis, FlexCel.Core.TBaseAxis baseAxis)
		{
		    // The value-axis path sets Optimize to false, and Delete6 sets it to true. Cancelled
		    // is cleared because only category axes carry range options.
		    axis.Optimize = false;
		    axis.DoKeywordRole = baseAxis.Font;
		    axis.OrdinaryUser = baseAxis.NumberFormat;

            // The first series plotted on this axis supplies the default label format, taken from
            // its category formats or its data formats depending on isCategory.
            int seriesIndex = Compile(series, chartOptions, axisNumber);
			if (seriesIndex >= 0) 
			{
				string[] formats = isCategory ? series[seriesIndex].CategoriesFormats : series[seriesIndex].DataFormats;
				if (formats != null && formats.Length > 0) axis.UnaryPlus = formats[0];
			}

		    axis.CalendarAPI = baseAxis.AxisLineOptions;
		    axis.InternalError = baseAxis.TickOptions;
		    axis.Cancelled = null;

            FlexCel.Core.TValueAxisOptions options = GetParser(baseAxis);
			// The log scale is enabled only for bases of at least 2. A LogScale flag with a
			// smaller base leaves KeyValueForm and NotRole untouched.
			if ((options & FlexCel.Core.TValueAxisOptions.LogScale) != 0 && baseAxis.LogBase >= 2)
			{
                axis.KeyValueForm = true;
			    axis.NotRole = baseAxis.LogBase;
			}

		    // Symbols is reset to 0 on every call.
		    axis.Symbols = 0;
            if ((options & FlexCel.Core.TValueAxisOptions.MaxCross) != 0)
			{
                axis.DetailedFlat = true;
			}
			else 
			{
			    axis.DetailedFlat = false;
			} 
			axis.Managed = baseAxis.Caption;
            VariantType values = UsingJobData(baseAxis);

			// Each automatic flag that is off turns the matching automatic switch on the axis off
			// and copies the fixed value from UsingJobData. When the flag is on, the axis switch
			// keeps whatever value it already had.
			if ((options & FlexCel.Core.TValueAxisOptions.AutoMin) == 0)
			{
			    axis.ObjectList = false;
			    axis.GeneratorLock = values.TheRegistry;
			}
			if ((options & FlexCel.Core.TValueAxisOptions.AutoMax) == 0)
			{
			    axis.Rotation = false;
			    axis.CharRight = values.PostcodeRow;
			}
			if ((options & FlexCel.Core.TValueAxisOptions.AutoMajor) == 0)
			{
			    axis.StoppingCts = false;
			    axis.PrefixString = values.GetKeywordRole;
			}
			if ((options & FlexCel.Core.TValueAxisOptions.AutoMinor) == 0)
			{
			    axis.BlobMD5 = false;
			    axis.CharacterClass = values.PTable;
			}
			if ((options & FlexCel.Core.TValueAxisOptions.AutoCross) == 0)
			{
			    // When AutoCross is off for an axis that is neither a value nor a category axis,
			    // GetParser leaves AutoCross out and UsingJobData returns all zeros, so Rectyp
			    // becomes 0.
			    axis.Rectyp = values.Unlocked;
			}

            if ((options & FlexCel.Core.TValueAxisOptions.Reverse) != 0)
			{
                axis.ModifierTable = true;
			}
		}

		private static VariantType UsingJobData(FlexCel.Core.TBaseAxis baseAxis)
		{ 
			// Packs the fixed maximum, minimum, major, minor and cross values of whichever axis
			// type is given. Any other type yields five zeros.
			FlexCel.Core.TValueAxis valueAxis = baseAxis as FlexCel.Core.TValueAxis;
			if (valueAxis != null)
			{
				return new VariantType(valueAxis.Max, valueAxis.Min, valueAxis.Major, valueAxis.Minor, valueAxis.CrossValue);
			}

            FlexCel.Core.TCategoryAxis categoryAxis = baseAxis as FlexCel.Core.TCategoryAxis;
			if (categoryAxis != null)
			{
				return new VariantType(categoryAxis.Max, categoryAxis.Min, categoryAxis.MajorValue, categoryAxis.MinorValue, categoryAxis.CrossValue);	
			}

			return new VariantType(0,0,0,0,0);
		}

		private static FlexCel.Core.TValueAxisOptions GetParser(FlexCel.Core.TBaseAxis baseAxis)
		{ 
			// Value axes already use this flag set and are returned directly. Category axis flags
			// are translated one by one, with AutoCrossDate mapped to AutoCross. Reverse and
			// MaxCross come from RangeOptions only when it exists.
			FlexCel.Core.TValueAxis valueAxis = baseAxis as FlexCel.Core.TValueAxis;
			if (valueAxis != null) return valueAxis.AxisOptions;

			FlexCel.Core.TValueAxisOptions result = FlexCel.Core.TValueAxisOptions.None;

            FlexCel.Core.TCategoryAxis categoryAxis = baseAxis as FlexCel.Core.TCategoryAxis;
			if (categoryAxis != null)
			{
                FlexCel.Core.TCategoryAxisOptions categoryOptions = categoryAxis.AxisOptions;
				if ((categoryOptions & FlexCel.Core.TCategoryAxisOptions.AutoMin) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoMin;
				if ((categoryOptions & FlexCel.Core.TCategoryAxisOptions.AutoMax) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoMax;
				if ((categoryOptions & FlexCel.Core.TCategoryAxisOptions.AutoMinor) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoMinor;
				if ((categoryOptions & FlexCel.Core.TCategoryAxisOptions.AutoMajor) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoMajor;
				if ((categoryOptions & FlexCel.Core.TCategoryAxisOptions.AutoCrossDate) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoCross;

				if (categoryAxis.RangeOptions != null)
				{
                    if (categoryAxis.RangeOptions.ReverseCategories) result |= FlexCel.Core.TValueAxisOptions.Reverse;
                    if (categoryAxis.RangeOptions.ValueAxisAtMaxCategory) result |= FlexCel.Core.TValueAxisOptions.MaxCross;
				}

				return result;
			}

			// Any other axis type gets the four automatic range and step flags but not AutoCross.
			result |= FlexCel.Core.TValueAxisOptions.AutoMax;
			result |= FlexCel.Core.TValueAxisOptions.AutoMinor;
			result |= FlexCel.Core.TValueAxisOptions.AutoMajor;
			result |= FlexCel.Core.TValueAxisOptions.AutoMin;

			return result;
		}

		private static FlexCel.Core.TDateUnits ElementSizeOf(object[] values, bool dates1904)
		{
            // With no values the unit is Days.
            if (values == null) return FlexCel.Core.TDateUnits.Days;

            // Only boxed doubles are collected and sorted, so neighbours in the list are the
            // closest pairs of dates.
            System.Collections.Generic.List<double> sortedValues = new System.Collections.Generic.List<double>();
			foreach (object p in values)
			{
				if (p is double) sortedValues.Add((double)p);
			}
			sortedValues.Sort();

			// Fewer than two numbers leave the result at Years. Any pair that cannot be converted
			// to a date is skipped.
			FlexCel.Core.TDateUnits result = FlexCel.Core.TDateUnits.Years;

			for (int i = 1; i < sortedValues.Count; i++)
			{
				DateTime previousDate, currentDate;
                if (FlexCel.Core.FlxDateTime.TryFromOADate(sortedValues[i - 1], dates1904, out previousDate) && FlexCel.Core.FlxDateTime.TryFromOADate(sortedValues[i], dates1904, out currentDate))
				{
					// One neighbouring pair under a month apart ends the search with Days, and
					// duplicates count as well. Pairs under a year apart lower the result to
					// Months. For example, 1 Jan, 15 Feb and 1 Jan of the next year give Months.
					if (previousDate.AddMonths(1) > currentDate) return FlexCel.Core.TDateUnits.Days;
					if (previousDate.AddYears(1) > currentDate) result = FlexCel.Core.TDateUnits.Months;
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the index of the first series whose options use this axis number, or -1. Unlike
		/// FormatValue, it does not filter out chart types that pass HandleResize.
		/// </summary>
		private static int Compile(FlexCel.Core.ChartSeries[] series, FlexCel.Core.TChartOptions[] chartOptions, int axisNumber)
		{
			for (int i = 0; i < series.Length; i++)
			{
				int optionsIndex = series[i].ChartOptionsIndex;
			
				FlexCel.Core.TChartOptions options = chartOptions[optionsIndex];
				if (options.AxisNumber == axisNumber) return i;
			}

			return -1;
		}

		/// <summary>
		/// Decides whether an axis shows dates by formatting the first category that has both a
		/// value and a format. The first matching series without values or formats returns false
		/// without trying later series. CategoriesFormats must be at least as long as
		/// CategoriesValues.
		/// </summary>
		private bool CloseSocket(FlexCel.Core.ChartSeries[] series, FlexCel.Core.TChartOptions[] chartOptions, int axisNumber)
		{
			for (int i = 0; i < series.Length; i++)
			{
			    int optionsIndex = series[i].ChartOptionsIndex;

                FlexCel.Core.TChartOptions options = chartOptions[optionsIndex];

				if (options.AxisNumber == axisNumber)
				{
					if (series[i].CategoriesValues == null || series[i].CategoriesFormats == null) return false;
					for (int u = 0; u < series[i].CategoriesValues.Length; u++)
					{
						if (series[i].CategoriesValues[u] != null && series[i].CategoriesFormats[u] != null)
						{
						    bool isDate;
						    bool isText;
                            FlexCel.Core.TUIColor fc = FlexCel.Core.TUIColor.Empty;
							// The colour is a throwaway ref argument. Only the isDate flag of this
							// single sample decides the result.
							FlexCel.Core.TFlxNumberFormat.FormatValue(series[i].CategoriesValues[u], series[i].CategoriesFormats[u], ref fc, this.TimeRange, out isDate, out isText);
							return isDate;
						}
					}
				}
			}

			return false;
		}

		private void Delete6(FlexCel.Core.ChartSeries[] series, FlexCel.Core.TChartOptions[] chartOptions, int axisNumber, FavoriteSite axis, FlexCel.Core.TCategoryAxis categoryAxis , bool flag)
		{
		    // This category-axis path sets Optimize to true and keeps RangeOptions in Cancelled,
		    // which IsLeapYear later reads for TickFrequency.
		    axis.Optimize = true;
		    axis.DoKeywordRole = categoryAxis.Font;
		    axis.OrdinaryUser = categoryAxis.NumberFormat;
		    
			int no = Compile(series, chartOptions, axisNumber);
			if (no >= 0) 
			{
				string[] categoriesFormats = series[no].CategoriesFormats;
				if (categoriesFormats != null && categoriesFormats.Length > 0) axis.UnaryPlus = categoriesFormats[0];
			}

		    axis.CalendarAPI = categoryAxis.AxisLineOptions;
		    axis.InternalError = categoryAxis.TickOptions;
		    axis.Cancelled = categoryAxis.RangeOptions;

			axis.Managed = categoryAxis.Caption;

			// DetailedFlat is set only when range options exist. Without them it keeps its earlier
			// value.
			if (categoryAxis.RangeOptions != null)
			{
				axis.DetailedFlat = categoryAxis.RangeOptions.ValueAxisAtMaxCategory;
			}

            FlexCel.Core.TCategoryAxisOptions axisOptions = categoryAxis.AxisOptions;
			if ((axisOptions & FlexCel.Core.TCategoryAxisOptions.AutoMin) == 0)
			{
			    axis.ObjectList = false;
			    axis.GeneratorLock = categoryAxis.Min;
			}
			if ((axisOptions & FlexCel.Core.TCategoryAxisOptions.AutoMax) == 0)
			{
			    axis.Rotation = false;
			    axis.CharRight = categoryAxis.Max;
			}
			if ((axisOptions & FlexCel.Core.TCategoryAxisOptions.AutoMajor) == 0)
			{
			    axis.StoppingCts = false;
			    axis.PrefixString = categoryAxis.MajorValue;
			}
			if ((axisOptions & FlexCel.Core.TCategoryAxisOptions.AutoMinor) == 0)
			{
			    axis.BlobMD5 = false;
			    axis.CharacterClass = categoryAxis.MinorValue;
			}

			// AutoDate asks CloseSocket to detect dates from the data. Otherwise the DateAxis flag
			// forces date mode and also sets Watch. With neither flag, RelativeUri keeps its prior
			// value.
			if ((axisOptions & FlexCel.Core.TCategoryAxisOptions.AutoDate) != 0)
			{
			    axis.RelativeUri = CloseSocket(series, chartOptions, axisNumber);
			}
			else if ((axisOptions & FlexCel.Core.TCategoryAxisOptions.DateAxis) != 0)
			{
			    axis.RelativeUri = true;
			    axis.Watch = true;
			}

			if (axis.RelativeUri)
			{
				// The unit falls back to Days unless a step or the base is automatic. In that case
				// it is derived from the spacing of the first matching series' categories.
				FlexCel.Core.TDateUnits faultyUnits = FlexCel.Core.TDateUnits.Days;
                bool autoBase = (axisOptions & FlexCel.Core.TCategoryAxisOptions.AutoBase) != 0;
				if (axis.StoppingCts || axis.BlobMD5 || autoBase)
				{
					int no2 = Compile(series, chartOptions, axisNumber);
                    if (no2 >= 0)
					{
						faultyUnits = ElementSizeOf(series[no2].CategoriesValues, this.TimeRange.OptionsDates1904);
					}
				}
				
				if (!autoBase)
				{
				    axis.IntProperty2 = categoryAxis.BaseUnit;
				}
				else
				{
				    axis.IntProperty2 = faultyUnits;
				}
				
				// An automatic major or minor step uses the derived or base unit with the larger
				// integer value. A fixed step takes the axis's own unit.
				if (axis.StoppingCts) axis.ReadAsBytes = (FlexCel.Core.TDateUnits)Math.Max((int)faultyUnits, (int)axis.IntProperty2);
				else axis.ReadAsBytes = categoryAxis.MajorUnit;
				
				if (axis.BlobMD5) axis.TotalSnapshots = (FlexCel.Core.TDateUnits)Math.Max((int)faultyUnits, (int)axis.IntProperty2);
				else axis.TotalSnapshots = categoryAxis.MinorUnit;
				
				// The base unit is lowered until it does not exceed either step unit by integer
				// value. For example, a fixed base larger than a fixed minor unit becomes the
				// minor unit.
				if ((int)axis.IntProperty2 > (int)axis.TotalSnapshots) axis.IntProperty2 = axis.TotalSnapshots;
				if ((int)axis.IntProperty2 > (int)axis.ReadAsBytes) axis.IntProperty2 = axis.ReadAsBytes;
			}


			axis.Symbols = categoryAxis.CrossValue;
			if (categoryAxis.RangeOptions != null)
			{
				axis.ModifierTable = categoryAxis.RangeOptions.ReverseCategories;
			}
		}
			
		/// <summary>
		/// Picks a rounded major step of about a fifth of the range, as 1, 2 or 5 times a power of
		/// ten. Range 37 gives step 7.4, ratio 7.4 and result 5; range 12 gives 2.4 and result 2;
		/// range 0.9 gives 0.18 and result 0.1. Negative ranges use their absolute value.
		/// </summary>
		private static double InsertScanbeam(double range)
		{
			double step = Math.Abs(range) / 5;
			// Steps below the threshold, including a zero range, return 10, so later divisions by
			// the step stay finite.
			if (step < 1.401298464324817e-44) return 10;
		
			double magnitude = Math.Pow(10, Math.Floor(Math.Log10(step)));

			double ratio = step / magnitude;

			double result;
			if (ratio < 2)
			{
				result = 1;
			}
			else if (ratio < 4)
			{
				result = 2;
			}
			else
			{
				result = 5;
			}

			result *= magnitude;
			return result;
		}

		/// <summary>
		/// Advances a step to the next value in the 1, 2, 5 sequence: 1 becomes 2, 2 becomes 5, 5
		/// becomes 10, and 10 becomes 20. Callers only pass positive steps, so Log10 stays finite.
		/// </summary>
		private static double RunQasm(double step)
		{
			double magnitude = Math.Pow(10, Math.Floor(Math.Log10(step)));

			double ratio = step / magnitude;

			double result;
			if (ratio < 2)
			{
				result = 2;
			}
			else if (ratio < 4)
			{
				result = 5;
			}
			else
			{
				result = 10;
			}

			result *= magnitude;
			return result;
		}

		private static void WriteLong(FavoriteSite axis, bool autoMin, bool autoMax)
		{
			// OffsetTable acts as the maximum and LastResult as the minimum here.
			double range = Math.Abs(axis.OffsetTable - axis.LastResult);
			if (autoMin)
			{
				if (axis.LastResult > 0)
				{
					// An automatic positive minimum drops to zero unless the data is tightly
					// clustered. With min 20 and max 60, range 40 times 6 exceeds 60, so min
					// becomes 0. With min 50 and max 60, 60 is not greater than 60, so 50 stays.
					if (range == 0 || range * 6 > axis.OffsetTable)
					{
						axis.LastResult = 0;
					}
				}
			}

			if (autoMax)
			{
				if (axis.OffsetTable < 0)
				{
					// Mirrors the minimum rule for an all-negative automatic maximum, comparing
					// against the magnitude of the minimum.
					if (range == 0 || range * 6 > Math.Abs(axis.LastResult))
					{
						axis.OffsetTable = 0;
					}
				}
			}
		}
		
		private static void PlusTest(FlexCel.Core.OrderStatus canvas, FlexCel.Core.TUIRectangle bounds, FlexCel.Core.InputModel fontSource, double scale, FavoriteSite axis, bool keepMax)
		{ 
			// Margins are not applied when IsInUse is set: the maximum uses factor 1 and the
			// minimum factor 0. Otherwise the class-level factors CodeWrite and Mulliken are used.
			double maxFactor = axis.IsInUse ? 1 : MyClass.CodeWrite;
			double minFactor = axis.IsInUse ? 0 : MyClass.Mulliken;

			// Zero may be pulled into the range before the step is chosen, so the step reflects
			// the widened span.
			WriteLong(axis, axis.ObjectList, axis.Rotation);

		    PutValue(canvas, bounds, fontSource, scale, axis);
			// A zero major step means no usable step was found. The bounds are then left unrounded
			// and the crossing point is not clamped.
			if (axis.FailedMessage == 0) return;      

            DeSerialize(axis);

			if (axis.Rotation && axis.OffsetTable != 0 && !keepMax)
			{
                double positiveRange = axis.OffsetTable - Math.Max(0, axis.LastResult);
                double negativeRange = -axis.LastResult + Math.Min(0, axis.OffsetTable);

				if (axis.OffsetTable > 0)
				{
					// Rounds a positive maximum up to a whole step after adding the margin. With
					// min 0, max 37, step 10 and factor 1, ceil(3.7) times 10 gives 40. keepMax
					// skips this.
					axis.OffsetTable = Math.Ceiling((Math.Max(0,axis.LastResult) + positiveRange * maxFactor) / axis.FailedMessage) * axis.FailedMessage;
				}
				else
				{
					// A negative maximum is moved toward zero to a step multiple and never rises
					// above 0. With max -17, step 10 and factor 0, floor(1.7) is 1, giving -10.
					axis.OffsetTable = Math.Floor((-(axis.OffsetTable) - negativeRange * minFactor) / axis.FailedMessage) * -axis.FailedMessage;
					if (axis.OffsetTable > 0) axis.OffsetTable = 0;
				}
			} 

			if (axis.ObjectList && axis.LastResult != 0)
			{

                double positiveRange = axis.OffsetTable - Math.Max(0, axis.LastResult);
                double negativeRange = -axis.LastResult + Math.Min(0, axis.OffsetTable);

				if (axis.LastResult < 0)
				{
					// A negative minimum is rounded away from zero. With min -43, max 37, step 10
					// and factor 1, ceil(4.3) times -10 gives -50.
					axis.LastResult = Math.Ceiling((-Math.Min(0,axis.OffsetTable) + negativeRange * maxFactor) / axis.FailedMessage) * -axis.FailedMessage;
				}
				else
				{
					// A positive minimum is rounded down to a step multiple and not below 0. With
					// min 23, max 60 and factor 0, floor(2.3) times 10 gives 20.
					axis.LastResult = Math.Floor((axis.LastResult - positiveRange * minFactor) / axis.FailedMessage) * axis.FailedMessage;
					if (axis.LastResult < 0) axis.LastResult = 0;
				}
			}
			
			if (!axis.PRIME1)
			{
			    // Unless PRIME1 is set, automatic bounds are held within -100 and 100.
			    if (axis.Rotation && axis.CharRight > 100) axis.CharRight = 100;
			    if (axis.ObjectList && axis.GeneratorLock < -100) axis.GeneratorLock = -100;
			}

            // An empty or inverted range returns before the crossing point is clamped.
            if (axis.CharRight - axis.GeneratorLock <= 0f) return;

            FindAllValues(axis);
		}

		private static void DeSerialize(FavoriteSite axis)
		{
			// An automatic minor step is a fifth of the major step. Log axes keep it at 1 or more.
			if (axis.BlobMD5) axis.NullableRole = axis.FailedMessage/5;
			if (axis.KeyValueForm && axis.NullableRole < 1) axis.NullableRole = 1;
		}
			 
		private static void PutValue(FlexCel.Core.OrderStatus canvas, FlexCel.Core.TUIRectangle bounds, FlexCel.Core.InputModel fontSource, double scale, FavoriteSite axis)
		{ 
			double maxFactor = axis.IsInUse ? 1 : MyClass.CodeWrite;
			double minFactor = axis.IsInUse ? 0 : MyClass.Mulliken;


			if (axis.StoppingCts)
			{
				double positiveStep = 0f;
				double negativeStep = 0f;

				// The positive and negative parts of the span are sized separately, each widened
				// by the margin factors. The larger resulting step wins, so both sides share one
				// step.
				if (axis.OffsetTable > 0)
				{
					if (axis.LastResult > 0)
					{
						positiveStep = InsertScanbeam((axis.OffsetTable - axis.LastResult) * (maxFactor + minFactor));
					}
					else
					{
						positiveStep = InsertScanbeam((axis.OffsetTable) * maxFactor);
					}
				}

				if (axis.LastResult < 0)
				{
					if (axis.OffsetTable < 0)
					{
						negativeStep = InsertScanbeam(((-axis.LastResult + axis.OffsetTable)) * (maxFactor + minFactor));
					}
					else
					{
						negativeStep = InsertScanbeam(axis.LastResult * maxFactor);
					}
				}
			    axis.FailedMessage = Math.Max(negativeStep, positiveStep);

			    if (axis.FailedMessage > 0f && axis.OffsetTable - axis.LastResult > 0f)
				{
					// Colorizer axes are measured along the bounds width, others along the height.
					// A non-positive length keeps the computed step and also skips the log minimum
					// below.
					double length = axis.Colorizer ? bounds.Width : bounds.Height;
					if (length <= 0) return;
                    FlexCel.Core.TUIFont font = fontSource.PartialScope(axis.DoKeywordRole.Font, scale);
                    // The label height is the font's measured height plus 10 percent, scaled by
                    // the rotation factor from GetSpans5.
                    double labelHeight = canvas.TestAddressOf(FlexCel.Core.NodeType.MasterColumn, font, null).Height * 1.1;
					labelHeight *= GetSpans5(axis);
					double pixelsPerUnit = length / (axis.OffsetTable - axis.LastResult); 
					// The step grows through the 1, 2, 5 sequence until labels no longer overlap.
					// With length 300, span 100 and step 5, spacing is 15 pixels; for a 22-pixel
					// label, RunQasm gives 10 and 30 pixels, which fits.
					while (pixelsPerUnit * axis.FailedMessage < labelHeight)
					{
					    axis.FailedMessage = RunQasm(axis.FailedMessage);
					}
				}
				if (axis.KeyValueForm && axis.FailedMessage < 1) axis.FailedMessage = 1;
			}
		}

		private static void IsLeapYear(FlexCel.Core.TUIRectangle bounds, FavoriteSite axis, int axisNumber, FlexCel.Core.ChartSeries[] series, FlexCel.Core.TChartOptions[] chartOptions, int[] categoryCounts)
		{
			// Plain category axes run from category 1 to the category count of this axis, with one
			// tick per category. TickFrequency from the range options, when present, goes to
			// PrefixString, and the automatic minor step is half a category.
			if (axis.ObjectList) axis.GeneratorLock = 1f;
			if (axis.Rotation) axis.CharRight = categoryCounts[axisNumber];
			if (axis.StoppingCts)
			{
				axis.FailedMessage = 1f;
				if (axis.Cancelled != null) axis.PrefixString = axis.Cancelled.TickFrequency;
			}

			if (axis.BlobMD5)
			{
				axis.NullableRole = axis.FailedMessage/2f;
			}

			for (int i = 1; i <= series.Length; i++)
			{
				int optionsIndex = series[i - 1].ChartOptionsIndex;

                FlexCel.Core.TChartOptions options = chartOptions[optionsIndex];
				if (!MyClass.HandleResize(options.ChartType))
				{
					if (options.AxisNumber == axisNumber)
					{
						int serieFrom;
						int serieTo;
						// Only the first matching series supplies labels. Its value columns that
						// are entirely empty at the start and end are trimmed, and its formats are
						// trimmed by the same columns. A null result stops the search without
						// setting the formats.
						axis.AsyncWaitEvent = MyClass.GetTitle(series[i - 1].CategoriesValuesArray, out serieFrom, out serieTo);	
						if (axis.AsyncWaitEvent == null) break;
						axis.EndpointOrder = MyClass.ConvertToLong(series[i - 1].CategoriesFormatsArray, serieFrom, serieTo);
						break;
					}
				}
			}
			FindAllValues(axis);

			int foundNegative = ParseDouble(axis);
					
			// A foundNegative of 1 spreads the count over all categories and shifts labels by half
			// a category. With 4 categories on 400 pixels that gives width 100 and offset 50. With
			// 0 the count shrinks by one and the offset is 0.
			if (categoryCounts[axisNumber] - (1 - foundNegative) > 0)
			{
			    double categoryWidth = (axis.Colorizer ? bounds.Width : bounds.Height)/(categoryCounts[axisNumber] - (1 - foundNegative)) ;										
			    axis.ErrorException = foundNegative * categoryWidth / 2.0d;
			}
			
			if (axis.KeyValueForm && axis.FailedMessage < 1) axis.FailedMessage = 1;
		}

		/// <summary>
		/// A null input returns null with both columns set to 0. An all-empty array makes the first
		/// column exceed the last, so it is returned unchanged.
		/// </summary>
		private static object[,] GetTitle(object[,] values, out int firstColumn, out int lastColumn)
		{
			if (values == null)
			{
				firstColumn = 0;
				lastColumn = 0;
				return values;
			}

			firstColumn = UnaryOperator(values);
			lastColumn = WithAnnotation(values);
			return UnZipCatalog(values, firstColumn, lastColumn);
		}

		/// <summary>
		/// Returns the first column holding any non-null cell, or the column count when every
		/// column is empty.
		/// </summary>
		private static int UnaryOperator(object[,] values)
		{
			for (int column = 0; column < values.GetLength(1); column++)
			{
				if (!WarnFormat(values, column)) return column;
			}
			return values.GetLength(1);
		}

		/// <summary>
		/// Returns the last column holding any non-null cell, or -1 when every column is empty.
		/// </summary>
		private static int WithAnnotation(object[,] values)
		{
			for (int column = values.GetLength(1) - 1; column >= 0; column--)
			{
				if (!WarnFormat(values, column)) return column;
			}
			return -1;
		}

		private static object[,] UnZipCatalog(object[,] values, int firstColumn, int lastColumn)
		{
			if (values == null || firstColumn > lastColumn) return values;

			// The array is copied only when trimming removes columns. For example, 5 columns with
			// columns 0 and 4 empty give a 3-column copy of columns 1 to 3.
			if (firstColumn == 0 && lastColumn == values.GetLength(1) - 1) return values;

			object[,] result = new object[values.GetLength(0), lastColumn - firstColumn + 1];
			for (int r = 0; r < values.GetLength(0); r++)
			{
				for (int c = firstColumn; c <= lastColumn; c++)
				{
					result[r, c - firstColumn] = values[r, c];
				}
			}

			return result;
		}

		/// <summary>
		/// Trims the format array by the columns computed from the values. It must be at least
		/// lastColumn + 1 columns wide.
		/// </summary>
		private static string[,] ConvertToLong(string[,] formats, int firstColumn, int lastColumn)
		{
			if (formats == null || firstColumn > lastColumn) return formats;

			if (firstColumn == 0 && lastColumn == formats.GetLength(1) - 1) return formats;

			string[,] result = new string[formats.GetLength(0), lastColumn - firstColumn + 1];
			for (int r = 0; r < formats.GetLength(0); r++)
			{
				for (int c = firstColumn; c <= lastColumn; c++)
				{
					result[r, c - firstColumn] = formats[r, c];
				}
			}

			return result;
		}

		/// <summary>
		/// A column counts as empty only if every row is null. An array with zero rows reports
		/// every column empty.
		/// </summary>
		private static bool WarnFormat(object[,] values, int column)
		{
			for (int row = 0; row < values.GetLength(0); row++)
			{
				if (values[row, column] != null) return false;
			}

			return true;
		}

		private static double GetSpans5(FavoriteSite axis)
		{
			bool isVerticalText;
			bool textDown;

			double angle = PageHandler.ToStreamHead(SetupAsset(axis, out isVerticalText), out textDown, false);
			// Text drawn downward uses fixed factors: 1 for Colorizer axes and 2.5 for others.
			// Otherwise the factor runs from 1 to 2.5 with the angle. A Colorizer axis at 0
			// degrees gives 2.5, and at 90 degrees gives 1. Non-Colorizer axes are shifted by 90
			// degrees first.
			if (textDown) return axis.Colorizer ? 1 : 2.5d;
			if(!axis.Colorizer) angle -= 90;
			return 1 + 1.5 * Math.Abs(Math.Cos(angle * Math.PI / 180.0));
		}

		private void IfPost(FlexCel.Core.InputModel fontSource, FavoriteSite axis, FlexCel.Core.ChartSeries[] series, FlexCel.Core.TUIRectangle bounds)
		{
			if (axis.StoppingCts)
			{
			    // The major step on a date axis starts at one unit of ReadAsBytes. It is then
			    // multiplied through the 1, 2, 5 sequence until labels fit.
			    axis.FailedMessage = 1;
				if (axis.CharRight - axis.GeneratorLock > 0)
				{
					double length = axis.Colorizer ? bounds.Width : bounds.Height;
                    FlexCel.Core.TUIFont font = fontSource.PartialScope(axis.DoKeywordRole.Font, MyClass.Vruler);
                    double labelHeight = this.IMPLICIT.TestAddressOf(FlexCel.Core.NodeType.MasterColumn, font, null).Height * 1.1;
					labelHeight *= GetSpans5(axis);
				    double pixelsPerStep = length / (axis.CharRight - axis.GeneratorLock) * InvertIfAction.WriteText(axis.ReadAsBytes);
					// The positive check keeps the loop from running forever when the pixel
					// spacing is zero or negative, since no step could then reach the label
					// height.
					while(pixelsPerStep > 0 && pixelsPerStep * axis.FailedMessage < labelHeight)
					{
					    axis.FailedMessage = RunQasm(axis.FailedMessage);
					}
				}
			}
		    // The crossing point is recomputed from the minimum, the base unit and the previous
		    // crossing value minus one, using the workbook's 1904 date setting.
		    axis.Rectyp = InvertIfAction.TestMongoDB(axis.GeneratorLock, axis.IntProperty2, (int)axis.Rectyp - 1, this.TimeRange.OptionsDates1904);

            FindAllValues(axis);

			// An empty or inverted date range leaves no room for a label offset.
			if (axis.CharRight <= axis.GeneratorLock)
			{
			    axis.ErrorException = 0;
				return;
			}

			int foundNegative = ParseDouble(axis);

            double axisLength = axis.Colorizer ? bounds.Width : bounds.Height;
            // When foundNegative is 1, one extra base unit is added to the span, and labels shift
            // by half of it in pixels.
            double extra = foundNegative * InvertIfAction.WriteText(axis.IntProperty2);
            double pixelsPerUnit = axisLength / (axis.CharRight - axis.GeneratorLock + extra);
		    axis.ErrorException = pixelsPerUnit * extra / 2d;
		}

		private static void FindAllValues(FavoriteSite axis)
		{
			// DetailedFlat forces the crossing point to the maximum. The crossing is then clamped
			// into the minimum to maximum range. If the minimum exceeds the maximum, the lower
			// clamp runs last and wins.
			if (axis.DetailedFlat)
			{
			    axis.Rectyp = axis.CharRight;
			}
			if (axis.Rectyp > axis.CharRight)
			{
			    axis.Rectyp = axis.CharRight;
			}
			if (axis.Rectyp < axis.GeneratorLock)
			{
			    axis.Rectyp = axis.GeneratorLock;
			}
		}

		private static bool UsesVariable(FlexCel.Core.TUIRectangle bounds, FlexCel.Core.TBarChartOptions barOptions, bool isHorizontal, int categoryCount, int seriesCount, int betweenCategories, out double crossLength, out double axisLength, out double categoryWidth, out double barWidth, out double barOffset)
		{
			// Horizontal bar charts measure categories along the height and values along the
			// width.
			axisLength = isHorizontal ? bounds.Height : bounds.Width;
			crossLength = isHorizontal ? bounds.Width : bounds.Height;
			// When betweenCategories is 0, points sit on the tick marks and the length is split
			// into count - 1 parts. Math.Max keeps a single category from dividing by zero or a
			// negative count.
			categoryWidth = axisLength / Math.Max(1, categoryCount - (1 - betweenCategories));

			// Counts the bar widths in one category: the gap counts as one slot, and each bar adds
			// 1 + overlap, minus one overlap. With gap 150 (1.5 bars), 2 series and overlap 0 this gives 3.5
			// slots. When the count is zero or less, no bars can be drawn.
			double slots = barOptions.CategoriesGap / 100.0 + seriesCount * (1 + barOptions.BarOverlap / 100.0) - barOptions.BarOverlap / 100.0;
			if (slots <= 0)
			{
				barWidth = 0;
				barOffset = 0;
				return false;
			}

			// Continuing the 3.5-slot example with a 100-pixel category, each bar is about 28.6
			// pixels wide.
			barWidth = categoryWidth / slots;

			// Bars start after half the gap. In the example, a 150 gap gives an offset of about
			// 21.4 pixels.
			barOffset = barWidth * barOptions.CategoriesGap / 100.0 / 2;

			if (betweenCategories == 0)
			{
				// With points on the tick marks the category is centred on its tick, so the offset
				// moves back by half a category.
				barOffset = barOffset - categoryWidth / 2;
			}
			return true;
		}
	}
}
