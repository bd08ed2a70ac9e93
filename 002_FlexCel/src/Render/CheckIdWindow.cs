/*
 * Lays out and draws a chart legend inside the Available rectangle. GetByte builds the entry list
 * from the series and measures each entry. It then picks the legend rectangle from the placement
 * and chooses a column count. HasDocs later draws the frame and the entries from that stored
 * layout. TestAddNull pulls the chart bounds, passed by reference, away from a docked legend.
 * Entries, Columns, MaxSize, HasLines, ByCategory and AvailableLegendSpace are shared between
 * these steps, so GetByte has to run before HasDocs, LoadList or TestAddNull give a useful result.
 */
namespace FlexCel.Render
{
	using System;
	using FlexCel.Core;
	using System.Globalization;
	internal class CheckIdWindow: MoveInfo
	{
		#region Variables
		/// <summary>
		/// Multiplied by the width of a measured "a" to reserve room for the key before each
		/// entry's text when some series draws lines; an "a" 8 wide gives 36.
		/// </summary>
		private const double Scalar = 4.5;
		/// <summary>
		/// Key-room multiplier used when no series draws lines; an "a" 8 wide gives 20.
		/// </summary>
		private const double DataSorted = 2.5;
		/// <summary>
		/// Gap added under each stacked entry when heights are summed, and a margin taken off the
		/// width in MovePosition.
		/// </summary>
		internal const double MockConsole = 5;
		private TChartLegend Legend;
		private ChartSeries[] Series;
		/// <summary>
		/// Entry list rebuilt by GetByte: one entry per category of the first series, or one per
		/// visible series. QueueNotFound holds the measured size, GetOnly the text, and
		/// TheOutputCache the category or series index.
		/// </summary>
		private DockGroupType Entries;
		/// <summary>
		/// Legend rectangle worked out by GetByte; a zero rectangle when there is no legend.
		/// </summary>
		private TUIRectangle AvailableLegendSpace;
		/// <summary>
		/// True when a visible line or scatter series has a pen, which widens the key room and the
		/// box keys.
		/// </summary>
		private bool HasLines;
		/// <summary>
		/// Entries per row, first set to the entry count and then lowered by NumberBasic.
		/// </summary>
		private int Columns;
		/// <summary>
		/// Size of "a" in the legend font, used as the unit for key size and key room.
		/// </summary>
		private TUISize MaxSize;
		/// <summary>
		/// True when entries stand for the first series' categories rather than for the series.
		/// </summary>
		private bool ByCategory;
		#endregion

		internal CheckIdWindow(PolicyRequest CreateEntryTypes, ExcelFile Yards, CommentBug ValueIds, ExcelChart ReturnStatement, TUIRectangle ValueHolders, ChartSeries[] TaskType, ServiceElement PlatformElements, double CheckList, TChartOptions[] HowInIt)

			: base(CreateEntryTypes, Yards, ValueIds, ReturnStatement, ValueHolders, PlatformElements, CheckList, HowInIt)
		{
			// Legend may be null when the chart has none; GetByte, HasDocs and TestAddNull then do
			// nothing beyond zeroing the legend space.
			Legend = WholeBirthDate.GetChartLegend();
			Series = TaskType;
		}

		/// <summary>
		/// Returns the available legend area.
		/// </summary>
		internal TUIRectangle LoadList()
		{
			return AvailableLegendSpace;
		}

		/// <summary>
		/// Returns the placement of the legend.
		/// </summary>
		internal TChartLegendPos CheckResult()
		{
			if (Legend == null) return TChartLegendPos.NotDocked;
			if (Legend.Placement != TChartLegendPos.NotDocked) return Legend.Placement;
			return TChartLegendPos.NotDocked;
		}

		/// <summary>
		/// Calculates the rectangle of the ChartLegend and available legend area.
		/// </summary>
		internal void GetByte(double CollectionName)
		{
			// With no legend the space is zeroed and Entries is left untouched, which HasDocs
			// relies on by checking Legend first.
			if (Legend == null)
			{
				AvailableLegendSpace = new TUIRectangle(0, 0, 0, 0);
				return;
			}

			// Entries are rebuilt and measured before any placement math, because every placement
			// helper reads the measured entry sizes.
			Entries = LineInserted(EndFinally);
			TryExecute();

			switch (Legend.Placement)
			{
				case TChartLegendPos.Bottom:
					TestDateUTC(false, CollectionName);
					break;

				case TChartLegendPos.Corner:
					EmbedResources(Legend.Placement, CollectionName);
					break;

				case TChartLegendPos.Top:
					TestDateUTC(true, CollectionName);
					break;

				case TChartLegendPos.Right:
					EmbedResources(Legend.Placement, CollectionName);
					break;
				case TChartLegendPos.Left:
					EmbedResources(Legend.Placement, CollectionName);
					break;
				case TChartLegendPos.NotDocked:
				default:
					// Free-floating legends use Legend.X and Legend.Y as parts of 4000 of
					// Available; X = 1000 with Available.Left 0 and width 400 gives a left edge of
					// 100. The size comes from the legend's own WidthInPoints and HeightInPoints.
					AvailableLegendSpace = new TUIRectangle(Available.Left + Available.Width * Legend.X / 4000, Available.Top + Available.Height * Legend.Y / 4000,
						Legend.WidthInPoints(Available.Width/MockScheduler) * MockScheduler, Legend.HeightInPoints(Available.Height/MockScheduler) * MockScheduler);
					break;
			}

			// Runs last because the column count depends on the final legend width.
			NumberBasic();
		}

		private void EmbedResources(TChartLegendPos EncodeMessage, double SecondsRunning)
		{
			double Xl, Xh;
			// Xl is the widest measured entry and Xh the tallest.
			BeginExists(out Xl, out Xh);

			// The widest entry has zero width only when there are no entries, so the legend takes
			// no area, sitting empty at its own edge.
			if (Xl == 0) //no entries
			{
				AvailableLegendSpace = new TUIRectangle(EncodeMessage == TChartLegendPos.Left ? Available.Left : Available.Right, Available.Top, 0, 0);
				return;
			}
			
			double Xxh;
			// Width is capped at a third of Available. The text then wraps, so the height is found
			// by laying out each entry at the capped width.
			if (Xl > Available.Width / 3)
			{
				Xl = Available.Width / 3;
				Xxh = ToUTCTime(Xl);
			}
			else
			{
				// Unwrapped, each entry takes one row of the tallest height plus MockConsole; 4
				// entries 12 high give 4 * 17 = 68.
				Xxh = Math.Ceiling(Entries.Count * 1f) * (Xh + MockConsole);
			}

			// Height never exceeds the Available height less 10 and less the extra top offset.
			if (Xxh > Available.Height - 10 - SecondsRunning) Xxh = Available.Height - 10 - SecondsRunning;
			double Xxl = Xl;
			switch (EncodeMessage)
			{
				case TChartLegendPos.Corner:
					double VOffset = 0;
					// A corner legend taller than a third of Available is pushed down a further
					// MockConsole.
					if (Xxh > Available.Height / 3)
					{
						VOffset += MockConsole;
					}
					AvailableLegendSpace = new TUIRectangle(Available.Right - Xxl - 7, Available.Top + 10 + SecondsRunning + VOffset, Xxl + 4, Xxh);
					break;
				case TChartLegendPos.Right:
					// Centred vertically, then moved by the offset and raised 5; with Top 0,
					// Bottom 300, height 100 and offset 0 the top is 95.
					AvailableLegendSpace = new TUIRectangle(Available.Right - Xxl - 7, SecondsRunning + (Available.Top + Available.Bottom - Xxh) / 2 - 5, Xxl + 4, Xxh);
					break;
				case TChartLegendPos.Left:
					AvailableLegendSpace = new TUIRectangle(Available.Left + 2, SecondsRunning + (Available.Top + Available.Bottom - Xxh) / 2 - 5, Xxl + 4, Xxh);
					break;
			}
		}

		/// <summary>
		/// Sums, at the given width, the wrapped text height plus MockConsole of every entry with
		/// text; entries without text add nothing.
		/// </summary>
		private double ToUTCTime(double DefaultSize)
		{
			TUIFont LF = OpenSCManager();
			double r = 0;
			for (int i = 0; i < Entries.Count; i++)
			{
				if (Entries[i].GetOnly != null)
				{
					TimedLock LRT = new TimedLock();
					BsonInt64 Extra = new BsonInt64();
					TUISize Size;
					double AvailableListen = DefaultSize;


					PossibleMatch.ToObjectDef(Allocation, RegisterSingle, MockScheduler, new ProfilingLevel(new TRichString(Entries[i].GetOnly), TFlxReadingOrder.Context),
						LF, AvailableListen, LRT, out Size, false, Extra, null);

					r += Size.Height + MockConsole;
				}
			}
			return r;
		}

        /// <summary>
        /// Both results stay 0 for an empty list, which callers treat as "no entries".
        /// </summary>
        private void BeginExists(out double Commands, out double Variadic)
        {
            Commands = 0;
            Variadic = 0;
            for (int i = 0; i < Entries.Count; i++)
            {
                double Xl = Entries[i].QueueNotFound.Width;
                if (Xl > Commands) Commands = Xl;

                double Xh = Entries[i].QueueNotFound.Height;
                if (Xh > Variadic) Variadic = Xh;
            }
        }

		private void TestDateUTC(bool MaxJsonLength, double Referer)
		{
			const double SpaceBetweenLines = 4;
			const double TextToBorder = 6;
			double X;
			double Y;
			// A single row is tried first; only if it overflows is the grid size from
			// BeforeInstall used.
			if (!UseAlias(out X, out Y))
			{
				BeforeInstall(out X, out Y);
			}

			// Top placement sits 10 plus the offset below Available.Top. Bottom placement rises
			// from Available.Bottom by the height plus 8.
			double AvailableTop = MaxJsonLength ? Available.Top + 5 + Referer + 5 : Available.Bottom - Y - SpaceBetweenLines * 2;
			// Centred with 6 of padding each side; Available 0 to 400 with X = 200 gives left 94
			// and width 212.
			AvailableLegendSpace = new TUIRectangle((Available.Left + Available.Right - X) / 2 - TextToBorder, AvailableTop, X + 2 * TextToBorder, Y + SpaceBetweenLines);
		}

		/// <summary>
		/// Sets max width and total height.
		/// </summary>
		private bool UseAlias(out double NetType, out double StartKey)
		{
			NetType = 0;
			double Xvalue = 0;
			StartKey = 0;
			double MaxHeight = 0;
			// The extra pass at i == Entries.Count closes the row. The method returns true only if
			// every entry fits within Available.Width - 10, and false at the first overflow. With
			// room 290, widths 100 and 150 give width 250 and true, while adding 80 makes 330 and
			// returns false.
			for (int i = 0; i <= Entries.Count; i++)
			{
				double XValue = 0;
				if (i < Entries.Count)
				{
					if (Entries[i].QueueNotFound.Height > MaxHeight)
						MaxHeight = Entries[i].QueueNotFound.Height;
					XValue = Entries[i].QueueNotFound.Width;
				}

				if (Xvalue + XValue > Available.Width - 10 || i == Entries.Count)
				{
					if (Xvalue > NetType) NetType = Math.Min(Xvalue, Available.Width - 10);
					StartKey += MaxHeight;
					return i == Entries.Count;
				}

				Xvalue += XValue;
			}
			return true;
		}

		private void BeforeInstall(out double VariableInfo, out double FromAssetPath)
		{
			double X;
			double Y;
			BeginExists(out X, out Y);

			if (X == 0)  //no entries
			{
				VariableInfo = 0;
				FromAssetPath = 0;
				return;
			}

			// Every cell is as wide as the widest entry, with at least one column. cols is a
			// double, so the row count rounds up: width 310 and X = 100 give 3 columns, and 7
			// entries give ceil(7/3) = 3 rows of height Y.
			double cols = (int)(Math.Floor((Available.Width - 10) / X));
			if (cols < 1) cols = 1;
			VariableInfo = cols * X;
			FromAssetPath = Math.Ceiling(Entries.Count / cols) * Y;
		}

		private bool GetBlock(int SeriesIndex, int EntryIndex)
		{
			// A series index out of range, or a series without data values, counts as hidden.
			// Callers pass -1 for a series entry and a point index for a category entry.
			if (SeriesIndex < 0 || SeriesIndex >= Series.Length || Series[SeriesIndex].DataValues == null) return true;
			return Series[SeriesIndex].LegendOptions[EntryIndex] != null && Series[SeriesIndex].LegendOptions[EntryIndex].EntryDeleted;
		}

		private DockGroupType LineInserted(TChartOptions[] ConnectFailure)
		{
			// ByCategory survives only if every series uses options index 0 and ExecuteAsGet is
			// false for it.
			ByCategory = true;
			HasLines = false;
			for (int i = 0; i < Series.Length; i++)
			{
				int j = Series[i].ChartOptionsIndex;
				if (ExecuteAsGet(ConnectFailure, j)) ByCategory = false;
				if (j > 0) ByCategory = false;
				if (SetSpherical(ConnectFailure[j].ChartType) && !GetBlock(i, -1) && Alternating(ConnectFailure[j], i)) HasLines = true;
			}

			if (ByCategory)
			{
				DockGroupType CategoryEntries = new DockGroupType();
				if (Series.Length != 0 && Series[0].DataValues != null)
					for (int i = 0; i < Series[0].DataValues.Length; i++)
					{
						if (!GetBlock(0, i))
						{
							if (Series[0].CategoriesValues == null)
								CategoryEntries.Add(new NancyCookie((i + 1).ToString(CultureInfo.CurrentCulture), i));
							else if (i < Series[0].CategoriesValues.Length)
								CategoryEntries.Add(new NancyCookie(SparkleConfig.GetColumnsTest(Series[0].CategoriesValues[i]), i));
						}
					}

				return CategoryEntries;
			}

			DockGroupType l = new DockGroupType();
			for (int i = 0; i < Series.Length; i++)
			{
				if (!GetBlock(i, -1))
					l.Add(new NancyCookie(VaryByPolicies(Series[i].TitleValue, Series[i].SeriesNumber), i));
			}
			return l;
		}

		private static bool ExecuteAsGet(TChartOptions[] RememberMeText, int ExternalHttpIp)
		{
			// Pie charts, and varied colours with a single options group, keep the legend per
			// category.
			if (RememberMeText[ExternalHttpIp].ChartType == TChartType.Pie) return false;
			if (RememberMeText[ExternalHttpIp].ChangeColorsOnEachSeries && RememberMeText.Length == 1) return false;
			return true;
		}

		/// <summary>
		/// Returns the Text Value of the present object.
		/// If the object is null, returns default series text.
		/// </summary>
		/// <returns>The Title for a Chart entry.</returns>
		internal static string VaryByPolicies(object RetryCount, int StockCount)
		{
			// A null title for series number 0 yields the default series text followed by 1.
			if (RetryCount == null)
				return FlxMessages.GetString(FlxMessage.TxtSeries) + (StockCount + 1).ToString(CultureInfo.CurrentCulture);

			return SparkleConfig.GetColumnsTest(RetryCount);
		}

		private static bool SetSpherical(TChartType Duration)
		{
			return Duration == TChartType.Line || Duration == TChartType.Scatter;
		}

		private bool Alternating(TChartOptions Inventory, int SeriesIndex)
		{
			using (TUIPen P = VisitFieldSig(SeriesIndex, Inventory, false))
			{
				// Only whether a pen exists matters, so it is disposed at once.
				return P != null;
			}
		}

		private void TryExecute()
		{
			// Columns starts at the entry count; NumberBasic lowers it afterwards.
			Columns = Entries.Count;
			TUIFont LF = OpenSCManager();
			ProfilingLevel SpaceLRS = new ProfilingLevel((TRichString)("a"), TFlxReadingOrder.LeftToRight);
			MaxSize = Allocation.CloseBrace(SpaceLRS, LF, null);
			
			
			double SpaceForExtra;
			if (HasLines) 
				SpaceForExtra = MaxSize.Width * Scalar;
			else
				SpaceForExtra = MaxSize.Width * DataSorted;

			for (int i = 0; i < Entries.Count; i++)
			{
				ProfilingLevel LRS = new ProfilingLevel((TRichString)Entries[i].GetOnly, TFlxReadingOrder.Context);
				TUISize Size;
				Size = Allocation.StartWebHost(LRS, LF, null);

				// The stored width includes the key room; with "a" 6 wide and HasLines, text 40
				// wide becomes 40 + 27 = 67.
				Entries[i].QueueNotFound = new TUISize(Size.Width + SpaceForExtra, Size.Height);
			}
		}

		/// <summary>
		/// Rearranges things so that the legend fits in the available space without wasting too much.
		/// </summary>
		private void NumberBasic()
		{
			Columns = Entries.Count;
			double TotalWidth = 0;
			// Legend width 200 gives 192. Widths 60, 60, 60 sum to 180, so all three stay on one
			// row; widths 80, 80, 80 cap Columns at 200 / 80 = 2 and sum past 192.
			double MaxRight = AvailableLegendSpace.Width - 10 + 2 /*2 So that we don't change things because of a difference of one twip.*/;
			for (int i = 0; i < Entries.Count; i++)
			{
				TUISize Size = Entries[i].QueueNotFound;
				if (Size.Width > 0)
				{ 
					if (TotalWidth < MaxRight) TotalWidth += Size.Width;
					int NewSmallCols = (int)(AvailableLegendSpace.Width / (double)Size.Width);
					if (NewSmallCols < 1) NewSmallCols = 1;
					if (NewSmallCols < Columns) Columns = NewSmallCols;
				}
				// Once a single column is forced and the row already overflows, later entries
				// cannot change the result.
				if (Columns <= 1 && TotalWidth > MaxRight) break;
			}
			
			if (TotalWidth <= MaxRight) Columns = Entries.Count;
		}

		internal void HasDocs()
		{
			if (Legend == null) return;
			FindIdProperty();
			// The frame is drawn even for an empty legend; entries only when there are some.
			if (Entries.Count <= 0) return;
			WrapNode(RegisterSingle);
		}

		internal void FindIdProperty()
		{
			// Pen defaults to black and fill to white when the frame sets neither; both are
			// disposed after drawing.
			using (TUIPen P = StartUpTrace.StatusMessage8(Legend.Frame, Colors.Black))
			{
				using (TUIBrush B = HelpOption.MatchLdloc(Allocation, Trigger, AvailableLegendSpace, Legend.Frame, Colors.White))
				{
					Allocation.OpenStreamCore(P, B, AvailableLegendSpace.X, AvailableLegendSpace.Y, AvailableLegendSpace.Width, AvailableLegendSpace.Height);
				}
			}
		}

		/// <summary>
		/// Arranges the legend and makes the matrix with objects.
		/// It is called when the matrix is really distributed and arranged, not just when we are guessing the calculations.
		/// </summary>
		internal void WrapNode(ServiceElement EventDate)
		{
			if (Entries == null) return;
			if (Columns < 1 || Entries.Count <= 0) return;

			TUIFont LF = OpenSCManager();
			TUITextDecoration LTD = RunInference();
			TUIColor TextColor = Colors.Black;
			if (Legend.TextOptions != null && Legend.TextOptions.TextColor != null)
				TextColor = Legend.TextOptions.TextColor.FgColor;

			double w = AvailableLegendSpace.Width / Columns;
			// Rows round up: 7 entries in 3 columns give 6 / 3 + 1 = 3.
			int h = (Entries.Count - 1) / Columns + 1;

			double SpaceForExtra;
			if (HasLines)
				SpaceForExtra = MaxSize.Width * Scalar;
			else
				SpaceForExtra = MaxSize.Width * DataSorted;

			// Nothing is drawn when a cell leaves no room past the key.
			if (w <= SpaceForExtra)
				return;

			double[] vMax = new double[h];
			double[,] hMax = new double[h, Columns];
			TimedLock[,] rt = new TimedLock[h, Columns];
			UnboundType(EventDate, LF, w, SpaceForExtra, vMax, hMax, rt);

			double TotalHeight = 0;
			for (int i = 0; i < vMax.Length; i++) TotalHeight += vMax[i];
			if (TotalHeight <= 0) return;
			// If the rows are too tall, every height is scaled by 0.7 once, and only the rows that
			// then fit are kept. Legend height 50 with three 30-high rows scales them to 21 each;
			// the third would make 63, so h becomes 2.
			if (TotalHeight > AvailableLegendSpace.Height)
			{
				TotalHeight = 0;
				for (int i = 0; i < vMax.Length; i++)
				{
					vMax[i] *= 0.7;
					for (int j = 0; j < Columns; j++)
					{
						hMax[i, j] *= 0.7;
						if (rt[i, j] != null)
						{
							for (int k = 0; k < rt[i, j].Count; k++)
							{
								rt[i, j][k].OriginalName *= 0.7;
							}
						}
					}
					if (TotalHeight + vMax[i] > AvailableLegendSpace.Height)
					{
						h = i;
						break;
					}
					else
						TotalHeight += vMax[i];
				}

				if (TotalHeight <= 0 || h <= 0)
					return;
			}

			// Spare height is shared as equal gaps, with half a gap above the first row.
			double VOffset = (AvailableLegendSpace.Height - TotalHeight) / h;
			double hOffs = MovePosition();
			int Id = -1;
			double VRestored = VOffset / 2;
			for (int i = 0; i < h; i++)
			{
				double hRestored = hOffs;

				for (int j = 0; j < Columns; j++)
				{
					// Id walks the entries row by row, the same order UnboundType filled the cells
					// in.
					Id++;
					TimedLock rtL = rt[i, j];

					// Cells for entries without text, or beyond the last entry, hold no lines and
					// are skipped.
					if (rtL != null && rtL.Count > 0)
					{
						double Right = Entries[Id].QueueNotFound.Width + hOffs;
						// The key is a square one "a" wide, centred on the first line's height.
						ToXmlDocument(AvailableLegendSpace.X + MaxSize.Width / 2 + hRestored, AvailableLegendSpace.Y + VRestored + (rtL[0].OriginalName - MaxSize.Width) / 2, MaxSize.Width, Entries[Id].TheOutputCache);
						TLegendEntryOptions LegItem = null;

						if (ByCategory)
							LegItem = Series[0].LegendOptions[Entries[Id].TheOutputCache];
						else
							LegItem = Series[Entries[Id].TheOutputCache].LegendOptions[-1];

						using (TUIBrush B = Redirect(TextColor, LegItem))
						{
							TUIFont NLF = FillProperty(LF, LegItem);
							TUITextDecoration NLTD = ProcessScript(LTD, LegItem);

							double TotW = 0;
							for (int k = 0; k < rtL.Count; k++)
							{
								TotW += rtL[k].OriginalName;

								// Once the summed line heights pass the row height, that line is
								// drawn between the Allocation calls bounded by the cell
								// rectangle, and the loop stops.
								if (TotW > vMax[i])
								{
									Allocation.PathIsRoot();
									Allocation.DeleteBlobImpl(new TUIRectangle(AvailableLegendSpace.X + hRestored, AvailableLegendSpace.Y + VRestored, 
										Right, vMax[i]));
								}

								double Xt = AvailableLegendSpace.X + SpaceForExtra + hRestored;
								Allocation.DuplicateToken(rtL[k].ExpectedType, NLF, NLTD, B, ref Xt,
									AvailableLegendSpace.Y + VRestored + (vMax[i] - hMax[i, j]) / 2 + TotW, false, rtL[k].CommitTimeout, null);

								if (TotW > vMax[i])
								{
									Allocation.AutoFromLoMdHi();
									break;
								}
							}
						}
						// Advances by the entry width plus the single-row spacing from
						// MovePosition.
						hRestored += Right;
					}

					if (Columns != Entries.Count) //If it all fits in just one row, we don't need it to be proportional. 
						hRestored = w * (j + 1);

				}
				VRestored += vMax[i] + VOffset;
			}
		}

		/// <summary>
		/// If the legend text fits exactly in 1 row, then we will add some 
		/// spaces to make all fit on exactly the available width.
		/// </summary>
		private double MovePosition()
		{
			// Spacing is added only when all entries share one row and there are at least two.
			if (Columns != Entries.Count || Entries.Count <=1) return 0;

			double TotW = 0;
			for (int i = 0; i < Entries.Count; i++)
			{
				TotW += Entries[i].QueueNotFound.Width;
			}

			// Width 300 and three entries 60 wide give (300 - 5 - 180) / 4 = 28.75 between
			// entries; never negative.
			return Math.Max(0, (AvailableLegendSpace.Width - MockConsole - TotW) / (Entries.Count + 1));
		}

		private double TestGetOptions(TimedLock GuidProperty)
		{
			double r = 0;
			for (int i = 0; i < GuidProperty.Count; i++)
			{
				// Returns the largest CommitTimeout, or 0 for an empty list.
				if (GuidProperty[i].CommitTimeout > r) r = GuidProperty[i].CommitTimeout;
			}
			return r;
		}

		private void UnboundType(ServiceElement FullJobName, TUIFont BaseDirectory, double Emails, double LeafChildren, double[] ParentAssembly, double[,] NumberToTake, TimedLock[,] GroupKeyword)
		{
			int col = 0;
			int row = 0;
			for (int i = 0; i < Entries.Count; i++)
			{
				if (Entries[i].GetOnly != null)
				{
					TimedLock LRT = new TimedLock();
					BsonInt64 Extra = new BsonInt64();
					TUISize Size;

					double TotW;
					// A single row of several columns wraps each text at its own measured width;
					// otherwise at the cell width less the key room.
					if (Entries.Count == Columns && Columns > 1)
						TotW = Entries[i].QueueNotFound.Width;
					else
						TotW = Emails - LeafChildren;
					PossibleMatch.ToObjectDef(Allocation, FullJobName, MockScheduler, new ProfilingLevel(new TRichString(Entries[i].GetOnly), TFlxReadingOrder.Context),
						BaseDirectory, TotW, LRT, out Size, false, Extra, null);

					if (ParentAssembly[row] < Size.Height)
						ParentAssembly[row] = Size.Height;

					NumberToTake[row, col] = Size.Height;
					GroupKeyword[row, col] = LRT;
				}

				// Column and row advance for every entry, including those without text, so cell
				// positions match Id in WrapNode.
				col++;
				if (col >= Columns)
				{
					col = 0;
					row++;
				}
			}
		}

		/// <summary>
		/// Returns the font of the legend.
		/// If the font is not set, uses the default font of the chart.
		/// </summary>
		private TUIFont OpenSCManager()
		{
			TUIFont LF;
			
				if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
					LF = RegisterSingle.SafeCombine(Legend.TextOptions.Font.Font, MockScheduler); 
				else
					LF = RegisterSingle.SafeCombine(WholeBirthDate.DefaultFont.Font, MockScheduler); 
			
			return LF;
		}

		private TUITextDecoration RunInference()
		{
			if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
				return ExcelFont.ConvertTextDecoration(Legend.TextOptions.Font.Font);
			else
				return ExcelFont.ConvertTextDecoration(WholeBirthDate.DefaultFont.Font);
		}

		private void ToXmlDocument(double AddressFamily, double AsLocalTime, double ItemsAdded, int UtcInstance)
		{
			// In category mode the first series' options decide the key shape for every entry.
			int seriesUtcInstance = ByCategory? 0: UtcInstance;
			int chartOptionsIndex = Series[seriesUtcInstance].ChartOptionsIndex;
			// Line and scatter series get a line sample; any other type gets a filled box.
			if (SetSpherical(EndFinally[chartOptionsIndex].ChartType))
				WriteModuleTo(AddressFamily, AsLocalTime, ItemsAdded, UtcInstance, EndFinally[chartOptionsIndex]);
			else 
				GetCurFile(AddressFamily, AsLocalTime, ItemsAdded, UtcInstance, EndFinally[chartOptionsIndex]);
		}

		private TUIPen VisitFieldSig(int SourceBarValue, TChartOptions ClientPassword, bool SomeMethod)
		{
			int chartOptionsIndex = SourceBarValue;
			ChartSeriesOptions seriesOptions = null;
			int seriesNumber = SourceBarValue;
			// Category mode draws with the first series and the options of the point at that
			// index, numbered by the index itself.
			if (ByCategory)
			{
				chartOptionsIndex = 0;
				seriesOptions = Series[0].Options[SourceBarValue];
			}
			else
			{
				seriesNumber = Series[chartOptionsIndex].SeriesNumber;
			}

			return StartUpTrace.AdditionalDots(ClientPassword, ClientPassword.SeriesOptions, Series[chartOptionsIndex].Options[-1], seriesOptions, seriesNumber, SomeMethod);
		}

		private TUIBrush FixWhitespace(int Suspended, TChartOptions EllipseOffset, TUIRectangle ShellVersion)
		{
			int chartOptionsIndex = Suspended;
			ChartSeriesOptions seriesOptions = null;
			int seriesNumber = Suspended;
			if (ByCategory)
			{
				chartOptionsIndex = 0;
				seriesOptions = Series[0].Options[Suspended];
			}
			else
			{
				seriesNumber = Series[chartOptionsIndex].SeriesNumber;
			}

			return HelpOption.GetContents(Allocation, Trigger, ShellVersion, EllipseOffset, EllipseOffset.SeriesOptions, Series[chartOptionsIndex].Options[-1], seriesOptions, seriesNumber);
		}

		private static TUIBrush Redirect(TUIColor ConnectTimeout, TLegendEntryOptions TypeAttr)
		{
			// An entry's own text colour wins over the legend colour; a colour with pattern None
			// yields a null brush.
			if (TypeAttr != null && TypeAttr.TextFormat != null && TypeAttr.TextFormat.TextColor != null)
			{
				if (TypeAttr.TextFormat.TextColor.Pattern == TFlxChartPattern.None) return null;
				else return TUISolidBrush.Create(TypeAttr.TextFormat.TextColor.FgColor);
			}

			return TUISolidBrush.Create(ConnectTimeout);
		}

		private TUIFont FillProperty(TUIFont StringA, TLegendEntryOptions OriginalItems)
		{
			// An entry's own font wins over the legend font; the same rule picks the decoration
			// below.
			if (OriginalItems != null && OriginalItems.TextFormat != null && OriginalItems.TextFormat.Font != null)
			{
				TFlxChartFont LF = OriginalItems.TextFormat.Font;
				return RegisterSingle.SafeCombine(LF.Font, MockScheduler);
			}
			else return StringA;
		}

		private TUITextDecoration ProcessScript(TUITextDecoration IsDeferred, TLegendEntryOptions SiteUrl)
		{
			if (SiteUrl != null && SiteUrl.TextFormat != null && SiteUrl.TextFormat.Font != null)
				return ExcelFont.ConvertTextDecoration(SiteUrl.TextFormat.Font.Font);
			return IsDeferred;
		}

		private void WriteModuleTo(double StartTags, double OldPassword, double Strict, int Nonces, TChartOptions ListItemValue)
		{
			using (TUIPen P = VisitFieldSig(Nonces, ListItemValue, false))
			{
				// Horizontal line from half to three and a half key sizes, at mid-height; key size
				// 6 at x 10 runs from 13 to 31.
				Allocation.TestAsGuid(P,
					StartTags + Strict * .5, OldPassword + Strict / 2, StartTags + Strict * 3.5, OldPassword + Strict / 2);

				if (!ByCategory)
				{
					TUIPen LineP = null;
					TUIBrush FillB = null;
					double BarOverlap;
					TChartMarkerType MarkerType;
					// The marker sits at two key sizes along the line when lines are drawn,
					// otherwise at one; its size equals the key size.
					double ScatterOffset = HasLines ? 2 : 1;
					try
					{
						TUISize MarkerSize;
						StartUpTrace.AsClose(Series[Nonces], ListItemValue.SeriesOptions, out LineP, out FillB, out BarOverlap, out MarkerType, out MarkerSize);
						MarkerSize.Width = Strict;
						MarkerSize.Height = Strict;

						HelpOption.AddConsumer(new ElementAccess(Allocation, TUIRectangle.Empty, Available), new TPointF(StartTags + Strict * ScatterOffset, OldPassword + Strict / 2), Strict * 20,
							MarkerType, MarkerSize, LineP, FillB, null, null, MockScheduler);
					}
					finally
					{
						// Pen and brush from AsClose are disposed here even if drawing throws.
						if (LineP != null) LineP.Dispose();
						if (FillB != null) FillB.Dispose();
					}
				}
			}
		}

		private void GetCurFile(double LookupIndex, double SequentialId, double DateOfBirth, int OptionValue, TChartOptions ReturnLabel)
		{
			using (TUIPen P = VisitFieldSig(OptionValue, ReturnLabel, true))
			{
				// Boxes are three keys wide when any series has lines, so they match the line
				// samples; otherwise they are square.
				double Width = HasLines ? DateOfBirth * 3 : DateOfBirth;
				TUIRectangle r = new TUIRectangle(LookupIndex + DateOfBirth * .5, SequentialId, Width, DateOfBirth);
				using (TUIBrush B = FixWhitespace(OptionValue, ReturnLabel, r))
				{
					Allocation.OpenStreamCore(P, B, r.X, r.Y, r.Width, r.Height);
				}
			}
		}

		internal void TestAddNull(ref double LoadedSchemas, ref double LockOwners, ref double InnerSteps, ref double TimeMinutes)
		{
			if (Legend == null) return;
			// A legend that may overlap the chart, or a free-floating one, leaves the bounds
			// unchanged.
			if (Legend.CanOverlapWithChart) return;
			switch (Legend.Placement)
			{
				case TChartLegendPos.Bottom:
					TimeMinutes = AvailableLegendSpace.Top - 5;
					break;

				case TChartLegendPos.Corner:
					// A corner legend lowers the top bound only when it is at most a third of the
					// Available height.
					if (AvailableLegendSpace.Height <= Available.Height / 3) LockOwners = AvailableLegendSpace.Bottom + 5;
					InnerSteps = AvailableLegendSpace.Left - 5;
					break;

				case TChartLegendPos.Top:
					LockOwners = AvailableLegendSpace.Bottom + 5;
					break;

				case TChartLegendPos.Right:
					InnerSteps = AvailableLegendSpace.Left - 5;
					break;
				case TChartLegendPos.Left:
					LoadedSchemas = AvailableLegendSpace.Right + 5;
					break;
			}
		}
	}
}
