/*
 * Computes screen points for chart series and hands them to drawing helpers. Line and area series
 * map each data value to a vertical position inside the plot rectangle and each category to a
 * horizontal slot, and scatter series map both axes linearly. Pie and doughnut series get ring
 * radii, slice offsets and label positions. Empty, #N/A and non-finite values become skipped
 * points or gap flags, depending on the chart's PlotEmptyCells setting, and the flags later split
 * fills and lines into separate runs. For stacked areas the caller keeps the per-category
 * accumulator and the previous series' outline between calls, so the result depends on the order
 * in which series are passed.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using System.Runtime.Serialization;
using System.Resources;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class Wireup : SecureModule
    {
		private void TestMapUInt16(ExcelChart CacheKey, ChartSeries IsFirstPage, MemberIcon TargetObject, TUIRectangle RatingSignals, TAreaLineChartOptions DataUnitType, StubAdapter TextViewState, StubAdapter HttpResponse,  bool ToDoSynonym, int Street, double[] UnderlyingType, ref TPointF[] TypeFullName, ArraySeq_bool OldReference, MoneyFormatter Stacktrace,  bool BeginCount, bool FetchResponse, DefTypeParser IsReadOnly, ref object[] AddinManager)
		{
			// Returning here leaves TypeFullName and the stack accumulator untouched, so the next
			// stacked series builds on the one before.
			if (IsFirstPage == null || IsFirstPage.DataValues == null) return;

			BindingMixins eqshaped = null;
			// When DelegateRemove is set, X positions come from category values through a
			// BindingMixins helper. If there are no categories, or GetDbMetadata fails while
			// Resource2 is set, the flag is cleared on TextViewState itself and evenly spaced
			// slots are used. Clearing it on the shared object also affects later callers.
			if (TextViewState.DelegateRemove)
			{
				// Falls back to the series' own categories; because AddinManager is passed by ref,
				// the caller sees the chosen array.
				if (AddinManager == null) AddinManager = IsFirstPage.CategoriesValues;

				eqshaped = new BindingMixins(GetPointer);
				if (AddinManager == null || !eqshaped.GetDbMetadata(IsFirstPage, TextViewState.StandardValues, AddinManager) && TextViewState.Resource2)
				{
					TextViewState.DelegateRemove = false;
					eqshaped = null;
				}
			}

			double Width = RatingSignals.Width;
			double Height = RatingSignals.Height;

			// Km is 1 when points sit in the middle of category slots and 0 when they sit on slot
			// edges; see GroupContains.
			int Km = GroupContains(TextViewState);
			int VerticalOffset = ToDoSynonym ? 1 : 0;
			int ILdHcount = 0;
			if (ToDoSynonym && DataUnitType.IsStacked() && TypeFullName != null) ILdHcount = Street - 2;

			bool[] CurrentProcess =  null;
			TPointF[] NominalType = new TPointF[Street + VerticalOffset * 2 + ILdHcount];
			// Slots that never receive a point keep -1.
			int[] LoadPalette = new int[NominalType.Length];
			for (int i = 0; i < LoadPalette.Length; i++)
			{
				LoadPalette[i] = -1;
			}

			int n = 0;
			// row and Buffers start at opposite edges and collect the largest and smallest Y,
			// giving the vertical extent of the points for the fill brush.
			double row = RatingSignals.Top;
			double Buffers = RatingSignals.Bottom;
			bool current = false;
			// With Km = 1 the width is split into Street slots and each point is centered in one;
			// with Km = 0 it is split into Street - 1 gaps, so the first and last points touch the
			// edges. For Width 100 and Street 4, Km = 1 gives X at 12.5, 37.5, 62.5 and 87.5,
			// while Km = 0 gives 0, 33.3, 66.7 and 100.
			int action = Street - (1 - Km);
			// Keeps a single-point series with edge placement from dividing by zero.
			if (action < 1) action = 1;
			double UpperBounds = Width / action;

			// Empty-cell handling only applies to unstacked charts; stacked series fall through
			// with a zero value, so every category keeps a point.
			bool Thisunit = !DataUnitType.IsStacked();
			for (int x = 0; x < Street; x++)
			{
				// Without the category helper, points are packed by n, so skipped values shift
				// later points forward in the array; with it, SendPost(x) picks the slot.
				int stringnum = eqshaped == null ? n : eqshaped.SendPost(x);

			    double IsByteArray = 0;
				double byte_array = 0;

				// Indexes past the data, or past the categories when they drive X, are treated
				// like empty cells.
				if (x >= IsFirstPage.DataValues.Length ||
					TextViewState.DelegateRemove && IsFirstPage.CategoriesValues != null && x >= IsFirstPage.CategoriesValues.Length)
				{
					if (Thisunit)
					{
						switch (CacheKey.PlotEmptyCells)
						{
							// Skipping without advancing n joins the neighbouring points directly.
							case TPlotEmptyCells.Interpolated:
								continue;

							// The slot is kept but flagged as a gap, so fills and lines are split
							// there.
							case TPlotEmptyCells.NotPlotted:
								if (CurrentProcess == null) CurrentProcess = new bool[NominalType.Length];
								CurrentProcess[stringnum] = true;
								n++;
								continue;
						}
					}
				}
				else
				{
					// For a line series, #N/A is always skipped as if interpolated, whatever
					// PlotEmptyCells says; area series go on to the empty-cell switch below.
					if (!ToDoSynonym && Thisunit && MediaBubbling1(IsFirstPage.DataValues[x])) continue;

					if (Thisunit)
					{
						if (IsFirstPage.DataValues[x] == null || MediaBubbling1(IsFirstPage.DataValues[x]))
						{
							switch (CacheKey.PlotEmptyCells)
							{
								case TPlotEmptyCells.Interpolated:
									continue;

								case TPlotEmptyCells.NotPlotted:
									if (CurrentProcess == null) CurrentProcess = new bool[NominalType.Length];
									CurrentProcess[stringnum] = true;
									n++;
									continue;
							}
						}
					}

					// Non-numeric values keep IsByteArray and byte_array at zero and are plotted
					// at zero.
					if (IsFirstPage.DataValues[x] is double)
					{
						byte_array = Convert.ToDouble(IsFirstPage.DataValues[x], System.Globalization.CultureInfo.CurrentCulture);
						IsByteArray = HttpResponse.EndBeginClear(byte_array);
						// A NaN or infinite result after EndBeginClear becomes a gap rather than a
						// point off the plot.
						if (double.IsNaN(IsByteArray) || double.IsInfinity(IsByteArray))
						{
							if (CurrentProcess == null) CurrentProcess = new bool[NominalType.Length];
							CurrentProcess[stringnum] = true;
							n++;
							continue;
						}
					}
				}

				// LoginValidator is the running stack total for this category from earlier series.
				// With UriRegex set it holds raw values, and EndBeginClear is applied to their
				// sum; otherwise it holds pixel heights that are subtracted from Y. Example: with
				// Height 200 and axis 0..100, a previous series of 30 stored 60 pixels, so a value
				// of 20 lands at 160 - 60 = 100 pixels from the top.
				double LoginValidator = UnderlyingType == null ? 0 : UnderlyingType[x];
				double SmtpServer;
				if (LoginValidator != 0 && HttpResponse.UriRegex)
				{
					SmtpServer = (HttpResponse.MapBsonArrayTo - HttpResponse.EndBeginClear(byte_array + LoginValidator)) * Height / (HttpResponse.MapBsonArrayTo - HttpResponse.UsageTypes);
					if (double.IsNaN(SmtpServer) || double.IsInfinity(SmtpServer))
					{
						if (CurrentProcess == null) CurrentProcess = new bool[NominalType.Length];
						CurrentProcess[stringnum] = true;
						n++;
						continue;
					}
				}
				else
				{
					SmtpServer = (HttpResponse.MapBsonArrayTo - IsByteArray) * Height / (HttpResponse.MapBsonArrayTo - HttpResponse.UsageTypes) - LoginValidator;
				}

				if (TextViewState.DelegateRemove)
				{
					if (AddinManager == null || x >= AddinManager.Length || !(AddinManager[x] is double)) continue; //leave blanks.

					double Artists = eqshaped.ImportScope((double)AddinManager[x], TextViewState.StandardValues);

					// A positive DefaultHeight lets ButtonClick scale the category value; it also
					// rewrites UpperBounds with the slot width used later for closing points and
					// drop bars. Otherwise all points share the horizontal center.
					if (eqshaped.DefaultHeight > 0)
					{
						NominalType[stringnum].X = ButtonClick(RatingSignals.Left, TextViewState, eqshaped, Width, Km, ref UpperBounds, Artists);
					}
					else
					{
						NominalType[stringnum].X = (RatingSignals.Left + RatingSignals.Right)/2;
					}
				}
				else
				{
					NominalType[stringnum].X = RatingSignals.Left + (x + Km / 2.0) * UpperBounds;
				}
							
				NominalType[stringnum].Y = RatingSignals.Top + SmtpServer;
				LoadPalette[stringnum] = x;
				// Entry x is the point's own label and entry -1 the series default. An existing
				// label is repositioned in place; otherwise a new label is built from the
				// default's settings and stored at x.
				if (OldReference != null)
				{
				    ContainsADest LoginCount = OldReference[x];
					bool ToBytes = LoginCount != null;
					if (!ToBytes) LoginCount = OldReference[-1];

					if (LoginCount != null && !LoginCount.UpperBounds.LabelOptions.Deleted)
					{
						// GenClass is the value's height in pixels without the stack offset, and
						// the value's sign is passed to ShowPolicy as IsByteArray >= 0.
						double GenClass = IsByteArray * Height /(HttpResponse.MapBsonArrayTo - HttpResponse.UsageTypes);
						TUIRectangle DisplayMode = ShowPolicy(HttpResponse.NoToken, ref RatingSignals, new TUIRectangle(0, RatingSignals.Top + SmtpServer, 0, GenClass), IsByteArray >= 0);
                        bool ServiceType;
						ChartLineOptions IndexParam;
						FromObjectRaw(OldReference, LoginCount, out ServiceType, out IndexParam);

						if (ToBytes)
						{
							BeginAbortCopy(LoginCount, NominalType[stringnum], TargetObject.Proxy, TargetObject.TypeRef, RatingSignals, ToDoSynonym, DisplayMode.Height, TextViewState.FromDate, HttpResponse.FromDate);
							LoginCount.GenDelimeters = TextViewState;
							LoginCount.Aborted = HttpResponse;
							LoginCount.OneWayToSource = ServiceType;
							LoginCount.UserAction = IndexParam;
							LoginCount.BulkIndex = NominalType[stringnum];
						}
						else
						{
							ContainsADest LoadIntSerial = new ContainsADest(TUIRectangle.Empty, LoginCount.UpperBounds, 0, ServiceType, IndexParam);
							BeginAbortCopy(LoadIntSerial, NominalType[stringnum], TargetObject.Proxy, TargetObject.TypeRef, RatingSignals, ToDoSynonym, DisplayMode.Height, TextViewState.FromDate, HttpResponse.FromDate);
							OldReference.StoreElements(x, LoadIntSerial);
							LoadIntSerial.GenDelimeters = TextViewState;
							LoadIntSerial.Aborted = HttpResponse;
							LoadIntSerial.BulkIndex = NominalType[stringnum];
						}
					}
				}

				if (NominalType[stringnum].Y < Buffers) Buffers = NominalType[stringnum].Y;
				if (NominalType[stringnum].Y > row) row = NominalType[stringnum].Y;

				n++;
				// Adds this series to the accumulator in the same units it was read in above, so
				// the next stacked series sits on top of this one.
				if (UnderlyingType != null)
				{
					if (HttpResponse.UriRegex) UnderlyingType[x] += byte_array;
					else UnderlyingType[x] += IsByteArray * Height/(HttpResponse.MapBsonArrayTo - HttpResponse.UsageTypes);
				}

				// current records whether any point's options make SendRunnerPage true; TodayAt
				// then draws segment by segment instead of in one call.
				if (SendRunnerPage(DataUnitType.ChangeColorsOnEachSeries, IsFirstPage.Options[x])) current = true;
			}

			// Lines simply drop the unused tail. Areas need the fixed layout with closing points
			// from Street onward, so slots up to Street are filled with copies of the last placed
			// point, or of slot 0 when none was placed.
			if (n < NominalType.Length)
			{
				if (!ToDoSynonym)
				{
					TPointF[] rtl = new TPointF[n];
					Array.Copy(NominalType, 0, rtl, 0, rtl.Length);
					NominalType = rtl;
				}
				else
				{
					for (int i = n; i < Street; i++)
					{
						int previ = n > 0 ? n - 1 : 0;
						NominalType[i] = NominalType[previ];
					}
				}
			}

			// For lines, the call that receives the error bars runs before the series is drawn;
			// for areas it runs after the fill, below.
			if (!ToDoSynonym)
			{
				RespondNull(RatingSignals, TextViewState, HttpResponse, TargetObject, NominalType, CurrentProcess, IsFirstPage.HorizontalErrorBars, IsFirstPage.VerticalErrorBars, LoadPalette);
			}

			SourceRecorder em = BaseSlashUri.WarnTest(DataUnitType, -1, IsFirstPage);
			using (TUIPen SubNarf = OnClear(DataUnitType, DataUnitType.SeriesOptions, em.Undispatched, em.MaxDataSize, em.ListDict, ToDoSynonym, em.ExcludeRules))
			{
				if (ToDoSynonym)
				{
					if (DataUnitType.IsStacked() && TypeFullName != null)
					{
						// Copies the previous outline in reverse into slots Street..2*Street-1:
						// previous point Street-1 goes to slot Street and point 0 to the last
						// slot. The polygon therefore runs along this series and back along the
						// one below.
						for (int i = Street - 1; i >= 0; i--)
						{
							NominalType[Street + Street - 1 - i].X = TypeFullName[i].X;
							NominalType[Street + Street - 1 - i].Y = TypeFullName[i].Y;
							if (TypeFullName[i].Y < Buffers) Buffers = TypeFullName[i].Y;
							if (TypeFullName[i].Y > row) row = TypeFullName[i].Y;
						}
					}
					else
					{
						// Without a lower outline, the polygon is closed by two points at the Y of
						// the PeopleCustom value. They sit half a slot in from the right and left
						// edges when Km is 1, and on the edges when Km is 0.
						double MainQueue = HttpResponse.PeopleCustom;

						NominalType[Street].X = RatingSignals.Right - Km * UpperBounds/2;
						NominalType[Street].Y = RatingSignals.Top + (HttpResponse.MapBsonArrayTo - MainQueue) * Height / (HttpResponse.MapBsonArrayTo - HttpResponse.UsageTypes);

						NominalType[Street + 1].X = RatingSignals.Left + Km * UpperBounds / 2;
						NominalType[Street + 1].Y = NominalType[Street].Y;

						if (NominalType[Street].Y < Buffers) Buffers = NominalType[Street].Y;
						if (NominalType[Street].Y > row) row = NominalType[Street].Y;
					}

					// Published through ref so the next stacked series can close against this
					// outline.
					TypeFullName = NominalType;

					// The brush rectangle shrinks to the vertical extent of the points when they
					// have any height.
					TUIRectangle CloshirtTop = RatingSignals;
					if (Buffers < row) CloshirtTop = new TUIRectangle(RatingSignals.Left, Buffers, RatingSignals.Width, row - Buffers);

					using(TUIBrush d = TwoPartial(TargetObject.SourceMember, GetPointer, CloshirtTop, DataUnitType, DataUnitType.SeriesOptions, em.Undispatched, em.MaxDataSize, em.ListDict,NegativeOne, em.ExcludeRules))
					{
						UpdateRegistry(TargetObject, TextViewState, HttpResponse, SubNarf, d, NominalType, CurrentProcess);
					}
				}
				else
				{
					TodayAt(IsFirstPage, TargetObject, DataUnitType, TextViewState, HttpResponse, ToDoSynonym, SubNarf, NominalType, CurrentProcess, current, eqshaped);
					IsReadOnly.HidePreview(new GenClass(IsFirstPage, NominalType, DataUnitType, TextViewState, HttpResponse));
				}
			}

			if (ToDoSynonym)
			{
				RespondNull(RatingSignals, TextViewState, HttpResponse, TargetObject, NominalType, CurrentProcess, IsFirstPage.HorizontalErrorBars, IsFirstPage.VerticalErrorBars, LoadPalette);
			}

			if (DataUnitType != null && DataUnitType.DropBars != null)
			{
				// Drop bars use the same baseline Y as the area closing points.
				FindNodes(TargetObject, NominalType, DataUnitType.DropBars, TextViewState, HttpResponse, RatingSignals.Top + (HttpResponse.MapBsonArrayTo - HttpResponse.PeopleCustom) * Height / (HttpResponse.MapBsonArrayTo - HttpResponse.UsageTypes));
				
				if (Stacktrace != null)
				{
				    TcpProxyTest(NominalType, Stacktrace, CurrentProcess, DataUnitType.DropBars);
				}
				// Stacktrace keeps the slot width and, for the series flagged by BeginCount or
				// FetchResponse, a copy of the points. Gap flags from both are merged with OR, so
				// a gap in either stays a gap.
				if (Stacktrace != null)
				{
					Stacktrace.UndoGroup = UpperBounds;
					if (BeginCount) Stacktrace.FdFamORAssem = (TPointF[])NominalType.Clone();
					if (FetchResponse) Stacktrace.OrderViewModel = (TPointF[])NominalType.Clone();
					if (CurrentProcess != null && (BeginCount || FetchResponse))
					{
						if (Stacktrace.ItemIdReprompt == null)
						{
							Stacktrace.ItemIdReprompt = (bool[])CurrentProcess.Clone();
						}
						else
						{
							for (int i = 0; i < Math.Min(Stacktrace.ItemIdReprompt.Length, CurrentProcess.Length); i++)
							{
								if (CurrentProcess[i]) Stacktrace.ItemIdReprompt[i] = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes leader line settings from the series default label (entry -1), but only when the
		/// point's label position passes Test2Keys; otherwise both outputs stay false and null.
		/// </summary>
		private static void FromObjectRaw(ArraySeq_bool PageBytes, ContainsADest NominalType, out bool LoadPalette, out ChartLineOptions Object2)
		{
			LoadPalette = false;
			Object2 = null;
			if (!Test2Keys(NominalType.UpperBounds.LabelOptions.Position)) return;

			ContainsADest LengthExceeds = PageBytes[-1];
			if (LengthExceeds != null && LengthExceeds.UpperBounds != null)
			{
				LoadPalette = LengthExceeds.UpperBounds.LeaderLines;
				Object2 = LengthExceeds.UpperBounds.LeaderLineStyle;
			}
		}

		/// <summary>
		/// Maps a category value to X for range-based categories. UrlFilter is one slot in category
		/// units, or zero when Km is 0. realPopup spreads DefaultHeight plus that slot over the
		/// width, and MethodGroup returns the slot width in pixels. Example: width 300,
		/// DefaultHeight 9 and a slot of 1 give 30 pixels per unit, so a value 2 above MetaRead
		/// lands at RenderThreads + 75.
		/// </summary>
		private static double ButtonClick(double RenderThreads, StubAdapter CurrentExtents, BindingMixins OnOverflow, double IsShutdown, int DesiredValue, ref double MethodGroup, double BlargMinus2)
		{
			double UrlFilter = DesiredValue * BindingMixins.SetRangeIL(CurrentExtents.StandardValues);
			double realPopup = IsShutdown / (OnOverflow.DefaultHeight + UrlFilter);
			MethodGroup = realPopup * UrlFilter;

			return RenderThreads + (BlargMinus2 - OnOverflow.MetaRead + UrlFilter/2) * realPopup;
		}

		/// <summary>
		/// Returns 0 only when InvalidToken is set and its ValueAxisBetweenCategories is false; a
		/// missing InvalidToken counts as between categories.
		/// </summary>
		private static int GroupContains(StubAdapter BeginRegex)
		{
			bool BoundType = false;
			if (BeginRegex.InvalidToken != null && !BeginRegex.InvalidToken.ValueAxisBetweenCategories) BoundType = true;

			if (!BoundType) return 1;
			return 0;
		}

		/// <summary>
		/// Fills the area polygon. With no gap flags it is drawn in one call; otherwise each run of
		/// at least two consecutive unflagged points is drawn separately, so a single point between
		/// gaps produces no fill.
		/// </summary>
		private void UpdateRegistry(MemberIcon ContinueToken , StubAdapter CuisinesGerman, StubAdapter WithTheSubject, TUIPen SubNarf, TUIBrush MinCount, TPointF[] ComboBox, bool[] RelativePath)
		{
			if (RelativePath == null)
			{
				ContinueToken.StarRegister1(CuisinesGerman, WithTheSubject, SubNarf, MinCount, ComboBox);
				return;
			}

			int FrameId = 0;
			while (FrameId < ComboBox.Length - 1)
			{
				int end = FrameId + 1;
				// The inner loop moves end to the first flagged index or the array end, so end - 1
				// is the run's last point.
				if (!RelativePath[FrameId] && !RelativePath[end])
				{
					int start = FrameId;
					while (++end < ComboBox.Length && !RelativePath[end]) ;

					if (end > start)
					{
						TPointF[] line = CreateStore(ComboBox, start, end - 1);
						ContinueToken.StarRegister1(CuisinesGerman, WithTheSubject, SubNarf, MinCount, line);
					}

					FrameId = end;
				}
				else FrameId++;
			}
		}

		/// <summary>
		/// Closes the run ReadMode..CreatedOn into its own polygon. A run that reaches the array
		/// end already contains the closing points, so after EvaluateAs the last two X values are
		/// moved to the point two before the end and to the run's first point. Other runs get two
		/// added points at their last and first X, with the Y values of the array's last two
		/// points. Example: run 2..4 copies three points and adds (X of point 4, Y of the
		/// second-to-last point) and (X of point 2, Y of the last point).
		/// </summary>
		private TPointF[] CreateStore(TPointF[] SubJoinQuery, int ReadMode, int CreatedOn)
		{
			TPointF[] ReloadCounter;
			if (CreatedOn == SubJoinQuery.Length - 1)
			{
				ReloadCounter = EvaluateAs(SubJoinQuery, ReadMode, CreatedOn);
				if (CreatedOn - 2 >= 0)
				{
					ReloadCounter[ReloadCounter.Length - 2].X = SubJoinQuery[CreatedOn - 2].X;
					ReloadCounter[ReloadCounter.Length - 1].X = SubJoinQuery[ReadMode].X;
				}

				return ReloadCounter;
			}

			ReloadCounter = new TPointF[CreatedOn - ReadMode + 1 + 2];
			Array.Copy(SubJoinQuery, ReadMode, ReloadCounter, 0, CreatedOn - ReadMode + 1);
			if (ReloadCounter.Length > 2)
			{
				ReloadCounter[ReloadCounter.Length - 2] = new TPointF(ReloadCounter[ReloadCounter.Length - 3].X, SubJoinQuery[SubJoinQuery.Length - 2].Y);
				ReloadCounter[ReloadCounter.Length - 1] = new TPointF(ReloadCounter[0].X, SubJoinQuery[SubJoinQuery.Length - 1].Y);
			}
			return ReloadCounter;
		}

		
		/// <summary>
		/// Draws the series line through GetClrType. Without per-point pens or gaps, the whole
		/// array goes in one call. Otherwise each pair of neighbouring unflagged points is drawn as
		/// its own segment, using a pen built from the segment end point's options when
		/// SendRunnerPage asks for it.
		/// </summary>
		private void TodayAt(ChartSeries RelativeUrl, MemberIcon TestCollection, TChartOptions FoldersPath, StubAdapter JsonSerializer, StubAdapter AskForTitle, bool ZipFileName, TUIPen Counter9, TPointF[] SearchMode, bool[] IsCaptured, bool SourceCodeLine, BindingMixins WhileToken)
		{
            ChartSeriesOptions SourceLeft = UpdateFolders(FoldersPath.SeriesOptions, RelativeUrl.Options, RelativeUrl.SeriesNumber);
		    if (!SourceCodeLine && IsCaptured == null)
			{
                GetClrType(TestCollection, Counter9, SearchMode, IsCaptured,0, SearchMode.Length - 1, SourceLeft, AskForTitle, JsonSerializer);
			}
			else
			{
				int prev = 0;
				while (prev < SearchMode.Length - 1)
				{
					int next = prev + 1;
					if (IsCaptured == null || (!IsCaptured[prev] && !IsCaptured[next]))
					{
						SourceRecorder em = BaseSlashUri.WarnTest(FoldersPath, prev + 1, RelativeUrl);
						TUIPen SubNarf = Counter9;
						if (SendRunnerPage(FoldersPath.ChangeColorsOnEachSeries, RelativeUrl.Options[prev + 1])) SubNarf = OnClear(FoldersPath, FoldersPath.SeriesOptions, em.Undispatched, em.MaxDataSize, em.ListDict, ZipFileName, em.ExcludeRules);

                        try
                        {
                            GetClrType(TestCollection, SubNarf, SearchMode, IsCaptured, prev, next, SourceLeft, AskForTitle, JsonSerializer);
                        }
                        finally
                        {
                            // Only pens created here are disposed; Counter9 belongs to the caller.
                            if (SubNarf != null && !object.ReferenceEquals(SubNarf, Counter9)) SubNarf.Dispose();
                        }
					}

					prev = next;
				}
			}

		}

		/// <summary>
		/// Builds and draws a scatter series. X comes from the category value on the IsTraceEnabled
		/// axis and Y from the data value on the BufferedEvents axis, both mapped linearly from
		/// UsageTypes..MapBsonArrayTo onto the rectangle. Returns without drawing when either axis
		/// has ReloadCounter not above ThrowOnStop.
		/// </summary>
		private void OnResumed(ExcelChart Entities, ChartSeries OpenConnection, MemberIcon TopFrames, TUIRectangle CallbackHash, TScatterChartOptions OPIdentifier, StubAdapter IsTraceEnabled, StubAdapter BufferedEvents, ArraySeq_bool DataWorkQ, DefTypeParser RenewalDate)
		{
			if (OpenConnection == null || OpenConnection.DataValues == null || OpenConnection.CategoriesValues == null) return;
			if (BufferedEvents.ReloadCounter <= BufferedEvents.ThrowOnStop) return;
			if (IsTraceEnabled.ReloadCounter <= IsTraceEnabled.ThrowOnStop) return;

			double Hos = CallbackHash.Width;
			double PeopleCustom = CallbackHash.Height;
			double Top = CallbackHash.Top;
			double Nicknames = CallbackHash.Left;

			SourceRecorder em = BaseSlashUri.WarnTest(OPIdentifier, -1, OpenConnection);
			using(TUIPen SubNarf = OnClear(OPIdentifier, OPIdentifier.SeriesOptions, em.Undispatched, em.MaxDataSize, em.ListDict, false, em.ExcludeRules))
			{
				// DataValues and CategoriesValues are indexed directly up to the count from
				// Written.
				TPointF[] CurrentProcess = new TPointF[Written(OpenConnection, true)];
				int[] LoadPalette = new int[CurrentProcess.Length];
				for (int i = 0; i < LoadPalette.Length; i++)
				{
					LoadPalette[i] = -1;
				}

				bool current = false;
		        int n = 0;
                bool[] IsByteArray =  null;
				for (int x = 0; x < CurrentProcess.Length; x++)
				{
					// #N/A in the data drops the point entirely, without a gap flag.
					if (!MediaBubbling1(OpenConnection.DataValues[x]))
					{
						if (OpenConnection.DataValues[x] == null || OpenConnection.CategoriesValues[x] == null)
						{
							switch (Entities.PlotEmptyCells)
							{
								case TPlotEmptyCells.Interpolated:
									continue;

								case TPlotEmptyCells.NotPlotted:
									if (IsByteArray == null) IsByteArray = new bool[CurrentProcess.Length];
									IsByteArray[n] = true;
									n++;
									continue;
							}
						}
						double byte_array = 0;
						if (OpenConnection.CategoriesValues[x] is double)
						{
							byte_array = Convert.ToDouble(OpenConnection.CategoriesValues[x], System.Globalization.CultureInfo.CurrentCulture);
							byte_array = IsTraceEnabled.EndBeginClear(byte_array);
							if (double.IsNaN(byte_array) || double.IsInfinity(byte_array))
							{
								if (IsByteArray == null) IsByteArray = new bool[CurrentProcess.Length];
								IsByteArray[n] = true;
								n++;
								continue;
							}
						}
						else if (OpenConnection.CategoriesValues[x] is bool && (bool)OpenConnection.CategoriesValues[x]) byte_array = 1;

						double LoginValidator = 0;
						if (OpenConnection.DataValues[x] is double)
						{
							LoginValidator = Convert.ToDouble(OpenConnection.DataValues[x], System.Globalization.CultureInfo.CurrentCulture);
							LoginValidator = BufferedEvents.EndBeginClear(LoginValidator);
							if (double.IsNaN(LoginValidator) || double.IsInfinity(LoginValidator))
							{
								if (IsByteArray == null) IsByteArray = new bool[CurrentProcess.Length];
								IsByteArray[n] = true;
								n++;
								continue;
							}
						}

						// Example: an axis of 0..10 over width 200 from Left 50 puts category 2.5
						// at X = 50 + 2.5 * 20 = 100.
						CurrentProcess[n].X = Nicknames + (byte_array - IsTraceEnabled.UsageTypes) * Hos / (IsTraceEnabled.MapBsonArrayTo - IsTraceEnabled.UsageTypes);
						CurrentProcess[n].Y = Top + (BufferedEvents.MapBsonArrayTo - LoginValidator) * PeopleCustom / (BufferedEvents.MapBsonArrayTo - BufferedEvents.UsageTypes);
						LoadPalette[n] = x;
						if (DataWorkQ != null)
						{
                            ContainsADest CurrentField = DataWorkQ[x];
							bool ToBytes = CurrentField != null;
							if (!ToBytes) CurrentField = DataWorkQ[-1];

							if (CurrentField != null && !CurrentField.UpperBounds.LabelOptions.Deleted)
							{
							    bool ServiceType;
								ChartLineOptions IndexParam;
								FromObjectRaw(DataWorkQ, CurrentField, out ServiceType, out IndexParam);

								if (ToBytes)
								{
									BeginAbortCopy(CurrentField, CurrentProcess[n], TopFrames.Proxy, TopFrames.TypeRef, CallbackHash, false, 0, IsTraceEnabled.FromDate, BufferedEvents.FromDate);
									CurrentField.OneWayToSource = ServiceType;
									CurrentField.UserAction = IndexParam;
									CurrentField.BulkIndex = CurrentProcess[n];
								}
								else
								{
									ContainsADest LoadIntSerial = new ContainsADest(TUIRectangle.Empty, CurrentField.UpperBounds, 0, ServiceType, IndexParam);
									BeginAbortCopy(LoadIntSerial, CurrentProcess[n], TopFrames.Proxy, TopFrames.TypeRef, CallbackHash, false, 0, IsTraceEnabled.FromDate, BufferedEvents.FromDate);
									DataWorkQ.StoreElements(x, LoadIntSerial);
									LoadIntSerial.BulkIndex = CurrentProcess[n];
								}
							}
						}
						n++;

						if (SendRunnerPage(OPIdentifier.ChangeColorsOnEachSeries, OpenConnection.Options[x])) current = true;
					}
				}

				// Skipped points are dropped from the tail; gap flags stay indexed by n, matching
				// the packed array.
				if (n < CurrentProcess.Length)
				{
					TPointF[] rtl = new TPointF[n];
					Array.Copy(CurrentProcess, 0, rtl, 0, rtl.Length);
					CurrentProcess = rtl;
				}

				RespondNull(CallbackHash, IsTraceEnabled, BufferedEvents, TopFrames, CurrentProcess, IsByteArray, OpenConnection.HorizontalErrorBars, OpenConnection.VerticalErrorBars, LoadPalette);

				TodayAt(OpenConnection, TopFrames, OPIdentifier, IsTraceEnabled, BufferedEvents, false, SubNarf, CurrentProcess, IsByteArray, current, new BindingMixins(null));

				RenewalDate.HidePreview(new GenClass(OpenConnection, CurrentProcess, OPIdentifier, IsTraceEnabled, BufferedEvents));
			}
		}

		/// <summary>
		/// True only for the #N/A error value; other formula errors count as ordinary non-numeric
		/// values.
		/// </summary>
		private static bool MediaBubbling1(object PluralName)
		{
			return PluralName is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)PluralName == TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Assembles an outline from one or two point sequences returned by RegexCache.Sentiment.
		/// With SourceContext and DnsSafeHost both zero, the result is the point (Dashes,
		/// SmtpServer) twice, First's first point again, First, its last point again, then (Dashes,
		/// SmtpServer) twice. For four points in First that makes 10 entries.
		/// </summary>
		internal static TPointF[] GenericMethod(double Dashes, double SmtpServer, double Multiply, double AdjustDuration, double SourceContext, double DnsSafeHost, double NewRangeStart, double CastTypeToken)
		{
			TPointF[] First = RegexCache.Sentiment(Dashes, SmtpServer, Multiply, AdjustDuration, 0, NewRangeStart, CastTypeToken);

			if (SourceContext == 0 && DnsSafeHost == 0)
			{
				TPointF[] BreakAfter = new TPointF[First.Length + 6];
				Array.Copy(First, 0, BreakAfter, 3, First.Length);
				BreakAfter[0] = new TPointF(Dashes, SmtpServer);
				BreakAfter[1] = BreakAfter[0];
				BreakAfter[2] = BreakAfter[3];
				int last = BreakAfter.Length - 3;
				BreakAfter[last] = BreakAfter[last - 1];
				BreakAfter[last + 1] = BreakAfter[0];
				BreakAfter[last + 2] = BreakAfter[0];

				return BreakAfter;
			}

			// The second sequence is stored reversed at the end. Entries 0 and 1 hold its first
			// point, entry 2 repeats First's first point, and the two entries after First repeat
			// First's last point and the second sequence's last point. Three points in First and
			// two in the second give 10 entries.
			TPointF[] SerializedData = RegexCache.Sentiment(Dashes, SmtpServer, SourceContext, DnsSafeHost, 0, NewRangeStart, CastTypeToken);

			TPointF[] Object2 = new TPointF[First.Length + SerializedData.Length + 5];
			Array.Copy(First, 0, Object2, 3, First.Length);
			for (int i = 0; i < SerializedData.Length; i++)
			{
				Object2[Object2.Length - 1 - i] = SerializedData[i];
			}

			Object2[0] = SerializedData[0];
			Object2[1] = Object2[0];
			Object2[2] = Object2[3];

			int CallbackHash = 3 + First.Length;
			Object2[CallbackHash] = Object2[CallbackHash - 1];
			Object2[CallbackHash + 1] = Object2[CallbackHash + 2];
			return Object2;
		}
		
		/// <summary>
		/// Absolute numeric value at the index, or 0 for anything non-numeric.
		/// </summary>
		private static double ExpandNodes(ChartSeries DefaultKey, int KeyString)
		{
			double UrlFilter = 0;
			if (DefaultKey.DataValues[KeyString] is double)
			{
				UrlFilter = Convert.ToDouble(DefaultKey.DataValues[KeyString], System.Globalization.CultureInfo.CurrentCulture);
				if (UrlFilter < 0) UrlFilter = -UrlFilter;
			}
			return UrlFilter;
		}

		/// <summary>
		/// Draws one pie or doughnut series. For a doughnut each series gets a ring: the first
		/// starts at DoughnutRadius, and series i ends at DoughnutRadius + (i + 1) / NIndexesWas *
		/// (100 - DoughnutRadius). Projects carries the outer edge to the next call as its inner
		/// edge, so a radius of 50 with two series gives rings 50..75 and 75..100. A plain pie
		/// draws only the first series, from 0 to 100.
		/// </summary>
		void GetEffect(ChartSeries MaxLines, int HasBeenStopped, int NIndexesWas, ExcelChart OpenIdChannel, MemberIcon ExitFlag, SubClass Complex, TUIRectangle IsListening, TPieChartOptions MainRuleSet, ref double Projects,  ArraySeq_bool CorStepper)
		{
			if (MaxLines == null || MaxLines.DataValues == null) return;
			if (MainRuleSet.IsDoughnut)
			{
				double Diameter = MainRuleSet.DoughnutRadius;

				if (HasBeenStopped == 0) Projects = Diameter;
				double Thickness = Diameter + (double)(HasBeenStopped + 1)/NIndexesWas * (100 - Diameter);
				EnumSignatures(MaxLines, OpenIdChannel, ExitFlag, IsListening, MainRuleSet, Projects, Thickness, HasBeenStopped == NIndexesWas - 1, CorStepper);
				Projects = Thickness;
			}
			else
			{
				if (HasBeenStopped > 0) return;
				EnumSignatures(MaxLines, OpenIdChannel, ExitFlag, IsListening, MainRuleSet, 0, 100, true, CorStepper);
			}
		}

		/// <summary>
		/// Shifts a slice's reference point outward by SliceDistance percent of MainQueue along
		/// angle NLogDir in radians. Example: distance 20 and MainQueue 100 move it 20 units; at
		/// angle 0 that adds 20 to X only. Without pie options the point is returned unchanged.
		/// </summary>
		private static void VeryMagic2(double Passwd, double CommandResult, ChartSeriesOptions ProjectItems, double NLogDir, double MainQueue, out double BreakAfter, out double SerializedData)
		{
			BreakAfter = Passwd;
			SerializedData = CommandResult;

			if (ProjectItems == null || ProjectItems.PieOptions == null) return;
			double Offset = ProjectItems.PieOptions.SliceDistance * MainQueue/100;
			BreakAfter = BreakAfter + Offset * Math.Cos(NLogDir);
			SerializedData = SerializedData + Offset * Math.Sin(NLogDir);
		}

		/// <summary>
		/// Places a pie slice's data label. PreparingSource is the slice's middle angle, and
		/// BulkIndex is set to the point at radius IsByteArray along that angle from the center. A
		/// nonzero Artists forces center placement; otherwise the label's own position chooses the
		/// placement helper.
		/// </summary>
		private static void OnDragEnter(ContainsADest IndexSizes, double CurrentProcess, double Buffers, double IsByteArray, double Artists, double LoginValidator, double VerticalOffset, TUIRectangle MaxJsonLength, TUIRectangle Sections, bool SampleSize, TUIRectangle UseProperties)
		{
			double PreparingSource = (LoginValidator + VerticalOffset) / 2;
			IndexSizes.BulkIndex = new TPointF((CurrentProcess + IsByteArray * Math.Cos(PreparingSource)), (Buffers + IsByteArray * Math.Sin(PreparingSource)));

			TDataLabelPosition Scale = Artists != 0? TDataLabelPosition.Center : IndexSizes.UpperBounds.LabelOptions.Position;

			if (Scale == TDataLabelPosition.Any)
			{
				// A manual position stored as Point is read as an angle offset in degrees (X) and
				// a radius change in steps of 1/500 (Y), so Y = 250 multiplies the radius by 1.5.
				// A negative resulting radius leaves the label's other fields unset.
				if (IndexSizes.UpperBounds.PositionZeroBased == null && !IndexSizes.UpperBounds.PositionXls.PointIs0to4000)
				{
				    TPoint IndexTest = IndexSizes.UpperBounds.PositionXls.Point;

					double MultiplyStrings = IsByteArray * (1 + IndexTest.Y/500.0);
					if (MultiplyStrings < 0) return;

					double LeftWin = PreparingSource + IndexTest.X * Math.PI / 180.0;
                    OnDeactivated(IndexSizes, CurrentProcess, Buffers, MultiplyStrings, LeftWin);
					return;
				}

				// Other manual positions start from the default placement, and then FloatToInteger
				// recomputes COMMITTING.
				OnDeactivated(IndexSizes, CurrentProcess, Buffers, IsByteArray, PreparingSource);
				IndexSizes.COMMITTING = CountedTagger.FloatToInteger(MaxJsonLength, Sections, UseProperties, GetRealObject(IndexSizes.COMMITTING.WindowsDash), IndexSizes.UpperBounds, 1, 1, false);
				return;
			}

			switch (Scale)
			{
				case TDataLabelPosition.Center:
                    SkipEOL(IndexSizes, CurrentProcess, Buffers, IsByteArray, Artists, PreparingSource);
					return;

				case TDataLabelPosition.Inside:
					IsLiteralMatch(IndexSizes, CurrentProcess, Buffers, IsByteArray, PreparingSource);
					return;

				// Automatic placement starts inside the slice and also stores the slice geometry
				// and the CreateForTest results in Retargetable.
				case TDataLabelPosition.Automatic:
				case TDataLabelPosition.AutoPie:
					IsLiteralMatch(IndexSizes, CurrentProcess, Buffers, IsByteArray, PreparingSource);
					IndexSizes.Retargetable = new InnerSource(CurrentProcess, Buffers, IsByteArray, LoginValidator, VerticalOffset);
					CreateForTest(CurrentProcess, Buffers, IsByteArray, PreparingSource, out IndexSizes.Retargetable.Bubbles, out IndexSizes.Retargetable.Sorted, out IndexSizes.Retargetable.VboxInputSpin, out IndexSizes.Retargetable.DefaultUser, out IndexSizes.Retargetable.RecoverField);
					return;
			}
			
            // Any other position uses the default placement from OnDeactivated.
            OnDeactivated(IndexSizes, CurrentProcess, Buffers, IsByteArray, PreparingSource);
			return;
			
		}

        /// <summary>
        /// Writes the CreateForTest results for the given center, radius and angle straight into
        /// the label's fields.
        /// </summary>
        private static void OnDeactivated(ContainsADest MaxDisplaySize, double PrefSize, double CurrentHeader, double SelectedText, double Suspended)
		{
			CreateForTest(PrefSize, CurrentHeader, SelectedText, Suspended, out MaxDisplaySize.COMMITTING.WindowsDash, out MaxDisplaySize.Thisadjust, out MaxDisplaySize.InitObject, out MaxDisplaySize.EnumMember, out MaxDisplaySize.IsLoop);
		}
	}
}
