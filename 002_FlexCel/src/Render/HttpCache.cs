/*
 * Draws chart data labels. It builds each label's text from series, category, value and percent
 * data, measures it, places its padded frame around an anchor point, and may move it to fit a
 * sector or to avoid other labels. It then draws the frame, the text and an optional leader line
 * back to the anchor. TypedArraySeq holds the shared drawing context, and HttpCache adds the
 * series data and the halo indexer. ModifyBy is the entry point and sends every label through
 * ReadSByte. NodeToEnd and GetLastLine3 swap the graphics target, the halo indexer and the
 * container between calls, and later labels use the new values.
 */
using System;
using FlexCel.Core;
using System.Resources;
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member

namespace FlexCel.Render
{
    /// <summary>
    /// Shared context for drawing chart labels, set once by the constructor and read by the derived
    /// label drawer.
    /// </summary>
    internal class TypedArraySeq
    {
        #region Private Fields
        /// <summary>
        /// Workbook used to format numbers and to supply line spacing when text is laid out.
        /// </summary>
        protected ExcelFile AuthBasic401;
        protected MainClass Virtual;
        /// <summary>
        /// Chart that supplies the default label font and the rule for plotting empty cells.
        /// </summary>
        internal ExcelChart LoginName;
        /// <summary>
        /// Container rectangle. Label positions are fractions of it, and shifted frames are clamped
        /// inside it.
        /// </summary>
        protected TUIRectangle SecconSize;
		/// <summary>
		/// Renderer that supplies category text when a series has no cached categories, and the
		/// pens for frames and leader lines.
		/// </summary>
		protected DomainImplB CommaArray;
        /// <summary>
        /// Chart options indexed by the options index. A missing or too short array makes labels
        /// format as a bar chart.
        /// </summary>
        internal TChartOptions[] ClrEvent;
        protected Importer IsDoubleColon;
        /// <summary>
        /// Scale factor applied to font sizes and to the minimum length of a leader line.
        /// </summary>
        protected double Inspector;
        #endregion Private Fields

        internal TypedArraySeq(DomainImplB renderer, ExcelFile workbook, MainClass g, ExcelChart chart, TUIRectangle containerRect, Importer imp, double dpiScale, TChartOptions[] ChartOptions)
        {
			CommaArray = renderer;
            Virtual = g;
            LoginName = chart;
			SecconSize = containerRect;
            AuthBasic401 = workbook;
            IsDoubleColon = imp;
            Inspector = dpiScale;
            ClrEvent = ChartOptions;
        }
    }

    /// <summary>
    /// Pairs a content string with an integer. Both are set only by the constructor.
    /// </summary>
    internal class AllEventsSlice
    {
        #region Private Fields

        internal string DisposeMe;
        internal int ThrowSym;


        #endregion


        #region Public Properties

       internal AllEventsSlice(string content, int symLabel)
        {
            DisposeMe = content;
            ThrowSym = symLabel;
        }

        #endregion
    }



    /// <summary>
    /// Draws the data labels and free-standing labels of one chart over the context of the base
    /// class.
    /// </summary>
    internal class HttpCache: TypedArraySeq
    {
        /// <summary>
        /// Series data indexed by series index. It is the source of titles, categories, values and
        /// their formats.
        /// </summary>
        internal ChartSeries[] PageWrite;
        /// <summary>
        /// Indexer that moves the output rectangle and the frame when a halo asks to move
        /// everything back.
        /// </summary>
        IndexEventArgs InjectNodes;
        internal const double Reply = 5;

        internal HttpCache(DomainImplB renderer, ExcelFile workbook, MainClass g, ExcelChart chart, TUIRectangle containerRect, Importer imp, double dpiScale, TChartOptions[] chartOptions, ChartSeries[] chartSeries, IndexEventArgs imgIndexer)
            : base(renderer, workbook, g, chart, containerRect, imp, dpiScale, chartOptions)
        {
            PageWrite = chartSeries;
            InjectNodes = imgIndexer;
        }

        /// <summary>
        /// Free-standing custom labels are drawn first, and only those not linked to a data label.
        /// Then each series draws the labels that customLabelRenderer returns for it, if any.
        /// </summary>
        internal void ModifyBy(TDataLabel[] customLabels, ProgramBase customLabelRenderer, ULongConstant[] mappedHaloes, ULongConstant[] uniqueHaloes)
        {
            if (customLabels != null)
                for (int i = 0; i < customLabels.Length; i++)
                {
                    if (customLabels[i].LinkedTo != TLinkOption.DataLabel) BitwiseAndNot(customLabels[i]);
                }

            for (int s = 0; s < PageWrite.Length; s++)
            {
                ShadeFunction lbl = customLabelRenderer.BadInput(s, PageWrite[s].ChartOptionsIndex);
                if (lbl != null)
                {
                    // One box set per series, so overlap handling only compares labels of the same
                    // series.
                    TDrawnLabelBoxes codeReader = new TDrawnLabelBoxes();

                    int uniqueIndex = lbl.ConfigMember + 1; //Index in custom labels where the first merged label occured.
                    // Walks forward until the first label whose anchor X lies left of its NameOnly
                    // centre X. Labels before it are drawn in order with the flag true. For
                    // example, with ConfigMember 4 and label 2 the first such label, labels 0 and
                    // 1 are drawn here.
                    for (int li = 0; li <= lbl.ConfigMember; li++) 
                    {
                        PropertyNode dl = lbl[li];
                        if (dl != null && dl.NameOnly != null && dl.Event9.X < dl.NameOnly.BaseCommit)
                        {
                            uniqueIndex = li;
                            break;
                        }
                        // A null entry fails the test above and reaches StateUpdated, which
                        // ignores it.
                        StateUpdated(s, dl, codeReader, li, true);
                    }

                    // Runs only when the forward walk stopped early. If no label met the
                    // condition, uniqueIndex stays one past the end.
                    if (uniqueIndex <= lbl.ConfigMember)
                    {
                        codeReader.CreateLogEvent();
                    }

                    // Continuing the example, labels 4, 3 and 2 are drawn in reverse order with
                    // the flag false.
                    for (int li = lbl.ConfigMember; li >= uniqueIndex; li--) // only iterate over the unique labels.
                    {
                        PropertyNode dl = lbl[li];
                        StateUpdated(s, dl, codeReader, li, false);
                    }
                }
            }

        }

        /// <summary>
        /// Skips null labels, deleted labels, and labels whose series index is past the end of the
        /// series array. A negative series index falls back to the loop's series s.
        /// </summary>
        private void StateUpdated(int s, PropertyNode dataLabel, TDrawnLabelBoxes mergedLabels, int i, bool hasSymbols)
        {
            if (dataLabel != null && !dataLabel.Label2.LabelOptions.Deleted && dataLabel.Label2.SeriesIndex < PageWrite.Length)
            {
                TFlxChartFont fnt = LoginName.DefaultLabelFont;
                int si = dataLabel.Label2.SeriesIndex;
                if (si < 0) si = s;

                // The chart's default label font is passed as the base font. The options index
                // always comes from series s, even when si differs.
                ReadSByte(dataLabel.Label2, si, PageWrite[s].ChartOptionsIndex, dataLabel.NullRoleId,
                    i, dataLabel.SavedHome, dataLabel.GetSources,
                    dataLabel.LpCommand, dataLabel.PromptTags,
                    dataLabel.HasExited, dataLabel, dataLabel.PreMaster, dataLabel.ScopeDocument,
                    fnt, mergedLabels, hasSymbols);

            }
        }

		/// <summary>
		/// Returns the label text, or null when the label must not be drawn. Any part that fails to
		/// format suppresses the whole label, not just that part.
		/// </summary>
		internal TRichString MatchTags(ULongConstant myBrush, TDataLabel dataLabel, int seriesIndex, int index, int ipoint, double percent)
        {
			// Defaults to Bar when no options exist for this index. GetHttpMethod treats #N/A
			// differently for bars.
			TChartType chartType = TChartType.Bar;
			if (ClrEvent != null && index < ClrEvent.Length)
			{
				chartType = ClrEvent[index].ChartType;
			}

			TLabelDataValue tLabelDataValue = dataLabel.LabelOptions.DataType;
			switch (tLabelDataValue)
			{
				case TLabelDataValue.Manual:
					// A manual label shows its first stored value. A rich string is returned as
					// is, and any other value is formatted with the label's own format.
					if (dataLabel.LabelValues == null || dataLabel.LabelValues.Length == 0) return null;
					TRichString rstr = dataLabel.LabelValues[0] as TRichString;
					if (rstr != null) return rstr;
					return GetHttpMethod(dataLabel.LabelValues[0], dataLabel.NumberFormat, chartType);

				case TLabelDataValue.SeriesInfo:

					// A label linked to the chart title shows the series title with an empty
					// format. It returns null if the index is out of range or the title is null.
					if (dataLabel.LinkedTo == TLinkOption.ChartTitle)
					{
						object val = null;
						if (seriesIndex >= 0 && seriesIndex < PageWrite.Length) val = PageWrite[seriesIndex].TitleValue;
                        if (val != null)
                        {
							string format = string.Empty;
							return GetHttpMethod(val, format, chartType);
						}

						return null;
					}
					
					// Parts are joined with "; " unless the label sets its own separator. For
					// example, series name and value give "Sales; 10".
					TRichString sep = new TRichString("; ");
					if (dataLabel.LabelOptions.Separator != null) sep = new TRichString(dataLabel.LabelOptions.Separator);

					TRichString ret = null;
					
					if (dataLabel.LabelOptions.ShowSeriesName)
					{
						// The first part starts the string, and each later part is preceded by the
						// separator.
						if (ret == null) ret = new TRichString();
						else ret += sep;

						object data = null;
						if (seriesIndex >= 0 && seriesIndex < PageWrite.Length) data = StubActivator.ReadDigit(PageWrite[seriesIndex].TitleValue, PageWrite[seriesIndex].SeriesNumber);
						if (data != null)
						{
							// The series name is formatted with the general format from an empty
							// label format, not with the series' number format.
							string _def_numFmt = RefValueExpr.GetOverlap(string.Empty, null, myBrush);
							TRichString tmp = GetHttpMethod(data, _def_numFmt, chartType); //It is not totally well done in Excel. The number format for the series is never used, and the general number format is used instead.
							if (tmp == null) return null;
							ret += tmp;
						}
					}

					if (dataLabel.LabelOptions.ShowCategories)
					{
						if (ret == null) ret = new TRichString();
						else ret += sep;
						
						if (seriesIndex >= 0 && seriesIndex < PageWrite.Length)
						{
							object[] catValues = PageWrite[seriesIndex].CategoriesValues;
							object data = null;							

							// Cached categories are read by point index. Without a cache, the
							// renderer produces the category text for this point.
							if (catValues != null)
							{
								if (ipoint >= 0 && ipoint < catValues.Length)
								{
									data = catValues[ipoint];
								}
							}
							else
							{
								string _def_catums;
								TUIColor _def_catumcolor = TUIColor.Empty;
								CommaArray.PerformRight(myBrush, ipoint, 1, out _def_catumcolor, out _def_catums);
                                data = _def_catums;
							}
							
							if (data != null)
							{
								string catFormat = null;
								string[] catFormats = PageWrite[seriesIndex].CategoriesFormats;
								if (catFormats != null && ipoint < catFormats.Length && ipoint >= 0) catFormat = catFormats[ipoint];

								string _def_numFmt = null;
								// When percents are shown the format stays null, so categories and
								// values use no label format.
								if (!dataLabel.LabelOptions.ShowPercents) _def_numFmt = RefValueExpr.GetOverlap(dataLabel.NumberFormat, catFormat, myBrush);
								
								TRichString tmp = GetHttpMethod(data, _def_numFmt, chartType);
								if (tmp == null) return null;
								ret += tmp;

							}
						}

					}


					bool showValues = dataLabel.LabelOptions.ShowValues;
					// With percents shown and a zero percent, the value is still formatted even if
					// values are hidden. A null result, such as an empty cell that is not plotted,
					// then hides the label, though the value text itself is not appended.
					if (showValues || dataLabel.LabelOptions.ShowPercents && percent == 0)
					{
						if (showValues)
						{
							if (ret == null) ret = new TRichString();
							else ret += sep;
						}

						if (seriesIndex >= 0 && seriesIndex < PageWrite.Length)
						{
							object[] values = PageWrite[seriesIndex].DataValues;

							if (values != null)
								if (ipoint >= 0 && ipoint < values.Length)
								{
									string valueFormat = null;
									string[] valueFormats = PageWrite[seriesIndex].DataFormats;
									if (valueFormats != null && ipoint >= 0 && ipoint < valueFormats.Length) valueFormat = valueFormats[ipoint];
									

									string _def_numFmt = null;
									if (!dataLabel.LabelOptions.ShowPercents) _def_numFmt = RefValueExpr.GetOverlap(dataLabel.NumberFormat, valueFormat, myBrush);
									
									TRichString tmp = GetHttpMethod(values[ipoint], _def_numFmt, chartType);
									if (tmp == null) return null;
									if (showValues) ret += tmp;
								}

						}
					}


					if (dataLabel.LabelOptions.ShowPercents)
					{
						// When categories are shown without values, the percent goes on a new line
						// instead of after the separator.
						if (ret == null) ret = new TRichString();
						else if (dataLabel.LabelOptions.ShowCategories && !dataLabel.LabelOptions.ShowValues) ret += new TRichString("\n");
						else ret += sep;

						string _def_numFmt = RefValueExpr.GetOverlap(dataLabel.NumberFormat, null, myBrush);
						// The percent falls back to "0%" when neither the label nor the brush
						// gives a format, so 0.25 shows as 25%.
						if (_def_numFmt == null || _def_numFmt.Length == 0) _def_numFmt = "0%";

						TRichString tmp = GetHttpMethod(percent, _def_numFmt, chartType);
						if (tmp == null) return null;
						ret += tmp;

					}


					// Data types other than Manual and SeriesInfo reach the final return null and
					// get no label.
					return ret;

			}

			return null;

        }

        /// <summary>
        /// Formats one label value and applies the chart's empty-cell and error rules. Null means
        /// no label.
        /// </summary>
        private TRichString GetHttpMethod(object val, string format, TChartType chartType)
        {
            TUIColor color = TUIColor.Empty;
            bool isBar = chartType==TChartType.Bar;

            if (val == null)
            {
                // Empty cells give no label if not plotted and show 0 if plotted as zero. Other
                // modes fall through and format the null.
                switch (LoginName.PlotEmptyCells)
                {
                    case TPlotEmptyCells.NotPlotted:
                        return null;
                    case TPlotEmptyCells.Zero:
                        return TFlxNumberFormat.FormatValue(0, format, ref color, AuthBasic401);
                    default:
                        break;
                }
            }

			if (val is TFlxFormulaErrorValue)
			{
				TFlxFormulaErrorValue err = (TFlxFormulaErrorValue)val;

				// #N/A hides the label on every chart type except bar. On bar it falls through to
				// normal formatting of the error value.
				if (err == TFlxFormulaErrorValue.ErrNA)
				{
						if (!isBar) return null;
				}
				else
				{
					// Any other error value is shown as zero in the given format.
					return TFlxNumberFormat.FormatValue(0, format, ref color, AuthBasic401);
				}
			}

			return TFlxNumberFormat.FormatValue(val, format, ref color, AuthBasic401);
        }

		/// <summary>
		/// Positions a rectangle at the label's X and Y, given in 1/4000 of the container. For
		/// example, Left 100, Width 400 and X 1000 give 100 + 400 × 1000 / 4000 = 200.
		/// </summary>
		private TUIRectangle Unsubscribe(TDataLabel dataLabel, double width, double height)
		{
			TUIRectangle ret = new TUIRectangle(
				SecconSize.Left + SecconSize.Width * dataLabel.TextOptions.X / 4000.0,
				SecconSize.Top +  SecconSize.Height * dataLabel.TextOptions.Y / 4000.0, width, height);

			return ret;
		}

		/// <summary>
		/// Default label width is one fifth of the given rectangle's width.
		/// </summary>
		static internal double ParsePath(TUIRectangle outputRect)
		{
			return outputRect.Width/5;
		}

		/// <summary>
		/// Same 1/4000 placement as Unsubscribe, but the width is a fifth of the container and the
		/// height is the full container height.
		/// </summary>
		static internal TUIRectangle CompleteRaw(TUIRectangle containerRect, TDataLabel dataLabel) 
		{
			return new TUIRectangle(containerRect.Left + containerRect.Width * dataLabel.TextOptions.X / 4000.0,
				containerRect.Top + containerRect.Height * dataLabel.TextOptions.Y / 4000.0, ParsePath(containerRect), containerRect.Height);
		}

		/// <summary>
		/// Applies a manual offset only in MDPARENT mode and only when methodAsync is false,
		/// returning true when it did. X1 and Y1 are thousandths of the output size. For example,
		/// width 500, X1 100 and factor 1 move the anchor by 50. The anchor is then clamped into
		/// outputRect.
		/// </summary>
		static internal bool IsTimeIncluded(TUIRectangle outputRect, TUIRectangle outputSize, PropertyNode dataLabelMap, bool methodAsync, double factorW, double factorH)
		{
			TChartLabelPosition labelPosition = dataLabelMap.Label2.TextOptions.Position;
			switch (labelPosition.TopLeftMode)
			{
				case TChartLabelPositionMode.MDPARENT:
				{
					if (methodAsync) return false;

					dataLabelMap.NullRoleId.X += factorW * outputSize.Width * labelPosition.X1 / 1000.0;
					if (dataLabelMap.NullRoleId.X < outputRect.X) dataLabelMap.NullRoleId.X = outputRect.X;
					if (dataLabelMap.NullRoleId.X > outputRect.Right) dataLabelMap.NullRoleId.X = outputRect.Right;

					dataLabelMap.NullRoleId.Y += factorH * outputSize.Height * labelPosition.Y1 / 1000.0;
					if (dataLabelMap.NullRoleId.Y < outputRect.Y) dataLabelMap.NullRoleId.Y = outputRect.Y;
					if (dataLabelMap.NullRoleId.Y > outputRect.Bottom) dataLabelMap.NullRoleId.Y = outputRect.Bottom;
				}
					return true;

				case TChartLabelPositionMode.MDFX:
				case TChartLabelPositionMode.MDABS:
				case TChartLabelPositionMode.MDKTH:
				case TChartLabelPositionMode.MDCHART:
				default:
					return false;
			}
		}

        /// <summary>
        /// Draws a label that has no series point. It sits at its own stored position and stretches
        /// to 10 units short of the container's right edge.
        /// </summary>
        internal void BitwiseAndNot(TDataLabel dataLabel)
        {
            if (dataLabel == null) return;
            if (dataLabel.LabelOptions != null && dataLabel.LabelOptions.Deleted) return;

            TUIRectangle containerRect = Unsubscribe(dataLabel, SecconSize.Width, SecconSize.Height);
            containerRect.Width = SecconSize.Right - containerRect.Left - 10;

            TDrawnLabelBoxes mergedLabels = new TDrawnLabelBoxes();
            // VALUETYPE keeps the computed width. The vertical option is not Vscale, so ReadSByte
            // resets the height to the container height.
            ReadSByte(dataLabel, dataLabel.SeriesIndex, 0, containerRect, 0, 0, DarkenBlendOp.VALUETYPE, ViewModel5.Hscale,
                0, 0, null, null,
                null, null, mergedLabels, true);
        }


		/// <summary>
		/// Main drawing path for one label: build the text, measure it, place its frame, optionally
		/// reposition and avoid overlaps, then draw the frame, the text and an optional leader
		/// line. It draws nothing when the text is null or measures to no lines.
		/// </summary>
		internal void ReadSByte(TDataLabel dataLabel, int seriesIndex, int index, TUIRectangle outputRect, int ipoint, double percent, DarkenBlendOp rwOption, ViewModel5 rhOption, 
			double xPerc, double yPerc, PropertyNode dataLabelMap, ULongConstant normalHalo, ULongConstant currentHalo, TFlxChartFont basicFont, TDrawnLabelBoxes mergedLabels, bool reverseIsLastValidPoint)
		{
			if (dataLabel == null) return;
			int angle = 0;
			// Unless the caller fixes them, the width is a fifth of the container and the height
			// is the full container height.
			if (rwOption != DarkenBlendOp.VALUETYPE) outputRect.Width = ParsePath(SecconSize);
			if (rhOption != ViewModel5.Vscale) outputRect.Height = SecconSize.Height;

			// Labels without text options are centred and not rotated.
			THFlxAlignment horizontalAlignment = THFlxAlignment.center;
			TVFlxAlignment verticalAlignment = TVFlxAlignment.center;

			if (dataLabel.TextOptions != null)
			{
				horizontalAlignment = dataLabel.TextOptions.HAlign;
				verticalAlignment = dataLabel.TextOptions.VAlign;
				angle = dataLabel.TextOptions.Rotation;
			}

			TUIFont font;
			TUITextDecoration fontDecoration;
            // The label's own font is used if set. Otherwise the base font, or the chart default
            // when none is given, is scaled by its own scale times the DPI factor.
            if (dataLabel.TextOptions != null && dataLabel.TextOptions.Font != null)
            {
                font = IsDoubleColon.ProcessLine(dataLabel.TextOptions.Font.Font, Inspector);
                fontDecoration = ExcelFont.ConvertTextDecoration(dataLabel.TextOptions.Font.Font);
            }
            else
            {
                TFlxChartFont fnt = LoginName.DefaultLabelFont;
                if (basicFont != null) fnt = basicFont;

                font = IsDoubleColon.ProcessLine(fnt.Font, fnt.Scale*Inspector);
                fontDecoration = ExcelFont.ConvertTextDecoration(fnt.Font);
            }


            // The text is built without a brush, so number formats come only from the label and
            // the series formats.
            CurrentChain txt = new CurrentChain(MatchTags(null, dataLabel, seriesIndex, index, ipoint, percent), TFlxReadingOrder.Context);
            if (txt.InKeywordRole == null) return;


			double radiansA = FilterSettings.AppendMessage(angle, out bool needsTrim, false);
			double cos = Math.Cos(radiansA*Math.PI/180);
			double sin = Math.Sin(radiansA*Math.PI/180);

			Friend labelHalign = Friend.JobsByGroup;
			DynamicSchema labelValign = DynamicSchema.PercentSign;

			FilterSettings.CheckError(horizontalAlignment, ref labelHalign, out bool TargetFramework);
			FilterSettings.ResolveAlias(verticalAlignment, radiansA, ref labelValign);

			TUISize size;
			ToolControl implementor;
			LeafUOct link;

			AssemblyEx.AddOperator(Virtual, IsDoubleColon, Inspector, outputRect, 0, true, radiansA, needsTrim, txt, font,
				null, out size, out implementor, out link);

			// Nothing to draw when the measured text has no lines.
			if (implementor.Count <= 0) return;

			GetAdapter(ref outputRect, rwOption, rhOption, xPerc, yPerc, verticalAlignment, TargetFramework, txt, needsTrim, radiansA, sin, cos, size, implementor, ref labelHalign, labelValign, out double[] LabelStringS, out double[] redundantS,
			out TUIRectangle frame, out double height, out double width);
            // The frame is shifted by the offsets GetAdapter computed. The offsets are then zeroed
            // so later steps start clean.
            AssemblyEx.AppendDispose(ref frame, LabelStringS, redundantS, height, width);
			height = 0;
			width = 0;

			bool normalHaloOnly = false;

			// For automatic or AutoPie positions, a frame that does not lie wholly inside the
			// sector described by NameOnly is laid out again at NameOnly's alternate rectangle,
			// using its own alignment options.
			if (AddSchema(dataLabel.LabelOptions.Position) && 
				dataLabelMap != null && dataLabelMap.NameOnly != null &&
				!GetRegex(frame, dataLabelMap.NameOnly.BaseCommit, dataLabelMap.NameOnly.EndOperation, dataLabelMap.NameOnly.FNaked, dataLabelMap.NameOnly.TokenCookieKey, dataLabelMap.NameOnly.ChangedSubject))
			{
				outputRect = dataLabelMap.NameOnly.ReadOnlyField;
                if (rwOption!=DarkenBlendOp.VALUETYPE) outputRect.Width = ParsePath(SecconSize);
                if (rhOption!=ViewModel5.Vscale) outputRect.Height = SecconSize.Height;

				GetAdapter(ref outputRect, dataLabelMap.NameOnly.MemStreams, dataLabelMap.NameOnly.Velocity, dataLabelMap.NameOnly.NameOfMonth, dataLabelMap.NameOnly.WrappedObject, verticalAlignment, TargetFramework, txt, needsTrim, radiansA, sin, cos, size, implementor, ref labelHalign, labelValign, out LabelStringS, out redundantS,
                out frame, out height, out width);
                AssemblyEx.AppendDispose(ref frame, LabelStringS, redundantS, height, width);
				height = 0;
				width = 0;
                normalHaloOnly = true;

			}

			bool move = false;

			// Only a label that was moved into its alternate place can be shifted further by the
			// merged label boxes. The shift is computed by GetContent.
			if (AddSchema(dataLabel.LabelOptions.Position) && mergedLabels.GetObjectData() && normalHaloOnly && 
				mergedLabels.LogMessages(frame))
			{
				// Here height receives the horizontal shift and width the vertical one. Each is
				// clamped so the frame stays in the container. For example, frame X 5, container X
				// 10 and shift −8 gives a shift of 5.
				mergedLabels.GetContent(dataLabelMap.NameOnly.BaseCommit, dataLabelMap.NameOnly.EndOperation, frame, out height, out width, reverseIsLastValidPoint);
				if (frame.X + height < SecconSize.X) height = SecconSize.X - frame.X;
				if (frame.Y + width < SecconSize.Y) width = SecconSize.Y - frame.Y;
				if (frame.Right + height > SecconSize.Right) height = SecconSize.Right - frame.Right;
				if (frame.Bottom + width > SecconSize.Bottom) width = SecconSize.Bottom - frame.Bottom;
				move = true;

				outputRect.X += height;
				outputRect.Y += width;
                AssemblyEx.AppendDispose(ref frame, LabelStringS, redundantS, height, width);
				height = 0;
				width = 0;

			}

			// The final frame goes into the box set, so labels drawn later in this series see it.
			mergedLabels.ParseDecimal(frame);

			// Halo adjustments run if either halo asks to move everything back. They move both the
			// output rectangle and the frame with its line offsets.
			if (normalHalo != null && normalHalo.MoveAllBack || currentHalo != null && currentHalo.MoveAllBack)
			{
				InjectNodes.SetVersion(normalHalo, currentHalo, ref outputRect);
                InjectNodes.Warning(normalHalo, currentHalo, ref frame, ref LabelStringS, ref redundantS, implementor, sin, cos);
			}

			// The frame background is drawn before the text so the text stays on top.
			AtSecond(frame, dataLabel);

			TUIColor fColor =  Colors.Black;
			if (dataLabel.TextOptions != null && dataLabel.TextOptions.TextColor != null) fColor = dataLabel.TextOptions.TextColor.FgColor;

            // DeleteBlobImpl and UnclosedString wrap the text drawing call. They must stay paired
            // around it.
            Virtual.DeleteBlobImpl();
			AssemblyEx.OnBeginOpen(AuthBasic401, Virtual, IsDoubleColon, Inspector, true, 
				ref outputRect, ref SecconSize, ref outputRect, ref frame, 0, horizontalAlignment, verticalAlignment, radiansA, fColor, new ChainPredicate(TFlxFontStyles.None), txt, size, implementor, font,
				fontDecoration, link, LabelStringS, redundantS, 1);
            Virtual.UnclosedString();

			// A leader line is drawn only when the map asks for one, and for automatic positions
			// only after the label was moved into its alternate place.
			if (dataLabelMap != null && dataLabelMap.Targets && (!AddSchema(dataLabel.LabelOptions.Position) || normalHaloOnly)) ReadAcl(dataLabelMap, frame, move, mergedLabels);

		}


		/// <summary>
		/// True for the two automatic positions, the only ones that get sector fitting and overlap
		/// shifting.
		/// </summary>
		private bool AddSchema(TDataLabelPosition position)
		{
			return position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Automatic;
		}

		/// <summary>
		/// Lays out the text into a frame padded by 2.5 horizontally and 1.25 vertically. It
		/// returns in height the horizontal offset and in width the vertical offset that place the
		/// frame relative to outputRect, and moves outputRect by the same fraction of the frame.
		/// </summary>
		private void GetAdapter(ref TUIRectangle outputRect, DarkenBlendOp rwOption, ViewModel5 rhOption, double reverseXri, double reverseYri, TVFlxAlignment verticalAlignment, bool TargetFramework, CurrentChain txt, bool needsTrim, double radiansA, double sin, double cos, 
			TUISize size, ToolControl implementor, ref Friend labelHalign, DynamicSchema labelValign, out double[] LabelStringS, out double[] redundantS, out TUIRectangle frame, out double height, out double width)
		{
			frame = AssemblyEx.ToList(out LabelStringS,out redundantS, txt, labelValign, ref labelHalign, 0, radiansA, outputRect, 
				0, size, TargetFramework, needsTrim, sin, cos, implementor, AuthBasic401.Linespacing, verticalAlignment, false);
			frame.Inflate(2.5,1.25);
			height= 0;
			switch (rwOption)
			{
				// Right anchoring: the frame ends at the anchor. ParseError centres it. For
				// example, anchor 100, frame left 90 and width 40 give an offset of −10, so the
				// frame spans 80 to 120.
				case DarkenBlendOp.RoomsPerFloor:
					height = outputRect.Left - frame.Left - frame.Width;
					outputRect.X -= frame.Width;
					break;
				case DarkenBlendOp.ParseError:
					height = outputRect.Left - frame.Left - frame.Width/2;
					outputRect.X -= frame.Width/2;
					break;
				default:
					// Other options use the caller's fraction, where 0 puts the frame's left edge
					// on the anchor.
					height = outputRect.Left - frame.Left - frame.Width * reverseXri;
					outputRect.X -= frame.Width * reverseXri;
					break;
			}
			
			width = 0;
			switch (rhOption)
			{
				case ViewModel5.Media:
					width = outputRect.Top - frame.Top - frame.Height;
					outputRect.Y -= frame.Height;
					break;
				case ViewModel5.WatchSlowMsg:
					width = outputRect.Top - frame.Top - frame.Height/2;
					outputRect.Y -= frame.Height/2;
					break;
				default:
					width = outputRect.Top - frame.Top - frame.Height * reverseYri;
					outputRect.Y -= frame.Height * reverseYri;
					break;
			}
		}

		/// <summary>
		/// True only if all four corners of the frame lie strictly inside the angle range (y, r)
		/// seen from the centre (lat, lon).
		/// </summary>
		public static bool GetRegex(TUIRectangle alFrame, double lat, double lon, double x, double y, double r)
		{
			if (!GetNodeByIndex(lat, lon, alFrame.Left, alFrame.Top, y, r)) return false;
			if (!GetNodeByIndex(lat, lon, alFrame.Right, alFrame.Top, y, r)) return false;
			if (!GetNodeByIndex(lat, lon, alFrame.Left, alFrame.Bottom, y, r)) return false;
			if (!GetNodeByIndex(lat, lon, alFrame.Right, alFrame.Bottom, y, r)) return false;
			
			return true;
		}

        /// <summary>
        /// Returns true if the angle of point xp, yp seen from the center xc, yc lies strictly between minA and maxA.
        /// </summary>
        /// <param name="xc">X coordinate of the center of the circle.</param>
        /// <param name="yc">Y coordinate of the center of the circle.</param>
        /// <param name="xp">X coordinate of the point to intersect.</param>
        /// <param name="yp">Y coordinate of the point to intersect.</param>
        /// <param name="minA">Minimum angle.</param>
        /// <param name="maxA">Maximum angle.</param>
        private static bool GetNodeByIndex(double xc, double yc, double xp, double yp, double minA, double maxA)
        {
			// A corner exactly on the centre has no angle and counts as outside.
			if (xc==xp && yc==yp) return false;

            double angle = GetCurrentDate(Math.Atan2((double)(yp - yc), (double)(xp - xc)), minA, maxA);
            return angle > minA && angle < maxA;
        }

        /// <summary>
        /// Shifts the angle by whole turns into [minAngle, maxAngle] when possible. For example,
        /// −π/2 with range 0 to 2π becomes 3π/2. If no shift fits, the result lands outside and
        /// GetNodeByIndex returns false.
        /// </summary>
        private static double GetCurrentDate(double angle, double minAngle, double maxAngle)
        {
            double ret = angle;
            for (; ret < minAngle; ret += 2 * Math.PI)
            {
            }
            for (; ret > maxAngle; ret -= 2 * Math.PI)
            {
            }

            return ret;

        }

		/// <summary>
		/// Fills and outlines the label frame in the style of dl.Frame, and releases the brush and
		/// the pen afterwards.
		/// </summary>
		private void AtSecond(TUIRectangle resRect, TDataLabel dl)
		{
			using (TUIBrush b = RefValueExpr.ExpandUrls(Virtual, AuthBasic401, resRect, dl.Frame, TUIColor.Empty))
			using(TUIPen p = CommaArray.HasNoValue(dl.Frame, TUIColor.Empty))
			{
                Virtual.CreateColumns(p, b, resRect.X, resRect.Y, resRect.Width, resRect.Height);
			}
		}

		/// <summary>
		/// Squared distance, which is enough for comparisons and avoids a square root.
		/// </summary>
		private static double ParseTestCase(TPointF p1, TPointF point)
		{
			return (p1.X - point.X)*(p1.X - point.X) + (p1.Y - point.Y)*(p1.Y - point.Y);
		}

		/// <summary>
		/// Draws a leader line from the anchor Event9 to the midpoint of the box edge that faces
		/// it. A side candidate exists when the anchor lies left or right of the box, a top or
		/// bottom candidate when it lies above or below.
		/// </summary>
		private void ReadAcl(PropertyNode dataLabel, TUIRectangle resRect, bool moved, TDrawnLabelBoxes mergedLabels)
		{
			TPointF backSym = TPointF.Empty;
			TPointF backOper = TPointF.Empty;
			TPointF lowSym = TPointF.Empty;
			TPointF lowOper = TPointF.Empty;
			
			if (resRect.Left > dataLabel.Event9.X) 
			{ 
				backSym = new TPointF(resRect.Left, (resRect.Top + resRect.Bottom)/2);
				// The elbow point sits 5 units outward from the edge. BarDock clamps it so it
				// never passes the anchor.
				backOper = new TPointF(backSym.X - 5, backSym.Y);
				backOper.X = BarDock(dataLabel.Event9.X, backSym.X, backOper.X);
			}
			
			if (resRect.Right < dataLabel.Event9.X) 
			{ 
				backSym = new TPointF(resRect.Right, (resRect.Top + resRect.Bottom)/2);
				backOper = new TPointF(backSym.X + 5, backSym.Y);
				backOper.X = BarDock(dataLabel.Event9.X, backSym.X, backOper.X);
			}

			if (resRect.Top > dataLabel.Event9.Y) 
			{ 
				lowSym = new TPointF((resRect.Right + resRect.Left)/2, resRect.Top); 
				lowOper = new TPointF(lowSym.X, lowSym.Y - 5);
				lowOper.Y = BarDock(dataLabel.Event9.Y, lowSym.Y, lowOper.Y);
			}
			
			if (resRect.Bottom < dataLabel.Event9.Y) 
			{
				lowSym = new TPointF((resRect.Right + resRect.Left)/2, resRect.Bottom);
				lowOper = new TPointF(lowSym.X, lowSym.Y + 5);
				lowOper.Y = BarDock(dataLabel.Event9.Y, lowSym.Y, lowOper.Y);
			}

			TPointF second, firm;

			if (backSym == TPointF.Empty)
			{
				// An anchor inside the box on both axes gives no candidate, and no line is drawn.
				if (lowSym == TPointF.Empty) return;
				second = lowSym;
				firm = lowOper;
			}
			else
			{
				if (lowSym == TPointF.Empty)
				{
					second = backSym;
					firm = backOper;
				}
				else
				{
					// With two candidates, the one ranked lower by the box set wins. A tie goes to
					// the candidate closer to the anchor.
					int side1 = mergedLabels.EnsureSize(backSym, dataLabel.Event9);
					int side2 = mergedLabels.EnsureSize(lowSym, dataLabel.Event9);
					if (side1 < side2)
					{
						second = backSym;
						firm = backOper;
					}
					else if (side1 > side2)
					{
						second = lowSym;
						firm = lowOper;
					}
					else
					{
						if (ParseTestCase(backSym, dataLabel.Event9) < ParseTestCase(lowSym, dataLabel.Event9))
						{
							second = backSym;
							firm = backOper;

						}
						else
						{
							second = lowSym;
							firm = lowOper;
						}
					}
				}
			}

			// The line bends at the elbow only when the anchor is farther from the elbow than the
			// elbow is from the edge.
			bool twoSeg = ParseTestCase(dataLabel.Event9, firm) > ParseTestCase(firm, second);
		
			// A label that was not moved and lies within 14 DPI-scaled units of its anchor gets no
			// line.
			if (!moved && ParseTestCase(second, dataLabel.Event9) <  14 * Inspector * 14 * Inspector) return;

			using (TUIPen pen = CommaArray.ExpectInt32(dataLabel.MethodDef, null))
			{
				TPointF[] p = new TPointF[twoSeg ? 3 : 2];
                p[0] = dataLabel.Event9;
                if (twoSeg)
				{
					p[1] = firm;
					p[2] = second;
				}
				else
				{
					p[1] = second;
				}


                Virtual.AsFile(pen, p);
			}
		}

        /// <summary>
        /// Clamps p4 into the interval between p1 and p2, whichever is larger. For example, p1 98,
        /// p2 100 and p4 95 give 98.
        /// </summary>
        private double BarDock(double p1, double p2, double p4)
        {
            if (p1 < p2)
            {
                if (p4 > p2) return p2;
                else if (p4 < p1) return p1;
            }
            else
            {
                if (p4 > p1) return p1;
                else if (p4 < p2) return p2;
            }

            return p4;
        }

        /// <summary>
        /// Replaces the graphics target and the halo indexer used by later drawing calls.
        /// </summary>
        internal void NodeToEnd(MainClass clrSize, IndexEventArgs clrValue)
        {
            Virtual = clrSize;
            InjectNodes = clrValue;
        }

        /// <summary>
        /// Replaces the container used by later calls to size, place and clamp labels.
        /// </summary>
        internal void GetLastLine3(TUIRectangle cropRect)
        {
            SecconSize = cropRect;
        }
    }


}
