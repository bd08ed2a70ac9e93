/*
 * Turns chart axis settings and category data into scale values on a StubAdapter, then works out
 * bar geometry and where data labels go on bars. AddOverload copies a category axis's options and,
 * for date axes, picks base, major and minor date units; GetPositionFor and DependencyFor supply
 * the automatic choices. IsOptimized (value axes), UnApply (plain category axes) and AllocConsole
 * (date axes) fill in the automatic min, max and steps. All three then use CloneValue to keep the
 * crossing value inside the final range. Licensing sizes bars per category, and MakeSelection
 * anchors each label to its bar.
 */
using System;
using FlexCel.Core;
using Color = FlexCel.Core.TUIColor;
using Rectangle = FlexCel.Core.TUIRectangle;
using SolidBrush = FlexCel.Core.TUIBrush;
using Pen = FlexCel.Core.TUIPen;
using Font = FlexCel.Core.TUIFont;

namespace FlexCel.Render
{
	#region Wireup
	internal partial class Wireup: SecureModule
	{
		/// <summary>
		/// Picks a date unit from the gaps between sorted numeric values. Non-double entries are
		/// ignored, and pairs that fail date conversion are skipped. The first gap under one month
		/// returns Days at once; a gap under one year gives Months; otherwise the result is Years.
		/// Example: 1 Jan and 15 Jan gives Days. With fewer than two numbers the result stays
		/// Years.
		/// </summary>
		private static TDateUnits GetPositionFor(object[] Values, bool Dates1904)
		{
			// A null array gives Days, while an empty one falls through to Years.
			if (Values == null) return TDateUnits.Days;
			System.Collections.Generic.List<double> DateValues = new System.Collections.Generic.List<double>();
			foreach (object v in Values) if (v is double) DateValues.Add((double)v);
			DateValues.Sort();
			TDateUnits Result = TDateUnits.Years;
			for (int i = 1; i < DateValues.Count; i++)
			{
				DateTime PrevDate, CurrDate;
				if (FlxDateTime.TryFromOADate(DateValues[i - 1], Dates1904, out PrevDate) && FlxDateTime.TryFromOADate(DateValues[i], Dates1904, out CurrDate))
				{
                    if (PrevDate.AddMonths(1) > CurrDate) return TDateUnits.Days;
					else if (PrevDate.AddYears(1) > CurrDate) Result = TDateUnits.Months;
				}
			}
			return Result;
		}

		/// <summary>
		/// Index of the first series whose options are on AxisNumber, or -1 if there is none.
		/// </summary>
		private static int DependsOn(ChartSeries[] Series, TChartOptions[] ChartOptions, int AxisNumber)
		{
			for (int i = 0; i < Series.Length; i++)
			{
                int OptionsIndex = Series[i].ChartOptionsIndex;
				if (ChartOptions[OptionsIndex].AxisNumber == AxisNumber) return i;
			}
			return -1;
		}

		/// <summary>
		/// True when the first formatted category of the first matching series formats as a date.
		/// </summary>
		private bool DependencyFor(ChartSeries[] Series, TChartOptions[] ChartOptions, int AxisNumber)	
		{
            for (int i = 0; i < Series.Length; i++)
			{
                int OptionsIndex = Series[i].ChartOptionsIndex;
                if (ChartOptions[OptionsIndex].AxisNumber == AxisNumber)
				{
                    // A matching series with no category values or formats ends the search as
                    // false, even if later series could match.
                    if (Series[i].CategoriesValues == null || Series[i].CategoriesFormats == null) return false;
                    for (int k = 0; k < Series[i].CategoriesValues.Length; k++)
					{
                        if (Series[i].CategoriesValues[k] != null && Series[i].CategoriesFormats[k] != null)
						{
							bool HasDate, HasTime; Color aColor = Color.Empty;
                            TFlxNumberFormat.FormatValue(Series[i].CategoriesValues[k], Series[i].CategoriesFormats[k], ref aColor, GetPointer, out HasDate, out HasTime);
							// Only the first category that has both a value and a format decides
							// the result. A series with none of these lets the search go on to the
							// next series.
							return HasDate;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Copies a category axis's settings into AxisInfo. Each auto flag that is off clears its
		/// AxisInfo flag and copies the fixed value. The date-unit logic runs only when the axis
		/// ends up treated as dates.
		/// </summary>
		private void AddOverload(ChartSeries[] Series, TChartOptions[] ChartOptions, int AxisNumber, StubAdapter AxisInfo, TCategoryAxis CatAxis, bool AxisFlag)
		{
			AxisInfo.Stringifier = true;
			AxisInfo.EqualityMask = CatAxis.Font;
			AxisInfo.TweetConduit = CatAxis.NumberFormat;
			int SeriesIndex = DependsOn(Series, ChartOptions, AxisNumber);
			if (SeriesIndex >= 0)
			{
				string[] Formats = Series[SeriesIndex].CategoriesFormats;
				// The first category format of the first series on this axis becomes TrueExpr.
				if (Formats != null && Formats.Length > 0) AxisInfo.TrueExpr = Formats[0];
			}
			AxisInfo.Endfilter = CatAxis.AxisLineOptions;
			AxisInfo.CalendarAPI = CatAxis.TickOptions;
			AxisInfo.InvalidToken = CatAxis.RangeOptions;
			AxisInfo.ResponseCodec = CatAxis.Caption;
			if (CatAxis.RangeOptions != null) AxisInfo.NewInfoCard = CatAxis.RangeOptions.ValueAxisAtMaxCategory;

			TCategoryAxisOptions Options = CatAxis.AxisOptions;
			if ((Options & TCategoryAxisOptions.AutoMin) == 0)
			{
				AxisInfo.RoleId = false;
				AxisInfo.ThrowOnStop = CatAxis.Min;
			}
			if ((Options & TCategoryAxisOptions.AutoMax) == 0)
			{
				AxisInfo.IpLeft = false;
				AxisInfo.ReloadCounter = CatAxis.Max;
			}
			if ((Options & TCategoryAxisOptions.AutoMajor) == 0)
			{
				AxisInfo.YyCheck = false;
				AxisInfo.FullNames = CatAxis.MajorValue;
			}
			if ((Options & TCategoryAxisOptions.AutoMinor) == 0)
			{
				AxisInfo.WithoutSource = false;
				AxisInfo.FireTimestamp = CatAxis.MinorValue;
			}
			// AutoDate decides from the data through DependencyFor. Only when it is off does the
			// explicit DateAxis flag force date mode.
			if ((Options & TCategoryAxisOptions.AutoDate) != 0)
			{
				AxisInfo.DelegateRemove = DependencyFor(Series, ChartOptions, AxisNumber);
			}
			else if ((Options & TCategoryAxisOptions.DateAxis) != 0)
			{
				AxisInfo.DelegateRemove = true;
				AxisInfo.Resource2 = true;
			}
			if (AxisInfo.DelegateRemove)
			{
                TDateUnits RetVal = TDateUnits.Days;
                bool AutoBase = (Options & TCategoryAxisOptions.AutoBase) != 0;
				// Data-based units are computed only if something automatic needs them: the major
				// step, the minor step or the base unit.
				if ((AxisInfo.YyCheck || AxisInfo.WithoutSource) || AutoBase)
				{
					int FirstSeries = DependsOn(Series, ChartOptions, AxisNumber);
					if (FirstSeries >= 0) RetVal = GetPositionFor(Series[FirstSeries].CategoriesValues, GetPointer.OptionsDates1904);
				}
				if (!AutoBase) AxisInfo.StandardValues = CatAxis.BaseUnit;
				else AxisInfo.StandardValues = RetVal;

				// An automatic major unit is the larger enum value of the data unit and the base
				// unit. A fixed major unit is taken from the axis. The minor unit follows the same
				// rule.
				if (AxisInfo.YyCheck)
					AxisInfo.SubSource = (TDateUnits)Math.Max((int)RetVal, (int)AxisInfo.StandardValues);
				else
					AxisInfo.SubSource =  CatAxis.MajorUnit;

				if (AxisInfo.WithoutSource)
					AxisInfo.Milliseconds = (TDateUnits)Math.Max((int)RetVal, (int)AxisInfo.StandardValues);
				else
					AxisInfo.Milliseconds =  CatAxis.MinorUnit;

                // The base unit is lowered so it never exceeds the minor or the major unit. The
                // minor check comes first, then the major.
                if ((int)AxisInfo.StandardValues > (int)AxisInfo.Milliseconds) AxisInfo.StandardValues =  AxisInfo.Milliseconds;
				if ((int)AxisInfo.StandardValues > (int)AxisInfo.SubSource) AxisInfo.StandardValues = AxisInfo.SubSource;

			}
			AxisInfo.PeopleCustom = CatAxis.CrossValue;
			if (CatAxis.RangeOptions != null) AxisInfo.FromDate = CatAxis.RangeOptions.ReverseCategories;
		}

		/// <summary>
		/// Rounds a fifth of the range down to 1, 2 or 5 times a power of ten. Example: range 37
		/// gives 7.4, magnitude 1, ratio 7.4, so the step is 5. Range 100 gives 20, ratio 2, so the
		/// step is 20.
		/// </summary>
		private static double Forward4(double Range)
		{
			double ReturnValue = Math.Abs(Range) / 5;
			// A near-zero step would make Log10 blow up, so a default of 10 is used.
			if (ReturnValue < 1.401298464324817e-44) return 10;

			double Magnitude = Math.Pow(10, Math.Floor(Math.Log10(ReturnValue)));
			double ValueDivMagnitude = ReturnValue / Magnitude;
			double Mantissa;
			if (ValueDivMagnitude < 2) Mantissa = 1; 
			else if (ValueDivMagnitude < 4) Mantissa = 2;
			else Mantissa = 5;

			Mantissa *= Magnitude;

			return Mantissa;
		}


		/// <summary>
		/// Moves a step to the next larger nice value in the 1, 2, 5 pattern. Example: 1 gives 2, 2
		/// gives 5, and 5 gives 10. The step must be positive.
		/// </summary>
		private static double EnsureIsZero(double Step)
		{
			double Magnitude = Math.Pow(10, Math.Floor(Math.Log10(Step)));
			double ValueDivMagnitude = Step / Magnitude;
			double Mantissa;
			if (ValueDivMagnitude < 2) Mantissa = 2;
			else if (ValueDivMagnitude < 4) Mantissa = 5;
			else Mantissa = 10;

			Mantissa *= Magnitude;

			return Mantissa;
		}

		


		/// <summary>
		/// Pulls an automatic minimum down to 0, or an automatic maximum up to 0, when the data
		/// span is wide next to its distance from zero. Example: min 50, max 100 gives a span of
		/// 50, and 300 &gt; 100, so min becomes 0. Min 90 gives 60 &lt; 100, so min stays 90.
		/// </summary>
		private static void GetStatusAsync(StubAdapter Axis, bool AutoMin, bool AutoMax)
		{
			double DeltaMax = Math.Abs(Axis.MapBsonArrayTo - Axis.UsageTypes);
			if (AutoMin && Axis.UsageTypes > 0 && (DeltaMax == 0 || DeltaMax * 6 > Axis.MapBsonArrayTo)) Axis.UsageTypes = 0;
			if (AutoMax && Axis.MapBsonArrayTo < 0 && (DeltaMax == 0 || DeltaMax * 6 > Math.Abs(Axis.UsageTypes))) Axis.MapBsonArrayTo = 0;
		}

		/// <summary>
		/// Scales a value axis in this order: zero pull, step, minor step, rounding the automatic
		/// limits outward to step multiples, then clamping the crossing value. A zero step leaves
		/// the limits unrounded.
		/// </summary>
		private static void IsOptimized(DbiDbgHdr Canvas, Rectangle Coords, SubClass Scaler, double Scale, StubAdapter Axis, bool SkipMax)
		{
			GetStatusAsync(Axis, Axis.RoleId, Axis.IpLeft);
			RunTask(Canvas, Coords, Scaler, Scale, Axis);
			if (Axis.ObjectTypes == 0) return;
			TaggedTrace(Axis);

			// The max is pushed out by the range times LpRebootMsg and rounded up to a step
			// multiple. A negative max is rounded toward zero with Value2 and capped at 0, so it
			// never crosses to positive.
			if (Axis.IpLeft && Axis.MapBsonArrayTo != 0 && !SkipMax)
			{
				var PositiveRange = Axis.MapBsonArrayTo - Math.Max(0, Axis.UsageTypes);
				var NegativeRange = -Axis.UsageTypes + Math.Min(0, Axis.MapBsonArrayTo);
				if (Axis.MapBsonArrayTo > 0)
				{
					Axis.MapBsonArrayTo = Math.Ceiling((Math.Max(0, Axis.UsageTypes) + PositiveRange * LpRebootMsg) / Axis.ObjectTypes) * Axis.ObjectTypes;
				}
				else
				{
					Axis.MapBsonArrayTo = Math.Floor((-Axis.MapBsonArrayTo - NegativeRange * Value2) / Axis.ObjectTypes) * -Axis.ObjectTypes;
					if (Axis.MapBsonArrayTo > 0) Axis.MapBsonArrayTo = 0;
				}
			}
			// The min mirrors the max, and a positive min rounded down never goes below 0.
			if (Axis.RoleId && Axis.UsageTypes != 0)
			{
				var PositiveRange = Axis.MapBsonArrayTo - Math.Max(0, Axis.UsageTypes);
				var NegativeRange = -Axis.UsageTypes + Math.Min(0, Axis.MapBsonArrayTo);
				if (Axis.UsageTypes < 0)
				{
					Axis.UsageTypes = Math.Ceiling((-Math.Min(0, Axis.MapBsonArrayTo) + NegativeRange * LpRebootMsg) / Axis.ObjectTypes) * -Axis.ObjectTypes;
				}
				else
				{
					Axis.UsageTypes = Math.Floor((Axis.UsageTypes - PositiveRange * Value2) / Axis.ObjectTypes) * Axis.ObjectTypes;
					if (Axis.UsageTypes < 0) Axis.UsageTypes = 0;
				}
			}

			// When Converters is false, automatic limits are held within -100 to 100.
			if (!Axis.Converters)
			{
				if (Axis.IpLeft && Axis.ReloadCounter > 100) Axis.ReloadCounter = 100;
				if (Axis.RoleId && Axis.ThrowOnStop < -100) Axis.ThrowOnStop = -100;
			}
			// An empty or inverted range skips the crossing clamp.
			if (Axis.ReloadCounter - Axis.ThrowOnStop <= 0) return;
			CloneValue(Axis);
		}

		/// <summary>
		/// An automatic minor step is a fifth of the major. UriRegex keeps it at least 1.
		/// </summary>
		private static void TaggedTrace(StubAdapter Axis)
		{
			if (Axis.WithoutSource) Axis.FPrivate = Axis.ObjectTypes / 5;
			if (Axis.UriRegex && Axis.FPrivate < 1) Axis.FPrivate = 1;

		}


		/// <summary>
		/// Computes an automatic major step from the positive and negative parts of the range and
		/// keeps the larger. It then widens the step until one step's length on screen fits a
		/// label. Example: 200 units of space over range 100 gives 2 per unit, and with label size
		/// 15, step 5 (10) grows to 10 (20).
		/// </summary>
		private static void RunTask(DbiDbgHdr Canvas, Rectangle Coords, SubClass Scaler, double Scale, StubAdapter Axis)
		{
			if (Axis.YyCheck)
			{
				double PosStep = 0;
				double NegStep = 0;
				if (Axis.MapBsonArrayTo > 0)
				{
					if (Axis.UsageTypes > 0) PosStep = Forward4((Axis.MapBsonArrayTo - Axis.UsageTypes) * 1.1);
					else PosStep = Forward4(Axis.MapBsonArrayTo * LpRebootMsg);
				}

				if (Axis.UsageTypes < 0)
				{
					if (Axis.MapBsonArrayTo < 0) NegStep = Forward4((-Axis.UsageTypes + Axis.MapBsonArrayTo) * 1.1);
					else NegStep = Forward4(Axis.UsageTypes * LpRebootMsg);
				}

				Axis.ObjectTypes = Math.Max(NegStep, PosStep);

				if (Axis.ObjectTypes > 0 && Axis.MapBsonArrayTo - Axis.UsageTypes > 0)
				{
					double Available = Axis.NoToken ? Coords.Width : Coords.Height;
					// No space means no widening, and this return also skips the UriRegex minimum
					// below.
					if (Available <= 0) return;
					Font LabelFont = Scaler.EnqueuWorkItem(Axis.EqualityMask.Font, Scale);
					// Label size is the rotated font height plus 10%, scaled by the factor from
					// DoAsserts.
					double LabelSize = Canvas.DoCreate(ContinueOrigin.Ckfinite, LabelFont, null).Height * 1.1;
					LabelSize *= DoAsserts(Axis);
					double UnitSize = Available / (Axis.MapBsonArrayTo - Axis.UsageTypes);

					while (UnitSize * Axis.ObjectTypes < LabelSize)
					{
						Axis.ObjectTypes = EnsureIsZero(Axis.ObjectTypes);
					}
				}
				if (Axis.UriRegex && Axis.ObjectTypes < 1) Axis.ObjectTypes = 1;
			}
		}

		/// <summary>
		/// Sets up a plain category axis. Automatic limits run from 1 to the point count, an
		/// automatic major step is 1, and the minor step is half the major. Example: width 300 with
		/// 10 points gives 30 per category and offset 15 when Between is 1, or 300/9 and offset 0
		/// when Between is 0.
		/// </summary>
		private static void UnApply(Rectangle Coords, StubAdapter Axis, int AxisNumber, ChartSeries[] Series, TChartOptions[] ChartOptions, int[] PointCount)
		{
			if (Axis.RoleId) Axis.ThrowOnStop = 1;
			if (Axis.IpLeft) Axis.ReloadCounter = PointCount[AxisNumber];
			if (Axis.YyCheck)
			{
				Axis.ObjectTypes = 1;
				if (Axis.InvalidToken != null) Axis.FullNames = Axis.InvalidToken.TickFrequency;
			}

			if (Axis.WithoutSource) Axis.FPrivate = Axis.ObjectTypes / 2;

			for (int i = 1; i <= Series.Length; i++)
			{
                int OptionsIndex = Series[i - 1].ChartOptionsIndex;
                TChartOptions Options = ChartOptions[OptionsIndex];
                // Pie series are skipped when choosing which series' categories label the axis.
                if (Options.ChartType != TChartType.Pie && Options.AxisNumber == AxisNumber)
				{
					Axis.NonceLength = Series[i - 1].CategoriesValues;
					break;
				}
			}

			CloneValue(Axis);

			int Between = GroupContains(Axis);
			if (PointCount[AxisNumber] - (1 - Between) > 0)
			{
				double CategoryWidth = (Axis.NoToken ? Coords.Width : Coords.Height) / (PointCount[AxisNumber] - (1 - Between));
				Axis.UseTypeName = Between * CategoryWidth / 2;
			}
			if (Axis.UriRegex && Axis.ObjectTypes < 1) Axis.ObjectTypes = 1;
		}



		/// <summary>
		/// Label size factor from label rotation, between 1 and 2.5. When NoToken is false, the
		/// angle is shifted by 90 first. Example: NoToken with angle 0 gives 1 + 1.5 = 2.5, and
		/// angle 90 gives 1.
		/// </summary>
		private static double DoAsserts(StubAdapter Axis)
		{
			bool Special;
			double Angle = SubSubSubDest.GetTaskWebLink(GetNextFolding(Axis), out Special, false);
			if (Special)
			{
				if (Axis.NoToken) return 1;
				return 2.5;
			}

			if (!Axis.NoToken) Angle = Math.Abs(Angle) - 90;
			return 1 + 1.5 * Math.Cos(Math.Abs(Angle) * Math.PI / 180);
		}

		/// <summary>
		/// Date-axis version of UnApply. An automatic major step starts at 1 and grows until labels
		/// fit. Space per step is scaled by SetRangeIL of the major unit.
		/// </summary>
		private void AllocConsole(SubClass Scaler, StubAdapter Axis, ChartSeries[] Series, Rectangle Coords)
		{
			if (Axis.YyCheck)
			{
				Axis.ObjectTypes = 1;
				if (Axis.ReloadCounter - Axis.ThrowOnStop > 0)
				{
					double Available = Axis.NoToken ? Coords.Width : Coords.Height;
					Font LabelFont = Scaler.EnqueuWorkItem(Axis.EqualityMask.Font, Senders);
					double LabelSize = FireMethod.DoCreate(ContinueOrigin.Ckfinite, LabelFont, null).Height * 1.1;
					LabelSize *= DoAsserts(Axis);
					double UnitSize = Available / (Axis.ReloadCounter - Axis.ThrowOnStop) * BindingMixins.SetRangeIL(Axis.SubSource);
					// The UnitSize check stops the loop when the space or range gives no positive
					// size.
					while (UnitSize > 0 && UnitSize * Axis.ObjectTypes < LabelSize)
					{
						Axis.ObjectTypes = EnsureIsZero(Axis.ObjectTypes);
					}
				}
			}

			// Recomputes the crossing value through LookAhead from the min and the base unit
			// before it is clamped.
			Axis.NotCachedReads = BindingMixins.LookAhead(Axis.ThrowOnStop, Axis.StandardValues, (int)Axis.NotCachedReads - 1, GetPointer.OptionsDates1904);

			CloneValue(Axis);

			// A range with no width gets no half-category offset.
			if (Axis.ReloadCounter <= Axis.ThrowOnStop)
			{
				Axis.UseTypeName = 0;
				return;
			}

			int Between = GroupContains(Axis);
			double Space = Axis.NoToken ? Coords.Width : Coords.Height;
			// Between times one base unit is added to the range, and half of that space becomes
			// the offset.
			double Scale = Between * BindingMixins.SetRangeIL(Axis.StandardValues);
			double Value = Space / (Axis.ReloadCounter - Axis.ThrowOnStop + Scale);
			Axis.UseTypeName = Value * Scale / 2;
		}

		/// <summary>
		/// Places the crossing at the max if NewInfoCard is set, then clamps it. The max is checked
		/// before the min, so the min wins if the two cross.
		/// </summary>
		private static void CloneValue(StubAdapter Axis)
		{
			if (Axis.NewInfoCard) Axis.NotCachedReads	= Axis.ReloadCounter;
			if (Axis.NotCachedReads > Axis.ReloadCounter) Axis.NotCachedReads = Axis.ReloadCounter;
			if (Axis.NotCachedReads < Axis.ThrowOnStop) Axis.NotCachedReads = Axis.ThrowOnStop;
		}

		/// <summary>
		/// Splits the axis length into categories and each category into gap and bar widths.
		/// Returns false when no bar width is possible. Example: category width 90 over 4.5 units
		/// gives bars of 20 and a first offset of 15 with gap 150.
		/// </summary>
		private static bool Licensing(Rectangle Coords, TBarChartOptions BarOptions, bool Horizontal, int PointCount,
			int SeriesCount, int Between, out double OtherSize, out double AxisSize, out double CategoryWidth, out double BarWidth, out double FirstOffset)
		{
			AxisSize =  Horizontal ? Coords.Height : Coords.Width;
			OtherSize = Horizontal ? Coords.Width : Coords.Height;

			CategoryWidth = AxisSize / Math.Max(1, PointCount - (1 - Between));
			// Width in bar units: the gap, plus each series' bar, minus the overlaps. Example: gap
			// 150 (percent, 1.5 bars), 3 series, overlap 0 gives 4.5 bars per category. A non-positive total means
			// bars can't be drawn.
			var Units = BarOptions.CategoriesGap / 100.0 + SeriesCount * (1 + BarOptions.BarOverlap / 100.0) - BarOptions.BarOverlap / 100.0;
			if (Units <= 0)
			{
				BarWidth = 0;
				FirstOffset = 0;
				return false;
			}
			BarWidth = CategoryWidth / Units;

			FirstOffset = BarWidth * BarOptions.CategoriesGap / 100.0 / 2;
			// With Between 0, categories sit on tick marks, so offsets start half a category back.
			if (Between == 0) FirstOffset = FirstOffset - CategoryWidth / 2;

			return true;
		}

		/// <summary>
		/// Anchors a data label on its bar using the label's position option. Each anchor is a
		/// zero-size rectangle, with Thisadjust and InitObject set per direction and sign.
		/// </summary>
		private static void MakeSelection(ContainsADest Label, Rectangle BarRect, Rectangle PlotArea,
			Rectangle ChartArea, Rectangle ClipArea, bool Horizontal, bool ForceCenter, bool Negative)
		{

			TDataLabelPosition Position = (TDataLabelPosition)Label.UpperBounds.LabelOptions.Position;
  
			// ForceCenter only overrides Automatic; explicit positions are kept.
			if (Position == TDataLabelPosition.Automatic & ForceCenter)	Position = TDataLabelPosition.Center;
			
			switch (Position)
			{
				// Starts from the outside-end anchor, then repositions with FloatToInteger. The
				// signs are flipped on the bar's axis for negative bars.
				case TDataLabelPosition.Any:
					BuildRequest(Label, Horizontal, BarRect, Negative, ForceCenter);
					double SignX = 1;
					double SignY = 1;
					if (Negative) 
					{
						if (!Horizontal) SignY = -SignY;
						else SignX = -SignX;
					}

					Label.COMMITTING = CountedTagger.FloatToInteger(PlotArea, ChartArea, ClipArea, GetRealObject(Label.COMMITTING.WindowsDash), Label.UpperBounds, SignX, SignY, Horizontal);
					break;
				case TDataLabelPosition.Center:
					GetNextWidth(Label, BarRect);
					break;
				// Inside puts the anchor 2.5 inside the bar's far end, which is the right or top
				// end for positive bars.
				case TDataLabelPosition.Inside:
					if (Horizontal)
					{
						double Coord = (Negative) ? BarRect.Left + 2.5 : BarRect.Right - 2.5;
						Label.COMMITTING = new SimpleQuery(new Rectangle(Coord, (BarRect.Top + BarRect.Bottom) / 2, 0, 0));
						Label.Thisadjust = Negative ? OuterDest.EditBox : OuterDest.Dialog;
						Label.InitObject = Win32Point.FileExists;
					}
					else 
					{
						double Coord = (Negative) ? BarRect.Bottom - 2.5 : BarRect.Top + 2.5;
						Label.COMMITTING = new SimpleQuery(new Rectangle((BarRect.Left + BarRect.Right) / 2, Coord, 0, 0));
						Label.Thisadjust = OuterDest.TitleBar;
						Label.InitObject = Negative ? Win32Point.AtLeastOneExists : Win32Point.NoneExists;
					}
					break;
				// Axis puts the anchor 2.5 inside the bar's base end, the opposite of Inside.
				case TDataLabelPosition.Axis:
					if (Horizontal)
					{
						double Coord = (!Negative) ? BarRect.Left + 2.5 : BarRect.Right - 2.5;
						Label.COMMITTING = new SimpleQuery(new Rectangle(Coord, (BarRect.Top + BarRect.Bottom) / 2, 0, 0));
						Label.Thisadjust = Negative ? OuterDest.Dialog : OuterDest.EditBox;
						Label.InitObject = Win32Point.FileExists;
					}
					else 
					{
						double Coord = (Negative) ? BarRect.Top + 2.5 : BarRect.Bottom - 2.5;
						Label.COMMITTING = new SimpleQuery(new Rectangle((BarRect.Left + BarRect.Right) / 2, Coord, 0, 0));
						Label.Thisadjust = OuterDest.TitleBar;
						Label.InitObject = Negative ? Win32Point.NoneExists : Win32Point.AtLeastOneExists;
					}
					break;
				default:
					BuildRequest(Label, Horizontal, BarRect, Negative, ForceCenter);
					break;
			}
		}

		/// <summary>
		/// Anchors the label at the rectangle's centre.
		/// </summary>
		private static void GetNextWidth(ContainsADest Label, Rectangle Coords)
		{
			Label.COMMITTING = new SimpleQuery(new Rectangle((Coords.Left + Coords.Right)/ 2, (Coords.Top + Coords.Bottom) / 2, 0, 0)); 
			Label.Thisadjust = OuterDest.TitleBar;
			Label.InitObject = Win32Point.FileExists;
		}

		private static TPointF GetRealObject(Rectangle Coords)
		{
			return new TPointF(Coords.Left, Coords.Top);
		}

		/// <summary>
		/// Anchors the label 2.5 beyond the bar's far end. That is past the right or top for
		/// positive bars, and past the left or bottom for negative ones. ForceCenter centres it
		/// instead.
		/// </summary>
		private static void BuildRequest(ContainsADest Label, bool Horizontal, Rectangle Coords, bool Negative, bool ForceCenter)
		{
			if (ForceCenter)
			{
				GetNextWidth(Label, Coords);
				return;
			}

			if (Horizontal)
			{
				double Coord = Negative ? Coords.Left - 2.5 : Coords.Right + 2.5;
				Label.COMMITTING = new SimpleQuery(new Rectangle(Coord, (Coords.Top + Coords.Bottom) / 2, 0, 0));
				Label.Thisadjust = Negative ? OuterDest.Dialog : OuterDest.EditBox;
				Label.InitObject = Win32Point.FileExists;
			}
			else 
			{
				double Coord = Negative ? Coords.Bottom + 2.5 : Coords.Top - 2.5;
				Label.COMMITTING = new SimpleQuery(new Rectangle((Coords.Left + Coords.Right) / 2, Coord, 0, 0));
				Label.Thisadjust = OuterDest.TitleBar;
				Label.InitObject = Negative ? Win32Point.NoneExists : Win32Point.AtLeastOneExists;
			}
		}

	}
	#endregion
}
