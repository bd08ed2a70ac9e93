/*
 * Lays out and draws a chart legend. The constructor caches the legend options and the series.
 * ShouldBeTrue must run before OnStop: it places the legend rectangle inside PropertyCustom,
 * builds the entry list (one entry per series, or one per data point of the first series), and
 * picks how many columns fit. OnStop then draws the frame and the entries. Text is wrapped per
 * cell by AddBlockMap, and EnumMembers draws each cell as a marker sample followed by its text
 * lines. Shared fields carry the layout from one step to the next, so those steps must keep that
 * order.
 */
using System;
using FlexCel.Core;
using System.Globalization;

#pragma warning disable 0429


namespace FlexCel.Render
{

	internal class FooDto : QueueItem
	{

	#region Private Variables

		/// <summary>
		/// Width of a marker sample in multiples of the width of "a": 4.5 when any line or scatter
		/// sample is drawn, 2.5 otherwise.
		/// </summary>
		private const double HiRange = 4.5;
		private const double StatementRole = 2.5;

		/// <summary>
		/// Null when the chart has no legend; the public entry points then return early.
		/// </summary>
		private TChartLegend SetVariables ; //cached values.
		private ChartSeries[] ValuesSet;
		/// <summary>
		/// Legend entries built by TryParseUInt; each entry's Nanoseconds is a point index in
		/// per-point mode, or a series index otherwise.
		/// </summary>
		private LayerActions AutoShowFrame;
		private TUIRectangle NewVisualLines;
		/// <summary>
		/// True when at least one visible line or scatter series has a pen, which widens every
		/// marker sample.
		/// </summary>
		private bool ItemsControl = false;
		/// <summary>
		/// Column count, from 1 up to the entry count; set by Expand.
		/// </summary>
		private int Continuous = 0;
		/// <summary>
		/// Measured size of "a" in the legend font, used as the marker unit.
		/// </summary>
		private TUISize PackagesFile;
		/// <summary>
		/// True when entries are the data points of series 0 rather than one entry per series.
		/// </summary>
		private bool TableNonce = false;
	#endregion


		internal FooDto(ResourceLoader Millis, ExcelFile Ruleset, StatsStorage ItemConverter, ExcelChart OnErrorHook, TUIRectangle IsReplicaSet, ChartSeries[] Forwarders, DateTimeUtils IndentChar, double TextViewState, TChartOptions[] UnsafeToken)
			: base(Millis, Ruleset, ItemConverter, OnErrorHook, IsReplicaSet, IndentChar, TextViewState, UnsafeToken)
		{
			// The legend is read only once, so later changes to the chart are not seen by this
			// object.
			SetVariables = ColBegin.GetChartLegend();
			ValuesSet = Forwarders;
		}

		internal TUIRectangle AddNamedItem()
		{
			return NewVisualLines;
		}

		internal TChartLegendPos ReadMinKey()
		{
			// Callers get NotDocked when there is no legend as well as when it is free-floating.
			if (SetVariables == null) return TChartLegendPos.NotDocked;

			if (SetVariables.Placement != TChartLegendPos.NotDocked) return SetVariables.Placement;

			return TChartLegendPos.NotDocked;
		}



	#region Draw Background
		internal void ShouldBeTrue()
		{
			if (SetVariables == null) return;

			// X and Y are in 1/4000ths of the chart area, so X = 2000 puts the left edge at the
			// middle of the area. The size is converted with HalfDown divided out and then
			// multiplied back.
			NewVisualLines = new TUIRectangle(
				PropertyCustom.Left + PropertyCustom.Width * SetVariables.X / 4000.0,
				PropertyCustom.Top + PropertyCustom.Height * SetVariables.Y / 4000.0,
				SetVariables.WidthInPoints(PropertyCustom.Width / HalfDown) * HalfDown,
				SetVariables.HeightInPoints(PropertyCustom.Height / HalfDown) * HalfDown);

			// The entry list must exist before Expand, which sizes the columns from it.
			AutoShowFrame = TryParseUInt(ReturnTo);
			Expand();
		}


		bool ReadNDigits(int Interceptor, int Values3)
		{
			// An out-of-range series, or one with no data, counts as deleted so it is never
			// listed. Values3 = -1 selects the series' own legend options; a value of 0 or more
			// selects a point.
			if (Interceptor < 0 || Interceptor >= ValuesSet.Length || ValuesSet[Interceptor].DataValues == null) return true;
			return ValuesSet[Interceptor].LegendOptions[Values3]  != null && ValuesSet[Interceptor].LegendOptions[Values3].EntryDeleted;
		}

		static bool WaitForFlush(TChartType Memento)
		{
			return Memento == TChartType.Line || Memento == TChartType.Scatter;
		}

		bool AssignHash(TChartOptions NominalType, int EndColor)
		{
			// The pen only tests whether a line can be drawn; it is disposed at once.
			using (TUIPen GetFilters = HasReaders(EndColor, NominalType, false))
			{
				return  !(GetFilters == null);
			}
		}

		/// <summary>
		/// Per-point mode survives only if every series uses options group 0 and MatchThis rejects
		/// each of them. That happens for a pie, or for varied colors with a single options group.
		/// </summary>
		LayerActions TryParseUInt(TChartOptions[] LogOnToolTip)
		{
			TableNonce = true;
			ItemsControl = false;
			for (int i = 0; i < ValuesSet.Length; i++)
			{
				int TokenArray = ValuesSet[i].ChartOptionsIndex;
				if (MatchThis(LogOnToolTip, TokenArray)) TableNonce = false;
				if (TokenArray > 0) TableNonce = false;
				// Needs ReadNDigits with -1, so a deleted series does not widen the markers of the
				// others.
				if (WaitForFlush(LogOnToolTip[TokenArray].ChartType) && !ReadNDigits(i, -1) && AssignHash(LogOnToolTip[TokenArray], i)) ItemsControl = true;
			}

			if (TableNonce)
			{
				LayerActions FilterDate = new LayerActions();
				// A point with no category label gets its 1-based number as text, e.g. point 0
				// shows "1". Points past the end of the category array are left out.
				if (ValuesSet.Length > 0 && ValuesSet[0].DataValues != null)
					for (int i = 0; i < ValuesSet[0].DataValues.Length; i++)
					{
						if (ReadNDigits(0, i)) continue;
						if (ValuesSet[0].CategoriesValues == null) FilterDate.Add(new RoundFunction((i +1).ToString(CultureInfo.CurrentCulture), i));
						else
						{
							if (i <ValuesSet[0].CategoriesValues.Length)
								FilterDate.Add(new RoundFunction(MetaWrapper.LogInternal(ValuesSet[0].CategoriesValues[i]), i));
						}
					}
				return FilterDate;
			}
			else
			{
				LayerActions InnerValidator = new LayerActions();
				for (int i = 0; i < ValuesSet.Length; i++)
				{
					int TextControl3 = i ;
					if (ReadNDigits(TextControl3, -1)) continue;
					// A series without a title falls back to the localized series text plus
					// SeriesNumber + 1.
					InnerValidator.Add(new RoundFunction(Report2(ValuesSet[TextControl3].TitleValue, ValuesSet[TextControl3].SeriesNumber), i));
				}

				return InnerValidator;
			}
		}

		private static bool MatchThis(TChartOptions[] MarshalInfo, int DefaultRadius)
		{
			if (MarshalInfo[DefaultRadius].ChartType == TChartType.Pie) return false;
			if (MarshalInfo[DefaultRadius].ChangeColorsOnEachSeries && MarshalInfo.Length == 1) return false;
			return true;
		}

		internal static string Report2(object ReflectionEx, int DebugModule)
		{
			if (ReflectionEx == null) return FlxMessages.GetString(FlxMessage.TxtSeries) + (DebugModule + 1).ToString(CultureInfo.CurrentCulture);
			return MetaWrapper.LogInternal(ReflectionEx);
		}

		void Expand()
		{
			// Starts at one column per entry and only shrinks. Example: legend width 200, "a" 5
			// wide, no lines, so the marker is 12.5. A 37.5-wide label then gives 200 / 50 = 4
			// columns.
			Continuous = AutoShowFrame.Count;

			TUIFont Context = TestUpdateAll();

			PackagesFile = ColumnNumber.LayoutWidgets("a", Context);

			double AlgorithmType;
			if (ItemsControl) AlgorithmType = PackagesFile.Width * HiRange;
			else AlgorithmType = PackagesFile.Width * StatementRole;

			for (int i = 0; i < AutoShowFrame.Count; i++)
			{
				TUISize MetaTemplates = ColumnNumber.GetIndexOf(AutoShowFrame[i].SizeOf, Context);

				if (MetaTemplates.Width + AlgorithmType > 0)
				{
					int CompleteTransition = (int)(NewVisualLines.Width / (MetaTemplates.Width + AlgorithmType));

					// At least one column, even when a label is wider than the whole legend.
					if (CompleteTransition < 1) CompleteTransition = 1;

					if (CompleteTransition < Continuous) Continuous = CompleteTransition;
				}

				// One column is the minimum, so the rest of the entries need not be measured.
				if (Continuous <= 1) break;
			}
		}

		internal void OnStop()
		{
			if (SetVariables == null) return;
			CreateModule();

			// The frame is drawn even when there are no entries.
			if (AutoShowFrame.Count <= 0) return;
			EnumMembers(Repositories);
		}

		internal void CreateModule()
		{
			// The frame falls back to a black pen and a white fill.
			using (TUIPen NotImplementedException = ParamDef.GoToFile1(SetVariables.Frame, Colors.Black))
				using (TUIBrush Node2 = AbstractMargin.ToVBNetString(ColumnNumber, NonScheduled, NewVisualLines, SetVariables.Frame, Colors.White))
					ColumnNumber.AnimateHide(NotImplementedException, Node2, NewVisualLines.X, NewVisualLines.Y, NewVisualLines.Width, NewVisualLines.Height);
		}

		internal void EnumMembers(DateTimeUtils WebsiteUrl)
		{
			if (AutoShowFrame == null) return;

			if (Continuous < 1 || AutoShowFrame.Count <= 0) return;

			TUIFont Namespace = TestUpdateAll();

			TUIColor ClassSize = Colors.Black;

			if (SetVariables.TextOptions != null && SetVariables.TextOptions.TextColor != null)
				ClassSize = SetVariables.TextOptions.TextColor.FgColor;

			double Queue2 = NewVisualLines.Width / Continuous;

			// Rows = ceil(entries / columns); 6 entries in 4 columns give 5 / 4 + 1 = 2 rows.
			int Fax = (AutoShowFrame.Count - 1) / Continuous + 1;

			double Lock2;
			if (ItemsControl) Lock2 = PackagesFile.Width * HiRange;
			else Lock2 = PackagesFile.Width * StatementRole;

			// A column no wider than its marker leaves no room for text, so nothing is drawn.
			if (Queue2 <= Lock2) return;

			double[] Dto2 = new double[Fax];

			double[,] Use2 = new double[Fax, Continuous];

			BaseEffect[,] Context2 = new BaseEffect[Fax, Continuous];

			AddBlockMap(WebsiteUrl, Namespace, Queue2, Lock2, Dto2, Use2, Context2);

			double TextViewModel = 0;
			for (int i = 0; i < Dto2.Length; i++)
				TextViewModel += Dto2[i];

			if (TextViewModel <= 0) return;

			// Text too tall for the legend is scaled once by 0.7. The row count is then cut at the
			// first row that still overflows, and the rows before it are kept.
			if (TextViewModel > NewVisualLines.Height)
			{
				TextViewModel = 0;
				for (int i = 0; i < Dto2.Length; i++)
				{
					Dto2[i] *= 0.7;
					for (int j = 0; j < Continuous; j++)
					{
						Use2[i, j] *= 0.7;
						if (Context2[i, j] != null)
							for (int k = 0; k < Context2[i, j].Count; k++)
								Context2[i, j][k].RelationalMask *= 0.7;
					}

					if (TextViewModel + Dto2[i] > NewVisualLines.Height)
					{
						Fax = i;
						break;
					}
					else
					{
						TextViewModel += Dto2[i];
					}
				}
				if (TextViewModel <= 0 || Fax <= 0) return;
			}

			// Leftover height is split evenly per row, with half a gap above the first row.
			double Builds = (NewVisualLines.Height - TextViewModel) / Fax;

			int Producer = -1;
			double Wrapper = Builds / 2;

			for (int i = 0; i < Fax; i++)
			{
				for (int j = 0; j < Continuous; j++)
				{
					// Counts cells in row-major order, matching the order AddBlockMap filled them.
					// In a last row that is not full, the extra cells have null layouts and are
					// skipped.
					Producer ++;

					BaseEffect Editor = Context2[i, j];

					if (Editor != null && Editor.Count > 0)
					{
						// The marker is centred on the first text line, offset half a unit from
						// the column's left edge.
						ZeroInZeroOut(NewVisualLines.X + PackagesFile.Width / 2 +  Queue2 * j, NewVisualLines.Y + Wrapper + (Editor[0].RelationalMask - PackagesFile.Width) / 2, PackagesFile.Width, AutoShowFrame[Producer].Nanoseconds);

						TLegendEntryOptions MonitorFix = null;

						// Per-point legend formatting comes from series 0; otherwise it comes from
						// the series' own legend options.
						if (TableNonce)
							MonitorFix = ValuesSet[0].LegendOptions[AutoShowFrame[Producer].Nanoseconds];
						else
							MonitorFix = ValuesSet[AutoShowFrame[Producer].Nanoseconds].LegendOptions[-1] ;

						using (TUIBrush ModuleDefined = OperatorIs(ClassSize, MonitorFix))
						{
							TUIFont FinalDefault = HashElements(Namespace, MonitorFix);

							double CustomQueue = 0;
							for (int d = 0; d < Editor.Count; d++)
							{
								CustomQueue += Editor[d].RelationalMask;
								// The first line that runs past the row height is drawn clipped to
								// its cell, and the loop then stops.
								if (CustomQueue > Dto2[i])
								{
									ColumnNumber.AssertCode();
									ColumnNumber.BeforeMethod(new TUIRectangle(NewVisualLines.X + j * Queue2, NewVisualLines.Y + Wrapper, Queue2, Dto2[i]));
								}
								// The Y value passed already includes the current line's height,
								// inside a block centred vertically in the row.
								ColumnNumber.SkipIf(MetaWrapper.LogInternal(Editor[d].ShowFullPaths), FinalDefault, ModuleDefined, NewVisualLines.X + Lock2 + Queue2 * j, NewVisualLines.Y + Wrapper + (Dto2[i] - Use2[i, j]) / 2 + CustomQueue, TFlxReadingOrder.Context);
								if (CustomQueue > Dto2[i])
								{
									ColumnNumber.Test2x1x1();
									break;
								}
							}
						}
					}
				}
				Wrapper += Dto2[i] + Builds;
			}
		}

		/// <summary>
		/// Wraps each entry's text to the column width minus the marker width. It records each
		/// row's tallest cell in CanRemove, each cell's height in TableEndpoint, and the wrapped
		/// lines in HeaderTemplate. Entries with null text leave their cell empty but still take a
		/// slot.
		/// </summary>
		private void AddBlockMap(DateTimeUtils ConfigLock, TUIFont SitePrecedence, double BaseAdress, double AddComments, double[] CanRemove, double[,] TableEndpoint, BaseEffect[,] HeaderTemplate)
		{
			int TextView = 0;
			int ChannelGroup = 0;

			for (int i = 0; i < AutoShowFrame.Count; i++)
			{
				if (AutoShowFrame[i].SizeOf != null)
				{
					BaseEffect CompleteOffers = new BaseEffect();
					SourceMethod BaseOne = new SourceMethod();
					TUISize Loader2;
					AstBuilder.AtomNonOctal(ColumnNumber, ConfigLock, HalfDown, new TRichString(AutoShowFrame[i].SizeOf), SitePrecedence, BaseAdress - AddComments, CompleteOffers, out Loader2, false, BaseOne, null);
					if (CanRemove[ChannelGroup] < Loader2.Height) CanRemove[ChannelGroup] = Loader2.Height;
					TableEndpoint[ChannelGroup, TextView] = Loader2.Height;
					HeaderTemplate[ChannelGroup, TextView] = CompleteOffers;
				}

				TextView++;
				if (TextView >= Continuous)
				{
					TextView = 0;
					ChannelGroup++;
				}
			}

		}

		private TUIFont TestUpdateAll()
		{
			TUIFont Verb;
			if (SetVariables.TextOptions != null && SetVariables.TextOptions.Font != null)
			{
				// Uses the legend's own font when set, else the chart's default font, scaled by
				// HalfDown.
				Verb = Repositories.TryMongo(SetVariables.TextOptions.Font.Font, HalfDown);
			}
			else
			{
				Verb = Repositories.TryMongo(ColBegin.DefaultFont.Font, HalfDown);
			}
			return Verb;
		}

	#endregion

	#region Markers

		void ZeroInZeroOut(double Studio, double BsonArray, double IsUserDefined, int Classification)
		{
			// In per-point mode every entry uses series 0's chart type; otherwise the entry index
			// is the series.
			int Control = TableNonce ? 0 : Classification;
			int Tree3View = ValuesSet[Control].ChartOptionsIndex;
			if (WaitForFlush(ReturnTo[Tree3View].ChartType)) WrapperRefTest(Studio, BsonArray, IsUserDefined, Classification, ReturnTo[Tree3View]);
			else TestAbs(Studio, BsonArray, IsUserDefined, Classification, ReturnTo[Tree3View]);
		}

		TUIPen HasReaders(int CommandResult, TChartOptions ModuleCompiled, bool IsSerializable)
		{
			int Control = CommandResult;
			ChartSeriesOptions Options = null;
			int d = CommandResult; // d is the user defined index.
			// In per-point mode, d stays the point index and the point's options override the
			// series options. Otherwise d becomes the series' SeriesNumber.
			if (TableNonce)
			{
				Control = 0;
				Options = ValuesSet[0].Options[CommandResult];
			}
			else
				d = ValuesSet[Control].SeriesNumber;

			return ParamDef.GetPath(ModuleCompiled, ModuleCompiled.SeriesOptions, ValuesSet[Control].Options[-1], Options, d, IsSerializable);
		}

		TUIBrush HeadTags(int InnerValidator, TChartOptions StatusBarText, TUIRectangle IndexCount)
		{
			int Control = InnerValidator;
			ChartSeriesOptions Options = null;
			int d = InnerValidator; // d is the user defined index.
			if (TableNonce)
			{
				Control = 0;
				Options = ValuesSet[0].Options[InnerValidator];
			}
			else
				d = ValuesSet[Control].SeriesNumber;

			return AbstractMargin.TryDefaultFor(ColumnNumber, NonScheduled, IndexCount, StatusBarText, StatusBarText.SeriesOptions, ValuesSet[Control].Options[-1], Options, d);
		}

		static TUIBrush OperatorIs(TUIColor WholeSalePrice, TLegendEntryOptions InMainThread)
		{
			// An entry text colour whose pattern is None yields a null brush, so that entry's text
			// gets no fill.
			if (InMainThread != null && InMainThread.TextFormat != null && InMainThread.TextFormat.TextColor != null)
				if ((InMainThread.TextFormat.TextColor.Pattern)==TFlxFormattingPattern.None)
					return null;
				else
					return TUISolidBrush.Create(InMainThread.TextFormat.TextColor.FgColor);

			return TUISolidBrush.Create(WholeSalePrice);
		}

		TUIFont HashElements(TUIFont EntireSurface, TLegendEntryOptions LastResult)
		{
			if (LastResult != null && LastResult.TextFormat != null && LastResult.TextFormat.Font != null)
			{
				TFlxChartFont f = LastResult.TextFormat.Font;
				return Repositories.TryMongo(f.Font, HalfDown);
			}

			return EntireSurface;
		}


	#endregion


		private void WrapperRefTest(double NewImageHeight, double AlwaysVisible, double CalendarBase, int Threshold, TChartOptions Inventory)
		{
			using (TUIPen Configuration = HasReaders(Threshold, Inventory, false))
			{
				// The sample line runs from 0.5 to 3.5 marker units, at the vertical centre of the
				// unit.
				ColumnNumber.ModeEncoding(Configuration, NewImageHeight + CalendarBase * 0.5, AlwaysVisible + CalendarBase / 2, NewImageHeight + CalendarBase * 3.5, AlwaysVisible + CalendarBase / 2);
				if (!TableNonce)
				{
					TUIPen SetupField = null;
					TUIBrush AlwaysDisplay = null;
					try
					{
						double UniqueConfiguration;
						TChartMarkerType LayoutType;
						// A marker is drawn only per series. It sits at the middle of the line (2
						// units) when the markers are widened, else at 1 unit.
						double ThreadNoYield = ItemsControl ? 2 : 1;
						TUISize MutexInterruptLock;

						ParamDef.DoAsPostAsync(ValuesSet[Threshold], Inventory.SeriesOptions, out SetupField, out AlwaysDisplay, out UniqueConfiguration, out LayoutType, out MutexInterruptLock);

						MutexInterruptLock.Width = CalendarBase;
						MutexInterruptLock.Height = CalendarBase;

						// The marker size is forced to one unit square whatever the series
						// defines.
						AbstractMargin.TestFreeze(new Panorama(ColumnNumber, TUIRectangle.Empty, PropertyCustom), new TPointF(NewImageHeight + CalendarBase * ThreadNoYield, AlwaysVisible + CalendarBase / 2), CalendarBase * 20, LayoutType, MutexInterruptLock, SetupField, AlwaysDisplay, null, null, HalfDown);
					}
					finally
					{
						// Pen and brush come back as out values, so they are disposed here even if
						// drawing throws.
						if (SetupField != null) SetupField.Dispose();
						if (AlwaysDisplay != null) AlwaysDisplay.Dispose();
					}
				}
			}
		}


		private void TestAbs(double NotBetween, double ExceptionCode, double PurgingStore, int Values2, TChartOptions FillText)
		{
			using (TUIPen ConfigurationInitialize = HasReaders(Values2, FillText, true))
			{
				// Box samples stretch to 3 units when line samples are present, so all entries
				// line up.
				double ControlUnit4 = ItemsControl ? PurgingStore * 3 : PurgingStore;
				TUIRectangle PlaceAllOperators4 = new TUIRectangle(NotBetween + PurgingStore * 0.5, ExceptionCode, ControlUnit4, PurgingStore);

				using (TUIBrush ContinueRectangle = HeadTags(Values2, FillText, PlaceAllOperators4))
					ColumnNumber.AnimateHide(ConfigurationInitialize, ContinueRectangle, PlaceAllOperators4.X, PlaceAllOperators4.Y, PlaceAllOperators4.Width, PlaceAllOperators4.Height);
			}
		}
	}
}
