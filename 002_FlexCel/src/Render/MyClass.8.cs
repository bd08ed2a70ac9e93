/*
 * Turns chart series values into pixel points inside a plot rectangle and hands them to the
 * drawing helpers. OnPaste handles category-axis series, drawn as a line or as a filled polygon
 * depending on ValueInt; FindSeatType handles series with numeric values on both axes;
 * GetContentNode splits the 0–100 radius range into one ring per series. StructComplex,
 * AddAfterStop and IsDeleted supply arc outlines, slice offsets and label anchors by angle.
 * OnPaste and FindSeatType share one pattern: an output point array, a lazily created per-slot gap
 * array, and a map from each output slot back to its source index.
 */
using System;
using FlexCel.Core;
using System.Globalization;



namespace FlexCel.Render
{
	internal partial class MyClass: BooleanExpr
	{
		 /// <summary>
		 /// Computes one point per category, then either fills a polygon or draws line segments,
		 /// then processes error bars and drop bars. For stacked areas, ResourceId passes points
		 /// between calls: it carries the previous series' points in, and this series' points out.
		 /// ShellVersion carries the running stack base per category in the same way. Gaps are
		 /// tracked in ForceSummaries, which stays null until the first gap appears, so null means
		 /// no gaps.
		 /// </summary>
		 private void OnPaste(
			ExcelChart FSNormalize,
			ChartSeries SensorId,
			ColorsFixture ManagedType,
			TUIRectangle MapPath,
			TChartOptions TrueStatement,
			TChartDropBars Member1,
			FavoriteSite Sharing,
			FavoriteSite InnerStream,
			bool ValueInt,
			int QueueEndpoint,
			double[] ShellVersion,
			ref TPointF[] ResourceId,
			SqlDataContext Combinator,	
            UserService RouteType,
			bool EffectiveName,
			bool InQueryString,
            Negotiator DateProperty,
            
            ref object[] Orderings)
		 {
			 // Nothing is drawn when the series has no values; ref arguments are left untouched.
			 if (SensorId == null || SensorId.DataValues == null){return;}

			 InvertIfAction DateAxis = null;
			 // When RelativeUri is set, categories are placed by value through DateAxis. If the
			 // category values cannot be read, the flag is cleared on the Sharing object itself
			 // and DateAxis is dropped. The rest of this call then falls back to evenly spaced
			 // categories.
			 if (Sharing.RelativeUri)
			 {
				 if (Orderings == null) {Orderings = SensorId.CategoriesValues;}
				 DateAxis = new InvertIfAction(TimeRange);
				 if (Orderings == null || (!DateAxis.InterpretToken(SensorId, Sharing.IntProperty2, Orderings) && Sharing.Watch))
				 {
					 Sharing.RelativeUri = false;
					 DateAxis = null;
				 }
			 }
			 
			 double ScopeValue = MapPath.Width;
			 double IsSet = MapPath.Height;

			 // WhenStatements is 0 or 1. With 1, each point sits in the middle of its category
			 // slot; with 0, points sit on slot edges.
			 int WhenStatements = ParseDouble(Sharing);	
			 int Symbols = ValueInt ? 1 : 0;
			 int BeforeExpr = 0;
			 // A stacked filled series with a previous series needs room for that series' points
			 // in reverse. The array then holds QueueEndpoint + 2 + (QueueEndpoint - 2) = 2 *
			 // QueueEndpoint slots.
			 if (ValueInt && TrueStatement.IsStacked() && ResourceId != null) {BeforeExpr = (QueueEndpoint - 2);}
			 
			 bool [] ForceSummaries = null;
			 // Sizes: QueueEndpoint for a line, plus two baseline closing points when filled, or
			 // twice QueueEndpoint for a stacked fill on top of another series.
			 TPointF[] LactateDehydrogenase = new TPointF[QueueEndpoint + (Symbols << 1) + BeforeExpr];
			 // Maps each output slot back to its source index; -1 marks a slot that no point was
			 // written to.
			 int[] OriginalOffset = new int[LactateDehydrogenase.Length];
			 for (int RowVersion = 0; RowVersion < OriginalOffset.Length; RowVersion++) {OriginalOffset[RowVersion] = -1;}
			 
			 // FailingNow is the next output slot. It advances for plotted points and for gaps,
			 // but not for skipped values.
			 int FailingNow = 0;

			 // The Y range starts inverted, max at Top and min at Bottom, so the plotted points
			 // narrow it down; it later bounds the fill brush.
			 double NumberValue = MapPath.Top;
			 double OrderInternalNoOrder = MapPath.Bottom;

			 bool HaveVariants = false;

			 // Category spacing. For example, width 400 with 4 categories gives 100 when
			 // WhenStatements is 1 (x = 50, 150, 250, 350), or 400/3 when it is 0 (x = 0 to 400,
			 // endpoints on the edges). Clamping to 1 avoids a zero divisor for a single category.
			 int NullableStream = QueueEndpoint - (1 - WhenStatements);
			 if (NullableStream < 1) {NullableStream = 1;}
			 double IncrementByFactor = ScopeValue / NullableStream;

			 // Empty-cell handling below only applies to non-stacked series. Stacked series treat
			 // empty values as zero.
			 bool Want3 = (!TrueStatement.IsStacked());

			 for (int MyBar = (0); MyBar < (QueueEndpoint); MyBar++)
			 {
				 // Without a date axis, points fill slots in order; with one, HandleSkip chooses
				 // the slot.
				 int BlockOffset = DateAxis == null ? FailingNow : DateAxis.HandleSkip(MyBar);

				 double ItemVisible = 0;
				 double ItemActual = 0;
				 if (MyBar < SensorId.DataValues.Length)
				 {
					 
					 if (!(Sharing.RelativeUri) || 
						 SensorId.CategoriesValues == null ||
						 MyBar < SensorId.CategoriesValues.Length)
					 {
						 // For an unstacked line, an ErrNA value is dropped completely: no slot is
						 // used and no gap is marked, so neighbours are joined.
						 if (!(ValueInt) && (Want3) && MapAliases(SensorId.DataValues[MyBar])) {continue;}

						 
						 if (Want3)
						 {
							 if (SensorId.DataValues[MyBar] == null || MapAliases(SensorId.DataValues[MyBar]))
							 {
								 // NotPlotted leaves a marked gap in the output; Interpolated
								 // drops the point so its neighbours connect. Other modes fall
								 // through and plot the value as zero.
								 switch (FSNormalize.PlotEmptyCells)
								 {
									 case (TPlotEmptyCells.NotPlotted):
										 if (ForceSummaries == null) {ForceSummaries = new bool[LactateDehydrogenase.Length];}
										 ForceSummaries[BlockOffset] = true;
										 FailingNow++;
										 continue;

									 case (TPlotEmptyCells.Interpolated):
										 continue;
								 }
							 }
						 }

						 // Non-numeric values, such as text, are plotted at zero through the
						 // Finish path.
						 if (!(SensorId.DataValues[MyBar] is double)) {goto Finish;}
						 ItemActual = Convert.ToDouble(SensorId.DataValues[MyBar], CultureInfo.CurrentCulture);

						 // DeleteEvent converts the value into axis units. A NaN or infinite
						 // result turns the point into a gap instead of being drawn.
						 ItemVisible = InnerStream.DeleteEvent(ItemActual);
						 if (!Double.IsNaN(ItemVisible) && !Double.IsInfinity(ItemVisible)) {goto Finish;} 

						 if (ForceSummaries == null) {ForceSummaries = new bool[LactateDehydrogenase.Length];}
						 ForceSummaries[BlockOffset] = true;
						 FailingNow++;
						 continue;
					 }
				 }

				 if (Want3)
				 {
					 switch (FSNormalize.PlotEmptyCells)
					 {
						 case (TPlotEmptyCells.NotPlotted):
							 if (ForceSummaries == null) {ForceSummaries = new bool[LactateDehydrogenase.Length];}
							 ForceSummaries[BlockOffset] = true;
							 FailingNow++;
							 continue;

						 case (TPlotEmptyCells.Interpolated):
							 continue;
					 }
				 }
				
				 // Reached with ItemVisible and ItemActual set, or both zero for empty or
				 // non-numeric values.
				 Finish:
				 double ItemSeriesStart = ShellVersion == null? 0: ShellVersion[MyBar];
				 double ItemPx;
				 // ShellVersion holds the stack base in data units when KeyValueForm is set, so
				 // the sum is converted before scaling. Otherwise it holds pixels and is
				 // subtracted after scaling.
				 if (ItemSeriesStart != 0 && InnerStream.KeyValueForm)
				 {
					 ItemPx = (InnerStream.OffsetTable - InnerStream.DeleteEvent(ItemActual + ItemSeriesStart)) * IsSet / (InnerStream.OffsetTable - InnerStream.LastResult);
					 if (Double.IsNaN(ItemPx) || Double.IsInfinity(ItemPx))
					 {
						 if (ForceSummaries == null) {ForceSummaries = new bool[LactateDehydrogenase.Length];}
						 ForceSummaries[BlockOffset] = true;
						 FailingNow++;
						 continue;
					 }
				 }
				 else
				 {
					 // OffsetTable maps to the top edge and LastResult to the bottom. For example,
					 // range 0..100, height 200, value 25 gives (100 - 25) * 200 / 100 = 150
					 // pixels below Top.
					 ItemPx = (InnerStream.OffsetTable - ItemVisible) * IsSet / (InnerStream.OffsetTable - InnerStream.LastResult) - ItemSeriesStart;
				 }

				 if (Sharing.RelativeUri)
				 {
					 // On a date axis, a point whose category is not a number is dropped without
					 // using a slot.
					 if (Orderings == null || MyBar >= Orderings.Length || !(Orderings[MyBar] is double)) {continue;}

					 double CategoryX = DateAxis.OutlineMethod((double)Orderings[MyBar], Sharing.IntProperty2);

					 // A non-positive span puts every point at the horizontal centre. Otherwise
					 // GetPixel also overwrites IncrementByFactor with the date-scaled spacing.
					 if (DateAxis.TimeFormatDays > 0)
					 {
						 LactateDehydrogenase[BlockOffset].X = GetPixel(MapPath.Left, Sharing, DateAxis, ScopeValue, WhenStatements, ref IncrementByFactor, CategoryX);
					 }
					 else
					 {
						 LactateDehydrogenase[BlockOffset].X = (MapPath.Left + MapPath.Right)/2;
					 }
				 }
				 else
				 {
					 // Example: Left 0, spacing 100, WhenStatements 1, third category (index 2)
					 // gives x = 250.
					 LactateDehydrogenase[BlockOffset].X = MapPath.Left + (MyBar + WhenStatements/2.0) * IncrementByFactor;
				 }
				 
				 LactateDehydrogenase[BlockOffset].Y = MapPath.Top + ItemPx;
				 OriginalOffset[BlockOffset] = MyBar;

				 // The point's own label options take priority, with entry -1 as the series
				 // default. HasLine records whether the options are point-specific, because only
				 // then is the existing entry updated in place.
				 if (Combinator != null)
				 {
					 var LabelOptions = Combinator[MyBar];
					 bool HasLine = LabelOptions != null;
					 if (LabelOptions == null) {LabelOptions = Combinator[-1];}

					 if (LabelOptions != null && !LabelOptions.ForceOneLine.LabelOptions.Deleted)
					 {
						  double DataPointHeight = ItemVisible * IsSet/(InnerStream.OffsetTable - InnerStream.LastResult);

                          TUIRectangle ItemLabelRect = GetValueAsLong(InnerStream.Colorizer, ref MapPath, new TUIRectangle(0, MapPath.Top + ItemPx, 0, DataPointHeight), ItemVisible >= 0);
						  
                          bool SwipeLeft;
						  ChartLineOptions SwipeRight;

						  // Leader-line settings come from the series default entry, whichever
						  // options are used here.
						  GetOverlap(Combinator, LabelOptions, out SwipeLeft, out SwipeRight);
						  if (HasLine) 
						  {
							  GetReadPoint(LabelOptions, LactateDehydrogenase[BlockOffset], ManagedType.AutoMapper, ManagedType.Newline, MapPath, ValueInt, ItemLabelRect.Height, Sharing.ModifierTable, InnerStream.ModifierTable);

							  LabelOptions.InEmacs = Sharing;
							  LabelOptions.CheckPeriodMs = InnerStream;
							  LabelOptions.Chars = SwipeLeft;
							  LabelOptions.ButtonReset = SwipeRight;

							  LabelOptions.ValuesOnlyMask = LactateDehydrogenase[BlockOffset];

							  
						  }
						  else
						  {
							  // Without point-specific options, a new label is built from the
							  // default settings and stored under this point's index.
							  JsPack NewLabel = new JsPack(TUIRectangle.Empty, LabelOptions.ForceOneLine, 0, SwipeLeft, SwipeRight);
							  GetReadPoint(NewLabel, LactateDehydrogenase[BlockOffset], ManagedType.AutoMapper, ManagedType.Newline, MapPath, ValueInt, ItemLabelRect.Height, Sharing.ModifierTable, InnerStream.ModifierTable);
							  Combinator.OnPreVisiting(MyBar, NewLabel);
							  NewLabel.InEmacs = Sharing;
							  NewLabel.CheckPeriodMs = InnerStream;
							  NewLabel.ValuesOnlyMask = LactateDehydrogenase[BlockOffset];
						  }
					  }
				 }
			 

				 // Smaller Y is higher on screen. These bounds later size the fill brush.
				 if (LactateDehydrogenase[BlockOffset].Y < OrderInternalNoOrder) {OrderInternalNoOrder = LactateDehydrogenase[BlockOffset].Y;}
				 if (LactateDehydrogenase[BlockOffset].Y > NumberValue) {NumberValue = LactateDehydrogenase[BlockOffset].Y;}

				 FailingNow++;

				 // Accumulates the stack base for the next series, in data units or pixels to
				 // match the reading branch above.
				 if (ShellVersion != null)
				 {
					 if (InnerStream.KeyValueForm)
					 {
						 ShellVersion[MyBar] += ItemActual;
					 }
					 else
					 {
						ShellVersion[MyBar] += (ItemVisible * IsSet/(InnerStream.OffsetTable - InnerStream.LastResult));
					 }
				 }

				 // Records whether any point changes colour, so line drawing switches to
				 // per-segment pens.
				 if (GlobalSelector(TrueStatement.ChangeColorsOnEachSeries, SensorId.Options[MyBar]))
				 {
					 HaveVariants = true;
				 }
			 }

			 
			 // A line drops unused trailing slots. A filled polygon keeps its length and copies
			 // the last written point into the remaining data slots, or slot 0 if none was
			 // written, so the closing points stay at their fixed indices.
			 if (FailingNow < LactateDehydrogenase.Length)
			 {
				 if (!(ValueInt))
				 {
					 TPointF[] NewPoints = new TPointF[FailingNow];
					 Array.Copy(LactateDehydrogenase, 0, NewPoints, 0, NewPoints.Length);
					 LactateDehydrogenase = NewPoints;
				 }
				 else
				 {
					 for (int MyBar = FailingNow; MyBar < QueueEndpoint; MyBar++)
					 {
						 int ElementOffset = FailingNow > 0 ? FailingNow - 1: 0;
						 LactateDehydrogenase[MyBar] = LactateDehydrogenase[ElementOffset];
					 }
				 }
			 }

			 // Error bars are processed before the line is drawn, but after the fill for filled
			 // series (further down).
			 if(!(ValueInt))
			 {
				 PartialCycle2(MapPath, Sharing, InnerStream, ManagedType, LactateDehydrogenase, ForceSummaries, SensorId.HorizontalErrorBars, SensorId.VerticalErrorBars, OriginalOffset);
			 }


			 // Index -1 asks for the series-wide style, used for the shared pen.
			 HelpOption ItemStyle = ExitCode.ImportedType(TrueStatement, (-1), SensorId);
			 using (TUIPen OutlineColor = PageRight(TrueStatement, TrueStatement.SeriesOptions, ItemStyle.Disposing, ItemStyle.Media, ItemStyle.ArrayOfArrays, ValueInt, ItemStyle.CurrentRequest))
			 {
				 if (ValueInt)
				 {
					 // Stacked fill: the polygon closes back along the previous series' top edge.
					 if (TrueStatement.IsStacked() && ResourceId != null)
					 {
						 for (int CategoryWidth = QueueEndpoint - 1; CategoryWidth >= 0; CategoryWidth--)
						 {
							// Reverse order: with QueueEndpoint 3, slots 3, 4 and 5 receive
							// ResourceId[2], [1] and [0]. ResourceId must therefore hold at least
							// QueueEndpoint points.
							LactateDehydrogenase[QueueEndpoint + (QueueEndpoint - 1 - CategoryWidth)].X = ResourceId[CategoryWidth].X;
							LactateDehydrogenase[QueueEndpoint + (QueueEndpoint - 1 - CategoryWidth)].Y = ResourceId[CategoryWidth].Y;
							 if (ResourceId[CategoryWidth].Y < OrderInternalNoOrder)
							 {OrderInternalNoOrder = ResourceId[CategoryWidth].Y;}
							 if (ResourceId[CategoryWidth].Y > NumberValue)
							 {NumberValue = ResourceId[CategoryWidth].Y;}
						 }
					 }
					 else
					 {
						 // Otherwise the polygon closes along the Symbols baseline, from the right
						 // edge back to the left, each inset by half a slot when WhenStatements is
						 // 1.
						 double RequireHttpsPermanent = InnerStream.Symbols;
						 LactateDehydrogenase[QueueEndpoint].X = MapPath.Right - WhenStatements*IncrementByFactor/2;
						 LactateDehydrogenase[QueueEndpoint].Y = MapPath.Top + (InnerStream.OffsetTable - RequireHttpsPermanent) * IsSet/(InnerStream.OffsetTable - InnerStream.LastResult);
						 LactateDehydrogenase[QueueEndpoint + 1].X = MapPath.Left + WhenStatements*IncrementByFactor/2;
						 LactateDehydrogenase[QueueEndpoint + 1].Y = LactateDehydrogenase[QueueEndpoint].Y;

						 if (LactateDehydrogenase[QueueEndpoint].Y < OrderInternalNoOrder)
						 {OrderInternalNoOrder = LactateDehydrogenase[QueueEndpoint].Y;}
						 if (LactateDehydrogenase[QueueEndpoint].Y > NumberValue)
						 {NumberValue = LactateDehydrogenase[QueueEndpoint].Y;}
					 }

					 // Passes this polygon to the next stacked series through the ref parameter.
					 ResourceId = LactateDehydrogenase;
					 TUIRectangle BarArea = MapPath;
					 // The brush area shrinks to the drawn Y range when at least one point moved
					 // the bounds.
					 if (OrderInternalNoOrder < NumberValue) {BarArea = new TUIRectangle(MapPath.Left, OrderInternalNoOrder, MapPath.Width, NumberValue - OrderInternalNoOrder);}

					 using (TUIBrush FillBrush = OnLogout(ManagedType.Rocket, TimeRange, BarArea, TrueStatement, TrueStatement.SeriesOptions, ItemStyle.Disposing, ItemStyle.Media, ItemStyle.ArrayOfArrays, LinkTo, ItemStyle.CurrentRequest))
					 {
						 ColumnDouble(ManagedType, Sharing, InnerStream, OutlineColor, FillBrush, LactateDehydrogenase, ForceSummaries);
					 }
				 }
				 else
				 {
					 // Lines are drawn segment by segment, and the points are queued on
					 // DateProperty for a later pass.
					 Test3655Case2(SensorId, ManagedType, TrueStatement, Sharing, InnerStream, ValueInt, OutlineColor, LactateDehydrogenase, ForceSummaries, HaveVariants, DateAxis, false);
					 DateProperty.PushEach(new SimpleConstant(SensorId, LactateDehydrogenase, TrueStatement, Sharing, InnerStream));
				 }
			 }

			 if (ValueInt)
			 {
				 PartialCycle2(MapPath, Sharing, InnerStream, ManagedType, LactateDehydrogenase, ForceSummaries, SensorId.HorizontalErrorBars, SensorId.VerticalErrorBars, OriginalOffset);
			 }

			 
			 // The drop-bar baseline uses the same value-to-pixel formula as the points, applied
			 // to Symbols.
			 if (Member1 != null)
			 { 
				 ChangeItemKey(ManagedType, LactateDehydrogenase, Member1, Sharing, InnerStream, MapPath.Top + (InnerStream.OffsetTable - InnerStream.Symbols) * IsSet/(InnerStream.OffsetTable - InnerStream.LastResult));
			 
				 if (RouteType != null)
				 {
					 DumpSummary(LactateDehydrogenase, RouteType, ForceSummaries, Member1);
				 }

				 if (RouteType != null)
				 {
					 RouteType.PackageNumber = IncrementByFactor;
					 if (EffectiveName)
					 {
						 RouteType.ImplAttributes = (TPointF[]) LactateDehydrogenase.Clone();
					 }
					 if (InQueryString)
					 {
						 RouteType.IsInType = (TPointF[]) LactateDehydrogenase.Clone();
					 }

					 // Gaps from several series are OR-merged over their common length, so a slot
					 // counts as a gap if any series had one there.
					 if (ForceSummaries != null && (EffectiveName || InQueryString))
					 {
						 if (RouteType.DataProperty == null)
						 {
							 RouteType.DataProperty = (bool[]) ForceSummaries.Clone();
						 }
						 else
						 {
							 for (int MyBar = 0; MyBar < Math.Min(RouteType.DataProperty.Length, ForceSummaries.Length); MyBar ++)
								 if (ForceSummaries[MyBar]) {RouteType.DataProperty[MyBar] = true;}
						 }
					 }
				 }
			 }
			 

		 }

		
		 /// <summary>
		 /// Leader-line output stays false and null unless GetToolbar accepts the label position
		 /// and entry -1 has ForceOneLine settings.
		 /// </summary>
		 private static void GetOverlap(SqlDataContext OfficeLocation, JsPack MaxRedirects, out bool CompareToValue, out ChartLineOptions Counter5)
		 {
			 CompareToValue = false;
			 Counter5 = null;

			 if (!GetToolbar(MaxRedirects.ForceOneLine.LabelOptions.Position))  {return;}

			 var JoinType = OfficeLocation[-1];
			 if (JoinType != null && JoinType.ForceOneLine != null)
			 {
				 CompareToValue = JoinType.ForceOneLine.LeaderLines;
				 Counter5 = JoinType.ForceOneLine.LeaderLineStyle;
			 }
		 }

								
		 /// <summary>
		 /// Maps a date-axis value to an X pixel. The axis spans TimeFormatDays units plus one bar
		 /// width when WhenStatements is 1. Example: width 300, TimeFormatDays 9, bar width 1 gives
		 /// 30 px per unit; a value equal to OverrunData lands at Left + 15. The category spacing
		 /// is written back through JoinExpression.
		 /// </summary>
		 private static Double GetPixel(double ControlName, FavoriteSite CorAppDomain2, InvertIfAction ToAbsolute, double AuthorCountry, int Finallyblock, ref double JoinExpression, double MaxTimeToLive)
		 {

			 double BarWidth = Finallyblock * InvertIfAction.WriteText(CorAppDomain2.IntProperty2);
			 double ByFactor = AuthorCountry/ (ToAbsolute.TimeFormatDays + BarWidth);
			 JoinExpression = ByFactor * BarWidth;
			 return ControlName + (MaxTimeToLive - ToAbsolute.OverrunData + BarWidth/2.0) * ByFactor;
		 }
		 /// <summary>
		 /// Returns 1 (centre in slot) unless Cancelled is set and AddBeforeStart rejects it, which
		 /// gives 0.
		 /// </summary>
		 private static int ParseDouble(FavoriteSite LockOwners)
		 {
			 bool NotApplicable = false;
			 if (LockOwners.Cancelled != null)
			 {
				 if (!AddBeforeStart(LockOwners))
				 {
					 NotApplicable = true;
				 }
			 }
			 if (!NotApplicable) {return 1;}
			 return 0;
		 }

		 /// <summary>
		 /// Only called with Cancelled non-null, as checked in ParseDouble.
		 /// </summary>
		 private static bool AddBeforeStart(FavoriteSite MaxJsonLength)
		 {
			 if (DequeueBatch(MaxJsonLength)) {return true;}
			 return MaxJsonLength.Cancelled.ValueAxisBetweenCategories;
		 }

		 /// <summary>
		 /// True only when every check passes, including AsyncWaitEvent having more than one column
		 /// in its second dimension.
		 /// </summary>
		 private static bool DequeueBatch(FavoriteSite CodeEditor)
		 {
			 if (CodeEditor.IsInUse) {return false;}
			 if (CodeEditor.Cancelled == null) {return false;}
			 if (!CodeEditor.Cancelled.MultiLevelLabels) {return false;}
			 if (CodeEditor.AsyncWaitEvent == null || CodeEditor.AsyncWaitEvent.GetLength(1) <= 1) {return false;}
			 return true;
		 }

		
		 /// <summary>
		 /// Fills the polygon in one call when there are no gaps. Otherwise each run of at least
		 /// two consecutive non-gap points becomes its own closed polygon.
		 /// </summary>
		 private void ColumnDouble(ColorsFixture Mimetypes, FavoriteSite BuiltInClient, FavoriteSite FileSummaries, TUIPen CuisinesIndian, TUIBrush IsComplete, TPointF[] QueryHost, bool[] FixedInstances)
		 {
			 if (FixedInstances == null)
			 {
				 Mimetypes.SerializeStack(BuiltInClient, FileSummaries, CuisinesIndian, IsComplete, QueryHost);
				 return;
			 }

			 for (int MyBar = 0; MyBar < QueryHost.Length - 1; MyBar++)
			 {
				 int MyBar2 = MyBar + 1;
				 // A run must start with two non-gap points; a lone point between gaps is not
				 // filled.
				 if (FixedInstances[MyBar] || FixedInstances[MyBar2]) {continue;}

				 while (MyBar2 < QueryHost.Length && !FixedInstances[MyBar2])
				 {
					 MyBar2++;
				 }

				 if (MyBar2 > MyBar)
				 {
					 // The run covers indices MyBar to MyBar2 - 1. It may reach into the closing
					 // points at the end of the array.
					 TPointF[] OutputConfigs = SetupFixture(QueryHost, MyBar, MyBar2 - 1);
					 Mimetypes.SerializeStack(BuiltInClient, FileSummaries, CuisinesIndian, IsComplete, OutputConfigs);
				 }

				 // Jumps to the gap, or to the end; the loop increment then moves past it.
				 MyBar = MyBar2;
			 }
		 }


		 /// <summary>
		 /// Builds a closed polygon for the run between Warnings and IsPolymorphic, inclusive.
		 /// </summary>
		 private TPointF[] SetupFixture(TPointF[] ConversationId, int Warnings, int IsPolymorphic)
		 {
			 TPointF[] NewPoints; 
			 // A run that reaches the last index already contains the closing points. Their X
			 // values are moved to the third-to-last point and the run's first point, so the
			 // closing edge spans only the run.
			 if (IsPolymorphic == ConversationId.Length - 1)
			 {
				 NewPoints = IsSatisfied(ConversationId, Warnings, IsPolymorphic);

				 if (IsPolymorphic - 2 >= 0)
				 {
					 NewPoints[NewPoints.Length - 2].X = ConversationId[IsPolymorphic - 2].X;
					 NewPoints[NewPoints.Length - 1].X = ConversationId[Warnings].X;
				 }
				 return NewPoints;
			 }

			 // Otherwise the run is copied and two points are appended. They reuse the Y values of
			 // the array's final two entries, under the run's last and first X, so the run closes
			 // against the same edge.
			 NewPoints = new TPointF[IsPolymorphic - Warnings + 1 + 2];
			 Array.Copy(ConversationId, Warnings, NewPoints, 0, IsPolymorphic - Warnings + 1);
			 if (NewPoints.Length > 2)
			 {
				 NewPoints[NewPoints.Length - 2] = new TPointF(NewPoints[NewPoints.Length- 3].X, ConversationId[ConversationId.Length - 2].Y);
				 NewPoints[NewPoints.Length - 1] = new TPointF(NewPoints[0].X, ConversationId[ConversationId.Length - 1].Y);
			 }
			 return NewPoints;
		 }

		 /// <summary>
		 /// Draws lines through the points. Smoothing is read from the series options unless
		 /// ThreadName forces straight lines.
		 /// </summary>
		 private void Test3655Case2(
			 ChartSeries IsStartTag, 
			 ColorsFixture SecondId,
			 TChartOptions OnSerialized,
			 FavoriteSite Weather,
			 FavoriteSite OrderDetails,
			 bool IsLaunchingNew,
			 TUIPen ClassSize,
			 TPointF[] FooDependency,
		     bool[] AddAccessor,
			 bool StepExpression,
			 InvertIfAction TrackingCommit, bool ThreadName)
		 {
			 bool FocusControl = true;
			 if (!ThreadName)
			 {
				 ChartSeriesOptions MaxLength = SavePackages(OnSerialized.SeriesOptions, IsStartTag.Options, IsStartTag.SeriesNumber);
				 FocusControl = MaxLength == null || MaxLength.MiscOptions == null || !MaxLength.MiscOptions.SmoothedLines;
			 }

		 	 // With neither per-point colours nor gaps, the whole polyline is drawn in one call.
		 	 if (!StepExpression && AddAccessor == null)
			 {
				 DropCollection(SecondId, ClassSize, FooDependency, AddAccessor, 0, FooDependency.Length - 1, OrderDetails, Weather, FocusControl);
				 return; 
			 }

			 for (int MyBar = 0; MyBar < FooDependency.Length - 1; MyBar++)
			 {
				 int MyBar2 = MyBar + 1;
				 if (AddAccessor != null)
					 if(AddAccessor[MyBar] || AddAccessor[MyBar2]) {continue;}

				 // Each segment uses the style of its end point, index MyBar + 1.
				 HelpOption ItemStyle = ExitCode.ImportedType(OnSerialized, MyBar + 1, IsStartTag);

				 TUIPen OutlineColor = ClassSize;
				 // A per-point pen is created only when colours vary by point; otherwise the
				 // shared pen is reused.
				 if (GlobalSelector(OnSerialized.ChangeColorsOnEachSeries, IsStartTag.Options[MyBar + 1]))
				 {
					 OutlineColor = PageRight(OnSerialized, OnSerialized.SeriesOptions, ItemStyle.Disposing, ItemStyle.Media, ItemStyle.ArrayOfArrays, IsLaunchingNew, ItemStyle.CurrentRequest);
				 }

				 try
				 {
					 DropCollection(SecondId, OutlineColor, FooDependency, AddAccessor, MyBar, MyBar2, OrderDetails, Weather, FocusControl);
				 }
				 finally
				 {
					 // Only pens created in this loop are disposed; the shared ClassSize belongs
					 // to the caller.
					 if (OutlineColor != null && OutlineColor != ClassSize)
						 OutlineColor.Dispose();
				 }
			 }
		 }

		 /// <summary>
		 /// Plots points whose X comes from the category values and whose Y comes from the data
		 /// values, each scaled on its own axis. Gaps are marked at the output slot, not the source
		 /// index. Lines are skipped for Bubble charts, but error bars are still processed and the
		 /// points are still queued.
		 /// </summary>
		 private void FindSeatType(
			ExcelChart DocumentHeight,
			ChartSeries Updates,
			ColorsFixture FSyncTrue,
			TUIRectangle Geography,
			TScatterChartOptions SensorType,
			FavoriteSite PropertyMap,
			FavoriteSite IsDeferred,
			SqlDataContext WrittenEvents,
			Negotiator ParseUseMaster)
		 {
			 // Both value arrays are required, since X and Y are read from them at the same index.
			 if (Updates == null || Updates.DataValues == null || Updates.CategoriesValues == null) {return;}
			 // Either axis having CharRight not above GeneratorLock stops drawing, which avoids a
			 // zero or negative span in the divisions below.
			 if (IsDeferred.CharRight <= IsDeferred.GeneratorLock || PropertyMap.CharRight <= PropertyMap.GeneratorLock){return;}


			 double ScopeValue = Geography.Width;
			 double IsSet = Geography.Height;
			 double NumberValue = Geography.Top;
			 double BigEndian = Geography.Left;

			 HelpOption ItemStyle = ExitCode.ImportedType(SensorType, (-1), Updates);

			 using (TUIPen OutlineColor = PageRight(SensorType, SensorType.SeriesOptions, ItemStyle.Disposing, ItemStyle.Media, ItemStyle.ArrayOfArrays, false, ItemStyle.CurrentRequest))
			 {
				 TPointF[] LactateDehydrogenase = new TPointF[DisableLogging(Updates, true)];
				 int[] OriginalOffset = new int[LactateDehydrogenase.Length];
				 for (int RowVersion = 0; RowVersion < OriginalOffset.Length; RowVersion++) {OriginalOffset[RowVersion] = -1;}

				 bool HaveVariants = false;
				 int FailingNow = 0;
				 bool[] ForceSummaries = null;

				 for (int MyBar = 0; MyBar < LactateDehydrogenase.Length; MyBar++)
				 {
					 // ErrNA values are dropped without using a slot.
					 if (!(MapAliases(Updates.DataValues[MyBar])))
					 {
						 // A point missing either coordinate follows the chart's empty-cell rule;
						 // other modes fall through and plot it at zero.
						 if (Updates.DataValues[MyBar] == null || Updates.CategoriesValues[MyBar] == null)
						 {
							 switch (DocumentHeight.PlotEmptyCells)
							 {
								 case (TPlotEmptyCells.NotPlotted):
									 if (ForceSummaries == null) {ForceSummaries = new bool[LactateDehydrogenase.Length];}
									 ForceSummaries[FailingNow] = true;
									 FailingNow++;
									 continue;

								 case (TPlotEmptyCells.Interpolated):
									 continue;
							 }	
						 }
					
						 double ItemVisible = 0;
						 // Numeric X is converted through the X axis, and non-finite results
						 // become gaps. A true boolean category gives X = 1; anything else gives
						 // 0.
						 if (Updates.CategoriesValues[MyBar] is double)
						 {
							 ItemVisible = Convert.ToDouble(Updates.CategoriesValues[MyBar], CultureInfo.CurrentCulture);

							 ItemVisible = PropertyMap.DeleteEvent(ItemVisible);
							 if (Double.IsNaN(ItemVisible) || Double.IsInfinity(ItemVisible))
							 {
								 if (ForceSummaries == null) {ForceSummaries = new bool[LactateDehydrogenase.Length];}
								 ForceSummaries[FailingNow] = true;
								 FailingNow++;
								 continue;
							 }
						 }
						 if (Updates.CategoriesValues[MyBar] is bool && (bool)Updates.CategoriesValues[MyBar]) {ItemVisible = 1;}

						 double ItemActual = 0;
						 if (Updates.DataValues[MyBar] is double)
						 {
							 ItemActual = Convert.ToDouble(Updates.DataValues[MyBar], CultureInfo.CurrentCulture);

							 ItemActual = IsDeferred.DeleteEvent(ItemActual);
							 if (Double.IsNaN(ItemActual) || Double.IsInfinity(ItemActual))
							 {
								 if (ForceSummaries == null) {ForceSummaries = new bool[LactateDehydrogenase.Length];}
								 ForceSummaries[FailingNow] = true;
								 FailingNow++;
								 continue;
							 }
						 }

						 // Example: X range 0..10, width 200, x = 2.5 gives Left + 50. Y uses the
						 // inverted formula, so larger values sit higher.
						 LactateDehydrogenase[FailingNow].X = BigEndian + (ItemVisible - PropertyMap.LastResult) * ScopeValue/(PropertyMap.OffsetTable - PropertyMap.LastResult);
						 LactateDehydrogenase[FailingNow].Y = NumberValue + (IsDeferred.OffsetTable - ItemActual) * IsSet/(IsDeferred.OffsetTable - IsDeferred.LastResult);
						 OriginalOffset[FailingNow] = MyBar;
						 
						 // Same label handling as OnPaste, except that no axis references are
						 // stored and the label rect height passed is 0.
						 if (WrittenEvents != null)
						 {
							 var LabelOptions = WrittenEvents[MyBar];
							 bool HasLine = LabelOptions != null;
					 
							 if (LabelOptions == null) {LabelOptions = WrittenEvents[-1];}
							 if (LabelOptions != null && !LabelOptions.ForceOneLine.LabelOptions.Deleted)
							 {
								 bool SwipeLeft;
								 ChartLineOptions SwipeRight;
								 GetOverlap(WrittenEvents, LabelOptions, out SwipeLeft, out SwipeRight);
								 if (HasLine)
								 {
									 GetReadPoint(LabelOptions, LactateDehydrogenase[FailingNow], FSyncTrue.AutoMapper, FSyncTrue.Newline, Geography, false, 0, PropertyMap.ModifierTable, IsDeferred.ModifierTable);
									 LabelOptions.Chars = SwipeLeft;
									 LabelOptions.ButtonReset = SwipeRight;
									 LabelOptions.ValuesOnlyMask = LactateDehydrogenase[FailingNow];
								 }
								 else
								 {
									 JsPack NewLabel = new JsPack(TUIRectangle.Empty, LabelOptions.ForceOneLine, 0, SwipeLeft, SwipeRight);
						  			 GetReadPoint(NewLabel, LactateDehydrogenase[FailingNow], FSyncTrue.AutoMapper, FSyncTrue.Newline, Geography, false, 0, PropertyMap.ModifierTable, IsDeferred.ModifierTable);
						   			 WrittenEvents.OnPreVisiting(MyBar, NewLabel);
						  			 NewLabel.ValuesOnlyMask = LactateDehydrogenase[FailingNow];
								  }
							  }
						 }
						 
						 FailingNow++;

						 if (GlobalSelector(SensorType.ChangeColorsOnEachSeries, Updates.Options[MyBar]))
						 {
							 HaveVariants = true;
						 }
					 }
				 }

				 // Unused slots are trimmed so the drawing helpers only see real points.
				 if (FailingNow < LactateDehydrogenase.Length)
				 {
					 TPointF[] NewPoints = new TPointF[FailingNow];
					 Array.Copy(LactateDehydrogenase, 0, NewPoints, 0, NewPoints.Length);
					 LactateDehydrogenase = NewPoints;
				 }

				 PartialCycle2(Geography, PropertyMap, IsDeferred, FSyncTrue, LactateDehydrogenase, ForceSummaries, Updates.HorizontalErrorBars, Updates.VerticalErrorBars, OriginalOffset);

				 if (SensorType.ChartType != TChartType.Bubble)
				 {
					 Test3655Case2(Updates, FSyncTrue, SensorType, PropertyMap, IsDeferred, false, OutlineColor, LactateDehydrogenase, ForceSummaries, HaveVariants, new InvertIfAction(null), false);
				 }
				 ParseUseMaster.PushEach(new SimpleConstant(Updates, LactateDehydrogenase, SensorType, PropertyMap, IsDeferred));
			 }
		 }

		/// <summary>
		/// True only for the boxed ErrNA error value; null and all other values give false.
		/// </summary>
		private static bool MapAliases(object StatsPeriodSec)
		{
			return StatsPeriodSec is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)StatsPeriodSec == TFlxFormulaErrorValue.ErrNA;
		}

		 /// <summary>
		 /// Builds a slice outline from an outer arc given by AddParent, centred at (PaddingTop,
		 /// CamelCaseText). An inner arc is added when the inner sizes are not both zero. Points at
		 /// the joins are duplicated.
		 /// </summary>
		 internal static TPointF[] StructComplex(double PaddingTop, double CamelCaseText, double HasCookies, double DockItem, double TheTextBox, double OpeningBracket, double Recover, double FastMod)
		 {
			 TPointF[] TrishulPoints = NanoContainer.AddParent(PaddingTop, CamelCaseText, HasCookies, DockItem, 0, Recover, FastMod);

			 // Pie case, n arc points, length n + 6: slots 0 and 1 hold the centre, slot 2 repeats
			 // the first arc point, slots 3 to n + 2 hold the arc, slot n + 3 repeats its last
			 // point, and the final two slots return to the centre. For n = 4 the length is 10.
			 if (TheTextBox == 0 && OpeningBracket == 0)
			 {
				 TPointF[] NewPoints = new TPointF[TrishulPoints.Length + 6]; 
				 Array.Copy(TrishulPoints, 0, NewPoints, 3, TrishulPoints.Length);
				 NewPoints[0] = new TPointF(PaddingTop, CamelCaseText);
				 NewPoints[1] = NewPoints[0];
				 NewPoints[2] = NewPoints[3];
				 int Root16mer = NewPoints.Length - 3;
				 NewPoints[Root16mer] = NewPoints[Root16mer - 1];
				 NewPoints[Root16mer + 1] = NewPoints[0];
				 NewPoints[Root16mer + 2] = NewPoints[0];

				 return NewPoints;
			 }
			 else
			 {
				 // Ring case: the inner arc (m points) is stored reversed at the tail, so the
				 // outline runs from the inner start, along the outer arc, and back along the
				 // inner arc. The total is n + m + 5 points.
				 TPointF[] InternalPoints = NanoContainer.AddParent(PaddingTop, CamelCaseText, TheTextBox, OpeningBracket, 0, Recover, FastMod);
				 TPointF[] NewPoints = new TPointF[TrishulPoints.Length + InternalPoints.Length + 5]; 
				 Array.Copy(TrishulPoints, 0, NewPoints, 3, TrishulPoints.Length);
				 
				 for (int MyBar = 0; MyBar < InternalPoints.Length; MyBar++)
				 {
					 NewPoints[NewPoints.Length - 1 - MyBar] = InternalPoints[MyBar];
				 }
				 NewPoints[0] = InternalPoints[0];
				 NewPoints[1] = NewPoints[0];
				 NewPoints[2] = NewPoints[3];

				 // Slot n + 3 repeats the last outer point, and slot n + 4 repeats the first
				 // reversed inner point, joining the two arcs.
				 int DesiredScale = 3 + TrishulPoints.Length;
				 NewPoints[DesiredScale] = NewPoints[DesiredScale - 1];
				 NewPoints[DesiredScale + 1] = NewPoints[DesiredScale + 2];
				 
				 return NewPoints;
			 }
		 }

		 /// <summary>
		 /// Returns the absolute value of a numeric data value, and 0 for anything else.
		 /// </summary>
		 private static double TriggerResumed(ChartSeries ShowNext, int DataUnitType)
		 {
			 double Offset = 0;
			 
			 if (ShowNext.DataValues[DataUnitType] is double)
			 {
				 Offset = Convert.ToDouble(ShowNext.DataValues[DataUnitType], CultureInfo.CurrentCulture);
				 if (Offset < 0){Offset = -Offset;}
			 }
			 
			 return Offset;
		 }	


	 /// <summary>
	 /// Must be called with IsUnique running from 0 upward. LongCaption carries each ring's outer
	 /// radius in as the next ring's inner radius. A non-doughnut chart draws only the first
	 /// series, across the full 0–100 range.
	 /// </summary>
	 private void GetContentNode(
			ChartSeries EndTime,
			int IsUnique,
			int Member3,
		    ExcelChart FailCounter,
			ColorsFixture EmptyTemplate,
			InputModel BaseDeleteTask,
			TUIRectangle RequireSsl,
			TPieChartOptions OwnerEmail,
		    ref double LongCaption,

			SqlDataContext Afternoon)
		 {
			 if (EndTime == null || EndTime.DataValues == null){return;}

			 if (OwnerEmail.IsDoughnut)
			 {
				 double FlxConvert = OwnerEmail.DoughnutRadius;
				 // The first ring starts at the hole size.
				 if (IsUnique == 0) {LongCaption = FlxConvert;}

				 // Rings share the space outside the hole evenly. Example: hole 50 with 2 series
				 // gives 50–75 and 75–100. The last ring is flagged to the drawing call.
				 double PostErrorHandler = FlxConvert + (IsUnique + 1)/((double)Member3) * (100 - FlxConvert);

				 IsExpired(EndTime, FailCounter, EmptyTemplate, RequireSsl, 
					 OwnerEmail, LongCaption, PostErrorHandler, IsUnique == Member3 - 1, Afternoon);
				 LongCaption = PostErrorHandler;
			 }
			 else
			 {
				 if (IsUnique > 0) {return;}
				 IsExpired(EndTime, FailCounter, EmptyTemplate, RequireSsl, 
					 OwnerEmail, 0, 100, true, Afternoon);
			 }
		 }

		
		 /// <summary>
		 /// Moves a point outward along angle Value2fff by SliceDistance percent of Bodytype.
		 /// Example: distance 10 and radius 200 give a 20 px shift. Without pie options, the point
		 /// is returned unchanged.
		 /// </summary>
		 private static void AddAfterStop(double VisualLines, double TestRegister, ChartSeriesOptions Postfixes, double Value2fff, double Bodytype, out double AutoScroll, out double IsEmptyElement)
		 {
			 AutoScroll = VisualLines;
			 IsEmptyElement = TestRegister;

			 if (Postfixes == null || Postfixes.PieOptions == null) {return;}

			 double CurrentPage4Results = Postfixes.PieOptions.SliceDistance * Bodytype/100;
			 AutoScroll += CurrentPage4Results * Math.Cos(Value2fff);
			 IsEmptyElement += CurrentPage4Results * Math.Sin(Value2fff);		
		 }

		 private static void IsDeleted(
			JsPack OnMono, 
			double AnyChar,
			double IndentEnumBody,
			double UsingScopes,
			double JobDetail,
			double Repeatinterval,
			double PublicBlobName,
			TUIRectangle CreatedType,
			TUIRectangle AbsoluteUrl,
			bool ItemLayouts,

			TUIRectangle CANCELLED)
		 {
			 // The label anchor sits at radius UsingScopes along the slice's middle angle.
			 double BlindHistory = (Repeatinterval + PublicBlobName)/2;
			 OnMono.ValuesOnlyMask = new TPointF(AnyChar + UsingScopes * Math.Cos(BlindHistory), IndentEnumBody + UsingScopes * Math.Sin(BlindHistory));
			 // A non-zero JobDetail forces the Center position, whatever the label settings say.
			 TDataLabelPosition FormsRoot = JobDetail == 0 ? OnMono.ForceOneLine.LabelOptions.Position : TDataLabelPosition.Center;
			 if (FormsRoot == TDataLabelPosition.Any)
			 {
				 // A manual offset adjusts both radius and angle: Y = 250 scales the radius by
				 // 1.5, and X = 90 adds π/2. A negative resulting radius leaves the label fields
				 // unset.
				 if (!OnMono.ForceOneLine.PositionZeroBased.HasValue && !OnMono.ForceOneLine.PositionXls.PointIs0to4000)
				 {
					 TPoint MyLocal = OnMono.ForceOneLine.PositionXls.Point;
					 double ApplyToFiles = UsingScopes * (1 + (double)MyLocal.Y/500);
					 if (ApplyToFiles < 0) {return;}

					 double TransactionTable = BlindHistory + (double)MyLocal.X * Math.PI/180;
					 WrapException(OnMono, AnyChar, IndentEnumBody, ApplyToFiles, TransactionTable);
					 return;
				 }
				 else 
				 {
					 WrapException(OnMono, AnyChar, IndentEnumBody, UsingScopes, BlindHistory);
			
					 // Without usable offsets, the label is placed at the middle angle and its
					 // bounds are then recomputed from the plot rectangles.
					 OnMono.FormBoundary = MongoIdentity.FileUrl(CreatedType, AbsoluteUrl, CANCELLED, DispatchRead(OnMono.FormBoundary.BindingMode), OnMono.ForceOneLine, 1, 1, false);
					 return;
				 }

			 }

			 // Each position delegates to a placement helper. Automatic and AutoPie also record
			 // the slice geometry in a new ProfileLevel for later adjustment.
			 switch (FormsRoot)
			 {
				case TDataLabelPosition.Center:
					TestSetAll(OnMono, AnyChar, IndentEnumBody, UsingScopes, JobDetail, BlindHistory);
					break;

				case TDataLabelPosition.Inside:
					AttachDragDrop(OnMono, AnyChar, IndentEnumBody, UsingScopes, BlindHistory);
					break;

				case TDataLabelPosition.Automatic:
				case TDataLabelPosition.AutoPie:
					AttachDragDrop(OnMono, AnyChar, IndentEnumBody, UsingScopes, BlindHistory);
					OnMono.GenericsOnly = new ProfileLevel(AnyChar, IndentEnumBody, UsingScopes, Repeatinterval, PublicBlobName);
					BeforeMethod(AnyChar, IndentEnumBody, UsingScopes, BlindHistory, out OnMono.GenericsOnly.DefaultVerSize, out OnMono.GenericsOnly.RPCByte, out OnMono.GenericsOnly.Forwarders, out OnMono.GenericsOnly.ProjectionId, out OnMono.GenericsOnly.ExcludeDays);
					break;
				default:
					WrapException(OnMono, AnyChar, IndentEnumBody, UsingScopes, BlindHistory);
					break;
			 }

		 }

		 /// <summary>
		 /// Writes the five placement results for a label at radius DurationType and angle SubSub
		 /// directly into the label's fields.
		 /// </summary>
		 private static void WrapException(JsPack ResolvedLinkTo, double RewriteHtml, double FoldersPath, double DurationType, double SubSub)
		 {
			 BeforeMethod(RewriteHtml,FoldersPath, DurationType,SubSub, out ResolvedLinkTo.FormBoundary.BindingMode, out ResolvedLinkTo.FinallyExpr, out ResolvedLinkTo.XmlData, out ResolvedLinkTo.ConfirmNo, out ResolvedLinkTo.MappingStore);
		 }
	}
}
