/*
 * Draws chart data labels and label-like text boxes onto a plot area (HmacLength), and optionally
 * a leader line from each data point to its label. Flipbit is the entry point: it draws standalone
 * labels through TestHint, then walks each series' points and calls MultipleLet for each one
 * through ShiftOverwrite. MultipleLet gets the text from HasModifier (which formats values through
 * LoadTestModule), measures and anchors it with WithCookie, may move it for automatic placement,
 * and then paints the frame, the text and the leader line. A per-series AttributesBag is shared by
 * every point of that series, so the earlier placements in the series are passed on to the later
 * ones.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds the series array and the object used for FlagVirtual adjustments; the drawing surface
	/// (CreateHandler) and the area rectangle (HmacLength) can be replaced after construction
	/// through AddTime and AddToSet.
	/// </summary>
	internal class ScrollBox: FnReader
	{
		/// <summary>
		/// Series data indexed by series number; every lookup in this class checks the index
		/// against Length before reading, so out-of-range indexes give no text rather than an
		/// exception.
		/// </summary>
		internal ChartSeries[] ChannelType;
        /// <summary>
        /// Used only inside MultipleLet, when either AtomicLong argument has FlagVirtual set;
        /// AddTime can replace it.
        /// </summary>
        private BookSearchItem Attachment;

        internal const double KeyElementEnd = 5;

        /// <summary>
        /// The first eight arguments go unchanged to the base class; only the series array and the
        /// BookSearchItem are stored here.
        /// </summary>
        internal ScrollBox(NestedEnum InsertMode, ExcelFile ParsedFile, SC_ACTION_TYPE Navigate, ExcelChart Compiler, TUIRectangle CommandRunner, FindByCommand PrecedingQuery, double RuntimeVersion, TChartOptions[] FieldCount, ChartSeries[] Restore, BookSearchItem Writes):base(InsertMode, ParsedFile, Navigate, Compiler, CommandRunner, PrecedingQuery, RuntimeVersion, FieldCount)
		{
			ChannelType = Restore;
            Attachment = Writes;
		}

        /// <summary>
        /// Draws standalone labels first, then the point labels of each series. The two AtomicLong
        /// arrays are not read here.
        /// </summary>
        internal void Flipbit(TDataLabel[] LayoutName, PrepareAck NamingStyle, AtomicLong[] IsPublic, AtomicLong[] Endtime)
        {
            // A label with LinkedTo other than DataLabel is not tied to a point, so it is drawn on
            // its own at its stored X/Y offset.
            if (LayoutName != null)
            {
                for (int i = 0; i < LayoutName.Length; i++)
                {
                    if (LayoutName[i].LinkedTo != TLinkOption.DataLabel)
                    {
                        TestHint(LayoutName[i]);
                    }
                }
            }

            // Each series gets a fresh AttributesBag, so placement state never carries over from
            // one series to the next.
            for (int i = 0; i < ChannelType.Length; i++)
            {
                // A null result means the series has no points to label, and the series is
                // skipped.
                WriterChoice cs = NamingStyle.HasValues(i, ChannelType[i].ChartOptionsIndex);
                if (cs == null) continue;

                AttributesBag originalSizes = new AttributesBag();

                // Defaults to one past the last point (Launched is the last index), which means no
                // backward pass unless a point below sets it.
                int startPositioningAtPointNumber = cs.Launched + 1;
                for (int j = 0; j <= cs.Launched; j++)
                {
                    CommandHandler point = cs[j];

                    if (point != null)
                    {
                        // The forward pass stops at the first point whose X is left of its
                        // ContextMock.Previous value. For example, with Launched = 4 and point 2
                        // meeting this test, points 0 and 1 are drawn forward, then points 4, 3
                        // and 2 are drawn backward.
                        if (point.ContextMock != null && point.ItemsAdded.X < point.ContextMock.Previous)
                        {
                            startPositioningAtPointNumber = j;
                            break;
                        }

                        ShiftOverwrite(i, point, originalSizes, j, true);
                    }
                }
                // KeyDown3 is called on the bag only when a backward pass will follow, between the
                // two passes.
                if (startPositioningAtPointNumber <= cs.Launched)
                {
                    originalSizes.KeyDown3();
                }

                // Null points reach ShiftOverwrite here too, because that method ignores them.
                for (int j = cs.Launched; j >= startPositioningAtPointNumber; j--)
                {
                    CommandHandler point = cs[j];
                    ShiftOverwrite(i, point, originalSizes, j, false);
                }
            }
        }

        /// <summary>
        /// Filters one point's label and forwards its geometry and anchor settings to MultipleLet.
        /// The final flag is true for the forward pass and false for the backward pass of Flipbit.
        /// </summary>
        private void ShiftOverwrite(int IsCompiling, CommandHandler CurrentValue, AttributesBag SourcePath, int Counter6, bool ResponseStatus)
        {
            // Deleted labels and labels whose SeriesIndex is past the series array are not drawn.
            if (CurrentValue != null && !CurrentValue.D2sLookupX.LabelOptions.Deleted && CurrentValue.D2sLookupX.SeriesIndex < ChannelType.Length)
            {
                TFlxChartFont drawFont = Normals.DefaultLabelFont;

                int seriesIndex = CurrentValue.D2sLookupX.SeriesIndex;
                // A negative SeriesIndex falls back to the loop's series number. The options index
                // below always comes from the loop's series, not from this value.
                if (seriesIndex < 0) seriesIndex = IsCompiling;

                // The point's own rectangle, anchor enums, anchor fractions, AtomicLong flags and
                // the point itself are passed through, so MultipleLet can do automatic placement
                // and draw a leader line.
                MultipleLet(CurrentValue.D2sLookupX, seriesIndex, ChannelType[IsCompiling].ChartOptionsIndex,
                    CurrentValue.StreamIdIndex, Counter6, CurrentValue.Sharded, CurrentValue.Subtype,
                    CurrentValue.FilenameRegex, CurrentValue.InField, CurrentValue.Chosen, CurrentValue,
                    CurrentValue.FnDo14, CurrentValue.ProxyAuthorize, drawFont, SourcePath, ResponseStatus);
            }
        }

        /// <summary>
        /// Builds the label text for one point. Collation is the series index, InitialCatalog is
        /// the chart options index, MySyntaxErrors is the point index, and ListenPort is the
        /// point's percentage. It returns null when nothing should be drawn, and MultipleLet then
        /// draws nothing.
        /// </summary>
        internal TRichString HasModifier(AtomicLong ListDatabases, TDataLabel BaseURI, int Collation, int InitialCatalog, int MySyntaxErrors, double ListenPort)
		{
			TChartType chartType = TChartType.Bar;
			// Bar is the fallback chart type. It matters only in LoadTestModule, where it decides
			// whether an #N/A value yields text.
			if (StagedEvents != null && InitialCatalog < StagedEvents.Length) chartType = StagedEvents[InitialCatalog].ChartType;

			// Only Manual and SeriesInfo produce text; any other data type gives null.
			switch (BaseURI.LabelOptions.DataType)
			{
				case TLabelDataValue.Manual:
                    // A manual label uses only its first stored value.
                    if (BaseURI.LabelValues == null || BaseURI.LabelValues.Length == 0) return null;
                    // Rich text is returned as is and keeps its own formatting; any other value is
                    // formatted with the label's NumberFormat.
                    TRichString richStr = BaseURI.LabelValues[0] as TRichString;
                    if (richStr != null)
                    {
                        return richStr;
                    }
                    else
                    {
                        return LoadTestModule(BaseURI.LabelValues[0], BaseURI.NumberFormat, chartType);
                    }
                case TLabelDataValue.SeriesInfo:
                    if (BaseURI.LinkedTo == TLinkOption.ChartTitle)
                    {
                        object title = null;
                        if (Collation >= 0 && Collation < ChannelType.Length) title = ChannelType[Collation].TitleValue;
                        // A label linked to the chart title shows the series title with an empty
                        // number format, or nothing when there is no title or the index is out of
                        // range.
                        if (title != null) return LoadTestModule(title, String.Empty, chartType);
                        return null;
                    }

                    // The parts are joined in a fixed order: series name, category, value,
                    // percentage. The separator goes in front of each part except the first, so
                    // ShowSeriesName and ShowValues with the default separator give "Name; 12".
                    TRichString separator = new TRichString("; ");
                    if (BaseURI.LabelOptions.Separator != null) separator = new TRichString(BaseURI.LabelOptions.Separator);

                    TRichString txt = null;
                    // Each part creates txt on first use and otherwise appends the separator, so
                    // the separator is added even if that part later turns out to have no text.
                    if (BaseURI.LabelOptions.ShowSeriesName)
                    {
                        if (txt == null) txt = new TRichString(); else txt += separator;
                        object title = null;
                        if (Collation >= 0 && Collation < ChannelType.Length) title = IconCache.SyncUpBase(ChannelType[Collation].TitleValue, ChannelType[Collation].SeriesNumber);
                        if (title != null)
                        {
                            string numberFormat = AttrRegSym.GetInnermost(String.Empty, null, ListDatabases);
                            TRichString titleText = LoadTestModule(title, numberFormat, chartType);
                            // A part whose formatting returns null makes the whole label null, not
                            // just that part.
                            if (titleText == null) return null;
                            txt += titleText;
                        }
                    }
                    if (BaseURI.LabelOptions.ShowCategories)
                    {
                        if (txt == null) txt = new TRichString(); else txt += separator;
                        if (Collation >= 0 && Collation < ChannelType.Length)
                        {
                            object[] cats = ChannelType[Collation].CategoriesValues;
                            object cat = null;
                            if (cats != null)
                            {
                                // When the series has cached category values, the point index
                                // selects one; an index out of range leaves the category null and
                                // adds nothing.
                                if (MySyntaxErrors >= 0 && MySyntaxErrors < cats.Length) cat = cats[MySyntaxErrors];
                            }
                            else
                            {
                                // Without cached categories, the category text is fetched through
                                // EofHandler for this point; the returned color is not used.
                                string celCat;
                                TUIColor fntColor = TUIColor.Empty;
                                EofHandler.BookmarkAdded(ListDatabases, MySyntaxErrors, 1, out fntColor, out celCat);
                                cat = celCat;
                            }

                            if (cat != null)
                            {
                                string catFormat = null;
                                string[] catFormats = ChannelType[Collation].CategoriesFormats;
                                if (catFormats != null && MySyntaxErrors >= 0 && MySyntaxErrors < catFormats.Length) catFormat = catFormats[MySyntaxErrors];

                                string numberFormat = null;
                                // When percentages are shown, the category and value number
                                // formats stay null, and the percent part below uses the label's
                                // own format.
                                if (!BaseURI.LabelOptions.ShowPercents) numberFormat = AttrRegSym.GetInnermost(BaseURI.NumberFormat, catFormat, ListDatabases);

                                TRichString catText = LoadTestModule(cat, numberFormat, chartType);
                                if (catText == null) return null;
                                txt += catText;
                            }
                        }
                    }
                    
                    bool showValues = BaseURI.LabelOptions.ShowValues;
                    // The value is also formatted when only percentages are shown and the
                    // percentage is exactly 0. A null result then suppresses the whole label, even
                    // though the value itself is appended only when ShowValues is set.
                    if (showValues || (BaseURI.LabelOptions.ShowPercents && ListenPort == 0))
                    {
                        // The separator is added only when the value will actually be appended.
                        if (showValues)
                        {
                            if (txt == null) txt = new TRichString(); else txt += separator;
                        }
                        if (Collation >= 0 && Collation < ChannelType.Length)
                        {
                            object[] values = ChannelType[Collation].DataValues; 
                            if (values != null && MySyntaxErrors >= 0 && MySyntaxErrors < values.Length)
                            {
                                string format = null;
                                string[] valueFormats = ChannelType[Collation].DataFormats;
                                if (valueFormats != null && MySyntaxErrors >= 0 && MySyntaxErrors < valueFormats.Length) format = valueFormats[MySyntaxErrors];

                                string numberFormat = null;
                                if (!BaseURI.LabelOptions.ShowPercents) numberFormat = AttrRegSym.GetInnermost(BaseURI.NumberFormat, format, ListDatabases);

                                TRichString valueText = LoadTestModule(values[MySyntaxErrors], numberFormat, chartType);
                                if (valueText == null) return null;
                                if (showValues) txt += valueText;
                            }
                        }
                    }

                    // The percentage always comes last and is formatted from ListenPort, a
                    // fraction such as 0.25.
                    if (BaseURI.LabelOptions.ShowPercents)
                    {
                        // When categories are shown without values, the percentage goes on a new
                        // line instead of after the separator. For example, category "East" with
                        // percentage 0.25 gives "East", a newline, then "25%" under the default
                        // format.
                        if (txt == null) txt = new TRichString();
                        else if (BaseURI.LabelOptions.ShowCategories && !BaseURI.LabelOptions.ShowValues) txt += new TRichString("\n");
                        else txt += separator;

                        string numberFormat = AttrRegSym.GetInnermost(BaseURI.NumberFormat, null, ListDatabases);
                        // With no label number format, the percentage defaults to "0%", so 0.25
                        // shows as 25%.
                        if (numberFormat == null || numberFormat.Length == 0) numberFormat = "0%";
                        TRichString valueText = LoadTestModule(ListenPort, numberFormat, chartType);
                        if (valueText == null) return null;
                        txt += valueText; 
                    }

                    return txt;
				// Any other data type gives no label text.
				default:
					return null;
			}
		}

        /// <summary>
        /// Formats one label value and returns null when it should not be shown. Empty cells follow
        /// the chart's PlotEmptyCells setting, and error values depend on the chart type. The color
        /// produced by FormatValue is discarded.
        /// </summary>
        private TRichString LoadTestModule(object IsFiltering, string MenuOrder, TChartType CompiledType)
        {
            TUIColor FontC = TUIColor.Empty;
            bool IsBarBubble = CompiledType == TChartType.Bar;
            // For an empty value, NotPlotted hides the label and Zero shows 0 in the given format;
            // any other setting falls through and formats the null itself.
            if (IsFiltering == null)
            {
                switch (Normals.PlotEmptyCells)
                {
                    case TPlotEmptyCells.NotPlotted:
                        return null;

                    case TPlotEmptyCells.Zero:
                        return TFlxNumberFormat.FormatValue(0, MenuOrder, ref FontC, Joins);
                }
            }
            // For an error value, #N/A hides the label unless the chart type is Bar, in which case
            // it falls through and formats the error. Every other error shows as 0.
            if (IsFiltering is TFlxFormulaErrorValue)
            {
                TFlxFormulaErrorValue err = (TFlxFormulaErrorValue)IsFiltering;
                if (err == TFlxFormulaErrorValue.ErrNA)
                {
                    if (!IsBarBubble) return null;
                }
                else
                {
                    return TFlxNumberFormat.FormatValue(0, MenuOrder, ref FontC, Joins);
                }
            }

            return TFlxNumberFormat.FormatValue(IsFiltering, MenuOrder, ref FontC, Joins);
        }

        /// <summary>
        /// Returns a rectangle of the given width and height, whose top-left is offset into
        /// HmacLength by the label's TextOptions X and Y in 1/4000 units of the area size. For
        /// example, Width 800 and X 1000 give Left + 200.
        /// </summary>
        TUIRectangle ParseColor(TDataLabel IsSerializable, double EventId, double OnMono)
        {
            TDataLabelPosition pos = IsSerializable.LabelOptions.Position;

            return new TUIRectangle(this.HmacLength.Left + (this.HmacLength.Width * IsSerializable.TextOptions.X) / 4000.0,
                this.HmacLength.Top + (this.HmacLength.Height * IsSerializable.TextOptions.Y) / 4000.0, EventId, OnMono);
        }


        #region Static Methods

        /// <summary>
        /// A label's default width is one fifth of the reference width; for example, 500 gives 100.
        /// </summary>
        internal static double GetDimensions(TUIRectangle IsImport)
        {
            return IsImport.Width / 5.0;
        }

        /// <summary>
        /// Uses the same 1/4000 offset as ParseColor, with a width of one fifth of the rectangle
        /// and its full height.
        /// </summary>
        internal static TUIRectangle GetUtcOffset(TUIRectangle IsVirtualCall, TDataLabel Truncated)
        {
            return new TUIRectangle(IsVirtualCall.Left + (IsVirtualCall.Width * Truncated.TextOptions.X) / 4000.0,
                IsVirtualCall.Top + (IsVirtualCall.Height * Truncated.TextOptions.Y) / 4000.0, GetDimensions(IsVirtualCall), IsVirtualCall.Height);
        }

        /// <summary>
        /// Moves the point's StreamIdIndex by a manual offset and clamps it inside BottomFrames.
        /// Only the MDPARENT mode is handled, and it returns true only when it has moved the point.
        /// The offset is Details times KeyToken's width times X1/1000; for example, 1 × 400 ×
        /// 250/1000 = 100.
        /// </summary>
        internal static bool ProcessGuards(TUIRectangle BottomFrames, TUIRectangle KeyToken, CommandHandler RequestEmail, bool DateTimeField, double Details, double FubuRequest)
        {
            TChartLabelPosition pos = RequestEmail.D2sLookupX.TextOptions.Position;
            switch (pos.TopLeftMode)
            {
                case TChartLabelPositionMode.MDPARENT:
                    // When DateTimeField is true, MDPARENT is not applied and the caller is told
                    // nothing moved.
                    if (DateTimeField) return false;
                    RequestEmail.StreamIdIndex.X += Details * KeyToken.Width * pos.X1 / 1000.0;

                    // X is clamped to the left and right edges of BottomFrames, and Y to its top
                    // and bottom edges, so the moved point cannot leave that rectangle.
                    if (RequestEmail.StreamIdIndex.X < BottomFrames.X) RequestEmail.StreamIdIndex.X = BottomFrames.X;
                    if (RequestEmail.StreamIdIndex.X > BottomFrames.Right) RequestEmail.StreamIdIndex.X = BottomFrames.Right;

                    RequestEmail.StreamIdIndex.Y += FubuRequest * KeyToken.Height * pos.Y1 / 1000.0;

                    if (RequestEmail.StreamIdIndex.Y < BottomFrames.Y) RequestEmail.StreamIdIndex.Y = BottomFrames.Y;
                    if (RequestEmail.StreamIdIndex.Y > BottomFrames.Bottom) RequestEmail.StreamIdIndex.Y = BottomFrames.Bottom;

                    return true;

                // Every other mode leaves the point untouched.
                case TChartLabelPositionMode.MDFX:
                case TChartLabelPositionMode.MDABS:
                case TChartLabelPositionMode.MDKTH:
                case TChartLabelPositionMode.MDCHART:
                default:
                    return false;
            }
        }

        #endregion

        /// <summary>
        /// Draws a label that belongs to no data point. Null labels are skipped, and so are labels
        /// marked deleted.
        /// </summary>
        internal void TestHint(TDataLabel FileFound)
        {
            if (FileFound == null) return;
            if (FileFound.LabelOptions != null && FileFound.LabelOptions.Deleted) return;

            // The label is positioned from its stored offset and given the plot area's size as a
            // starting size.
            TUIRectangle r = ParseColor(FileFound, this.HmacLength.Width, this.HmacLength.Height);
            // The width is stretched to reach the right edge of the area. MultipleLet may still
            // replace the width and height, depending on the two enum values passed to it.
            r.Width = this.HmacLength.Right - r.Left;

            AttributesBag originalSizes = new AttributesBag();
            // Options index 0, no point and a fresh AttributesBag are passed, so no automatic
            // placement or leader line applies to this label.
            MultipleLet(FileFound, FileFound.SeriesIndex, 0, r, 0, 0,
                ThisVariable.BufferStream, DirtyFlagMap.SearchRaw, 0, 0, null, null, null, null, originalSizes, true);
        }

        /// <summary>
        /// Lays out and paints one label. RelativePath is the anchor rectangle;
        /// ResultString/LongPrimitiveN choose the horizontal/vertical anchor, with
        /// Initializers/Unique as the fractions. OhlohProject is the data point (null for
        /// standalone labels), PublishedDate holds the placement state shared across the series,
        /// and AddAnnotations is the pass direction from Flipbit.
        /// </summary>
        internal void MultipleLet(TDataLabel IsRetryable, int StaticName, int ErrorOutput, TUIRectangle RelativePath, int KnownKeys, double FirstChild, ThisVariable ResultString, DirtyFlagMap LongPrimitiveN, double Initializers, double Unique, CommandHandler OhlohProject, AtomicLong LibraryVersion, AtomicLong Transient, TFlxChartFont ElementTrie, AttributesBag PublishedDate, bool AddAnnotations)
        {
            if (IsRetryable == null) return;

            int angleSafe = 0;

            // Unless the given anchor kinds say to keep them, the width becomes one fifth of the
            // area's width and the height becomes the area's full height.
            if (ResultString != ThisVariable.TicketType) RelativePath.Width = GetDimensions(this.HmacLength);
            if (LongPrimitiveN != DirtyFlagMap.ConvStack) RelativePath.Height = this.HmacLength.Height;

            THFlxAlignment HAlign = THFlxAlignment.center;
            TVFlxAlignment VAlign = TVFlxAlignment.center;
            // Without TextOptions the label is centered both ways with no rotation.
            if (IsRetryable.TextOptions != null)
            {
                HAlign = IsRetryable.TextOptions.HAlign;
                VAlign = IsRetryable.TextOptions.VAlign;
                angleSafe = IsRetryable.TextOptions.Rotation;
            }

            bool RevertIt;
            TUIFont FFnt;
            TUITextDecoration textDecoration;
            // The label's own font wins. Otherwise the font passed in is used, and failing that
            // the default label font; in each case the size is scaled by FactoryLock.
            if (IsRetryable.TextOptions != null && IsRetryable.TextOptions.Font != null)
            {
                FFnt = EnqueuedKeys.FindTypeMapFor(IsRetryable.TextOptions.Font.Font, IsRetryable.TextOptions.Font.Scale * FactoryLock);
                textDecoration = ExcelFont.ConvertTextDecoration(IsRetryable.TextOptions.Font.Font);
            }
            else
            {
                // Both the default font and the passed font are chosen only here, so they never
                // override a label that has its own font.
                TFlxChartFont drawFont = Normals.DefaultLabelFont;
                if (ElementTrie != null) drawFont = ElementTrie;

                FFnt = EnqueuedKeys.FindTypeMapFor(drawFont.Font, drawFont.Scale * FactoryLock);  
                textDecoration = ExcelFont.ConvertTextDecoration(drawFont.Font);
            }

            // The text is built with a null AtomicLong, so categories that have no cached values
            // are fetched through EofHandler with a null first argument. Null text means nothing
            // is drawn, not even the frame.
            Create rotated = new Create(HasModifier(null, IsRetryable, StaticName, ErrorOutput, KnownKeys, FirstChild), TFlxReadingOrder.Context);
            if (rotated.Logged == null) return;
            bool doubleRot;
            // The stored rotation becomes an angle in degrees, which is turned into radians for
            // the cosine and sine reused by every layout call below.
            double rot = TextEngine.DropCollection(angleSafe, out doubleRot, false);
            double cosRot = Math.Cos(rot * Math.PI / 180);
            double sinRot = Math.Sin(rot * Math.PI / 180);

            HtmlStylizer r = HtmlStylizer.Event7;
            Errors p = Errors.Position1;

            TextEngine.ProcessReceive(HAlign, ref r, out RevertIt);
            TextEngine.ResetDbType(VAlign, rot, ref p);


            TUISize size;
            OPWrapper1 FEvents;
            Health paintOrder;
            // Measures the text into lines; with no lines the label is abandoned before any
            // painting.
            AdHocHandler.GetDescription(CreateHandler, EnqueuedKeys, FactoryLock, RelativePath, 0, true, rot, doubleRot, rotated, FFnt, null, out size, out FEvents, out paintOrder);

            if (FEvents.Count <= 0) return; //Sort of "error"...
            double[] dMaxLength, dCurrentChar;
            double extraX, extraY;

            TUIRectangle unRotatedR;

            // Anchors the text box at RelativePath and returns the offsets needed to move the box
            // onto the shifted anchor.
            WithCookie(ref RelativePath, ResultString, LongPrimitiveN, Initializers, Unique, VAlign, RevertIt, rotated, doubleRot, rot, cosRot, sinRot, size, FEvents, ref r, p,
                       out dMaxLength, out dCurrentChar, out unRotatedR, out extraX, out extraY);
            AdHocHandler.Homogenize(ref unRotatedR, dMaxLength, dCurrentChar, extraX, extraY);
            // Homogenize has already applied the offsets, so they are reset and cannot be applied
            // twice.
            extraX = 0; extraY = 0;

            bool usePlacementRectangle = false;
            TDataLabelPosition constraint = IsRetryable.LabelOptions.Position;
            // With automatic placement, when any corner of the box falls outside the angle range
            // seen from the point's ContextMock origin, the layout is redone from
            // ContextMock.OrderID, using that object's own anchor kinds and fractions.
            if (RewriteOutput(constraint) && OhlohProject != null && OhlohProject.ContextMock != null && !TestMapReduce(unRotatedR, OhlohProject.ContextMock.Previous, OhlohProject.ContextMock.Halted, OhlohProject.ContextMock.RxNull, OhlohProject.ContextMock.Locality, OhlohProject.ContextMock.NoAccessors))
            {
                usePlacementRectangle = true;
                RelativePath = OhlohProject.ContextMock.OrderID;
                if (ResultString != ThisVariable.TicketType) RelativePath.Width = GetDimensions(this.HmacLength);
                if (LongPrimitiveN != DirtyFlagMap.ConvStack) RelativePath.Height = this.HmacLength.Height;
                WithCookie(ref RelativePath, OhlohProject.ContextMock.DontCare, OhlohProject.ContextMock.LocalFilePath,
                            OhlohProject.ContextMock.IgnoreIfNull, OhlohProject.ContextMock.Operations, VAlign, RevertIt, rotated, doubleRot, rot, cosRot, sinRot, size, FEvents, ref r, p,
                            out dMaxLength, out dCurrentChar, out unRotatedR, out extraX, out extraY);
                AdHocHandler.Homogenize(ref unRotatedR, dMaxLength, dCurrentChar, extraX, extraY);
                extraX = 0; extraY = 0;
            }

            bool repositionedX = false;
            // The shared bag is asked for a shift only when placement used the alternate rectangle
            // and the bag accepts the current box.
            if (RewriteOutput(constraint) && PublishedDate.WithDialect() && usePlacementRectangle && PublishedDate.ResetDatabase(unRotatedR))
            {
                // The shift is then clamped so that the box stays inside HmacLength. For example,
                // with HmacLength.X = 10, box X = 15 and extraX = −8, the result would be 7, so
                // extraX becomes −5.
                PublishedDate.ReferenceLocal(OhlohProject.ContextMock.Previous, OhlohProject.ContextMock.Halted, unRotatedR, out extraX,
                    out extraY, AddAnnotations);

                if (unRotatedR.X + extraX < this.HmacLength.X)
                {
                    extraX = this.HmacLength.X - unRotatedR.X;
                }

                if (unRotatedR.Y + extraY < this.HmacLength.Y)
                {
                    extraY = this.HmacLength.Y - unRotatedR.Y;
                }

                if (unRotatedR.Right + extraX > this.HmacLength.Right)
                {
                    extraX = this.HmacLength.Right - unRotatedR.Right;
                }

                if (unRotatedR.Bottom + extraY > this.HmacLength.Bottom)
                {
                    extraY = this.HmacLength.Bottom - unRotatedR.Bottom;
                }

                // The anchor and the box move by the same clamped shift, and repositionedX is set
                // so that a leader line is not suppressed for being too short.
                RelativePath.X += extraX;
                RelativePath.Y += extraY;

                repositionedX = true;
                AdHocHandler.Homogenize(ref unRotatedR, dMaxLength, dCurrentChar, extraX, extraY);
                extraX = 0; extraY = 0;
            }

            // The final box is handed to the shared bag before anything is drawn.
            PublishedDate.Described(unRotatedR);
            // The FlagVirtual adjustment changes both the anchor and the laid-out box and its line
            // metrics, so it has to come before any painting.
            if ((LibraryVersion != null && LibraryVersion.FlagVirtual) || (Transient != null && Transient.FlagVirtual))
            {
                double cosLx = cosRot;
                double sinLx = sinRot;

                Attachment.WithVariables(LibraryVersion, Transient, ref RelativePath);
                Attachment.DispatchCommit(LibraryVersion, Transient, ref unRotatedR, ref dMaxLength, ref dCurrentChar, FEvents, cosLx, sinLx);
            }

            // The frame is painted first, so the text is drawn over it; with no TextColor the text
            // is black.
            ResetLine(unRotatedR, IsRetryable);
            TUIColor fntColor = Colors.Black;
            if (IsRetryable.TextOptions != null && IsRetryable.TextOptions.TextColor != null) fntColor = IsRetryable.TextOptions.TextColor.FgColor;

            // Text drawing sits between GetMemberMap and BlockAndBail on the surface, and the two
            // calls must stay paired around it.
            CreateHandler.GetMemberMap();
            AdHocHandler.HandleLineEnd(Joins, CreateHandler, EnqueuedKeys, FactoryLock, true, ref RelativePath, ref this.HmacLength, ref RelativePath, ref unRotatedR, 0, HAlign, VAlign,
                rot, fntColor, new MyWrapper(TFlxFontStyles.None), rotated, size, FEvents, FFnt, textDecoration, paintOrder, dMaxLength, dCurrentChar, 1);

            CreateHandler.BlockAndBail();



            // A leader line is drawn only for points that request one (EventStreamId), and, under
            // automatic placement, only when the alternate rectangle was used.
            if (OhlohProject != null && OhlohProject.EventStreamId && (!RewriteOutput(constraint) || usePlacementRectangle))
            {
                PutBlobImpl(OhlohProject, unRotatedR, repositionedX, PublishedDate);
            }
        }

        /// <summary>
        /// AutoPie and Automatic are the two positions treated as automatic placement.
        /// </summary>
        private bool RewriteOutput(TDataLabelPosition SigningHost)
        {
            return (SigningHost == TDataLabelPosition.AutoPie || SigningHost == TDataLabelPosition.Automatic);
        }

        /// <summary>
        /// Lays out the text box at Global and shifts Global by the chosen anchor: full width or
        /// height, half of it, or a given fraction of it. It outputs in EncodeMessage and
        /// ArrayIndex the offsets that move the laid-out box onto the shifted anchor.
        /// </summary>
        private void WithCookie(ref TUIRectangle Global, ThisVariable Producers, DirtyFlagMap IsInt32, double IsAddOn, double NameFullPath, TVFlxAlignment MessagesSent, bool MinLevel, Create NullableEnum, bool LastResult, double UselessOption1, double JobFiles, double IsOver9000, TUISize Database, OPWrapper1 StatsPeriodSec, ref HtmlStylizer Relation, Errors ValueIndex, out double[] MaxLength, out double[] CurrentChar, out TUIRectangle UrlPathSegment, out double EncodeMessage, out double ArrayIndex)
        {
            UrlPathSegment = AdHocHandler.JoinInto(out MaxLength, out CurrentChar, NullableEnum, ValueIndex, ref Relation, 0, UselessOption1, Global, 0, Database, MinLevel, LastResult, JobFiles, IsOver9000, StatsPeriodSec, Joins.Linespacing, MessagesSent, false);
            // Pads the measured box by 2.5 horizontally and 1.25 vertically before any anchoring,
            // so the frame does not touch the text.
            UrlPathSegment.Inflate(2.5, 1.25);
            EncodeMessage = 0;
            // The offset is computed before Global moves. With Global.Left = 100, box Left = 98
            // and Width = 40 under Cookietype, EncodeMessage = 100 − 98 − 20 = −18 and Global.X
            // becomes 80, so the box's Left plus EncodeMessage equals the new Global.X.
            switch (Producers)
            {
                case ThisVariable.ConsumerKey:
                    EncodeMessage = Global.Left - UrlPathSegment.Left - UrlPathSegment.Width;
                    Global.X -= UrlPathSegment.Width;
                    break;

                case ThisVariable.Cookietype:
                    EncodeMessage = Global.Left - UrlPathSegment.Left - UrlPathSegment.Width / 2;
                    Global.X -= UrlPathSegment.Width / 2;
                    break;

                default:
                    // Any other anchor uses the fraction IsAddOn: 0 keeps the anchor at the left
                    // and 1 behaves like the full-width case.
                    EncodeMessage = Global.Left - UrlPathSegment.Left - UrlPathSegment.Width * IsAddOn;
                    Global.X -= UrlPathSegment.Width * IsAddOn;
                    break;
            }

            ArrayIndex = 0;
            // The vertical anchor follows the same rule with Height, using NameFullPath as the
            // fraction.
            switch (IsInt32)
            {
                case DirtyFlagMap.TypeArgsSym:
                    ArrayIndex = Global.Top - UrlPathSegment.Top - UrlPathSegment.Height;
                    Global.Y -= UrlPathSegment.Height;
                    break;

                case DirtyFlagMap.StateCounter:
                    ArrayIndex = Global.Top - UrlPathSegment.Top - UrlPathSegment.Height / 2;
                    Global.Y -= UrlPathSegment.Height / 2;
                    break;

                default:
                    ArrayIndex = Global.Top - UrlPathSegment.Top - UrlPathSegment.Height * NameFullPath;
                    Global.Y -= UrlPathSegment.Height * NameFullPath;
                    break;
            }
        }



        /// <summary>
        /// Returns true only when all four corners of the rectangle lie strictly inside the angle
        /// range (UseXmlEncoding, IsEmptyTag) as seen from the point (TextAlignment, MaxColor). It
        /// fails at the first corner outside the range.
        /// </summary>
        public static bool TestMapReduce(TUIRectangle OptAttributes, double TextAlignment, double MaxColor, double Binding, double UseXmlEncoding, double IsEmptyTag)
        {
            if (!OnDelete(TextAlignment, MaxColor, OptAttributes.Left, OptAttributes.Top, UseXmlEncoding, IsEmptyTag)) return false; //Test angle to left, top.
            if (!OnDelete(TextAlignment, MaxColor, OptAttributes.Right, OptAttributes.Top, UseXmlEncoding, IsEmptyTag)) return false; //Test angle to right, top.
            if (!OnDelete(TextAlignment, MaxColor, OptAttributes.Left, OptAttributes.Bottom, UseXmlEncoding, IsEmptyTag)) return false; //Test angle to left, bottom.
            if (!OnDelete(TextAlignment, MaxColor, OptAttributes.Right, OptAttributes.Bottom, UseXmlEncoding, IsEmptyTag)) return false; //Test angle to right, bottom.

            return true;
        }

        /// <summary>
        /// A corner that lies exactly on the origin has no direction, so it counts as outside.
        /// </summary>
        private static bool OnDelete(double AuthorName, double FavoriteFlavor, double IsSynthetic, double OpenId, double ContentVisible, double MinusOne)
        {
            if (AuthorName == IsSynthetic && FavoriteFlavor == OpenId) return false;

            // The Atan2 angle is moved by whole turns towards the range before the strict bounds
            // test; an angle sitting exactly on a bound fails.
            double angle = ParseStub(Math.Atan2(OpenId - FavoriteFlavor, IsSynthetic - AuthorName), ContentVisible, MinusOne);
            return (angle > ContentVisible && angle < MinusOne);
        }
        /// <summary>
        /// Adds 2π while the value is below the lower bound, then subtracts 2π while it is above
        /// the upper bound. For a range narrower than a full turn it can still end below the bound;
        /// for example, −π/2 against (0, π) rises to 3π/2 and drops back to −π/2.
        /// </summary>
        private static double ParseStub(double PostComments, double Variadic, double InferenceScore)
        {
            double res = PostComments;
            while (res < Variadic) res += 2 * Math.PI;
            while (res > InferenceScore) res -= 2 * Math.PI;
            return res;
        }


        /// <summary>
        /// Fills and outlines the label's frame over the given box. The brush and the pen are both
        /// built from the label's Frame and disposed after the single draw call.
        /// </summary>
        private void ResetLine(TUIRectangle CustomErrors, TDataLabel IfToken)
        {
            using (TUIBrush br = AttrRegSym.SwitchMode7(this.CreateHandler, Joins, CustomErrors, IfToken.Frame, TUIColor.Empty))
            {
                using (TUIPen pen = EofHandler.HandleCreated(IfToken.Frame, TUIColor.Empty))
                {
                    CreateHandler.ProcessObject(pen, br, CustomErrors.X, CustomErrors.Y, CustomErrors.Width, CustomErrors.Height);
                }
            }
        }

        /// <summary>
        /// Squared distance, which is enough for comparisons; (0,0) to (3,4) gives 25.
        /// </summary>
        private static double ValidateUrl(TPointF WaitingForLock, TPointF ImportFromFile)
        {
            return (WaitingForLock.X - ImportFromFile.X) * (WaitingForLock.X - ImportFromFile.X) + (WaitingForLock.Y - ImportFromFile.Y) * (WaitingForLock.Y - ImportFromFile.Y);
        }

        /// <summary>
        /// Draws a leader line from the data point (ItemsAdded) to the label box. A candidate is
        /// taken from the midpoint of whichever box edge faces the point horizontally, and likewise
        /// vertically; each comes with an elbow 5 units toward the point, clamped so the elbow
        /// stays between the point and the edge.
        /// </summary>
        private void PutBlobImpl(CommandHandler Criteria, TUIRectangle ChangeSets, bool BaseClassValue, AttributesBag JoinConditions)
        {
            TPointF closest = TPointF.Empty;
            TPointF iconPos = TPointF.Empty;
            TPointF closestY = TPointF.Empty;
            TPointF iconPosY = TPointF.Empty;

            // A box to the right of the point connects at its left edge; the two X tests are
            // exclusive, so at most one horizontal candidate is set. The vertical tests below work
            // the same way.
            if (ChangeSets.Left > Criteria.ItemsAdded.X)
            {
                closest = new TPointF(ChangeSets.Left, (ChangeSets.Top + ChangeSets.Bottom) / 2);
                iconPos = new TPointF(closest.X - 5, closest.Y);
                iconPos.X = ShouldBeTrue(Criteria.ItemsAdded.X, closest.X, iconPos.X);
            }

            if (ChangeSets.Right < Criteria.ItemsAdded.X)
            {
                closest = new TPointF(ChangeSets.Right, (ChangeSets.Top + ChangeSets.Bottom) / 2);
                iconPos = new TPointF(closest.X + 5, closest.Y);
                iconPos.X = ShouldBeTrue(Criteria.ItemsAdded.X, closest.X, iconPos.X);
            }

            if (ChangeSets.Top > Criteria.ItemsAdded.Y)
            {
                closestY = new TPointF((ChangeSets.Right + ChangeSets.Left) / 2, ChangeSets.Top);
                iconPosY = new TPointF(closestY.X, closestY.Y - 5);
                iconPosY.Y = ShouldBeTrue(Criteria.ItemsAdded.Y, closestY.Y, iconPosY.Y);
            }

            if (ChangeSets.Bottom < Criteria.ItemsAdded.Y)
            {
                closestY = new TPointF((ChangeSets.Right + ChangeSets.Left) / 2, ChangeSets.Bottom);
                iconPosY = new TPointF(closestY.X, closestY.Y + 5);
                iconPosY.Y = ShouldBeTrue(Criteria.ItemsAdded.Y, closestY.Y, iconPosY.Y);
            }

            TPointF selectedPoint;
            TPointF select;


            // When the point is inside the box's span on both axes there is no candidate and
            // nothing is drawn.
            if (closest == TPointF.Empty)
            {
                if (closestY == TPointF.Empty) return;
                selectedPoint = closestY;
                select = iconPosY;
            }
            else if (closestY != TPointF.Empty)
            {
                // When both candidates exist, the shared bag's lower score wins; a tie is broken
                // by the smaller squared distance to the point, and the vertical candidate wins if
                // that is also tied.
                int pX = JoinConditions.DownloadText(closest, Criteria.ItemsAdded);
                int pY = JoinConditions.DownloadText(closestY, Criteria.ItemsAdded);

                if (pX < pY)
                {
                    selectedPoint = closest;
                    select = iconPos;
                }
                else if (pX > pY)
                {
                    selectedPoint = closestY;
                    select = iconPosY;
                }
                else if (ValidateUrl(closest, Criteria.ItemsAdded) < ValidateUrl(closestY, Criteria.ItemsAdded))
                {
                    selectedPoint = closest;
                    select = iconPos;
                }
                else
                {
                    selectedPoint = closestY;
                    select = iconPosY;
                }
            }
            else
            {
                selectedPoint = closest;
                select = iconPos;
            }

            // An elbow is used only when the point is farther from the elbow than the elbow is
            // from the edge; otherwise a straight line is drawn.
            bool xy = ValidateUrl(Criteria.ItemsAdded, select) > ValidateUrl(select, selectedPoint);

            // Unless the label was shifted, no line is drawn when the edge midpoint is within 14
            // units of the point, scaled by FactoryLock.
            if (!BaseClassValue && ValidateUrl(selectedPoint, Criteria.ItemsAdded) < 14 * 14 * FactoryLock * FactoryLock) return;

            using (TUIPen pen = EofHandler.ThenHasOne(Criteria.Success, null))
            {
                // The line always starts at the data point and ends at the edge midpoint, with the
                // elbow in between when one is used.
                TPointF[] points = new TPointF[xy ? 3 : 2];
                points[0] = Criteria.ItemsAdded;
                if (xy)
                {
                    points[1] = select;
                    points[2] = selectedPoint;
                }
                else
                {
                    points[1] = selectedPoint;
                }
                CreateHandler.SetTagCache(pen, points);
            }
        }

        /// <summary>
        /// Clamps ImageSize into the interval between the two bounds, in either order. For example,
        /// (10, 20, 25) gives 20, (10, 20, 5) gives 10, and (30, 20, 15) gives 20.
        /// </summary>
        private double ShouldBeTrue(double AnyElement, double EmptyMember, double ImageSize)
        {
            if (AnyElement < EmptyMember)
            {
                if (ImageSize > EmptyMember)
                {
                    return EmptyMember;
                }
                else if (ImageSize < AnyElement)
                {
                    return AnyElement;
                }
            }
            else
            {
                if (ImageSize > AnyElement)
                {
                    return AnyElement;
                }
                else if (ImageSize < EmptyMember)
                {
                    return EmptyMember;
                }
            }

            return ImageSize;

        }

        /// <summary>
        /// Replaces the drawing surface and the FlagVirtual helper used by later drawing calls.
        /// </summary>
        internal void AddTime(SC_ACTION_TYPE Evaluating, BookSearchItem RememberMe)
        {
            this.CreateHandler = Evaluating;
            this.Attachment = RememberMe;
        }

        /// <summary>
        /// Sets the area that all positioning, default sizes and shift clamping are measured
        /// against; it has to be set before labels are drawn.
        /// </summary>
        internal void AddToSet(TUIRectangle IsSane)
        {
            HmacLength = IsSane;
        }
    }
}
