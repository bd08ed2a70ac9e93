/*
 * Lays out and draws chart axis labels, ticks and series for a rendering partial class. Label
 * rectangles are placed either around a circle, from a value's share of a full turn, or beside an
 * axis, and are then passed with their text to a layout call. Label text comes from a number
 * format applied to a computed axis value, or from a two-dimensional sample table. Series are
 * rendered one chart group at a time, with per-group buffers for stacked sums and previous points.
 * Drawing the series is followed by two per-axis passes and a bar pass that shares one common
 * width. A separate step rewrites values of stacked-100% groups as percentages and widens the axis
 * limits.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
    #region CodeModified

    partial class OrderStatusDto : MvxApplication
    {
        #region Light



#pragma warning disable 3002
#pragma warning disable 3008
#pragma warning disable 3021
#pragma warning disable 3027
        /// <summary>
        /// Returns the rectangle a label occupies and lays the label's text out in it. When
        /// SomeSource.Dissoc and CurrentSize are both set, the label goes around a circle. When
        /// only Dissoc is set, it goes in a column whose left edge comes from IsFactory. Otherwise
        /// it goes in a row to the right of ExtensionMemberType. The text layout results come back
        /// through the out parameters.
        /// </summary>
        private TUIRectangle ParseType(OpenIdHelper Int32Property, Provenance SomeValue, TUIRectangle Extensions, TUIRectangle Writer, BundleObject SomeSource, BundleObject ContextKey, double ExtensionMemberType, TUIFont ContentType, TUISize CliCompliant, double IsFactory, bool ContextData, int ParseTags, double IsExist, double TopFirst, string IsOperator, double SessionToken, bool OnREDIRECTSTATUS, int EvalResult, out TTextAndUnicodeInfo SchemaVersion, out TUISize InnerType, out StringLiteral NumData, out NonRequest Address1)
#pragma warning restore 3002
#pragma warning restore 3008
#pragma warning restore 3021
#pragma warning restore 3027
        {
            // Each of the three branches assigns this before it is used below.
            TUIRectangle plotArea;

            if (SomeSource.Dissoc)
            {
                if (SomeSource.CurrentSize)
                {
                    // This is the centre of Writer, which serves as the pivot for the circular
                    // placement.
                    TPointF mid = new TPointF((Writer.Left + Writer.Right) / 2, (Writer.Top + Writer.Bottom) / 2);
                    // This starting point lies straight above the centre, 2 * Notebooks above
                    // Writer's top edge.
                    TPointF extreme = new TPointF(mid.X, Writer.Top - 2 * Notebooks);
                    // This counts the steps inclusively, so SystemLogger 12 and Encoders 1 give 12
                    // positions.
                    double total = SomeSource.SystemLogger - SomeSource.Encoders + 1;
                    // The angle is EvalResult's share of a full turn, negated. With EvalResult 3
                    // and a total of 12 it is -π/2.
                    double angleRad = -(EvalResult / total) * 2 * Math.PI;
                    // When TopLeftOffset is set, the angle runs in the opposite direction.
                    if (SomeSource.TopLeftOffset) angleRad = -angleRad;

                    double cos = Math.Cos(angleRad);
                    double sin = Math.Sin(angleRad);

                    // The returned point becomes the label's top centre. The rectangle is TopFirst
                    // wide, centred on its X, and as tall as Writer.
                    TPointF newExtreme = GetParents(mid, sin, cos, extreme);
                    plotArea = new TUIRectangle(newExtreme.X - TopFirst / 2, newExtreme.Y, TopFirst, Writer.Height);
                }
                else
                {
                    double mBefore = ExtensionMemberType;
                    // The position goes through a copy because the call takes it by ref. This
                    // keeps ExtensionMemberType unchanged for the rectangle below.
                    Int32Property.IsCLSCompliant(ContextKey, ref mBefore, 0);
                    // This is the space left in CliCompliant's height after the font's line
                    // spacing and descent.
                    double delta = CliCompliant.Height - VoiceName.FontLinespacing(ContentType) - VoiceName.FontDescent(ContentType);

                    double x = ExtensionMemberType + delta;

                    // ContextData picks the side. The height runs either from the adjusted
                    // position down to Extensions' bottom, or from Extensions' top down to it.
                    double heightAfter = ContextData ? Extensions.Bottom - (mBefore + delta) : mBefore - delta - Extensions.Top;
                    // The column starts ParseTags * IsExist left of IsFactory and is ParseTags *
                    // TopFirst wide. Its top is x.
                    plotArea = new TUIRectangle(IsFactory - ParseTags * IsExist, x, ParseTags * TopFirst, heightAfter);
                }


            }
            else
            {
                double mBefore = ExtensionMemberType;
                // The same by-ref copy pattern is used here, with NewJob adjusting the position.
                Int32Property.NewJob(ContextKey, ref mBefore, 0);

                // The width is what remains of Extensions on the chosen side once
                // CliCompliant.Width is set aside.
                double widthAfter = ContextData ? mBefore - CliCompliant.Width - Extensions.Left : Extensions.Right - mBefore - CliCompliant.Width;
                // The row starts just after CliCompliant.Width and spans ParseTags * TopFirst
                // vertically.
                plotArea = new TUIRectangle(ExtensionMemberType + CliCompliant.Width, IsFactory - ParseTags * IsExist, widthAfter, ParseTags * TopFirst);
            }

            // The text is wrapped as a rich string in context reading order and is also returned
            // through SchemaVersion.
            SchemaVersion = new TTextAndUnicodeInfo(new TRichString(IsOperator), TFlxReadingOrder.Context);
            // The computed rectangle is passed to the layout call, which fills the remaining out
            // values. The rectangle itself is returned unchanged.
            ArrayAccess.SetCondition(Int32Property.TcpPortJson, SomeValue, Notebooks, plotArea, 0, true, SessionToken, OnREDIRECTSTATUS, SchemaVersion, ContentType, null, out InnerType, out NumData, out Address1);
            return plotArea;
        }
        #endregion

        #region Rotation

        /// <summary>
        /// Returns the rotation stored in Coeff and sets BundleInit to true when that rotation is
        /// non-null. Otherwise it sets BundleInit to false and falls back to StackAlloc.
        /// </summary>
        private static int WithVariables(BundleObject JsonEncode, out bool BundleInit)
        {
            int? rotationType = null;
            if (JsonEncode.Coeff != null) rotationType = JsonEncode.Coeff.Rotation;

            BundleInit = rotationType != null;
            if (rotationType == null) return StackAlloc(JsonEncode);

            return (int)rotationType;
        }

        private static int StackAlloc(BundleObject DumbName)
        {
            // Gives 0 unless Dissoc is set, in which case InitMap is returned.
            if (!DumbName.Dissoc) return 0;
            return DumbName.InitMap;
        }
        #endregion

        #region Bounds
		/// <summary>
		/// Grows an accumulated bounding box so that it covers the rectangle. A null field counts
		/// as unset and takes the rectangle's edge. For example, with GenericInst 10 and Left 5,
		/// GenericInst becomes 5.
		/// </summary>
		private static void Rescale(ref Emitter QueryCompleted, TUIRectangle MaxServerCount)
        {
            if (QueryCompleted.GenericInst == null || QueryCompleted.GenericInst > MaxServerCount.Left) QueryCompleted.GenericInst = MaxServerCount.Left;
            if (QueryCompleted.Refire == null || QueryCompleted.Refire > MaxServerCount.Top) QueryCompleted.Refire = MaxServerCount.Top;
            if (QueryCompleted.GenericList == null || QueryCompleted.GenericList < MaxServerCount.Right) QueryCompleted.GenericList = MaxServerCount.Right;
            if (QueryCompleted.ImagePath == null || QueryCompleted.ImagePath < MaxServerCount.Bottom) QueryCompleted.ImagePath = MaxServerCount.Bottom;

        }
        #endregion

        #region Text

		/// <summary>
		/// Produces the text and colour of one axis label. Label SpaPackage3 is formatted from a
		/// value computed as start plus index times step, or from the PerTrial sample table when
		/// that table is present.
		/// </summary>
		internal override void AsSingleton(BundleObject DotLocation, int SpaPackage3, int PrivateSetter, string StreamRevision, double Deletejob, out TUIColor CancelAdjust, out string CreatedDate)
        {
            CreatedDate = null;
            // The theme colour Dark1 is the default, and Coeff.LabelColor overrides it below.
            CancelAdjust = TestModel.GetColorTheme(TThemeColor.Dark1).ToColor(TestModel);

            // A null bundle is replaced with a default one, so the dereferences below always have
            // an object.
            if (DotLocation == null) DotLocation = new BundleObject(1, 1, 1, 1, false, false, false, false);
            if (DotLocation.Coeff != null) CancelAdjust = DotLocation.Coeff.LabelColor.ToColor(TestModel);

            string fullExpression = GetParameters(DotLocation, SpaPackage3, PrivateSetter);

            // When no per-label format exists, the format built by AddMark is used instead.
            if (string.IsNullOrEmpty(fullExpression)) fullExpression = AddMark(DotLocation.KeptRecords, DotLocation.InvalidAmount, DotLocation, ToExpression);

            if (DotLocation.PerTrial == null)
            {
                // On a log scale the value is BuildAccess^(TextEffects + index * step), so base
                // 10, start 1, index 2 and step 1 give 1000. On a linear scale, start 0, index 3
                // and step 20 give 60.
                double val = DotLocation.StartCol ? Math.Pow(DotLocation.BuildAccess, DotLocation.TextEffects + SpaPackage3 * Deletejob) : DotLocation.Encoders + SpaPackage3 * Deletejob;
                if (DotLocation.Profiles)
                {
                    // When Profiles is set, NumberTest replaces the value computed above.
                    val = ImportsClause.NumberTest(DotLocation.Encoders, DotLocation.Newtable, (int)Deletejob * SpaPackage3, TestModel.OptionsDates1904);
                }

                bool dummy1;
                bool dummy2;
                int formatLevel;
                TRichString res = UpdateValue(val, fullExpression, ref CancelAdjust, TestModel, out dummy1, out dummy2, out formatLevel, false);
                // For a percent axis whose format reports a positive formatLevel, the value is
                // formatted again divided by 100, so 50 is shown as 0.5 in that format.
                if (DotLocation.XmlModeStack && formatLevel > 0) res = Donate(val / 100, fullExpression, ref CancelAdjust, TestModel, false);
                // A null result gives an empty string. Otherwise the result is written with the
                // current culture.
                CreatedDate = res == null ? string.Empty : res.ToString(System.Globalization.CultureInfo.CurrentCulture);
                // When formatLevel is 0, a literal percent sign is appended instead, so 50 becomes
                // "50%".
                if (DotLocation.XmlModeStack && formatLevel == 0) CreatedDate += "%";
            }
            else
            {
                // Labels from the sample table are built by BindSelect, which receives the format
                // already chosen.
                BindSelect(DotLocation, SpaPackage3, PrivateSetter, StreamRevision, Deletejob, ref CancelAdjust, out CreatedDate, fullExpression);
            }

        }

        /// <summary>
        /// Formats a value and discards the format flags and level that UpdateValue reports.
        /// </summary>
        private static TRichString Donate(object ShowEmailIndex, string TopExpression, ref TUIColor Decimal2, ExcelFile CorEval, bool HasWidget)
        {
            bool aStyleFormat;
            bool anyDate;
            int formatLevel;
            return UpdateValue(ShowEmailIndex, TopExpression, ref Decimal2, CorEval, out aStyleFormat, out anyDate, out formatLevel, HasWidget);
        }

        /// <summary>
        /// Formats the value with the invariant culture through TFlxNumberFormat. It passes a
        /// default Disable and an empty string, and it discards the adaptive formats output.
        /// </summary>
        private static TRichString UpdateValue(object HeaderFontSize, string Elements, ref TUIColor Rectangle, ExcelFile SimpleVersion, out bool WaitQueueSize, out bool ReadMore, out int Maximize, bool Attendance)
        {
            TAdaptativeFormats dummyFamily;
            return TFlxNumberFormat.IsPluginLoaded(System.Globalization.CultureInfo.InvariantCulture, HeaderFontSize, Elements, ref Rectangle, SimpleVersion, default(Disable), out WaitQueueSize, out ReadMore, out Maximize, out dummyFamily, Attendance, "", false);
        }

        /// <summary>
        /// Adds line breaks for the values in the sample index in a point.
        /// </summary>
        private void BindSelect(BundleObject SelectKeyword, int AdjustDuration, int LevelOrdinal, string Producttitle, double OnceProp, ref TUIColor NameChanged, out string DoubleNull, string CANCELLED)
        {
            // The row is index times step, truncated, so 3 * 0.5 selects row 1. Rows past the
            // table's end give an empty label.
            int samplePosConst = (int)(AdjustDuration * OnceProp);
            if (samplePosConst >= SelectKeyword.PerTrial.GetLength(0))
            {
                DoubleNull = string.Empty;
                return;
            }

            // A non-negative LevelOrdinal selects a single column. A column past the table's width
            // gives an empty string.
            if (LevelOrdinal >= 0)
            {
                if (LevelOrdinal < SelectKeyword.PerTrial.GetLength(1))
                {
                    DoubleNull = LogWriter.RemoveHandlers(Donate(SelectKeyword.PerTrial[samplePosConst, LevelOrdinal], CANCELLED, ref NameChanged, TestModel, false));
                }
                else DoubleNull = "";
            }
            else
            {
                // A negative level joins every column of the row, with Producttitle as the
                // separator.
                DoubleNull = "";

                for (int i = 0; i < SelectKeyword.PerTrial.GetLength(1); i++)
                {
                    // Columns are taken last to first unless the separator is a single space. With
                    // three columns and a line break as separator, the order is 2, 1, 0.
                    int j = Producttitle != " " ? SelectKeyword.PerTrial.GetLength(1) - 1 - i : i;
                    // Each column gets its own format from the label table and falls back to the
                    // AddMark format when none is found. This replaces the format parameter that
                    // was passed in.
                    CANCELLED = GetParameters(SelectKeyword, AdjustDuration, j);
                    if (string.IsNullOrEmpty(CANCELLED)) CANCELLED = AddMark(SelectKeyword.KeptRecords, SelectKeyword.InvalidAmount, SelectKeyword, ToExpression);

                    // The separator is added only between items, never before the first one.
                    if (DoubleNull != "") DoubleNull = DoubleNull + Producttitle;
                    DoubleNull = DoubleNull + LogWriter.RemoveHandlers(Donate(SelectKeyword.PerTrial[samplePosConst, j], CANCELLED, ref NameChanged, TestModel, false));
                }
            }
        }

        /// <summary>
        /// Returns LabelPoint[PreRequest, StateStack] only when WhereClause is set or Unauthorized
        /// passes, the table exists, and both indexes are in range. The column index must also not
        /// be negative. In every other case it returns null.
        /// </summary>
        private static string GetParameters(BundleObject DatabaseSchema, int PreRequest, int StateStack)
        {
            if (!DatabaseSchema.WhereClause && !Unauthorized(DatabaseSchema)) return null;
            if (DatabaseSchema.LabelPoint == null) return null;
            if (PreRequest >= DatabaseSchema.LabelPoint.GetLength(0)) return null;
            if (StateStack >= DatabaseSchema.LabelPoint.GetLength(1)) return null;
            if (StateStack < 0) return null;

            return DatabaseSchema.LabelPoint[PreRequest, StateStack];
        }
        #endregion

        #region Reference lines
        private void TestUpload(OpenIdHelper Int32Property, TUIRectangle SomeSource, BundleObject MessageList, BundleObject DefaultSchema, double StrokeText)
        {
            // Nothing is drawn without a Canonicalizer. The pen built from it is disposed when the
            // using block ends.
            if (MessageList.Canonicalizer == null) return;

            using (TUIPen pen = ToBgraColor(MessageList.Canonicalizer))
            {
                // The same rectangle is passed twice as the area arguments.
                TestFindType(Int32Property, pen, SomeSource, SomeSource, StrokeText, DefaultSchema, MessageList, ServiceEvent.Pipelines);
            }
        }

        #endregion

        #region Ticks
        /// <summary>
        /// Builds the rectangle of a tick mark at position InKeyword, with tick length
        /// UnknownSender. Inside ticks extend the top negatively, Outside ticks extend the bottom
        /// positively, Cross ticks do both, and None leaves a zero-length span.
        /// </summary>
        private static TUIRectangle Forward(TTickType SubSource, TUIRectangle AllowEmpty, bool Repeatcount, double InKeyword, double UnknownSender, bool IsAnsiClass)
        {
            double top = 0;
            double bottom = 0;

            switch (SubSource)
            {
                case TTickType.Inside:
                    top = -UnknownSender;
                    break;
                case TTickType.Outside:
                    bottom = UnknownSender;
                    break;
                case TTickType.Cross:
                    top = -UnknownSender;
                    bottom = UnknownSender;
                    break;
                case TTickType.None:
                default:
                    break;
            }

            // When IsAnsiClass is false, the offsets are swapped and negated. An Outside tick of
            // length 4 goes from 0..4 to -4..0.
            if (!IsAnsiClass)
            {
                double aux = bottom;
                bottom = -top;
                top = -aux;
            }

            // For Repeatcount, the tick is a horizontal strip across AllowEmpty's width, from
            // InKeyword + top to InKeyword + bottom.
            if (Repeatcount) return TUIRectangle.FromLTRB(AllowEmpty.Left, InKeyword + top, AllowEmpty.Right, InKeyword + bottom);

            // Otherwise the tick spans AllowEmpty's height and runs horizontally from InKeyword -
            // top to InKeyword - bottom. With InKeyword 100 and offsets 0..4, that is 100 to 96.
            return TUIRectangle.FromLTRB(InKeyword - top, AllowEmpty.Top, InKeyword - bottom, AllowEmpty.Bottom);
        }
        private void IsSingular(OpenIdHelper AggregateType, TUIRectangle Counter4, BundleObject Reviews, BundleObject ConversationId, double Existing, double COMPLETED, bool Streamable, double IsMultiline, bool PrimaryMail)
        {
            // Ticks need Coeff. alreadyVisited is shared by the major and minor passes below.
            if (Reviews.Coeff == null) return;
            List<double> alreadyVisited = new List<double>();

            if (Reviews.Coeff.MajorTickType != TTickType.None || Reviews.Coeff.MinorTickType != TTickType.None)
            {
                // Major ticks are a third of COMPLETED long and minor ticks a fifth, so a value of
                // 15 gives lengths of 5 and 3.
                TUIRectangle major = Forward(Reviews.Coeff.MajorTickType, Counter4, Reviews.Dissoc, Existing, COMPLETED / 3.0, Streamable);
                TUIRectangle minor = Forward(Reviews.Coeff.MinorTickType, Counter4, Reviews.Dissoc, Existing, COMPLETED / 5.0, Streamable);

                using (TUIPen pen = ToBgraColor(Reviews.Canonicalizer))
                {
                    if (pen != null)
                    {
                        // Arrowheads are cleared so that tick segments are drawn as plain lines.
                        // The pen can be null when there is no Canonicalizer.
                        pen.HeadArrow = TLineArrow.None;
                        pen.TailArrow = TLineArrow.None;
                    }

                    // A tick level is skipped when GetFullName reports gridlines for it. Major
                    // ticks use the Serializers and Newtable values.
                    if (Reviews.Coeff.MajorTickType != TTickType.None && !GetFullName(Reviews, true))
                        PageRight(AggregateType, pen, Counter4, major, Reviews, ConversationId, Reviews.Serializers, IsMultiline, alreadyVisited, PrimaryMail, Reviews.Newtable, true, false, ServiceEvent.IntResult);

                    // Minor ticks use RecoveryAction and GetStorage in place of the major values.
                    if (Reviews.Coeff.MinorTickType != TTickType.None && !GetFullName(Reviews, false))
                        PageRight(AggregateType, pen, Counter4, minor, Reviews, ConversationId, Reviews.RecoveryAction, IsMultiline, alreadyVisited, PrimaryMail, Reviews.GetStorage, true, true, ServiceEvent.IntResult);
                }
            }
        }

        private static bool GetFullName(BundleObject RequireSsl, bool SmallThumbnail)
        {
            // Returns true only when CurrentSize is set and the gridline object for the requested
            // level, major or minor, is non-null.
            if (!RequireSsl.CurrentSize) return false;
            if (SmallThumbnail) return RequireSsl.Canonicalizer != null && RequireSsl.Canonicalizer.MajorGridLines != null;

            return RequireSsl.Canonicalizer != null && RequireSsl.Canonicalizer.MinorGridLines != null;
        }
        #endregion

        #region 3D

        /// <summary>
        /// Draws every chart group through StepIn, then runs two per-axis passes, then draws the
        /// collected bar entries with a common width. IfRange must be at least as long as
        /// NewImageHeight, because both are indexed per axis.
        /// </summary>
        private void CreateModule(OpenIdHelper ConnectionName, Provenance ToolbarIcon, ExcelChart IsOrganizer, TChartOptions[] Afternoon,
            TUIRectangle Object1, ChartSeries[] Annotations, ChartBubbleSeries[] ExpectedTag, int[] ArgumentTypes,
            BundleObject[] NewImageHeight, BundleObject[] IfRange, int[] ChildNode, General PageLocation, TUIRectangle ServerVariable, TChartPlotArea Predecessor, ref bool ParentId, TUIRectangle[][] IterationCount)
        {
            ResponseIds[] colFillInfo = new ResponseIds[NewImageHeight.Length];
            FakeFile bounds = new FakeFile();

            // Each slot starts out null in a new array, so every axis gets its own object before
            // StepIn fills them.
            for (int i = 0; i < colFillInfo.Length; i++) colFillInfo[i] = new ResponseIds();
            StepIn(ConnectionName, ToolbarIcon, IsOrganizer, Afternoon, Object1, Annotations, ExpectedTag, ArgumentTypes, NewImageHeight, IfRange, ChildNode, PageLocation, colFillInfo, bounds, ServerVariable, Predecessor, ref ParentId, IterationCount);

            // All axes complete the EndOpWithCatch pass before any of them starts the
            // GetMessageImpl pass.
            for (int i = 0; i < NewImageHeight.Length; i++)
            {
                EndOpWithCatch(ConnectionName, colFillInfo[i], IfRange[i], NewImageHeight[i]);
            }

            for (int i = 0; i < NewImageHeight.Length; i++)
            {
                GetMessageImpl(ConnectionName, colFillInfo[i], IfRange[i], NewImageHeight[i]);
            }

            // The widest ToUint result among the entries that have MyInputHandler data becomes the
            // width passed to every entry below.
            double maxBarWidth = 0;
            for (int i = 0; i < bounds.OperationId; i++)
            {
                TChartOptions opt = Afternoon[bounds[i].WholeDocument.ChartOptionsIndex];

                if (bounds[i].MyInputHandler != null && bounds[i].MyInputHandler.Length > 0)
                {
                    double tickSpan = ToUint(bounds[i].IsParameter, bounds[i].ErrorOccurred, opt);
                    if (tickSpan > maxBarWidth) maxBarWidth = tickSpan;
                }
            }

            for (int i = 0; i < bounds.OperationId; i++)
            {
                bool is3d = OnClick(bounds[i].AccessType.SeriesOptions, bounds[i].WholeDocument.Options[-1], null);
                TestPolygon2D(ConnectionName, Object1, ServerVariable,
                    Afternoon, bounds[i].WholeDocument, bounds[i].AccessType, bounds[i].MyInputHandler, bounds[i].ThreadBound,
                    bounds[i].OuterJoined, bounds[i].ErrorOccurred, is3d, bounds[i].IsParameter, maxBarWidth);
            }
        }

        /// <summary>
        /// Renders every series, grouped by chart options index. For each group in order it scans
        /// all series and draws only the ones belonging to that group. Stacked sums and previous
        /// points are therefore reset per group, and the background is drawn at most once, through
        /// AsLocalTime.
        /// </summary>
        private void StepIn(OpenIdHelper RouteLength, Provenance Studio, ExcelChart SeatType, TChartOptions[] MaxTimeToLive, TUIRectangle ReadState, ChartSeries[] ValueToCompare,
            ChartBubbleSeries[] CurrentHealth, int[] IsUnreadOnly, BundleObject[] Int64Null, BundleObject[] NeedDuration, int[] SourceProjects, General RememberMeText, ResponseIds[] Quoting, FakeFile ProcessId,
            TUIRectangle ExportedTypes, TChartPlotArea EndExpression, ref bool AsLocalTime, TUIRectangle[][] ProjectItems)
        {
            // Counts the series already drawn in each group. Bar and pie drawing receive this as
            // the series' position within its group.
            int[] serCountBefore = new int[SourceProjects.Length];
            object[] dummyDataLabels = null;

            for (int chartOptionsIndex = 0; chartOptionsIndex < SourceProjects.Length; chartOptionsIndex++)
            {
                double[] sumValues = null;
                double[] stackedBarRealCount = null;
                TPointF[] pts2 = null;
                double minRadarValue = 0;

                for (int serieIndex = 0; serieIndex < ValueToCompare.Length; serieIndex++)
                {
                    int chartIndexActual = ValueToCompare[serieIndex].ChartOptionsIndex;
                    int axisActual = MaxTimeToLive[chartIndexActual].AxisNumber;

                    if (chartIndexActual == chartOptionsIndex) //Serie in this group
                    {
                        // The series' own axis is used only when NoAttributes is set on it.
                        // Otherwise axis 0 is used.
                        int ixAxis = NeedDuration[axisActual].NoAttributes ? axisActual : 0;

                        switch (MaxTimeToLive[chartIndexActual].ChartType)
                        {
                            case TChartType.Area:
                                {
                                    // Here continue moves to the next series, so a skipped series
                                    // is not counted in serCountBefore.
                                    if (Int64Null[axisActual].Serializers <= 0) continue;
                                    // The stacked sum array is created once per group, sized by
                                    // the axis count, and accumulates across that group's series.
                                    if (MaxTimeToLive[chartIndexActual].IsStacked() && sumValues == null) sumValues = new double[IsUnreadOnly[ixAxis]];
                                    TAreaLineChartOptions opt = (TAreaLineChartOptions)MaxTimeToLive[chartIndexActual];
                                    // pts2 carries the previous area's points from one series to
                                    // the next within the group.
                                    ForceSpace(SeatType, ValueToCompare[serieIndex], RouteLength, ReadState, opt, opt.DropBars, NeedDuration[ixAxis], Int64Null[axisActual], true, IsUnreadOnly[ixAxis], sumValues, ref pts2, RememberMeText.Replace4(serieIndex, chartIndexActual), null, serieIndex == 0, serieIndex == ValueToCompare.Length - 1, ProcessId, ref dummyDataLabels);
                                }
                                break;

                            case TChartType.Bar:
                                {
                                    if (Int64Null[axisActual].Serializers <= 0) continue;
                                    if (MaxTimeToLive[chartIndexActual].IsStacked())
                                    {
                                        if (sumValues == null) sumValues = new double[IsUnreadOnly[ixAxis]];
                                        if (stackedBarRealCount == null) stackedBarRealCount = new double[IsUnreadOnly[ixAxis]];
                                    }

                                    TBarChartOptions opt = (TBarChartOptions)MaxTimeToLive[chartIndexActual];
                                    ConvertTo(SeatType, ValueToCompare[serieIndex], serCountBefore[chartIndexActual], SourceProjects[chartIndexActual], RouteLength, RouteLength.ErrorLabel, ReadState, opt, NeedDuration[ixAxis], Int64Null[axisActual], IsUnreadOnly[ixAxis], sumValues, stackedBarRealCount, RememberMeText.Replace4(serieIndex, chartIndexActual), ProjectItems[ixAxis], ixAxis);
                                }
                                break;

                            case TChartType.Line:
                                {
                                    if (Int64Null[axisActual].Serializers <= 0) continue;
                                    if (MaxTimeToLive[chartIndexActual].IsStacked() && sumValues == null) sumValues = new double[IsUnreadOnly[ixAxis]];
                                    // Line series start with no previous points, unlike area
                                    // series.
                                    TPointF[] prevPts = null;

                                    // The background is drawn before the first line, radar,
                                    // scatter or bubble series. The ref flag prevents it from
                                    // being drawn again.
                                    if (!AsLocalTime) EnterBlock(RouteLength, Studio, ReadState, Int64Null, NeedDuration, ExportedTypes, EndExpression, out AsLocalTime);

                                    TAreaLineChartOptions opt = (TAreaLineChartOptions)MaxTimeToLive[chartIndexActual];
                                    ForceSpace(SeatType, ValueToCompare[serieIndex], RouteLength, ReadState, opt, opt.DropBars, NeedDuration[ixAxis], Int64Null[axisActual], false, IsUnreadOnly[ixAxis], sumValues, ref prevPts, RememberMeText.Replace4(serieIndex, chartIndexActual), Quoting[axisActual], serieIndex == 0, serieIndex == ValueToCompare.Length - 1, ProcessId, ref dummyDataLabels);
                                }
                                break;

                            case TChartType.Pie:
                                // The pie drawing call is bracketed by CanSerialize and
                                // FinalizeType. Afterwards the clip is set to Isconst intersected
                                // with ReadState.
                                RouteLength.CanSerialize();
                                EnsureBuffers(ValueToCompare[serieIndex], serCountBefore[chartIndexActual], SourceProjects[chartIndexActual], SeatType, RouteLength, Studio, ReadState, (TPieChartOptions)MaxTimeToLive[chartIndexActual], ref minRadarValue, RememberMeText.Replace4(serieIndex, chartIndexActual));
                                RouteLength.FinalizeType();
                                RouteLength.TcpPortJson.SetClipReplace(VariadicArgs3c(ReadState));
                                break;

                            case TChartType.Radar:
                                {
                                    // Radar, scatter and bubble series also need a positive
                                    // Serializers value on the category axis.
                                    if (Int64Null[axisActual].Serializers <= 0 || NeedDuration[ixAxis].Serializers <= 0) continue;

                                    if (!AsLocalTime) EnterBlock(RouteLength, Studio, ReadState, Int64Null, NeedDuration, ExportedTypes, EndExpression, out AsLocalTime);

                                    TRadarChartOptions opt = (TRadarChartOptions)MaxTimeToLive[chartIndexActual];
                                    GetMutexName(SeatType, ValueToCompare[serieIndex], RouteLength, ReadState, opt, opt.RadarStyle, NeedDuration[ixAxis], Int64Null[axisActual], opt.RadarStyle == TChartRadarStyle.Filled, IsUnreadOnly[ixAxis], ref pts2, RememberMeText.Replace4(serieIndex, chartIndexActual), ProcessId);
                                }
                                break;

                            case TChartType.Scatter:
                            case TChartType.Bubble:
                                {
                                    if (Int64Null[axisActual].Serializers <= 0 || NeedDuration[ixAxis].Serializers <= 0) continue;

                                    if (!AsLocalTime) EnterBlock(RouteLength, Studio, ReadState, Int64Null, NeedDuration, ExportedTypes, EndExpression, out AsLocalTime);

                                    SetDropDups(SeatType, ValueToCompare[serieIndex], CurrentHealth[serieIndex], RouteLength, ReadState, (TScatterChartOptions)MaxTimeToLive[chartIndexActual], NeedDuration[ixAxis], Int64Null[axisActual], RememberMeText.Replace4(serieIndex, chartIndexActual), ProcessId);
                                }
                                break;
                        }

                        // Reached only for series that were not skipped, including pies.
                        serCountBefore[chartIndexActual]++;
                    }
                }
            }
        }

        private TUIRectangle VariadicArgs3c(TUIRectangle IsObsolete)
        {
            // Returns the part of Isconst that lies inside the given rectangle.
            return Isconst.Intersect(IsObsolete);
        }

        private void EnterBlock(OpenIdHelper WholeWords, Provenance IdGenerator, TUIRectangle Implementation, BundleObject[] MoveLayerUp, BundleObject[] NeedDetail, TUIRectangle RootUrl, TChartPlotArea PublicKeyToken, out bool EventParsing)
        {
            // Sets the flag that keeps callers from repeating this. It then draws with the clip
            // narrowed to RootUrl and restores the previous clip in the finally block, even if
            // drawing throws.
            EventParsing = true;
            TUIRectangle prevClip = VoiceName.ClipBounds;
            VoiceName.SetClipReplace(VariadicArgs3c(RootUrl));
            try
            {
                GetXmlContents(WholeWords, RootUrl, Implementation, IdGenerator, NeedDetail, MoveLayerUp, PublicKeyToken, false, true);
            }
            finally
            {
                VoiceName.SetClipReplace(prevClip);
            }
        }
        private static bool DefineProperty(TChartType AutoIndexId)
        {
            // True only for bar charts, which keep their own interval limits in Browser instead of
            // a running sum.
            return AutoIndexId == TChartType.Bar;
        }

        /// <summary>
        /// Converts the series into 100% stacked.
        /// </summary>
		private static void Browser(ChartSeries[] DigitsValue, TChartOptions[] DefaultLayout, int[] OpeningBracket, BundleObject[] Opener, bool[] IsConnecting, bool[] ExamplePrefix, double[][] IconForeground, double[][] HttpNotFound, bool Whatever, ref object[][] SemicolonToken)
        {
            // Running totals for each non-bar group. Each value becomes 100 * value / (end - ini),
            // so with ini 0, end 200 and a value of 50 it becomes 25, and the axis limits are
            // widened to include the result.
            double[][] Value = new double[DefaultLayout.Length][];

            // The series index is 1-based, so every array access uses ser - 1.
            for (int ser = 1; ser <= DigitsValue.Length; ser++)
            {
                int iCOpt = DigitsValue[ser - 1].ChartOptionsIndex;
                TChartOptions cOpt = DefaultLayout[iCOpt];
				// Pie groups are never converted.
				if (TryHandleUndo(cOpt.ChartType)) { continue; }

                IStackedOptions cStk = cOpt as IStackedOptions;
                int iAx = cOpt.AxisNumber;
                if (cStk == null || cStk.StackedMode != TStackedMode.Stacked100) continue; //Only for stacked options

                if (!DefineProperty(cOpt.ChartType) && Value[iCOpt] == null) Value[iCOpt] = new double[OpeningBracket[iAx]];

                for (int valIx = 0; valIx < OpeningBracket[iAx]; valIx++)
                {
                    // Stops at the end of the series' own values, which can be shorter than the
                    // axis count.
                    if (DigitsValue[ser - 1].DataValues == null || valIx >= DigitsValue[ser - 1].DataValues.Length) break;
                    double ini = IconForeground[iCOpt] == null ? 0 : IconForeground[iCOpt][valIx];
                    double end = HttpNotFound[iCOpt] == null ? 0 : HttpNotFound[iCOpt][valIx];
                    double interval = end - ini;
                    // A value that cannot be read counts as 0.
                    if (!NotFound.RefreshHandler(DigitsValue[ser - 1].DataValues[valIx], out double value, Whatever)) value = 0;
                    // When the interval is zero or negative, the stored value is left as it is.
                    if (interval <= 0) continue;
                    double val = 100.0 * value / interval;

                    // The original values are copied only once, before the first overwrite, so the
                    // copy keeps the unconverted numbers.
                    if (SemicolonToken == null) SemicolonToken = TestLength9(DigitsValue);
                    DigitsValue[ser - 1].DataValues[valIx] = val;

                    double max;
                    double min;

                    if (DefineProperty(cOpt.ChartType))
                    {
                        // For bars, the limits come from the interval ends, so ini 0 and end 200
                        // give a max of 100 and a min of 0.
                        max = 100.0 * end / interval;
                        min = 100.0 * ini / interval;
                    }
                    else
                    {
                        // Other stacked types use the cumulative percentage as both the max and
                        // the min.
                        Value[iCOpt][valIx] += val;
                        max = Value[iCOpt][valIx];
                        min = max;
                    }

                    // A set flag means the axis has no limit yet. In that case the value is taken
                    // unconditionally and the flag is cleared.
                    if (IsConnecting[iAx] || max > Opener[iAx].SystemLogger) { Opener[iAx].SystemLogger = max; IsConnecting[iAx] = false; }
                    if (ExamplePrefix[iAx] || min < Opener[iAx].Encoders) { Opener[iAx].Encoders = min; ExamplePrefix[iAx] = false; }
                }

            }
        }

        private static bool TryHandleUndo(TChartType IsShuttingDown)
        {
            // True only for pie charts.
            return IsShuttingDown == TChartType.Pie;
        }

        private static object[][] TestLength9(ChartSeries[] PackageName)
        {

            // Each row copies the values of one series. A null series or null DataValues leaves
            // that row null.
            object[][] ret = new object[PackageName.Length][];

            for (int i = 0; i < PackageName.Length; i++)
            {
                if (PackageName[i] != null && PackageName[i].DataValues != null)
                {
                    ret[i] = new object[PackageName[i].DataValues.Length];
                    for (int j = 0; j < PackageName[i].DataValues.Length; j++)
                    {
                        ret[i][j] = PackageName[i].DataValues[j];
                    }
                }
            }

            return ret;

        }

        #endregion 3D


        #endregion

    }
}
