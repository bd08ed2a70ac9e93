/*
 * Lays out and draws a chart legend. BuildCommit must run first: it places the legend rectangle
 * inside the chart area, collects one entry per series or one per data point, and picks a column
 * count that fits the widest text. ExecuteRedo then draws the frame and calls ResolveMeta, which
 * wraps each entry into a row-major grid, shrinks or drops rows that do not fit, and draws a
 * symbol and text per cell. The fields MemberRef, LeaveImport, RefKeywordRole, ResponseBytes,
 * MyTolerance and ViewCache carry that state between the two phases.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
	/// <summary>
	/// Holds a set of chart drawing options. The constructor fills eight of the fields from its
	/// arguments; every other field keeps its default until set directly.
	/// </summary>
	internal class InvalidFilter3
	{
		internal double TotalSnapshots;
		internal double HasNull;
		internal double ModeSwitch;
		internal double Condition;
		internal bool Preferred32Bit;
		internal bool Prepare2;
		internal bool DragSize;
		internal double Forward;
		internal double Mutator;
		internal bool FrameReg;
		internal TFlxChartFont Invmask;
		internal string IsPressed;
		internal string Partials;
		internal TAxisLineOptions InlineObjects;
		internal TAxisTickOptions PositionStack;
		internal TAxisRangeOptions Tvals;
		internal bool LeaseIdHeader;
		internal bool PRIME4;
		internal bool Stsfld;
		internal bool MaxChunksCount;
		internal HttpResponse Chain2;
		internal HttpResponse LineManager;
		internal HttpResponse TheSource;
		internal bool ThePackage;
		internal bool Female;
		internal object[] Fontsize;
		internal TDataLabel SemErr;

		internal InvalidFilter3(double IsOptional, double Coefficient, double FSNormalize, double Complex, bool AllowedMethods, bool FormsService, bool InMemory, bool NextInChain)
		{
			TotalSnapshots = IsOptional;
			HasNull = Coefficient;
			ModeSwitch = FSNormalize;
			Condition = Complex;
			Preferred32Bit = AllowedMethods;
			DragSize = FormsService;
			Prepare2 = InMemory;
			Female = NextInChain;
		}
	}

	/// <summary>
	/// One legend entry: NsSymbol is the display text and Oldval is the data point index in
	/// per-point mode, or the position in the series array in per-series mode.
	/// </summary>
	internal class MetaWrapper
	{
		internal string NsSymbol;
		internal int Oldval;

		internal MetaWrapper(string Coordinates, int Identifiers)
		{
			NsSymbol = Coordinates;
			Oldval = Identifiers;
		}
	}

	internal class RuntimeVersion : VDirTool
	{
		/// <summary>
		/// Width of the symbol area, in widths of the letter "a", used when some line or scatter
		/// series draws a visible line (ViewCache).
		/// </summary>
		private const double StatePaused = 4.5;
		/// <summary>
		/// Symbol area width, in widths of the letter "a", when no such line is drawn.
		/// </summary>
		private const double NewThreadState = 2.5;
		private TChartLegend Label3;
		private ChartSeries[] Profile;
		private MemberExpr MemberRef;
		private TUIRectangle LeaveImport;
		/// <summary>
		/// True when the wider symbol area is needed; set by AddDefines.
		/// </summary>
		private bool ViewCache;
		/// <summary>
		/// Number of legend columns; CompleteRaw computes it and ResolveMeta uses it.
		/// </summary>
		private int RefKeywordRole;
		/// <summary>
		/// Measured size of the letter "a" in the legend font; used as the unit for symbol size and
		/// spacing.
		/// </summary>
		private TUISize ResponseBytes;
		/// <summary>
		/// True when entries are per data point of the first series; false when there is one entry
		/// per series.
		/// </summary>
		private bool MyTolerance;

		internal RuntimeVersion(CV_cookietype RequiredInput, ExcelFile CodeMappings, StopHost ResponseUri, ExcelChart Widget, TUIRectangle LongPrimitiveN, ChartSeries[] Tagline, DefaultRules KeepConnection, double AppGuid, TChartOptions[] EventEntryHTML)
			: base(RequiredInput, CodeMappings, ResponseUri, Widget, LongPrimitiveN, KeepConnection, AppGuid, EventEntryHTML)
		{
			Label3 = MemberRole.GetChartLegend();
			Profile = Tagline;
		}

		/// <summary>
		/// Returns the legend rectangle; it holds its default value until BuildCommit runs.
		/// </summary>
		internal  TUIRectangle AttackOnValue()
		{
			return LeaveImport;
		}

		/// <summary>
		/// Reports the legend placement, falling back to NotDocked when the chart has no legend.
		/// </summary>
		internal TChartLegendPos ResolveFile()
		{
			if (Label3 == null)
			{
				return TChartLegendPos.NotDocked;
			}

			if (Label3.Placement != TChartLegendPos.NotDocked)
			{
				return Label3.Placement;
			}

			return TChartLegendPos.NotDocked;
		}

		/// <summary>
		/// Must run before ExecuteRedo or ResolveMeta. X and Y are in 1/4000 of the chart area:
		/// with Left 10, Width 400 and X 3000, the legend starts at 10 + 400 * 3000 / 4000 = 310.
		/// </summary>
		internal void BuildCommit()
		{
			if (Label3 == null)
			{
				return;
			}

			LeaveImport = new TUIRectangle(
				XmlnsProperty.Left + XmlnsProperty.Width * Label3.X / 4000d,
				XmlnsProperty.Top + XmlnsProperty.Height * Label3.Y / 4000d,
				Label3.WidthInPoints(XmlnsProperty.Width / Optional) * Optional,
				Label3.HeightInPoints(XmlnsProperty.Height / Optional) * Optional);

			MemberRef = AddDefines(ChunkFile);
			CompleteRaw();
		}

		/// <summary>
		/// Returns true when an entry should be skipped: the series index is out of range, the
		/// series has no data, or the legend option at DefaultOffset exists and is deleted.
		/// Per-series callers pass -1 as DefaultOffset.
		/// </summary>
		private bool LeftShift(int IsOver9000, int DefaultOffset)
		{
			if (IsOver9000 < 0 || IsOver9000 >= Profile.Length || Profile[IsOver9000].DataValues == null)
			{
				return true;
			}
			return Profile[IsOver9000].LegendOptions[DefaultOffset] != null && Profile[IsOver9000].LegendOptions[DefaultOffset].EntryDeleted;
		}

		/// <summary>
		/// Line and scatter charts get a line sample as their symbol; all other types get a box.
		/// </summary>
		private static bool ReadDigit(TChartType RemoteUrl)
		{
			return RemoteUrl == TChartType.Line || RemoteUrl == TChartType.Scatter;
		}

		/// <summary>
		/// Checks whether a pen can be made for the series, then disposes it at once; only the null
		/// test matters.
		/// </summary>
		private bool ReadScopedCode(TChartOptions TriggerFlags, int Subtract)
		{
			using (TUIPen Pen = NoReturnValue(Subtract, TriggerFlags, false))
			{
				return Pen != null;
			}
		}

		/// <summary>
		/// Picks the entry mode and builds the entry list. Per-point mode survives only if every
		/// series is in the first options group and each group is a pie or varies colors with a
		/// single group. An empty series array keeps per-point mode and yields no entries.
		/// </summary>
		private MemberExpr AddDefines(TChartOptions[] TrueBool)
		{
			MyTolerance = true;
			ViewCache = false;

			for (int i = 0; i < Profile.Length; i++)
			{
				int chartOptionsIndex = Profile[i].ChartOptionsIndex;
				if (RehabService(TrueBool, chartOptionsIndex))
				{
					MyTolerance = false;
				}

				if (chartOptionsIndex > 0)
				{
					MyTolerance = false;
				}

				// Any line or scatter series that has a visible legend entry and a pen makes every
				// symbol slot wider.
				if (ReadDigit(TrueBool[chartOptionsIndex].ChartType) && !LeftShift(i, -1) && ReadScopedCode(TrueBool[chartOptionsIndex], i))
				{
					ViewCache = true;
				}
			}

			if (MyTolerance)
			{
				MemberExpr Labels = new MemberExpr();
				if (Profile.Length > 0 && Profile[0].DataValues != null)
				{
					for (int i = 0; i < Profile[0].DataValues.Length; i++)
					{
						if (LeftShift(0, i))
						{
							continue;
						}

						if (Profile[0].CategoriesValues == null)
						{
							// Without category values, points are labelled 1, 2, 3 and so on.
							// Points past the end of the category array are left out.
							Labels.Add(new MetaWrapper((i + 1).ToString(CultureInfo.CurrentCulture), i));
						}
						else
						{
							if (i < Profile[0].CategoriesValues.Length) Labels.Add(new MetaWrapper(SomethingC.TestQueryNotIn(Profile[0].CategoriesValues[i]), i));
						}
					}
				}
				return Labels;
			}
			else
			{
				MemberExpr Labels = new MemberExpr();
				for (int i = 0; i < Profile.Length; i++)
				{
					int sIndex = i;
					if (LeftShift(sIndex, -1))
					{
						continue;
					}
					// Oldval stores the position i in the series array, so later lookups index
					// Profile by it directly.
					Labels.Add(new MetaWrapper(RootAt(Profile[sIndex].TitleValue, Profile[sIndex].SeriesNumber), i));
				}

				return Labels;

			}
		}

		/// <summary>
		/// Returns true when this options group forces one entry per series.
		/// </summary>
		private static bool RehabService(TChartOptions[] HostName, int Padding)
		{
			if (HostName[Padding].ChartType == TChartType.Pie)
			{
				return false;
			}
			if (HostName[Padding].ChangeColorsOnEachSeries && HostName.Length == 1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A series without a title is named from the localized series text plus its one-based
		/// number; for example, SeriesNumber 0 gives the text followed by "1".
		/// </summary>
		internal static string RootAt(object FavoriteSites, int PasswordHash)
		{
			if (FavoriteSites == null)
			{
				return FlxMessages.GetString(FlxMessage.TxtSeries) + (PasswordHash + 1).ToString(CultureInfo.CurrentCulture);
			}
			return SomethingC.TestQueryNotIn(FavoriteSites);
		}

		/// <summary>
		/// Starts from one column per entry and lowers the count to what the widest text allows.
		/// Example: legend width 200, "a" width 5, no wide symbols, so MinSpace is 12.5; a text
		/// 37.5 wide needs 50 per column, giving 4 columns. The count never drops below 1, and the
		/// loop stops once it reaches 1.
		/// </summary>
		private void CompleteRaw()
		{
			RefKeywordRole = MemberRef.Count;
			TUIFont Font = ShouldBeSelect();
			FieldFill Ft = new FieldFill("a", TFlxReadingOrder.LeftToRight);
			ResponseBytes = PendingSend.InitObj1(Ft, Font, null);
			double MinSpace;
			if (ViewCache)
			{
				MinSpace = ResponseBytes.Width * StatePaused;
			}
			else
			{
				MinSpace = ResponseBytes.Width * NewThreadState;
			}

			for (int i = 0; i < MemberRef.Count; i++)
			{
				FieldFill Ft1 = new FieldFill(MemberRef[i].NsSymbol, TFlxReadingOrder.Context);
				TUISize htm1 = PendingSend.CreateClassMap(Ft1, Font, null);
				if (htm1.Width + MinSpace > 0)
				{
					int newCols = (int)(LeaveImport.Width / (htm1.Width + MinSpace));
					if (newCols < 1) newCols = 1;
					if (newCols < RefKeywordRole) RefKeywordRole = newCols;
				}
				if (RefKeywordRole <= 1) break;
			}
		}

		/// <summary>
		/// Draws the frame and then the entries; both need BuildCommit to have run.
		/// </summary>
		internal void ExecuteRedo()
		{
			if (Label3 == null)
			{
				return;
			}

			TrueAndFalse();
			if (MemberRef.Count <= 0)
			{
				return;
			}

			ResolveMeta(StartTimeout);
		}

		/// <summary>
		/// Frame pen defaults to black and the fill to white unless the legend frame says
		/// otherwise.
		/// </summary>
		internal void TrueAndFalse()
		{
			using (TUIPen Pen = TrackingSpan.WriteJson(Label3.Frame, Colors.Black))
			using (TUIBrush Brush = TheGetMethod.GetHttpMethod(PendingSend, TxtServer, LeaveImport, Label3.Frame, Colors.White))
			{
				PendingSend.CompileQuery(Pen, Brush, LeaveImport.X, LeaveImport.Y, LeaveImport.Width, LeaveImport.Height);
			}
		}

		/// <summary>
		/// Example of the grid: 7 entries in 3 columns give (7 - 1) / 3 + 1 = 3 rows. When a column
		/// is no wider than the symbol area, no text fits, so nothing is drawn.
		/// </summary>
		internal void ResolveMeta(DefaultRules Folders)
		{
			if (MemberRef == null)
			{
				return;
			}

			if (RefKeywordRole < 1 || MemberRef.Count <= 0)
			{
				return;
			}

			TUIFont Font = ShouldBeSelect();
			TUIColor FontColor = Colors.Black;
			if (Label3.TextOptions != null && Label3.TextOptions.TextColor != null) FontColor = Label3.TextOptions.TextColor.FgColor;
			double ColWidth = LeaveImport.Width / RefKeywordRole;
			int Rows = (MemberRef.Count - 1) / RefKeywordRole + 1;
			double MinSpace;
			if (ViewCache)
			{
				MinSpace = ResponseBytes.Width * StatePaused;
			}
			else
			{
				MinSpace = ResponseBytes.Width * NewThreadState;
			}
			if (ColWidth <= MinSpace)
			{
				return;
			}

			double[] RowHeight = new double[Rows];
			double[,] AllLayout = new double[Rows, RefKeywordRole];
			DraftOrder[,] drawn = new DraftOrder[Rows, RefKeywordRole];

			PutBlockList(Folders, Font, ColWidth, MinSpace, RowHeight, AllLayout, drawn);

			double totalLegendHeight = 0;
			for (int row = 0; row < RowHeight.Length; row++)
			{
				totalLegendHeight += RowHeight[row];
			}

			if (totalLegendHeight <= 0)
			{
				return;
			}

			// When the rows are too tall, every height is scaled to 70% once. Rows that still do
			// not fit are dropped from the first one that overflows; if none fits, nothing is
			// drawn.
			if (totalLegendHeight > LeaveImport.Height)
			{
				totalLegendHeight = 0;
				for (int i = 0; i < RowHeight.Length; i++)
				{
					RowHeight[i] *= 0.7;
					for (int j = 0; j < RefKeywordRole; j++)
					{
						AllLayout[i, j] *= 0.7;
						if (drawn[i, j] != null)
						{
							for (int k = 0; k < drawn[i, j].Count; k++)
							{
								drawn[i, j][k].OtherCount *= 0.7;
							}
						}
					}

					if (totalLegendHeight + RowHeight[i] > LeaveImport.Height)
					{
						Rows = i;
						break;
					}
					totalLegendHeight += RowHeight[i];
				}

				if (totalLegendHeight <= 0 || Rows <= 0)
				{
					return;
				}
			}

			// Spare height is shared evenly: half a share above the first row and a full share
			// after each row, so the grid is centred vertically.
			double extraHeight = (LeaveImport.Height - totalLegendHeight) / Rows;

			// cnt advances for every cell, empty ones included. It stays equal to the entry index
			// because PutBlockList filled the grid in the same row-major order.
			int cnt = -1;
			double accHeight = extraHeight / 2;
			for (int row = 0; row < Rows; row++)
			{
				for (int col = 0; col < RefKeywordRole; col++)
				{
					cnt++;
					DraftOrder linesCol = drawn[row, col];
					if (linesCol != null && linesCol.Count > 0)
					{
						// The symbol sits half an "a" into the column and is centred on the first
						// wrapped line.
						OnToggle(LeaveImport.X + ResponseBytes.Width / 2 + ColWidth * col, LeaveImport.Y + accHeight + (linesCol[0].OtherCount - ResponseBytes.Width) / 2, ResponseBytes.Width, MemberRef[cnt].Oldval);
						TLegendEntryOptions deff = null;
						if (MyTolerance)
						{
							deff = Profile[0].LegendOptions[MemberRef[cnt].Oldval];
						}
						else
						{
							deff = Profile[MemberRef[cnt].Oldval].LegendOptions[-1];
						}

						using (TUIBrush fontCol = VariadicArgs3a(FontColor, deff))
						{
							TUIFont fFont = AddToBookmarks(Font, deff);
							double totalRowHeight = 0;
							for (int i = 0; i < linesCol.Count; i++)
							{
								totalRowHeight += linesCol[i].OtherCount;
								// A line that would pass the row height is drawn with the cell
								// rectangle passed to Unregister between ParseType and
								// OnClickDock, and no later lines of that entry are drawn.
								if (totalRowHeight > RowHeight[row])
								{
									PendingSend.ParseType();
									PendingSend.Unregister(new TUIRectangle(LeaveImport.X + col * ColWidth, LeaveImport.Y + accHeight, LeaveImport.X + (col + 1) * ColWidth, LeaveImport.Y + accHeight + RowHeight[row]));
								}
								// Text begins after the symbol area and is centred vertically in
								// the row by the difference between row height and cell height.
								double x = LeaveImport.X + MinSpace + ColWidth * col;
								PendingSend.SetLoadedEvent(linesCol[i].IdLength, fFont, fontCol, ref x, LeaveImport.Y + accHeight + (RowHeight[row] - AllLayout[row, col]) / 2 + totalRowHeight, false, linesCol[i].Prepare0, null);
								if (totalRowHeight > RowHeight[row])
								{
									PendingSend.OnClickDock();
									break;
								}
							}
						}
					}
				}
				accHeight += RowHeight[row] + extraHeight;
			}
		}

		/// <summary>
		/// Wraps each entry's text to the column width minus the symbol area. It records each
		/// cell's height and lines, and keeps the tallest cell of each row as the row height. Cells
		/// with null text stay empty but still take a grid position.
		/// </summary>
		private void PutBlockList(DefaultRules ListStore, TUIFont HttpSession, double DoFlowAnalysis, double HasEndTag, double[] Iterations, double[,] ParsedName, DraftOrder[,] TextAlignment)
		{
			int col = 0;
			int row = 0;
			for (int i = 0; i < MemberRef.Count; i++)
			{
				if (MemberRef[i].NsSymbol != null)
				{
					DraftOrder lines = new DraftOrder();
					RemoveSeats tooSmall = new RemoveSeats();
					TUISize size;
					InstallOption.CloseAsync(PendingSend, ListStore, Optional, new FieldFill(new TRichString(MemberRef[i].NsSymbol), TFlxReadingOrder.Context), HttpSession, DoFlowAnalysis - HasEndTag, lines, out size, false, tooSmall, null);
					if (Iterations[row] < size.Height) Iterations[row] = size.Height;
					ParsedName[row, col] = size.Height;
					TextAlignment[row, col] = lines;
				}

				col++;
				if (col >= RefKeywordRole)
				{
					col = 0;
					row++;
				}
			}
		}

		/// <summary>
		/// Uses the legend's own font when set, otherwise the chart's default font.
		/// </summary>
		private TUIFont ShouldBeSelect()
		{
			TUIFont Font;
			if (Label3.TextOptions != null && Label3.TextOptions.Font != null)
			{
				Font = StartTimeout.ScanTypes(Label3.TextOptions.Font.Font, Optional);
			}
			else
			{
				Font = StartTimeout.ScanTypes(MemberRole.DefaultFont.Font, Optional);
			}
			return Font;
		}

		/// <summary>
		/// In per-point mode every symbol comes from the first series' options group; otherwise
		/// from the entry's series.
		/// </summary>
		private void OnToggle(double KeysAsStrings, double CurrentTool, double LogOnProvider, int Variadic)
		{
			int SeriesNumber = 0;
			if (!MyTolerance)
			{
				SeriesNumber = Variadic;
			}
			int cIndex = Profile[SeriesNumber].ChartOptionsIndex;
			if (ReadDigit(ChunkFile[cIndex].ChartType))
			{
				AllText(KeysAsStrings, CurrentTool, LogOnProvider, Variadic, ChunkFile[cIndex]);
			}
			else
			{
				Primitives2(KeysAsStrings, CurrentTool, LogOnProvider, Variadic, ChunkFile[cIndex]);
			}
		}

		/// <summary>
		/// In per-point mode the style comes from series 0, with that point's options, and the
		/// point index selects the colour. In per-series mode the series' SeriesNumber is used and
		/// no point options are passed.
		/// </summary>
		private TUIPen NoReturnValue(int CachedChunks, TChartOptions IsWrapper, bool Forename)
		{
			int SeriesNumber = CachedChunks;
			ChartSeriesOptions series = null;
			int ChartIndex = CachedChunks;
			if (MyTolerance)
			{
				SeriesNumber = 0;
				series = Profile[0].Options[CachedChunks];
			}
			else
			{
				ChartIndex = Profile[SeriesNumber].SeriesNumber;
			}

			return TrackingSpan.ReadStringInfo(IsWrapper, IsWrapper.SeriesOptions, Profile[SeriesNumber].Options[-1], series, ChartIndex, Forename);
		}

		/// <summary>
		/// Chooses series and colour index the same way as NoReturnValue, but returns a fill brush
		/// for the given rectangle.
		/// </summary>
		private TUIBrush LoadLayouts(int ChunkFooter, TChartOptions Expand, TUIRectangle SitePrecedence)
		{
			int SeriesNumber = ChunkFooter;
			ChartSeriesOptions series = null;
			int ChartIndex = ChunkFooter;
			if (MyTolerance)
			{
				SeriesNumber = 0;
				series = Profile[0].Options[ChunkFooter];
			}
			else
			{
				ChartIndex = Profile[SeriesNumber].SeriesNumber;
			}
			return TheGetMethod.BaseSetup(PendingSend, TxtServer, SitePrecedence, Expand, Expand.SeriesOptions, Profile[SeriesNumber].Options[-1], series, ChartIndex);
		}

		/// <summary>
		/// Returns null when the entry's text colour uses the None pattern. Without an entry text
		/// colour, the legend's colour is used.
		/// </summary>
		private static TUIBrush VariadicArgs3a(TUIColor Translation, TLegendEntryOptions SomeString)
		{
			if (SomeString == null || SomeString.TextFormat == null || SomeString.TextFormat.TextColor == null)
			{
				return TUISolidBrush.Create(Translation);
			}

			if (SomeString.TextFormat.TextColor.Pattern == TFlxFillPattern.None)
			{
				return null;
			}
			return TUISolidBrush.Create(SomeString.TextFormat.TextColor.FgColor);
		}

		/// <summary>
		/// A per-entry font overrides the legend font only when the entry sets one.
		/// </summary>
		private TUIFont AddToBookmarks(TUIFont HasOutModifier, TLegendEntryOptions InvalidXri)
		{
			if (InvalidXri == null || InvalidXri.TextFormat == null || InvalidXri.TextFormat.Font == null)
			{
				return HasOutModifier;
			}
			TFlxChartFont CompositeFont = InvalidXri.TextFormat.Font;
			return StartTimeout.ScanTypes(CompositeFont.Font, Optional);
		}

		/// <summary>
		/// Draws a line three "a" widths long at mid-height. In per-series mode it also draws a
		/// marker at 2 or 1 widths across. The marker pen and brush are disposed in finally because
		/// they come back through out parameters.
		/// </summary>
		private void AllText(double Comments, double OrderedNodes, double ServerCount, int Latitude, TChartOptions ElseBlock)
		{
			using (TUIPen LinePen = NoReturnValue(Latitude, ElseBlock, false))
			{
				PendingSend.TestMoveTo(LinePen, Comments + ServerCount * 0.5, OrderedNodes + ServerCount / 2, Comments + ServerCount * 3.5, OrderedNodes + ServerCount / 2);
				if (!MyTolerance)
				{
					TUIPen MarkerPen = null;
					TUIBrush MarkerBrush = null;
					double MarkerStyleSize;
					TChartMarkerType MarkerStyle;
					double shift = ViewCache ? 2 : 1;
					try
					{
						TUISize MarkerSize;
						TrackingSpan.LastOrDefault(Profile[Latitude], ElseBlock.SeriesOptions, out MarkerPen, out MarkerBrush, out MarkerStyleSize, out MarkerStyle, out MarkerSize);
						MarkerSize.Width = ServerCount;
						MarkerSize.Height = ServerCount;
						TheGetMethod.TestBsonSymbol(new SharpenData(PendingSend, TUIRectangle.Empty, XmlnsProperty), new TPointF(Comments + ServerCount * shift, OrderedNodes + ServerCount / 2), ServerCount * 20, MarkerStyle, MarkerSize, MarkerPen, MarkerBrush, null, null, Optional);
					}
					finally
					{
						if (MarkerPen != null) MarkerPen.Dispose();
						if (MarkerBrush != null) MarkerBrush.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// The box is one "a" square, or three widths wide when wide symbols are on, offset half a
		/// width from the slot start.
		/// </summary>
		private void Primitives2(double Fragment, double DoubleNull, double HttpsRequired, int Mimetypes, TChartOptions HasAwait)
		{
			using (TUIPen Pen = NoReturnValue(Mimetypes, HasAwait, true))
			{
				double BarsWidth = ViewCache ? HttpsRequired * 3d : HttpsRequired;
				TUIRectangle Frame = new TUIRectangle(Fragment + HttpsRequired * 0.5, DoubleNull, BarsWidth, HttpsRequired);
				using (TUIBrush Brush = LoadLayouts(Mimetypes, HasAwait, Frame))
				{
					PendingSend.CompileQuery(Pen, Brush, Frame.X, Frame.Y, Frame.Width, Frame.Height);
				}
			}
		}
	}
}
