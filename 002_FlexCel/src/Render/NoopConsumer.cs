/*
 * Lays out and draws chart data labels: it builds each label's text from series values,
 * categories, names, cell ranges and percentages, sizes and rotates the text box, moves it off
 * other labels, keeps it inside the plot bounds, then paints the frame, text, optional legend key
 * and a leader line back to the data point. OnInlineString walks every series and hands each
 * point's label to InputWithGuid, which calls FindLoadInNext; GetRandomBit sends a single label
 * straight to FindLoadInNext. FindLoadInNext gets its text from Forward2 and its geometry from
 * AddEventsRange, BothWays and CreateForTest. Drawing goes through the graphics object and the
 * ListItem in SpinButton, which StartReaders can replace between calls. CreateKeyInput sets
 * BadSignature, which bounds the automatic sizes and the moves made to avoid other labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class NoopConsumer : GenDelegate
	{
        /// <summary>
        /// Series data for the chart, indexed by series position; every lookup by series index
        /// checks against this length first.
        /// </summary>
        internal ChartSeries[] Cres1;
        /// <summary>
        /// Point values that, when not null, take the place of each series' own DataValues. The row
        /// is chosen by series index, so there must be a row for every series that PointToPalette
        /// reads.
        /// </summary>
        readonly object[][] ProfilePhoto;
        /// <summary>
        /// Cell-range texts, indexed first by series and then by category; a null array or a
        /// missing entry shows up as "no range text" in StatusMessage1.
        /// </summary>
        readonly TRichString[][] WidthPattern;
        /// <summary>
        /// Passed unchanged as the last argument of every RatioOps.VerifyInternal call, so all
        /// label number formats here are resolved the same way.
        /// </summary>
        readonly bool TheRights;
        /// <summary>
        /// Draws the legend key in front of a label when one is asked for; when null, no key is
        /// drawn and the label is not shifted.
        /// </summary>
        readonly FileFormat DragPos;

        /// <summary>
        /// Helper that gets the geometry calls (TryResolve, GetRandom) and the leader-line drawing
        /// (IsKeyDown); StartReaders can swap it.
        /// </summary>
        [Borrower]
        private ListItem SpinButton;

		/// <summary>
		/// Base length of 5 used in several places: an automatic width is a fifth of the reference
		/// width, text padding is derived from it, and leader-line elbows are this long.
		/// </summary>
		internal const double DefaultHorSize = 5;


        /// <summary>
        /// Sends the shared drawing context to GenDelegate and keeps the series data, override
        /// values, range texts, legend-key drawer and the helper object for use in later calls.
        /// </summary>
        internal NoopConsumer(ParentType IsInCallback, ExcelFile ResultString, IFlxGraphics DoubleValue, ExcelChart ReduceFunction, TUIRectangle Successor, TUIRectangle ContainerPort, TUIRectangle Succeeded, UnknownType CorModule, double Intents, TChartOptions[] StrokeShape, ChartSeries[] HasYield, object[][] ButtonToolTip, 
			ListItem AdjustContent, bool DeltaSinceLast, bool CallbackHash, bool ExecutingJobs, TRichString[][] NewRangeStart, FileFormat ReaderType) : base(IsInCallback, ResultString, DoubleValue, ReduceFunction, Successor, ContainerPort, Succeeded, CorModule, Intents, StrokeShape,DeltaSinceLast, CallbackHash)
		{
            Cres1 = HasYield;
            ProfilePhoto = ButtonToolTip;
            WidthPattern = NewRangeStart;
			SpinButton = AdjustContent;
			TheRights = ExecutingJobs;
			DragPos = ReaderType;
		}


        /// <summary>
        /// Draws an optional stand-alone label first, then the labels of every series. A series
        /// with no label info from HandleMore is skipped.
        /// </summary>
        internal void OnInlineString(TDataLabel Dependencies, CorTokenType IsDeclared, TUIRectangle[][] KeyToken)
        {
            if (Dependencies != null)
            {
                // Stand-alone label drawn with the default title font and no fixed rectangle, so
                // GetRandomBit places it at its own EnclosingRect.
                GetRandomBit(Dependencies, null, DownFilename.DefaultTitleFont, TUIRectangle.Empty, false);
            }
            for (int i = 0; i < Cres1.Length; i++)
            {
                // Per-series label info, looked up by series position and that series' chart
                // options index.
                EndArgSym eppInfo = IsDeclared.HandleMore(i, Cres1[i].ChartOptionsIndex);
                if(eppInfo != null)
                { 
                    // One tracker per series, handed to every label of that series so each label
                    // can see the rectangles placed before it.
                    BundlesHelper cp = new BundlesHelper();
                    // One past the last category index, meaning "no break found". If it stays like
                    // this, the reverse loop below runs zero times.
                    int lastCategory = eppInfo.BlockList + 1;
                    // Index -1 holds the series-level label whose alignment, rotation, format and
                    // frame each point label can inherit.
                    TaggerUtil firstCategory = eppInfo[-1];
                    // Forward pass, in category order, until the first point whose anchor X lies
                    // left of its NewThreadState.STRUCT value. That point and all later ones go to
                    // the reverse pass, so labels are placed inward from both ends.
                    for (int cat = 0; cat <= eppInfo.BlockList; cat++)
                    {
                        TaggerUtil osp = eppInfo[cat];
                        if (osp != null && osp.NewThreadState != null && osp.StreamId.X < osp.NewThreadState.STRUCT)
                        {
                            lastCategory = cat;
                            break;
                        }

                        InputWithGuid(i, osp, firstCategory, cp, cat, true, TestNotEmpty(KeyToken, osp, cat));
                    }
                    // Tells the tracker before the second pass starts, and only when a break was
                    // found.
                    if (lastCategory <= eppInfo.BlockList) cp.CheckModifier();
                    // Reverse pass from the last category down to the break point, inclusive, with
                    // OnFailure false. Example: BlockList 4 and a break at 2 gives the order 0, 1,
                    // then 4, 3, 2.
                    for (int rcat = eppInfo.BlockList; rcat >= lastCategory; rcat--)
                    {
                        TaggerUtil osp = eppInfo[rcat];
                        InputWithGuid(i, osp, firstCategory, cp, rcat, false, TestNotEmpty(KeyToken, osp, rcat));
                    }
                }
            }
        }


        /// <summary>
        /// Looks up the rectangle for a point, first by the label's OnRemove index and then by
        /// category. A null label or any index out of range gives TUIRectangle.Empty rather than an
        /// exception.
        /// </summary>
        private static TUIRectangle TestNotEmpty(TUIRectangle[][] Buttons, TaggerUtil Prototype, int Passwd)
        {

            if (Prototype == null || Prototype.OnRemove < 0 || Prototype.OnRemove >= Buttons.Length)
                return TUIRectangle.Empty;

            if (Passwd < 0 || Passwd >= Buttons[Prototype.OnRemove].Length)
                return TUIRectangle.Empty;
            
            return Buttons[Prototype.OnRemove][Passwd];
        }


        /// <summary>
        /// Draws one point label unless it is missing, deleted, or refers to a series past the end
        /// of Cres1. A negative SeriesIndex means "use the loop's series position".
        /// </summary>
        private void InputWithGuid(int CacheDiscovery, TaggerUtil CreatorMaps, TaggerUtil ItemIdPrompt, BundlesHelper MyString, int FastModInsert, bool OnFailure, TUIRectangle Available)
        {
            if (CreatorMaps != null && !CreatorMaps.Upgrading.LabelOptions.Deleted && CreatorMaps.Upgrading.SeriesIndex < Cres1.Length)
            {
                TFlxChartFont font = DownFilename.DefaultLabelFont;
                int seriesIndex = CreatorMaps.Upgrading.SeriesIndex;
                if (seriesIndex < 0)
                    seriesIndex = CacheDiscovery;

                TDataLabel inheritLabel = ItemIdPrompt == null? null: ItemIdPrompt.Upgrading;
                // The point's own placement data (rectangle, position modes and fractions, percent
                // value and collision hints) goes to FindLoadInNext along with the series-level
                // label to inherit from. The fallback text is empty, so a label with no text draws
                // nothing.
                FindLoadInNext( CreatorMaps.Upgrading, inheritLabel, seriesIndex, Cres1[CacheDiscovery].ChartOptionsIndex, CreatorMaps.TestMethod, FastModInsert, CreatorMaps.AllModifiers, CreatorMaps.AllKeys, CreatorMaps.Literal, CreatorMaps.LocalMachine, CreatorMaps.CharsRest,
                    CreatorMaps, CreatorMaps.FakeDnsJson, CreatorMaps.Executing, font, MyString, OnFailure, "", false, Available);
            }
        }


        /// <summary>
        /// Builds a label's text. CurrentLayer is the series, SubSomething the chart options index,
        /// AssertMessage the category and DefaultStatus the percentage value. The value's color is
        /// returned through CookieName. A null result means the label must not be drawn.
        /// </summary>
        internal TRichString Forward2(TDataLabel Values, TDataLabel SerializeJson, int CurrentLayer, int SubSomething, int AssertMessage, double DefaultStatus, out TUIColor CookieName)
		{
			CookieName = TUIColor.Empty;
			// Bar is the fallback chart type when the options index has no entry. SetUpProvider
			// formats #N/A values only for Bar.
			TChartType chartType = TChartType.Bar;
			if (AuthInfo != null && SubSomething < AuthInfo.Length)
			{
				chartType = AuthInfo[SubSomething].ChartType;
			}

			switch (Values.LabelOptions.DataType)
			{
				// Manual labels use their fixed list of values and rich texts, formatted with the
				// label's own number format.
				case TLabelDataValue.Manual:
					object[] vals = Values.LabelValues;
					return HistCount(vals, Values.NumberFormat, chartType, CurrentLayer, Values, AssertMessage, SerializeJson, DefaultStatus, out CookieName);

				case TLabelDataValue.SeriesInfo:

					// A label linked to the chart title shows only the series TitleValue,
					// formatted with an empty format, and skips the whole piece-by-piece build
					// below.
					if (Values.LinkedTo == TLinkOption.ChartTitle)
					{
						object title = null;
						if (CurrentLayer >= 0 && CurrentLayer < Cres1.Length) title = Cres1[CurrentLayer].TitleValue;
						if (title == null) return null;
						string fmt = String.Empty;

						return GetLineRange(title, fmt, chartType);
					}

					// Pieces are joined by "; " unless the label gives its own separator. Example:
					// series name "Sales" and value 10 give "Sales; 10".
					TRichString sep = new TRichString("; ");
					if (Values.LabelOptions.Separator != null) sep = new TRichString(Values.LabelOptions.Separator);
					TRichString result = null;

					// Each piece below follows the same pattern: the first piece creates the empty
					// result, later pieces add the separator first. A piece that fails to format
					// returns null, which hides the whole label, except the range text, which is
					// just left out.
					if (Values.LabelOptions.ShowDataLabelsRange)
					{
						if (result == null) result = new TRichString();
						else result += sep;

						TRichString cr;
						if (StatusMessage1(CurrentLayer, AssertMessage, out cr) && cr != null)
							result += cr;

					}

					if (Values.LabelOptions.ShowSeriesName)
					{
						if (result == null) result = new TRichString();
						else result += sep;

						TRichString sn;
						if (!UpdateSearch(CurrentLayer, chartType, out sn)) return null;

						if (sn != null)
							result += sn;

					}

					if (Values.LabelOptions.ShowCategories)
					{
						if (result == null) result = new TRichString();
						else result += sep;

						TRichString cat;
						if (!RenderView(Values, CurrentLayer, AssertMessage, chartType, out cat)) return null;

						if (cat != null)
							result += cat;
					}

					bool showValue = Values.LabelOptions.ShowValues;
					// With percentages on and a percentage of 0, the value is still resolved even
					// though it is not shown. A missing value then hides the whole label, and the
					// value's color is still set.
					if (showValue || (Values.LabelOptions.ShowPercents && DefaultStatus == 0))
					{
						if (showValue)
						{
							if (result == null) result = new TRichString();
							else result += sep;
						}

						TRichString val;
						if (!PointToPalette(Values, SerializeJson, CurrentLayer, AssertMessage, chartType, showValue, out val, out CookieName)) return null;

						if (showValue && val != null)
							result += val;
					}

					// Percent comes last. When categories are shown without values, it goes on a
					// new line instead of after the separator.
					if (Values.LabelOptions.ShowPercents)
					{
						if (result == null) result = new TRichString();
						else if (Values.LabelOptions.ShowCategories && !Values.LabelOptions.ShowValues) result += new TRichString("\n");
						else result += sep;

						TRichString perc;
						if (!ReplaceImpl(Values, DefaultStatus, chartType, out perc)) return null;

						if (perc != null)
							result += perc;
					}

					return result;

				default:
					return null;
			}
		}

        /// <summary>
        /// Formats the percentage with the label's number format, or "0%" when that resolves to
        /// null or empty. Returns false when formatting gives null.
        /// </summary>
        private bool ReplaceImpl(TDataLabel TargetFolder, double ContentMd5, TChartType OtherGuid, out TRichString NumberOfErrors)
        {
            NumberOfErrors = null;
            string fmt = RatioOps.VerifyInternal(TargetFolder.NumberFormat, null, null, TheRights);
            if (fmt == null || fmt.Length == 0) fmt = "0%";
            NumberOfErrors = GetLineRange(ContentMd5, fmt, OtherGuid);
            if (NumberOfErrors == null) return false;
            return true;
        }


        /// <summary>
        /// Formats one point value for a series and category. It returns true with no text when the
        /// series or category index is out of range, and false only when a value exists but
        /// formatting gives null.
        /// </summary>
        private bool PointToPalette(TDataLabel DownloadedPath, TDataLabel Restarted, int IsExpando, int CacheDirectory, TChartType RawOptions, bool RequiredInput, out TRichString AdoUtil, out TUIColor Deletetrigger)
        {
            Deletetrigger = TUIColor.Empty;
            AdoUtil = null;
            if (IsExpando >= 0 && IsExpando < Cres1.Length)
            {
                var values = ProfilePhoto != null ? ProfilePhoto[IsExpando] : Cres1[IsExpando].DataValues;
                if (values != null && CacheDirectory >= 0 && CacheDirectory < values.Length)
                {
                    string valuesFormat = null;
                    string[] vf = Cres1[IsExpando].DataFormats;
                    if (vf != null && CacheDirectory >= 0 && CacheDirectory < vf.Length) valuesFormat = vf[CacheDirectory];
                    // Format order: the label's own NumberFormat, then the inherited label's
                    // NumberFormat, and VerifyInternal then combines that with the point's own
                    // cell format.
                    string fmt2 = Restarted == null ? "" : Restarted.NumberFormat;

                    string xfmt = string.IsNullOrEmpty(DownloadedPath.NumberFormat) ? fmt2 : DownloadedPath.NumberFormat;
                    string fmt = null;
                    // When percentages are on, no value format is set and fmt stays null.
                    if (!DownloadedPath.LabelOptions.ShowPercents)
                    {
                        fmt = RatioOps.VerifyInternal(xfmt, valuesFormat, null, TheRights);
                    }

                    AdoUtil = SetUpProvider(values[CacheDirectory], fmt, RawOptions, out Deletetrigger);
                    if (AdoUtil == null) return false;

                    // A value that is not to be shown becomes empty text, but the color set just
                    // above is kept, so Forward2 and HistCount can still use it.
                    if (!RequiredInput) AdoUtil = (TRichString)"";

                }
            }
            return true;
        }

        /// <summary>
        /// Formats one category label for a series. It uses the series' category table when there
        /// is one; otherwise it builds a text from the category index alone. Returns false only
        /// when that text exists but formatting gives null.
        /// </summary>
        private bool RenderView(TDataLabel Secondaries, int AcceptUrl, int IsAbsoluteUri, TChartType Person, out TRichString EmailPrompt)
        {
            EmailPrompt = null;
            if (AcceptUrl >= 0 && AcceptUrl < Cres1.Length)
            {
                var catValues = Cres1[AcceptUrl].CategoriesValuesArray;
                object val = null;
                if (catValues != null)
                {
                    // A category index past the table's rows leaves val null, so nothing is added
                    // and the method still returns true.
                    if (IsAbsoluteUri >= 0 && IsAbsoluteUri < catValues.GetLength(0))
                        val = RouteInputsAre(catValues, Cres1[AcceptUrl].CategoriesFormatsArray, IsAbsoluteUri);
                }
                else
                {
                    string v; TUIColor color = TUIColor.Empty;
                    Development.ExtensionTest4(null, IsAbsoluteUri, -1, " ", 1, out color, out v); val = v;
                }

                if (val != null)
                {
                    string valFormat = null;
                    string[] vf = Cres1[AcceptUrl].CategoriesFormats;
                    if (vf != null && IsAbsoluteUri >= 0 && IsAbsoluteUri < vf.Length) valFormat = vf[IsAbsoluteUri];
                    string fmt = null;
                    if (!Secondaries.LabelOptions.ShowPercents)
                    {
                        fmt = RatioOps.VerifyInternal(Secondaries.NumberFormat, valFormat, null, TheRights);
                    }
                    EmailPrompt = GetLineRange(val, fmt, Person);
                    if (EmailPrompt == null) return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Joins the formatted cells of one category row (for example several category levels),
        /// each formatted with its own cell format when the format table covers it, else with an
        /// empty format. A space goes in only after text already written, so a leading empty cell
        /// adds no leading space.
        /// </summary>
        private string RouteInputsAre(object[,] LuisActionType, string[,] OfficeLocation, int Localization)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < LuisActionType.GetLength(1); i++)
            {
                if (sb.Length > 0) sb.Append(' ');

                TUIColor fontColor = TUIColor.Empty;
                string infmt = "";
                if (OfficeLocation != null && Localization < OfficeLocation.GetLength(0) && i < OfficeLocation.GetLength(1)) infmt = OfficeLocation[Localization, i];
                sb.Append(JsonException.IdentityTest1(TFlxNumberFormat.AliasedType(LuisActionType[Localization, i], infmt, ref fontColor, HandlerType, false, "")));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the series-name value from TitleValue using the series' SeriesNumber and formats it
        /// with an empty format. A series index out of range or a null name gives true with no
        /// text.
        /// </summary>
        private bool UpdateSearch(int BookPrice, TChartType IsBsonArray, out TRichString IsAmbiguous)
        {
            IsAmbiguous = null;
            object sn = null;
            if (BookPrice >= 0 && BookPrice < Cres1.Length) sn = Cres1[BookPrice].TitleValue.TypeResult(Cres1[BookPrice].SeriesNumber);
            if (sn != null)
            {
                string fmt = RatioOps.VerifyInternal(string.Empty, null, null, TheRights);
                IsAmbiguous = GetLineRange(sn, fmt, IsBsonArray);
                if (IsAmbiguous == null) return false;
            }
            return true;
        }


        /// <summary>
        /// Reads the cell-range text for a series and category. It returns false, rather than
        /// throwing, when there is no table, an index is out of range or the entry is null or
        /// empty.
        /// </summary>
        private bool StatusMessage1(int ParsedValue, int IncludeGym, out TRichString SupportedTypes)
        {
            if (WidthPattern == null)
            {
                SupportedTypes = null; return false;
            }

            if (ParsedValue < 0 || ParsedValue >= WidthPattern.Length || WidthPattern[ParsedValue] == null || IncludeGym < 0 || IncludeGym >= WidthPattern[ParsedValue].Length)
            {
                SupportedTypes = null; return false;
            }

            SupportedTypes = WidthPattern[ParsedValue][IncludeGym];
            return SupportedTypes != null && !SupportedTypes.IsEmpty;
        }

        
        /// <summary>
        /// Builds the text of a manual label from a mixed list of values. Non-empty pieces are
        /// joined with single spaces. A null or empty list gives null, which hides the label.
        /// </summary>
        private TRichString HistCount(object[] OrderDetails, string ThrowToken, TChartType IsVerbatim, int EndExpression, TDataLabel MinLevel, int IsEditable, TDataLabel Exponent, double ReadTimeout, out TUIColor AsDateTime)
        {
            TUIColor Local_MyFontColor = TUIColor.Empty;

            AsDateTime = TUIColor.Empty;
            // Start positions of pasted drawing texts that set no fill of their own; these are
            // recolored with the value color after the loop.
            HashSet<int> chars2Color = new HashSet<int>();
            if (OrderDetails == null || OrderDetails.Length == 0) return null;
            TRichString result = (TRichString)"";

            for (int i = 0; i < OrderDetails.Length; i++)
            {
                // Plain rich texts go in as they are.
                TRichString rs = OrderDetails[i] as TRichString;
                if (rs != null)
                {
                    if (!rs.IsEmpty)
                    {
                        if (result.Length > 0)
                            result += (TRichString)" ";

                        result += rs;
                    }
                    continue;
                }

                TDrawingRichString drs = OrderDetails[i] as TDrawingRichString;
                if (drs != null)
                {
                    if (!drs.IsEmpty)
                    {
                        if (result.Length > 0)
                            result += (TRichString)" ";

                        TShapeFont shapeFont = null;
                        // The drawing text is converted with the label's own font, or the default
                        // label font when the label has none.
                        TFlxFont font = MinLevel.TextOptions.Font == null ? DownFilename.DefaultLabelFont.Font : MinLevel.TextOptions.Font.Font;
                        // Records the start position only when the first paragraph and its first
                        // run both leave the fill unset.
                        if (drs.ParagraphCount > 0 && drs.Paragraph(0).Properties.DefaultTextRunProperties.Fill == null && (drs.Paragraph(0).TextRunCount == 0 || drs.Paragraph(0).TextRun(0).TextProperties.Fill == null)) chars2Color.Add(result.Length);
                        // The delegate fills in field names inside the drawing text with the same
                        // helpers Forward2 uses. Unknown names and fields that fail to resolve
                        // become empty text.
                        result += drs.ToRichString(HandlerType, shapeFont, font, delegate(string RefNum)
                        {
                            switch (RefNum)
                            {
                                case "CELLRANGE": 
                                    TRichString cr; 
                                    if(StatusMessage1(EndExpression, IsEditable, out cr)) return cr;
                                    break;

                                case "SERIESNAME": 
                                    TRichString sn; 
                                    if(UpdateSearch(EndExpression, IsVerbatim, out sn))  return sn;
                                    break;

                                case "CATEGORYNAME": 
                                case "XVALUE": 
                                    TRichString cat; 
                                    if(RenderView(MinLevel, EndExpression, IsEditable, IsVerbatim, out cat)) return cat;
                                    break;
                                case "VALUE": 
                                case "YVALUE": 
                                    TRichString val; 
                                    bool showValue = MinLevel.LabelOptions.ShowValues;
                                    // Only the VALUE/YVALUE field sets Local_MyFontColor, which is
                                    // captured here. If it appears more than once, the last one
                                    // evaluated sets the color.
                                    if(PointToPalette(MinLevel, Exponent, EndExpression, IsEditable, IsVerbatim, showValue, out val, out Local_MyFontColor)) return val;
                                    break;
                                case "PERCENTAGE": 
                                    TRichString perc; 
                                    if(ReplaceImpl(MinLevel, ReadTimeout, IsVerbatim, out perc)) return perc;
                                    break;
                            }
                            return (TRichString)"";
                        }, true);
                    }
                }
                else if (OrderDetails[i] != null)
                {
                    // Any other non-null value is formatted with the label's number format, and is
                    // left out when it comes back null or empty.
                    TRichString tr = GetLineRange(OrderDetails[i], ThrowToken, IsVerbatim);
                    if (tr != null && !tr.IsEmpty)
                    {
                        if (result.Length > 0)
                            result += (TRichString)" ";

                        result += tr;
                    }
                }
            }

            // Recolors only the runs that begin exactly at a recorded start position, by adding a
            // copy of the run's font with the value color.
            if (!Local_MyFontColor.IsEmpty)
            {
                for (int i = 0; i < result.RTFRunCount; i++)
                {
                    if (chars2Color.Contains(result.RTFRun(i).FirstChar))
                    {
                        TFlxFont font = HandlerType.GetFont(result.RTFRun(i).FontIndex);
                        font.Color = (TExcelColor)Local_MyFontColor;
                        result.SetRTFRun(HandlerType, i, new TRTFRun(result.RTFRun(i).FirstChar, HandlerType.AddFont(font)));
                    }
                }
            }
            AsDateTime = Local_MyFontColor;
            return result;
        }


        /// <summary>
        /// Formats a value and discards the color that formatting would return.
        /// </summary>
        private TRichString GetLineRange(object Variance, string IsDead, TChartType RequestGender)
        {
            TUIColor IsRawTest;
            return SetUpProvider(Variance, IsDead, RequestGender, out IsRawTest);
        }


        /// <summary>
        /// Formats one value for a label and returns null when the label must not be shown. A null
        /// value is hidden under NotPlotted and shown as a formatted 0 under Zero; any other
        /// setting goes on to the general path with the null value.
        /// </summary>
        private TRichString SetUpProvider(object IsLaunchingNew, string PictureUrl, TChartType CounterType, out TUIColor IsInternalCall)
        {
            IsInternalCall = TUIColor.Empty;
            TFlxFormulaErrorValue errCode;
            bool isBar = CounterType == TChartType.Bar;
            if (IsLaunchingNew == null)
			{
				switch (DownFilename.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted: return null;
					case TPlotEmptyCells.Zero: return TFlxNumberFormat.NewLines1(0, PictureUrl, ref IsInternalCall, HandlerType, default(Disable), false, false);
					default: break;
				}
			}
            // Error values: #N/A is hidden except on bar charts, where it goes to the general
            // formatting below. Every other error shows as a formatted 0.
            if(IsLaunchingNew.IsValType<TFlxFormulaErrorValue>(out errCode))
            {
				if(errCode == TFlxFormulaErrorValue.ErrNA)
				{
                    if (!isBar) return null;
				}
				else
				{
					return TFlxNumberFormat.NewLines1(0, PictureUrl, ref IsInternalCall, HandlerType, default(Disable), false, false);
				}
            }
            return IsLaunchingNew.TotalCycle(PictureUrl, ref IsInternalCall, HandlerType);
        }


		/// <summary>
		/// Default automatic label width, a fifth of the given rectangle. Example: width 100 gives
		/// 20.
		/// </summary>
		internal static double AddDirectory(TUIRectangle AsDouble)
		{
			return AsDouble.Width / DefaultHorSize;
		}


		/// <summary>
		/// Works out where a label's rectangle goes. An explicit relative position, when present,
		/// is computed from the anchor point, with automatic width and height taken from the first
		/// rectangle. Otherwise the stored position is read and a default size is used: a fifth of
		/// the second rectangle's width by its full height.
		/// </summary>
		internal static RedirectType GetCairoColor(TUIRectangle BirthdayDT, TUIRectangle TimeFormatDay, TUIRectangle ArrivalTime, TPointF TheInt1, TDataLabel IsEverAssigned, double RequestTraces, double Flags64, bool PersistCommit)
		{
			if (IsEverAssigned.PositionZeroBased.HasValue)
			{
				TChartRelativeRectangle cr = IsEverAssigned.PositionZeroBased.Value;
				TPointF loc = new TPointF(TheInt1.X, TheInt1.Y);
				TUIRectangle rect = cr.CalcRect(loc, BirthdayDT, RequestTraces, Flags64);
				double w = cr.WidthMode == TChartMode.Automatic ? AddDirectory(BirthdayDT) : rect.Width;
				double h = cr.HeightMode == TChartMode.Automatic ? BirthdayDT.Height : rect.Height;
				// The two flags record whether the X and Y modes are Edge.
				return new RedirectType(new TUIRectangle(rect.X, rect.Y, w, h), cr.XMode == TChartLayoutMode.Edge, cr.YMode == TChartLayoutMode.Edge);
			}
			else
			{
				TPointF loc = ReadBinary(IsEverAssigned.PositionXls, BirthdayDT, TimeFormatDay, ArrivalTime, TheInt1, RequestTraces, Flags64, PersistCommit);
				return new RedirectType(new TUIRectangle(loc.X, loc.Y, AddDirectory(TimeFormatDay), TimeFormatDay.Height));
			}
		}


		/// <summary>
		/// Turns a stored label position into a point. In 0-to-4000 mode it is a fraction of
		/// InputCount: width 400 and X 2000 give Left+200. Otherwise it is an offset from
		/// MoveTimeSpan in thousandths of RatingCount's size, clamped into SpaDuration.
		/// </summary>
		private static TPointF ReadBinary(TXlsChartLabelPosition IsRoot, TUIRectangle SpaDuration, TUIRectangle InputCount, TUIRectangle RatingCount, TPointF MoveTimeSpan, double IsSingleLine, double Headers, bool HandlePadding)
		{
			if (IsRoot.PointIs0to4000)
			{
				return new TPointF(InputCount.Left + InputCount.Width * IsRoot.Point.X/ 4000.0, InputCount.Top + InputCount.Height * IsRoot.Point.Y / 4000.0);
			}
			// When HandlePadding is true, both multipliers are negated and the stored X and Y are
			// swapped. Example without it: anchor X 100, multiplier 1, width 200, ratio 50 gives
			// 110.
			double xmul = HandlePadding ? - IsSingleLine : IsSingleLine;
			double ymul = HandlePadding ? - Headers : Headers;
			double xratio = HandlePadding ? IsRoot.Point.Y : IsRoot.Point.X;
			double yratio = HandlePadding ? IsRoot.Point.X : IsRoot.Point.Y;

			double x = MoveTimeSpan.X + xmul * RatingCount.Width * xratio / 1000.0;
			if (x < SpaDuration.X) x = SpaDuration.X;
			if (x > SpaDuration.Right) x = SpaDuration.Right;

			double y = MoveTimeSpan.Y + ymul * RatingCount.Height * yratio / 1000.0;
			if (y < SpaDuration.Y) y = SpaDuration.Y;
			if (y > SpaDuration.Bottom) y = SpaDuration.Bottom;

			return new TPointF(x, y);
		}


        /// <summary>
        /// Draws one stand-alone label. It returns quietly when the label is missing, deleted or
        /// has no text options. With IsRootClass the given rectangle is used; otherwise the label's
        /// last EnclosingRect is used.
        /// </summary>
        internal void GetRandomBit(TDataLabel SharedSet, string HasInterfaces, TFlxChartFont Factories, TUIRectangle ABoolean, bool IsRootClass)
        {
            if (SharedSet == null) return;
            if (SharedSet.LabelOptions == null || SharedSet.LabelOptions.Deleted) return;
            if (SharedSet.TextOptions == null) return;

            TUIRectangle reportRect;
            if (IsRootClass)
                reportRect = ABoolean;
            else
                reportRect = SharedSet.EnclosingRect;

            BundlesHelper cp = new BundlesHelper();
            // Uses automatic modes, series options index 0, category 0, percentage 0 and no
            // collision or leader-line data, and HasInterfaces is passed as the fallback text.
            FindLoadInNext(SharedSet, null, SharedSet.SeriesIndex, 0, new RedirectType(reportRect), 0, 0, LeafOneMethod.TimeRemaining, MongoQueryable.OriginalDest, 0, 0, null,
                null, null, Factories, cp, true, HasInterfaces, IsRootClass, TUIRectangle.Empty);
        }


        /// <summary>
        /// Lays out, places and draws one label. Steps in order: size defaults, alignment and font,
        /// text, rotated text box, move to a fallback spot if needed, shift to avoid other labels,
        /// keep inside bounds, legend key, frame, text, leader line. With IsInstance true the
        /// position is worked out and stored but the text is neither clipped nor drawn.
        /// AuthInfo[LastName] is read without a bounds check when the key is shown or the text is
        /// drawn.
        /// </summary>
        internal void FindLoadInNext(TDataLabel OriginalObject, TDataLabel TypeSpec, int Gearboxratios, int LastName, RedirectType Timezone, int RChevronToken, double SmtpUserName,
            LeafOneMethod NewItems, MongoQueryable SimpleProperty, double JsonResponses, double DefaultAnswer, TaggerUtil FieldsToSend, RpcTypes FileSummaries, RpcTypes FileID,
            TFlxChartFont DesiredHeight, BundlesHelper LastChangeDate, bool CodeSize, string WarningsCount, bool IsInstance, TUIRectangle SomeOtherParam)
		{
            if (OriginalObject == null) return;
			int rotation = 0;

			// Non-automatic modes reset the width to a fifth of BadSignature's width and the
			// height to its full height.
			if (NewItems != LeafOneMethod.Automatic) Timezone.Deserializer.Width = AddDirectory(BadSignature);
			if (SimpleProperty != MongoQueryable.Automatic) Timezone.Deserializer.Height = BadSignature.Height;

			THFlxAlignment hAlign = THFlxAlignment.center;
			TVFlxAlignment vAlign = TVFlxAlignment.center;
			// Inherited settings are applied first; the label's own TextOptions then replace
			// alignment, and replace rotation only when a value is set.
			if (TypeSpec != null && TypeSpec.TextOptions != null)
			{
				hAlign = TypeSpec.TextOptions.HAlign;
				vAlign = TypeSpec.TextOptions.VAlign;
				if (TypeSpec.TextOptions.Rotation.HasValue) rotation = TypeSpec.TextOptions.Rotation.Value;
			}

			if (OriginalObject.TextOptions != null)
			{
				hAlign = OriginalObject.TextOptions.HAlign;
				vAlign = OriginalObject.TextOptions.VAlign;
				if (OriginalObject.TextOptions.Rotation.HasValue) rotation = OriginalObject.TextOptions.Rotation.Value;
			}

			TUIFont textFont;
			TUITextDecoration txtDecoration;
			if (OriginalObject.TextOptions != null && OriginalObject.TextOptions.Font != null)
			{
				// Font size is the chart font's Scale times Hashcode; without its own font the
				// label uses DesiredHeight, then the default label font.
				textFont = CurrentTarget.LoadPublicKey(OriginalObject.TextOptions.Font.Font, OriginalObject.TextOptions.Font.Scale * Hashcode);
				txtDecoration = ExcelFont.ConvertTextDecoration(OriginalObject.TextOptions.Font.Font);
			}
			else
			{
                TFlxChartFont fontToUse = DownFilename.DefaultLabelFont;
                if (DesiredHeight != null) fontToUse = DesiredHeight;
				textFont = CurrentTarget.LoadPublicKey(fontToUse.Font, fontToUse.Scale * Hashcode);
				txtDecoration = ExcelFont.ConvertTextDecoration(fontToUse.Font);
			}

            TUIColor fontColor;
			TRichString res = Forward2(OriginalObject, TypeSpec, Gearboxratios, LastName, RChevronToken, SmtpUserName, out fontColor);

            // With no text, the fallback text is used; when that is empty too, nothing is drawn or
            // recorded.
            if (res == null || string.IsNullOrEmpty(res.Value)) 
            {
                 if (string.IsNullOrEmpty(WarningsCount)) return;
                 res = (TRichString)WarningsCount;
            }
            TTextAndUnicodeInfo text = new TTextAndUnicodeInfo(res, TFlxReadingOrder.Context);

            if (text.Text == null) return;



			double sa;
			bool textRotatesClockwise;
			// sa is the label rotation in degrees used for drawing. The sin/cos pairs for sa and
			// -sa feed the bounding box of the rotated text. textAngleRadians is fixed at 0, so
			// textSin is 0 and textCos is 1.
			sa = JTokenType.HeaderKeyPress(rotation, out textRotatesClockwise, false);
			double sint1 = Math.Sin(sa  * Math.PI / 180);
			double cost1 = Math.Cos(sa  * Math.PI / 180);
			double sint2 = Math.Sin(-sa * Math.PI / 180);
			double cost2 = Math.Cos(-sa * Math.PI / 180);

			double textAngleRadians = 0;
			double textSin = Math.Sin(textAngleRadians * Math.PI / 180);
			double textCos = Math.Cos(textAngleRadians * Math.PI / 180);

			double[] xPolys;
			double[] yPolys;
			TUIRectangle rect;
            TUIRectangle saveRect;
			double ox;
			double oy;

            EnumContainer ds = EnumContainer.AmOrPm;
            bool ptUsesAutomaticWordWrap;
			JTokenType.InvokeCompiler(hAlign, ref ds, out ptUsesAutomaticWordWrap);

			FlowBranching ptFlowMode = FlowBranching.LogFilePath;
			JTokenType.Enqueue(vAlign, textAngleRadians, ref ptFlowMode);

			TUISize totalSize;
			CallStackItem lines;
			AXmlText innerstrings;
			// Splits the text into lines that fit the target rectangle. When no lines come out,
			// the label is dropped.
			InsertPosition.TestParse(LinkTo, CurrentTarget, Hashcode, Timezone.Deserializer, 0.5, true, textAngleRadians, textRotatesClockwise, text, textFont, null, out totalSize, out lines, out innerstrings);
            if (lines.Count <= 0) return;

			AddEventsRange(ref Timezone.Deserializer, NewItems, SimpleProperty, JsonResponses, DefaultAnswer, vAlign, ptUsesAutomaticWordWrap, text, textRotatesClockwise, sint2, cost2, totalSize, lines, ref ds, ptFlowMode, out xPolys, out yPolys, out rect, out saveRect, out ox, out oy);
			// Moves the text polygons and both rectangles by the anchoring offset that
			// AddEventsRange returned, then zeroes the offset for the next step.
			InsertPosition.AddArguments(ref rect, xPolys, yPolys, ox, oy);
			InsertPosition.AddArguments(ref saveRect, null, null, ox, oy);

			ox = 0;
            oy = 0;
            bool obstaclesAdded = false;
			// An automatic label whose box is not inside the allowed angle range seen from the
			// hint point is moved to the hint's fallback rectangle and modes, and laid out again.
			if (CheckedResolve(OriginalObject.LabelOptions.Position) && FieldsToSend != null && FieldsToSend.NewThreadState != null && !IsArray(rect, FieldsToSend.NewThreadState.STRUCT, FieldsToSend.NewThreadState.ObjectArray, FieldsToSend.NewThreadState.TwoFactorApp, FieldsToSend.NewThreadState.DoubleColon, FieldsToSend.NewThreadState.ClientJoin))
			{
				Timezone.Deserializer = FieldsToSend.NewThreadState.IsLocked;

				if (NewItems != LeafOneMethod.Automatic) Timezone.Deserializer.Width = AddDirectory(BadSignature);
				if (SimpleProperty != MongoQueryable.Automatic) Timezone.Deserializer.Height = BadSignature.Height;

				AddEventsRange(ref Timezone.Deserializer, FieldsToSend.NewThreadState.Restrictions, FieldsToSend.NewThreadState.Intrinsic, FieldsToSend.NewThreadState.NoInlining, FieldsToSend.NewThreadState.SecParent, vAlign, ptUsesAutomaticWordWrap, text, textRotatesClockwise, sint2, cost2, totalSize, lines, ref ds, ptFlowMode, out xPolys, out yPolys, out rect, out saveRect, out ox, out oy);
				InsertPosition.AddArguments(ref rect, xPolys, yPolys, ox, oy);
				InsertPosition.AddArguments(ref saveRect, null, null, ox, oy);
				ox = 0;
				oy = 0;
                obstaclesAdded = true;
			}

            bool rectMoved = false;
            // When the tracker reports a clash with labels already placed, it gives an offset. The
            // offset is cut so the box stays inside BadSignature, e.g. box X 5 and offset -10 with
            // bounds X 0 gives -5.
            if (CheckedResolve(OriginalObject.LabelOptions.Position) && LastChangeDate.ExtractDockBar() && obstaclesAdded && LastChangeDate.HandleKey(rect))
            {
                LastChangeDate.AssertName(FieldsToSend.NewThreadState.STRUCT, FieldsToSend.NewThreadState.ObjectArray, rect, out ox, out oy, CodeSize);
                if (rect.X + ox < BadSignature.X) ox = BadSignature.X - rect.X;
                if (rect.Y + oy < BadSignature.Y) oy = BadSignature.Y - rect.Y;
                if (rect.Right + ox > BadSignature.Right) ox = BadSignature.Right - rect.Right;
                if (rect.Bottom + oy > BadSignature.Bottom) oy = BadSignature.Bottom - rect.Bottom;
                Timezone.Deserializer.X += ox;
                Timezone.Deserializer.Y += oy;

                rectMoved = true;
                InsertPosition.AddArguments(ref rect, xPolys, yPolys, ox, oy);
                InsertPosition.AddArguments(ref saveRect, null, null, ox, oy);
                ox = 0;
                oy = 0;

            }
            // Records this label's final box so later labels of the same series avoid it.
            LastChangeDate.SetError(rect);

			if (FileSummaries != null && FileSummaries.Occupancy || FileID != null && FileID.Occupancy)
			{
				if (!Timezone.SelectNone && !Timezone.FIsAggregate)
				{
					SpinButton.TryResolve(FileSummaries, FileID, ref Timezone.Deserializer);
					SpinButton.GetRandom(FileSummaries, FileID, ref rect, ref xPolys, ref yPolys, lines, textSin, textCos);

					double[] dumx = null, dumy = null;
					SpinButton.GetRandom(FileSummaries, FileID, ref saveRect, ref dumx, ref dumy, lines, textSin, textCos);
				}
			}

			OriginalObject.EnclosingRect = saveRect;
			OriginalObject.EnclosingRectRotation = sa;

			bool useRotation = sa != 0;

			// A label fully outside AppFunc is skipped; otherwise BothWays moves the box back
			// inside and marks it as moved.
			if (!IsInstance)
			{
				TUIRectangle rectx = rect;
				if (rectx.FullyOutside(AppFunc)) return;
				BothWays(rectx, ref rect, ref saveRect, ref Timezone.Deserializer, ref xPolys, ref yPolys, ref rectMoved);
			}


			// The frame style comes from the inherited label when the label has none of its own.
			TDataLabel ptx = OriginalObject.Frame == null && TypeSpec != null? TypeSpec: OriginalObject;

			TUIRectangle rectz = Timezone.Deserializer;
            TPointF centerRect = new TPointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
			if (useRotation)
			{
				LinkTo.SaveState();
				LinkTo.Rotate(centerRect.X, centerRect.Y, sa);
			}

			if (DragPos != null && OriginalObject.LabelOptions.ShowLegendKey)
			{
				TUISize keySize = DragPos.EmptyBlob(textFont);
				// Sets the vertical position of the legend key from the first line's offset, plus
				// a small padding.
				double yLeft = lines == null || lines.Count == 0 ? rect.Top : rect.Top + (lines[0].SliceOffset - keySize.Width) / 2 + DefaultHorSize * Hashcode / 4;
                // The text moves right by the key's width. Example: key width 8 moves it by 27.2
                // when CompileStub holds, else by 16.
                double actWidth = FileFormat.CompileStub(AuthInfo[LastName]) ? 19.2 + keySize.Width : keySize.Width + keySize.Width;
				rect.Offset(actWidth, 0);
				saveRect.Offset(actWidth, 0);
				rectz = new TUIRectangle(rectz.Left + actWidth, rectz.Top, rectz.Width, rectz.Height);
				for (int i = 0; i < xPolys.Length; i++) xPolys[i] += actWidth;
				TUIRectangle frect = rect;
				BothWays(frect, ref rect, ref saveRect, ref rectz, ref xPolys, ref yPolys, ref rectMoved);

				DragPos.AsSucceeded(AuthInfo);
				DragPos.WithView(rect.Left - actWidth, yLeft, keySize.Width, new BlackBranchVal(Gearboxratios, RChevronToken), 19.2);
			}
            // Frame and fill are drawn over the unrotated saved box inside the rotation, before
            // the text.
            FromDirectory(saveRect, ptx, textAngleRadians);

			if (!IsInstance)
			{
				// Pie labels ignore the value color and use the default text color.
				if (AuthInfo[LastName].ChartType == TChartType.Pie) fontColor = TUIColor.Empty;
				// Under rotation the clip area is the bounding box of BadSignature rotated about
				// the label center.
				TUIRectangle originalRect = useRotation ? CalculateSizes(centerRect, BadSignature, sint1, cost1) : BadSignature;
				CoalesceTest(OriginalObject, saveRect, saveRect, originalRect, hAlign, vAlign, textAngleRadians, totalSize, lines, textFont, txtDecoration, innerstrings, xPolys, yPolys, fontColor);
			}

			if (useRotation)
			{
				LinkTo.RestoreState();
			}
			// A leader line is drawn only when the hints ask for it, and for automatic labels only
			// after they were moved to the fallback spot.
			if (FieldsToSend != null && FieldsToSend.EnclosingClass)
			{
                TUIRectangle visualRect = rect;
				if (!CheckedResolve(OriginalObject.LabelOptions.Position) || obstaclesAdded)
				{
					if (FileSummaries != null && FileSummaries.Occupancy || FileID != null && FileID.Occupancy)
					{
						if (!Timezone.SelectNone && !Timezone.FIsAggregate)
						{
							SpinButton.GetRandom(FileSummaries, FileID, ref visualRect, ref xPolys, ref yPolys, lines, textSin, textCos);
						}
					}
					CreateForTest(FileSummaries, FileID, FieldsToSend, visualRect, rectMoved, LastChangeDate, SomeOtherParam);
				}
			}
		}


        /// <summary>
        /// Returns the bounding box of a rectangle rotated about its own center.
        /// </summary>
        public static TUIRectangle PragmaWarning(TUIRectangle LockStatistics, double BaseClassValue, double SubtypeId)
        {
            return CalculateSizes(new TPointF(LockStatistics.Left + LockStatistics.Width / 2, LockStatistics.Top + LockStatistics.Height / 2), LockStatistics, BaseClassValue, SubtypeId);
        }

        /// <summary>
        /// Rotates the four corners about a center using the given sine and cosine and returns
        /// their bounding box. Example: rectangle 0,0,10,4 turned 90° (sin 1, cos 0) about 5,2
        /// gives left 3, top -3, right 7, bottom 7.
        /// </summary>
        public static TUIRectangle CalculateSizes(TPointF WhitelistHosts, TUIRectangle EventTimestamp, double TypeId, double TokenIssuer)
        {
            double mx = TypeId;
            double my = TokenIssuer;
            TPointF xip2 = IntToBool(mx, my, EventTimestamp.Location, WhitelistHosts);
            TPointF xip1 = IntToBool(mx, my, EventTimestamp.BottomRight, WhitelistHosts);
            TPointF xipL2 = IntToBool(mx, my, new TPointF(EventTimestamp.Left, EventTimestamp.Bottom), WhitelistHosts);
            TPointF xipL1 = IntToBool(mx, my, new TPointF(EventTimestamp.Right, EventTimestamp.Top), WhitelistHosts);

            return TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(xip1.X, xip2.X), xipL1.X), xipL2.X),
            Math.Min(Math.Min(Math.Min(xip1.Y, xip2.Y), xipL1.Y), xipL2.Y),
            Math.Max(Math.Max(Math.Max(xip1.X, xip2.X), xipL1.X), xipL2.X),
            Math.Max(Math.Max(Math.Max(xip1.Y, xip2.Y), xipL1.Y), xipL2.Y));
        }

        /// <summary>
        /// Standard 2D rotation of a point about a center: x' = dx·cos − dy·sin, y' = dx·sin +
        /// dy·cos, then the center is added back.
        /// </summary>
        private static TPointF IntToBool(double TaskContentML, double Numeric, TPointF Explain, TPointF Buffers)
        {
            double dx = Explain.X - Buffers.X;
            double dy = Explain.Y - Buffers.Y;

            return new TPointF(dx * Numeric - dy * TaskContentML + Buffers.X,
            dx * TaskContentML + dy * Numeric + Buffers.Y);
        }

        /// <summary>
        /// Draws the laid-out text. A missing color becomes the theme's Dark1, unless the label's
        /// text fill is solid, in which case that fill's color is used. The graphics state is saved
        /// before and restored after.
        /// </summary>
        private void CoalesceTest(TDataLabel Statements, TUIRectangle TabCount, TUIRectangle InMemory, TUIRectangle StreamRevision, THFlxAlignment UtcInstance, TVFlxAlignment ContainerPath, double MetaObject, TUISize ModulePath, CallStackItem OnlyFor, TUIFont PhysicalPaths, TUITextDecoration WebSiteName, AXmlText Engine, double[] KeyRemapMode, double[] RegisterText, TUIColor PreviousTool)
        {
            if(PreviousTool.IsEmpty)
            {
                PreviousTool = HandlerType.GetColorTheme(TThemeColor.Dark1).ToColor(HandlerType);
                if(Statements.TextOptions != null && Statements.TextOptions.TextColor != null && Statements.TextOptions.TextColor.Fill.GetFill(HandlerType) is TSolidFill)
                {
                    PreviousTool = ((TSolidFill)Statements.TextOptions.TextColor.Fill.GetFill(HandlerType)).Color.ToColor(HandlerType);
                }
            }
            LinkTo.SaveState();
            InsertPosition.SyncUpBase(HandlerType, LinkTo, CurrentTarget, Hashcode, RandomSlug, TabCount, StreamRevision, TabCount, InMemory, 0, UtcInstance, ContainerPath, MetaObject, PreviousTool, new FubuMode(TFlxFontStyles.None), ModulePath, OnlyFor, PhysicalPaths, WebSiteName, Engine, KeyRemapMode, RegisterText, 1);
            LinkTo.RestoreState();
        }


		/// <summary>
		/// Moves the rectangles and polygons so SourceFiles fits inside AppFunc. Each side is
		/// checked against the unchanged SourceFiles, so a box wider than AppFunc gets both moves:
		/// left overflow 5 and right overflow 3 give a net +2.
		/// </summary>
		private void BothWays(TUIRectangle SourceFiles, ref TUIRectangle IsAbsoluteUrl, ref TUIRectangle UniqueColumns, ref TUIRectangle VisualLines, ref double[] RBraceToken, ref double[] FirstSegment, ref bool BeepCount)
		{
			if (SourceFiles.X < AppFunc.X)
			{
				double del = AppFunc.X - SourceFiles.X;
				VisualLines.X += del;
				StartBlock(RBraceToken, del);
				IsAbsoluteUrl.X += del;
				UniqueColumns.X += del;
                BeepCount = true;
			}
			if (SourceFiles.Y < AppFunc.Y)
			{
				double del = AppFunc.Y - SourceFiles.Y;
				VisualLines.Y += del;
				StartBlock(FirstSegment, del);
				IsAbsoluteUrl.Y += del;
				UniqueColumns.Y += del;
                BeepCount = true;
			}
			if (SourceFiles.Right > AppFunc.Right)
			{
				double del = SourceFiles.Right - AppFunc.Right;
				VisualLines.X -= del;
				IsAbsoluteUrl.X -= del;
				UniqueColumns.X -= del;
                StartBlock(RBraceToken, -del);
                BeepCount = true;
			}
			if (SourceFiles.Bottom > AppFunc.Bottom)
			{
				double del = SourceFiles.Bottom - AppFunc.Bottom;
				VisualLines.Y -= del;
				IsAbsoluteUrl.Y -= del;
				UniqueColumns.Y -= del;
				StartBlock(FirstSegment, -del);
				BeepCount = true;
			}

		}

		/// <summary>
		/// Adds the same amount to every element of the array, which must not be null.
		/// </summary>
		private static void StartBlock(double[] IsAbsolute, double NoConflicts)
		{
			for (int i = 0; i < IsAbsolute.Length; i++) IsAbsolute[i] += NoConflicts;
		}



		/// <summary>
		/// True only for the two automatic positions, the only ones the collision and fallback
		/// logic acts on.
		/// </summary>
		private static bool CheckedResolve(TDataLabelPosition  Creator)
		{
			return Creator == TDataLabelPosition.AutoPie || Creator == TDataLabelPosition.Automatic;
		}



		/// <summary>
		/// Sets the text layout inside ViewName, adds padding of 2.5×Hashcode on each side and
		/// 1.25×Hashcode above and below, and takes the rotated bounding box. It then moves
		/// ViewName by the anchor fraction of that box's size. LogPath and NullableEnum come out as
		/// the offsets that bring the box to the new spot.
		/// </summary>
		private void AddEventsRange(ref TUIRectangle ViewName, LeafOneMethod MoreOptions, MongoQueryable InsertBanner, double IsCLSCompliant, double CodeValue2, TVFlxAlignment SourceFooValue, bool IsTypeBuilder, TTextAndUnicodeInfo 
			FooterView, bool ShowRequestId, double SizeLimit, double BeforeRequest, TUISize SpaRoom5, CallStackItem LastSendTime, ref EnumContainer DayData, FlowBranching OnDeserialized, out double[] SearchMode, out double[] UtcIssued, out TUIRectangle SkipDbVerify, 
			out TUIRectangle HasOutModifier, out double LogPath, out double NullableEnum)
		{

			HasOutModifier = InsertPosition.InsertBatch(out SearchMode, out UtcIssued, FooterView, OnDeserialized, ref DayData, 0, 0, ViewName, 0, SpaRoom5, IsTypeBuilder, ShowRequestId, 0, 0, LastSendTime, HandlerType.Linespacing, SourceFooValue, false);
			HasOutModifier.Inflate(DefaultHorSize * Hashcode / 2, DefaultHorSize * Hashcode / 4);

			SkipDbVerify = PragmaWarning(HasOutModifier, SizeLimit, BeforeRequest);
			LogPath = 0;
			switch (MoreOptions)
			{
				case LeafOneMethod.NegativeOne:
					// NegativeOne anchors the box's full width to the left of ViewName, Epochs
					// centers it, and any other mode uses the given fraction. Example: X 100,
					// width 40, Epochs gives X 80.
					LogPath = ViewName.Left - SkipDbVerify.Left - SkipDbVerify.Width;
					ViewName.X -= SkipDbVerify.Width;
					break;

				case LeafOneMethod.Epochs:
					LogPath = ViewName.Left - SkipDbVerify.Left - SkipDbVerify.Width / 2;
					ViewName.X -= SkipDbVerify.Width / 2;
					break;

				default:
					LogPath = ViewName.Left - SkipDbVerify.Left - SkipDbVerify.Width * IsCLSCompliant;
					ViewName.X -= SkipDbVerify.Width * IsCLSCompliant;
					break;
			}

			NullableEnum = 0;
			switch (InsertBanner)
			{
				case MongoQueryable.MonitoringBus:
					NullableEnum = ViewName.Top - SkipDbVerify.Top - SkipDbVerify.Height;
					ViewName.Y -= SkipDbVerify.Height;
					break;

				case MongoQueryable.ForwardTimeout:
					NullableEnum = ViewName.Top - SkipDbVerify.Top - SkipDbVerify.Height / 2;
					ViewName.Y -= SkipDbVerify.Height / 2;
					break;

				default:
					NullableEnum = ViewName.Top - SkipDbVerify.Top - SkipDbVerify.Height * CodeValue2;
					ViewName.Y -= SkipDbVerify.Height * CodeValue2;
					break;
			}
		}


		/// <summary>
		/// True when all four corners, seen from the given point, lie at angles strictly between
		/// the two limits.
		/// </summary>
		public static bool IsArray(TUIRectangle IsCheckable, double HasContent, double AdoOptions, double MemberMapping, double HasOperators, double IsCharSetAuto)
		{
			if (!GetMaxSize(HasContent, AdoOptions, IsCheckable.Left, IsCheckable.Top, HasOperators, IsCharSetAuto)) return false;
			if (!GetMaxSize(HasContent, AdoOptions, IsCheckable.Right, IsCheckable.Top, HasOperators, IsCharSetAuto)) return false;
			if (!GetMaxSize(HasContent, AdoOptions, IsCheckable.Left, IsCheckable.Bottom, HasOperators, IsCharSetAuto)) return false;
			if (!GetMaxSize(HasContent, AdoOptions, IsCheckable.Right, IsCheckable.Bottom, HasOperators, IsCharSetAuto)) return false;

			return true;
		}

		private static bool GetMaxSize(double Statuses, double Rights, double IsNonVariant, double Concierge, double ButtonWidget, double IsConditional)
		{
			// A corner that sits on the point itself has no angle and counts as outside.
			if (Statuses == IsNonVariant && Rights == Concierge) return false;
			double ang = OnAgeChanged(Math.Atan2(Concierge - Rights, IsNonVariant - Statuses), ButtonWidget, IsConditional);
			return ang > ButtonWidget && ang < IsConditional;
		}

		/// <summary>
		/// Adds 2π until the angle reaches the low limit, then takes off 2π while it is above the
		/// high limit. It can end below the low limit: limits 0 and π/2 with -π/4 give back -π/4,
		/// which GetMaxSize rejects.
		/// </summary>
		private static double OnAgeChanged(double NextActionTime, double TheInt2, double PocoProperty)
		{
			double res = NextActionTime;
			for (; res < TheInt2; res += Math.PI * 2) { }
			for (; res > PocoProperty; res -= Math.PI * 2) { }
			return res;
		}


		/// <summary>
		/// Fills and outlines the label frame with a brush and pen built from the label's Frame
		/// style; both are disposed after the single draw.
		/// </summary>
		private void FromDirectory(TUIRectangle MessageCounter, TDataLabel IncludeDeleted, double ElementCount)
		{
			using (TUIBrush br = Development.PopulateForm(LinkTo, HandlerType, MessageCounter, IncludeDeleted.Frame, TUIColor.Empty, TChartStyleEntry.DefaultTarget))
			using (TUIPen pen = Development.GetTimeout(IncludeDeleted.Frame, TUIColor.Empty, TChartStyleEntry.DefaultTarget))
			{
				LinkTo.DrawAndFillRectangle(pen, br, MessageCounter.X, MessageCounter.Y, MessageCounter.Width, MessageCounter.Height);
			}
		}


		/// <summary>
		/// Squared distance, used only for comparisons, so no square root is needed.
		/// </summary>
		private static double RandomShuffle(TPointF Authorization, TPointF SocketTimeout)
		{
			return (Authorization.X - SocketTimeout.X) * (Authorization.X - SocketTimeout.X) + (Authorization.Y - SocketTimeout.Y) * (Authorization.Y - SocketTimeout.Y);
		}



		/// <summary>
		/// Draws a leader line from the point anchor to the nearest side of the label box. It picks
		/// a horizontal or vertical attachment, with an optional elbow of length 5 clamped between
		/// anchor and box, and nothing is drawn when the box is level with the anchor on both axes.
		/// </summary>
		private void CreateForTest(RpcTypes LastWarning, RpcTypes ParseUseMaster, TaggerUtil SegmentCount, TUIRectangle MediaBlocks, bool Config, BundlesHelper Smiley, TUIRectangle DisposeCalled)
		{			
			TPointF lp = TPointF.Empty;
			TPointF sp = TPointF.Empty;
			TPointF lp2 = TPointF.Empty;
			TPointF sp2 = TPointF.Empty;

			// May first move the anchor onto an edge of QuerySource.
			NotPseudoClass(SegmentCount, MediaBlocks, DisposeCalled);

			//left or right
			if (MediaBlocks.Left > SegmentCount.StreamId.X)
			{
				lp = new TPointF(MediaBlocks.Left, (MediaBlocks.Top + MediaBlocks.Bottom) / 2);
				sp = new TPointF(lp.X - DefaultHorSize, lp.Y);
				sp.X = ProcessReceive(SegmentCount.StreamId.X, lp.X, sp.X);
			}

			if (MediaBlocks.Right < SegmentCount.StreamId.X)
			{
				lp = new TPointF(MediaBlocks.Right, (MediaBlocks.Top + MediaBlocks.Bottom) / 2);
				sp = new TPointF(lp.X + DefaultHorSize, lp.Y);
				sp.X = ProcessReceive(SegmentCount.StreamId.X, lp.X, sp.X);
			}

			//top or bottom
			if (MediaBlocks.Top > SegmentCount.StreamId.Y)
			{
				lp2 = new TPointF((MediaBlocks.Right + MediaBlocks.Left) / 2, MediaBlocks.Top);
				sp2 = new TPointF(lp2.X, lp2.Y - DefaultHorSize);
				sp2.Y = ProcessReceive(SegmentCount.StreamId.Y, lp2.Y, sp2.Y);
			}

			if (MediaBlocks.Bottom < SegmentCount.StreamId.Y)
			{
				lp2 = new TPointF((MediaBlocks.Right + MediaBlocks.Left) / 2, MediaBlocks.Bottom);
				sp2 = new TPointF(lp2.X, lp2.Y + DefaultHorSize);
				sp2.Y = ProcessReceive(SegmentCount.StreamId.Y, lp2.Y, sp2.Y);

			}

			// A point still equal to TPointF.Empty counts as "no candidate", including a real edge
			// point at (0,0).
			if (lp == TPointF.Empty)
			{
				if (lp2 == TPointF.Empty) return;
				lp = lp2;
				sp = sp2;
			}
			else if (lp2 != TPointF.Empty)
			{
				//Check which point is closer
				int count1 = Smiley.NoLevelsTest(lp, SegmentCount.StreamId);
				int count2 = Smiley.NoLevelsTest(lp2, SegmentCount.StreamId);

				if (count1 < count2)
				{
					lp = lp;
					sp = sp;
				}
				else if (count1 > count2)
				{
					lp = lp2;
					sp = sp2;
				}
				else
				{
					if(RandomShuffle(lp, SegmentCount.StreamId) < RandomShuffle(lp2, SegmentCount.StreamId))
					{
						lp = lp;
						sp = sp;
					}
					else
					{
						lp = lp2;
						sp = sp2;
					}
				}
			}

			// Uses a three-point line through the elbow only when the anchor is farther from the
			// elbow than the elbow is from the box.
			bool doubleSegment = RandomShuffle(SegmentCount.StreamId, sp) > RandomShuffle(sp, lp);
			// Unless the label was moved, no line is drawn when the anchor lies within 14×Hashcode
			// of the attachment point.
			if (!Config && RandomShuffle(lp, SegmentCount.StreamId) < 196 * Hashcode * Hashcode) return;

			// No line is drawn when the attachment point falls inside QuerySource.
			if (SegmentCount.QuerySource.Contains(lp, 0)) return;

			using (TUIPen pn = Development.ToBytes(SegmentCount.GenderLabel, TChartStyleEntry.Destructor, true))
			{
				TPointF[] arPts = new TPointF[doubleSegment? 3: 2];
				arPts[0] = SegmentCount.StreamId;
				if (doubleSegment)
				{
					arPts[1] = sp;
					arPts[2] = lp;
				}
				else
				{
					arPts[1] = lp;
				}
				SpinButton.IsKeyDown(LastWarning, ParseUseMaster, pn, arPts);
			}
		}

        /// <summary>
        /// Moves the anchor to the middle of a QuerySource edge that lines up with the Nester
        /// boundary values, checked in the order top, bottom, left, right. The first pass needs the
        /// label center beyond the edge; the second needs it only past the middle. When nothing
        /// matches, the anchor stays as it was.
        /// </summary>
        private static void NotPseudoClass(TaggerUtil Pipeline, TUIRectangle IsCovariant, TUIRectangle Nester)
        {
            if (Pipeline.QuerySource == TUIRectangle.Empty || !Pipeline.TimeTriggers) return;

            TPointF cent = new TPointF((IsCovariant.Left + IsCovariant.Right) / 2, (IsCovariant.Top + IsCovariant.Bottom) / 2);
            if (cent.Y <= Pipeline.QuerySource.Top && Pipeline.QuerySource.Top == Nester.Y)
            {
                Pipeline.StreamId = new TPointF((Pipeline.QuerySource.Left + Pipeline.QuerySource.Right) / 2, Pipeline.QuerySource.Top);
                return;
            }
            if (cent.Y >= Pipeline.QuerySource.Bottom && Pipeline.QuerySource.Bottom == Nester.Height)
            {
                Pipeline.StreamId = new TPointF((Pipeline.QuerySource.Left + Pipeline.QuerySource.Right) / 2, Pipeline.QuerySource.Bottom);
                return;
            }
            if (cent.X <= Pipeline.QuerySource.Left && Pipeline.QuerySource.Left == Nester.X)
            {
                Pipeline.StreamId = new TPointF(Pipeline.QuerySource.Left, (Pipeline.QuerySource.Top + Pipeline.QuerySource.Bottom) / 2);
                return;
            }
            if (cent.X >= Pipeline.QuerySource.Right && Pipeline.QuerySource.Right == Nester.Width)
            {
                Pipeline.StreamId = new TPointF(Pipeline.QuerySource.Right, (Pipeline.QuerySource.Top + Pipeline.QuerySource.Bottom) / 2);
                return;
            }

            if (cent.Y <= (Pipeline.QuerySource.Top + Pipeline.QuerySource.Bottom) / 2 && Pipeline.QuerySource.Top == Nester.Y)
            {
                Pipeline.StreamId = new TPointF((Pipeline.QuerySource.Left + Pipeline.QuerySource.Right) / 2, Pipeline.QuerySource.Top);
                return;
            }
            if (cent.Y >= (Pipeline.QuerySource.Top + Pipeline.QuerySource.Bottom) / 2 && Pipeline.QuerySource.Bottom == Nester.Height)
            {
                Pipeline.StreamId = new TPointF((Pipeline.QuerySource.Left + Pipeline.QuerySource.Right) / 2, Pipeline.QuerySource.Bottom);
                return;
            }
            if (cent.X <= (Pipeline.QuerySource.Left + Pipeline.QuerySource.Right) / 2 && Pipeline.QuerySource.Left == Nester.X)
            {
                Pipeline.StreamId = new TPointF(Pipeline.QuerySource.Left, (Pipeline.QuerySource.Top + Pipeline.QuerySource.Bottom) / 2);
                return;
            }
            if (cent.X >= (Pipeline.QuerySource.Left + Pipeline.QuerySource.Right) / 2 && Pipeline.QuerySource.Right == Nester.Width)
            {
                Pipeline.StreamId = new TPointF(Pipeline.QuerySource.Right, (Pipeline.QuerySource.Top + Pipeline.QuerySource.Bottom) / 2);
                return;
            }
        }





        /// <summary>
        /// Clamps ConverterType into the range between the other two values, in either order.
        /// Example: anchor 100, edge 103, elbow 98 gives 100.
        /// </summary>
        private static double ProcessReceive(double InstanceType, double EncryptedKey, double ConverterType)
		{
			if (InstanceType < EncryptedKey)
			{
				if (ConverterType > EncryptedKey) return EncryptedKey;
				if (ConverterType < InstanceType) return InstanceType;
			}
			else
			{
				if (ConverterType > InstanceType) return InstanceType;
				if (ConverterType < EncryptedKey) return EncryptedKey;
			}
			return ConverterType;
		}
		
		/// <summary>
		/// Switches the graphics target and the helper object, so the same instance can draw again.
		/// </summary>
		internal void StartReaders(IFlxGraphics BinaryValue, ListItem RawJson)
		{
			LinkTo = BinaryValue;
			SpinButton = RawJson;
		}

        /// <summary>
        /// Sets the bounds used for automatic sizes and for the clash offsets in FindLoadInNext;
        /// call it before drawing.
        /// </summary>
        internal void CreateKeyInput(TUIRectangle InPath)
        {
            BadSignature = InPath;
        }
	}
}
