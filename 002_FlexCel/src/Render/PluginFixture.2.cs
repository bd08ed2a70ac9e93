/*
 * Draws the contents of one spreadsheet cell and any text that spills across its neighbours.
 * ParseType is the per-cell entry point: it expands merged ranges, reads the cell value and its
 * effective format, and works out alignment, rotation, indentation and conditional-format
 * decorations. It may recurse, either into the top-left cell of a merge or into the nearest
 * neighbour whose text flows over this cell. RequestImage then measures the text, shrinks it or
 * replaces it with "#" when it does not fit, widens the clip through MinLength, and draws. The
 * MdPinvokeImpl flag, read throughout, mirrors horizontal geometry so that positions are measured
 * from the right edge.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.Contracts;
using System.Globalization;

namespace FlexCel.Render
{
#region Private class
    internal partial class PluginFixture: Conference
    {

        /// <summary>
        /// Builds the column heading label. When EllipseOffset.OptionsR1C1 is set it is the plain
        /// number; otherwise it is the letter code from TCellAddress.EncodeColumn, so column 28
        /// gives "28" or "AB". The label has no rich-text runs.
        /// </summary>
        private FlexCel.Core.TRichString GetCallstack(int DoubleNull)
        {
            return new FlexCel.Core.TRichString(EllipseOffset.OptionsR1C1 ? DoubleNull.ToString(CultureInfo.CurrentCulture) : FlexCel.Core.TCellAddress.EncodeColumn(DoubleNull), 
                RealTimer.TestUpload<FlexCel.Core.TRTFRun>(), BlockIdPrefix);
        }

        /// <summary>
        /// Builds the row heading label from the row number, formatted with the current culture and
        /// with no rich-text runs.
        /// </summary>
        private FlexCel.Core.TRichString AddEntryMethod(int LocalEndPoint)
        {
            return new FlexCel.Core.TRichString(LocalEndPoint.ToString(CultureInfo.CurrentCulture), FlexCel.Core.RealTimer.TestUpload<FlexCel.Core.TRTFRun>(), BlockIdPrefix);
        }

        /// <summary>
        /// Measures text through MonoSymbolFile.ReplaceItem, using this instance's graphics
        /// (NeverVerify), font helper (EncryptionKey) and scale (FlagSynthetic).
        /// </summary>
        private TUISize LocalTimeTest(TUIFont DataForSpan, TTextAndUnicodeInfo CanRead, out double NewLineType)
        {
            return MonoSymbolFile.ReplaceItem(NeverVerify, EncryptionKey, FlagSynthetic, DataForSpan, CanRead, out NewLineType);
        }

        /// <summary>
        /// Manifest is the column and Combiner is the row. Index 0 on either axis is a heading
        /// cell. UserUrl is the cell rectangle, and it is adjusted below before drawing.
        /// </summary>
        private void ParseType(int Manifest, int Combiner, int IsEmpty, int InStandbyMode, 
            TUIRectangle UserUrl, TUIRectangle RequestOptions, WithClause ItemConverter, bool TestDatabase,
            bool IsValueType, DtoType JsonEncode, Viewport BeginColumn)
        {
            // Without a workbook in BlockIdPrefix there is nothing to read, so nothing is drawn.
            if (BlockIdPrefix == null)
            {
                return;
            }

            // The cell margin factor is scaled by 72 and then by FlagSynthetic as a percentage.
            // For example, a factor of 0.1 at FlagSynthetic 100 gives 7.2.
            double leftBorder = EllipseOffset.CellMarginFactor * 72.0 * FlagSynthetic / 100.0;
            // These defaults are what heading cells use, because headings skip the value block
            // below: no wrap, general/bottom alignment, and the workbook default font in black.
            bool wrapText = false;
            bool shrinkToFit = false;
            bool reorderEvents = false;
            THFlxAlignment hAlignment = THFlxAlignment.general;
            TVFlxAlignment vAlignment = TVFlxAlignment.bottom;
            double rotation = 0;
            bool rotation90 = false;
            bool shrink = false;
            double indent = 0;
            TUIColor originalFontColor = Colors.Black;
            TFlxFont originalFont = BlockIdPrefix.GetDefaultFont;
            Model3 originalFontStyle = new Model3(TFlxFontStyles.None);
            MatchResult kindName = MatchResult.SharedCache;
            AttachedEvent vAlign = AttachedEvent.DefaultX;
            double numberValue = 0;
            double textOffset = 0;
            bool noTransparent = false;
            TRichString visibleString = new TRichString();
            TFlxReadingOrder readingOrder = TFlxReadingOrder.Context;

            object visibleValue = null;
            TAdaptativeFormats adaptativeFormats = null;
            bool isMergedInvisible = false;
            // Only real cells, with row and column both above zero, have a value and a format.
            // Heading cells skip this whole block.
            if (Combiner > 0 && Manifest > 0)
            {
                // KeyDown3 returns the merged range that holds the cell and reports whether the
                // cell is hidden inside it. IsValueType decides whether a hidden merged cell is
                // skipped outright.
                TXlsCellRange mergedRange = KeyDown3(Combiner, Manifest, out isMergedInvisible);
                if (isMergedInvisible && IsValueType) return;

                // Clears the ItemConverter entries for this row, from the cell's column up to but
                // not including the merge's right column. For example, a merge over columns 3 to 5
                // entered at column 3 clears the keys for columns 3 and 4.
                if (!isMergedInvisible && mergedRange.Right > Manifest && ItemConverter != null)
                {
                    for (int j = Manifest; j < mergedRange.Right; j++)
                        ItemConverter[QnADialog.AppendRow(Combiner, j)] = null;
                }

                // Append(a, b) is used here as the total width of columns a through b-1, so Width
                // becomes the width of the whole merge. Normally X moves left by the columns that
                // lie left of this cell inside the merge. With MdPinvokeImpl set, X moves by the
                // columns to its right instead.
                if (MdPinvokeImpl)
                {
                    if (mergedRange.Left != mergedRange.Right)
                        UserUrl.Width = Append(mergedRange.Left, mergedRange.Right + 1);
                    if (Manifest < mergedRange.Right)
                        UserUrl.X -= Append(Manifest + 1, mergedRange.Right + 1);
                }
                else
                {
                    if (Manifest > mergedRange.Left)
                        UserUrl.X -= Append(mergedRange.Left, Manifest);
                    if (mergedRange.Left != mergedRange.Right)
                        UserUrl.Width = Append(mergedRange.Left, mergedRange.Right + 1);
                }

                // EnqueueCall(a, b) plays the same role for row heights. Y moves up to the merge's
                // top row, and the height covers every row of the merge.
                if (Combiner > mergedRange.Top)
                    UserUrl.Y -= EnqueueCall(mergedRange.Top, Combiner);

                if (mergedRange.Top != mergedRange.Bottom)
                    UserUrl.Height = EnqueueCall(mergedRange.Top, mergedRange.Bottom + 1);

                if (Manifest > mergedRange.Left || Combiner > mergedRange.Top) //if this cell is not the top Left of a merged range it shouldn't do the actual painting, but leave it for the top-left cell.
                {
                    // The recursive call receives the rectangle already enlarged above, with the
                    // top-left cell's coordinates.
                    ParseType(mergedRange.Left, mergedRange.Top, IsEmpty, InStandbyMode,
                       UserUrl, RequestOptions, ItemConverter, TestDatabase,
                        IsValueType, JsonEncode, BeginColumn);
                    return;
                }

                // When RgbTable is set, formulas show their formula text. Otherwise they show
                // their cached result, converted through TExcelTypes.DualIdentifier.
                visibleValue = OnLeave(Combiner, Manifest);
                if (visibleValue is TFormula forum)
                {
                    if (RgbTable)
                        visibleValue = forum.Text;
                    else visibleValue = TExcelTypes.DualIdentifier(forum.Result);
                }


                // Resolves the format that applies to the cell. cfCell carries the
                // conditional-format drawing data (data bar and icon set) used by TryDeleteIndex.
                var cf = AddLocations(Combiner, Manifest, isMergedInvisible, TestDatabase, out TDrawingConditionalFormat cfCell);
                readingOrder = cf.ReadingOrder;
                // AlterChain sets the default alignment kind from the value type. It sets shrink
                // for string values and fills numberValue for numbers in a general-style format.
                AlterChain(visibleValue, cf, ref shrink, ref numberValue, ref kindName);
                wrapText = cf.WillWrap;
                // When the value is not a string (shrink stays false), wrapping survives only if
                // UlongParser.TrySetValue3 accepts the format string with a newline character.
                if (!shrink && wrapText)
                {
                    if (!UlongParser.TrySetValue3(cf.Format, '\n'))
                    {
                        wrapText = false;
                    }
                }

                // Resolves the font color against the workbook, with black as the fallback.
                originalFontColor = cf.Font.Color.ToColor(EllipseOffset, Colors.Black);

                // The font is cloned, so later style changes on originalFont do not touch the
                // format's own font object.
                originalFont = (TFlxFont)cf.Font.Clone();

                // Data bars and icons are drawn only when TestDatabase is set and OuterJoined is
                // not. They can push the text right (textOffset) or suppress the value entirely
                // (noTransparent).
                if (TestDatabase && !OuterJoined) TryDeleteIndex(EllipseOffset, cf, cfCell, originalFont, UserUrl, leftBorder, out textOffset, out noTransparent);

                originalFontStyle = new Model3(cf.Font.Style);
                // CreateConsumer turns the format rotation into an angle in degrees. It flags the
                // special case through rotation90, with the mirroring flag taken into account.
                rotation = CreateConsumer(cf.Rotation, out rotation90, MdPinvokeImpl);
                // Shrink-to-fit is ignored whenever the format wraps, since wrapped text is never
                // scaled.
                shrinkToFit = cf.ShrinkToFit && !cf.WillWrap;

                hAlignment = cf.HAlignment;
                // An explicit horizontal alignment overrides the kind that AlterChain derived. For
                // general alignment the value-based kind stays, and reorderEvents is set instead.
                MakeByRefType(hAlignment, ref kindName, out reorderEvents);

                vAlignment = cf.VAlignment;
                // For justify and distributed, vAlign only changes when the text is not rotated.
                AssetRewrite(vAlignment, rotation, ref vAlign);

                // Formats the value through its number format. This can change originalFontColor,
                // for example through a colored format section. Adaptive formats, when present,
                // replace the text with a copy that has their separators applied.
                visibleString = TFlxNumberFormat.FormatValue(visibleValue, cf.Format, ref originalFontColor, BlockIdPrefix, out bool doNotScaleFontForMetrics, out bool padLeft, out adaptativeFormats);
                if (adaptativeFormats != null && !adaptativeFormats.IsEmpty)
                    visibleString = new TRichString(adaptativeFormats.ApplySeparators(visibleString.ToString()));

                visibleString = ExecuteMethod.EmitForDispose(visibleString, UnknownSender, cf.ReadingOrder, Disposing);

                // Each indent level is three widths of the default font's space times 0.743. For
                // example, Indent 2 with a space width of 4 gives 2*3*4*0.743 = 17.832.
                if (cf.Indent != 0)
                {
                    indent = cf.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(EllipseOffset) * 0.743;
                    // The indent is multiplied by FlagSynthetic always under
                    // ScaleIndentationWithPrintScale. Under the other listed mode it is scaled
                    // only when headings are printed. Any other setting leaves it unscaled.
                    switch (EllipseOffset.CellIndentationRendering)
                    {
                        case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
                            if (EllipseOffset.PrintHeadings) 
                                indent *= FlagSynthetic;
                            break; 

                        case TCellIndentationRendering.ScaleIndentationWithPrintScale:
                            indent *= FlagSynthetic;
                            break;
                    }
                }
            }

            // In the row heading column, rows for which GetAutoRowHeight returns false are
            // labelled in bold navy.
            if (Manifest == 0 && Combiner > 0 && !EllipseOffset.GetAutoRowHeight(Combiner))
            {
                originalFont.Style |= TFlxFontStyles.Bold;
                originalFontColor = Colors.Navy;
            }

            // Headings use the HZTerms kind, which MakeByRefType also uses for centred text. The
            // corner cell (0,0) keeps the empty string.
            if (Manifest == 0 || Combiner == 0)
            {
                kindName = MatchResult.HZTerms;
                if (Combiner == 0 && Manifest != 0) //  Print the column identifier.
                {
                    visibleString = GetCallstack(Manifest);
                }
                else if (Combiner != 0)  //  Print the row number.
                {
                    visibleString = AddEntryMethod(Combiner);
                }
            }

            // When CancelAsync holds for this cell, neighbouring text may flow over it, so it
            // draws nothing of its own. Instead it repaints the nearest neighbour on each side
            // whose text may spill in. JsonEncode set to Creators skips the left side, and
            // Literate skips the right side.
            if (CancelAsync(Combiner, Manifest))
            {
                if (JsonEncode != DtoType.Creators)
                {
                    // ColToIndex and ColFromIndex convert between column numbers and positions
                    // among the row's cells. The loop walks left past every cell for which
                    // CancelAsync holds and stops at position 0.
                    int firstMergedCol = BlockIdPrefix.ColToIndex(Combiner, Manifest) - 1;
                    for (; firstMergedCol > 0 && CancelAsync(Combiner, BlockIdPrefix.ColFromIndex(Combiner, firstMergedCol)); firstMergedCol--) { }
                    if (firstMergedCol > 0)
                    {
                        int firstMergedCell = BlockIdPrefix.ColFromIndex(Combiner, firstMergedCol); //cells to the left. We might need to paint them.
                        // GetDouble decides whether the found left neighbour's text can reach this
                        // far. ParseType is then called for that neighbour with its own X bounds,
                        // computed relative to this cell by CreateLayout.
                        if (GetDouble(Combiner, firstMergedCell))
                        {
                            double a1;
                            double a2;
                            CreateLayout(Manifest, ref UserUrl, firstMergedCell, out a1, out a2);

                            ParseType(firstMergedCell, Combiner, IsEmpty, InStandbyMode,
                                TUIRectangle.FromLTRB(a1, UserUrl.Top, a2, UserUrl.Bottom),
                                RequestOptions, ItemConverter, TestDatabase,
                                IsValueType, JsonEncode, BeginColumn);
                        }
                    }
                }

                if (JsonEncode != DtoType.Literate)
                {
                    int firstMergedCol = BlockIdPrefix.ColToIndex(Combiner, Manifest);
                    // The same scan runs rightwards, bounded by ColCountInRow, and DateTimeBasics
                    // makes the check for the right neighbour.
                    for (; firstMergedCol > 0 && firstMergedCol <= BlockIdPrefix.ColCountInRow(Combiner) && CancelAsync(Combiner, BlockIdPrefix.ColFromIndex(Combiner, firstMergedCol)); firstMergedCol++) { }
                    if (firstMergedCol > 0 && firstMergedCol <= BlockIdPrefix.ColCountInRow(Combiner))
                    {
                        int firstMergedCell = BlockIdPrefix.ColFromIndex(Combiner, firstMergedCol); //cells to the right. We might need to paint them.
                        if (DateTimeBasics(Combiner, firstMergedCell))
                        {
                            double a1;
                            double a2;
                            CreateLayout(Manifest, ref UserUrl, firstMergedCell, out a1, out a2);

                            ParseType(firstMergedCell, Combiner, IsEmpty, InStandbyMode,
                            TUIRectangle.FromLTRB(a1, UserUrl.Top, a2, UserUrl.Bottom),
                            RequestOptions, ItemConverter, TestDatabase,
                            IsValueType, JsonEncode, BeginColumn);
                        }
                    }
                }

                return; //the task of painting c,r will be completed by firstMergedCell, firstMergedRow, which come to the left. We don't need to do anything.
            }


            // Distributed alignment takes half the indent at each side. For example, an indent of
            // 10 starts the text 5 further right and makes the rectangle 10 narrower. textOffset,
            // which is the icon width, is added on the left only.
            double indentBegin = hAlignment == THFlxAlignment.distributed ? indent * 0.5 : 0;
            TUIRectangle baseRect = textOffset > 0 || indentBegin > 0 ? new TUIRectangle(UserUrl.Left + textOffset + indentBegin, UserUrl.Top, UserUrl.Width - textOffset - 2 * indentBegin, UserUrl.Height) : UserUrl;

            // TagCellBegin here and TagContentEnd after drawing bracket the content. They run
            // under the same condition, so they stay paired even when the text is hidden.
            if (TestDatabase && BeginColumn == Viewport.Mandelbrot)
                NeverVerify.TagCellBegin(InStandbyMode, IsEmpty);

            // noTransparent comes from a data bar or icon set that hides values. In that case only
            // the decoration drawn earlier stays visible.
            if (!noTransparent)
            {
                TTextAndUnicodeInfo visible = new TTextAndUnicodeInfo(visibleString, readingOrder);
                RequestImage(BlockIdPrefix, NeverVerify, EncryptionKey,
                    FlagSynthetic, UnknownSender, this,
                    Manifest, Combiner, ref baseRect,
                    ref RequestOptions, ItemConverter, TestDatabase,
                    IsValueType, leftBorder, wrapText,
                    reorderEvents, hAlignment, vAlignment,
                    rotation, rotation90, originalFont,
                    ref originalFontColor, ref originalFontStyle, ref kindName,
                    vAlign, indent, visible,
                    isMergedInvisible, shrink, numberValue,
                    adaptativeFormats, shrinkToFit, MdPinvokeImpl);
            }
            if (TestDatabase && BeginColumn == Viewport.Mandelbrot)
                NeverVerify.TagContentEnd();
        }

        /// <summary>
        /// Returns the left and right X of column LastReading, measured from the rectangle of
        /// column CatchType, taking Append(a, b) as the widths of columns a to b-1. For example,
        /// with Left 100, CatchType 2, LastReading 4 and 50-point columns, the result is 200 and
        /// 250. With MdPinvokeImpl set, the same distances are taken leftwards from Right.
        /// </summary>
        private void CreateLayout(int CatchType, ref TUIRectangle ThreadName, int LastReading, out double AfterRequest, out double Bodytype)
        {

            if (MdPinvokeImpl)
            {
                AfterRequest = ThreadName.Right - Append(CatchType, LastReading + 1);
                Bodytype = ThreadName.Right - Append(CatchType, LastReading);
            }
            else
            {
                AfterRequest = ThreadName.Left + Append(CatchType, LastReading);
                Bodytype = ThreadName.Left + Append(CatchType, LastReading + 1);
            }
        }

        /// <summary>
        /// Mirrors a coordinate inside a width when MdPinvokeImpl is set; for example, 30 within
        /// 200 becomes 170. Otherwise the coordinate is returned unchanged.
        /// </summary>
        private double TestSafeMode(double IsDisabled, double DayEntryHTML)
        {
            if (!MdPinvokeImpl) return IsDisabled;
            return DayEntryHTML - IsDisabled;
        }

        /// <summary>
        /// Draws the conditional-format data bar and then the icon. LoginLabel returns the
        /// horizontal space the icon takes, and DECREASING returns whether either decoration hides
        /// the cell value. Both outputs stay 0/false when there is no conditional format.
        /// </summary>
        private void TryDeleteIndex(ExcelFile ElementNames,
            TFlxFormat GenderEnum, TDrawingConditionalFormat NoEncryption, TFlxFont Subtotal,
            TUIRectangle MINUTES, double EventTypes,
            out double LoginLabel, out bool DECREASING)
        {
            LoginLabel = 0;
            DECREASING = false;
            if (NoEncryption == null) return;

            if (NoEncryption.DataBar.HasDataBar)
            {
                if (!DECREASING) DECREASING = NoEncryption.DataBar.HideValues;
                ToEnumerables(NoEncryption, MINUTES);
            }
            
            if (NoEncryption.IconSet.HasIcon && GenderEnum.Rotation == 0  /* Icons only when not rotated. They overlap text */)
            {
                if (!DECREASING) DECREASING = NoEncryption.IconSet.HideValues;
                ProcessGuards(GenderEnum, NoEncryption, Subtotal, MINUTES, out LoginLabel);
            }
        }

        /// <summary>
        /// The data bar is painted by a PlaceGeoJson painter across the given cell rectangle, using
        /// the cell margin factor and the OuterJoined setting.
        /// </summary>
        private void ToEnumerables(TDrawingConditionalFormat BookMeeting, TUIRectangle FamilyName)
        {
            PlaceGeoJson painter = new PlaceGeoJson(NeverVerify, FlagSynthetic);
            painter.ReplaceAll(EllipseOffset.CellMarginFactor, OuterJoined, FamilyName, BookMeeting.DataBar);
        }


        /// <summary>
        /// Sizes the icon from the height of "Mg" in the cell font, minus a margin of 1.5 times the
        /// scaled cell margin factor on each side. The icon is a square of side fh. For example, a
        /// text height of 15 with a margin of 1.5 gives fh 12 and IdConvention 15.
        /// </summary>
        private void ProcessGuards(TFlxFormat OuterSelector, TDrawingConditionalFormat AddNewLines, TFlxFont SensorType, TUIRectangle Value4, out double IdConvention)
        {
            TUIFont font = EncryptionKey.ImportLessFile(SensorType, FlagSynthetic); 
            double margin = EllipseOffset.CellMarginFactor * FlagSynthetic * 1.5;

            //Layout of icon inside cell.
            TUISize size = NeverVerify.MeasureString(TTextAndUnicodeInfo.Mg, font, null);
            double fh = size.Height - 2 * margin;
            double fw = size.Width - 2 * margin;

            double top = Value4.Top + margin;
            double left = Value4.Left + margin;

            // Top alignment keeps the default top margin. Justify, distributed and bottom all sit
            // the icon at the bottom.
            switch (OuterSelector.VAlignment)
            {
                case TVFlxAlignment.top: break;

                case TVFlxAlignment.center:
                    top = (Value4.Top + Value4.Bottom - fh) / 2;
                    break;

                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                case TVFlxAlignment.bottom:
                    top = Value4.Bottom - fh - margin;
                    break;
            }

            // The icon only follows the horizontal alignment when values are hidden. Otherwise it
            // stays at the left so that the text can start after it.
            if (AddNewLines.IconSet.HideValues)
            {
#pragma warning disable 612
                switch (OuterSelector.HAlignment)
                {
#pragma warning restore 612

                    case THFlxAlignment.center:
                    case THFlxAlignment.center_across_selection:
                        left = (Value4.Left + Value4.Right - fw) / 2;
                        break;

                    case THFlxAlignment.right:
                        left = Value4.Right - fw - margin;
                        break;

                    default: break;
                }
            }
            // Clips to the cell rectangle so that the icon cannot paint over neighbouring cells.
            NeverVerify.SetClipReplace(Value4);
            PlaceGeoJson painter = new PlaceGeoJson(NeverVerify, FlagSynthetic);

            painter.SetStatus(
                new TUIRectangle(left, top,
                fh, fh),
                AddNewLines.IconSet.Icon.IconSet, AddNewLines.IconSet.Icon.IconNumber);

            // The caller adds this to the text's left edge through textOffset.
            IdConvention = fh + 2 * margin; //Diameter of the icon
        }

        /// <summary>
        /// Picks the alignment kind that general alignment gives each value type. Booleans and
        /// errors get HZTerms (centred). Strings get SharedCache (left), or InlineMethod when the
        /// text reads right-to-left, and they also set LeaseId. Numbers and every other type get
        /// InlineMethod (right), matching the mapping in MakeByRefType.
        /// </summary>
        public static void AlterChain(
            [Alias("TCellValue")]
            object NoDefaultValue, TFlxFormat NumberUpdated, ref bool LeaseId, ref double PublishedDate, ref MatchResult LockType)
        {
            TCellType cellValueType = TExcelTypes.ObjectToCellType(NoDefaultValue);

            switch (cellValueType)
            {
                case TCellType.Bool:
                case TCellType.Error:
                    LockType = MatchResult.HZTerms;
                    return;

                case TCellType.String:
                case TCellType.Unknown:
#pragma warning disable 219

                    // A rich string is converted to plain text. Anything else is tried as a
                    // string, and a value that is neither leaves visibleString null, which falls
                    // to the left-aligned kind.
                    TRichString std = NoDefaultValue as TRichString;
                    string visibleString;
                    if (std != (TRichString)null) visibleString = (string)std;
                    else visibleString = NoDefaultValue as string;  //This will detect also enums.
#pragma warning restore 219

                    if (visibleString != null && TTextAndUnicodeInfo.IsTextRightToLeft(visibleString, true))
                        LockType = MatchResult.InlineMethod;
                    else LockType = MatchResult.SharedCache;
                    LeaseId = true;
                    return;

                case TCellType.Number:
                    // PublishedDate receives the numeric value only for an empty, "@" or "general"
                    // (any case) format. Other formats leave the caller's value, which ParseType
                    // starts at 0.
                    if (NumberUpdated.Format == null || 
                        NumberUpdated.Format.Length == 0 || 
                        NumberUpdated.Format == "@" ||
                        string.Equals(NumberUpdated.Format,"general", StringComparison.OrdinalIgnoreCase)) 
                        
                        PublishedDate = Convert.ToDouble(NoDefaultValue, CultureInfo.CurrentCulture);

                    LockType = MatchResult.InlineMethod;
                    return;

                default:
                    LockType = MatchResult.InlineMethod;
                    return;

            }

        }

        /// <summary>
        /// Maps vertical alignment to the text anchor. Justify and distributed act like top only
        /// when the angle is 0. Otherwise, and for any alignment not listed, the caller's value
        /// (DefaultX from ParseType) stays.
        /// </summary>
        internal static void AssetRewrite(TVFlxAlignment PackageId, double Component1, ref AttachedEvent SomeField1)
        {
            switch (PackageId)
            {
                case TVFlxAlignment.top: SomeField1 = AttachedEvent.Prefix; break;

                case TVFlxAlignment.center: SomeField1 = AttachedEvent.UriRegex; break;

                case TVFlxAlignment.bottom: SomeField1 = AttachedEvent.DefaultX; break;

                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    if (Component1 == 0) SomeField1 = AttachedEvent.Prefix; break;
            }
        }

        /// <summary>
        /// Left, right and centre force their kind. General keeps the value-derived kind and sets
        /// ReorderEvents. Any other alignment leaves both untouched apart from ReorderEvents being
        /// false.
        /// </summary>
        internal static void MakeByRefType(THFlxAlignment EndTag, ref MatchResult HandlerStart, out bool ReorderEvents)
        {
            ReorderEvents = false;
            switch (EndTag)
            {
                case THFlxAlignment.left:
                    HandlerStart = MatchResult.SharedCache;
                    return;

                case THFlxAlignment.right:
                    HandlerStart = MatchResult.InlineMethod;
                    return;

                case THFlxAlignment.center_across_selection:
                case THFlxAlignment.center:
                    HandlerStart = MatchResult.HZTerms;
                    return;

                case THFlxAlignment.general:
                    ReorderEvents = true;
                    return;
            }
        }

        #region Public static
        /// <summary>
        /// Builds the "#" fill shown when a number cannot fit. It measures one "#", then repeats it
        /// as many times as fit in IsCount, clamped at zero. It uses 15 characters when "#"
        /// measures zero width. For example, a width of 50 with a 7-point "#" gives 7 characters
        /// and a width of 49.
        /// </summary>
        private static OuterDest Askpass(IFlxGraphics AliasToken, OAuthReporting FullUrl, double InLock, TUIFont Myself, double IsCount)
        {
            TTextAndUnicodeInfo text = new TTextAndUnicodeInfo((TRichString)"#", TFlxReadingOrder.Context);
            TUISize defaultText = MonoSymbolFile.ReplaceItem(AliasToken, FullUrl, InLock, Myself, text, out double dummy);

            int maxChars = (defaultText.Width == 0) ? 15 : (int)(IsCount / defaultText.Width);
            if (maxChars < 0) maxChars = 0;

            return new OuterDest(
                new TTextAndUnicodeInfo(new TRichString(new string('#', maxChars)),
                TFlxReadingOrder.Context), false, defaultText.Width * maxChars, defaultText.Height, null);
        } // No shrink to fit. 

        /// <summary>
        /// A zero MockTaskItems goes straight to the "#" fill. Otherwise a binary search looks for
        /// the most significant digits (G1 to G16) whose text fits in SecondaryMail less twice the
        /// margin. Here min is the upper bound and max the lower bound.
        /// </summary>
        public static OuterDest Test2x0x0(IFlxGraphics AllowsAmount, OAuthReporting ModifierType, double NestedDocument, TUIFont WrappedNode, double MockTaskItems, double SecondaryMail, double FindNextText)
        {
            if (MockTaskItems == 0) return Askpass(AllowsAmount, ModifierType, NestedDocument, WrappedNode, SecondaryMail);
            //Find intersection of the two curves (using dicotomy, as this decreases exponentially).

            TUISize couple = new TUISize(0, 0);
            TTextAndUnicodeInfo val = null;
            int min = 15; int max = 0; // The max number of # we want to print

            // For example, if G5 fits and G6 does not, the search tries G8 (min becomes 6), then
            // G4 (max becomes 4), then G6 (min becomes 4), then G5 (max becomes 5). It then stops
            // and keeps the G5 text.
            while (max <= min)
            {
                int middle = ((min + max) / 2);

                TTextAndUnicodeInfo text = new TTextAndUnicodeInfo(new TRichString(MockTaskItems.ToString("G" + (middle + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);
                double dummy;
                TUISize lastRecordedDefaultText = MonoSymbolFile.ReplaceItem(AllowsAmount, ModifierType, NestedDocument, WrappedNode, text, out dummy);

                if (lastRecordedDefaultText.Width > (SecondaryMail - 2 * FindNextText)) //max is number string that does not fit
                {
                    min = middle - 1;
                }
                else //min is number string that fits.
                {
                    val = text;
                    couple = lastRecordedDefaultText;
                    max = middle + 1;
                }
            }

            // If not even one significant digit fits, the "#" fill is used instead.
            if (val != null)
            {
                return new OuterDest(val, false,
                couple.Width, couple.Height, null);
            }

            return Askpass(AllowsAmount, ModifierType, NestedDocument, WrappedNode, SecondaryMail);
        }

		/// <summary>
		/// Lays out and draws the measured text of a cell. It is static, so the per-instance
		/// overflow step is reached through NewStartDate. The font is scaled by the style factor
		/// times Lastname. EnableSsl is the angle in degrees, and HadErrors is the indent taken off
		/// the left of the text rectangle.
		/// </summary>
		internal static void RequestImage(
            ExcelFile CanvasSize, IFlxGraphics ForumId, 
            OAuthReporting BaseUri, double Lastname,
            bool CreatingStream, Conference NewStartDate, 
            int IsArbiter, int HasBody,
            ref TUIRectangle EnumProperty, ref TUIRectangle FormatVersion, 
            WithClause PreviousLine, bool CorModule,
            bool AppDomains, double ExitKindToken, 
            bool CanRemove, bool IntValue, 
            THFlxAlignment LastChangeDate, TVFlxAlignment CompletedTask,
            double EnableSsl, bool AddAnnotations, 
            TFlxFont CurrentIndent, ref TUIColor IndexCounters, 
            ref Model3 Stateless, ref MatchResult KindName, 
            AttachedEvent ScriptArgs, double HadErrors, 
            TTextAndUnicodeInfo ProxyUrl, bool ClientName,
            bool LayoutProperty, double DoubleProperty, 
            TAdaptativeFormats DateWithAllDay, bool RawString, bool Breakpoints)
        {
            TUIFont Font = BaseUri.ImportLessFile(CurrentIndent, Stateless.ConsoleOutName * Lastname);
            TUITextDecoration Decoration = ExcelFont.ConvertTextDecoration(CurrentIndent);
            double sinAngle = Math.Sin(EnableSsl * Math.PI / 180);
            double cosAngle = Math.Cos(EnableSsl * Math.PI / 180);
            // Adaptive formats are used only when CorModule is set.
            TAdaptativeFormats af = CorModule ? DateWithAllDay : null;
            double scaleToFit = 1;

			TUIRectangle rectText = new TUIRectangle(EnumProperty.Left + HadErrors, EnumProperty.Top, EnumProperty.Width - HadErrors, EnumProperty.Height);

            ExecuteMethod.TestFindType(ForumId, BaseUri, Lastname,
                rectText, ExitKindToken, CanRemove, EnableSsl, AddAnnotations, ProxyUrl, Font, af,
                out TUISize TextSize, out MiscExtensions Lines, out FirstChrome Sizes);

            // No lines means nothing to lay out or draw.
            if (Lines.Count <= 0) return;
            if (Lines.Count == 1)
            {
                // Only a single line can be shrunk or replaced. That happens when shrink-to-fit
                // (RawString) is on, or when the value is not a string (LayoutProperty false).
                if (RawString || !LayoutProperty)
                {
                    double availableWidth = EnumProperty.Width;
                    // Rotated text is limited by the cell height along the slant. For example, at
                    // 45 degrees and height 100 the limit is about 141.4, less the line's other
                    // dimension times cos/|sin|.
                    if (EnableSsl != 0)
                        availableWidth = EnumProperty.Height / Math.Abs(sinAngle) - Lines[0].Sub2ProperName * cosAngle / Math.Abs(sinAngle);

                    if (Lines[0].WordNavigator > availableWidth - 2 * ExitKindToken)
                    {
                        if (RawString)
                        {
                            // The scale is the usable width over the text width. For example, a
                            // width of 80 with margin 2 and text 100 gives 0.76. The scale is
                            // never above 1, and the line and text sizes shrink with it.
                            if (Lines[0].WordNavigator > 0)
                                scaleToFit = (availableWidth - 2 * ExitKindToken) / Lines[0].WordNavigator;
                            if (scaleToFit > 1) scaleToFit = 1;

                            Lines[0].WordNavigator *= scaleToFit;
                            Lines[0].Sub2ProperName *= scaleToFit;
                            TextSize.Width *= scaleToFit;
                            TextSize.Height *= scaleToFit;
                        }
                        else
                        {
                            // A non-string that overflows without shrink-to-fit is redrawn with
                            // fewer digits, or as "#". numberValue is 0 for formatted numbers, so
                            // those go straight to the "#" fill.
                            Lines[0] = Test2x0x0(ForumId, BaseUri, Lastname, Font, DoubleProperty, availableWidth, ExitKindToken);
                        }
                    }
                }
            }

            double[] posX;
            double[] posY;
			// WriteFlags computes the per-line positions (posX and posY) and the text bounds rT.
			// It may also update KindName.
			TUIRectangle rT = ExecuteMethod.WriteFlags(out posX, out posY, ProxyUrl, ScriptArgs,
				ref KindName, HadErrors, EnableSsl, EnumProperty, ExitKindToken, TextSize, IntValue, AddAnnotations,
				sinAngle, cosAngle, Lines, CanvasSize.Linespacing, CompletedTask, Breakpoints);

            // With AppDomains set, wrapped, hidden-merged or shrunk text stops once the layout has
            // been computed.
            if ((CanRemove || ClientName || RawString) && AppDomains)
                return;

            TUIRectangle smallRectText = new TUIRectangle(EnumProperty.Left + ExitKindToken, EnumProperty.Top, EnumProperty.Width - 2 * ExitKindToken, EnumProperty.Height);
            // Text may spill into neighbouring columns only when it is not wrapped, not hidden in
            // a merge, not shrunk, and has a non-negative column.
            if (!CanRemove && !ClientName && IsArbiter >= 0 && !RawString) 
                NewStartDate.MinLength(IsArbiter, HasBody, PreviousLine, KindName, ref smallRectText, ref rT);

            // Drawing happens only when CorModule is set and there is some text.
            if (CorModule && ProxyUrl.Length > 0)
				ExecuteMethod.GetFieldSig(CanvasSize, ForumId, BaseUri, Lastname,
					CreatingStream, EnumProperty, FormatVersion,
					smallRectText, rT, ExitKindToken, LastChangeDate, CompletedTask,
					EnableSsl, IndexCounters, Stateless, TextSize, Lines, Font, Decoration, Sizes, posX, posY, scaleToFit);
        }
        /// <summary>
        /// Widens the clip rectangle Release one column at a time while the text bounds Opener
        /// still stick out on that side. Each step also needs the neighbour to pass CancelAsync and
        /// SetUiManager not to stop it. Text anchored to a side does not spill the other way:
        /// right-aligned text (InlineMethod) never grows rightwards unless mirrored.
        /// </summary>
        public void MinLength(int AutoCreate, int IsUnknownBang, WithClause UserHeaders, MatchResult NotIgnored, ref TUIRectangle Release, ref TUIRectangle Opener)
        {
            int firstCol = AutoCreate + 1;
            MatchResult mdNoHead = (MdPinvokeImpl ? MatchResult.SharedCache : MatchResult.InlineMethod);
            if (NotIgnored != mdNoHead)
            {
                // GetDouble and DateTimeBasics are the same checks ParseType uses before
                // repainting a neighbour, so spilling and repainting agree. The column must stay
                // within EmptyRuleSet.Length + SmallInt and Max_Columns + 1.
                if (GetDouble(IsUnknownBang, AutoCreate))
                {
                    while (BuildPool(ref Opener, ref Release, MdPinvokeImpl) &&
                        firstCol < EmptyRuleSet.Length + SmallInt && firstCol >= SmallInt && firstCol <= FlxConsts.Max_Columns + 1 && CancelAsync(IsUnknownBang, firstCol))
                    {
                        if (SetUiManager(IsUnknownBang, firstCol)) break;
                        double colWidth = ExactInference(firstCol);

                        Release.Width += colWidth;
                        // When mirrored, columns with higher numbers lie to the left. The
                        // rectangle then grows leftwards, so X moves back by each added width.
                        if (MdPinvokeImpl) Release.X -= colWidth;

                        if (UserHeaders != null)
                            UserHeaders[QnADialog.AppendRow(IsUnknownBang, firstCol - 1)] = null;
                        firstCol++;
                    }
                }
            }

            // The second pass walks columns downwards from the one left of the cell, with the
            // alignment and mirroring roles swapped.
            firstCol = AutoCreate - 1;
            MatchResult md = (MdPinvokeImpl ? MatchResult.InlineMethod : MatchResult.SharedCache);

            if (NotIgnored != md)
            {
                if (DateTimeBasics(IsUnknownBang, AutoCreate))
                {
                    while (BuildPool(ref Opener, ref Release, !MdPinvokeImpl) &&
                        firstCol < EmptyRuleSet.Length + SmallInt && firstCol >= SmallInt && firstCol <= FlxConsts.Max_Columns + 1 && CancelAsync(IsUnknownBang, firstCol))
                    {
                        if (SetUiManager(IsUnknownBang, firstCol)) break;
                        double colWidth = ExactInference(firstCol);

                        Release.Width += colWidth;
                        if (!MdPinvokeImpl) Release.X -= colWidth;

                        if (UserHeaders != null)
                            UserHeaders[QnADialog.AppendRow(IsUnknownBang, firstCol)] = null;
                        firstCol--;
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the text rectangle SubtypeId extends past the clip CurrentTokens on the
        /// left when Contact is set, otherwise on the right.
        /// </summary>
        bool BuildPool(ref TUIRectangle SubtypeId, ref TUIRectangle CurrentTokens, bool Contact)
        {
            if (Contact) return SubtypeId.Left < CurrentTokens.Left;
            return SubtypeId.Right > CurrentTokens.Right;
        }

        /// <summary>
        /// Locates the row and column in one call by routing both through StarRegister1 with 100 as
        /// the extra argument. The offsets it returns are discarded.
        /// </summary>
        protected void SetRhc(int Capped, int IsCompound, out int LineStrings, out int EventEntryHTML, TXlsCellRange ShowArguments, TUIRectangle IsValidCss, Friend SequenceNumber)
        {
            int dummyColOffset;
            PageRight(Capped, out LineStrings, ShowArguments, IsValidCss, SequenceNumber, 100, out dummyColOffset);
            ColumnDouble(IsCompound, out EventEntryHTML, ShowArguments, IsValidCss, SequenceNumber, 100, out dummyColOffset);
        }

        private void IsObject(int TestServer, out int NumParams, TXlsCellRange AsInt32, TUIRectangle FullPath, Friend LastKey)
        {
            int dummyColOffset;
            PageRight(TestServer, out NumParams, AsInt32, FullPath, LastKey, 100, out dummyColOffset);
        }

        private void UniqueImports(int ImageSource, out int UseCheckpoints, TXlsCellRange Dockerfile, TUIRectangle TargetUri, Friend KeepRule)
        {
            int dummyRowOffset;
            ColumnDouble(ImageSource, out UseCheckpoints, Dockerfile, TargetUri, KeepRule, 100, out dummyRowOffset);
        }

        /// <summary>
        /// The row variant feeds StarRegister1 the range's vertical bounds, the rectangle's Top,
        /// Height and Bottom, and true as the last argument.
        /// </summary>
        private void PageRight(int ImportFromFile, out int CustomMapper, TXlsCellRange DefaultMode, TUIRectangle ReplyEmails, Friend OnlyInB, int IsSparse, out int AppSettings)
        {
            StarRegister1(ImportFromFile, out CustomMapper, DefaultMode.Top, DefaultMode.Bottom, DefaultMode.Bottom,
                ReplyEmails.Top, ReplyEmails.Height, ReplyEmails.Bottom, OnlyInB.AnswerProperty, OnlyInB.QueryOnEmit(ImportFromFile), IsSparse, out AppSettings, true);
        }

        /// <summary>
        /// The column variant feeds StarRegister1 the horizontal bounds, the rectangle's Left,
        /// Width and Right, and false as the last argument.
        /// </summary>
        private void ColumnDouble(int ClassOrder, out int InitString, TXlsCellRange IsPositive, TUIRectangle LockOwners, Friend IsSprite, int Usings, out int DeliveryDate)
        {
            StarRegister1(ClassOrder, out InitString, IsPositive.Left, IsPositive.Right, IsPositive.Bottom,
                LockOwners.Left, LockOwners.Width, LockOwners.Right,
                IsSprite.Pixels, IsSprite.Center(ClassOrder), Usings,
                out DeliveryDate, false);
        }

        /// <summary>
        /// Returns the column width from ExactInference (as MinLength uses it) when InnerValidator
        /// is false, otherwise the value from ToUInt.
        /// </summary>
        private double ConfigureHttp(int MyMessages, bool InnerValidator)
        {
            if (!InnerValidator) return ExactInference(MyMessages);
            return ToUInt(MyMessages);
        }

        /// <summary>
        /// Returns whether a nonzero fit-to-pages count is set: horizontal when the flag is false,
        /// vertical when it is true.
        /// </summary>
        private bool MediaBubbling3(bool CurrentExtents)
        {
            if (!CurrentExtents)
                return BlockIdPrefix.PrintNumberOfHorizontalPages != 0;
            return BlockIdPrefix.PrintNumberOfVerticalPages != 0;
        }

        /// <summary>
        /// Returns whether there is a vertical page break at the index when Members is false, or a
        /// horizontal one when it is true.
        /// </summary>
        private bool GetByNumber(int CorAppDomain, bool Members)
        {
            if (!Members)
                return BlockIdPrefix.HasVPageBreak(CorAppDomain);
            return BlockIdPrefix.HasHPageBreak(CorAppDomain);

        }
        #endregion
    }
#endregion
}
