/*
 * Works out chart axis ranges, tick steps and label spacing for rendering. CheckCondition (value
 * axes) and SignRequest (category and date axes) copy the axis settings into a CompilerAssign
 * record; a cleared flag such as ContextMock2 or EmailTextBox marks a fixed minimum or maximum.
 * GetLength widens auto limits from the series category data. CreateApp, LookupToken and
 * MakeCaption then pick major and minor steps, round the ends and place the crossing value. The
 * steps use the 1-2-5 sequence of InformToken and HasAlias, grown until labels fit the measured
 * font height. NewDate must run after any range change so the crossing value stays inside the new
 * range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
   internal partial class SsaVariable : ImageState
   {
      #region Options and helper methods

      /// <summary>
      /// Merges the ranges of entries that share an axis with the first entry whose GetEventsInit
      /// is set (the primary). Entries of the same kind (both category or both not) widen the
      /// primary range and sync their counts in bb. Every qualifying entry then takes the primary
      /// range. Only a changed non-category primary gets its steps recomputed.
      /// </summary>
      private void TestDbMetadata(CompilerAssign[] aa, int[] bb, FlexCel.Core.ArraySeq ss, FlexCel.Core.TUIRectangle uu)
      {
         if (aa == null) return;
         // If no entry has GetEventsInit set, entry 0 stays the primary.
         int iAxis = 0;
         for (int i = 0; i < aa.Length; i++)
            if (aa[i].GetEventsInit)
            {
               iAxis = i;
               break;
            }
         bool changed = false;
         for (int i = 0; i < aa.Length; i++)
            if (aa[i].TimePrompt && i != iAxis && aa[i].GetEventsInit)
               if (aa[i].OwnerTree != 0 || aa[i].ExceptionRef != 0)
               {
                  // Only entries of the same kind as the primary may widen its range. Example:
                  // primary 0..50 and entry -10..40 give a primary of -10..50.
                  if (PushOptional(aa[i], aa[iAxis]))
                  {
                     if (aa[i].OwnerTree < aa[iAxis].OwnerTree)
                     {
                        aa[iAxis].OwnerTree = aa[i].OwnerTree;
                        changed = true;
                     }

                     if (aa[i].ExceptionRef > aa[iAxis].ExceptionRef)
                     {
                        aa[iAxis].ExceptionRef = aa[i].ExceptionRef;
                        changed = true;
                     }

                     // The counts are synced to the larger value in either direction, so both
                     // entries end up equal.
                     if (bb[i] > bb[iAxis])
                        bb[iAxis] = bb[i];
                     else if (bb[i] < bb[iAxis])
                        bb[i] = bb[iAxis];
                  }
                  // This runs even when PushOptional is false, so an entry of the other kind is
                  // still overwritten with the primary range.
                  aa[i].OwnerTree = aa[iAxis].OwnerTree;
                  aa[i].ExceptionRef = aa[iAxis].ExceptionRef;
               }

         //if one axis is secondary, we must extend all the secondary axis until both are equal.
         if (!changed || aa[iAxis].ClientCorrId) return;
         // Computes the major step from the new range, then the minor step only if a non-zero
         // major step came out.
         SetProcedures(StateClient, uu, ss, JsType, aa[iAxis]);
         if (aa[iAxis].EventB == 0) return;

         AsInt64Test(aa[iAxis]);
      }

      /// <summary>
      /// Returns true when both records have the same ClientCorrId value, that is, both category or
      /// both not.
      /// </summary>
      private static bool PushOptional(CompilerAssign aa, CompilerAssign bb)
      {
         if (aa.ClientCorrId)
            return bb.ClientCorrId;
         else
            return !bb.ClientCorrId;
      }

      /// <summary>
      /// Marks entry k so TestDbMetadata can pick it as the primary or as an entry to merge.
      /// </summary>
      private static void CloseEnum(CompilerAssign[] aa, FlexCel.Core.TBaseAxis tba, int k)
      {
         aa[k].GetEventsInit = true;
      }

      #endregion

      /// <summary>
      /// Scans every series drawn on axis DoNewLine and widens only the auto limits: ExceptionRef
      /// when EmailTextBox is set, OwnerTree when ContextMock2 is set. Category values that are not
      /// doubles are ignored.
      /// </summary>
      private static void GetLength(CompilerAssign ProcessId, FlexCel.Core.ChartSeries[] Quality, FlexCel.Core.TChartOptions[] TriggerKey, int DoNewLine, OuterDest MessageLog)
      {
         bool maxset = true;
         bool minset = true;
         // The series index is 1-based, so each access subtracts one.
         for (int iSeries = 1; iSeries <= Quality.Length; iSeries++)
         {
            int iType = Quality[iSeries - 1].ChartOptionsIndex;
            FlexCel.Core.TChartOptions co = TriggerKey[iType];
            if (AssertName(co.ChartType)) continue;
            if (co.AxisNumber != DoNewLine) continue;
            object[] catVals = Quality[iSeries - 1].CategoriesValues;
            if (catVals == null) continue;

            for (int i = 0; i < catVals.Length; i++)
            {
               if (catVals[i] is double)
               {
                  // The value is already a boxed double, so this only unboxes it.
                  double d = System.Convert.ToDouble(catVals[i], System.Globalization.CultureInfo.CurrentCulture);
                  // On a date axis the value is first converted by BindThenBy using the base unit
                  // in ConferenceInfo.
                  if (ProcessId.RpElement) d = MessageLog.BindThenBy(d, ProcessId.ConferenceInfo);
                  // On a log-scale axis, zero and negative values cannot be plotted and are
                  // skipped.
                  if (ProcessId.CommandCaches && d <= 0) continue;
                  double maxv = d, minv = d;
                  FlexCel.Core.TChartErrorBars ceb = Quality[iSeries - 1].HorizontalErrorBars;
                  // Error bars can push the point's own limits outward before they are compared
                  // with the axis limits.
                  Instantiate(i, ref maxv, ref minv, ceb);
                  // The first accepted value replaces whatever ExceptionRef held before; later
                  // values only raise it. Example: values 3, 7, 5 leave 7.
                  if (ProcessId.EmailTextBox) { if (maxset || maxv > ProcessId.ExceptionRef) { ProcessId.ExceptionRef = maxv; maxset = false; } }
                  if (ProcessId.ContextMock2) { if (minset || minv < ProcessId.OwnerTree) { ProcessId.OwnerTree = minv; minset = false; } }
               }
            }
         }
      }

      /// <summary>
      /// For StdDev bars the bounds are computed from eb.StdAvg and only widen max and min. For
      /// other bar types, max and min are replaced by the results for this point's own values. A
      /// null eb leaves both unchanged.
      /// </summary>
      private static void Instantiate(int pointIndex, ref double max, ref double min, TChartErrorBars eb)
      {
         if (eb != null)
         {
            if (eb.ErrorType == TChartErrorBarErrorType.StdDev)
            {
               double maxv = eb.SetPermissions(eb.StdAvg, pointIndex);
               if (maxv > max) max = maxv;
               double minv = eb.ReadBString(eb.StdAvg, pointIndex);
               if (minv < min) min = minv;
            }
            else
            {
               max = eb.SetPermissions(max, pointIndex);
               min = eb.ReadBString(min, pointIndex);
            }
         }
      }

      /// <summary>
      /// Fills a non-category record from a value axis or another TBaseAxis. Fixed limits and steps
      /// are copied in and their auto flags cleared. Auto ones are left for GetLength and the step
      /// code.
      /// </summary>
      private static void CheckCondition(bool Business, FlexCel.Core.ChartSeries[] StartColor, FlexCel.Core.TChartOptions[] PaintBrushes, int ShouldReset, CompilerAssign IndexName, FlexCel.Core.TBaseAxis InputItems)
      {
         IndexName.ClientCorrId = false; //Non category axis
         IndexName.DwSize = InputItems.Font;
         IndexName.FdStatic = InputItems.NumberFormat;
         // The first format string comes from the first series on this axis. Business chooses
         // category formats over data formats.
         int data = SendPlotPoints(StartColor, PaintBrushes, ShouldReset);
         if (data >= 0)
         {
            string[] strings = Business ? StartColor[data].CategoriesFormats : StartColor[data].DataFormats;
            if (strings != null && strings.Length > 0)
               IndexName.FixedYear = strings[0];
         }
         IndexName.LastWord = InputItems.AxisLineOptions;
         IndexName.CapturedName = InputItems.TickOptions;

         #region Values
         IndexName.NameEscaped = null;
         FlexCel.Core.TValueAxisOptions options = JoinStrings(InputItems);
         // Log scale is enabled only when a log base of at least 2 is also given.
         if ((options & FlexCel.Core.TValueAxisOptions.LogScale) != 0 && InputItems.LogBase >= 2)
         {
            IndexName.CommandCaches = true;
            IndexName.AttachButton = InputItems.LogBase;
         }
         // The crossing value starts at 0 and is replaced below only when the cross is not
         // automatic.
         IndexName.WriteCount3 = 0;
         IndexName.SpacesPath = (options & FlexCel.Core.TValueAxisOptions.MaxCross) != 0;
         IndexName.NumLdloc = InputItems.Caption;

         // The values are read even when all limits are automatic; each one is used only when its
         // auto bit is clear.
         SoftEncoder values = DoMouseMove(InputItems);
         if ((options & FlexCel.Core.TValueAxisOptions.AutoMin) == 0)
         {
            IndexName.ContextMock2 = false;
            IndexName.OwnerTree = values.Markup;
         }

         if ((options & FlexCel.Core.TValueAxisOptions.AutoMax) == 0)
         {
            IndexName.EmailTextBox = false;
            IndexName.ExceptionRef = values.MessageBuffer;
         }

         if ((options & FlexCel.Core.TValueAxisOptions.AutoMajor) == 0)
         {
            IndexName.ExcludeNancy = false;
            IndexName.CorStepper = values.BaseRuleSet;
         }

         if ((options & FlexCel.Core.TValueAxisOptions.AutoMinor) == 0)
         {
            IndexName.FixedText = false;
            IndexName.Restore = values.ChildSections;
         }

         if ((options & FlexCel.Core.TValueAxisOptions.AutoCross) == 0)
         {
            IndexName.OrderList = values.FtCreationTime;
         }

         if ((options & FlexCel.Core.TValueAxisOptions.Reverse) != 0)
            IndexName.NestedTypes = true;
         #endregion
      }

      /// <summary>
      /// Packs max, min, major, minor and cross of a value or category axis. Any other axis type
      /// gives all zeros.
      /// </summary>
      private static SoftEncoder DoMouseMove(FlexCel.Core.TBaseAxis axis)
      {
         FlexCel.Core.TValueAxis valueAxis = axis as FlexCel.Core.TValueAxis;
         if (valueAxis != null)
            return new SoftEncoder(valueAxis.Max, valueAxis.Min, valueAxis.Major, valueAxis.Minor, valueAxis.CrossValue);

         FlexCel.Core.TCategoryAxis categoryAxis = axis as FlexCel.Core.TCategoryAxis;
         if (categoryAxis != null)
            return new SoftEncoder(categoryAxis.Max, categoryAxis.Min, categoryAxis.MajorValue, categoryAxis.MinorValue, categoryAxis.CrossValue);

         return new SoftEncoder(0, 0, 0, 0, 0);
      }

      /// <summary>
      /// Returns the options of a value axis directly. Category options are translated flag by
      /// flag, with AutoCrossDate becoming AutoCross. Any other axis gets automatic min, max, major
      /// and minor, with no cross, reverse or max-cross flags.
      /// </summary>
      private static FlexCel.Core.TValueAxisOptions JoinStrings(FlexCel.Core.TBaseAxis axis)
      {
         FlexCel.Core.TValueAxis valueAxis = axis as FlexCel.Core.TValueAxis;
         if (valueAxis != null)
            return valueAxis.AxisOptions;

         FlexCel.Core.TValueAxisOptions result = FlexCel.Core.TValueAxisOptions.None;
         FlexCel.Core.TCategoryAxis categoryAxis = axis as FlexCel.Core.TCategoryAxis;
         if (categoryAxis != null)
         {
            TCategoryAxisOptions cao = categoryAxis.AxisOptions;
            if ((cao & TCategoryAxisOptions.AutoMin) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoMin;
            if ((cao & TCategoryAxisOptions.AutoMax) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoMax;
            if ((cao & TCategoryAxisOptions.AutoMinor) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoMinor;
            if ((cao & TCategoryAxisOptions.AutoMajor) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoMajor;
            if ((cao & TCategoryAxisOptions.AutoCrossDate) != 0) result |= FlexCel.Core.TValueAxisOptions.AutoCross;
            if (categoryAxis.RangeOptions != null)
            {
               if (categoryAxis.RangeOptions.ReverseCategories) result |= FlexCel.Core.TValueAxisOptions.Reverse;
               if (categoryAxis.RangeOptions.ValueAxisAtMaxCategory) result |= FlexCel.Core.TValueAxisOptions.MaxCross;
            }
            return result;
         }

         result |= FlexCel.Core.TValueAxisOptions.AutoMax;
         result |= FlexCel.Core.TValueAxisOptions.AutoMinor;
         result |= FlexCel.Core.TValueAxisOptions.AutoMajor;
         result |= FlexCel.Core.TValueAxisOptions.AutoMin;
         return result;
      }

      #region Miscellaneous

      //I couldn't find how to get the real date axis min/max. Is not safe to put one year before and one year after, since it
      //may cause huge sparse ids. That's why I have tried to find the actual date range.
      private static TDateUnits EnsureSize(object[] cvv, bool t1904)
      {
         // With no values the finest unit, Days, is used.
         if (cvv == null) return TDateUnits.Days;
         System.Collections.Generic.List<double> lod = new System.Collections.Generic.List<double>();
         foreach (object o in cvv)
         {
            double d;
            // Only numeric entries count; blanks and text are dropped before sorting.
            if (FlexCel.Core.FlxUtils.IsValType<double>(o, out d)) lod.Add(d);
         }

         // Sorting makes each neighbour pair hold the smallest gaps the data has.
         lod.Sort();

         // Years is kept when there are fewer than two values, or when every gap is a year or
         // more.
         TDateUnits du = TDateUnits.Years;
         for (int i = 1; i < lod.Count; i++)
         {
            DateTime d1;
            DateTime d2;
            if (FlxDateTime.TryFromOADate(lod[i - 1], t1904, out d1) &&
                FlxDateTime.TryFromOADate(lod[i], t1904, out d2))
            {
               // Any neighbour pair closer than one month decides Days at once, duplicates
               // included. A gap under a year only lowers the result to Months. Example: dates in
               // January and March give Months. Pairs that cannot be converted to dates are
               // skipped.
               if (d1.AddMonths(1) > d2) return TDateUnits.Days;
               if (d1.AddYears(1) > d2) du = TDateUnits.Months;
            }
         }

         return du;
      }

      #endregion

      /// <summary>
      /// Returns the index of the first series whose options point at axis HoistedThis, or -1 when
      /// none does.
      /// </summary>
      private static int SendPlotPoints(FlexCel.Core.ChartSeries[] Verbose, FlexCel.Core.TChartOptions[] ItemsSource, int HoistedThis)
      {
          for (int iSeries = 0; iSeries < Verbose.Length; iSeries++)
          {
              int iType = Verbose[iSeries].ChartOptionsIndex;
              if (ItemsSource[iType].AxisNumber == HoistedThis)
              {
                  return iSeries;
              }
          }
          return -1;
      }

      #region Scaling

      /// <summary>
      /// Decides date-axis auto-detection from the first category on this axis that has both a
      /// value and a format. IListSetItem reports whether that cell formats as a date. A matching
      /// series with a null values or formats array ends the search with false.
      /// </summary>
      private bool ToParseable(FlexCel.Core.ChartSeries[] IsInt32, FlexCel.Core.TChartOptions[] MaximumValue, int SecondOne)
      {
          for (int iSeries = 0; iSeries < IsInt32.Length; iSeries++)
          {
              int iType = IsInt32[iSeries].ChartOptionsIndex;
              if (MaximumValue[iType].AxisNumber == SecondOne)
              {
                  if (IsInt32[iSeries].CategoriesValues == null || IsInt32[iSeries].CategoriesFormats == null) return false;
                  for (int j = 0; j < IsInt32[iSeries].CategoriesValues.Length; j++)
                  {
                      if (IsInt32[iSeries].CategoriesValues[j] != null && IsInt32[iSeries].CategoriesFormats[j] != null)
                      {
                          bool isDate, isString;
                          TUIColor color = TUIColor.Empty;
                          int nSections;

                          IListSetItem(IsInt32[iSeries].CategoriesValues[j],
                              IsInt32[iSeries].CategoriesFormats[j], ref color, CharSetUnicode, out isDate, out isString, out nSections,
                              CharSetUnicode != null && CharSetUnicode.HideZeroValues);
                          // Only the first usable category is checked; the rest do not affect the
                          // result.
                          return isDate;
                      }
                  }
              }
          }
          return false;
      }

      /// <summary>
      /// Fills a category-axis record. It copies fixed limits and steps, then decides whether the
      /// axis is a date axis. For date axes it chooses the base, major and minor time units.
      /// </summary>
      private void SignRequest(FlexCel.Core.ChartSeries[] ArrowVisible, FlexCel.Core.TChartOptions[] GlobalSettings, int PersistNull, CompilerAssign Battery, FlexCel.Core.TCategoryAxis InputItems, bool ScheduledItems)
      {
         // Marks the record as a category axis, the flag PushOptional and TestDbMetadata compare.
         Battery.ClientCorrId = true;
         Battery.DwSize = InputItems.Font;
         Battery.FdStatic = InputItems.NumberFormat;

         #region Category Axis
         int data = SendPlotPoints(ArrowVisible, GlobalSettings, PersistNull);
         if (data >= 0)
         {
            string[] strings = ArrowVisible[data].CategoriesFormats;
            if (strings != null && strings.Length > 0 )
               Battery.FixedYear = strings[0];
         }
         Battery.LastWord = InputItems.AxisLineOptions;
         Battery.CapturedName = InputItems.TickOptions;
         Battery.NameEscaped = InputItems.RangeOptions;
         Battery.NumLdloc = InputItems.Caption;

         if (InputItems.RangeOptions != null)
            Battery.SpacesPath = InputItems.RangeOptions.ValueAxisAtMaxCategory;

         if ((InputItems.AxisOptions & TCategoryAxisOptions.AutoMin) == 0)
         {
            Battery.ContextMock2 = false;
            Battery.OwnerTree = InputItems.Min;
         }

         if ((InputItems.AxisOptions & TCategoryAxisOptions.AutoMax) == 0)
         {
            Battery.EmailTextBox = false;
            Battery.ExceptionRef = InputItems.Max;
         }

         if ((InputItems.AxisOptions & TCategoryAxisOptions.AutoMajor) == 0)
         {
            Battery.ExcludeNancy = false;
            Battery.CorStepper = InputItems.MajorValue;
         }

         if ((InputItems.AxisOptions & TCategoryAxisOptions.AutoMinor) == 0)
         {
            Battery.FixedText = false;
            Battery.Restore = InputItems.MinorValue;
         }

         // AutoDate detects date mode from the first category's format. DateAxis forces date mode
         // and also sets InlineElement.
         if ((InputItems.AxisOptions & TCategoryAxisOptions.AutoDate) != 0)
         {
            Battery.RpElement = ToParseable(ArrowVisible, GlobalSettings, PersistNull);
         }
         else if ((InputItems.AxisOptions & TCategoryAxisOptions.DateAxis) != 0)
         {
            Battery.RpElement = true;
            Battery.InlineElement = true;
         }
         #endregion

         #region Date Axis
         if (Battery.RpElement)
         {
           // Days is the fallback when neither a step nor the base is automatic, or when no series
           // is on the axis.
           TDateUnits dateAxisUnits = TDateUnits.Days;
           bool autoBase = (InputItems.AxisOptions & TCategoryAxisOptions.AutoBase) != 0;
            // Units are estimated from the data only when the major step, minor step or base unit
            // is automatic.
            if ((Battery.ExcludeNancy || Battery.FixedText ) ||
               autoBase)
            {
               int data1 = SendPlotPoints(ArrowVisible, GlobalSettings, PersistNull);
               if (data1 >= 0)
               {
                  dateAxisUnits = EnsureSize(ArrowVisible[data1].CategoriesValues, CharSetUnicode.OptionsDates1904);
               }
            }

            if (!autoBase) Battery.ConferenceInfo = InputItems.BaseUnit;
            else Battery.ConferenceInfo = dateAxisUnits;

            // An auto step takes whichever of the estimated and base units has the larger enum
            // value.
            if (Battery.ExcludeNancy)
               Battery.QuotedString = (TDateUnits)(System.Math.Max((int)dateAxisUnits, (int)Battery.ConferenceInfo));
            else
               Battery.QuotedString = InputItems.MajorUnit;

            if (Battery.FixedText)
               Battery.Insert = (TDateUnits)(System.Math.Max((int)dateAxisUnits, (int)Battery.ConferenceInfo));
            else
               Battery.Insert = InputItems.MinorUnit;

            // The base unit is lowered so it never exceeds the minor or major unit.
            if (Battery.ConferenceInfo > Battery.Insert) Battery.ConferenceInfo = Battery.Insert;
            if (Battery.ConferenceInfo > Battery.QuotedString) Battery.ConferenceInfo = Battery.QuotedString;
         }
         #endregion

         Battery.WriteCount3 = InputItems.CrossValue;
         if (InputItems.RangeOptions != null)
            Battery.NestedTypes = InputItems.RangeOptions.ReverseCategories;
      }

      #endregion

      /// <summary>
      /// Picks a first major step of about a fifth of the range, rounded down to 1, 2 or 5 times a
      /// power of ten. Example: range 37 gives 7.4, hence 5; range 130 gives 26, hence 20. A range
      /// too small for a logarithm returns 10.
      /// </summary>
      private static double InformToken(double Branch)
      {
          double rawIncrement = System.Math.Abs(Branch) / 5d; //rangeIncrements before we round it up.
          if (rawIncrement < 1.401298464324817e-44) return 10;

          double magnitude = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(rawIncrement)));
          double residual = rawIncrement / magnitude;
          double rangeIncrement;
          if (residual < 2)
              rangeIncrement = 1;
          else if (residual < 4)
              rangeIncrement = 2;
          else
              rangeIncrement = 5;

          rangeIncrement = rangeIncrement * magnitude;

          return rangeIncrement;
      }


      /// <summary>
      /// Returns the next step in the 1-2-5 sequence: 1 becomes 2, 2 becomes 5, 5 becomes 10.
      /// Example: 20 has magnitude 10 and residual 2, so it gives 50. The input must be positive
      /// for the logarithm to be defined.
      /// </summary>
      private static double HasAlias(double LocationEvent)
      {
          double magnitude = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(LocationEvent)));
          double residual = LocationEvent / magnitude;
          double rangeIncrement;
          if (residual < 2)
              rangeIncrement = 2;
          else if (residual < 4)
              rangeIncrement = 5;
          else
              rangeIncrement = 10;

          rangeIncrement = rangeIncrement * magnitude;

          return rangeIncrement;
      }


      /// <summary>
      /// Pulls an auto limit to zero when the data spread is large next to it. Example: InitCount
      /// 20 and LogUserName 60 give range 40; 240 &gt; 60, so InitCount becomes 0. With InitCount
      /// 50 the range is 10 and 60 is not above 60, so 50 is kept. The negative side is handled the
      /// same way for LogUserName.
      /// </summary>
      private static void FirstReadMore(CompilerAssign StaticName, bool LogsDirectory, bool ExpiredMessage)
      {
         double range = Math.Abs(StaticName.LogUserName - StaticName.InitCount);
         if (LogsDirectory)
         {
            if (StaticName.InitCount > 0)
               if (range == 0 || range * 6 > StaticName.LogUserName) StaticName.InitCount = 0;
         }

         if (ExpiredMessage)
         {
            if (StaticName.LogUserName < 0)
               if (range == 0 || range * 6 > Math.Abs(StaticName.InitCount)) StaticName.LogUserName = 0;
         }
      }


      /// <summary>
      /// Runs the whole numeric-axis pass in order. It anchors limits to zero, picks the major and
      /// minor steps, rounds the auto ends outward to whole steps, caps them and places the cross.
      /// Each stage reads the values set by the one before.
      /// </summary>
      private static void CreateApp(FlexCel.Core.IFlxGraphics HmacLength, FlexCel.Core.TUIRectangle AutoHideDelay,
         FlexCel.Core.ArraySeq GroupHeight, double LastUsedAt, CompilerAssign FlyWeight, bool MarshalInfo)
      {
         // PluginsPath turns off the headroom factors: with 1 and 0 the maximum rounds up to the
         // next step and the minimum rounds toward zero.
         double topMajorFactorTemp = FlyWeight.PluginsPath ? 1 : ReaderType;
         double topMinorFactorTemp = FlyWeight.PluginsPath ? 0 : MessageLength;

         FirstReadMore(FlyWeight, FlyWeight.ContextMock2, FlyWeight.EmailTextBox);

         SetProcedures(HmacLength, AutoHideDelay, GroupHeight, LastUsedAt, FlyWeight);
         // Without a major step nothing can be rounded, so the rest of the pass is skipped.
         if (FlyWeight.EventB == 0) return;
         AsInt64Test(FlyWeight);

         if (FlyWeight.EmailTextBox && FlyWeight.LogUserName != 0 && !MarshalInfo)
         {
            double sMax = FlyWeight.LogUserName - Math.Max(0, FlyWeight.InitCount);
            double sMin = -FlyWeight.InitCount + Math.Min(0, FlyWeight.LogUserName);

            if (FlyWeight.LogUserName > 0)
               FlyWeight.LogUserName = Math.Ceiling((Math.Max(0, FlyWeight.InitCount) + sMax * topMajorFactorTemp) / FlyWeight.EventB) * FlyWeight.EventB;
            else
            {
               // A negative maximum is rounded toward zero using the minor factor. It is capped at
               // 0 so the rounding cannot make it positive. Example with factor 0: -13 and step 5
               // give floor(2.6) * -5 = -10.
               FlyWeight.LogUserName = Math.Floor((-FlyWeight.LogUserName - sMin * topMinorFactorTemp) / FlyWeight.EventB) * -FlyWeight.EventB;
               if (FlyWeight.LogUserName > 0) FlyWeight.LogUserName = 0;
            }
         }

         if (FlyWeight.ContextMock2 && FlyWeight.InitCount != 0)
         {
            // These are recomputed from the maximum already rounded above, so the two ends are
            // rounded in that order.
            double sMax = FlyWeight.LogUserName - Math.Max(0, FlyWeight.InitCount);
            double sMin = -FlyWeight.InitCount + Math.Min(0, FlyWeight.LogUserName);

            if (FlyWeight.InitCount < 0)
               FlyWeight.InitCount = Math.Ceiling((-Math.Min(0, FlyWeight.LogUserName) + sMin * topMajorFactorTemp) / FlyWeight.EventB) * -FlyWeight.EventB;
            else
            {
               FlyWeight.InitCount = Math.Floor((FlyWeight.InitCount - sMax * topMinorFactorTemp) / FlyWeight.EventB) * FlyWeight.EventB;
               if (FlyWeight.InitCount < 0) FlyWeight.InitCount = 0;
            }
         }

         if (!FlyWeight.SessionKey)
         {
            // Unless SessionKey is set, the auto limits are held within -100 to 100.
            if (FlyWeight.EmailTextBox && FlyWeight.ExceptionRef > 100) FlyWeight.ExceptionRef = 100;
            if (FlyWeight.ContextMock2 && FlyWeight.OwnerTree < -100) FlyWeight.OwnerTree = -100;
         }

         // An empty or inverted range leaves the crossing value untouched.
         if (FlyWeight.ExceptionRef - FlyWeight.OwnerTree <= 0)
            return;

         NewDate(FlyWeight);
      }


      /// <summary>
      /// A log-scale axis never gets a minor step below 1.
      /// </summary>
      private static void AsInt64Test(CompilerAssign Supplier)
      {
         if (Supplier.FixedText) Supplier.TypeLayout = Supplier.EventB / 5; //Don't set min. It may produce overflow, max is better.
         if (Supplier.CommandCaches && Supplier.TypeLayout < 1) Supplier.TypeLayout = 1;
      }


      /// <summary>
      /// Chooses an automatic major step (only when ExcludeNancy is set). It starts from
      /// InformToken on the positive and negative parts of the range, then grows the step until one
      /// step spans enough pixels for a label. Example: 200 px over range 100 gives 2 px per unit;
      /// with 15 px needed, 5 (10 px) grows to 10 (20 px).
      /// </summary>
      private static void SetProcedures(FlexCel.Core.IFlxGraphics DataTypeValue, FlexCel.Core.TUIRectangle Wrapper,
          FlexCel.Core.ArraySeq ModulePath, double JsonResponses, CompilerAssign RandomBytes)
      {
         double topMajorFactorTemp = RandomBytes.PluginsPath ? 1 : ReaderType;
         double topMinorFactorTemp = RandomBytes.PluginsPath ? 0 : MessageLength;
         if (RandomBytes.ExcludeNancy)
         {
            double majorMax = 0;
            double majorMin = 0;
            if (RandomBytes.LogUserName > 0)
            {
               if (RandomBytes.InitCount > 0) majorMax = InformToken((RandomBytes.LogUserName - RandomBytes.InitCount) * (topMajorFactorTemp + topMinorFactorTemp));
               else majorMax = InformToken(RandomBytes.LogUserName * topMajorFactorTemp);
            }

            if (RandomBytes.InitCount < 0)
            {
               if (RandomBytes.LogUserName < 0)
                   majorMin = InformToken((-RandomBytes.InitCount + RandomBytes.LogUserName) * (topMajorFactorTemp + topMinorFactorTemp));
               else
                   majorMin = InformToken(RandomBytes.InitCount * topMajorFactorTemp);
            }

            // Taking the larger of the two estimates gives both sides of zero the same step.
            RandomBytes.EventB = Math.Max(majorMin, majorMax);

            if (RandomBytes.EventB > 0 && RandomBytes.LogUserName - RandomBytes.InitCount > 0)
            {
               double axisSize = RandomBytes.Deserialize ? Wrapper.Width : Wrapper.Height;
               // A zero-size axis returns here, before the log-scale step floor below is applied.
               if (axisSize <= 0) return;

               FlexCel.Core.TUIFont fc = ModulePath.CtorNullStore(RandomBytes.DwSize.Font, JsonResponses);
               // The space one label needs is the height of "M" in the axis font plus 10%, scaled
               // by TurnOffLogging.
               double  minAxisSpace = DataTypeValue.MeasureString(FlexCel.Core.TTextAndUnicodeInfo.M, fc, null).Height * 1.1;
               minAxisSpace *= TurnOffLogging(RandomBytes);

               // The loop runs only when range and step are positive, so pixPerUnit is positive
               // and each HasAlias call raises the step.
               double pixPerUnit = axisSize / (RandomBytes.LogUserName - RandomBytes.InitCount);

               //use ceiling, to make sure we have enough numbers.
               while (pixPerUnit * RandomBytes.EventB < minAxisSpace)
                  RandomBytes.EventB = HasAlias(RandomBytes.EventB);
            }
            if (RandomBytes.CommandCaches && RandomBytes.EventB < 1) RandomBytes.EventB = 1;
         }
      }

      /// <summary>
      /// Sets up a plain category axis, which counts categories from 1 to TileHeight[IsConstructor]
      /// in steps of 1 unless fixed values were given. It trims empty category columns from the
      /// first series, clamps the cross and sets AcceptValue.
      /// </summary>
      private static void LookupToken(FlexCel.Core.TUIRectangle JobStoreClass, CompilerAssign CairoColor, int IsConstructor, FlexCel.Core.ChartSeries[] ReceivedEvents, FlexCel.Core.TChartOptions[] FontWeight, int[] TileHeight)
      {
         if (CairoColor.ContextMock2)
            CairoColor.OwnerTree = 1; //Category axis start with 1

         if (CairoColor.EmailTextBox)
            CairoColor.ExceptionRef = TileHeight[IsConstructor];

         if (CairoColor.ExcludeNancy)
         {
            CairoColor.EventB = 1;
            if (CairoColor.NameEscaped != null)
               CairoColor.CorStepper = CairoColor.NameEscaped.TickFrequency;
         }

         // The minor step is half the major step.
         if (CairoColor.FixedText) CairoColor.TypeLayout = CairoColor.EventB / 2; //Don't set to min. It may produce overflow.

         #region Labels
         //Find maxLabels
         for (int iSeries = 1; iSeries <= ReceivedEvents.Length; iSeries++)
         {
            int iType = ReceivedEvents[iSeries - 1].ChartOptionsIndex;
            FlexCel.Core.TChartOptions co = FontWeight[iType];
            if (AssertName(co.ChartType)) continue;
            if (co.AxisNumber != IsConstructor) continue;

            // Only the first series drawn on this axis supplies the category labels; the loop
            // stops after it either way.
            object[,] catVals = CairoColor.ItemIdPrompt = CreateManager(ReceivedEvents[iSeries - 1].CategoriesValuesArray, out int catFirst, out int catLast);
            if (catVals == null) break;

            // Formats are cut to the same column range as the values, so label text and format
            // stay paired.
            CairoColor.YOrigin = AddPlugin(ReceivedEvents[iSeries - 1].CategoriesFormatsArray, catFirst, catLast);

            break;
         }
         NewDate(CairoColor);

         int nLabels = VerifyISeqCons(CairoColor);

         // Example: 4 categories and nLabels 1 give a divisor of 4; on a 400 px axis each slot is
         // 100 px and AcceptValue becomes 50.
         if (TileHeight[IsConstructor] - (1 - nLabels) > 0)
         {
            double axisSize = (CairoColor.Deserialize ? JobStoreClass.Width : JobStoreClass.Height) / (TileHeight[IsConstructor] - (1 - nLabels));
            CairoColor.AcceptValue = nLabels * axisSize / 2;
         }
         #endregion
         if (CairoColor.CommandCaches && CairoColor.EventB < 1) CairoColor.EventB = 1;
      }


      /// <summary>
      /// Trims leading and trailing empty columns and reports the first and last kept column. A
      /// null array gives 0 and 0.
      /// </summary>
      private static object[,] CreateManager(object[,] TextLength, out int TypeIsArray, out int ReadState)
      {
         if (TextLength == null)
         {
            TypeIsArray = 0;
            ReadState = 0;
            return TextLength;
         }

         TypeIsArray = CompileLayout(TextLength);
         ReadState = SetUser(TextLength);
         return PartialCycle(TextLength, TypeIsArray, ReadState);
      }


      /// <summary>
      /// Returns the first column holding any non-null cell, or the column count when all are
      /// empty.
      /// </summary>
      private static int CompileLayout(object[,] OwnerName)
      {
         for (int i = 0; i < OwnerName.GetLength(1); i++)
            if (!ResolveBase(OwnerName, i)) return i;
         return OwnerName.GetLength(1);
      }

      /// <summary>
      /// Returns the last column holding any non-null cell, or -1 when all are empty.
      /// </summary>
      private static int SetUser(object[,] CygwinPath)
      {
         for (int i = CygwinPath.GetLength(1) - 1; i >= 0; i--)
            if (!ResolveBase(CygwinPath, i)) return i;
         return -1;
      }

      private static object[,] PartialCycle(object[,] BufferedOutput, int IsComplex, int IsVariadic)
      {
         // An all-empty array has first > last and is returned unchanged. An array with nothing to
         // trim is also returned as is, without copying.
         if (BufferedOutput == null || IsComplex > IsVariadic) return BufferedOutput;
         if (IsComplex == 0 && IsVariadic == BufferedOutput.GetLength(1) - 1) return BufferedOutput;
         // Keeps every row and only the columns IsComplex..IsVariadic. Example: 5 columns with
         // first 1 and last 3 give 3 columns.
         object[,] ret = new object[BufferedOutput.GetLength(0), IsVariadic - IsComplex + 1];

         for (int j = 0; j < BufferedOutput.GetLength(0); j++)
         {
            for (int i = IsComplex; i <= IsVariadic; i++)
            {
               ret[j, i - IsComplex] = BufferedOutput[j, i];
            }
         }
         return ret;
      }
      /// <summary>
      /// Same column trim as PartialCycle, for the format strings, using the range found on the
      /// values array.
      /// </summary>
      private static string[,] AddPlugin(string[,] LocalTime, int Typename, int CausesDirty)
      {
         if (LocalTime == null || Typename > CausesDirty) return LocalTime;
         if (Typename == 0 && CausesDirty == LocalTime.GetLength(1) - 1) return LocalTime;
         string[,] ret = new string[LocalTime.GetLength(0), CausesDirty - Typename + 1];

         for (int j = 0; j < LocalTime.GetLength(0); j++)
         {
            for (int i = Typename; i <= CausesDirty; i++)
            {
               ret[j, i - Typename] = LocalTime[j, i];
            }
         }
         return ret;
      }
      /// <summary>
      /// True when every row is null in column MinimumLength.
      /// </summary>
      private static bool ResolveBase(object[,] AssistantLogo, int MinimumLength)
      {
         for (int i = 0; i < AssistantLogo.GetLength(0); i++)
            if (AssistantLogo[i, MinimumLength] != null) return false;
         return true;
      }

      /// <summary>
      /// Returns a label spacing factor from 1 to 2.5, taking f as degrees. Example: f 0 on a
      /// Deserialize axis gives 1 + 1.5 = 2.5. On the other axis kind, f is shifted by 90 first, so
      /// f 0 gives 1. When the angle is reported incomplete, fixed factors are used instead.
      /// </summary>
      private static double TurnOffLogging(CompilerAssign PresetBorder)
      {
         double f = TypeInfoSpecs.AddFileHandler(TestConversion(PresetBorder, out bool converted), out bool incomplete, false);
         if (incomplete)
         {
            if (PresetBorder.Deserialize) return 1;
            else return 2.5;
         }

         if (!PresetBorder.Deserialize) f -= 90;
         return 1 + 1.5 * System.Math.Abs(System.Math.Cos(f * System.Math.PI / 180));
      }

      /// <summary>
      /// Date-axis version of the step and label pass. It grows an auto major step from 1 until it
      /// fits, places the cross on a date boundary, and sets AcceptValue from the pixels the labels
      /// take.
      /// </summary>
      private void MakeCaption(FlexCel.Core.ArraySeq LParToken, CompilerAssign IsActive,
          FlexCel.Core.ChartSeries[] VisualTop, FlexCel.Core.TUIRectangle HasConstraints)
      {
         if (IsActive.ExcludeNancy)
         {
            IsActive.EventB = 1;
            if (IsActive.ExceptionRef - IsActive.OwnerTree > 0)
            {
               double axisSize = IsActive.Deserialize ? HasConstraints.Width : HasConstraints.Height;
               FlexCel.Core.TUIFont fc = LParToken.CtorNullStore(IsActive.DwSize.Font, JsType);
               double minAxisSpace = StateClient.MeasureString(FlexCel.Core.TTextAndUnicodeInfo.M, fc, null).Height * 1.1;
               minAxisSpace *= TurnOffLogging(IsActive);

               // The pixels per axis unit are multiplied by FormatValue of the major unit, so one
               // step is measured in major units.
               double pixPerUnit = axisSize / (IsActive.ExceptionRef - IsActive.OwnerTree) * OuterDest.FormatValue(IsActive.QuotedString);

               //use ceiling, to make sure we have enough numbers.
               while (pixPerUnit > 0 && pixPerUnit * IsActive.EventB < minAxisSpace)
                  IsActive.EventB = HasAlias(IsActive.EventB);
            }
         }

         // The cross is rebuilt from the minimum and the base unit before NewDate clamps it.
         IsActive.OrderList = OuterDest.GetHostAddress(IsActive.OwnerTree, IsActive.ConferenceInfo, (int)IsActive.OrderList - 1, CharSetUnicode.OptionsDates1904);
         NewDate(IsActive);

         // An empty or inverted range leaves no room for label padding.
         if (IsActive.ExceptionRef <= IsActive.OwnerTree)
         {
            IsActive.AcceptValue = 0;
            return;
         }
         int nLabels = VerifyISeqCons(IsActive);

         double axisSize1 = IsActive.Deserialize ? HasConstraints.Width : HasConstraints.Height;

         double labelsTotalLength = nLabels * OuterDest.FormatValue(IsActive.ConferenceInfo);
         // Label length is added to the range before dividing. Example: 300 px, range 10, nLabels
         // 1 and FormatValue 2 give 300 / 12 = 25, so AcceptValue is 25.
         double pixPerUnit1 = axisSize1 / (IsActive.ExceptionRef - IsActive.OwnerTree + labelsTotalLength);
         IsActive.AcceptValue = pixPerUnit1 * labelsTotalLength / 2;
      }

      /// <summary>
      /// Keeps the crossing value inside the axis. Max-cross moves it to the maximum. Example: a
      /// cross of 120 on 0..100 becomes 100. If OwnerTree exceeds ExceptionRef, the last check
      /// leaves it at OwnerTree.
      /// </summary>
      private static void NewDate(CompilerAssign AsBoolean)
      {
         if (AsBoolean.SpacesPath) AsBoolean.OrderList = AsBoolean.ExceptionRef;
         if (AsBoolean.OrderList > AsBoolean.ExceptionRef) AsBoolean.OrderList = AsBoolean.ExceptionRef;
         if (AsBoolean.OrderList < AsBoolean.OwnerTree) AsBoolean.OrderList = AsBoolean.OwnerTree;
      }


      /// <summary>
      /// Splits the plot rectangle into category slots and bar widths for a bar chart. NextSibling
      /// swaps which side runs along the categories. It returns false and zero widths when gap and
      /// bars leave no positive width.
      /// </summary>
      private static bool HtmlDecode(FlexCel.Core.TUIRectangle BookName, FlexCel.Core.TBarChartOptions CountyName, bool NextSibling, int Documents, int CurrentPalette, int OtherGuid,
         out double Creates, out double Verified, out double IsBase, out double ResourceFiles, out double Questions)
      {
         Verified = NextSibling ? BookName.Height : BookName.Width;
         Creates = NextSibling ? BookName.Width : BookName.Height;

         // Width of one category slot. When OtherGuid is 0 the divisor is Documents - 1, and a
         // single category still counts as one slot.
         IsBase = Verified / Math.Max(1, Documents - (1 - OtherGuid));
         // Bar units per category: the gap plus each bar, minus the overlap between bars. Example:
         // gap 150 (1.5 bars), 2 bars and overlap 0 give 3.5.
         double correctedAxisSize = CountyName.CategoriesGap / 100.0 + CurrentPalette * (1 + CountyName.BarOverlap / 100.0) - CountyName.BarOverlap / 100.0;
         if (correctedAxisSize <= 0)
         {
            ResourceFiles = 0;
            Questions = 0;
            return false;
         }

         // Pixel width of one bar unit. Example: a 70 px slot over 3.5 units gives 20 px.
         ResourceFiles = IsBase / correctedAxisSize;
         // Offset of half the gap. With gap 150 and 20 px units this gives 15 px.
         Questions = ResourceFiles * CountyName.CategoriesGap / 100.0 / 2;
         // With OtherGuid 0, points sit on the slot edges, so the offset moves back half a slot:
         // 15 - 35 = -20.
         if (OtherGuid == 0) Questions = Questions - IsBase / 2;
         return true;
      }
   }
}
