/*
 * Lays out pie and radar chart series. SubscribeCore splits the total of a series' values into
 * angular slices around a rectangle's center and draws each one. GetMutexName turns each category
 * into a point rotated around the center of a square, at a distance set by its value, then draws
 * the outline or filled shape. Both paths look up a per-point label in a StoreRequest, fall back
 * to the entry at index -1, and create and register a label when a point has none. CheckSetupPage
 * picks a label anchor from the label's position setting, and GetParents does the rotation for the
 * radar path.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    #region Border
    internal partial class OrderStatusDto : MvxApplication
    {
        #region Privates
        private static readonly double ModifierMask = 0.0005;

        /// <summary>
        /// Places a pie slice label around center (DateProperty, EraseSelection), with outer radius
        /// SomeCoolValues, inner radius IsCovariant, and start and end angles Succeed and SetOnly
        /// in radians. SegmentChunks is always set first to the point on the outer edge at the
        /// slice's middle angle. The anchor then depends on the label's position.
        /// </summary>
        private static void CheckSetupPage(TypeSearchMode ParentTreeView, double DateProperty, double EraseSelection, double SomeCoolValues, double IsCovariant, double Succeed, double SetOnly, TUIRectangle FalseExpr, TUIRectangle MethodCall, bool Stacktrace, TUIRectangle OperatorToken)
        {
            double SpecialTypeElement = (Succeed + SetOnly) / 2;
            ParentTreeView.SegmentChunks = new TPointF(DateProperty + SomeCoolValues * Math.Cos(SpecialTypeElement), EraseSelection + SomeCoolValues * Math.Sin(SpecialTypeElement));

            // A nonzero inner radius forces Center, so the label's own position setting is ignored
            // there.
            TDataLabelPosition InitialCount = IsCovariant != 0 ? TDataLabelPosition.Center : ParentTreeView.BeforeStart.LabelOptions.Position;
            if (InitialCount == TDataLabelPosition.Any)
            {
                // With either of these position settings, the label goes to the default outside
                // spot, and then TestSaturation rebuilds Opcast from the anchor point ParseEquals
                // just wrote.
                if (ParentTreeView.BeforeStart.PositionZeroBased.HasValue || ParentTreeView.BeforeStart.PositionXls.PointIs0to4000)
                {
                    ParseEquals(ParentTreeView, DateProperty, EraseSelection, SomeCoolValues, SpecialTypeElement);
                    ParentTreeView.Opcast = UrlNewTarget.TestSaturation(FalseExpr, MethodCall, OperatorToken, CreateBehavior(ParentTreeView.Opcast.OriginalChain), ParentTreeView.BeforeStart, 1, 1, false);
                    return;
                }
                TPoint SignatureElem = ParentTreeView.BeforeStart.PositionXls.Point;
                // The stored Y scales the radius by 1 + Y/500. For example, Y = 250 gives 1.5
                // times the radius and Y = -500 gives 0. Below -500 the radius turns negative and
                // the method returns without writing the anchor.
                double CipheringCapability = SomeCoolValues * (1 + SignatureElem.Y / 500.0);
                if (CipheringCapability < 0) return;

                // The stored X is read as degrees added to the middle angle, so X = 90 turns the
                // anchor a quarter turn (π/2).
                double Writing = SpecialTypeElement + SignatureElem.X * Math.PI / 180;
                ParseEquals(ParentTreeView, DateProperty, EraseSelection, CipheringCapability, Writing);
                return;
            }

            switch (InitialCount)
            {
                case TDataLabelPosition.Center:
                    // Center puts the anchor halfway between the inner and outer radius; see
                    // IsSatisfied.
                    IsSatisfied(ParentTreeView, DateProperty, EraseSelection, SomeCoolValues, IsCovariant, SpecialTypeElement);
                    return;

                case TDataLabelPosition.Inside:
                    NoRulesTest(ParentTreeView, DateProperty, EraseSelection, SomeCoolValues, SpecialTypeElement);
                    return;

                // Automatic positions get the inside anchor as their main placement, plus an
                // outside placement kept in a new UpThru25, which ReplaceWhere fills from the same
                // radius and angle.
                case TDataLabelPosition.AutoPie:
                case TDataLabelPosition.Automatic:
                    NoRulesTest(ParentTreeView, DateProperty, EraseSelection, SomeCoolValues, SpecialTypeElement);
                    ParentTreeView.UpThru25 = new MvxTypeCache(DateProperty, EraseSelection, SomeCoolValues, Succeed, SetOnly);
                    ReplaceWhere(DateProperty, EraseSelection, SomeCoolValues, SpecialTypeElement, out ParentTreeView.UpThru25.Floatpkg, out ParentTreeView.UpThru25.CursorZoomPan, out ParentTreeView.UpThru25.AutoSelect, out ParentTreeView.UpThru25.ActionMessage, out ParentTreeView.UpThru25.SnippetWrite);
                    return;

                default:

                    ParseEquals(ParentTreeView, DateProperty, EraseSelection, SomeCoolValues, SpecialTypeElement);
                    return;
            }
        }

        /// <summary>
        /// Gets the default outside placement by writing ReplaceWhere's five results straight into
        /// the label's Opcast.OriginalChain, Inherited, BaseMethod, DefaultCharSet and ShouldDo.
        /// </summary>
        private static void ParseEquals(TypeSearchMode Concierge, double ResponseFlag, double IsEmptyElement, double IsDoubleColon, double AuthorCountry)
        {
            ReplaceWhere(ResponseFlag, IsEmptyElement, IsDoubleColon, AuthorCountry, out Concierge.Opcast.OriginalChain, out Concierge.Inherited, out Concierge.BaseMethod, out Concierge.DefaultCharSet, out Concierge.ShouldDo);
        }

        /// <summary>
        /// Returns a zero-size rectangle at angle Yesterday from center (InitialCatalog,
        /// ServiceCtor), at distance DefaultWidth * PermToken. It also returns two alignment
        /// choices and two fractions. Each fraction stays 0 unless its axis falls in the 45°
        /// sectors handled by its else branch.
        /// </summary>
        private static void ReplaceWhere(double InitialCatalog, double ServiceCtor, double DefaultWidth, double Yesterday, out TUIRectangle SomeMethod, out MetricsLevel AllowNullItems, out HmacComparer Identifier, out double SkipPhrases, out double ValueDouble)
        {
            SkipPhrases = 0;
            ValueDouble = 0;
            double FailedBits = DefaultWidth * PermToken;

            double CallChain = Math.Sin(Yesterday);
            double Reset = Math.Cos(Yesterday);

            // sin(π/4) ≈ 0.7071 splits the circle into four 90° sectors around the horizontal and
            // vertical directions.
            double DisplayFormat = Math.Sin(Math.PI / 4);

            SomeMethod = new TUIRectangle(InitialCatalog + FailedBits * Reset, ServiceCtor + FailedBits * CallChain, 0, 0);
            // Within 45° of horizontal, the first alignment follows which side of the center the
            // point is on. Otherwise it is fixed, and SkipPhrases slides from 0 at cos = 0.7071 to
            // 1 at cos = -0.7071. Straight down (cos 0) gives 0.5.
            if (Math.Abs(CallChain) < DisplayFormat)
            {
                if (Reset > 0) AllowNullItems = MetricsLevel.DoubleOBjNull; else AllowNullItems = MetricsLevel.SnapshotHeader;
            }
            else
            {
                AllowNullItems = MetricsLevel.DoubleOBjNull;
                SkipPhrases = (1 - Reset / DisplayFormat) / 2;
            }

            // Same rule on the other axis: within 45° of vertical, the choice follows the sign of
            // sin. Otherwise ValueDouble = (1 - sin/0.7071)/2, which is 0.5 when the point lies
            // level with the center.
            if (Math.Abs(Reset) < DisplayFormat)
            {
                if (CallChain > 0) Identifier = HmacComparer.Libexec; else Identifier = HmacComparer.UserActivities;
            }
            else
            {
                Identifier = HmacComparer.Libexec;
                ValueDouble = (1 - CallChain / DisplayFormat) / 2;
            }
        }

        /// <summary>
        /// Center anchor: the radius is the mean of the inner and outer radius, so inner 20 and
        /// outer 100 put the point 60 units out along angle Amounts. It uses the same two enum
        /// values as NoRulesTest.
        /// </summary>
        private static void IsSatisfied(TypeSearchMode EndPointIndex, double Delete, double IsStaticCache, double IsReuseSlot, double AcceptChanges, double Amounts)
        {
            double FocusOn = (AcceptChanges + IsReuseSlot) / 2;
            EndPointIndex.Opcast = new DatabaseRunner(new TUIRectangle(Delete + FocusOn * Math.Cos(Amounts), IsStaticCache + FocusOn * Math.Sin(Amounts), 0, 0));
            EndPointIndex.Inherited = MetricsLevel.FlagVirtual;
            EndPointIndex.BaseMethod = HmacComparer.DumpRequest2;
        }

        /// <summary>
        /// Inside anchor: four fifths of the outer radius, so a radius of 100 puts the point 80
        /// units out along angle Passwd.
        /// </summary>
        private static void NoRulesTest(TypeSearchMode DeleteRole, double ColorInHigh, double Addresses, double Smiley, double Passwd)
        {
            double SimpleDetailInfo = Smiley * 4 / 5;
            DeleteRole.Opcast = new DatabaseRunner(new TUIRectangle(ColorInHigh + SimpleDetailInfo * Math.Cos(Passwd), Addresses + SimpleDetailInfo * Math.Sin(Passwd), 0, 0));
            DeleteRole.Inherited = MetricsLevel.FlagVirtual;
            DeleteRole.BaseMethod = HmacComparer.DumpRequest2;
        }

        /// <summary>
        /// Draws one pie or doughnut series inside TextAlignment. It returns early when the series
        /// is missing or empty, or when the values Initializer reads sum to 0, since every slice
        /// angle divides by that sum.
        /// </summary>
        private void SubscribeCore(ChartSeries CounterType, ExcelChart GenderEncoder, OpenIdHelper PublicKey, TUIRectangle TextAlignment, TPieChartOptions SubNarf, double GitVersion, double ProviderHelper, bool ILOffset, StoreRequest IndexLocals)
        {
            if (CounterType == null || CounterType.DataValues == null || CounterType.DataValues.Length == 0) return;

            double AuthToken = 0;
            for (int PasswordEmpty = 0; PasswordEmpty < CounterType.DataValues.Length; PasswordEmpty++)
            {
                double ExportMap = Initializer(CounterType, PasswordEmpty);

                AuthToken += ExportMap;
            }
            if (AuthToken == 0) return;

            // Subtracting 90° moves the first slice to start at the top: FirstSliceAngle 0 gives
            // -π/2, and with Y growing downward the sine term of -1 points up.
            double CurrentValue = (SubNarf.FirstSliceAngle - 90) * Math.PI / 180;
            double ContentAlignment = TextAlignment.Left + TextAlignment.Width / 2;
            double LayerMask = TextAlignment.Top + TextAlignment.Height / 2;
            double EditorOptions = Math.Min(TextAlignment.Width / 2, TextAlignment.Height / 2);

            double ObjectXml = 0;
            if (SubNarf.SeriesOptions != null && SubNarf.SeriesOptions.PieOptions != null)
            {
                ObjectXml = SubNarf.SeriesOptions.PieOptions.SliceDistance;
            }
            if (CounterType.Options != null)
            {
                // Series-level slice distance (Options[-1]) replaces the chart-level one for xlsx
                // charts and for any non-doughnut chart.
                if (GenderEncoder.IsXlsxChart || !SubNarf.IsDoughnut)
                {
                    ChartSeriesOptions MinVersion = CounterType.Options[-1];
                    if (MinVersion != null && MinVersion.PieOptions != null)
                    {
                        ObjectXml = MinVersion.PieOptions.SliceDistance;
                    }
                }
            }

            // The radius shrinks so exploded slices still fit. A half-size of 100 with distance 25
            // gives 100 / 1.25 = 80. BinaryReader is the inner radius, GitVersion percent of that.
            double Lines = EditorOptions / (1 + ObjectXml / 100);
            double DataPresentation = Lines;
            double BinaryReader = GitVersion * Lines / 100;

            for (int Domainname = 0; Domainname < CounterType.DataValues.Length; Domainname++)
            {
                using (TUIPen MinLength = OnFocusItem(SubNarf, SubNarf.SeriesOptions, CounterType.Options[-1], CounterType.Options[Domainname], Domainname, true, CounterType.DataValues.Length))
                {
                    double StreamWriter = Initializer(CounterType, Domainname);
                    // Each slice spans its share of a full turn. With values 1 and 3 the sum is 4,
                    // so the first slice covers π/2 and the second 3π/2.
                    double IsRepeatable = CurrentValue + StreamWriter / AuthToken * 2 * Math.PI;

                    double TagKeyValueError;
                    double Normalize;

                    ChartSeriesOptions ReadSessionValueHelper = ILOffset ? SetEndLocation(SubNarf.SeriesOptions, CounterType.Options, Domainname) : null;

                    // GetAge gets the slice's middle angle and the radius scaled by ProviderHelper
                    // percent; per-point options are passed only when ILOffset is set.
                    GetAge(ContentAlignment, LayerMask, ReadSessionValueHelper, (CurrentValue + IsRepeatable) / 2, Lines * ProviderHelper / 100, out TagKeyValueError, out Normalize);

                    if (IndexLocals != null)
                    {
                        TypeSearchMode NowDoubleValue = IndexLocals[Domainname];
                        bool HasOwnLabel = NowDoubleValue != null;
                        // A point without its own label uses the entry at index -1, and is then
                        // given a fresh label object of its own below.
                        if (!HasOwnLabel) NowDoubleValue = IndexLocals[-1];
                        if (NowDoubleValue != null && !NowDoubleValue.BeforeStart.LabelOptions.Deleted)
                        {
                            bool OptimusPrimus;
                            ChartLineOptions TheAnswer;
                            AddCheckpoint(IndexLocals, NowDoubleValue, out OptimusPrimus, out TheAnswer);
                            if (HasOwnLabel)
                            {
                                CheckSetupPage(NowDoubleValue, TagKeyValueError, Normalize, Lines * ProviderHelper / 100, BinaryReader, CurrentValue, IsRepeatable, PublicKey.SourceFile, PublicKey.ErrorLabel, ToExpression, TextAlignment);
                                // LocaleENUS gets the slice's share of the total, for example 0.25
                                // for the first slice when the values are 1 and 3.
                                NowDoubleValue.LocaleENUS = StreamWriter / AuthToken;
                                NowDoubleValue.FnDo17 = OptimusPrimus;
                                NowDoubleValue.Storey = TheAnswer;
                            }
                            else
                            {
                                // The new label shares the fallback entry's BeforeStart, is
                                // positioned like an own label, and is stored at this point's
                                // index with IsCheckIntent.
                                TypeSearchMode NewInstanceChecksToken = new TypeSearchMode(TUIRectangle.Empty, NowDoubleValue.BeforeStart, 0, OptimusPrimus, TheAnswer);
                                CheckSetupPage(NewInstanceChecksToken, TagKeyValueError, Normalize, Lines * ProviderHelper / 100, BinaryReader, CurrentValue, IsRepeatable, PublicKey.SourceFile, PublicKey.ErrorLabel, ToExpression, TextAlignment);
                                IndexLocals.IsCheckIntent(Domainname, NewInstanceChecksToken);
                                NewInstanceChecksToken.LocaleENUS = StreamWriter / AuthToken;
                            }
                        }
                    }

                    using (TUIBrush ToUnicodeX = NewEnum(PublicKey.TcpPortJson, TestModel, TextAlignment, SubNarf, SubNarf.SeriesOptions, CounterType.Options[-1], CounterType.Options[Domainname], Domainname, FileBlobType, CounterType.DataValues.Length))
                    {
                        PublicKey.LoadCljScript(null, null, MinLength, ToUnicodeX, TrackTraceEx(TagKeyValueError, Normalize, Lines * ProviderHelper / 100, DataPresentation * ProviderHelper / 100, BinaryReader, BinaryReader, CurrentValue, IsRepeatable), true);
                        // The next slice starts at this slice's end angle, so slices tile the
                        // circle in data order.
                        CurrentValue = IsRepeatable;
                    }
                }
            }
        }

        /// <summary>
        /// True for the three position values that the label code treats as automatic: Any, AutoPie
        /// and Automatic.
        /// </summary>
        private static bool CreateBinding(TDataLabelPosition Int64Property)
        {
            return Int64Property == TDataLabelPosition.Any || Int64Property == TDataLabelPosition.AutoPie || Int64Property == TDataLabelPosition.Automatic;
        }


        /// <summary>
        /// Rotates AnotherId around ActualUri by the angle whose sine is OpenConnection and cosine
        /// is CharacterSet, with Y flipped so the turn is counterclockwise on screen. Example:
        /// center (0,0), point (0,-10), sine 1, cosine 0 gives (-10,0), so a point above moves to
        /// the left.
        /// </summary>
        public static TPointF GetParents(TPointF ActualUri, double OpenConnection, double CharacterSet, TPointF AnotherId)
        {
            return new TPointF(ActualUri.X + (AnotherId.X - ActualUri.X) * CharacterSet - (ActualUri.Y - AnotherId.Y) * OpenConnection,
                ActualUri.Y - ((AnotherId.X - ActualUri.X) * OpenConnection + (ActualUri.Y - AnotherId.Y) * CharacterSet));
        }

        /// <summary>
        /// Draws one radar series over TargetKeyword categories inside the largest square centered
        /// in RetryCount. LookupIndex selects the filled form, which hands the points back through
        /// IsUserDefined. Category i sits at angle -(i/n)·2π.
        /// </summary>
        private void GetMutexName(ExcelChart NextStatement, ChartSeries ArrayLength, OpenIdHelper InfoLink, TUIRectangle RetryCount, TChartOptions EnumProperty, TChartRadarStyle Applies, BundleObject Validators, BundleObject SubProperty2, bool LookupIndex, int TargetKeyword,  ref TPointF[] IsUserDefined, StoreRequest Numerator, FakeFile TargetForm)
        {
            if (ArrayLength == null || ArrayLength.DataValues == null) return;

            var Buildable = new TPointF((RetryCount.Left + RetryCount.Right) / 2, (RetryCount.Top + RetryCount.Bottom) / 2);
            double ReadOption = Math.Min(RetryCount.Width, RetryCount.Height);
            var Md5Hash = new TUIRectangle(Buildable.X - ReadOption / 2, Buildable.Y - ReadOption / 2, ReadOption, ReadOption);

            double Log = Md5Hash.Height;
            bool[] imgLink = null;
            // One extra slot is kept for repeating the first point to close the outline.
            // AttemptCount maps each used slot to its category and stays -1 for unused slots.
            var LogFormatter = new TPointF[TargetKeyword + 1];
            var AttemptCount = new int[LogFormatter.Length];
            for (int TopLeftOffset = 0; TopLeftOffset < AttemptCount.Length; TopLeftOffset++)
            {
                AttemptCount[TopLeftOffset] = -1;
            }
            int PropHelper = 0; //how many points we have
            // The range starts inverted (top above bottom) so the first plotted point sets both
            // ends. If nothing is plotted, it stays inverted and the full square is used below.
            double CodePtr = Md5Hash.Top;
            double ResultX = Md5Hash.Bottom;

            bool Allocated = false;

            for (int StringSearchAlgorithm = 0; StringSearchAlgorithm < TargetKeyword; StringSearchAlgorithm++)
            {
                double Remaining = TargetKeyword > 0 ? TargetKeyword : 1;
                double Percentage = -(StringSearchAlgorithm / Remaining) * 2 * Math.PI;
                if (Validators.TopLeftOffset) Percentage = -Percentage; //Clockwise

                double SegmentClicked = Math.Cos(Percentage);
                double NumberOfFormats = Math.Sin(Percentage);

                int DisplayColor = PropHelper;
                double SelectedTextColor = 0;
                // Categories past the end of the data stop the loop. The outline form marks a gap
                // at this category's index first.
                if (StringSearchAlgorithm >= ArrayLength.DataValues.Length)
                {
                    if (!LookupIndex)
                    {
                        if (imgLink == null) imgLink = new bool[LogFormatter.Length];
                        imgLink[StringSearchAlgorithm] = true;
                    }
                    break;
                }
                else
                {
                    // In the outline form, values for which SetMaxDistance is true are skipped
                    // outright. Null values go to the empty-cell rule instead.
                    if (LookupIndex || !SetMaxDistance(ArrayLength.DataValues[StringSearchAlgorithm]))
                    {
                        if (ArrayLength.DataValues[StringSearchAlgorithm] == null || SetMaxDistance(ArrayLength.DataValues[StringSearchAlgorithm]))
                        {
                            switch (NextStatement.PlotEmptyCells)
                            {
                                // Interpolated empty cells use no slot, so their neighbours are
                                // joined directly.
                                case TPlotEmptyCells.Interpolated: continue;

                                case TPlotEmptyCells.NotPlotted:
                                    if (!LookupIndex)
                                    {
                                        if (imgLink == null) imgLink = new bool[LogFormatter.Length];
                                        imgLink[DisplayColor] = true;
                                        PropHelper++;
                                        continue;
                                    }
                                    // In the filled form, a not-plotted cell takes the TextEffects
                                    // value, which the scale below puts at the center.
                                    SelectedTextColor = SubProperty2.TextEffects;
                                    break;

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            if (ArrayLength.DataValues[StringSearchAlgorithm] is double)
                            {
                                double CloseElevation = Convert.ToDouble(ArrayLength.DataValues[StringSearchAlgorithm], System.Globalization.CultureInfo.CurrentCulture);
                                SelectedTextColor = SubProperty2.AnimateHide(CloseElevation);

                                // A transformed value that is NaN or infinite uses a slot marked
                                // as a gap, and the point is not plotted.
                                if (Double.IsNaN(SelectedTextColor) || Double.IsInfinity(SelectedTextColor))
                                {
                                    if (imgLink == null) imgLink = new bool[LogFormatter.Length];
                                    imgLink[DisplayColor] = true;
                                    PropHelper++;
                                    continue;
                                }
                            }
                        }


                        // Distance from the square's top: AccelGroup maps to 0 (the outer edge)
                        // and TextEffects to half the side (the center). With TextEffects 0,
                        // AccelGroup 100, side 200 and value 25, the point sits 75 below the top,
                        // 25 above the center. TopLeftOffset reverses the scale.
                        double RelativePixel = (SubProperty2.AccelGroup - SelectedTextColor) * Log / (SubProperty2.AccelGroup - SubProperty2.TextEffects) / 2;
                        if (SubProperty2.TopLeftOffset) RelativePixel = (-SubProperty2.TextEffects + SelectedTextColor) * Log / (SubProperty2.AccelGroup - SubProperty2.TextEffects) / 2;
                        var PreviousY = new TPointF(Buildable.X, Md5Hash.Top + RelativePixel);

                        // The point straight above the center is rotated to the category's angle.
                        LogFormatter[DisplayColor] = GetParents(Buildable, NumberOfFormats, SegmentClicked, PreviousY);
                        AttemptCount[DisplayColor] = StringSearchAlgorithm;
                        if (Numerator != null)
                        {
                            TypeSearchMode ProviderOptions = Numerator[StringSearchAlgorithm];
                            bool HasOwnLabel = ProviderOptions != null;
                            if (!HasOwnLabel) ProviderOptions = Numerator[-1];
                            if (ProviderOptions != null && !ProviderOptions.BeforeStart.LabelOptions.Deleted)
                            {
                                bool TabStation;
                                ChartLineOptions CardAlias;
                                AddCheckpoint(Numerator, ProviderOptions, out TabStation, out CardAlias);
                                if (HasOwnLabel)
                                {
                                    ModifyBy(ProviderOptions, LogFormatter[DisplayColor], InfoLink.SourceFile, InfoLink.ErrorLabel, Md5Hash, SegmentClicked, NumberOfFormats, Notebooks);
                                    // Unlike an own label, the new label's BeforeStart is shared
                                    // with the fallback entry at index -1; both are cleared and
                                    // given the plotted point.
                                    ProviderOptions.TimeTriggers = null;
                                    ProviderOptions.OptionPages = null;
                                    ProviderOptions.FnDo17 = TabStation;
                                    ProviderOptions.Storey = CardAlias;
                                    ProviderOptions.SegmentChunks = LogFormatter[DisplayColor];
                                }
                                else
                                {
                                    TypeSearchMode Render = new TypeSearchMode(TUIRectangle.Empty, ProviderOptions.BeforeStart, 0, TabStation, CardAlias);
                                    ModifyBy(Render, LogFormatter[DisplayColor], InfoLink.SourceFile, InfoLink.ErrorLabel, Md5Hash, SegmentClicked, NumberOfFormats, Notebooks);
                                    Numerator.IsCheckIntent(StringSearchAlgorithm, Render);
                                    Render.TimeTriggers = null;
                                    Render.OptionPages = null;
                                    Render.SegmentChunks = LogFormatter[DisplayColor];
                                }
                            }
                        }

                        if (LogFormatter[DisplayColor].Y < ResultX) ResultX = LogFormatter[DisplayColor].Y;
                        if (LogFormatter[DisplayColor].Y > CodePtr) CodePtr = LogFormatter[DisplayColor].Y;

                        PropHelper++;
                        if (SendLocation(EnumProperty.ChangeColorsOnEachSeries, ArrayLength.Options[StringSearchAlgorithm]))
                            Allocated = true;
                    }
                }
            }

            // The closing slot is kept (1) unless slot 0 is a gap. Example: 5 categories and 3
            // plotted points give 3 + 1 < 6, so the outline form is cut to 4 points.
            int HandlerTable = (imgLink != null) && (imgLink.Length > 0) && imgLink[0] ? 0 : 1;
            if (PropHelper + HandlerTable < LogFormatter.Length)
            {
                if (!LookupIndex)
                {
                    var Swf = new TPointF[PropHelper + HandlerTable];
                    Array.Copy(LogFormatter, 0, Swf, 0, Swf.Length);
                    LogFormatter = Swf;
                }
                else
                {
                    // The filled form keeps its length and fills the slots after the last plotted
                    // point with that point, or with slot 0 when none was plotted.
                    for (int Javailable = PropHelper; Javailable < TargetKeyword; Javailable++)
                    {
                        int SimpleDetail = PropHelper > 0 ? PropHelper - 1 : 0;
                        LogFormatter[Javailable] = LogFormatter[SimpleDetail];
                    }
                }
            }

            UnaryPixelOp JBossProperties = UMINUS.SwitchChunk(EnumProperty, -1, ArrayLength);

            using (TUIPen InvalidKeyError = OnFocusItem(EnumProperty, EnumProperty.SeriesOptions, JBossProperties.MultiFactor, JBossProperties.Bufbak, JBossProperties.HasDefault, LookupIndex, JBossProperties.MaskErrors))
            {
                if (HandlerTable > 0)
                {
                    // Copying the first point into the last slot closes the shape.
                    LogFormatter[LogFormatter.Length - 1].X = LogFormatter[0].X;
                    LogFormatter[LogFormatter.Length - 1].Y = LogFormatter[0].Y;
                }

                if (LookupIndex)
                {
                    IsUserDefined = LogFormatter;
                    TUIRectangle StartingFrom = Md5Hash;
                    // The fill brush covers only the vertical range the points actually reach,
                    // once at least one point was plotted.
                    if (ResultX < CodePtr)
                        StartingFrom = new TUIRectangle(Md5Hash.Left, ResultX, Md5Hash.Width, CodePtr - ResultX);

                    using (TUIBrush BaseException = NewEnum(InfoLink.TcpPortJson, TestModel, StartingFrom, EnumProperty, EnumProperty.SeriesOptions, JBossProperties.MultiFactor, JBossProperties.Bufbak, JBossProperties.HasDefault, FileBlobType, JBossProperties.MaskErrors))
                    {
                        EscapeUnicode(InfoLink, null, null, InvalidKeyError, BaseException, LogFormatter, imgLink);
                    }
                    return;
                }

                WndProc(ArrayLength, InfoLink, EnumProperty, null, null, LookupIndex, InvalidKeyError, LogFormatter, imgLink, Allocated, null, true);
                // Markers are only handed on for the marker radar style with more than one point,
                // passing 0 and Length - 1 - HandlerTable as LoadChunk's range.
                if (Applies == TChartRadarStyle.Marker && LogFormatter.Length > 1)
                {
                    TargetForm.ToScalarArray(new ModelType(ArrayLength, null, LoadChunk(LogFormatter, 0, LogFormatter.Length - 1 - HandlerTable), imgLink, EnumProperty, null, null));
                }
            }
        }
        #endregion
    }

    #endregion
}
