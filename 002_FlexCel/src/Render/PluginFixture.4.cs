/*
 * Renders worksheet page pieces for a print or preview pass: vertical cell borders, cell
 * background fills, and the left, center and right sections of page headers and footers. Border
 * drawing walks a cell range column by column and joins vertically adjacent cells with matching
 * border color and style into one stroke drawn by DeleteAll. Fill painting groups neighbouring
 * cells with equal fill into rectangular blocks. These blocks are recorded in a SelectTool so
 * later cells inside them are skipped, and gradients are stretched over whole tables. Header and
 * footer text goes through ListQueues twice per section: first to measure each line's width and
 * height into shared arrays, then to draw using those measures. DoSecondPhase sets the clip region
 * for this drawing and restores it afterwards.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

#nullable disable
namespace FlexCel.Render
{
    #region PluginFixture
    internal partial class PluginFixture : Conference
    {
        /// <summary>
        /// Draws the vertical borders of CustomerName inside HasFile. x starts at HasFile.Left and
        /// y at HasFile.Top, and both are handed back through CuisinesGerman and IsIdentity as they
        /// stand when the loops stop. For each column, a segment opens at the first row that needs
        /// a line. It is flushed through DeleteAll as soon as a row needs no line, or has a
        /// different color, style or RoutePrefixUrl result. This way a run of equal borders becomes
        /// one stroke.
        /// </summary>
        private void TestPull(TXlsCellRange CustomerName, TUIRectangle HasFile, double JobRunTime, TUIPen SummaryEvents, WithClause RegisterUrl, bool CacheDirectory, out double IsIdentity, out double CuisinesGerman)
        {
            // Column cursor. The loop runs to Right + 1 so that the left border of the column past
            // the range draws the right edge of the last column.
            int FormatProvider = CustomerName.Left;
            // Row cursor, reset to CustomerName.Top at the start of each column.
            int DangerColor = 0;

            CuisinesGerman = HasFile.Left;
            IsIdentity = HasFile.Top;

            // Per-row flag kept from the previous column, indexed by row - Top. A set flag on
            // either side of a column boundary suppresses the implicit line between the two cells.
            bool[] ToggleText = new bool[CustomerName.RowCount + 1];
            // Per-row border styles from the previous column, indexed by row - Top + 1. Slot 0
            // stays default and acts as the row above the first row, so RoutePrefixUrl can always
            // read a previous-row entry.
            SimpleSource[] OrderMarkerText = new SimpleSource[CustomerName.RowCount + 1];


            for (; FormatProvider <= checked(CustomerName.Right + 1); ++FormatProvider)
            {
                DangerColor = CustomerName.Top;
                IsIdentity = HasFile.Top;

                // Start y and start row of the pending segment, used when it is flushed.
                double FlowTimeout = IsIdentity;
                int ValidationMessage = DangerColor;

                // State of the pending segment: MD5Hex from RoutePrefixUrl at its start, its color
                // and style, and whether a segment is open (EntryAdd).
                bool MD5Hex = false;
                TUIColor EnumSourceMembers = Colors.White;
                TFlxBorderStyle EnqueueDlq = TFlxBorderStyle.None;

                bool EntryAdd = false;
                // Last real row, capped at Max_Rows + 1. The row loop runs one past it so that a
                // segment still open at the bottom gets flushed, because that extra row never
                // needs a line.
                int UpdatedModel = Math.Min(CustomerName.Bottom, FlxConsts.Max_Rows + 1);
                bool ProcessArg = false;

                for (; DangerColor <= checked(UpdatedModel + 1); ++DangerColor)
                {
                    TXlsCellRange GenerateNeeded = null;
                    bool DeriveDesignByName;

                    // Merged ranges are not looked up for coordinates beyond the sheet limits,
                    // which leaves GenerateNeeded null.
                    if (FormatProvider <= FlxConsts.Max_Columns + 1 && DangerColor <= FlxConsts.Max_Rows + 1)
                        GenerateNeeded = KeyDown3(DangerColor, FormatProvider, out DeriveDesignByName);

                    // Line color used when the cell has no left border of its own. The Hair style
                    // survives only for rows past UpdatedModel, which never draw.
                    TUIColor NavigatorLaunch = CommentRegEx;
                    TFlxBorderStyle UatAerPsn = TFlxBorderStyle.Hair;

                    bool MissingData = false;
                    bool AssignSource = false;
                    bool CustomZero = false;
                    TFlxBorders GetParamsLogin = null;
                    SimpleSource VarUpgrader = default;
                    bool ProcessSource;

                    if (DangerColor <= UpdatedModel)
                    {
                        bool DeriveVisitor;
                        // Borders of the current cell; DeriveVisitor feeds the per-row suppression
                        // flag.
                        TFlxBorders TxtLocation = AtomDollar1(DangerColor, FormatProvider, true, CustomerName, out DeriveVisitor);
                        GetParamsLogin = TxtLocation;

                        // Example: Top = 5 and row 7 give IndexCluster 3, and the previous row's
                        // entry sits at slot 2.
                        int IndexCluster = checked(DangerColor - CustomerName.Top + 1);
                        // Copied before the two assignments below, so it still holds what was
                        // stored for this row at the previous column while the array entry takes
                        // this column's left and top styles.
                        VarUpgrader = OrderMarkerText[IndexCluster];
                        OrderMarkerText[IndexCluster].EndCol = TxtLocation.Left.Style;
                        OrderMarkerText[IndexCluster].Time24Hour = TxtLocation.Top.Style;
                        // A true result breaks the segment even when color and style match.
                        // ProcessArg carries state across the rows of this column.
                        AssignSource = RoutePrefixUrl(TxtLocation, ref OrderMarkerText[checked(IndexCluster - 1)], ref VarUpgrader, true, ref ProcessArg, out CustomZero);

                        // A line without an explicit border is wanted only when InMeasure is set
                        // and IpBoth.EvaluateAll is false for the cell to the left.
                        bool QualifierType = InMeasure && !IpBoth.EvaluateAll(EllipseOffset, DangerColor, checked(FormatProvider - 1));

                        if (DeriveVisitor || ToggleText[checked(DangerColor - CustomerName.Top)])
                            QualifierType = false;

                        // Stored for the same row in the next column.
                        ToggleText[checked(DangerColor - CustomerName.Top)] = DeriveVisitor;

                        // MissingData needs a column from Left + 1 to ValidationSchema. The outer
                        // left edge therefore gets no implicit line, and the outer right edge
                        // (Right + 1) gets one only with CacheDirectory.
                        int ValidationSchema = CacheDirectory ? checked(CustomerName.Right + 1) : CustomerName.Right;
                        MissingData = QualifierType && FormatProvider > CustomerName.Left && !(FormatProvider > ValidationSchema);

                        UatAerPsn = TxtLocation.Left.Style;
                        // An explicit left border asks for a line in its own color whatever the
                        // conditions above gave, though the two checks below can still cancel it.
                        if (UatAerPsn != TFlxBorderStyle.None)
                        {
                            NavigatorLaunch = InitObj2(TxtLocation.Left.Color);
                            MissingData = true;
                        }

                        // Cancelled when the cell to the left is a key in RegisterUrl. Column 1
                        // has no left neighbour, so it is never looked up.
                        if (FormatProvider > 1 && MissingData && RegisterUrl.ContainsKey(QnADialog.AppendRow(DangerColor, checked(FormatProvider - 1))))
                            MissingData = false;

                    }
                    else
                        MissingData = false;

                    //merged cells have priority over other borders.
                    if (GenerateNeeded != null && GenerateNeeded.Left < FormatProvider)
                        MissingData = false;

                    // A change of color or style, or a break reported by RoutePrefixUrl, ends the
                    // pending segment even when this row draws as well.
                    ProcessSource = (NavigatorLaunch != EnumSourceMembers || UatAerPsn != EnqueueDlq) || AssignSource;

                    // Flushes the pending segment: rows ValidationMessage to DangerColor - 1, from
                    // y FlowTimeout to the current y, at the current x.
                    if (EntryAdd && (!MissingData || ProcessSource))
                        DeleteAll(ValidationMessage, FormatProvider, checked(DangerColor - 1), FormatProvider, -1, CustomerName, TabTextElement.Percent, SummaryEvents, EnumSourceMembers, EnqueueDlq, CuisinesGerman, FlowTimeout, CuisinesGerman, IsIdentity, false, MD5Hex, CustomZero, HasFile.Left + HasFile.Right);

                    // Opens a new segment at this row. The second RoutePrefixUrl call, against the
                    // previous row's entry, yields MD5Hex for that segment.
                    if (MissingData && (!EntryAdd || ProcessSource))
                    {
                        FlowTimeout = IsIdentity;
                        ValidationMessage = DangerColor;
                        bool ModelIncompatible = false;
                        if (GetParamsLogin != null)
                        {
                            // The index equals IndexCluster - 1, the previous row's slot used in
                            // the first call.
                            RoutePrefixUrl(GetParamsLogin, ref OrderMarkerText[checked(DangerColor - CustomerName.Top + 1 - 1)], ref VarUpgrader, false, ref ModelIncompatible, out MD5Hex);
                        }

                    }

                    // This row's decision, color and style become the comparison basis for the
                    // next row.
                    EntryAdd = MissingData;
                    EnumSourceMembers = NavigatorLaunch;
                    EnqueueDlq = UatAerPsn;

                    // The check comes after the row has been handled, so the row that crosses the
                    // bottom still takes part.
                    if (IsIdentity > HasFile.Bottom)
                        break;

                    //After last cell, skip the borders, they don't count
                    if (DangerColor <= CustomerName.Bottom)
                        IsIdentity += ToUInt(DangerColor);
                }

                // Columns are stopped the same way once x passes the right edge of HasFile.
                if (CuisinesGerman > HasFile.Right)
                    break;

                //After last cell, skip the borders, they don't count
                if (FormatProvider <= CustomerName.Right)
                    CuisinesGerman += ExactInference(FormatProvider);
            }
        }

        /// <summary>
        /// Places a header or footer image inline in a text line. The image's pixel size is divided
        /// by 96 and scaled by ChunkRecs and ZoomComboBox. Its rectangle starts at InnerText +
        /// MaxColor with its bottom on IsMapReduce; MaxColor grows by the width and SomeOtherParam
        /// rises to the height if larger. Example: a 192 by 96 pixel image with zoom 1 is 2 ×
        /// ChunkRecs wide and 1 × ChunkRecs high. The bytes are drawn only when RawDocument is
        /// true, so a measuring call still updates both ref values.
        /// </summary>
        public static void UnscaleSize(ExcelFile NumberOfYields, IFlxGraphics QnAServices, THeaderAndFooterKind Exclude, THeaderAndFooterPos DocComment, bool RawDocument, double InnerText, double IsMapReduce, ref double MaxColor, ref double SomeOtherParam, double ZoomComboBox)
        {
            try
            {

                THeaderOrFooterImageProperties GeneratedAggregate = NumberOfYields.GetHeaderOrFooterImageProperties(Exclude, DocComment);
                // No image or no anchor leaves MaxColor and SomeOtherParam untouched.
                if (GeneratedAggregate == null || GeneratedAggregate.Anchor == null)
                    return;

                double outerWidth = GeneratedAggregate.Anchor.Width / 96.0 * ChunkRecs * ZoomComboBox;
                double margin = GeneratedAggregate.Anchor.Height / 96.0 * ChunkRecs * ZoomComboBox;

                TUIRectangle FriendlyBoundary = new TUIRectangle(InnerText + MaxColor, IsMapReduce - margin, outerWidth, margin);
                MaxColor += outerWidth;
                if (margin > SomeOtherParam)
                    SomeOtherParam = margin;

                TXlsImgType ImageRuntime = TXlsImgType.Unknown;

                using (MemoryStream NodeCustom = new MemoryStream())
                {
                    // Fills the stream with the image bytes and sets ImageRuntime to their type.
                    NumberOfYields.GetHeaderOrFooterImage(Exclude, DocComment, ref ImageRuntime, NodeCustom);

                    if (NodeCustom != null & RawDocument)
                        AsymmetricJson.IsCollection(QnAServices, GeneratedAggregate.CropArea, GeneratedAggregate.TransparentColor, GeneratedAggregate.Brightness, GeneratedAggregate.Contrast, GeneratedAggregate.Gamma, TUIColor.Empty, GeneratedAggregate.BiLevel, NumberOfYields.PrintBlackAndWhite || GeneratedAggregate.Grayscale, FriendlyBoundary, NodeCustom, null, false, false);
                }

            }
            catch (FileNotFoundException ex)
            {
                // Only a missing image file is caught here; it is reported to trace listeners when
                // any are attached. The line carries on without the picture, and MaxColor and
                // SomeOtherParam keep their updated values.
                if (FlexCelTrace.HasListeners)
                    FlexCelTrace.Write(new TRenderErrorDrawingImageError(ex.Message));
            }

        }

        /// <summary>
        /// Measures or draws one header/footer section by walking its text as plain chunks
        /// separated by &amp; codes and line breaks. With IsEventBus false it allocates fresh
        /// 10-slot arrays and records per line the total width (ServiceTypes), tallest chunk height
        /// (CorStepper) and largest FeMinor (CustomKeys). With IsEventBus true it reuses those
        /// arrays to align each line against WrittenEvents and draws from y DateTimeValue. Font,
        /// decoration and color changes made by codes carry over to later chunks and lines.
        /// </summary>
        private void ListQueues(THeaderAndFooterKind IsTableEntity, THeaderAndFooterPos UndoPrimitives, int LastRecord, int ThrowToken, string ShippingCode, bool IsEventBus, double WrittenEvents, double DateTimeValue, ref double[] ServiceTypes, ref double[] CorStepper, ref double[] CustomKeys, THFlxAlignment INCREASING, double Topics)
        {
            // Read once, so &D and &T in one section show the same moment.
            DateTime SharedFa = DateTime.Now;
            // Working font, changed in place by codes; its original name is kept for a "-" font
            // name.
            TFlxFont RuntimeObsidian = BlockIdPrefix.GetDefaultFont;
            string DoControllerUpdateDocument = RuntimeObsidian.Name;
            TUITextDecoration IsNegativeNumber = ExcelFont.ConvertTextDecoration(RuntimeObsidian);
            TUIFont SendSetting = EncryptionKey.ImportLessFile(RuntimeObsidian, Topics);
            TUIColor TableDetails = Colors.Black;
            // A trailing & acts as a sentinel so the final chunk is ended by the same search as
            // the others. Example: "Page &P" becomes "Page &P&", giving the chunk "Page ", the
            // code P, then an empty chunk that carries the page number.
            string ValueType = ShippingCode + "&";
            // Field text from the last code (sheet name, date, page and so on), prefixed to the
            // next chunk and then cleared.
            string RuntimeRefHandler = string.Empty;
            // rub is the read position. DarkLatest is 1 right after &&, so the next search skips
            // the second ampersand, which then starts the next chunk as a literal character.
            int rub = 0;
            // Toggle states: IterationFlag single underline, OpenWhiskWords double underline,
            // PropagationLabel strikeout, DetectionMaps bold, ConnectToEvals italic, ModifyToken
            // superscript, TaskDefinition subscript.
            bool IterationFlag = false;
            bool ConnectToEvals = false;
            bool TaskDefinition = false;
            bool OpenWhiskWords = false;
            bool DetectionMaps = false;
            bool PropagationLabel = false;
            bool ModifyToken = false;
            // Only the measuring pass allocates, discarding whatever the refs held, so each
            // section is measured from zero.
            if (!IsEventBus)
            {
                ServiceTypes = new double[10];
                CorStepper = new double[10];
                CustomKeys = new double[10];
            }
            // propName is the y offset of the current line, argumentJson the x advance within it,
            // ChangePath its tallest height and linIndex its number.
            double propName = 0;
            double argumentJson = 0;
            double ChangePath = 0;
            int DarkLatest = 0;
            int linIndex = 0;
            do
            {
                double SpeechSyntherVoice = WrittenEvents;
                if (INCREASING == THFlxAlignment.right)
                {
                    SpeechSyntherVoice = WrittenEvents - ServiceTypes[linIndex];
                }
                else if (INCREASING == THFlxAlignment.center)
                {
                    SpeechSyntherVoice = WrittenEvents - ServiceTypes[linIndex] / 2.0;
                }
                // The chunk ends at the next & or line break. A negative result comes when the
                // text ends in a single &, which pairs with the sentinel as an escape, so nothing
                // is left to draw.
                int GrapplingParams = ValueType.IndexOfAny(new char[2] { '&', '\n' }, checked(rub + DarkLatest));
                if (GrapplingParams < 0)
                    return;

                DarkLatest = 0;

                // Chunk text is the pending field text plus the plain characters up to the
                // terminator.
                TTextAndUnicodeInfo ReplacementPassword = new TTextAndUnicodeInfo(new TRichString(RuntimeRefHandler + ValueType.Substring(rub, checked(GrapplingParams - rub)), RealTimer.TestUpload<TRTFRun>(), BlockIdPrefix), TFlxReadingOrder.Context);

                double FeMinor = 0;
                TUIFont SseSupport = SendSetting;

                // Superscript and subscript chunks use a copy of the font shrunk to two thirds and
                // rounded, for example Size20 240 becomes 160. The working font is left unchanged.
                if (ModifyToken || TaskDefinition)
                {
                    TFlxFont EgValue = (TFlxFont)RuntimeObsidian.Clone();
                    EgValue.Size20 = checked((int)Math.Round(EgValue.Size20 / 1.5));
                    SseSupport = EncryptionKey.ImportLessFile(EgValue, Topics);
                }

                TUISize ValidationImplementation = LocalTimeTest(SseSupport, ReplacementPassword, out FeMinor);
                // Keeps the largest FeMinor per line for the baseline shift in the drawing pass.
                if (CustomKeys[linIndex] < FeMinor)
                    CustomKeys[linIndex] = FeMinor;

                if (IsEventBus)
                {
                    // Vertical shift: superscript by the height of "Mg" / 2.5, subscript by minus
                    // that height / 1.5, both measured in the smaller font.
                    double ExceptionIdUsername = 0;
                    if (ModifyToken)
                    {
                        TUISize BooleanScript = NeverVerify.MeasureString(TTextAndUnicodeInfo.Mg, SseSupport, null);
                        ExceptionIdUsername = BooleanScript.Height / 2.5;
                    }
                    if (TaskDefinition)
                        ExceptionIdUsername = -NeverVerify.MeasureString(TTextAndUnicodeInfo.Mg, SseSupport, null).Height / 1.5;

                    // A chunk whose FeMinor is smaller than the line's largest is shifted by the
                    // difference, so chunks of different sizes on one line line up.
                    double MultipleAlgorithms = CustomKeys[linIndex] - FeMinor;
                    double tagService = SpeechSyntherVoice + NeverVerify.IncX(argumentJson, ReplacementPassword.DefinedReadingOrder());
                    ExecuteMethod.CopyWholeLine(BlockIdPrefix, NeverVerify, EncryptionKey, Topics, SseSupport, IsNegativeNumber, TableDetails, tagService, ServiceTypes[linIndex], DateTimeValue + propName - MultipleAlgorithms, ExceptionIdUsername, ExecuteMethod.NumberBasic(ReplacementPassword, UnknownSender, EllipseOffset, SseSupport, IsNegativeNumber, TableDetails, 1.0 / Topics), 0, 0, null, 1.0);
                }


                // Field text applies to one chunk only.
                RuntimeRefHandler = string.Empty;

                // Both passes advance x and track the tallest chunk; only the measuring pass
                // writes these into the arrays.
                argumentJson += ValidationImplementation.Width;
                if (!IsEventBus)
                    ServiceTypes[linIndex] = argumentJson;

                if (ValidationImplementation.Height > ChangePath)
                    ChangePath = ValidationImplementation.Height;

                if (!IsEventBus)
                    CorStepper[linIndex] = ChangePath;

                // Skips the terminator. A line break starts a new line; otherwise the character
                // after the & is read as a code.
                rub = checked(GrapplingParams + 1);
                // At a line break, y grows by the next line's measured height times Linespacing;
                // in the measuring pass that entry is still zero. x and the line height restart at
                // zero, and all three arrays grow by 10 slots together when the line count reaches
                // their length.
                if (ValueType[checked(rub - 1)] == '\n')
                {
                    //Move to next line
                    if (checked(linIndex + 1) < CorStepper.Length)
                        propName += CorStepper[checked(linIndex + 1)] * EllipseOffset.Linespacing;

                    argumentJson = 0;
                    ChangePath = 0;
                    linIndex = checked(linIndex + 1);
                    if (linIndex >= ServiceTypes.Length)
                    {
                        double[] SocketServerCa = new double[checked(unchecked(ServiceTypes.Length) + 10)];
                        Array.Copy(ServiceTypes, 0, SocketServerCa, 0, ServiceTypes.Length);
                        ServiceTypes = SocketServerCa;

                        SocketServerCa = new double[checked(unchecked(CorStepper.Length) + 10)];
                        Array.Copy(CorStepper, 0, SocketServerCa, 0, CorStepper.Length);
                        CorStepper = SocketServerCa;

                        SocketServerCa = new double[checked(unchecked(CustomKeys.Length) + 10)];
                        Array.Copy(CustomKeys, 0, SocketServerCa, 0, CustomKeys.Length);
                        CustomKeys = SocketServerCa;

                    }
                }
                else if (rub < ValueType.Length)
                {
                    // &U toggles single underline and always clears the double-underline state. It
                    // changes only the decoration, not the measured font.
                    if (ValueType[rub] == 'U') //underline
                    {
                        if (IterationFlag)
                        {
                            RuntimeObsidian.Underline = TFlxUnderline.None;
                            IsNegativeNumber = IsNegativeNumber.WithUnderline(TUIUnderline.None);
                        }
                        else
                        {
                            RuntimeObsidian.Underline = TFlxUnderline.Single;
                            IsNegativeNumber = IsNegativeNumber.WithUnderline(TUIUnderline.Single);
                        }

                        OpenWhiskWords = false;
                        IterationFlag = !IterationFlag;
                        rub = checked(rub + 1);
                    }
                    else if (ValueType[rub] == 'E') //double underline
                    {
                        // &E turns double underline off only when it is on and single underline is
                        // not; in every other case it sets double. Example: &U then &E gives
                        // double underline and clears the single state.
                        if (OpenWhiskWords && !IterationFlag)
                        {
                            RuntimeObsidian.Underline = TFlxUnderline.None;
                            IsNegativeNumber = IsNegativeNumber.WithUnderline(TUIUnderline.None);
                        }
                        else
                        {
                            RuntimeObsidian.Underline = TFlxUnderline.Double;
                            IsNegativeNumber = IsNegativeNumber.WithUnderline(TUIUnderline.Double);
                        }
                        IterationFlag = false;
                        OpenWhiskWords = !OpenWhiskWords;
                        rub = checked(rub + 1);
                    }
                    else if (ValueType[rub] == 'S') //strikeout
                    {
                        // Strikeout is a decoration toggle; the measured font is not rebuilt.
                        if (PropagationLabel)
                        {
                            RuntimeObsidian.Style &= ~TFlxFontStyles.StrikeOut; // ~ negates
                            IsNegativeNumber = IsNegativeNumber.WithStrikeout(TUIStrikeout.None);
                        }
                        else
                        {
                            RuntimeObsidian.Style |= TFlxFontStyles.StrikeOut;
                            IsNegativeNumber = IsNegativeNumber.WithStrikeout(TUIStrikeout.Single);
                        }

                        PropagationLabel = !PropagationLabel;
                        rub = checked(rub + 1);
                    }
                    else if (ValueType[rub] == 'B' || ValueType[rub] == 'b') //bold
                    {
                        // Bold and italic change glyph widths, so the measuring font is rebuilt.
                        // Lowercase letters are accepted too.
                        if (DetectionMaps)
                        {
                            RuntimeObsidian.Style &= ~TFlxFontStyles.Bold;
                        }
                        else
                        {
                            RuntimeObsidian.Style |= TFlxFontStyles.Bold;
                        }
                        SendSetting = EncryptionKey.ImportLessFile(RuntimeObsidian, Topics);

                        DetectionMaps = !DetectionMaps;
                        rub = checked(rub + 1);
                    }
                    else if (ValueType[rub] == 'I' || ValueType[rub] == 'i') //italic
                    {
                        if (ConnectToEvals)
                        {
                            RuntimeObsidian.Style &= ~TFlxFontStyles.Italic;
                        }
                        else
                        {
                            RuntimeObsidian.Style |= TFlxFontStyles.Italic;
                        }
                        SendSetting = EncryptionKey.ImportLessFile(RuntimeObsidian, Topics);
                        ConnectToEvals = !ConnectToEvals;
                        rub = checked(rub + 1);
                    }
                    else if (ValueType[rub] == 'Y') //superscript
                    {
                        // Superscript and subscript exclude each other: toggling one clears the
                        // other.
                        ModifyToken = !ModifyToken;
                        TaskDefinition = false;
                        rub = checked(rub + 1);
                    }
                    else if (ValueType[rub] == 'X') //subscript
                    {
                        TaskDefinition = !TaskDefinition;
                        ModifyToken = false;
                        rub = checked(rub + 1);
                    }
                    else if (ValueType[rub] == 'G') //image
                    {
                        // The image width extends the current line and its height can raise the
                        // line height. In the measuring pass both are written to the arrays right
                        // away; the image is drawn only in the drawing pass.
                        UnscaleSize(BlockIdPrefix, NeverVerify, IsTableEntity, UndoPrimitives, IsEventBus, SpeechSyntherVoice, DateTimeValue + propName, ref argumentJson, ref ChangePath, Topics);
                        if (!IsEventBus)
                        {
                            ServiceTypes[linIndex] = argumentJson;
                            CorStepper[linIndex] = ChangePath;
                        }
                        rub = checked(rub + 1);
                    }
                    else if (ValueType[rub] == '"') //Font name (VBA Syntax)
                    {
                        // Reads &"Name,Style" up to the closing quote. Without a closing quote
                        // only the opening quote is skipped, and the rest is read as ordinary
                        // text.
                        rub = checked(rub + 1);
                        GrapplingParams = ValueType.IndexOf('"', rub);
                        if (GrapplingParams >= 0)
                        {
                            string EmitterArn = string.Empty;
                            string Unsubscribe = string.Empty;

                            //Try with comma.
                            int VerFile = ValueType.IndexOf(',', rub, checked(GrapplingParams - rub));
                            if (VerFile >= 0)
                            {
                                EmitterArn = ValueType.Substring(rub, checked(VerFile - rub));
                                Unsubscribe = checked(ValueType.Substring(VerFile + 1, GrapplingParams - VerFile - 1));
                                // A name of "-" keeps the default font's name.
                                if (EmitterArn != null && EmitterArn.Trim() == "-")
                                    EmitterArn = DoControllerUpdateDocument;
                            }
                            else //Just name
                                EmitterArn = ValueType.Substring(rub, checked(GrapplingParams - rub));

                            if (Unsubscribe.IndexOf("Bold", StringComparison.Ordinal) >= 0)
                            {
                                DetectionMaps = true;
                                RuntimeObsidian.Style |= TFlxFontStyles.Bold;
                            }
                            else
                            {
                                RuntimeObsidian.Style &= ~TFlxFontStyles.Bold;
                                DetectionMaps = false;
                            }

                            if (Unsubscribe.IndexOf("Italic", StringComparison.Ordinal) >= 0)
                            {
                                RuntimeObsidian.Style |= TFlxFontStyles.Italic;
                                ConnectToEvals = true;
                            }
                            else
                            {
                                RuntimeObsidian.Style &= ~TFlxFontStyles.Italic;
                                ConnectToEvals = false;
                            }

                            RuntimeObsidian.Name = EmitterArn;
                            SendSetting = EncryptionKey.ImportLessFile(RuntimeObsidian, Topics);

                            rub = checked(GrapplingParams + 1);
                        }
                    }
                    else if (ValueType[rub] >= '0' && ValueType[rub] <= '9') //Font size
                    {
                        // Digits are read as one decimal number and stored as Size20 = number ×
                        // 20; for example, &14 sets 280. A number too large throws
                        // OverflowException from the checked arithmetic.
                        int Targets = 0;
                        do
                        {
                            Targets = checked(Targets * 10 + ValueType[rub] - '0');
                            rub = checked(rub + 1);
                        } while (rub < ValueType.Length && ValueType[rub] >= '0' && ValueType[rub] <= '9');

                        RuntimeObsidian.Size20 = checked(Targets * 20);
                        SendSetting = EncryptionKey.ImportLessFile(RuntimeObsidian, Topics);
                    }
                    else if (ValueType[rub] == 'K') //Font color
                    {
                        // SetDefault parses the color at the read position through ref rub. When
                        // OuterJoined is set, the drawing color stays black.
                        RuntimeObsidian.Color = THtmlColors.SetDefault(ValueType, ref rub);
                        if (!OuterJoined)
                            TableDetails = RuntimeObsidian.Color.ToColor(EllipseOffset);
                    }
                    else if (ValueType[rub] == '&') //Replace escape ampersand literal
                    {
                        // && escapes an ampersand: rub stays on the second &, and DarkLatest makes
                        // the next search start after it.
                        DarkLatest = 1;
                    }
                    else if (ValueType[rub] == 'A') //Sheet Name
                    {
                        rub = checked(rub + 1);
                        // Sheet name, date, time, page, page count, file name and path set field
                        // text for the next chunk and skip their code letter.
                        RuntimeRefHandler = EllipseOffset.SheetName;
                    }
                    else if (ValueType[rub] == 'D') //Date
                    {
                        rub = checked(rub + 1);
                        RuntimeRefHandler = SharedFa.Date.ToShortDateString();
                    }
                    else if (ValueType[rub] == 'T') //Time
                    {
                        rub = checked(rub + 1);
                        RuntimeRefHandler = SharedFa.ToShortTimeString();
                    }
                    else if (ValueType[rub] == 'P') //Page
                    {
                        rub = checked(rub + 1);
                        // Example: PrintFirstPageNumber 5 and LastRecord 2 print 6; with no first
                        // page number set, page 2 prints 2.
                        RuntimeRefHandler = checked((BlockIdPrefix.PrintFirstPageNumber.HasValue ? checked(BlockIdPrefix.PrintFirstPageNumber.Value - 1) : 0) + LastRecord).ToString(CultureInfo.CurrentCulture);
                    }
                    else if (ValueType[rub] == 'N') //Pages
                    {
                        rub = checked(rub + 1);
                        RuntimeRefHandler = ThrowToken.ToString(CultureInfo.CurrentCulture);
                    }
                    else if (ValueType[rub] == 'F') //Filename
                    {
                        rub = checked(rub + 1);
                        RuntimeRefHandler = Path.GetFileName(BlockIdPrefix.ActiveFileName);
                    }
                    else if (ValueType[rub] == 'Z') //Path name
                    {
                        rub = checked(rub + 1);
                        // Folder of the full path plus a trailing separator, or empty when there
                        // is no file name.
                        RuntimeRefHandler = string.IsNullOrEmpty(BlockIdPrefix.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(BlockIdPrefix.ActiveFileName)) + Path.DirectorySeparatorChar;
                    }
                    else
                    {
                        // Unknown code letters are skipped and print nothing.
                        rub = checked(rub + 1);
                    }
                }

            } while (rub < ValueType.Length);
        }

        /// <summary>
        /// Gives the y offset from a section's anchor to its first line, from the measured line
        /// heights. Example: heights {12, 10, 14} give 12 for a header and -24 when ResetEmailSent
        /// is true, which makes the last line land on the anchor. Null or empty arrays give 0, and
        /// unused trailing slots are zero, so they do not change the sum.
        /// </summary>
        private static double FindPrevious(double[] TypeOfToken, bool ResetEmailSent)
        {
            if (TypeOfToken == null || TypeOfToken.Length == 0)
                return 0;

            if (ResetEmailSent)
            {
                double EnrichPath = 0;
                for (int IntervalOp = 1; IntervalOp < TypeOfToken.Length; IntervalOp = checked(IntervalOp + 1))
                    EnrichPath += TypeOfToken[IntervalOp];

                return -EnrichPath;
            }
            else
                return TypeOfToken[0];
        }

        /// <summary>
        /// Draws the left, center and right sections of a header or footer.
        /// </summary>
        /// <param name="UserAgent">Kind of header or footer</param>
        /// <param name="MemberProvider">Position of the left section (0 for the header, 3 for the footer).</param>
        /// <param name="NeedTime">Rectangle of the page in which we need to print the header and footer.</param>
        /// <param name="Personal">Horizontal offset subtracted from the x coordinates (in points).</param>
        /// <param name="HasOverrides">Header or footer text. Will contain &amp;X macros.</param>
        /// <param name="Symbols">Page number.</param>
        /// <param name="MsGraphToken">Number of pages.</param>
        /// <param name="ExternalUrl">Y coordinate for the header or footer.</param>
        /// <param name="Attempts">True for a footer, where the y coordinate is the bottom edge of the text.</param>
        /// <param name="NewListName">Zoom applied to fonts and images.</param>
        /// <param name="Existing">Horizontal margin of the left and right sections (in points).</param>
        protected void MultipleTags(THeaderAndFooterKind UserAgent, int MemberProvider, TUIRectangle NeedTime, double Personal, string HasOverrides, int Symbols, int MsGraphToken, double ExternalUrl, bool Attempts, double NewListName, double Existing)
        {

            // FillPageHeaderOrFooter splits the text into its left, center and right parts.
            string UserDefQueue = string.Empty;
            string RuntimeCommandProvider = string.Empty;
            string DoControllerTorque = string.Empty;
            BlockIdPrefix.FillPageHeaderOrFooter(HasOverrides, ref UserDefQueue, ref RuntimeCommandProvider, ref DoControllerTorque);


            // x anchors: the left section starts Existing in from the left edge, the center sits
            // on the midpoint, and the right ends Existing in from the right edge, all shifted by
            // -Personal. Example: Left 0, Right 600, Existing 54, Personal 0 give 54, 300 and 546.
            double graphicsContext = NeedTime.Left + Existing - Personal;
            double[] PosMobile = null;
            double[] ChainRequest = null;
            double[] PostMdns = null;

            // Each section is measured first, which reallocates the arrays, then drawn. Its y
            // start comes from the heights just measured.
            ListQueues(UserAgent, (THeaderAndFooterPos)MemberProvider, Symbols, MsGraphToken, UserDefQueue, false, 0, 0, ref PosMobile, ref ChainRequest, ref PostMdns, THFlxAlignment.left, NewListName);
            ListQueues(UserAgent, (THeaderAndFooterPos)MemberProvider, Symbols, MsGraphToken, UserDefQueue, true, graphicsContext, ExternalUrl + FindPrevious(ChainRequest, Attempts), ref PosMobile, ref ChainRequest, ref PostMdns, THFlxAlignment.left, NewListName);

            ListQueues(UserAgent, (THeaderAndFooterPos)checked(MemberProvider + 1), Symbols, MsGraphToken, RuntimeCommandProvider, false, 0, 0, ref PosMobile, ref ChainRequest, ref PostMdns, THFlxAlignment.center, NewListName);
            ListQueues(UserAgent, (THeaderAndFooterPos)checked(MemberProvider + 1), Symbols, MsGraphToken, RuntimeCommandProvider, true, (NeedTime.Right + NeedTime.Left) / 2 - Personal, ExternalUrl + FindPrevious(ChainRequest, Attempts), ref PosMobile, ref ChainRequest, ref PostMdns, THFlxAlignment.center, NewListName);

            ListQueues(UserAgent, (THeaderAndFooterPos)checked(MemberProvider + 2), Symbols, MsGraphToken, DoControllerTorque, false, 0, 0, ref PosMobile, ref ChainRequest, ref PostMdns, THFlxAlignment.right, NewListName);
            ListQueues(UserAgent, (THeaderAndFooterPos)checked(MemberProvider + 2), Symbols, MsGraphToken, DoControllerTorque, true, NeedTime.Right - Existing - Personal, ExternalUrl + FindPrevious(ChainRequest, Attempts), ref PosMobile, ref ChainRequest, ref PostMdns, THFlxAlignment.right, NewListName);
        }

        /// <summary>
        /// True for a gradient fill on a range of more than one cell; such a range is painted whole
        /// instead of being joined with neighbours.
        /// </summary>
        private static bool CreateFunc(TFlxFormat ActiveEvals, TXlsCellRange FriendlyDate)
        {
            return (FriendlyDate.ColCount > 1 || FriendlyDate.RowCount > 1) && ActiveEvals.FillPattern.Pattern == TFlxPatternStyle.Gradient;
        }

        /// <summary>
        /// Finds the block of cells starting at (HasRootClass, Issuer) that can be painted as one
        /// rectangle with the same fill. The block grows right through TestDivRem, then down row by
        /// row while each new row starts with a matching format and ends at the same column. It
        /// stops early once its height passes NoSkipPrompt.Height; a multi-cell gradient range is
        /// taken whole instead. The block is recorded in HasFields; Values2 gives its format,
        /// IndentBlocks its size and UpdateMD5 its column count.
        /// </summary>
        private void StartComment(SelectTool HasFields, TUIRectangle NoSkipPrompt, TXlsCellRange TablePrefix, int HasRootClass, int Issuer, out TFlxFormat Values2, out TUISize IndentBlocks, out int UpdateMD5)
        {
            // Height starts with the first row.
            double HtmlOffset = ToUInt(HasRootClass);
            int FileBytes = Issuer;
            TestDivRem(HasFields, TablePrefix.Right, HasRootClass, ref FileBytes, out Values2, out TXlsCellRange CombinedHvac, out TXlsCellRange ApplicationPath);
            int BlockSizes;

            if (!CreateFunc(Values2, ApplicationPath))
            {
                BlockSizes = checked(HasRootClass + 1);

                while (BlockSizes <= TablePrefix.Bottom)
                {
                    int AvgCallMax = Issuer;
                    // EmptyMember is FileBytes - 1, so the run in the next row cannot pass the
                    // block's last column.
                    TestDivRem(HasFields, checked(FileBytes - 1), BlockSizes, ref AvgCallMax, out TFlxFormat NativeOffset, out CombinedHvac, out TXlsCellRange PaneOptsData);

                    // Each further row must start with a range GetConsumer accepts against the
                    // block's first range, and end at the same column; otherwise the block ends
                    // above it.
                    if (!GetConsumer(ApplicationPath.Top, ApplicationPath.Left, PaneOptsData.Top, PaneOptsData.Left, Values2, NativeOffset))
                        break;

                    if (AvgCallMax != FileBytes)
                        break;

                    BlockSizes = checked(BlockSizes + 1);

                    // Stops growing once the block is taller than the area; rows below are left to
                    // later blocks.
                    if (HtmlOffset > NoSkipPrompt.Height)
                        break;

                    HtmlOffset += ToUInt(checked(BlockSizes - 1));
                }
            }
            else
            {
                // Takes the whole merged range; its height comes from EnqueueCall over its rows.
                FileBytes = checked(ApplicationPath.Right + 1);
                BlockSizes = checked(ApplicationPath.Bottom + 1);
                HtmlOffset = EnqueueCall(HasRootClass, BlockSizes);
            }
            double MemberAnimation = Append(Issuer, FileBytes);
            HasFields.GetLocalCount(HasRootClass, Issuer, BlockSizes, FileBytes);
            // Column count; for example, Issuer 3 and FileBytes 6 give 3, which NextStage adds to
            // its column cursor.
            UpdateMD5 = checked(FileBytes - Issuer);

            IndentBlocks = new TUISize(MemberAnimation, HtmlOffset);
        }

        /// <summary>
        /// Paints cell background fills of DirectionToken inside Uptime, row by row and left to
        /// right. Cells inside a block already recorded in ClassOffset are jumped over by its
        /// width. Every other cell starts a new block through StartComment, which is painted when
        /// its pattern is not None. CmHashMap caches the last gradient rectangle so that blocks of
        /// one table share it.
        /// </summary>
        private void NextStage(TXlsCellRange DirectionToken, TUIRectangle Uptime)
        {
            int RequestColumn = DirectionToken.Top;
            double SuggestedValue = Uptime.Top;
            SelectTool ClassOffset = new SelectTool();

            InsertFlags CmHashMap = null;

            while (RequestColumn <= DirectionToken.Bottom)
            {
                int FkNamespace = DirectionToken.Left;
                double JmsDestination = 0;
                while (FkNamespace <= DirectionToken.Right)
                {
                    // A hit means the cell belongs to a block recorded by an earlier row.
                    if (ClassOffset.PeekTriggers(RequestColumn, FkNamespace, out int WildRtspIvr))
                    {
                        TXlsCellRange RemainingDignities = ClassOffset[WildRtspIvr];

                        // A row stops once x has passed the area width; the check comes before
                        // adding the next width.
                        if (JmsDestination > Uptime.Width)
                            break;

                        JmsDestination += Append(FkNamespace, checked(RemainingDignities.Right + 1));
                        FkNamespace = checked(RemainingDignities.Right + 1);
                        continue;
                    }

                    StartComment(ClassOffset, Uptime, DirectionToken, RequestColumn, FkNamespace, out TFlxFormat ClientS3Source, out TUISize NativeEngStringActionBlock, out int ForceBase64OffsetHandler);

                    if (ClientS3Source.FillPattern.Pattern != TFlxPatternStyle.None)
                    {
                        TExcelColor TeeDoc = ClientS3Source.FillPattern.BgColor;
                        TExcelColor PlacementsFo = ClientS3Source.FillPattern.FgColor;
                        TUIColor CommentedInternal = Colors.Black;
                        // Solid fills default to a white foreground and other patterns to black.
                        // That default is used when the color cannot be resolved and always when
                        // OuterJoined is set, which also forces a white background.
                        if (ClientS3Source.FillPattern.Pattern == TFlxPatternStyle.Solid)
                            CommentedInternal = Colors.White;

                        TUIColor InterpreterTiming = OuterJoined ? CommentedInternal : PlacementsFo.ToColor(EllipseOffset, CommentedInternal);
                        TUIColor FqdnInternal = OuterJoined ? Colors.White : TeeDoc.ToColor(EllipseOffset, Colors.White);
                        TUIRectangle NativeEngSubscribe = ForData(ref Uptime, SuggestedValue, JmsDestination, ref NativeEngStringActionBlock);
                        TUIRectangle DebugLogging = NativeEngSubscribe;

                        // The gradient rectangle spans the table, while the brush fills only this
                        // block's rectangle.
                        if (ClientS3Source.FillPattern.Pattern == TFlxPatternStyle.Gradient)
                            IsMinima(RequestColumn, FkNamespace, ForceBase64OffsetHandler, ref DebugLogging, ref CmHashMap);

                        // The brush is disposed after each block.
                        using (TUIBrush AttachBytes = UnaryMutator.MetastreamOf(ClientS3Source.FillPattern.Pattern, InterpreterTiming, FqdnInternal, ClientS3Source.FillPattern.Gradient, DebugLogging, EllipseOffset, EllipseOffset.PrintBlackAndWhite))
                            NeverVerify.FillRectangle(AttachBytes, NativeEngSubscribe);
                    }

                    // Advances by the block's column count, so cells inside it are not visited
                    // again in this row.
                    FkNamespace = checked(FkNamespace + ForceBase64OffsetHandler);

                    if (JmsDestination > Uptime.Width)
                        break;

                    JmsDestination += NativeEngStringActionBlock.Width;
                }


                // Rows stop once y has passed the bottom of the area.
                if (SuggestedValue > Uptime.Bottom)
                    break;

                SuggestedValue += ToUInt(RequestColumn);
                RequestColumn = checked(RequestColumn + 1);
                ClassOffset.WordBoundary6(RequestColumn);
            }
        }

        /// <summary>
        /// Replaces SerializedData with a rectangle covering the whole table that holds the cell,
        /// so a gradient runs across the table instead of restarting in each block. The result is
        /// cached in ValueUser with the table range and reused for any cell inside it. Without a
        /// table, the rectangle is left as is. When MdPinvokeImpl is set, the x origin is measured
        /// from the columns after the table's right edge.
        /// </summary>
        private void IsMinima(int EmittedEvents, int CodeValue2, int SqlFilter, ref TUIRectangle SerializedData, ref InsertFlags ValueUser)
        {
            if (ValueUser != null && ValueUser.SystemCore.Contains(EmittedEvents, CodeValue2))
            {
                SerializedData = ValueUser.ReqTimedOut;
                return;
            }

            TTableDefinition YetMsg = EllipseOffset.GetTableAtCell(EllipseOffset.ActiveSheet, EmittedEvents, CodeValue2);

            if (YetMsg != null)
            {
                double iterVarRelation = MdPinvokeImpl ? SerializedData.Left + checked(Append(YetMsg.Range.Right + 1, CodeValue2 + SqlFilter)) : SerializedData.Left + Append(CodeValue2, YetMsg.Range.Left);

                SerializedData = checked(new TUIRectangle(iterVarRelation, SerializedData.Top + EnqueueCall(EmittedEvents, YetMsg.Range.Top), Append(YetMsg.Range.Left, YetMsg.Range.Right + 1), EnqueueCall(YetMsg.Range.Top, YetMsg.Range.Bottom + 1)));
                ValueUser = new InsertFlags(YetMsg.Range, SerializedData);
                return;
            }
        }


        /// <summary>
        /// Block rectangle at y RegularExit. It is offset Library from the left edge, or from the
        /// right edge going leftward when MdPinvokeImpl is set. Example: Right 500, Library 100 and
        /// width 50 give x 350 mirrored; Left 0 gives x 100 otherwise.
        /// </summary>
        private TUIRectangle ForData(ref TUIRectangle AffectedEntity, double RegularExit, double Library, ref TUISize SubProperName)
        {
            if (MdPinvokeImpl)
                return new TUIRectangle(AffectedEntity.Right - Library - SubProperName.Width, RegularExit, SubProperName.Width, SubProperName.Height);
            else
                return new TUIRectangle(AffectedEntity.Left + Library, RegularExit, SubProperName.Width, SubProperName.Height);
        }

        /// <summary>
        /// Prints all headers and footers of this page.
        /// </summary>
        /// <param name="HasText">Rectangle in the paper were we need to print the headers and footers (in points)</param>
        /// <param name="ReadOutEvents">Page Number</param>
        /// <param name="DetailTable">Number of pages to be printed</param>
        /// <param name="ShowAsPopup">Rectangle with the printable area of the paper (in points)</param>
        /// <param name="SearchPattern">Rectangle where we can draw, including the margins (in points)</param>
        private void DoSecondPhase(TUIRectangle HasText, int ReadOutEvents, int DetailTable, TUIRectangle ShowAsPopup, TUIRectangle SearchPattern)
        {
            try
            {
                THeaderAndFooter MaxProcessLimit = BlockIdPrefix.GetPageHeaderAndFooter();
                string OtherClickInterval = MaxProcessLimit.GetHeader(ReadOutEvents);
                string OtherClickCounter = MaxProcessLimit.GetFooter(ReadOutEvents);
                THeaderAndFooterKind AttributeOf = MaxProcessLimit.GetHeaderAndFooterKind(ReadOutEvents);

                // Returning here still runs the finally block, which sets the clip to ShowAsPopup.
                if (OtherClickCounter.Length == 0 && OtherClickInterval.Length == 0)
                    return;

                // The clip widens to SearchPattern, which includes the margins. The finally block
                // restores ShowAsPopup even when drawing throws.
                NeverVerify.SetClipReplace(SearchPattern);

                // PackagesFile offsets are divided by 100 and scaled by ChunkRecs; zero or
                // negative values give no offset.
                double AnyProc = PackagesFile.Left > 0 ? PackagesFile.Left / 100.0 * ChunkRecs : 0;
                double FinalPredicate = PackagesFile.Top > 0 ? PackagesFile.Top / 100.0 * ChunkRecs : 0;

                TUIRectangle OuterJs = HasText;
                // With AlignMargins the sections span the printable area horizontally, and the
                // left and right sections get no inset.
                if (MaxProcessLimit.AlignMargins)
                {
                    OuterJs.X = ShowAsPopup.X;
                    OuterJs.Width = ShowAsPopup.Width;
                }

                // ScaleWithDoc makes header and footer fonts and images follow FlagSynthetic;
                // otherwise they use zoom 1.
                double NewPersonal = MaxProcessLimit.ScaleWithDoc ? FlagSynthetic : 1;
                double ArgMs = MaxProcessLimit.AlignMargins ? 0 : 54; //0.75*72 =(54), We add 3/4 inch for non aligned headers/footers.


                // Headers and footers can be hidden separately through CenterThumb flags, and each
                // drawn part is wrapped in a tagged content block.
                if ((CenterThumb & THidePrintObjects.Headers) == 0)
                {

                    NeverVerify.TagContentBegin(MockDbFactory.Broadcast, null);
                    // Header y lies EventId1.Header × ChunkRecs below HasText.Top. The footer uses
                    // section position 3 and lies EventId1.Footer × ChunkRecs above the bottom
                    // edge.
                    MultipleTags(AttributeOf, 0, OuterJs, AnyProc, OtherClickInterval, ReadOutEvents, DetailTable, HasText.Top + EventId1.Header * ChunkRecs - FinalPredicate, false, NewPersonal, ArgMs);
                    NeverVerify.TagContentEnd();
                }

                if ((CenterThumb & THidePrintObjects.Footers) == 0)
                {
                    NeverVerify.TagContentBegin(MockDbFactory.Undolist, null);
                    MultipleTags(AttributeOf, 3, OuterJs, AnyProc, OtherClickCounter, ReadOutEvents, DetailTable, HasText.Top + HasText.Height - EventId1.Footer * ChunkRecs - FinalPredicate, true, NewPersonal, ArgMs);
                    NeverVerify.TagContentEnd();
                }
            }
            finally
            {
                NeverVerify.SetClipReplace(ShowAsPopup);
            }
        }

        /// <summary>
        /// Decides whether the cell at (RunProjections, ExternalHttpIp) with format IconFile can
        /// join a block begun at (AttributeCount, SomeString) with format TotalBytes. Gradient
        /// fills join only inside the same table and with an equal gradient. Other fills need an
        /// equal pattern and equal background and foreground colors.
        /// </summary>
        private bool GetConsumer(int AttributeCount, int SomeString, int RunProjections, int ExternalHttpIp, TFlxFormat TotalBytes, TFlxFormat IconFile)
        {
            if (TotalBytes.FillPattern.Pattern == TFlxPatternStyle.Gradient)
            {
                TTableDefinition NativeEngExperiment = EllipseOffset.GetTableAtCell(EllipseOffset.ActiveSheet, AttributeCount, SomeString);
                return NativeEngExperiment != null && NativeEngExperiment.Range.Contains(RunProjections, ExternalHttpIp) && (TotalBytes.FillPattern.Pattern == IconFile.FillPattern.Pattern && TotalBytes.FillPattern.Gradient.Equals(IconFile.FillPattern.Gradient));
            }

            return (TotalBytes.FillPattern.Pattern == IconFile.FillPattern.Pattern && TotalBytes.FillPattern.BgColor == IconFile.FillPattern.BgColor && TotalBytes.FillPattern.FgColor == IconFile.FillPattern.FgColor);
        }

        /// <summary>
        /// Grows a run to the right in row Guilty from column TextProvider, one merged range at a
        /// time. It stops at EmptyMember, at a cell already recorded in Coffeescript, at a
        /// multi-cell gradient range, or at the first range GetConsumer rejects; a multi-cell
        /// gradient start never grows. On return, TextProvider is one past the run and capped at
        /// EmptyMember + 1. AString is the start format, ListItemText the start range, and
        /// PropertyB the last range examined, which may lie outside the run.
        /// </summary>
        private void TestDivRem(SelectTool Coffeescript, int EmptyMember, int Guilty, ref int TextProvider, out TFlxFormat AString, out TXlsCellRange PropertyB, out TXlsCellRange ListItemText)
        {
            PropertyB = KeyDown3(Guilty, TextProvider, out bool DeriveDesignByName);
            ListItemText = PropertyB;
            // Format of the range's top-left cell.
            AString = RemapToken(PropertyB.Top, PropertyB.Left, DeriveDesignByName);

            bool MethodParameters = CreateFunc(AString, PropertyB);
            TextProvider = checked(PropertyB.Right + 1);
            bool ReadOpenShift = !MethodParameters;

            while (TextProvider <= EmptyMember && ReadOpenShift)
            {

                if (Coffeescript.IntToBool(Guilty, TextProvider))
                    break;

                PropertyB = KeyDown3(Guilty, TextProvider, out DeriveDesignByName);
                TFlxFormat TriggerUsage = RemapToken(PropertyB.Top, PropertyB.Left, DeriveDesignByName);

                if (CreateFunc(TriggerUsage, PropertyB))
                    ReadOpenShift = false;
                else if (GetConsumer(ListItemText.Top, ListItemText.Left, PropertyB.Top, PropertyB.Left, AString, TriggerUsage))
                    TextProvider = checked(PropertyB.Right + 1);
                else
                    ReadOpenShift = false;
            }

            // A range ending beyond EmptyMember is cut back; for example, EmptyMember 5 and a
            // range ending at column 7 leave TextProvider at 6.
            if (TextProvider > checked(EmptyMember + 1))
                TextProvider = checked(EmptyMember + 1);
        }
    }
    #endregion PluginFixture
}
