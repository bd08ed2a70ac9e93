/*
 * Computes and draws chart series geometry. The XY routine maps each category/value pair into plot
 * coordinates. The pie routines split a full turn by absolute data values and build one polygon
 * per slice. The radar routine places values along spokes around a circle. The XY and radar
 * routines handle empty cells according to the chart's PlotEmptyCells setting and mark values
 * whose transform yields NaN or infinity in a lazily created InvalidPoints array. When a label
 * collection is given, each drawing routine either updates the point's own entry or clones the
 * entry stored at index -1 and registers the clone for that point. Pens and brushes are created in
 * using blocks, so they are disposed once their series or slice is drawn.
 */
using System;
using FlexCel.Core;
using System.Drawing;
using System.Globalization;

namespace FlexCel.Render
{
	internal partial class BufferPool : BrushSorter
	{
        #region Private members
		private void WrappingSearch(ExcelChart DialogState, ChartSeries Namespace, ChartBubbleSeries SlidingTimeout,
			OcticonPath TryToken, TUIRectangle EndDateTime, TScatterChartOptions NamingStyle, TypeNameObject ThreeSection, TypeNameObject IsManaged, Type1Point2 CopyFrom, Schedule WriteCount2)
		{
			// Both axis objects must have InnerRule strictly greater than TheInner, or nothing is
			// drawn.
			if (Namespace == null || Namespace.DataValues == null || Namespace.CategoriesValues == null) return; 
			if (!(IsManaged.InnerRule > IsManaged.TheInner)) return;
			if (!(ThreeSection.InnerRule > ThreeSection.TheInner)) return;

			// Height holds the rectangle's width and Height1 holds its height. The mapping below
			// uses them in that way.
			double Height = EndDateTime.Width;
            double Height1 = EndDateTime.Height;
            double Top = EndDateTime.Top;
            double Left = EndDateTime.Left;

			Router2 sp = Factorys.GetRegion(NamingStyle, -1, Namespace);
			using (TUIPen Pen = AssertOutput(NamingStyle, NamingStyle.SeriesOptions, sp.KeyComparer, sp.Additive, sp.UserInitiated, false, sp.NoAttributes))
			{
				TPointF[] Points = new TPointF[OnPoolDisposed(Namespace, true)];
				// Slots start at -1, so any slot that is never filled with a plotted point keeps
				// that marker.
				int[] PointIndexes = new int[Points.Length];
				for (int i = 0; i < PointIndexes.Length; i++)
				{
					PointIndexes[i] = -1;
				}

				bool SomeSeriesHidden = false;
				int PointCount = 0;
                bool[] InvalidPoints = null;
				for (int i = 0; i < Points.Length; i++)
				{
					// #N/A values are skipped entirely: they take no slot, so the line simply
					// joins their neighbours.
					if (!AsOperator(Namespace.DataValues[i]))
					{
						if (Namespace.DataValues[i] == null || Namespace.CategoriesValues[i] == null)
                        {
                            // NotPlotted reserves an invalid slot so the drawing can break at the
                            // gap. Interpolated drops the point without a slot. Any other setting
                            // falls through and plots the missing value as 0.
                            switch (DialogState.PlotEmptyCells)
                            {
                                case TPlotEmptyCells.NotPlotted:
                                    if (InvalidPoints == null)
                                        InvalidPoints = new bool[Points.Length];

                                    InvalidPoints[PointCount] = true;
                                    PointCount++;
                                    continue;

                                case TPlotEmptyCells.Interpolated:
                                    continue;
                            }
                        }

						double CVal = 0;
						// Categories that are not doubles, such as text, keep CVal 0. The bool
						// case below may then set it to 1.
						if (Namespace.CategoriesValues[i] is double)
						{
							CVal = Convert.ToDouble(Namespace.CategoriesValues[i], CultureInfo.CurrentCulture);
							CVal = ThreeSection.LoadCodeFor(CVal);

							if (double.IsNaN(CVal) || double.IsInfinity(CVal))
							{
								if (InvalidPoints == null)
									InvalidPoints = new bool[Points.Length];

								InvalidPoints[PointCount] = true;
								PointCount++;
								continue;
							}

						}
						if (Namespace.CategoriesValues[i] is bool && (bool)Namespace.CategoriesValues[i]) CVal = 1;  //interop returns true as categories when values are separated.

						double YVal = 0;
                        if (Namespace.DataValues[i] is double)
                        {
                            YVal = Convert.ToDouble(Namespace.DataValues[i], CultureInfo.CurrentCulture);
                            YVal = IsManaged.LoadCodeFor(YVal);

                            if (double.IsNaN(YVal) || double.IsInfinity(YVal))
                            {
                                if (InvalidPoints == null)
                                    InvalidPoints = new bool[Points.Length];

                                InvalidPoints[PointCount] = true;
                                PointCount++;
                                continue;
                            }
                        }



						// Linear mapping from axis range to pixels. Example: Left 10, width 200,
						// axis 0..100 and CVal 25 give X = 10 + 25*200/100 = 60. Y is inverted, so
						// with Top 0, height 100, axis 0..50 and YVal 10, Y = (50-10)*100/50 = 80.
						Points[PointCount].X = Left + (CVal - ThreeSection.MockTaskItems) * Height / (ThreeSection.MaxDisplaySize - ThreeSection.MockTaskItems);
						Points[PointCount].Y = Top + (IsManaged.MaxDisplaySize - YVal) * Height1 / (IsManaged.MaxDisplaySize - IsManaged.MockTaskItems);
						PointIndexes[PointCount] = i;

						if (CopyFrom != null)
						{
							// Index i holds a label defined for this point, and -1 holds the
							// series-wide default. The default is copied into a new entry so that
							// per-point position data never overwrites it.
							JsonObject lb = CopyFrom[i];
							bool CurrentSeries = lb != null;
							if (lb == null) lb = CopyFrom[-1];
							if (lb != null && !lb.Refanyval.LabelOptions.Deleted)
							{
								bool UseBorderColor; ChartLineOptions BorderLine;
								FullDelegate(CopyFrom, lb, out UseBorderColor, out BorderLine);
								if (CurrentSeries) 
								{
									RequestRead(lb, Points[PointCount], TryToken.ResolveResults, TryToken.DispatchType, EndDateTime, false, 0, ThreeSection.Notebooks, IsManaged.Notebooks);
									lb.FlashKey = UseBorderColor;
									lb.Products = BorderLine;
									lb.SchedName = Points[PointCount];
								}
								else
								{
									JsonObject NewEvent = new JsonObject(TUIRectangle.Empty, lb.Refanyval, 0, UseBorderColor, BorderLine);
									RequestRead(NewEvent, Points[PointCount], TryToken.ResolveResults, TryToken.DispatchType, EndDateTime, false, 0, ThreeSection.Notebooks, IsManaged.Notebooks);
									// Registers the new entry under index i, so the collection now
									// holds a per-point label for it.
									CopyFrom.Directives(i, NewEvent);
									NewEvent.SchedName = Points[PointCount];
								}
							}
						}

						
						PointCount++;
                        // Records whether ReadNextNoSeek returned true for any plotted point. The
                        // result is passed on to DELETE.
                        if (ReadNextNoSeek(NamingStyle.ChangeColorsOnEachSeries, Namespace.Options[i])) SomeSeriesHidden = true;
					}
				}

				// Drops the unused tail, so later calls see only the PointCount filled slots.
				if (PointCount < Points.Length)
				{
					TPointF[] NewPoints = new TPointF[PointCount];
					Array.Copy(Points, 0, NewPoints, 0, NewPoints.Length);
					Points = NewPoints;
				}
                FromYaml(EndDateTime, ThreeSection, IsManaged, TryToken, Points, InvalidPoints, Namespace.HorizontalErrorBars, Namespace.VerticalErrorBars, PointIndexes);
				// Bubble charts skip this DELETE call. Every chart type still reaches the
				// TestLengthTwo call below.
				if (NamingStyle.ChartType != TChartType.Bubble) DELETE(Namespace, TryToken, NamingStyle, ThreeSection, IsManaged, false, Pen, Points, InvalidPoints, SomeSeriesHidden, new UpdateDocument(null), false);
		
				WriteCount2.TestLengthTwo(new TraceHelper(Namespace, SlidingTimeout, Points, InvalidPoints, NamingStyle, ThreeSection, IsManaged));
			}
		}

		private static bool AsOperator(object ProviderTypes)
		{
			// True only when the value is the #N/A error. Numbers, text and other errors return
			// false.
			TFlxFormulaErrorValue Value;
			return FlxUtils.IsValType(ProviderTypes, out Value) && Value == TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Builds the closed outline of one slice. The first four arguments are the centre and two
		/// radii. The next two select between a plain wedge and a ring segment, and the last two
		/// are the start and end angles.
		/// </summary>
		internal static TPointF[] InfoTest(double LoginRequired, double PathExample, double ReplayFrom, double BindByName, double ActiveArgument, double AsRegex, double IsPolymorphic, double Dockerfile)
		{
			TPointF[] Points = PerfUtils.StartNewNode(LoginRequired, PathExample, ReplayFrom, BindByName, 0, IsPolymorphic, Dockerfile);
			if (ActiveArgument == 0 && AsRegex == 0)
			{
				// Wedge layout: three leading slots, the arc from StartNewNode, then three
				// trailing slots. With a 4-point arc the length is 10, the arc sits in 3..6 and N
				// is 7. Slots 0, 1, 8 and 9 hold the centre, 2 repeats the first arc point and 7
				// repeats the last.
				TPointF[] Ret = new TPointF[Points.Length + 6];
				Array.Copy(Points, 0, Ret, 3, Points.Length);
				Ret[0] = new TPointF(LoginRequired, PathExample);
				Ret[1] = Ret[0];
				Ret[2] = Ret[3];
				int N = Ret.Length - 3;
				Ret[N] = Ret[N - 1];
				Ret[N + 1] = Ret[0];
				Ret[N + 2] = Ret[0];
				return Ret;
			}

			TPointF[] Points2 = PerfUtils.StartNewNode(LoginRequired, PathExample, ActiveArgument, AsRegex, 0, IsPolymorphic, Dockerfile);
			// Ring layout: the outer arc sits from slot 3 onward, and the inner arc is written
			// backwards into the tail. Slot 0 is the inner arc's first point, so the outline ends
			// where it starts. With 4 points per arc the length is 13, the outer arc fills 3..6
			// and the inner arc fills 12 down to 9.
			TPointF[] Ret2 = new TPointF[Points.Length + Points2.Length + 5];
			Array.Copy(Points, 0, Ret2, 3, Points.Length);
			for (int i = 0; i < Points2.Length; i++)
			{
				Ret2[Ret2.Length - 1 - i] = Points2[i];
			}

			Ret2[0] = Points2[0];
			Ret2[1] = Ret2[0];
			Ret2[2] = Ret2[3];
			int N2 = 3 + Points.Length;
			// The slots just after the outer arc repeat its last point (slot 7) and the first
			// reversed inner point (slot 8).
			Ret2[N2] = Ret2[N2 - 1];
			Ret2[N2 + 1] = Ret2[N2 + 2];

			return Ret2;
		}

		/// <summary>
		/// Slice weight of one value: the absolute value of a numeric entry. Non-numeric entries
		/// count as 0, so they get no area.
		/// </summary>
		private static double DryRunTypeMap(ChartSeries TiltFactor, int IsSuccess)
		{
			double Val = 0;
			if (TiltFactor.DataValues[IsSuccess] is double)
			{
				Val = Convert.ToDouble(TiltFactor.DataValues[IsSuccess], CultureInfo.CurrentCulture); 
					
				if (Val < 0) Val = -Val;
			}

			return Val;
		}
		
		/// <summary>
		/// ActiveDocument is passed by ref so that each doughnut ring starts where the previous
		/// ring ended.
		/// </summary>
		private void IsMemberMatch(ChartSeries LastYYValue, int TabIndex, int ObjectName, ExcelChart Counter4, OcticonPath IsOrganizer,
			UdtSym LastCallToGo, TUIRectangle ModuleType, TPieChartOptions Expiration, ref double ActiveDocument, Type1Point2 IsListCreated)
        {
            if (LastYYValue == null || LastYYValue.DataValues == null) return;

			if (Expiration.IsDoughnut)
            {
				double FirstInner = Expiration.DoughnutRadius;

				if (TabIndex == 0) ActiveDocument = FirstInner;
				// The rings split the space between the hole and 100 evenly. Example:
				// DoughnutRadius 50 with 2 series gives series 0 the range 50..75 and series 1 the
				// range 75..100.
				double FirstOuter = FirstInner + (TabIndex + 1) / (double)ObjectName * (100 - FirstInner);

				TryReadName(LastYYValue, Counter4, IsOrganizer, ModuleType, Expiration, ActiveDocument, FirstOuter, TabIndex == ObjectName - 1, IsListCreated);
				ActiveDocument = FirstOuter;
			}
			else
			{
				// A plain pie draws only the first series, at full radius 0..100. Calls for later
				// series return at once.
				if (TabIndex > 0) return;

				TryReadName(LastYYValue, Counter4, IsOrganizer, ModuleType, Expiration, 0, 100, true, IsListCreated);
			}
		}

        /// <summary>
        /// Moves the slice centre outward along its middle angle by SliceDistance percent of the
        /// radius. Example: SliceDistance 20 with radius 100 moves it 20 units. Without pie options
        /// the centre stays where it is.
        /// </summary>
        private static void AssignAliases(double GrandParent, double FixedValue, ChartSeriesOptions StoreColor, double HasOverloads, double ParentSpaceId, out double AllValues, out double SchemaSet)
        {
            AllValues = GrandParent;
            SchemaSet = FixedValue;

            if (StoreColor == null || StoreColor.PieOptions == null) return;

            double sliceDistance = StoreColor.PieOptions.SliceDistance * ParentSpaceId / 100;
            AllValues = AllValues + sliceDistance * Math.Cos(HasOverloads);
            SchemaSet = SchemaSet + sliceDistance * Math.Sin(HasOverloads);
        }

        private static void BIPowerOfTen(JsonObject EqualValidator, double FeatureArgs, double TileHeight, double Checkin,
			double ContinueToken, double CurrentResults, double NewAction, TUIRectangle TheString2, TUIRectangle CompensateId,
			bool AllRules, TUIRectangle WrappedMap)
		{
			// Labels are anchored at the angle halfway between the slice's start and end.
			double CenterAngle2 = (CurrentResults + NewAction) / 2;

			EqualValidator.SchedName = new TPointF(FeatureArgs + Checkin * Math.Cos(CenterAngle2), TileHeight + Checkin * Math.Sin(CenterAngle2));

			// A nonzero inner radius (a doughnut) forces centred labels, whatever position the
			// label asks for.
			TDataLabelPosition LabelPosition = ContinueToken != 0 ? TDataLabelPosition.Center : EqualValidator.Refanyval.LabelOptions.Position;

			if (LabelPosition == TDataLabelPosition.Any)
			{
				if (!EqualValidator.Refanyval.PositionZeroBased.HasValue && !EqualValidator.Refanyval.PositionXls.PointIs0to4000)
				{
					TPoint Location = EqualValidator.Refanyval.PositionXls.Point;
					// Manual position: Location.Y scales the radius by 1 + Y/500 and Location.X
					// adds degrees to the angle. Example: radius 100 and Y 250 give D = 150. Y
					// below -500 makes D negative, and the label is then left where it was.
					double D = Checkin * (1 + Location.Y / 500.0);
					if (D < 0) return;
					double A = CenterAngle2 + Location.X * Math.PI / 180.0;

					ContinueCommand(EqualValidator, FeatureArgs, TileHeight, D, A);
					return;
				}

				{
					ContinueCommand(EqualValidator, FeatureArgs, TileHeight, Checkin, CenterAngle2);
					// Any other Any label is placed outside first, then passed through
					// ClientMessage.MakeVisible with the plot rectangles and its current
					// rectangle.
					EqualValidator.LineOffset = ClientMessage.MakeVisible(TheString2, CompensateId, WrappedMap, StartPeek(EqualValidator.LineOffset.ResetPassword),
									EqualValidator.Refanyval, 1, 1, false);
					return;
				}
			}

			switch (LabelPosition)
			{
				case TDataLabelPosition.Center:
					DetectNetFx(EqualValidator, FeatureArgs, TileHeight, Checkin, ContinueToken, CenterAngle2);
					return;
				case TDataLabelPosition.Inside:
					GetLocalCount(EqualValidator, FeatureArgs, TileHeight, Checkin, CenterAngle2);
					return;
				case TDataLabelPosition.Automatic:
				// The automatic positions use the inside placement. They also store an outside
				// alternative in AssemblyNames, computed by the same GetPersonLists rules as
				// ContinueCommand.
				case TDataLabelPosition.AutoPie:
					GetLocalCount(EqualValidator, FeatureArgs, TileHeight, Checkin, CenterAngle2);
					{
						EqualValidator.AssemblyNames = new AcceptElement(FeatureArgs, TileHeight, Checkin, CurrentResults, NewAction);
						GetPersonLists(FeatureArgs, TileHeight, Checkin, CenterAngle2, out EqualValidator.AssemblyNames.Domain, out EqualValidator.AssemblyNames.NotOverridable, out EqualValidator.AssemblyNames.ExecutionDelay, out EqualValidator.AssemblyNames.IdlePool, out EqualValidator.AssemblyNames.TheHttpRequest);
					}
					return;

				default:
					// Any remaining position goes to the outside placement.
					ContinueCommand(EqualValidator, FeatureArgs, TileHeight, Checkin, CenterAngle2);
					return;
			}
		}

		private static void ContinueCommand(JsonObject IsBoundary, double VimData, double IsUndecided, double Dimensions, double RecoveryResult)
		{
			// Writes the outside placement directly into the label's rectangle, its two alignment
			// enums and its two fractional offsets.
			GetPersonLists(VimData, IsUndecided, Dimensions, RecoveryResult, out IsBoundary.LineOffset.ResetPassword, out IsBoundary.Expand, out IsBoundary.IsSource, out IsBoundary.TargetExt, out IsBoundary.Pack1);
		}

		/// <summary>
		/// Places a zero-size rectangle at the given radius scaled by Namespaces, then picks the
		/// alignment from the angle. Near-horizontal angles (|sin| &lt; sin 45°) choose the
		/// horizontal enum by the sign of the cosine. Otherwise they use a fraction (1 -
		/// cos/sin45)/2, which lies between 0 and 1 and is 0.5 straight up or down.
		/// </summary>
		private static void GetPersonLists(double TypeNames, double InterfaceType, double EventEntryHTML, double CatchBlocks, out TUIRectangle DialogType, out IndexerSpec HandlerEnd, out GivenCodeThen OptionValue, out double EmitCount, out double RouteLength)
		{
			EmitCount = 0;
			RouteLength = 0;

			double R = EventEntryHTML * Namespaces;
			double Sa = Math.Sin(CatchBlocks);
			double Ca = Math.Cos(CatchBlocks);
			double Sin = Math.Sin(Math.PI / 4);

			DialogType = new TUIRectangle(TypeNames + R * Ca, InterfaceType + R * Sa, 0, 0);

			if (Math.Abs(Sa) < Sin)
			{
				if (Ca > 0) HandlerEnd = IndexerSpec.FAccurate;
				else HandlerEnd = IndexerSpec.MaxLocal;
			}
			else
			{
				HandlerEnd = IndexerSpec.FAccurate;
				EmitCount = (1 - Ca / Sin) / 2;
			}

			// Same rule for the vertical enum, with the roles of sine and cosine swapped.
			if (Math.Abs(Ca) < Sin)
			{
				if (Sa > 0) OptionValue= GivenCodeThen.InXmlCloseTag;
				else OptionValue= GivenCodeThen.Completed;
			}
			else
			{
				OptionValue = GivenCodeThen.InXmlCloseTag;
				RouteLength = (1 - Sa / Sin) / 2;
			}
		}

		private static void DetectNetFx(JsonObject PageLocation, double CanAccept, double VerifyMD5, double PositionMode, double AllowsAmount, double CalendarName)
		{
			// Uses the radius midway between the inner and outer radius. Example: inner 40 and
			// outer 100 place the label at 70.
			double CenterRad = (AllowsAmount + PositionMode) / 2.0;
			PageLocation.LineOffset = new CastTask(
				new TUIRectangle(
					CanAccept + CenterRad * Math.Cos(CalendarName),
					VerifyMD5 + CenterRad * Math.Sin(CalendarName),
					0, 0));

			PageLocation.Expand = IndexerSpec.Level;
			PageLocation.IsSource = GivenCodeThen.InvalidMd5;
		}

		private static void GetLocalCount(JsonObject CountryRegion, double NotAvailable, double CalendarBase, double PrivateRead, double ImportPaths)
		{
			// Inside labels sit at four fifths of the outer radius. Example: a radius of 100
			// places them at 80.
			double InRad = PrivateRead * 4.0 / 5.0;
			CountryRegion.LineOffset = new CastTask(
				new TUIRectangle(
					NotAvailable + InRad * Math.Cos(ImportPaths),
					CalendarBase + InRad * Math.Sin(ImportPaths),
					0, 0));

			CountryRegion.Expand = IndexerSpec.Level;
			CountryRegion.IsSource  = GivenCodeThen.InvalidMd5;
		}

        /// <summary>
        /// Draws every slice of one pie or doughnut series. IsAttribute and AcceptChanges are the
        /// inner and outer ring percentages of the largest radius. PropertyB marks the outermost
        /// ring, the only one whose slices can be offset.
        /// </summary>
        private void TryReadName(ChartSeries SystemFlags, ExcelChart CanInvoke, OcticonPath BaseUrl, TUIRectangle TimeRangeType, TPieChartOptions AssistantLogo, double IsAttribute, double AcceptChanges, bool PropertyB, Type1Point2 OtherMethods)
        {
            if (SystemFlags == null || SystemFlags.DataValues == null || SystemFlags.DataValues.Length == 0) return;
            double TotalVal = 0;
			for (int i = 0; i < SystemFlags.DataValues.Length; i++)
			{
                double Val = DryRunTypeMap(SystemFlags, i);
                TotalVal += Val;
            }
        	
			// An all-zero or all-non-numeric series has no slices to split, and the division below
			// would fail.
			if (TotalVal == 0) return;

			// Converts degrees to radians after subtracting 90. Example: FirstSliceAngle 0 gives
			// -π/2.
			double CurrentAngle = (AssistantLogo.FirstSliceAngle - 90) * Math.PI / 180.0;
			double Center19 = TimeRangeType.Left + TimeRangeType.Width / 2.0;
			double Center22 = TimeRangeType.Top + TimeRangeType.Height / 2.0;

			double MaxRadius4 = Math.Min(TimeRangeType.Width / 2, TimeRangeType.Height / 2);

			double SliceDistance = 0;
			if (AssistantLogo.SeriesOptions != null && AssistantLogo.SeriesOptions.PieOptions != null) SliceDistance = AssistantLogo.SeriesOptions.PieOptions.SliceDistance;
			if (SystemFlags.Options != null)
			{
				if (CanInvoke.IsXlsxChart || !AssistantLogo.IsDoughnut) // In doughnut charts, xls uses the slice distance of the series, not the doughnut one.
				{
					ChartSeriesOptions axis = SystemFlags.Options[-1];
					if (axis != null && axis.PieOptions != null) SliceDistance = axis.PieOptions.SliceDistance;
				}
			}

			// Shrinks the radius so an offset slice still fits. Example: half-size 120 with
			// SliceDistance 20 gives radius 100, and 100 plus a 20 offset reaches 120.
			double MaxRadius3 = MaxRadius4 / (1 + SliceDistance / 100);
			double MaxRadius5 = MaxRadius3;

            // Inner radius in pixels. Example: ring start 50 on radius 100 gives 50. For a plain
            // pie this is 0, which selects the wedge outline in InfoTest.
            double CalloutAngleOffset = IsAttribute * MaxRadius5 / 100.0;


			for (int i = 0; i < SystemFlags.DataValues.Length; i++)
			{
				using (TUIPen Pen = AssertOutput(AssistantLogo, AssistantLogo.SeriesOptions, SystemFlags.Options[-1], SystemFlags.Options[i], i, true, SystemFlags.DataValues.Length))
				{
                    double Val = DryRunTypeMap(SystemFlags, i);

					// The slice spans its share of 2π. Example: value 25 of a total of 100 spans
					// π/2.
					double EndAngle = CurrentAngle + Val / TotalVal * 2 * Math.PI; 

					ChartSeriesOptions PointOption = PropertyB ? AsLine(AssistantLogo.SeriesOptions, SystemFlags.Options, i) : null;

					double Center21, Center23;
					AssignAliases(Center19, Center22, PointOption, (CurrentAngle + EndAngle) / 2, 
						MaxRadius3 * AcceptChanges / 100.0, out Center21, out Center23);

					
					if (OtherMethods != null)
					{
						JsonObject Option = OtherMethods[i];
						bool CurrentSeries = Option != null;
						if (Option == null) Option = OtherMethods[-1];
						if (Option != null && !Option.Refanyval.LabelOptions.Deleted)
						{
							bool UseBorderColor; ChartLineOptions BorderLine;
							FullDelegate(OtherMethods, Option, out UseBorderColor, out BorderLine);
							if (CurrentSeries)
							{
								BIPowerOfTen(Option, Center21, Center23, MaxRadius3 * AcceptChanges / 100, CalloutAngleOffset, CurrentAngle, EndAngle, BaseUrl.ResolveResults, BaseUrl.DispatchType, Columns, TimeRangeType);
								// Stores the slice's share of the total, 0.25 in the example
								// above.
								Option.NamesBuilder =  Val / TotalVal;
								Option.FlashKey = UseBorderColor;
								Option.Products = BorderLine;
							}
							else
							{
								JsonObject NewCallOut = new JsonObject(TUIRectangle.Empty, Option.Refanyval, 0, UseBorderColor, BorderLine);
								BIPowerOfTen(NewCallOut, Center21, Center23, MaxRadius3 * AcceptChanges / 100, CalloutAngleOffset, CurrentAngle, EndAngle, BaseUrl.ResolveResults, BaseUrl.DispatchType, Columns, TimeRangeType);
								OtherMethods.Directives(i, NewCallOut);
								NewCallOut.NamesBuilder = Val / TotalVal;
							}
						}
					}

					using (TUIBrush Brush = NewDocument(BaseUrl.Writable, BaseCommit, TimeRangeType, AssistantLogo, AssistantLogo.SeriesOptions, SystemFlags.Options[-1], SystemFlags.Options[i], i, GlobalIgnore, SystemFlags.DataValues.Length))
                    {
						BaseUrl.CodeAsync(null, null, Pen, Brush, InfoTest(Center21, Center23, MaxRadius3 * AcceptChanges / 100, MaxRadius5 * AcceptChanges / 100, CalloutAngleOffset, CalloutAngleOffset, CurrentAngle, EndAngle), true);
					}

					// The next slice starts where this one ended, so the slices tile the full
					// circle in data order.
					CurrentAngle = EndAngle;
				}
			}
		}

		private static bool CanAccessHud(TDataLabelPosition DataPath)
		{
			// True for the three positions that are not fixed to one placement: Any, AutoPie and
			// Automatic.
			return DataPath == TDataLabelPosition.Any || DataPath == TDataLabelPosition.AutoPie || DataPath == TDataLabelPosition.Automatic;
		}

		/// <summary>
		/// Rotates AuthorAge around StartColumn, given the angle's sine and cosine. Y is flipped
		/// before and after the rotation. Example: a point r above the centre, rotated with sin 1
		/// and cos 0, lands r to the left of the centre.
		/// </summary>
		public static TPointF IsUTF8(TPointF StartColumn, double TwoFactorSms, double ExpirationDate, TPointF AuthorAge)
		{
			return new TPointF(
				StartColumn.X +  (AuthorAge.X - StartColumn.X) * ExpirationDate - (StartColumn.Y - AuthorAge.Y) * TwoFactorSms, 
				StartColumn.Y - ((AuthorAge.X - StartColumn.X) * TwoFactorSms + (StartColumn.Y - AuthorAge.Y) * ExpirationDate));
		}

        private static readonly double LpszName = 0.0005;

		/// <summary>
		/// Draws one radar series around a circle. CatchToken is the number of spokes. With
		/// RequireSsl set, the closed polygon is returned through RandomBytes and filled; otherwise
		/// it is drawn as lines.
		/// </summary>
		private void ForceSync(ExcelChart IsMapReduce, ChartSeries ImageUrl, OcticonPath NewImageWidth, TUIRectangle IsGeneral, 
			TChartOptions SafePaths, TChartRadarStyle InvalidUri, TypeNameObject EmailPrompt, TypeNameObject CorArrayValue, bool RequireSsl, int CatchToken, ref TPointF[] RandomBytes, Type1Point2 DefaultAccents, Schedule OtherGuid)
		{
			if (ImageUrl == null || ImageUrl.DataValues == null) return;

			TPointF Center = new TPointF((IsGeneral.Left + IsGeneral.Right) / 2.0, (IsGeneral.Top + IsGeneral.Bottom) / 2.0);
			double Radius = Math.Min(IsGeneral.Width, IsGeneral.Height);
			TUIRectangle CircleRect = new TUIRectangle(Center.X - Radius / 2, Center.Y - Radius / 2, Radius, Radius);
			double Height = CircleRect.Height;

			bool[] InvalidPoints = null;

			#region Points calculation
			// One extra slot is reserved for the point that closes the polygon.
			TPointF[] Points = new TPointF[CatchToken + 1];
			int[] PointIndices = new int[Points.Length];
			for (int i = 0; i < PointIndices.Length; i++)
			{
				PointIndices[i] = -1;
			}

			int PointCount = 0;
			// MaxY starts at the top and MinY at the bottom, so the first plotted point sets both.
			double MaxY = CircleRect.Top;
			double MinY = CircleRect.Bottom;

			bool SomeSeriesHidden = false;

			for (int i = 0; i < CatchToken; i++)
			{
				double RadCount = CatchToken > 0 ? CatchToken : 1;
				double Angle = -i / RadCount * 2 * Math.PI;
				// Spoke i sits at -i/CatchToken of a full turn. Notebooks reverses that direction.
				if (EmailPrompt.Notebooks) Angle = -Angle;
				double Cosx = Math.Cos(Angle);

				double Sinx = Math.Sin(Angle);

				int LastPointCount = PointCount;

				double YVal = 0;
				double Val = 0;
				// The series has fewer values than spokes. Without fill the spoke is marked
				// invalid, and the loop stops either way.
				if (i >= ImageUrl.DataValues.Length)
				{
					if (!RequireSsl)
					{
						if (InvalidPoints == null)
							InvalidPoints = new bool[Points.Length];

						InvalidPoints[i] = true;
					}
					break;
				}

				if (RequireSsl || !AsOperator(ImageUrl.DataValues[i]))
				{
					if (ImageUrl.DataValues[i] == null || AsOperator(ImageUrl.DataValues[i]))
					{
                        switch (IsMapReduce.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.NotPlotted:
								// Filled radars cannot leave gaps, so an empty value is drawn at
								// the axis minimum instead.
								if (RequireSsl) YVal = CorArrayValue.MockTaskItems;
								else
								{
									if (InvalidPoints == null)
										InvalidPoints = new bool[Points.Length];
								
									InvalidPoints[LastPointCount] = true;
									PointCount++;
									continue;
								}
                                break;

                            case TPlotEmptyCells.Interpolated:
                                continue;
                        }
                    }



					if (ImageUrl.DataValues[i] is double)
                    {
                        Val = Convert.ToDouble(ImageUrl.DataValues[i], CultureInfo.CurrentCulture);
                        YVal = CorArrayValue.LoadCodeFor(Val);
                        if (double.IsNaN(YVal) || double.IsInfinity(YVal))
                        {
                            if (InvalidPoints == null)
                                InvalidPoints = new bool[Points.Length];

                            InvalidPoints[LastPointCount] = true;
                            PointCount++;
                            continue;
                        }
                    }

                    // Distance down from the circle's top. The axis maximum gives 0 (the rim) and
                    // the minimum gives half the height (the centre). Example: axis 0..10, height
                    // 200 and value 5 give 50. Notebooks flips this direction.
                    double YRad = (CorArrayValue.MaxDisplaySize - YVal) * Height / (CorArrayValue.MaxDisplaySize - CorArrayValue.MockTaskItems) / 2.0;
                    if (CorArrayValue.Notebooks) YRad = (-CorArrayValue.MockTaskItems + YVal) * Height / (CorArrayValue.MaxDisplaySize - CorArrayValue.MockTaskItems) / 2.0;

					TPointF NewPoint1 = new TPointF(Center.X, CircleRect.Top + YRad);

					// The point is computed on the vertical spoke, then rotated into spoke i.
					Points[LastPointCount] = IsUTF8(Center, Sinx, Cosx, NewPoint1);
					PointIndices[LastPointCount] =  i;

					if (DefaultAccents != null)
					{
						JsonObject Option = DefaultAccents[i];
						bool CurrentSeries = Option != null;
						if (Option == null) Option = DefaultAccents[-1];
						if (Option != null && !Option.Refanyval.LabelOptions.Deleted)
						{
							bool UseBorderColor; ChartLineOptions BorderLine;
							FullDelegate(DefaultAccents, Option, out UseBorderColor, out BorderLine);
							if (CurrentSeries)
							{
								ChooseNextTest(Option, Points[LastPointCount], NewImageWidth.ResolveResults, NewImageWidth.DispatchType, CircleRect, Cosx, Sinx, FoundIssues);
								// Clears RequestMethod and ScrollOffset on the label.
								Option.RequestMethod = null;
								Option.ScrollOffset = null;
								Option.FlashKey = UseBorderColor;
								Option.Products = BorderLine;
								Option.SchedName = Points[LastPointCount];
							}
							else
							{
								JsonObject NewCallOut = new JsonObject(TUIRectangle.Empty, Option.Refanyval, 0, UseBorderColor, BorderLine);
								ChooseNextTest(NewCallOut, Points[LastPointCount], NewImageWidth.ResolveResults, NewImageWidth.DispatchType, CircleRect, Cosx, Sinx, FoundIssues);
								DefaultAccents.Directives(i, NewCallOut);
								NewCallOut.RequestMethod = null;
								NewCallOut.ScrollOffset = null;
								NewCallOut.SchedName = Points[LastPointCount];
							}
						}
					}

					if (Points[LastPointCount].Y < MinY) MinY = Points[LastPointCount].Y;
					if (Points[LastPointCount].Y > MaxY) MaxY = Points[LastPointCount].Y;

					PointCount++;
					if (ReadNextNoSeek(SafePaths.ChangeColorsOnEachSeries, ImageUrl.Options[i])) SomeSeriesHidden = true;
				}
			}

			// A closing point is added unless the first slot was marked invalid.
			int Exceed = InvalidPoints != null && InvalidPoints.Length > 0 && InvalidPoints[0] ? 0 : 1;
            if (PointCount + Exceed < Points.Length)
            {
				if (!RequireSsl)
				{
					// Line mode trims the array. Example: 5 spokes and 3 plotted points give
					// length 4, and the last slot later copies point 0.
					TPointF[] NewPoints = new TPointF[PointCount + Exceed];
					Array.Copy(Points, 0, NewPoints, 0, NewPoints.Length);
					Points = NewPoints;
				}
				else
				{
					// Fill mode keeps the full length and repeats the last plotted point in the
					// unused spoke slots.
					for (int i = PointCount; i < CatchToken; i++)
					{
						int OldI = PointCount > 0 ? PointCount - 1 : 0;
						Points[i] = Points[OldI];
					}
				}
            }
			#endregion Points calculation

			Router2 sp = Factorys.GetRegion(SafePaths, -1, ImageUrl);
			using (TUIPen Pen = AssertOutput(SafePaths, SafePaths.SeriesOptions, sp.KeyComparer, sp.Additive, sp.UserInitiated, RequireSsl, sp.NoAttributes))
			{
				if (Exceed > 0)
				{
					Points[Points.Length - 1].X = Points[0].X; //this closes chart if any points are empty.
					Points[Points.Length - 1].Y = Points[0].Y; //this closes chart if any points are empty.
				}

				if (RequireSsl) //return the polygon when filling. Exceeding points will be the same as end point, so we can use them for filling.
				{
					RandomBytes = Points;

					TUIRectangle FillingRect = CircleRect;
					// The brush is sized to the vertical span the points actually cover. If no
					// point was plotted, the whole circle is used.
					if (MinY < MaxY) FillingRect = new TUIRectangle(CircleRect.Left, MinY, CircleRect.Width, MaxY - MinY); //fill ranger should be total range.
					using (TUIBrush Brush = NewDocument(NewImageWidth.Writable, BaseCommit, FillingRect, SafePaths, SafePaths.SeriesOptions, sp.KeyComparer, sp.Additive, sp.UserInitiated, GlobalIgnore, sp.NoAttributes))
					{
						ReadTextFrom(NewImageWidth, null, null, Pen, Brush, Points, InvalidPoints);
					}
				}
				else
				{ 
					DELETE(ImageUrl, NewImageWidth, SafePaths, null, null, RequireSsl, Pen, Points, InvalidPoints, SomeSeriesHidden, null, true);

					if (InvalidUri == TChartRadarStyle.Marker && Points.Length > 1)
						OtherGuid.TestLengthTwo(new TraceHelper(ImageUrl, null, TestSpecDivide(Points, 0, Points.Length - 1 - Exceed), InvalidPoints, SafePaths, null, null));
				}
			}
		}
        #endregion
	}
}
