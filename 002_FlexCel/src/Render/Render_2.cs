/*
 * Lays out and draws chart data labels. GenerateNewId drives the work: it sends free-standing
 * labels through BindToHeaders and each per-series label entry straight to GetHistory. GetHistory
 * builds the label text with GetInterface, measures it, and shifts a padded box around it
 * according to the two anchor modes. It then draws the frame (NameChange), the text, and
 * optionally a leader line back to the data point (CheckDisposed). Ruleset and ProcessOutput carry
 * per-label settings and geometry between these steps, and the text drawing is bracketed by
 * DateTimeNull.ProcessItems and TestAndNull.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Per-label settings: four numbers and three flags set by the constructor, plus fields
    /// assigned elsewhere. GetHistory reads only ContractType, to decide whether FileFound reshapes
    /// the label.
    /// </summary>
    internal class Ruleset : System.Object
    {
        internal double CUShort;
        internal double Checksum;
        internal double DefaultUser;
        internal double RouteCache;
        internal bool ClientJoin;
        internal bool ExternalUrl;
        internal bool EnvVariable;

        /// <summary>
        /// Parameter order differs from field order: IsAutoInc goes to EnvVariable and ViewState
        /// goes to ExternalUrl, so check positions when adding arguments.
        /// </summary>
        internal Ruleset(double Bindings, double UtcInstance, double SyncRoot, double Attendee, bool Something, bool IsAutoInc, bool ViewState)
        {
            this.CUShort = Bindings;
            this.Checksum = UtcInstance;
            this.DefaultUser = SyncRoot;
            this.RouteCache = Attendee;
            this.ClientJoin = Something;
            this.EnvVariable = IsAutoInc;
            this.ExternalUrl = ViewState;
        }
        internal double PendingWrites;
        internal double RestartService;
        internal bool CurrentChain;
        internal TFlxChartFont MinKey;
        internal string MethodProps;
        internal string Required1;
        internal TAxisLineOptions StartLocations;
        internal TAxisTickOptions OffColumnEnd;
        internal TAxisRangeOptions GenericExecute;
        internal bool CurrentLayout;
        /// <summary>
        /// When this is set on either Ruleset passed to GetHistory, FileFound adjusts both the
        /// anchor rectangle and the measured text geometry.
        /// </summary>
        internal bool ContractType;
        internal bool InnerPal;
        internal bool HeartbeatInfo;
        internal SimpleExample Checked;
        internal SimpleExample Ensures;
        internal SimpleExample Parameter;
        internal bool Cookietype;
        internal object[] HalfUp;
        internal TDataLabel HseparatorMap;
    }

    /// <summary>
    /// Pairs a string with an int; both are set only through the constructor.
    /// </summary>
    internal class VimHost : System.Object
    {
        internal string OffProperty;
        internal int AlphaChannel;

        internal VimHost(string IdCodeKey, int HasCookies)
        {
            this.OffProperty = IdCodeKey;
            this.AlphaChannel = HasCookies;
        }
    }

    /// <summary>
    /// Chart part that lays out and draws data labels for the series it was built with. It keeps
    /// that series array and a helper used for extra label adjustments.
    /// </summary>
    internal class SomeEndpoint : LongConstant
    {
        /// <summary>
        /// Length of the short straight stub that CheckDisposed adds just outside the chosen box
        /// edge before the line reaches the edge. For example, on a left edge midpoint (100,50) the
        /// stub point is (95,50).
        /// </summary>
        internal const double Lpart = 5;
        /// <summary>
        /// Series indexed by series number. GetInterface bounds-checks every index into it, while
        /// GenerateNewId iterates over all of it.
        /// </summary>
        private ChartSeries[]
        IgnoredField;
        /// <summary>
        /// Called from GetHistory only when a ContractType flag is set on one of the label's
        /// Rulesets.
        /// </summary>
        private CorSymVarFlag
        FileFound;

        /// <summary>
        /// The first nine arguments go unchanged to the base class; only the series array and the
        /// adjustment helper are kept here.
        /// </summary>
        internal SomeEndpoint(MongoOp ConnectionType, ExcelFile Artist, ExpressionNode ConventionPack, ExcelChart FavoriteCheese, TUIRectangle RealObject, TUIRectangle DefaultClosed, GuidHeap JoinKeyword, double IsBsonSymbol, TChartOptions[] IsNLogPresent, ChartSeries[] Contents, CorSymVarFlag InStandbyMode)
            : base(ConnectionType, Artist, ConventionPack, FavoriteCheese, RealObject, DefaultClosed, JoinKeyword, IsBsonSymbol, IsNLogPresent)
        {
            this.IgnoredField = Contents;
            this.FileFound = InStandbyMode;
        }

        /// <summary>
        /// Runs two passes. First, each standalone label in TypeUnderTest is laid out relative to
        /// OrderSeats via BindToHeaders. Then, for every series, it asks IsUnix for that series'
        /// label entries and passes each entry's stored geometry and settings to GetHistory.
        /// </summary>
        internal void GenerateNewId(TDataLabel[]
        TypeUnderTest, AssemblyEx IsUnix, Ruleset[]
        SourceColumn, Ruleset[]
        BooleanValue)
        {

            // A null label array is allowed and only skips the first pass.
            if (TypeUnderTest != null)
            {
                for (int i = 0; i < TypeUnderTest.Length; i++)
                {
                    // Only labels whose LinkedTo is not DataLabel are drawn in this pass.
                    if (TypeUnderTest[i].LinkedTo != TLinkOption.DataLabel)
                    {
                        BindToHeaders(TypeUnderTest[i]);
                    }
                }
            }

            for (int i = 0; i < IgnoredField.Length; i++)
            {
                // A null result means the series has no label entries, so the series is skipped.
                BecomeClone ChartEnum = IsUnix.BeginSession(i, IgnoredField[i].ChartOptionsIndex);

                if (ChartEnum == null)
                {
                    continue;
                }

                // The index runs from 0 through NodePool inclusive; null entries are filtered out
                // just below.
                for (int j = 0; j <= ChartEnum.NodePool; j++)
                {
                    ProcessOutput Ca = ChartEnum[j];
                    // Skips deleted labels and labels whose SeriesIndex points past the series
                    // array. A negative SeriesIndex passes this check and is replaced next.
                    if (Ca == null
                        || Ca.TrueStatement.LabelOptions.Deleted
                        || Ca.TrueStatement.SeriesIndex >= IgnoredField.Length)
                    {
                        continue;
                    }

                    // Per-series labels are always given the default label font as their fallback
                    // font.
                    TFlxChartFont LabelFont = CtorAttributes.DefaultLabelFont;

                    int DataSeries = Ca.TrueStatement.SeriesIndex;
                    // A negative SeriesIndex means "this series". For example, an entry found in
                    // series 3 with SeriesIndex -1 formats its text from IgnoredField[3].
                    if (DataSeries < 0)
                    {
                        DataSeries = i;
                    }

                    // j becomes the point index that GetInterface uses to pick the category and
                    // value. TakeCount arrives in GetInterface as the percentage to print, and Ca
                    // itself is passed so a leader line can be drawn.
                    GetHistory(Ca.TrueStatement, DataSeries, Ca.Parent, j, Ca.TakeCount, Ca.GossipTimeout, Ca.CharMap, Ca.TabControl, Ca.TopLevels, Ca, Ca.AssemblyTask, Ca.BaseCommitRev, LabelFont);
                }
            }
        }

        /// <summary>
        /// Builds the label text, or returns null when there is nothing to show. Manual labels
        /// print their first stored value. SeriesInfo labels join series name, category, value and
        /// percentage in that fixed order, and any other data type yields null. PixelGrid is the
        /// series index, IsReadyForSend the point index and PageLocation the percentage value.
        /// </summary>
        internal TRichString GetInterface(Ruleset
        InstructFile, TDataLabel AppGuid, int PixelGrid, int IsReadyForSend, double PageLocation)
        {
            // Receives the color each FormatValue call reports by ref; the returned text carries
            // no use of it.
            TUIColor CldrVersion = TUIColor.Empty;

            switch (AppGuid.LabelOptions.DataType)
            {
                case TLabelDataValue.Manual:
                    object[] Data = AppGuid.LabelValues;
                    if (Data == null
                        || Data.Length == 0)
                    {
                        // No stored manual values means no label text, so GetHistory draws nothing
                        // for this label.
                        return null;
                    }

                    // A stored rich string is returned as is, without applying the label's number
                    // format.
                    TRichString Rtf = Data[0] as TRichString;

                    if (Rtf != null)
                    {
                        return Rtf;
                    }

                    return TFlxNumberFormat.FormatValue(Data[0], AppGuid.NumberFormat, ref CldrVersion, BaseAddress);

                case TLabelDataValue.SeriesInfo:

                    // Title-linked labels show only the series TitleValue, formatted with an empty
                    // format string. The Show* flags are ignored for these labels.
                    if (AppGuid.LinkedTo == TLinkOption.ChartTitle)
                    {
                        object Title = null;
                        if (PixelGrid >= 0 && PixelGrid < IgnoredField.Length) Title = IgnoredField[PixelGrid].TitleValue;
                        if (Title != null)
                        {
                            string wString2 = string.Empty;
                            return TFlxNumberFormat.FormatValue(Title, wString2, ref CldrVersion, BaseAddress);
                        }
                        return null;
                    }

                    // The default separator is "; ", and a separator set on the label replaces it.
                    TRichString Separator = new TRichString("; ");
                    if (AppGuid.LabelOptions.Separator != null)
                    {
                        Separator = new TRichString(AppGuid.LabelOptions.Separator);
                    }

                    // Buffer stays null until the first enabled part, so that part gets no leading
                    // separator. If no Show flag is set, the method returns null.
                    TRichString Buffer = null;

                    if (AppGuid.LabelOptions.ShowSeriesName)
                    {
                        if (Buffer == null)
                        {
                            Buffer = new TRichString();
                        }
                        else Buffer += Separator;

                        object SeriesName = null;
                        // An out-of-range series index leaves SeriesName null. The separator has
                        // already been appended, so the result can end in a bare separator.
                        if (PixelGrid >= 0 && PixelGrid < IgnoredField.Length) SeriesName = ModelObject.CheckXMLState(IgnoredField[PixelGrid].TitleValue, IgnoredField[PixelGrid].SeriesNumber);
                        if (SeriesName != null)
                        {
                            // The format for the series name comes from CheckIsFrozen with an
                            // empty first argument and no label format.
                            string InstanceId = MongoOp.CheckIsFrozen(string.Empty, null, InstructFile);
                            Buffer += TFlxNumberFormat.FormatValue(SeriesName, InstanceId, ref CldrVersion, BaseAddress);
                        }
                    }

                    if (AppGuid.LabelOptions.ShowCategories)
                    {
                        if (Buffer == null)
                        {
                            Buffer = new TRichString();
                        }
                        else Buffer += Separator;

                        if (PixelGrid >= 0 && PixelGrid < IgnoredField.Length)
                        {
                            object[] Categories = IgnoredField[PixelGrid].CategoriesValues;
                            object Category = null;
                            if (Categories != null) //dynamic arrays might return null.
                            {
                                if (IsReadyForSend >= 0 && IsReadyForSend < Categories.Length)
                                {
                                    Category = Categories[IsReadyForSend];
                                }
                            }
                            else
                            {
                                // When the series has no category array, the category text comes
                                // from OnReadSuccess.BogusReturn for this point index. That call
                                // also overwrites CldrVersion.
                                string NumberString = null;
                                OnReadSuccess.BogusReturn(InstructFile, IsReadyForSend, 1, out CldrVersion, out NumberString);
                                Category = NumberString;
                            }

                            string[] CatFormats = IgnoredField[PixelGrid].CategoriesFormats;
                            string CatFormat = null;
                            // A per-point category format is used only when the format array
                            // exists and covers this point index.
                            if (CatFormats != null
                                && IsReadyForSend >= 0 && IsReadyForSend < CatFormats.Length)
                            {
                                CatFormat = CatFormats[IsReadyForSend];
                            }

                            if (Category != null)
                            {
                                //May be false if the categories is a series of text but the format is general, in that case we don't want to format it.
                                string wString3 = null;
                                // When percentages are shown, the label's NumberFormat is used for
                                // the percentage below, so the category is formatted with a null
                                // format here.
                                if (!AppGuid.LabelOptions.ShowPercents)
                                {
                                    wString3 = MongoOp.CheckIsFrozen(AppGuid.NumberFormat, CatFormat, InstructFile);
                                }
                                Buffer += TFlxNumberFormat.FormatValue(Category, wString3, ref CldrVersion, BaseAddress);
                            }
                        }
                    }

                    if (AppGuid.LabelOptions.ShowValues)
                    {
                        if (Buffer == null)
                        {
                            Buffer = new TRichString();
                        }
                        else Buffer += Separator;

                        if (PixelGrid >= 0 && PixelGrid < IgnoredField.Length)
                        {
                            object[] Values = IgnoredField[PixelGrid].DataValues;
                            // A missing value array or an out-of-range point index adds nothing
                            // after the separator that was already appended.
                            if (Values != null //dynamic arrays might return null.
                                && IsReadyForSend >= 0 && IsReadyForSend < Values.Length)
                            {

                                string[] DataFormats = IgnoredField[PixelGrid].DataFormats;
                                string DataFormat = null;
                                if (DataFormats != null
                                    && IsReadyForSend >= 0 && IsReadyForSend < DataFormats.Length)
                                {
                                    DataFormat = DataFormats[IsReadyForSend];
                                }

                                //May be false if the data is a series of text but the format is general, in that case we don't want to format it.
                                string wString4 = null;
                                // As for categories, showing percentages leaves the value with a
                                // null format so the label format applies only to the percentage.
                                if (!AppGuid.LabelOptions.ShowPercents)
                                {
                                    wString4 = MongoOp.CheckIsFrozen(AppGuid.NumberFormat, DataFormat, InstructFile);
                                }

                                Buffer += TFlxNumberFormat.FormatValue(Values[IsReadyForSend], wString4, ref CldrVersion, BaseAddress);
                            }
                        }
                    }

                    // With the default separator, categories plus percentage give "Q1" then a line
                    // break then "25%". Values plus percentage give "10; 25%" on one line.
                    if (AppGuid.LabelOptions.ShowPercents)
                    {
                        if (Buffer == null)
                        {
                            Buffer = new TRichString();
                        }
                        else if (AppGuid.LabelOptions.ShowCategories && !AppGuid.LabelOptions.ShowValues)
                        {
                            Buffer += new TRichString("\n");
                        }
                        else Buffer += Separator;

                        // Uses the label's own format as resolved by CheckIsFrozen, and falls back
                        // to "0%" when that is empty. For example, a PageLocation of 0.25 prints
                        // as 25%.
                        string Format = MongoOp.CheckIsFrozen(AppGuid.NumberFormat, null, InstructFile);
                        if (Format == null || Format.Length <= 0)
                        {
                            Format = "0%";
                        }

                        Buffer += TFlxNumberFormat.FormatValue(PageLocation, Format, ref CldrVersion, BaseAddress);
                    }

                    return Buffer;
            }

            // Data types other than Manual and SeriesInfo produce no text.
            return null;
        }

        /// <summary>
        /// Every position value goes through the same branch. It offsets from OrderSeats by
        /// TextOptions X and Y divided by 4000 of its width and height, using the given size. For
        /// example, Left 100, Width 800 and X 2000 give a Left of 100 + 800·2000/4000 = 500.
        /// </summary>
        private TUIRectangle GetDetail(TDataLabel Processes, double PendingInvite, double AllTargets)
        {
            switch (Processes.LabelOptions.Position)
            {
                case TChartDataLabelPosition.Default:

                default:
                    return new TUIRectangle(OrderSeats.Left + OrderSeats.Width * Processes.TextOptions.X / 4000, OrderSeats.Top + OrderSeats.Height * Processes.TextOptions.Y / 4000, PendingInvite, AllTargets);

            }
        }

        /// <summary>
        /// Returns one fifth of the rectangle's width; for example, a width of 500 gives 100.
        /// </summary>
        internal static double SetVerbose(TUIRectangle
        CreatedType)
        {
            return CreatedType.Width / 5;
        }

        /// <summary>
        /// Uses the same X/Y offset arithmetic as GetDetail, but relative to the given rectangle.
        /// The result is one fifth of that rectangle's width and its full height.
        /// </summary>
        internal static TUIRectangle ConvertString(TUIRectangle
        OverloadedData, TDataLabel FormatProvider)
        {
            TUIRectangle Data = new TUIRectangle(OverloadedData.Left + OverloadedData.Width * FormatProvider.TextOptions.X / 4000, OverloadedData.Top + OverloadedData.Height * FormatProvider.TextOptions.Y / 4000, SetVerbose(OverloadedData), OverloadedData.Height);

            return Data;
        }

        /// <summary>
        /// Moves RouteLength.Parent only in MDPARENT mode, and only when Height is false, then
        /// returns true. Each coordinate is shifted by its scale factor times the Value2fff size
        /// times X1 or Y1 over 1000, then clamped into Balance. For example, width 200, X1 500 and
        /// IsAccessor 1 move X right by 100.
        /// </summary>
        internal static bool GetIntDefault(TUIRectangle
        Balance, TUIRectangle Value2fff, ProcessOutput RouteLength, bool
        Height, double IsAccessor, double Important)
        {
            TChartLabelPosition Position = RouteLength.TrueStatement.TextOptions.Position;

            switch (Position.TopLeftMode)
            {
                case TChartLabelPositionMode.MDPARENT:
                    if (Height) return false;

                    RouteLength.Parent.X += IsAccessor * Value2fff.Width * Position.X1 / 1000.0;
                    if (RouteLength.Parent.X < Balance.X) RouteLength.Parent.X = Balance.X;
                    if (RouteLength.Parent.X > Balance.Right) RouteLength.Parent.X = Balance.Right;

                    RouteLength.Parent.Y += Important * Value2fff.Height * Position.Y1 / 1000.0;
                    if (RouteLength.Parent.Y < Balance.Y) RouteLength.Parent.Y = Balance.Y;
                    if (RouteLength.Parent.Y > Balance.Bottom) RouteLength.Parent.Y = Balance.Bottom;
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
        /// Lays out a standalone label against OrderSeats. A null or deleted label draws nothing.
        /// </summary>
        internal void BindToHeaders(TDataLabel CodeSize)
        {
            if (CodeSize == null) return;
            if (CodeSize.LabelOptions != null && CodeSize.LabelOptions.Deleted) return;

            TUIRectangle UserInput = GetDetail(CodeSize, OrderSeats.Width, OrderSeats.Height);

            // For example, with OrderSeats.Right at 900 and the label's Left at 500, the text gets
            // 390 units of width.
            UserInput.Width = OrderSeats.Right - UserInput.Left - 10; // labels do not have to start within the graph area.
            // Dict1 and InKeywordRole keep the width and height computed here. Point 0 and a
            // percentage of 0 feed GetInterface, and a null ProcessOutput means no leader line is
            // drawn.
            GetHistory(CodeSize, CodeSize.SeriesIndex, UserInput, 0, 0.0, ErrorStatus.Dict1, SectionAuto.InKeywordRole, 0.0, 0.0, null, null, null, null);
        }

        /// <summary>
        /// Lays out and draws one label with its UserId anchor rectangle. RawUrl and Website pick
        /// the horizontal placement and IsUnique and IsVector the vertical one. UserId is shifted
        /// in place by the alignment, and nothing is drawn when the text is null or measures to
        /// zero lines.
        /// </summary>
        internal void GetHistory(TDataLabel
        BufferSize, int StringC, TUIRectangle UserId, int VisualLength, double DeliveryDate, ErrorStatus RawUrl, SectionAuto IsUnique, double Website, double IsVector, ProcessOutput AverageColor, Ruleset CodeMappings, Ruleset Instances, TFlxChartFont CreateStream)
        {
            if (BufferSize == null) return;
            int IoDevice1 = 0;

            // Any horizontal mode other than Dict1 narrows the text width to one fifth of
            // OrderSeats. Any vertical mode other than InKeywordRole makes the height the full
            // OrderSeats height.
            if (RawUrl != ErrorStatus.Dict1)
            {
                UserId.Width = SetVerbose(OrderSeats);
            }
            if (IsUnique != SectionAuto.InKeywordRole)
            {
                UserId.Height = OrderSeats.Height;
            }

            // Without TextOptions the label is centered both ways with zero rotation.
            FlexCel.Core.THFlxAlignment CopyEventHandler = FlexCel.Core.THFlxAlignment.center;
            TVFlxAlignment IoTranspose = TVFlxAlignment.center;
            if (BufferSize.TextOptions != null)
            {
                CopyEventHandler = BufferSize.TextOptions.HAlign;
                IoTranspose = BufferSize.TextOptions.VAlign;
                IoDevice1 = BufferSize.TextOptions.Rotation;
            }

            bool
            Allocate;
            TUIFont
            DealChaincode;

            if (BufferSize.TextOptions != null
                && BufferSize.TextOptions.Font != null)
            {
                // A font set on the label itself, like the default or inherited font, is multiplied
                // by its own Scale.
                DealChaincode = DecimalInteger.IsProtocolUrl(BufferSize.TextOptions.Font.Font, BufferSize.TextOptions.Font.Scale * TotalHeight);
            }
            else
            {
                // When the label has no font of its own, the caller's font replaces the default
                // label font. Either font is still scaled by its Scale times TotalHeight.
                TFlxChartFont LabelFont = CtorAttributes.DefaultLabelFont;
                if (CreateStream != null)
                {
                    LabelFont = CreateStream;
                }
                DealChaincode = DecimalInteger.IsProtocolUrl(LabelFont.Font, LabelFont.Scale * TotalHeight);
            }

            // Text is built with a null InstructFile. A null result returns before anything,
            // including the frame, is drawn.
            TRichString BufferEx = GetInterface(null, BufferSize, StringC, VisualLength, DeliveryDate);

            if (BufferEx == null) return;
            bool
            DeviceName;
            // The returned angle is used as degrees: Size and Location1 are its sine and cosine,
            // computed once and reused for layout.
            double
            IoDevice2 = AXmlParser.LineInserted(IoDevice1, out DeviceName);
            double
            Size = Math.Sin(IoDevice2 * Math.PI / 180);
            double
            Location1 = Math.Cos(IoDevice2 * Math.PI / 180);

            TUISize Buffer1;
            CaseClause DeviceHandlePath;
            SetContentType LocationDescription;
            BlobType LocationIdentifier1 = BlobType.ResetContent;
            MasterInfo Delay1 = MasterInfo.MovableRange;

            // Converts the alignments into the layout enums BlobType and MasterInfo, and sets the
            // Allocate flag used when positioning lines.
            AXmlParser.MakeMemberName(CopyEventHandler, ref LocationIdentifier1, out Allocate);
            AXmlParser.RecenterView(IoTranspose, IoDevice2, ref Delay1);
            // Measures the text into Buffer1 and the line list DeviceHandlePath. No lines means
            // nothing to draw, so the method returns.
            BenchEngine.CopySizeFrom(DateTimeNull, DecimalInteger, TotalHeight, UserId, 0.0, true, IoDevice2, DeviceName, BufferEx, DealChaincode, null, out Buffer1, out DeviceHandlePath, out LocationDescription);
            if (DeviceHandlePath.Count <= 0) return;

            double[] Image, IsNullable;

            // Gives the text's bounding box plus two coordinate arrays. Later steps pass the
            // arrays along with the box to GetModule, FileFound and the text drawing call.
            TUIRectangle
            LocationDescription1 = BenchEngine.AppendToStream(out Image, out IsNullable, BufferEx, Delay1, ref LocationIdentifier1, 0, IoDevice2, UserId, 0, Buffer1, Allocate, DeviceName, Size, Location1, DeviceHandlePath, BaseAddress.Linespacing, IoTranspose);


            // Pads the box by 2.5 horizontally and 5 vertically before it is aligned, so the frame
            // does not touch the text.
            LocationDescription1.Inflate(2.5, 5);
            double
            LocationIdentifier2 = 0;

            // NonSmoke puts the box's right edge at the anchor X, ItemsRemoved centers it, and
            // other modes use the fraction Website. For example, anchor Left 300, box Left 310,
            // width 80 and Website 0.25 give a delta of −30, so box Left plus delta is 280.
            switch (RawUrl)
            {
                case ErrorStatus.NonSmoke:
                    LocationIdentifier2 = UserId.Left - LocationDescription1.Left - LocationDescription1.Width;
                    UserId.X -= LocationDescription1.Width;
                    break;
                case ErrorStatus.ItemsRemoved:
                    LocationIdentifier2 = UserId.Left - LocationDescription1.Left - LocationDescription1.Width / 2;
                    UserId.X -= LocationDescription1.Width / 2;
                    break;
                default:
                    LocationIdentifier2 = UserId.Left - LocationDescription1.Left - LocationDescription1.Width * Website;
                    UserId.X -= LocationDescription1.Width * Website;
                    break;
            }

            double
            Delay2 = 0;

            // The vertical counterpart: TextViewList puts the box's bottom at the anchor Y,
            // LockScope centers it, and other modes use the fraction IsVector of the box height.
            switch (IsUnique)
            {
                case SectionAuto.TextViewList:
                    Delay2 = UserId.Top - LocationDescription1.Top - LocationDescription1.Height;
                    UserId.Y -= LocationDescription1.Height;
                    break;
                case SectionAuto.LockScope:
                    Delay2 = UserId.Top - LocationDescription1.Top - LocationDescription1.Height / 2;
                    UserId.Y -= LocationDescription1.Height / 2;
                    break;
                default:
                    Delay2 = UserId.Top - LocationDescription1.Top - LocationDescription1.Height * IsVector;
                    UserId.Y -= LocationDescription1.Height * IsVector;
                    break;
            }

            BenchEngine.GetModule(ref LocationDescription1, Image, IsNullable, LocationIdentifier2, Delay2);

            // The && operators bind before ||, so either Ruleset with ContractType set is enough
            // to trigger both FileFound calls.
            if (CodeMappings != null && CodeMappings.ContractType
                || Instances != null && Instances.ContractType)
            {
                FileFound.AssignNewAlias(CodeMappings, Instances, ref UserId);
                FileFound.TracePayload(CodeMappings, Instances, ref LocationDescription1, ref Image, ref IsNullable, DeviceHandlePath, Size, Location1);
            }

            // The frame is drawn before the text so the text lands on top of the fill.
            NameChange(LocationDescription1, BufferSize);

            // Text is black unless the label's TextOptions name a color.
            TUIColor
            MayBeOrDefault = Colors.Black;
            if (BufferSize.TextOptions != null
                && BufferSize.TextOptions.TextColor != null)
            {
                MayBeOrDefault = BufferSize.TextOptions.TextColor.FgColor;
            }

            // ProcessItems and TestAndNull bracket the text drawing and must stay paired around
            // it.
            DateTimeNull.ProcessItems();
            BenchEngine.IntOptional(BaseAddress, DateTimeNull, DecimalInteger, TotalHeight, true, ref UserId, ref OrderSeats, ref UserId, ref LocationDescription1, 0, CopyEventHandler, IoTranspose, IoDevice2, MayBeOrDefault, new MetadataType(TFlxFontStyles.None), BufferEx, Buffer1, DeviceHandlePath, DealChaincode, LocationDescription, Image, IsNullable);
            DateTimeNull.TestAndNull();

            // A leader line is drawn only for per-series entries with Expander set. BindToHeaders
            // passes null here, so standalone labels never get one.
            if (AverageColor != null
                && AverageColor.Expander)
            {
                CheckDisposed(AverageColor, LocationDescription1);
            }
        }
        /// <summary>
        /// Fills and outlines the label box using a brush and pen built from the label's Frame.
        /// Both are disposed through the using blocks once the rectangle is drawn.
        /// </summary>
        private void NameChange(TUIRectangle GenerationId, TDataLabel
        InternalId)
        {
            using (TUIBrush Brs = MongoOp.CloseElement(DateTimeNull, BaseAddress, GenerationId, InternalId.Frame, TUIColor.Empty))
            {
                using (TUIPen Pn = OnReadSuccess.GetUsers(InternalId.Frame, TUIColor.Empty))
                {
                    DateTimeNull.ForLoop(Pn, Brs,
                        GenerationId.X, GenerationId.Y, GenerationId.Width, GenerationId.Height);
                }
            }
        }

        /// <summary>
        /// Squared distance between the two points. It is only compared, so the square root is
        /// skipped; for example, (0,0) and (3,4) give 25.
        /// </summary>
        private static double GetAccessor(TPointF
        ShowBaseTypes, TPointF CurrentTokens)
        {
            return (ShowBaseTypes.X - CurrentTokens.X) * (ShowBaseTypes.X - CurrentTokens.X) + (ShowBaseTypes.Y - CurrentTokens.Y) * (ShowBaseTypes.Y - CurrentTokens.Y);
        }
        /// <summary>
        /// Picks whichever of the box's left, right, top or bottom edge midpoints lies closest to
        /// the data point MinColumn. It then draws a three-point line from the data point to a stub
        /// point Lpart outside that edge, and on to the edge midpoint. Because the comparisons are
        /// strict, ties keep the earlier candidate, starting with the left edge.
        /// </summary>
        private void CheckDisposed(ProcessOutput
        PressAnyKey, TUIRectangle CanBeSet)
        {
            TPointF OverloadsFree = new TPointF(CanBeSet.Left, (CanBeSet.Top + CanBeSet.Bottom) / 2);
            TPointF Value3fff = new TPointF(OverloadsFree.X - SomeEndpoint.Lpart, OverloadsFree.Y);

            TPointF Ca = new TPointF(CanBeSet.Right, (CanBeSet.Top + CanBeSet.Bottom) / 2);
            if (GetAccessor(Ca, PressAnyKey.MinColumn) < GetAccessor(OverloadsFree, PressAnyKey.MinColumn))
            {
                OverloadsFree = Ca;
                Value3fff = new TPointF(OverloadsFree.X + SomeEndpoint.Lpart, OverloadsFree.Y);
            }

            Ca = new TPointF((CanBeSet.Right + CanBeSet.Left) / 2, CanBeSet.Top);
            if (GetAccessor(Ca, PressAnyKey.MinColumn) < GetAccessor(OverloadsFree, PressAnyKey.MinColumn))
            {
                OverloadsFree = Ca;
                Value3fff = new TPointF(OverloadsFree.X, OverloadsFree.Y - SomeEndpoint.Lpart);
            }

            Ca = new TPointF((CanBeSet.Right + CanBeSet.Left) / 2, CanBeSet.Bottom);
            if (GetAccessor(Ca, PressAnyKey.MinColumn) < GetAccessor(OverloadsFree, PressAnyKey.MinColumn))
            {
                OverloadsFree = Ca;
                Value3fff = new TPointF(OverloadsFree.X, OverloadsFree.Y + SomeEndpoint.Lpart);
            }

            // The pen comes from the entry's Setupv1 line options and is disposed after the line
            // is drawn.
            using (TUIPen Pen1 = OnReadSuccess.OpenViewStream(PressAnyKey.Setupv1, null))
            {
                TPointF[]
                Ep = new TPointF[3];
                Ep[0] = PressAnyKey.MinColumn;
                Ep[1] = Value3fff;
                Ep[2] = OverloadsFree;

                DateTimeNull.ExpandPath(Pen1, Ep);
            }
        }
    }

    /// <summary>
    /// One per-series label entry: the label, its anchor rectangle Parent, the percentage
    /// TakeCount, alignment modes and fractions, the data point for the leader line, and two
    /// Rulesets. GenerateNewId hands all of these to GetHistory.
    /// </summary>
    internal class ProcessOutput : System.ICloneable
    {
        internal TUIRectangle Parent;

        internal TDataLabel TrueStatement;
        internal double TakeCount;

        internal bool Expander;
        internal ChartLineOptions Setupv1;

        internal ErrorStatus GossipTimeout;
        internal SectionAuto CharMap;
        internal double TabControl;
        internal double TopLevels;
        internal TPointF MinColumn;

        internal Ruleset AssemblyTask;
        internal Ruleset BaseCommitRev;

        internal ProcessOutput(TUIRectangle VisualLineMode, TDataLabel MinVersion, double Reputation)
        {
            this.Parent = VisualLineMode;
            this.TrueStatement = MinVersion;
            this.TakeCount = Reputation;
            // These defaults make GetHistory keep Parent's own width and height instead of
            // resizing it from OrderSeats.
            this.GossipTimeout = ErrorStatus.Dict1;
            this.CharMap = SectionAuto.InKeywordRole;
        }

        /// <summary>
        /// Shallow copy that gives the clone its own TrueStatement and Setupv1. The AssemblyTask
        /// and BaseCommitRev references are shared with the original.
        /// </summary>
        public object Clone()
        {
            ProcessOutput NlogElement = (ProcessOutput)MemberwiseClone();
            if (TrueStatement != null) NlogElement.TrueStatement = (TDataLabel)TrueStatement.Clone();
            if (Setupv1 != null) NlogElement.Setupv1 = (ChartLineOptions)Setupv1.Clone();
            return NlogElement;
        }
    }

    /// <summary>
    /// Groups point arrays, flag arrays, a number and drop-bar options; nothing in this file reads
    /// or writes them.
    /// </summary>
    internal class CommentBug
    {
        internal TPointF[] MultiFactor;
        internal TPointF[] LayoutText;
        internal TPointF[] WholeLine;
        internal TPointF[] SetupRequired;
        internal bool[] TimesAssign;
        internal bool[] NNumberOfLinks;
        internal double File1;
        internal TChartDropBars MinLine;
    }
}
