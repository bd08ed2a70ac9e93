/*
 * Lays out and draws a chart legend. It builds the entry list from the series: one entry per data
 * point of the first series when all series share one pie or vary-colors group, otherwise one per
 * non-deleted series. It measures each entry as its text plus room for a sample mark, picks a
 * rectangle for the legend's placement, and then picks a column count. WhenEqualTest must run
 * before TestMapInt16, TotalCycle or OnCreating, because it fills the entries, the rectangle, the
 * column count and the sample unit that they read. TestMapInt16 paints the frame, wraps each text
 * into a grid cell, shrinks rows that overflow, and draws a line, marker or box sample followed by
 * the text. OnCreating then pulls the chart area's edges away from a docked legend.
 */
using System;
using System.Text;
using System.Globalization;

namespace FlexCel.Render
{
	/// <summary>
	/// Computes the position and drawing of chart legend.
	/// </summary>
	internal class DateRequest:GroupByBuilder
	{
		#region Variables
		#region Consts
		/// <summary>
		/// Multiplier on the width of a measured "a" that gives the sample room when some line or
		/// scatter series draws a line (MinLine); an "a" 6 points wide gives 27 points.
		/// </summary>
		private const double ConstantType = 4.5;
		/// <summary>
		/// Multiplier for the sample room when MinLine is false; an "a" 6 points wide gives 15
		/// points.
		/// </summary>
		private const double FullName = 2.5;
		/// <summary>
		/// Gap in points between wrapped entries, used in placing side legends and between the
		/// legend and the chart area in OnCreating.
		/// </summary>
		internal const double Creating = 5;
		#endregion

		/// <summary>
		/// Legend settings from PlatformTags; null means no legend, and the public entry points
		/// then return early or give an empty rectangle.
		/// </summary>
		private readonly FlexCel.Core.TChartLegend SelectClause;
		/// <summary>
		/// Chart series; entry indexes point into this array, or into the data points of its first
		/// element when Objmodel is true.
		/// </summary>
		private readonly FlexCel.Core.ChartSeries[] MinPosition;
		/// <summary>
		/// Entries to draw, rebuilt on each WhenEqualTest call; each holds its text in Where, its
		/// measured size in Scales and a series or point index in MemberIdString.
		/// </summary>
		private Procedure ConnectionClassName;
		/// <summary>
		/// Legend rectangle set by WhenEqualTest and read by drawing and by OnCreating.
		/// </summary>
		private FlexCel.Core.TUIRectangle XmlOpenTag;
		/// <summary>
		/// True when some visible line or scatter series has a pen; this widens the sample area for
		/// every entry.
		/// </summary>
		private bool MinLine;
		/// <summary>
		/// Columns in the legend grid; equals the entry count when everything fits in one row.
		/// </summary>
		private int CssSettings;
		/// <summary>
		/// Measured size of "a" in the legend font, the unit for sample marks.
		/// </summary>
		private FlexCel.Core.TUISize SelfId;

		/// <summary>
		/// True when entries are data points of the first series, false when they are whole series.
		/// </summary>
		private bool Objmodel;
		#endregion

		#region Constructors
		/// <summary>
		/// Keeps the series array as passed; the legend settings come from PlatformTags and may be
		/// null.
		/// </summary>
		internal DateRequest(NewLineNode FriendlyDate, FlexCel.Core.ExcelFile CurrentManager, FlexCel.Core.LocalBinding QuitMenuItem, FlexCel.Core.ExcelChart RestartMessage,
			FlexCel.Core.TUIRectangle IsInUpdate, FlexCel.Core.ChartSeries[] CurrentChar, FlexCel.Core.Watcher WriteState, double AmountChanged, FlexCel.Core.TChartOptions[] BindName)
			:base (FriendlyDate, CurrentManager, QuitMenuItem, RestartMessage, IsInUpdate, WriteState, AmountChanged, BindName)
		{
			SelectClause = PlatformTags.GetChartLegend();
			MinPosition = CurrentChar;
		}
		#endregion

		/// <summary>
		/// Rectangle from the last WhenEqualTest call, or the default rectangle before any call.
		/// </summary>
		internal FlexCel.Core.TUIRectangle TotalCycle()
		{
			return XmlOpenTag;
		}

		/// <summary>
		/// Legend placement, or NotDocked when there is no legend.
		/// </summary>
		internal FlexCel.Core.TChartLegendPos CountedWrap()
		{
			if (SelectClause == null) return FlexCel.Core.TChartLegendPos.NotDocked;
			if (SelectClause.Placement != FlexCel.Core.TChartLegendPos.NotDocked) return SelectClause.Placement;

			return FlexCel.Core.TChartLegendPos.NotDocked;

		}

		/// <summary>
		/// Computes everything to draw the legend. The main result will be the legend rectangle.
		/// </summary>
		internal void WhenEqualTest(double TokenNotFound)
		{
			// No legend: an empty rectangle at the origin, and the entry list is left as it was.
			if (SelectClause == null) 
			{ 
				XmlOpenTag = new FlexCel.Core.TUIRectangle(0, 0, 0, 0); 
				return; 
			}

			// Order matters: TestSaveClass measures the entries built here, placement reads their
			// Scales, and GetAddressKind needs the final rectangle. TokenNotFound is a vertical
			// offset that pushes Top and Corner legends down and shortens side legends.
			ConnectionClassName = BuildRoutes(LazyTables);

			TestSaveClass();

			switch (SelectClause.Placement)
			{
				case FlexCel.Core.TChartLegendPos.Bottom:
					PlaceHorizontalLegend(false, TokenNotFound);
					break;
				case FlexCel.Core.TChartLegendPos.Corner:
					RemoveCalendar(SelectClause.Placement, TokenNotFound);
					break;
				case FlexCel.Core.TChartLegendPos.Top:
					PlaceHorizontalLegend(true, TokenNotFound);
					break;
				case FlexCel.Core.TChartLegendPos.Right:
					RemoveCalendar(SelectClause.Placement, TokenNotFound);
					break;
				case FlexCel.Core.TChartLegendPos.Left:
					RemoveCalendar(SelectClause.Placement, TokenNotFound);
					break;
				case FlexCel.Core.TChartLegendPos.NotDocked:
				default:
					// A floating legend keeps its own position in 1/4000 of the Contacts
					// rectangle, so X = 1000 on a width of 400 puts its left edge 100 points from
					// Contacts.Left; its size is scaled through LPWStr.
					XmlOpenTag = new FlexCel.Core.TUIRectangle(
						Contacts.Left + Contacts.Width * SelectClause.X / 4000.0,
						Contacts.Top + Contacts.Height * SelectClause.Y / 4000.0,
						SelectClause.WidthInPoints(Contacts.Width / LPWStr) * LPWStr,
						SelectClause.HeightInPoints(Contacts.Height / LPWStr) * LPWStr);
					break;
			}

			// Column count is chosen only now because it divides the final rectangle width.
			GetAddressKind();
		}

		/// <summary>
		/// Places a vertical legend for Corner, Right or Left. Width is the widest entry, capped at
		/// a third of the Contacts width; height stacks the entries; Quotes is the vertical offset.
		/// </summary>
		private void RemoveCalendar(FlexCel.Core.TChartLegendPos TriggerFlags, double Quotes)
		{
			double MaxCount, ItemHeight;
			GetSignature(out MaxCount, out ItemHeight);
			// No entry has width (an empty list, for instance): zero-size rectangle on the left or
			// right edge.
			if (MaxCount == 0)
			{
				XmlOpenTag = new FlexCel.Core.TUIRectangle(TriggerFlags == FlexCel.Core.TChartLegendPos.Left ? Contacts.Left : Contacts.Right, Contacts.Top, 0, 0);
				return;
			}
			double NumHeight;
			// Too wide: a 150-point entry on a 300-point area is capped to 100, and the texts are
			// rewrapped to that width to get the real height.
			if (MaxCount > Contacts.Width / 3)
			{
				MaxCount = Contacts.Width / 3;
				NumHeight = ParseOption(MaxCount);
			}
			else
			{
				// Otherwise each entry takes the tallest entry height plus Creating; 4 entries 12
				// high give 68.
				NumHeight = Math.Ceiling(ConnectionClassName.Count * 1.0) * (ItemHeight + Creating);
			}
			// Never taller than the area minus 10 and the offset.
			if (NumHeight > Contacts.Height - 10 - Quotes) NumHeight = Contacts.Height - 10 - Quotes;

			double LegendWidth = MaxCount;

			switch (TriggerFlags)
			{
				case FlexCel.Core.TChartLegendPos.Corner:
				{
					// Corner sits at the top right, 10 points plus the offset below the top, and 5
					// more when it uses over a third of the height.
					double ExtraMinY = 0;
					if (NumHeight > Contacts.Height / 3) ExtraMinY += Creating;
					XmlOpenTag = new FlexCel.Core.TUIRectangle(Contacts.Right - LegendWidth - 7, Contacts.Top + 10 + Quotes + ExtraMinY, LegendWidth + 4, NumHeight);
					break;
				}
				case FlexCel.Core.TChartLegendPos.Right:
					// Side legends are centered vertically on Contacts, shifted by the offset and
					// up by Creating; the width gets 4 extra points, and the legend starts 7
					// points in from the right edge or 2 from the left.
					XmlOpenTag = new FlexCel.Core.TUIRectangle(Contacts.Right - LegendWidth - 7, Quotes + (Contacts.Top + Contacts.Bottom - NumHeight) / 2.0 - Creating, LegendWidth + 4, NumHeight);
					break;

				case FlexCel.Core.TChartLegendPos.Left:
					XmlOpenTag = new FlexCel.Core.TUIRectangle(Contacts.Left + 2, Quotes + (Contacts.Top + Contacts.Bottom - NumHeight) / 2.0 - Creating, LegendWidth + 4, NumHeight);
					break;
			}
		}

		/// <summary>
		/// Total height when every text is wrapped to IsEndElement points: each wrapped block's
		/// height plus Creating; entries with null text add nothing.
		/// </summary>
		private double ParseOption(double IsEndElement)
		{
			FlexCel.Core.TUIFont fn = Sample();

			double Result = 0;
			for (int i = 0; i < ConnectionClassName.Count; i++)
			{
				if (ConnectionClassName[i].Where != null)
				{
					KeywordEntry ReplaceConfusables = new KeywordEntry();
					CapturedScope CheckToolBar = new CapturedScope();
					FlexCel.Core.TUISize tsz;
					double width = IsEndElement;
					
					// BuildModules wraps the text into ReplaceConfusables and returns the block
					// size in tsz; only the height is used.
					PersonOne.BuildModules(ToolbarRight, ShowCmd, LPWStr, new FlexCel.Core.NumberExpr(new FlexCel.Core.TRichString(ConnectionClassName[i].Where), FlexCel.Core.TFlxReadingOrder.Context), fn, width, ReplaceConfusables, out tsz, false, CheckToolBar, null);
					Result += tsz.Height + Creating;
				}
			}

			return Result;
		}

		/// <summary>
		/// Largest entry width and largest entry height, both 0 for an empty list; the two maxima
		/// may come from different entries.
		/// </summary>
		private void GetSignature(out double NonceStrength, out double ShowModuleName)
		{
			NonceStrength = 0; ShowModuleName = 0;
			for (int i = 0; i < ConnectionClassName.Count; i++)
			{
				double Lleg = ConnectionClassName[i].Scales.Width;
				if (Lleg > NonceStrength) NonceStrength = Lleg;
				double Lleg1 = ConnectionClassName[i].Scales.Height;
				if (Lleg1 > ShowModuleName) ShowModuleName = Lleg1;
			}
		}

		/// <summary>
		/// Places a Top or Bottom legend: one row when FindMember says all fit, else a uniform grid
		/// from Export. It is centered horizontally with 6 points of margin per side and 4 extra
		/// points of height.
		/// </summary>
		private void PlaceHorizontalLegend(bool FavoriteNumber, double TitleCaps)
		{
			double MarginPoints = 4;
			double MarginX = 6;

			double TotalWidth, LegendHeight;
			bool EveryOne  = FindMember(out TotalWidth, out LegendHeight);

			if (!EveryOne) 
			{
				Export(out TotalWidth, out LegendHeight);
			}

			// Top: 5 points, the offset and 5 more below the area top. Bottom: its height plus 8
			// points above the area bottom.
			double MinY = FavoriteNumber ? Contacts.Top + 5 + TitleCaps + 5 : Contacts.Bottom - LegendHeight - MarginPoints * 2;

			XmlOpenTag = new FlexCel.Core.TUIRectangle((Contacts.Left + Contacts.Right - TotalWidth) / 2 - MarginX, MinY, TotalWidth + 2.0 * MarginX, LegendHeight + MarginPoints);
		
		}

		/// <summary>
		/// Measures one row by adding widths until the next would pass Contacts.Width - 10,
		/// returning true only if the list ends first. With limit 200, widths 80, 80, 80 stop at
		/// 240 and return false; widths 80, 80 return true with 160. An empty list returns true
		/// with 0 and 0.
		/// </summary>
		private bool FindMember(out double ExecuteId, out double WriterSettings)
		{
			ExecuteId = 0; double CurrentWidth = 0;
			WriterSettings = 0; double CurrentMaxHeight = 0;
			// One step past the last entry, so the end case reaches the closing branch with width
			// 0.
			for (int i = 0; i <= ConnectionClassName.Count; i++)
			{
				double LegWidth = 0;
				if (i < ConnectionClassName.Count)
				{
					if (ConnectionClassName[i].Scales.Height > CurrentMaxHeight) CurrentMaxHeight = ConnectionClassName[i].Scales.Height;
					LegWidth = ConnectionClassName[i].Scales.Width;
				}
				if ((CurrentWidth + LegWidth) > Contacts.Width - 10 || i == ConnectionClassName.Count)
				{
					if (CurrentWidth > ExecuteId) 
						ExecuteId = Math.Min(CurrentWidth, Contacts.Width - 10);
					
					// Height is the tallest entry seen, since only one row is measured.
					WriterSettings += CurrentMaxHeight;
					return i == ConnectionClassName.Count;
				}
				CurrentWidth += LegWidth;
			}
			return true;
		}

		/// <summary>
		/// Grid fallback with cells as wide as the widest entry and as tall as the tallest. With
		/// Contacts.Width 210 and widest 80: floor(200 / 80) = 2 per row, width 160, and 5 entries
		/// need ceil(2.5) = 3 rows.
		/// </summary>
		private void Export(out double VimHost, out double SecretKey)
		{
			double LegendMaxWidth, MaxHeight;
			GetSignature(out LegendMaxWidth, out MaxHeight);
			if (LegendMaxWidth == 0)
			{
				VimHost = 0; SecretKey = 0;
				return;
			}
			double LegendsPerRow = (int)Math.Floor((Contacts.Width - 10) / LegendMaxWidth);
			// At least one per row, even if one entry is wider than the area.
			if (LegendsPerRow < 1) LegendsPerRow = 1;
			
			VimHost = LegendsPerRow * LegendMaxWidth;
			SecretKey = Math.Ceiling(ConnectionClassName.Count / LegendsPerRow) * MaxHeight;
		}

		/// <summary>
		/// True when an entry is skipped: series index out of range, a series without data values,
		/// or options for point NoDefaultValue (-1 for the series itself) marked deleted.
		/// </summary>
		private bool DefineEvent(int TextLength, int NoDefaultValue)
		{
			if (TextLength < 0 || TextLength >= MinPosition.Length)	return true;
			if (MinPosition[TextLength].DataValues == null) return true;
			return MinPosition[TextLength].LegendOptions[NoDefaultValue] != null && MinPosition[TextLength].LegendOptions[NoDefaultValue].EntryDeleted;
		}

		/// <summary>
		/// Line and scatter charts get a line sample; other types get a box.
		/// </summary>
		private static bool GetOrAdd(FlexCel.Core.TChartType TotalBytes)
		{
			return TotalBytes == FlexCel.Core.TChartType.Line || TotalBytes == FlexCel.Core.TChartType.Scatter;
		}

		/// <summary>
		/// True when the series would draw with a pen; the pen is disposed at once since only its
		/// presence matters.
		/// </summary>
		private bool AcceptSession(FlexCel.Core.TChartOptions RevertToSelf, int CharValue)
		{
			using (FlexCel.Core.TUIPen MoneyWithCommas = RunQuery(CharValue, RevertToSelf, false))
			{
				return MoneyWithCommas != null;
			}
		}

		/// <summary>
		/// Gets the list of items that will be drawn on the legends. Also sets Objmodel and MinLine;
		/// </summary>
		/// <returns></returns>
		private Procedure BuildRoutes(FlexCel.Core.TChartOptions[] DotLocation)
		{
			// Defaults before the scan: per-point entries and no line sample.
			Objmodel = true;
			MinLine = false;
			//Check if there is more than one type of chart in the first series group. That should happen only if we are dealing with combined charts.
			int i, j;
			// Per-point entries survive only if every series uses group 0 and IsListType returns
			// false for that group.
			for (i = 0; i < MinPosition.Length; i++)
			{
				j = MinPosition[i].ChartOptionsIndex;
				if (IsListType(DotLocation, j)) Objmodel = false;
				if (j > 0) Objmodel = false; //if opts has more than one series group, it should have a legend entry per group always.
				// Any non-deleted line or scatter series with a pen widens every sample.
				if (GetOrAdd(DotLocation[j].ChartType) && !DefineEvent(i, -1) && AcceptSession(DotLocation[j], i)) MinLine = true;
			}

			Procedure Result;
			if (Objmodel)
			{
				Result = new Procedure();
				// Per-point mode reads only the first series. With categories, points past the
				// category list get no entry; without them, the text is the 1-based point number.
				if (MinPosition.Length != 0 && MinPosition[0].DataValues != null)
				{
					for (i = 0; i < MinPosition[0].DataValues.Length; i++)
					{
						if (!DefineEvent(0, i))
						{
							if (MinPosition[0].CategoriesValues == null) 
								Result.Add(new NullHttp((i + 1).ToString(CultureInfo.CurrentCulture), i));
							else if (i < MinPosition[0].CategoriesValues.Length) 
								Result.Add(new NullHttp(FlexCel.Core.CascadeMode.GetBase(MinPosition[0].CategoriesValues[i]), i));
						}
					}
				}

				return Result;
			}
			
			Result = new Procedure();
			// Per-series mode: one entry per non-deleted series, keeping its position so drawing
			// can find its format.
			for (int SeriesPos = 0; SeriesPos < MinPosition.Length; SeriesPos++)
			{
				int SeriesIndex = SeriesPos;
				if (!DefineEvent(SeriesIndex, -1))
					Result.Add(new NullHttp(GetIndices(MinPosition[SeriesIndex].TitleValue, MinPosition[SeriesIndex].SeriesNumber), SeriesPos));
			}

			return Result;
		}

		/// <summary>
		/// False for a pie, or for a vary-colors group that is the only group; only then are
		/// per-point entries possible.
		/// </summary>
		private static bool IsListType(FlexCel.Core.TChartOptions[] EpochId, int MinHistory)
		{
			if (EpochId[MinHistory].ChartType == FlexCel.Core.TChartType.Pie) return false;
			if (EpochId[MinHistory].ChangeColorsOnEachSeries && EpochId.Length == 1) return false; 
		
			return true;
		}

		/// <summary>
		/// Series text: the title converted by CascadeMode.GetBase, or the TxtSeries message
		/// followed by PrivateRead + 1.
		/// </summary>
		internal static string GetIndices(object NetworkWrites, int PrivateRead)
		{
			if (NetworkWrites == null) return FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxMessage.TxtSeries) + (PrivateRead + 1).ToString(CultureInfo.CurrentCulture);
			return FlexCel.Core.CascadeMode.GetBase(NetworkWrites);
		}

		/// <summary>
		/// Measures each entry as text size plus sample room, and resets the column count to the
		/// entry count.
		/// </summary>
		private void TestSaveClass()
		{
			CssSettings = ConnectionClassName.Count;
			FlexCel.Core.TUIFont fn = Sample();

			FlexCel.Core.NumberExpr SampleText = new FlexCel.Core.NumberExpr("a", FlexCel.Core.TFlxReadingOrder.LeftToRight);
			SelfId = ToolbarRight.Dequeue(SampleText, fn, null);
		
			double LineWidth;
			if (MinLine) 
				LineWidth = SelfId.Width * ConstantType;
			else
				LineWidth = SelfId.Width * FullName;

			for (int i = 0; i < ConnectionClassName.Count; i++)
			{
				FlexCel.Core.NumberExpr LegendText = new FlexCel.Core.NumberExpr(new FlexCel.Core.TRichString(ConnectionClassName[i].Where), FlexCel.Core.TFlxReadingOrder.Context);
				FlexCel.Core.TUISize tsz = ToolbarRight.VisitMember(LegendText, fn, null);
				// Text 40 wide with an "a" 6 wide and no line sample: 40 + 15 = 55.
				ConnectionClassName[i].Scales = new FlexCel.Core.TUISize(tsz.Width + LineWidth, tsz.Height);
			}
		}

		/// <summary>
		/// Column count is the smallest any entry allows, floor(rect width / entry width) but at
		/// least 1, unless the whole row fits. Width 200 with entries 50, 90, 70: the sum 210
		/// passes 192, limits are 4, 2, 2, so 2 columns.
		/// </summary>
		private void GetAddressKind()
		{
			CssSettings = ConnectionClassName.Count;

			double WidthSoFar = 0;
			double MaxWidth = XmlOpenTag.Width - 10 + 2;
			for (int i = 0; i < ConnectionClassName.Count; i++)
			{
				FlexCel.Core.TUISize Scales = ConnectionClassName[i].Scales;
				if (Scales.Width > 0)
				{
					// The sum stops growing once it reaches the limit; only the final comparison
					// uses it.
					if (WidthSoFar < MaxWidth) WidthSoFar += Scales.Width;
					int HowMany = (int)(XmlOpenTag.Width / Scales.Width);
					if (HowMany < 1) HowMany = 1;
					if (HowMany < CssSettings) CssSettings = HowMany;
				}
				// One column cannot get smaller, and the row is already known to overflow.
				if (CssSettings <= 1 && WidthSoFar > MaxWidth) break;
			}
			if (WidthSoFar <= MaxWidth)
			{
				CssSettings = ConnectionClassName.Count; //All legends fit in one row.
			}
		}


		/// <summary>
		/// Frame and background first, then the entries.
		/// </summary>
		internal void TestMapInt16()
		{
			if (SelectClause == null) return;
			RemoveInstance();
			if (ConnectionClassName.Count <= 0) return;
			IsSwitchMode(ShowCmd);
		}

		
		/// <summary>
		/// Builds the frame pen and background brush, defaulting to black and white, and passes
		/// them with the legend rectangle to ToolbarRight.CreateCache; both are disposed
		/// afterwards.
		/// </summary>
		internal void RemoveInstance()
		{
			using (FlexCel.Core.TUIPen Toolbarpen = InternalIpCmd.FixupData(SelectClause.Frame, FlexCel.Core.Colors.Black))
			{
				using (FlexCel.Core.TUIBrush ToolbarBrush = ScopeDocument.TestFindAll(ToolbarRight, ThePredicate, XmlOpenTag, SelectClause.Frame, FlexCel.Core.Colors.White))
				{
					ToolbarRight.CreateCache(Toolbarpen, ToolbarBrush,
						XmlOpenTag.X, XmlOpenTag.Y, XmlOpenTag.Width, XmlOpenTag.Height);
				}
			}
		}

		
		/// <summary>
		/// Lays entries into a grid of CssSettings columns, wraps each text to its cell, then draws
		/// each sample and its text lines.
		/// </summary>
		internal void IsSwitchMode(FlexCel.Core.Watcher ImExplicit)
		{
			if (ConnectionClassName == null) return;
			if (CssSettings < 1 || ConnectionClassName.Count <= 0) return;
			FlexCel.Core.TUIFont fn = Sample();
			FlexCel.Core.TUITextDecoration ttd = CloneAndSet();
			FlexCel.Core.TUIColor FontColor = FlexCel.Core.Colors.Black;
			if (SelectClause.TextOptions != null && SelectClause.TextOptions.TextColor != null)
				FontColor = SelectClause.TextOptions.TextColor.FgColor;
		
			double LegW = XmlOpenTag.Width / CssSettings;
			// Rows needed: 5 entries in 2 columns give (5 - 1) / 2 + 1 = 3.
			int LegH = (ConnectionClassName.Count - 1) / CssSettings + 1;

			double LineW;
			if (MinLine) 
				LineW = SelfId.Width * ConstantType;
			else
				LineW = SelfId.Width * FullName;

			if (LegW <= LineW) return; //No room for the text.

			double[] RowHeight = new double[LegH];
			double[,] Heights = new double[LegH, CssSettings];
			KeywordEntry[,] LineCapWidth = new KeywordEntry[LegH, CssSettings];
			// SetRange fills the tallest height per row, each cell's height and each cell's
			// wrapped lines.
			SetRange(ImExplicit, fn, LegW, LineW, RowHeight, Heights, LineCapWidth);

			double TotalHeight = 0;
			double ExtraHeight;
			long TotalRows;

			for (int i = 0; i < RowHeight.Length; i++) TotalHeight += RowHeight[i];
			if (TotalHeight <= 0) return;

			if (TotalHeight > XmlOpenTag.Height)
			{
				//if the legends don't fit, make them a little smaller and drop the rows that still don't fit.
				TotalHeight = 0;
				for (int i = 0; i < RowHeight.Length; i++)
				{
					// Row, cell and line heights all shrink to 70 percent; from the first row that
					// still does not fit, rows are dropped by cutting LegH.
					RowHeight[i] *= 0.7;
					for (int j = 0; j < CssSettings; j++)
					{
						Heights[i, j] *= 0.7;
						if (LineCapWidth[i, j] != null)
						{
							for (int k = 0; k < LineCapWidth[i, j].Count; k++)
								LineCapWidth[i, j][k].CacheName *= 0.7;
						}
					}
					if (TotalHeight + RowHeight[i] > XmlOpenTag.Height) 
					{
						LegH = i; 
						break;
					}
					TotalHeight += RowHeight[i];
				}
				
				if (TotalHeight <= 0 || LegH <= 0) return;
			}

			// Leftover height is shared equally between rows, with half a share above the first
			// row.
			ExtraHeight = (XmlOpenTag.Height - TotalHeight) / LegH;
			double Spacing = GetCheckSum();

			// Running entry index, advanced for every cell so cell (row, column) maps to entry row
			// * CssSettings + column, including empty cells.
			TotalRows = -1;
			double LegY = ExtraHeight / 2;
			for (int i = 0; i < LegH; i++)
			{
				double LegX = Spacing;
				for (int j = 0; j < CssSettings; j++)
				{
					TotalRows++;
					KeywordEntry wl = LineCapWidth[i, j];
					if (wl != null && wl.Count > 0)
					{
						double lw = ConnectionClassName[(int)TotalRows].Scales.Width + Spacing;
						// Sample square of side SelfId.Width, half a character in from the cell's
						// left, vertically centered on the first text line.
						Grouping4(XmlOpenTag.X + SelfId.Width / 2 + LegX, XmlOpenTag.Y + LegY + (wl[0].CacheName - SelfId.Width) / 2, SelfId.Width, ConnectionClassName[(int)TotalRows].MemberIdString);

						FlexCel.Core.TLegendEntryOptions leo = null;
						// Formatting per point of the first series, or the series' own options
						// when entries are series.
						if (Objmodel) 
						{
							leo = MinPosition[0].LegendOptions[ConnectionClassName[(int)TotalRows].MemberIdString];
						}
						else 
						{
							leo = MinPosition[ConnectionClassName[(int)TotalRows].MemberIdString].LegendOptions[-1];
						}

						// Entry color, font and decoration override the legend's; the brush may be
						// null.
						using (FlexCel.Core.TUIBrush cb = TryGetElement(FontColor, leo))
						{
							FlexCel.Core.TUIFont nfn = TestTwoMinKeys(fn, leo);
							FlexCel.Core.TUITextDecoration nttd = PostAsync(ttd, leo);

							double CurWidth = 0;
							for (int k = 0; k < wl.Count; k++)
							{
								CurWidth += wl[k].CacheName;
								
								// Line heights add up; the line that crosses the row height is
								// drawn once under the clip and ends the entry.
								if (CurWidth > RowHeight[i])  
								{
									//Text too long, too many lines. Clip it to the legend entry.
									ToolbarRight.ToDictionaries();
									ToolbarRight.GetTextLine(new FlexCel.Core.TUIRectangle(XmlOpenTag.X + LegX, XmlOpenTag.Y + LegY, lw, RowHeight[i]));
								}

								// Text starts after the sample room LineW, and the block is
								// centered vertically in the row.
								double lx = XmlOpenTag.X + LineW + LegX;
								ToolbarRight.GetLog(wl[k].AttributeRole, nfn, nttd, cb, ref lx, XmlOpenTag.Y + LegY + (RowHeight[i] - Heights[i, j]) / 2.0 + CurWidth, false, wl[k].AuthRequest, null);
								if (CurWidth > RowHeight[i]) 
								{
									ToolbarRight.FindAndRemove();
									break;
								}
							}
						}

						LegX += lw;
					}
					// In a multi-row grid each column starts at a fixed multiple of LegW; in a
					// single row, entries are packed by width plus Spacing.
					if (CssSettings != ConnectionClassName.Count) LegX = LegW * (j + 1);
				}
				LegY += RowHeight[i] + ExtraHeight;
			}
	}

		/// <summary>
		/// Even gap for a single-row legend: free width less 5, split into Count + 1 gaps, never
		/// negative. Width 305, widths totaling 200 and 4 entries give (305 - 5 - 200) / 5 = 20.
		/// </summary>
		private double GetCheckSum()
		{
			if (CssSettings != ConnectionClassName.Count || ConnectionClassName.Count <= 1) return 0;
	
			double TotWidth = 0;
			for (int i = 0; i < ConnectionClassName.Count; i++) TotWidth += ConnectionClassName[i].Scales.Width;
			double spacing = Math.Max(0, (XmlOpenTag.Width - 5 - TotWidth) / (ConnectionClassName.Count + 1));
			return spacing;
		}

		/// <summary>
		/// Largest AuthRequest among the lines, 0 for an empty list.
		/// </summary>
		private double MakeReference(KeywordEntry EmailHash)
		{
			double res = 0;
			for (int i = 0; i < EmailHash.Count; i++) 
			{
				if (EmailHash[i].AuthRequest > res) 
					res = EmailHash[i].AuthRequest;
			}
			
			return res;
		}

		/// <summary>
		/// Wraps entries into the grid in reading order: EntryIndex fills column i of row j, moving
		/// to the next row after CssSettings cells.
		/// </summary>
		private void SetRange(FlexCel.Core.Watcher AddNewLayer, FlexCel.Core.TUIFont PresetValues, double PreviousChar, double SourceIds, double[] GitVersion, double[,] ParentTreeView, KeywordEntry[,] ArrowToken)
		{
			int i = 0;
			int j = 0;
			for (int EntryIndex = 0; EntryIndex < ConnectionClassName.Count; EntryIndex++)
			{
				if (ConnectionClassName[EntryIndex].Where != null)
				{
					KeywordEntry ReplaceConfusables = new KeywordEntry();
					CapturedScope CheckToolBar = new CapturedScope();
					FlexCel.Core.TUISize tsz;
					// Wrap width: an entry's own measured width when several entries share one
					// row, otherwise the column width less the sample room.
					double width = ConnectionClassName.Count == CssSettings && CssSettings > 1 ? ConnectionClassName[EntryIndex].Scales.Width : PreviousChar - SourceIds;
					
					PersonOne.BuildModules(ToolbarRight, AddNewLayer, LPWStr, new FlexCel.Core.NumberExpr(new FlexCel.Core.TRichString(ConnectionClassName[EntryIndex].Where), FlexCel.Core.TFlxReadingOrder.Context), PresetValues, width, ReplaceConfusables, out tsz, false, CheckToolBar, null);
					// Row height is the tallest wrapped cell in that row.
					if (GitVersion[j] < tsz.Height) GitVersion[j] = tsz.Height;

					ParentTreeView[j, i] = tsz.Height;
					ArrowToken[j, i] = ReplaceConfusables;
				}

				// Advances even for null text, keeping the grid aligned with the index used when
				// drawing.
				i++;
				if (i >= CssSettings)
				{
					i = 0; j++;
				}
			}
		}

		/// <summary>
		/// Legend font from its text options, or the default font, via ShowCmd.TryCacheChunk with
		/// LPWStr.
		/// </summary>
		private FlexCel.Core.TUIFont Sample()
		{
			FlexCel.Core.TUIFont fn;
			if (SelectClause.TextOptions != null && SelectClause.TextOptions.Font != null)
			{
				fn = ShowCmd.TryCacheChunk(SelectClause.TextOptions.Font.Font, LPWStr);
			}
			else
			{
				fn = ShowCmd.TryCacheChunk(PlatformTags.DefaultFont.Font, LPWStr);
			}
			return fn;
		}

		/// <summary>
		/// Decoration from the same font choice as Sample.
		/// </summary>
		private FlexCel.Core.TUITextDecoration CloneAndSet()
		{
			if (SelectClause.TextOptions != null && SelectClause.TextOptions.Font != null)
			{
				return FlexCel.Core.ExcelFont.ConvertTextDecoration(SelectClause.TextOptions.Font.Font);
			}
			else
			{
				return FlexCel.Core.ExcelFont.ConvertTextDecoration(PlatformTags.DefaultFont.Font);
			}
		}


		/// <summary>
		/// Sample mark for an entry: series 0 in per-point mode, and the chart type of its options
		/// group picks a line sample or a box.
		/// </summary>
		private void Grouping4(double CurrentView, double InMemorySize, double IsBuiltIn, int UniqueID)
		{
			int series = Objmodel ? 0 : UniqueID;
			int j = MinPosition[series].ChartOptionsIndex;

			if (GetOrAdd(LazyTables[j].ChartType))
			{
				HidePreview(CurrentView, InMemorySize, IsBuiltIn, UniqueID, LazyTables[j]);
			}
			else
			{
				BeginDelete(CurrentView, InMemorySize, IsBuiltIn, UniqueID, LazyTables[j]);
			}
        }

		/// <summary>
		/// Pen for a sample: per-point mode joins the first series' options with those of point
		/// ResizeWithGrip; otherwise the series' options and its SeriesNumber are used. RawDocument
		/// passes through.
		/// </summary>
		private FlexCel.Core.TUIPen RunQuery(int ResizeWithGrip, FlexCel.Core.TChartOptions InsertMode, bool RawDocument)
		{
			int SeriesIndex = ResizeWithGrip;
			FlexCel.Core.ChartSeriesOptions seo = null;
			int OptionsSeriesIndex = ResizeWithGrip;
			
			if (Objmodel)
			{
				SeriesIndex = 0;
				seo = MinPosition[0].Options[ResizeWithGrip];
			}
			else
			{
				OptionsSeriesIndex = MinPosition[SeriesIndex].SeriesNumber;
			}

			return InternalIpCmd.RepeatNoMagic(InsertMode, InsertMode.SeriesOptions, MinPosition[SeriesIndex].Options[-1], seo, OptionsSeriesIndex, RawDocument);
		}

		/// <summary>
		/// Brush for a box sample, chosen like RunQuery, given the sample rectangle.
		/// </summary>
		private FlexCel.Core.TUIBrush ToTypeSystem(int Latitude, FlexCel.Core.TChartOptions UriElements, FlexCel.Core.TUIRectangle CanceledText)
		{
			int SeriesIndex = Latitude;
			FlexCel.Core.ChartSeriesOptions seo = null;
			int OptionsSeriesIndex = Latitude;

			if (Objmodel) 
			{
				SeriesIndex = 0;
				seo = MinPosition[0].Options[Latitude];
			}
			else 
			{
				OptionsSeriesIndex = MinPosition[SeriesIndex].SeriesNumber;
			}

			return ScopeDocument.ReverseString(ToolbarRight, ThePredicate, CanceledText, UriElements, UriElements.SeriesOptions, MinPosition[SeriesIndex].Options[-1], seo, OptionsSeriesIndex);
		}

		/// <summary>
		/// Text brush: the entry's own text color when set, null when that color has no fill
		/// pattern, else EndCount.
		/// </summary>
		private static FlexCel.Core.TUIBrush TryGetElement(FlexCel.Core.TUIColor EndCount, FlexCel.Core.TLegendEntryOptions CurrentTokens)
		{
			if (CurrentTokens != null && CurrentTokens.TextFormat != null && CurrentTokens.TextFormat.TextColor != null)
			{
				if (CurrentTokens.TextFormat.TextColor.Pattern == FlexCel.Core.TFillPattern.None)
				{
					return null;
				}
			
				return FlexCel.Core.TUISolidBrush.Create(CurrentTokens.TextFormat.TextColor.FgColor);
			}

			return FlexCel.Core.TUISolidBrush.Create(EndCount);
		}

		/// <summary>
		/// Entry font override, else Servers.
		/// </summary>
		private FlexCel.Core.TUIFont TestTwoMinKeys(FlexCel.Core.TUIFont Servers, FlexCel.Core.TLegendEntryOptions Component1)
		{
			if (Component1 != null && Component1.TextFormat != null && Component1.TextFormat.Font != null)
			{
				FlexCel.Core.TFlxChartFont cf = Component1.TextFormat.Font;
				return ShowCmd.TryCacheChunk(cf.Font, LPWStr);
			}
			return Servers;
		}

		/// <summary>
		/// Entry decoration override, else DeclaredKeys.
		/// </summary>
		private FlexCel.Core.TUITextDecoration PostAsync(FlexCel.Core.TUITextDecoration DeclaredKeys, FlexCel.Core.TLegendEntryOptions StatusUrl)
		{
			if (StatusUrl != null && StatusUrl.TextFormat != null && StatusUrl.TextFormat.Font != null)
			{
				FlexCel.Core.TFlxChartFont cf = StatusUrl.TextFormat.Font;
				return FlexCel.Core.ExcelFont.ConvertTextDecoration(cf.Font);
			}
			return DeclaredKeys;
		}


		/// <summary>
		/// Line sample from 0.5 to 3.5 units of Pipeline right of the start, at mid-height;
		/// Pipeline 6 at x 100 spans 103 to 121.
		/// </summary>
		private void HidePreview(double VimBufferData, double IndexHint, double Pipeline, int RenderThreads, FlexCel.Core.TChartOptions SubNarf)
		{
			using (FlexCel.Core.TUIPen lp = RunQuery(RenderThreads, SubNarf, false))
			{
				ToolbarRight.CreateToolBar(lp, VimBufferData + Pipeline * 0.5, IndexHint + Pipeline / 2, VimBufferData + Pipeline * 3.5, IndexHint + Pipeline / 2);
				// Per-series entries also get the series marker, Pipeline square, centered 2 units
				// in when MinLine is set, else 1.
				if (!Objmodel)
				{
					FlexCel.Core.TUIPen mp = null; FlexCel.Core.TUIBrush fb = null;
					double um;
					FlexCel.Core.TChartMarkerType mt;
					double lj = MinLine ? 2 : 1;
					try
					{
						FlexCel.Core.TUISize MSize;
						InternalIpCmd.AddOutput(MinPosition[RenderThreads], SubNarf.SeriesOptions, out mp, out fb, out um, out mt, out MSize);
						MSize.Width = Pipeline; MSize.Height = Pipeline;

						ScopeDocument.IsConventional(new ClassWithTitle(ToolbarRight, FlexCel.Core.TUIRectangle.Empty, Contacts), new FlexCel.Core.TPointF(VimBufferData + Pipeline * lj, IndexHint + Pipeline / 2), Pipeline * 20, mt, MSize, mp, fb, null, null, LPWStr);
					}
					finally
					{
						// Marker pen and brush are released even if drawing throws.
						if (mp != null) mp.Dispose(); if (fb != null) fb.Dispose();
					}

				}
			}
		}



		/// <summary>
		/// Box sample ClientPassword high and ClientPassword wide (three times that when MinLine is
		/// set), starting half a unit right, filled with the series brush and outlined with its
		/// pen.
		/// </summary>
		private void BeginDelete(double CreatedOnUtc, double Allocation, double ClientPassword, int CausedBy, FlexCel.Core.TChartOptions CurrentName)
		{
			using (FlexCel.Core.TUIPen lp = RunQuery(CausedBy, CurrentName, true))
			{
				double LineWidth = MinLine ? ClientPassword * 3 : ClientPassword; 
				FlexCel.Core.TUIRectangle rc = new FlexCel.Core.TUIRectangle(CreatedOnUtc + ClientPassword * 0.5, Allocation, LineWidth, ClientPassword);
				using (FlexCel.Core.TUIBrush br = ToTypeSystem(CausedBy, CurrentName, rc))
				{
					ToolbarRight.CreateCache(lp, br, rc.X, rc.Y, rc.Width, rc.Height);
				}
			}
		}

		//This method will adjust the area available for the chart, taking into account the legend
		internal void OnCreating(ref double UploadDate, ref double Customers, ref double ByExpressions, ref double KeyNonceStore)
		{
			// No change without a legend, when it may overlap the chart, or for NotDocked.
			if (SelectClause == null || SelectClause.CanOverlapWithChart) return;
			switch (SelectClause.Placement)
			{
				case FlexCel.Core.TChartLegendPos.Bottom:
					// Bottom: KeyNonceStore, the lower bound, moves to Creating above the legend.
					KeyNonceStore = XmlOpenTag.Top - Creating;
					break;

				case FlexCel.Core.TChartLegendPos.Corner: //corner is like right, but the legend don't cover the whole hight
					// Corner: the top moves below the legend only when the legend is at most a
					// third of the area's height; the right bound always moves left of it.
					if (XmlOpenTag.Height <= Contacts.Height / 3) Customers = XmlOpenTag.Bottom + Creating;
					ByExpressions = XmlOpenTag.Left - Creating;
					break;

				case FlexCel.Core.TChartLegendPos.Top:
					Customers = XmlOpenTag.Bottom + Creating;
					break;

				case FlexCel.Core.TChartLegendPos.Right:
					ByExpressions = XmlOpenTag.Left - Creating;
					break;

				case FlexCel.Core.TChartLegendPos.Left:
					// Left: UploadDate moves to Creating right of the legend.
					UploadDate = XmlOpenTag.Right + Creating;
					break;
			}
		}
	}
}
