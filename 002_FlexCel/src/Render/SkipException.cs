/*
 * Lays out and draws a chart legend. MockIBots, or IfDefault when RecalcPosition is set, builds
 * the entry list from the series, or from the first series' data points when SeriesHelper.LogsEnv
 * is set. It then measures each entry, sizes LegendRect for the placement and picks a column
 * count. IfDefault draws the frame through MergeStatus and the entries through TestGetOptions,
 * which wraps text per column, shrinks rows that overflow and draws a line or box symbol beside
 * each text. LegendItems, HasLines, CharSize, ColumnCount and LegendRect are shared state written
 * by layout and read by drawing, so a layout pass must come before drawing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render
{
	class SkipException:Model6
	{
		/// <summary>
		/// Legend settings taken from NotCapable; when null, MockIBots gives an empty rectangle and
		/// IfDefault returns at once.
		/// </summary>
		private readonly TChartLegend ChartLegend;
		private readonly ChartSeries[] AllSeries;
		/// <summary>
		/// Entries built by CreateLegendItems: text in CodeRVA, series and point pointer in
		/// MaxChars, and measured size in Seconds, which MeasureItems fills.
		/// </summary>
		private BoolLiteral LegendItems;
		private TUIRectangle LegendRect;
		/// <summary>
		/// True when any visible line or scatter series has a pen; it widens the gap before the
		/// text and makes box symbols as wide as a line sample.
		/// </summary>
		private bool HasLines;
		/// <summary>
		/// Entries per row; TestGetOptions and MeasureTexts place entries row-major using this
		/// count.
		/// </summary>
		private int ColumnCount;
		/// <summary>
		/// Size of the letter "a" in the legend font; its width is the symbol size and the base
		/// unit of the text gap.
		/// </summary>
		private TUISize CharSize;
		/// <summary>
		/// When set, IfDefault recomputes the layout before drawing, and MockIBots leaves an
		/// overlapping legend empty.
		/// </summary>
		private readonly bool RecalcPosition;
		private XmlMockAdapter SeriesHelper;
		/// <summary>
		/// Sample lengths returned by GetLineLength; callers multiply them by LoopLocalsVar before
		/// use.
		/// </summary>
		private const double SolidLineLength = 19.2;
		private const double DashedLineLength = 25.2;
		private const double TextSeparationFactor = 2.5;

		/// <summary>
		/// Keeps the series array and helper as given; the legend settings come from NotCapable, so
		/// ChartLegend may be null.
		/// </summary>
		internal	SkipException(Negotiator Parent, ExcelFile Xls, GroupBy Grouping, ExcelChart Ch, TUIRectangle ChartRoot, TUIRectangle ClientRect, ChartSeries[] Series, ValidFilter Fonts, double Scale, TChartOptions[] COpt, bool Recalc, bool BaseOption1, bool BaseOption2, XmlMockAdapter Helper):base(Parent, Xls, Grouping, Ch, ChartRoot, ClientRect, ChartRoot, Fonts, Scale, COpt, BaseOption1, BaseOption2)
		{
			ChartLegend=NotCapable.GetChartLegend();
			AllSeries=Series;
			RecalcPosition=Recalc;
			SeriesHelper=Helper;

		}

		/// <summary>
		/// Returns the rectangle from the last layout, which is empty when there is no legend or
		/// layout was put off.
		/// </summary>
		internal TUIRectangle SetCheckSum()
		{
			return LegendRect;
		}

		/// <summary>
		/// First layout pass; TitleHeight is the space kept above the legend inside Database.
		/// </summary>
		internal void MockIBots(double TitleHeight)
		{
			if(ChartLegend==null)
			{
				LegendRect=new TUIRectangle(0,0,0,0);
				return;
			}

			// With recalculation on and overlap allowed, nothing is laid out here; IfDefault
			// computes the real rectangle later.
			if(RecalcPosition && ChartLegend.CanOverlapWithChart)
			{
				LegendRect=new TUIRectangle(0,0,0,0);
				return;
			}
			
			CalcLegendRect(TitleHeight, ChartLegend.Placement);
		}

		/// <summary>
		/// Returns the configured placement, or NotDocked when there is no legend.
		/// </summary>
		internal TChartLegendPos AddRole()
		{
			if(ChartLegend==null) return TChartLegendPos.NotDocked;
			if(ChartLegend.Placement!=TChartLegendPos.NotDocked) return ChartLegend.Placement;

			return TChartLegendPos.NotDocked;
		}

		/// <summary>
		/// Placement may differ from ChartLegend.Placement, because IfDefault passes NotDocked for
		/// manually positioned legends; the side cases still hand the stored placement to
		/// CalcSideRect.
		/// </summary>
		private void CalcLegendRect(double TitleHeight, TChartLegendPos Placement)
		{
			if(ChartLegend==null)
			{
				LegendRect=new TUIRectangle(0,0,0,0);
				return;
			}
			LegendItems=CreateLegendItems(UserFollow);
			// The order matters: MeasureItems reads HasLines, which CreateLegendItems has just
			// set, and GetLineLength walks the new entries.
			MeasureItems(GetLineLength());

			switch (Placement)
			{
				case TChartLegendPos.Bottom:
					CalcTopBottomRect(false, TitleHeight);
					break;

				case TChartLegendPos.Corner:
					CalcSideRect(ChartLegend.Placement, TitleHeight);
					break;

				case TChartLegendPos.Top:
					CalcTopBottomRect(true, TitleHeight);
					break;

				case TChartLegendPos.Right:
					CalcSideRect(ChartLegend.Placement, TitleHeight);
					break;

				case TChartLegendPos.Left:
					CalcSideRect(ChartLegend.Placement, TitleHeight);
					break;

				case TChartLegendPos.NotDocked:
				default:
					// CalcSideRect supplies the default corner here. If the stored placement is
					// not Corner, Right or Left, it leaves LegendRect unchanged, so the previous
					// rectangle's corner is used.
					CalcSideRect(ChartLegend.Placement, TitleHeight);
					TPointF LLocation = new TPointF(LegendRect.Left, LegendRect.Top);
					// A zero-based position wins when present and resolves against Database;
					// otherwise Position resolves against CommitByte.
					if(ChartLegend.PositionZeroBased!=null) LegendRect=ChartLegend.PositionZeroBased.Value.CalcRect(LLocation, Database);
					else LegendRect= ChartLegend.Position.CalcRect(LLocation, CommitByte);
					break;
			}
			// The column count depends on the final rectangle width, so it is computed last.
			CalcColumnCount();
		}

		/// <summary>
		/// The width is the widest entry, capped at a third of Database's width. The height is the
		/// wrapped height when the width was capped, otherwise Count*(tallest+CuisinesGerman); for
		/// example, 4 entries of height 12 with a gap of 2 give 56.
		/// </summary>
		private void CalcSideRect(TChartLegendPos Placement, double TitleHeight)
		{
			double lw;
			double lh;
			GetMaxItemSize(out lw, out lh);

			// When no entry has width, the legend takes the whole Database rectangle.
			if (lw==0) 
			{
				LegendRect = Database;
				return;
			}

			double lHeight;
			// Example: with Database width 300, a widest entry of 130 is capped to 100, and each
			// text is wrapped again at 100 to get the real height.
			if(lw>Database.Width/3)
			{
				lw = Database.Width/3;
				lHeight=CalcWrappedHeight(lw); //recalculate height after constraining to a width
			}
			else
			{
				lHeight=Math.Ceiling(LegendItems.Count*1.0)*(lh+EpochPosition.CuisinesGerman); 
			}

			// Caps the height to the area left after two IsBackground margins and the title.
			if (lHeight>Database.Height-EpochPosition.IsBackground*2 - TitleHeight) lHeight = Database.Height-EpochPosition.IsBackground*2 - TitleHeight;

			double LegendWidth=lw;


			switch (Placement)
			{
					
				case TChartLegendPos.Corner:
					double ExtraTop = 0;
					// A corner legend taller than a third of the area gets one more IsBackground
					// gap at its top.
					if (lHeight > Database.Height/3) ExtraTop += EpochPosition.IsBackground;
					LegendRect = new TUIRectangle(Database.Right -LegendWidth-EpochPosition.IsBackground-EpochPosition.Contexts, Database.Top + EpochPosition.IsBackground + TitleHeight + ExtraTop, LegendWidth + EpochPosition.Contexts, lHeight);
					break;

				case TChartLegendPos.Right:
					// Centers vertically in the space below the title: with Top 0, title 20,
					// Bottom 220 and height 100, the top is (0+20+220-100)/2 = 70.
					LegendRect = new TUIRectangle(Database.Right - LegendWidth-EpochPosition.IsBackground-EpochPosition.Contexts, (Database.Top+ TitleHeight+ Database.Bottom-lHeight)/2, LegendWidth+ EpochPosition.Contexts, lHeight);
					break;

				case TChartLegendPos.Left:
					LegendRect = new TUIRectangle(Database.Left + EpochPosition.IsBackground, (Database.Top+ TitleHeight + Database.Bottom-lHeight)/2, LegendWidth+ EpochPosition.Contexts, lHeight);
					break;

			}
		}

		/// <summary>
		/// Sums each text's height when wrapped at MaxWidth, plus CuisinesGerman per entry; entries
		/// with null text add nothing.
		/// </summary>
		private double CalcWrappedHeight(double MaxWidth)
		{
			TUIFont LFont = GetLegendFont();
			
			double iHeight = 0;
			for(int n = 0; n<LegendItems.Count; n++)
			{
				if (LegendItems[n].CodeRVA==null) continue;

				ConstSym LLines = new ConstSym();
				PLCreator LWhere = new PLCreator();

				TUISize tul;

				double LWrap = MaxWidth;
				RestResponse.CopyItemsTo(SendingLock, DefaultLines, LoopLocalsVar, new FragmentData(new TRichString(LegendItems[n].CodeRVA), TFlxReadingOrder.Context), LFont, LWrap, LLines, out tul, false, LWhere, null);

				iHeight+=tul.Height + EpochPosition.CuisinesGerman;
			}
			return iHeight;
		}
		/// <summary>
		/// Widest and tallest entries, taken on their own, so they may come from different entries;
		/// both are 0 when the list is empty.
		/// </summary>
		private void GetMaxItemSize(out double MaxWidth, out double MaxHeight)
		{
			MaxWidth=0;
			MaxHeight=0;
			for(int n = 0; n<LegendItems.Count; n++)
			{
				double lw = LegendItems[n].Seconds.Width;
				if (lw>MaxWidth) MaxWidth=lw;
				double lh = LegendItems[n].Seconds.Height;
				if (lh>MaxHeight) MaxHeight=lh;
			}
		}


		/// <summary>
		/// Tries a single row first and falls back to a grid. The rectangle is centered
		/// horizontally, padded by Contexts on each side and gets one extra CuisinesGerman of
		/// height.
		/// </summary>
		private void CalcTopBottomRect(bool AtTop, double TitleHeight)
		{
			double lRight;
			double lHeight;
			if (!FitsInOneRow(out lRight, out lHeight))
			{
				CalcGridSize(out lRight, out lHeight);
			}

			// At the top it sits under the title and margin; at the bottom it sits above the
			// bottom margin and a CuisinesGerman gap.
			double lTop = AtTop ? Database.Top + TitleHeight + EpochPosition.IsBackground : Database.Bottom - lHeight - EpochPosition.CuisinesGerman- EpochPosition.IsBackground;
			LegendRect = new TUIRectangle((Database.Left + Database.Right - lRight) / 2 - EpochPosition.Contexts, lTop, lRight + 2 * EpochPosition.Contexts, lHeight + EpochPosition.CuisinesGerman);

		}


        /// <summary>
        /// Adds entry widths against 91% of Database's width. The loop runs one step past the last
        /// entry, so the final pass closes the row. Example: with width 200 the limit is 182;
        /// widths 80, 80 and 30 reach 190 at the third entry, so the method returns false.
        /// </summary>
        private bool FitsInOneRow(out double RowWidth, out double RowHeight)
		{
            RowWidth = 0;
			double totalWidth = 0;
			RowHeight = 0;
			double maxHeightInRow=0;

				for (int i = 0; i<=(LegendItems.Count); i++)
				{
					double lWidth=0;
					if (i<LegendItems.Count)
					{
						// The height of the entry that overflows still counts toward the row
						// height.
						if (LegendItems[i].Seconds.Height > maxHeightInRow) maxHeightInRow = LegendItems[i].Seconds.Height;
						lWidth = LegendItems[i].Seconds.Width;
					}

					if (totalWidth + lWidth > Database.Width * 0.91 || i == LegendItems.Count)
					{
                        // RowWidth is never wider than the 91% limit.
                        if (totalWidth > RowWidth) RowWidth = Math.Min(totalWidth, Database.Width * 0.91);
						RowHeight += maxHeightInRow;
						return i == LegendItems.Count;
					}

					totalWidth += lWidth;			
				}
				return true;
				
		}


		/// <summary>
		/// Uniform grid cells sized by the widest and tallest entries. Example: width 200 gives
		/// 182/50 = 3.64, so 3 columns; 7 entries then need ceil(7/3.0) = 3 rows. colCount is a
		/// double, so the division is not integer division.
		/// </summary>
		private void CalcGridSize(out double GridWidth, out double GridHeight)
		{
			double lw;
			double lh;
			GetMaxItemSize(out lw, out lh);

			if (lw == 0)
			{
				GridWidth = 0;
				GridHeight = 0;
				return;
			}

			double colCount = (int)Math.Floor(Database.Width * 0.91/ lw);
			// At least one column, even when one entry is wider than the limit.
			if (colCount < 1) colCount = 1;
			GridWidth = colCount * lw;
			GridHeight =  Math.Ceiling(LegendItems.Count / colCount)*lh;
		}

		/// <summary>
		/// An entry is hidden when its series index is out of range, the series has no data values,
		/// or its legend options mark the entry as deleted.
		/// </summary>
		private bool IsEntryHidden(int SeriesIndex, int PointIndex)
		{
			if (SeriesIndex < 0 || SeriesIndex >= AllSeries.Length) return true;
			ChartSeries ser = AllSeries[SeriesIndex];
			if (ser.DataValues == null) return true;

			if (ser.LegendOptions[PointIndex] != null && ser.LegendOptions[PointIndex].EntryDeleted) return true;

			return false;
		}

		/// <summary>
		/// Only line and scatter charts get a line sample; every other chart type gets a box.
		/// </summary>
		private static bool HasLineSymbol(TChartType ChartType)
		{
			return ChartType == TChartType.Line || ChartType == TChartType.Scatter;
		}

		/// <summary>
		/// Only whether a pen exists matters, so the pen is disposed at once.
		/// </summary>
		private bool HasVisibleLine(TChartOptions Options, DMDSLBase Pointer)
		{
			using (TUIPen pLine = GetSeriesPen(Pointer, Options, false))
			{
				if (pLine != null) return true;				
			}

			return false;
		}
		/// <summary>
		/// Builds entries in one of two modes. With LogsEnv, only the first series decides
		/// HasLines, and the entries are its data points. Otherwise there is one entry per visible
		/// series, and the point index is -1.
		/// </summary>
		private BoolLiteral CreateLegendItems(TChartOptions[] Options)
		{
			HasLines = false;
			            int i, j, k;
			if (SeriesHelper.LogsEnv)
			{
				//We only get the first element, the data labels are shared for all.
				if (HasLineSymbol(Options[0].ChartType) && !IsEntryHidden(0, -1) && HasVisibleLine(Options[0], new DMDSLBase(0, -1)))
					HasLines = true;
			}
			else
			{
				for (i = 0; i < AllSeries.Length; i++)
				{
					// Each series picks its own chart options by index, so series of different
					// chart types in one chart are handled.
					j = AllSeries[i].ChartOptionsIndex;
					if (HasLineSymbol(Options[j].ChartType) && !IsEntryHidden(i, -1) && HasVisibleLine(Options[j], new DMDSLBase(i, -1)))
						HasLines = true;
				}
			}

			if (SeriesHelper.LogsEnv)
			{
				BoolLiteral lList = new BoolLiteral();
				if (AllSeries.Length == 0 || AllSeries[0].DataValues == null) return lList;

				for (j = 0; j < AllSeries[0].DataValues.Length; j++)
				{
					if (IsEntryHidden(0, j)) continue;

					// With no categories, points are labeled by their 1-based index, so point 0 is
					// labeled "1".
					if (AllSeries[0].CategoriesValues == null) lList.Add(new TopicSender((j + 1).ToString(CultureInfo.CurrentCulture), 0, j));
					else
					{
						// Points past the end of the categories array get no entry.
						if(j < AllSeries[0].CategoriesValues.Length) lList.Add(new TopicSender(RavenSnapshot.AssertHelper(AllSeries[0].CategoriesValues[j]), 0, j));
					}
				}

				return lList;
			}
			BoolLiteral List = new BoolLiteral();
			for (k = 0; k < AllSeries.Length; k++)
			{
				int l = k;

				if (IsEntryHidden(l, -1)) continue;
				List.Add(new TopicSender(OnMoveCaret(AllSeries[l].TitleValue, AllSeries[l].SeriesNumber), k, -1));
			}
			return List;
		}

		/// <summary>
		/// The TxtSeries message followed by SeriesNumber+1 when there is no title; otherwise the
		/// title converted to text.
		/// </summary>
		internal static string OnMoveCaret(object Title, int SeriesNumber)
		{
			if (Title == null) return FlxMessages.GetString(FlxMessage.TxtSeries) + (SeriesNumber + 1).ToString(CultureInfo.CurrentCulture);
			return RavenSnapshot.AssertHelper(Title);
		}

		/// <summary>
		/// Each entry's width is its text width plus the gap for the symbol. Example: with a char
		/// width of 6, LineLength 19.2 and scale 1, the gap is 6+(19.2+2) = 27.2 with lines, and
		/// 6*2.5 = 15 without.
		/// </summary>
		private void MeasureItems(double LineLength)
		{
			// Reset to one row here; CalcColumnCount refines it after the rectangle is known.
			ColumnCount = LegendItems.Count;

			TUIFont lFont = GetLegendFont();
			FragmentData s = new FragmentData("a", TFlxReadingOrder.LeftToRight);
			CharSize = SendingLock.EditableRoot(s, lFont, null);

			double iTextSeparation = HasLines ? 
				CharSize.Width + (LineLength + 2 )*LoopLocalsVar:
				CharSize.Width*2.5;

			for (int n = 0; n<LegendItems.Count; n++)
			{

				FragmentData sstr = new FragmentData(LegendItems[n].CodeRVA, TFlxReadingOrder.Context);

				TUISize textSize = SendingLock.StartManually(sstr, lFont, null);
				LegendItems[n].Seconds = new TUISize(textSize.Width + iTextSeparation, textSize.Height);
			}
		}


		/// <summary>
		/// Starts with every entry in one row. Each entry with width lowers the count to how many
		/// copies of it fit across the rectangle, with a minimum of 1. If all widths fit in the
		/// available width, the single row is kept. Example: rect width 100 and Contexts 5 give 92
		/// available; widths 40, 40, 40 give 2 fitting per row, the total of 120 exceeds 92, so
		/// there are 2 columns.
		/// </summary>
		private void CalcColumnCount()
		{
			ColumnCount = LegendItems.Count;

			double TotalWidth=0;
			double AvailableWidth = LegendRect.Width - 2 * EpochPosition.Contexts +2;
			
			for (int n=0; n<LegendItems.Count; n++)
			{
				TUISize lSubBounds = LegendItems[n].Seconds;

				if (lSubBounds.Width > 0)
				{
					if (TotalWidth < AvailableWidth)
					{
						TotalWidth += lSubBounds.Width;
					}

					int lCandidate = (int)(LegendRect.Width / lSubBounds.Width);
					if (lCandidate<1) lCandidate = 1;

					if (lCandidate < ColumnCount) ColumnCount = lCandidate;
				}
				//we may have gotten only one column because width is too small and we are giving
				//back a hight larger than the area. 
				//In a non autodocked legend we could be here with a row to small 
				//and width bigger than the space.
                if (ColumnCount <= 1 && TotalWidth > AvailableWidth) break;
			}

			if (TotalWidth <= AvailableWidth) ColumnCount = LegendItems.Count;
		}

		/// <summary>
		/// Drawing pass. When recalculating, a legend with a manual X or Y mode that is not
		/// auto-sized is laid out as NotDocked; otherwise it uses its placement. The frame is drawn
		/// first, then the entries if there are any.
		/// </summary>
		internal void IfDefault(double TitleHeight)
		{
			if(ChartLegend==null) return;
			if (RecalcPosition)
			{
				if ((ChartLegend.Position.XMode != FlxChartLayoutMode.Auto || ChartLegend.Position.YMode != FlxChartLayoutMode.Auto) && !IsAutoSized())
				{
					CalcLegendRect(TitleHeight, TChartLegendPos.NotDocked);
				}
				else
				{
					CalcLegendRect(TitleHeight, AddRole());
				}
			}
			MergeStatus();

			if(LegendItems.Count<=0) return;

			TestGetOptions(GetLineLength());
		}

		/// <summary>
		/// Any non-solid pen among the entries makes the whole legend use the dashed sample length.
		/// </summary>
		private double GetLineLength()
		{
			if(LegendItems == null) return SolidLineLength;
			
			for (int n=0; n<LegendItems.Count; n++)
			{
                DMDSLBase Pointer = LegendItems[n].MaxChars;
				int li = Pointer.TextEncoding;
				int lj = AllSeries[li].ChartOptionsIndex;

				using (TUIPen lp = GetSeriesPen(Pointer, UserFollow[lj], false))
				{
					if (lp != null && lp.DashStyle != TFlxLineStyle.Solid) return DashedLineLength;
				}
			}
			return SolidLineLength;
		}

		/// <summary>
		/// True when the zero-based layout has either its height mode or its width mode set to
		/// Auto; false when there is no zero-based layout.
		/// </summary>
		private bool IsAutoSized()
		{
			if (ChartLegend.PositionZeroBased == null) return false;
			if(ChartLegend.PositionZeroBased.Value.HeightMode != TChartLayoutMode.Auto) return ChartLegend.PositionZeroBased.Value.WidthMode == TChartLayoutMode.Auto;
			return true;
		}

		/// <summary>
		/// Frame pen defaults to black and fill to white, filling the whole LegendRect; both are
		/// disposed after drawing.
		/// </summary>
		internal void MergeStatus()
		{
			using (TUIPen pen = MyRole.EvaluateAll(ChartLegend.Frame, Colors.Black, TheGetMethod.Reader4))
			using (TUIBrush brush= MyRole.FromGammaValue(SendingLock, ApiLogger, LegendRect, ChartLegend.Frame, Colors.White, TheGetMethod.Reader4))
			{ 
				SendingLock.CheckOut(pen, brush, LegendRect.X, LegendRect.Y, LegendRect.Width, LegendRect.Height);
			}
		}

		/// <summary>
		/// Column width is the rectangle width divided by ColumnCount; the row count is the ceiling
		/// of Count/ColumnCount, so 7 entries in 3 columns give (6/3)+1 = 3 rows.
		/// </summary>
		internal void TestGetOptions(double LineLength)
		{
			if(LegendItems == null) return;
			if(ColumnCount<1) return;
			if(LegendItems.Count <=0) return;

			TUIFont lFont = GetLegendFont();
               
			TUITextDecoration lTextDecoration = GetLegendDecoration();
			TFillStyle lStyle = null;
			// A legend-wide text fill when set; otherwise each entry falls back to its own color
			// or to black.
			if (ChartLegend.TextOptions != null && ChartLegend.TextOptions.TextColor != null && ChartLegend.TextOptions.TextColor.Fill != null) lStyle = ChartLegend.TextOptions.TextColor.Fill.GetFill(ApiLogger);

			double WColumn = (double) LegendRect.Width / (double) ColumnCount;
			int iNumRows = (LegendItems.Count - 1) / ColumnCount + 1;



			double iTextSeparation = HasLines ? CharSize.Width + (LineLength + 2)*LoopLocalsVar: CharSize.Width*2.5;
			// Nothing is drawn when a column cannot even hold the symbol gap.
			if(WColumn<=iTextSeparation) return; 

			double[] rowHeights = new double[iNumRows];
			double[,] colHT = new double[iNumRows,ColumnCount];
			ConstSym[,] fStrs = new ConstSym[iNumRows,ColumnCount];
			double[,] tWB = new double[iNumRows,ColumnCount];
            
		
			MeasureTexts(DefaultLines, lFont, WColumn, iTextSeparation, rowHeights, colHT, fStrs, tWB);
			double TotalHeight = 0;
			for (int s=0; s<rowHeights.Length; s++) TotalHeight+=rowHeights[s];

			if (TotalHeight <= 0) return;

			bool Clipped = false;
			// On overflow, every row, cell and line height is scaled by 0.7, and rows are kept
			// only while they fit, always keeping the first. Example: height 50 and rows 40, 40
			// become 28, then 28+28 = 56 > 50, so only one row is drawn.
			if (TotalHeight > LegendRect.Height)
			{
				TotalHeight = 0;
				for (int r=0; r<rowHeights.Length; r++)
				{
					rowHeights[r] *= 0.70;
					for (int c=0; c<ColumnCount; c++)
					{
						colHT[r, c]*= 0.7;
						if (fStrs[r,c] != null)
						{
							for (int ri = 0; ri<fStrs[r,c].Count; ri++)
							{
								fStrs[r,c][ri].InXmlMode *= 0.7;
							}
						}
					}

					if (TotalHeight+rowHeights[r]>LegendRect.Height && r>0)
					{
						iNumRows = r;
						break;//break if no more space.
					}

					TotalHeight+=rowHeights[r];
				}
				if (TotalHeight <= 0 || iNumRows <= 0) return;
				// This can only be true when the first scaled row alone is taller than the legend.
				Clipped = TotalHeight > LegendRect.Height;
			}

			if (Clipped)
			{
				// When clipped, half the first line's height is left as vertical spacing.
				double maxit = fStrs[0, 0].Count == 0? 0 : fStrs[0, 0][0].InXmlMode/2;
				TotalHeight = LegendRect.Height - maxit;
			}

			// The leftover height is shared equally among rows; half of one share goes above the
			// first row, but never less than tWB[0,0].
			double cellHeighth = (LegendRect.Height - TotalHeight) / iNumRows;


			double ColSpacing = GetColumnSpacing();

			//print the text
			int num = -1;
			double RowPos = cellHeighth / 2;
			if (RowPos < tWB[0, 0]) RowPos = tWB[0, 0];

			// num walks the entries row-major across the grid and stops after the last entry,
			// which may leave the last row partly filled.
			for (int i = 0; i < iNumRows; i++)
			{
				double lColpos = ColSpacing;
				for (int j = 0; j < ColumnCount; j++)
				{
					num++;
					if (num >= LegendItems.Count) return;

					ConstSym lStrings = fStrs[i, j];
					// Centers the symbol on the first text line: (lineHeight - charWidth)/2.
					double lpos = (lStrings == null || lStrings.Count == 0) ? 0 : (lStrings[0].InXmlMode - CharSize.Width) / 2;
					DrawSymbol(LegendRect.X + CharSize.Width / 2 + lColpos, LegendRect.Y + RowPos + lpos, CharSize.Width, LegendItems[num].MaxChars, LineLength);
					if (lStrings != null && lStrings.Count > 0)
					{
						// In single-row layout, the next column starts after this entry's width
						// plus the shared spacing.
						double colWidth = LegendItems[num].Seconds.Width + ColSpacing;
						TLegendEntryOptions lco = AllSeries[LegendItems[num].MaxChars.TextEncoding].LegendOptions[LegendItems[num].MaxChars.Account];

						using (TUIBrush txtBrush = GetTextBrush(lStyle, lco))
						{
							TUIFont lText = GetEntryFont(lFont, lco);
							TUITextDecoration lDecorations = GetEntryDecoration(lTextDecoration, lco);

							double iHT = 0;
							for (int k = 0; k < lStrings.Count; k++)
							{
								iHT += lStrings[k].InXmlMode;
								// When the running height passes the row height, output is
								// restricted to this cell and the loop ends after this line; when
								// the whole legend is clipped, each line is restricted to
								// LegendRect.
								if (iHT > rowHeights[i] | Clipped)
								{
									SendingLock.LogonUser();
									if (iHT > rowHeights[i])
									{
										SendingLock.FindValueIndex(new TUIRectangle(LegendRect.X + lColpos, LegendRect.Y + RowPos, colWidth , rowHeights[i]));
									}
									else
									{
										SendingLock.FindValueIndex(LegendRect);
									}
								}

								double textPosLeft = LegendRect.X + iTextSeparation + lColpos;
								if (HasLines) textPosLeft +=  1 * LoopLocalsVar;

								// iHT already includes this line's height, and the cell is
								// centered within its row by half the row-minus-cell difference.
								double textPosTop = LegendRect.Y + RowPos + (rowHeights[i] - colHT[i, j]) / 2 + iHT - 0.5 * LoopLocalsVar;
								
								FragmentData sstr = lStrings[k].EventType;

								TUIColor txtColor = Colors.Black;

								// Only a solid brush supplies a text color; any other brush leaves
								// the text black.
								var scb = txtBrush as TUISolidBrush;
								if (scb != null) txtColor = scb.Color;


								FragmentData lArr = Committer.HitTestCore(sstr, AudioGreeting, ApiLogger, lText, lDecorations, txtColor, LoopLocalsVar);
								Committer.GetFactory(ApiLogger, SendingLock, DefaultLines, LoopLocalsVar, lText, lDecorations, txtColor, textPosLeft, lStrings[k].TheResult, textPosTop, 0, lArr, 0, tWB[i, j], lStrings[k].Annotations, 1);
							
								//if string is bigger than cell, only print what fits.
								if (iHT > rowHeights[i])
								{
									SendingLock.AddFieldRVA();
									break;
								}
								if(Clipped) SendingLock.AddFieldRVA();
							}
						}

						lColpos += colWidth;
					}
					// In a grid, columns start at fixed multiples of WColumn instead of following
					// the entry widths.
					if (ColumnCount != LegendItems.Count) lColpos = WColumn * (j + 1);
				}

				RowPos += rowHeights[i] + cellHeighth;
			}

		}

		/// <summary>
		/// Only a single row with more than one entry gets spacing: the leftover width is split
		/// into Count+1 gaps. Example: width 200, Contexts 5 and widths 50, 50 give (200-5-100)/3 ≈
		/// 31.7; the result is never negative.
		/// </summary>
		private double GetColumnSpacing()
		{
			if (ColumnCount != LegendItems.Count || LegendItems.Count <= 1) return 0;

			double totalWidth = 0;
			for (int i = 0; i < LegendItems.Count; i++)
			{
				totalWidth += LegendItems[i].Seconds.Width;
			}

			return Math.Max(0, (LegendRect.Width - EpochPosition.Contexts - totalWidth) / (LegendItems.Count + 1));
		}

		private double GetMaxTextWidth(ConstSym Lines)
		{
			double MaxWidth = 0;
			for (int m=0; m<Lines.Count; m++)
			{
				if (Lines[m].TheResult>MaxWidth) MaxWidth=Lines[m].TheResult;
			}
			return MaxWidth;
		}

		/// <summary>
		/// Wraps each entry's text and stores its lines, cell height and largest wrap value
		/// row-major; each row takes the height of its tallest cell. Entries with null text still
		/// use up a cell but leave it empty. A multi-column single row wraps at the entry's own
		/// width; otherwise text wraps at the column width minus the gap.
		/// </summary>
		private void MeasureTexts(ValidFilter Fonts, TUIFont Font, double ColWidth, double TextSeparation,	double[] RowHeights, double[,] CellHeights, ConstSym[,] Lines, double[,] MaxValues)
		{
			
			int s = 0; int r = 0;
				for (int i = 0; i < LegendItems.Count; i++)
				{
					if (LegendItems[i].CodeRVA != null)
					{
						ConstSym temstr = new ConstSym();
						PLCreator hres = new PLCreator();
						TUISize tul;
						double lWrap = LegendItems.Count == ColumnCount && ColumnCount > 1 ? LegendItems[i].Seconds.Width : ColWidth - TextSeparation;
						RestResponse.CopyItemsTo(SendingLock, Fonts, LoopLocalsVar, new FragmentData(new TRichString(LegendItems[i].CodeRVA), TFlxReadingOrder.Context), Font, lWrap, temstr, out tul, false, hres, null);


						if (RowHeights[r] < tul.Height)
						{
							RowHeights[r] = tul.Height;
						}
						CellHeights[r, s] = tul.Height;
						Lines[r, s] = temstr;
                        MaxValues[r, s] = GetMaxValue(hres);
					}
					s++;
					if (s >= ColumnCount)
					{
						s = 0;
						r++;
					}
				}
		}

		/// <summary>
		/// Largest value, or 0 when the list is null, empty or all negative.
		/// </summary>
		private double GetMaxValue(PLCreator Values)
		{
            if(Values == null) return 0;
			double MaxValue = 0;
			for (int n = 0; n < Values.Count; n++)
			{
				if (Values[n] > MaxValue)
				{
                    MaxValue = Values[n];
				}
			}
			return MaxValue;
		}

		/// <summary>
		/// Uses the legend's own font when set, otherwise the chart default, converted with
		/// LoopLocalsVar.
		/// </summary>
		private TUIFont GetLegendFont()
		{
			TUIFont lFont;
            if (ChartLegend.TextOptions != null && ChartLegend.TextOptions.Font!=null) lFont = DefaultLines.ReadInto(ChartLegend.TextOptions.Font.Font, LoopLocalsVar);
			else lFont = DefaultLines.ReadInto(NotCapable.DefaultFont.Font, LoopLocalsVar);
            
            return lFont;
		}

		private TUITextDecoration GetLegendDecoration()
		{
			if (ChartLegend.TextOptions != null && ChartLegend.TextOptions.Font != null) return ExcelFont.ConvertTextDecoration(ChartLegend.TextOptions.Font.Font);
			return ExcelFont.ConvertTextDecoration(NotCapable.DefaultFont.Font);
		}

		/// <summary>
		/// Chooses the symbol by the series' chart type, not by HasLines.
		/// </summary>
		private void DrawSymbol(double PosX, double PosY, double SymbolSize, DMDSLBase Pointer, double LineLength)
		{
			int li = Pointer.TextEncoding;
			int lj = AllSeries[li].ChartOptionsIndex;
			if (HasLineSymbol(UserFollow[lj].ChartType)) DrawLineSymbol(PosX, PosY, SymbolSize, Pointer, UserFollow[lj], LineLength);

            else DrawBoxSymbol(PosX, PosY, SymbolSize, Pointer, UserFollow[lj], LineLength);
		}

		/// <summary>
		/// Pen resolved through the helper for this series and point; a null result means no line
		/// is drawn.
		/// </summary>
		private TUIPen GetSeriesPen(DMDSLBase Pointer, TChartOptions Options, bool BoxSymbol)
		{
            int PointIndex = Pointer.Account;
			int lsIndex = Pointer.TextEncoding;

			var tLines = SeriesHelper.IsRLine(Options, PointIndex, AllSeries[lsIndex]);

			return MyRole.IsEntryPoint(Options, Options.SeriesOptions, tLines.OptionalMap, tLines.Alternate, tLines.HASHMAP, BoxSymbol, tLines.CatchHandler);
		}

		private TUIBrush GetSeriesBrush(DMDSLBase Pointer, TChartOptions Options, TUIRectangle Rect)
		{
			int PointIndex = Pointer.Account;
			int lsIndex = Pointer.TextEncoding;

			var tLines = SeriesHelper.IsRLine(Options, PointIndex, AllSeries[lsIndex]);

			return OrderStatus.ToPixbuf(SendingLock, ApiLogger, Rect, Options, Options.SeriesOptions, tLines.OptionalMap, tLines.Alternate, tLines.HASHMAP, NotCapable.Style, tLines.CatchHandler);
		}

		/// <summary>
		/// Entry-specific text color wins over the legend-wide fill; with neither, a black solid
		/// brush is returned.
		/// </summary>
		private TUIBrush GetTextBrush(TFillStyle DefaultStyle, TLegendEntryOptions EntryOptions)
		{
			var lStyle = DefaultStyle;

			if (EntryOptions != null && EntryOptions.TextFormat != null && EntryOptions.TextFormat.TextColor != null && EntryOptions.TextFormat.TextColor.Fill != null)
			{
				lStyle = EntryOptions.TextFormat.TextColor.Fill.GetFill(ApiLogger);
			}
			else
			{
				if (DefaultStyle == null) return TUISolidBrush.Create(Colors.Black);
			}

			return ProjectedList.ScanAssemblyOf(Database, SendingLock, ApiLogger, lStyle, LoopLocalsVar, null);
		}

		private TUIFont GetEntryFont(TUIFont DefaultFont, TLegendEntryOptions EntryOptions)
		{
			if (EntryOptions == null || EntryOptions.TextFormat == null || EntryOptions.TextFormat.Font == null) return DefaultFont;
			TFlxChartFont fnt = EntryOptions.TextFormat.Font;
			return DefaultLines.ReadInto(fnt.Font, LoopLocalsVar);
		}

		private TUITextDecoration GetEntryDecoration(TUITextDecoration DefaultDecoration, TLegendEntryOptions EntryOptions)
		{
			if (EntryOptions == null || EntryOptions.TextFormat == null || EntryOptions.TextFormat.Font == null) return DefaultDecoration;
			return ExcelFont.ConvertTextDecoration(EntryOptions.TextFormat.Font.Font);
		}

		/// <summary>
		/// Draws a line sample starting half a symbol in, LineLength scaled long, then a marker.
		/// With lines, the marker sits at the middle of the line; without, it sits one symbol width
		/// in. The marker pen and brush are disposed in finally even if drawing fails.
		/// </summary>
		private void DrawLineSymbol(double PosX, double PosY, double SymbolSize, DMDSLBase Pointer, TChartOptions Options, double LineLength)
		{
			int PointIndex = Pointer.Account;

			using (TUIPen lLine = GetSeriesPen(Pointer, Options, false))
			{

				TUIPen cLine = null;
				TUIBrush cBrush = null;

				//we must draw points
				try
				{
					ListingContext lArg = SeriesHelper.IsRLine(Options, PointIndex, AllSeries[Pointer.TextEncoding]);
                    
					//Drawing lines
					TPointF lCentPos = new TPointF(PosX + SymbolSize * (HasLines ? 0.5 : 1) + (HasLines ? LineLength / 2 : 0) * LoopLocalsVar, PosY + SymbolSize / 2);
					// The marker lookup uses the series' own SeriesNumber, not its array index.
					DMDSLBase lCompatibleTChartPointer = new DMDSLBase(AllSeries[Pointer.TextEncoding].SeriesNumber, PointIndex);
					double ltsz; TChartMarkerType markerType; TUISize lsz;
					MyRole.AddToLookup(lArg, Options.SeriesOptions, AllSeries[Pointer.TextEncoding], lCompatibleTChartPointer,
						RecalcPosition, lCentPos, SymbolSize, Options.ChangeColorsOnEachSeries, out cLine, out cBrush, out ltsz, out markerType, out lsz);

					
					// Whatever size the marker lookup returns, the legend marker is forced to the
					// symbol size.
					lsz.Width = SymbolSize; lsz.Height = SymbolSize;
					LimitPenWidth(lLine, cLine != null || cBrush != null);

					SendingLock.GetNestedType(
						lLine,
						PosX+SymbolSize*0.5 ,
						PosY + SymbolSize /2, 
						PosX + SymbolSize*0.5 + LineLength * LoopLocalsVar, 
						PosY + SymbolSize /2);

					OrderStatus.VisitPredicate(new LazyInit(SendingLock, TUIRectangle.Empty, Database, CommitByte, LoopLocalsVar),
						 lCentPos,
						SymbolSize * 20, markerType,
						 lsz,
						cLine,
						cBrush, null, null, LoopLocalsVar);

				}
				finally
				{
					if (cLine != null) cLine.Dispose();
					if (cBrush != null) cBrush.Dispose();
				}
			}
		}


		/// <summary>
		/// Caps the pen at 5 scaled units, or 3.5 when a marker or arrow is drawn; at scale 1, a
		/// width of 8 with a marker becomes 3.5.
		/// </summary>
		private void LimitPenWidth(TUIPen Pen, bool HasMarker)
		{
			if(Pen==null) return;
			if(Pen.Width>5*LoopLocalsVar) Pen.Width=5*LoopLocalsVar;
			var mw = 3.5 * LoopLocalsVar;

			if(HasMarker || (Pen.HeadArrow.Style != TFlxArrowStyle.None || Pen.TailArrow.Style != TFlxArrowStyle.None))
				if(Pen.Width >mw) Pen.Width=mw;
		}

		/// <summary>
		/// The border is capped at width 3 without scaling. When any legend entry has lines, the
		/// box is as wide as the line sample so that boxes and lines line up; otherwise it is
		/// square.
		/// </summary>
		private void DrawBoxSymbol(double PosX, double PosY, double SymbolSize, DMDSLBase Pointer, TChartOptions Options, double LineLength)
		{
			using (TUIPen pl = GetSeriesPen(Pointer, Options, true))
			{
				if (pl != null && pl.Width > 3) pl.Width = 3;
                double realWidth = HasLines ? LineLength * LoopLocalsVar : SymbolSize;
			
				

				TUIRectangle r = new TUIRectangle(PosX + SymbolSize * 0.5, PosY, realWidth, SymbolSize);
				
				using (TUIBrush br = GetSeriesBrush(Pointer, Options, r))
				{
					SendingLock.CheckOut(pl, br, r.X, r.Y, r.Width, r.Height);
				}
			}
		}
	}
}
