/*
 * Computes sizes, pens and brushes for chart bubbles and markers, and emits line work into a
 * ListItem output: straight or smoothed series lines, error bars, drop lines, high-low lines and
 * up/down bars. Bubble values go through EnsureType (largest size), SwitchTo and UseFormatter
 * (scaled size), then StructureMap, which builds the marker square with ToStreamAsync and an
 * optional overlay brush from TestSetFields. Smoothed lines are built by CheckContext, which calls
 * BuildPartial per point; BuildPartial relies on the clamping helpers ToProper, Substring and
 * EnumMethods. High-low lines and up/down bars read per-index state kept on a CtorReader. AsImage
 * must fill that state across each series before StartWebHost draws it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class RatioOps : ParentType
    {

        /// <summary>
        /// Builds a path-gradient brush over the marker rectangle, with its focus a third of the
        /// way in from the top-left corner. StructureMap uses it as an overlay only when its last
        /// argument is true.
        /// </summary>
        static TUIBrush TestSetFields(TUIRectangle MinHistory)
        {
            // Puts the focus at 30% of the width and height; for a rectangle at (0,0) of size
            // 10x10 the focus is (3,3).
            TPointF gradCenter = new TPointF(MinHistory.Left + MinHistory.Width * 0.3, MinHistory.Top + MinHistory.Height * 0.3);

            TUIPathGradientBrush Ret = TUIPathGradientBrush.TestDropDups(false, MinHistory, gradCenter);

            // Uses three stops. Half-transparent white at both ends and a faint black at the
            // midpoint give a light rim, a darker ring and a light center.
            TUIColorBlend ReturnedValue = new(3);
            ReturnedValue[0] = new(0, TUIColor.FromArgb(128, 255, 255, 255));
            ReturnedValue[1] = new(0.5, TUIColor.FromArgb(50, 0, 0, 0));
            ReturnedValue[2] = new(1, TUIColor.FromArgb(128, 255, 255, 255));
            Ret.InterpolationColors = ReturnedValue;
            return Ret;
        }

        /// <summary>
        /// Returns the largest bubble size among the numeric data values, or 0 when there is no
        /// series, no values, or the options are not scatter options. Points flagged in the bool
        /// array are left out.
        /// </summary>
        static double EnsureType(ChartBubbleSeries CultureNames, bool[] AllowOverflow, TChartOptions ErrorsCount)
        {
            double MaxBubble = 0;
            TScatterChartOptions topo;
            if (CultureNames != null && CultureNames.DataValues != null && FlxUtils.IsType(ErrorsCount, out topo))
            {
                // Starts at -1 and increments before every test, so n tracks the position in
                // DataValues even when a value is not numeric and gets skipped.
                int n = -1;
                foreach (object o in CultureNames.DataValues)
                {
                    n++;
                    if (FlxUtils.IsValType(o, out double size))
                    {
                        // A null flag array, or one shorter than the data, means the value counts.
                        if (AllowOverflow == null || n >= AllowOverflow.Length || !AllowOverflow[n])
                        {
                            // A negative size is counted by its magnitude only when negative
                            // bubbles are shown. Otherwise it can never beat the starting maximum
                            // of 0.
                            if (size < 0 && topo.ShowNegativeBubbles)
                                size = -size;

                            if (size > MaxBubble)
                                MaxBubble = size;
                        }
                    }
                }
            }
            return MaxBubble;
        }


        /// <summary>
        /// Returns a square centered on the point whose half-side is the value divided by 40. A
        /// value of 800 gives half-side 20, so the square spans from x-20 to x+20 and measures 40
        /// by 40.
        /// </summary>
        static TUIRectangle ToStreamAsync(double SmartInterior, TPointF XmlNamespace)
        {
            double rectWidth = SmartInterior / 40;

            TUIRectangle Result = new(XmlNamespace.X - rectWidth,
                XmlNamespace.Y - rectWidth, rectWidth * 2, rectWidth * 2);

            return Result;
        }

        /// <summary>
        /// Works out the scaled size of one bubble from its data value and, if the size is not
        /// zero, delegates pen and brush creation to StructureMap. Every output starts as null or
        /// 0, so callers get nulls whenever a guard returns early.
        /// </summary>
        private void TestMapGuid(TypeCast AppDomains, TChartOptions Issuer, TPointF SecondItem, TScatterChartOptions OptionValue,
            ChartBubbleSeries IsArbiter, double AllowedMethods, int Component2, double BinaryData, bool SignUpLinkText, out TUIPen ScanAndOrder, out TUIBrush HasChildren,
            out TUIBrush AuthorSummary, out double RecoveryResult)
        {
            ScanAndOrder = null;
            HasChildren = null;
            AuthorSummary = null;
            RecoveryResult = 0;

            // An index past the end of the values yields no bubble instead of an out-of-range
            // read.
            if (IsArbiter is null || IsArbiter.DataValues == null || Component2 >= IsArbiter.DataValues.Length)
                return;

            double originalSize = 0;
            // Only a boxed double is read here; any other value leaves the size at 0, and
            // UseFormatter then returns 0 and ends the method.
            if (IsArbiter.DataValues[Component2] is double d)
                originalSize = d;


            // The largest drawable size is BubblePercentRatio percent of the passed extent divided
            // by 4.4, times 20. UseFormatter then scales it by this bubble's share of
            // AllowedMethods.
            RecoveryResult = UseFormatter(originalSize, SwitchTo(OptionValue.BubblePercentRatio, BinaryData, 20), AllowedMethods, OptionValue.BubbleSizeType, OptionValue.ShowNegativeBubbles);
            if (RecoveryResult == 0)
                return;

            StructureMap(AppDomains, Issuer, SecondItem, OptionValue, out ScanAndOrder, out HasChildren, out AuthorSummary, RecoveryResult, originalSize, SignUpLinkText);
        }

        /// <summary>
        /// With ratio 100, extent 200 and factor 20: 1.0 / 4.4 * 20 * 200 gives about 909.1, the
        /// scale for the largest bubble.
        /// </summary>
        static double SwitchTo(int TileHeight, double PagePos, double UpperBound)
        {
            const double ratioBubbleMaxSize = 4.4;
            return ((double)TileHeight / 100) / ratioBubbleMaxSize * UpperBound * PagePos;
        }


        /// <summary>
        /// Creates the pen, the fill brush and the optional overlay brush for a bubble of the given
        /// scaled size centered at the point. It returns with nulls when none of the three option
        /// sources is set.
        /// </summary>
        internal override void StructureMap(TypeCast UpdateMillis, TChartOptions Optimisation, TPointF RequiredList, TScatterChartOptions NumberOfHits, out TUIPen LanguageParser, out TUIBrush IndexHint, out TUIBrush MarshalInfo, double DocumentLength, double RequestEmail, bool SelectionBrush)
        {
            LanguageParser = null;
            IndexHint = null;
            MarshalInfo = null;

            if (UpdateMillis.GitCommitHash == null && UpdateMillis.SEALED == null && Optimisation == null)
                return;

            // The square's side is the size divided by 20, which undoes the factor of 20 in
            // SwitchTo. A size of 909.1 gives a square about 45.5 units wide.
            TUIRectangle markerRect = ToStreamAsync(DocumentLength, RequiredList);
            // Set only for a negative bubble that is being shown; GetModuleList receives it as its
            // last argument.
            bool checkNegativeBubbles = NumberOfHits.ShowNegativeBubbles && RequestEmail < 0;
            IndexHint = GetModuleList(Archive, SeqNoComparer, markerRect, Optimisation, Optimisation.SeriesOptions, UpdateMillis.GitCommitHash, UpdateMillis.SEALED, UpdateMillis.RequestCodec, ModulusRole, UpdateMillis.ForKeywordRole, checkNegativeBubbles);
            LanguageParser = ClusterRecover(Optimisation, Optimisation.SeriesOptions, UpdateMillis.GitCommitHash, UpdateMillis.SEALED, UpdateMillis.RequestCodec, true, UpdateMillis.ForKeywordRole);

            // When a negative bubble ends up with no pen but GetMembers accepts its brush, a thin
            // black pen of width 0.5 is used.
            if (checkNegativeBubbles && LanguageParser == null && GetMembers(IndexHint))
                    LanguageParser = TUIPen.Create(Colors.Black, 0.5);  //We should have it.

            if (SelectionBrush)
                MarshalInfo = TestSetFields(markerRect);
        }

        /// <summary>
        /// Turns a raw bubble value into a drawn size: the scale times value/max for width sizing,
        /// or the scale times the square root of value/max for area sizing. A zero value or zero
        /// max gives 0, which callers treat as no bubble.
        /// </summary>
        static double UseFormatter(double MetadataName, double DisposingField, double DocType, TBubbleSizeType WrappedNode, bool Algorithm)
        {
            if (MetadataName == 0 || DocType == 0)
                return 0;

            // A negative value gives 0 unless negative bubbles are shown, in which case its
            // magnitude is used.
            if (MetadataName < 0)
            {
                if (!Algorithm)
                    return 0;

                MetadataName = -MetadataName;
            }

            switch (WrappedNode)
            {
                case TBubbleSizeType.None: return 0;
                // With value 25 and max 100, area sizing gives 0.5 of the scale, so the bubble is
                // half as wide as the largest one.
                case TBubbleSizeType.BubbleSizeIsArea:
                    return DisposingField * Math.Sqrt(MetadataName / DocType);

                default:
                // Any unlisted sizing type falls through to width sizing; 25 of 100 gives 0.25 of
                // the scale.
                case TBubbleSizeType.BubbleSizeIsWidth:
                    return DisposingField * (MetadataName / DocType);
            }

        }

        /// <summary>
        /// Resolves the marker shape, size, image size, pen and brush for one point. Marker options
        /// are applied in order: the series options passed in, then the first options on the
        /// type-cast object, then the second. Each later setting wins where it sets a value. The
        /// size starts at 100 and the image size at 0 by 0.
        /// </summary>
        internal override void SetValue(TypeCast AskForLocation, ChartSeriesOptions ChunkNumber, ChartSeries CaretOffset, BlackBranchVal IsFixedSize,
            bool ConnectionMode, TPointF TokenResponse, double LoggedInUser, bool ServerHi, out TUIPen OrderedNodes, out TUIBrush FormIndex, out double MetaReadRole, out TChartMarkerType QuitMenuItem, out TUISize SmtpPassword)
        {
            OrderedNodes = null;
            FormIndex = null;
            MetaReadRole = 100;
            SmtpPassword = new TUISize(0, 0);

            // Picks which of the two marker indexes feeds IsEmail, depending on the static flag
            // and the bool argument together.
            int markerInx = DbPathDescr.FindStore && ServerHi ? IsFixedSize.Lengths : IsFixedSize.Allocations;
            QuitMenuItem = IsEmail(markerInx);

            if (AskForLocation.GitCommitHash == null && AskForLocation.SEALED == null && ChunkNumber == null)
                return;

            // Derives the default marker size from the line width. GetNew returning 1.0 gives
            // (1*2+3)*20 = 100, and a width of 2.0 gives (4+3)*20 = 140.
            if (AskForLocation.GitCommitHash == null)
                MetaReadRole = (GetNew(ConnectionMode, ChunkNumber) * 2 + 3) * 20;
            else
                MetaReadRole = (GetNew(ConnectionMode, AskForLocation.GitCommitHash) * 2 + 3) * 20;

            // Ends up holding the last non-null marker options seen. A null here means no source
            // had marker options.
            ChartSeriesMarkerOptions mo = null;
            if (ChunkNumber != null && ChunkNumber.MarkerOptions != null)
            {
                mo = ChunkNumber.MarkerOptions;
                // Seeded with Circle because HasMarshalInfo leaves the shape alone for an
                // automatic shape whose type is None. The shape becomes None here only when the
                // options are not automatic and their type is None.
                var gm = TChartMarkerType.Circle;

                HasMarshalInfo(mo, ref gm, ref MetaReadRole, ref SmtpPassword);

                if (gm == TChartMarkerType.None)  //Automatic shape that cannot be determined.
                    QuitMenuItem = TChartMarkerType.None;
            }

            if (AskForLocation.GitCommitHash != null && AskForLocation.GitCommitHash.MarkerOptions != null)
            {
                mo = AskForLocation.GitCommitHash.MarkerOptions;

                HasMarshalInfo(mo, ref QuitMenuItem, ref MetaReadRole, ref SmtpPassword);
            }

            if (AskForLocation.SEALED != null && AskForLocation.SEALED.MarkerOptions != null)
            {
                mo = AskForLocation.SEALED.MarkerOptions;

                HasMarshalInfo(mo, ref QuitMenuItem, ref MetaReadRole, ref SmtpPassword);
            }

            // With no marker options anywhere, NullAndString supplies the pen, the brush and the
            // size, overwriting the size computed above.
            if (mo == null)
            {
                NullAndString(AskForLocation, ConnectionMode, out OrderedNodes, out FormIndex, out MetaReadRole, QuitMenuItem);
                return;
            }

            // A None shape returns with a null pen and brush, yet keeps the size and image size
            // already found.
            if (QuitMenuItem == TChartMarkerType.None)
                return;

            // A non-negative override is multiplied by 20 to match the scale of the default. An
            // override of 5 gives 100, so ToStreamAsync makes a square 5 units wide.
            double md = LoggedInUser < 0 ? MetaReadRole : LoggedInUser * 20;

            GetUserService(ToStreamAsync(md, TokenResponse), AskForLocation.RequestCodec, mo, QuitMenuItem, ConnectionMode, ref OrderedNodes, ref FormIndex, AskForLocation.ForKeywordRole);

        }

        /// <summary>
        /// Copies marker settings into the running values only where they are set. The image size
        /// needs a positive width, the size must be positive, and the shape is copied unless it is
        /// automatic with type None.
        /// </summary>
        static void HasMarshalInfo(ChartSeriesMarkerOptions Publisher, ref TChartMarkerType VarCallsites, ref double MainMenu, ref TUISize CharacterClass)
        {
            if (Publisher.MarkerImageSize.Width > 0)
                CharacterClass = Publisher.MarkerImageSize;

            if (Publisher.MarkerSize > 0)
                MainMenu = Publisher.MarkerSize;

            if (!Publisher.AutomaticShape || Publisher.MarkerType != TChartMarkerType.None)
                VarCallsites = Publisher.MarkerType;
        }

        /// <summary>
        /// Fallback when no marker options exist: builds the default pen and, only for shapes
        /// UnFrameData accepts, a fill brush. The size is recomputed from the line width of the
        /// first options object.
        /// </summary>
        private void NullAndString(TypeCast Variadic, bool DefaultModel, out TUIPen ReturnToken, out TUIBrush SelectLambda, out double GoBackToStart, TChartMarkerType Footer)
        {


            ReturnToken = NoContinuation(SeqNoComparer, Variadic.RequestCodec, DefaultModel, NavPage3, ModulusRole, Variadic.ForKeywordRole);

            if (UnFrameData(Footer))
                SelectLambda = EmitSideEffect(SeqNoComparer, Variadic.RequestCodec + EnumTest(DefaultModel), DefaultModel, ModulusRole, Variadic.ForKeywordRole);
            else
                SelectLambda = null;

            // Uses the same formula as SetValue, so a width of 1.0 again gives 100.
            GoBackToStart = (GetNew(DefaultModel, Variadic.GitCommitHash) * 2 + 3) * 20;
        }

        /// <summary>
        /// Returns the series line width as a ratio to 12700, so the default of 12700 gives 1.0.
        /// When the bool is true, the fallback comes from the style table instead of the default.
        /// </summary>
        double GetNew(bool Column1, ChartSeriesOptions SendFailureIn)
        {
            bool hasLine = SendFailureIn != null && SendFailureIn.LineOptions != null && SendFailureIn.LineOptions.Line != null;
            int lineWidth = 12700;

            if (Column1)
            {
                TLineStyle line = hasLine ? SendFailureIn.LineOptions.Line.LineStyle : null;
                // Reads the width of the line that DoSomeBigTests resolves from the style entry
                // and the series line style. That width replaces the 12700 default.
                lineWidth = TShapeLine.DoSomeBigTests(SeqNoComparer, TChartStyleTables.GetLine(TChartStyleEntry.IsStruct, ModulusRole), line, true, out bool _).Width.Value;
            }



            // An explicit series line goes through GetWidth, which receives the width above as its
            // second argument.
            if (hasLine)
                return SendFailureIn.LineOptions.Line.GetWidth(SeqNoComparer, lineWidth) / 12700d;
            else
                return lineWidth / 12700d;

        }

        /// <summary>
        /// Returns the points from the first index through the second, inclusive. For indexes 2 and
        /// 5 it returns 4 points. The array is returned as is only when the start is 0 and the end
        /// equals the length.
        /// </summary>
        private static TPointF[] HoldItem(TPointF[] TableName, int ForToken, int FieldOfView)
        {
            if (ForToken == 0 && FieldOfView == TableName.Length)
                return TableName;

            TPointF[] Ret = new TPointF[FieldOfView - ForToken + 1];
            Array.Copy(TableName, ForToken, Ret, 0, Ret.Length);
            return Ret;
        }


        /// <summary>
        /// Draws the points between the two indexes, inclusive, as a straight polyline through
        /// IsKeyDown, or as a smoothed curve through CtorNullStore. The straight path is taken when
        /// the bool asks for it or the whole array has at most two points.
        /// </summary>
        private static void CheckContext(ListItem BagType, TUIPen TenantName, TPointF[] IsLast,
            bool[] Workspaces, int LastName, int BytesCopied, RpcTypes Drawable, RpcTypes WriteConcern, bool StatusBarText)
        {
            // Counts the points in the inclusive range; indexes 3 through 6 give 4.
            int totalItems = BytesCopied - LastName + 1;

            if (StatusBarText || IsLast.Length <= 2) //When only 2 points avoid smoothing.
            {
                // Trims only when the range does not already cover the whole array, so a full
                // range avoids a copy.
                if (LastName != 0 || BytesCopied != IsLast.Length - 1)
                    IsLast = HoldItem(IsLast, LastName, BytesCopied);

                BagType.IsKeyDown(Drawable, WriteConcern, TenantName, IsLast);
                return;
            }

            // Lays out a point, two control points, the next point, and so on, with no control
            // points after the last one. For 4 points that is 3*4-2 = 10 entries: P0 C C P1 C C P2
            // C C P3.
            TPointF[] CThumbnailClass = new TPointF[3 * totalItems - 2];

            // Handles each point in the range. The last call also computes control points past the
            // end, and EnumMethods drops them because they fall outside the array.
            for (int n = LastName; n <= BytesCopied; n++)
                BuildPartial(CThumbnailClass, IsLast, Workspaces, n, n - LastName);

            BagType.CtorNullStore(Drawable, WriteConcern, TenantName, null, CThumbnailClass, false);
        }



        /// <summary>
        /// Writes point n at slot 3*k, then the two control points of the segment from n to n+1 at
        /// slots 3*k+1 and 3*k+2, where k is the point's position within the range. Each control
        /// point is the segment end moved along the chord through its neighbors, by a factor chosen
        /// from the lengths below.
        /// </summary>
        private static void BuildPartial(TPointF[] ParamType, TPointF[] ConversationId, bool[] EndPointIndex, int AppliesTo, int AccountName)
        {
            // Out-of-range neighbors are clamped to the array ends. Any distance that touches a
            // flagged point is 0, which keeps the curve from bending toward it.
            double d1_2 = Substring(ConversationId, EndPointIndex, AppliesTo, AppliesTo + 1); //distance from n and n+1
            double d0_2 = Substring(ConversationId, EndPointIndex, AppliesTo - 1, AppliesTo + 1); //distance from n-1 and n+1
            double d1_3 = Substring(ConversationId, EndPointIndex, AppliesTo, AppliesTo + 2); //distance from n and n+2

            // Copies the point itself at its slot, so the curve passes through every data point.
            ParamType[AccountName * 3] = ConversationId[AppliesTo];


            double k0_1 = 1, k1_1 = 1; //The factors that multiply d0_2 and d1_3 to get the control point for the first segment.
            // A zero chord, from a flagged point or from clamping a repeated end, gives factors of
            // 0. Both control points then sit on the segment ends and the segment draws straight.
            if (d0_2 == 0 || d1_3 == 0)
            {
                k0_1 = 0;
                k1_1 = 0;
            }
            else if (d0_2 / 6 <= d1_2 / 2 && d1_3 / 6 <= d1_2 / 2)  //Two segments are small, this one is not
            {
                // When both chords are short next to the segment, the factor is a sixth of the
                // chord. At the first point and at the last segment it doubles to two sixths,
                // because there the clamped chord equals the segment.
                k0_1 = (AppliesTo > 0) ? 1d / 6d : 2d / 6d;
                if (AppliesTo < ConversationId.Length - 2)
                    k1_1 = 1d / 6d;
                else
                    k1_1 = 2d / 6d;
            }
            else if (d0_2 / 6 > d1_2 / 2 && d1_3 / 6 > d1_2 / 2) //Both segments are big. 
            {
                // When both chords are long, each factor is cut so that the control point moves
                // exactly half the segment length along its chord.
                k0_1 = (d1_2 / 2) / d0_2;
                k1_1 = (d1_2 / 2) / d1_3;
            }
            else if (d0_2 / 6 > d1_2 / 2)  //Only one segment is big.
            {
                k0_1 = (d1_2 / 2) / d0_2;
                // When only the chord before is long, this works out to the same factor as k0_1,
                // so both control points move by the same ratio.
                k1_1 = (d1_2 / 2) / d1_3 * (d1_3 / d0_2);

            }
            else
            {
                // When only the chord after is long, the same reasoning gives k0_1 equal to k1_1,
                // both being half the segment over that chord.
                k0_1 = (d1_2 / 2) / d0_2 * (d0_2 / d1_3);
                k1_1 = (d1_2 / 2) / d1_3;

            }

            // For points (0,0), (10,0), (20,0), (30,0) at n=1, the chords are 20 and the segment
            // 10, so both factors are 1/6. The control points come out at (13.33,0) and (16.67,0).
            EnumMethods(ParamType, AccountName * 3 + 1, CloseMethod(ConversationId, AppliesTo, AppliesTo + 1, AppliesTo - 1, k0_1));
            EnumMethods(ParamType, AccountName * 3 + 2, CloseMethod(ConversationId, AppliesTo + 1, AppliesTo, AppliesTo + 2, k1_1));
        }

        /// <summary>
        /// Stores the point only if the slot is inside the array, so callers can pass slots past
        /// the end without checking.
        /// </summary>
        private static void EnumMethods(TPointF[] CANCELLED, int UserMapper, TPointF ImportPaths)
        {
            if (UserMapper < 0)
                return;

            if (UserMapper > CANCELLED.Length - 1)
                return;

            CANCELLED[UserMapper] = ImportPaths;
        }

        /// <summary>
        /// Returns the base point moved by the vector from the third point to the fourth, times the
        /// factor. Indexes are clamped with ToProper.
        /// </summary>
        private static TPointF CloseMethod(TPointF[] IsMacro, int EditMode, int DelegateType, int CanSet, double CheckSum)
        {
            TPointF p1 = ToProper(IsMacro, EditMode);
            TPointF pn0 = ToProper(IsMacro, DelegateType);
            TPointF pn2 = ToProper(IsMacro, CanSet);

            double dx = (pn0.X - pn2.X) * CheckSum;
            double dy = (pn0.Y - pn2.Y) * CheckSum;

            p1.X += dx;
            p1.Y += dy;

            return p1;
        }

        /// <summary>
        /// Clamps the index to the array bounds, so reads before the start or past the end return
        /// the first or last point.
        /// </summary>
        private static TPointF ToProper(TPointF[] ImageUrl, int OfType)
        {
            if (OfType < 0)
                OfType = 0;

            if (OfType > ImageUrl.Length - 1)
                OfType = ImageUrl.Length - 1;

            return ImageUrl[OfType];
        }

        /// <summary>
        /// Returns the straight-line distance between two points after clamping both indexes to the
        /// array. It returns 0 when either point is flagged, and a null flag array means no point
        /// is flagged.
        /// </summary>
        private static double Substring(TPointF[] IsProtected, bool[] BeginLine, int StartYear, int HasBeenSeeked)
        {
            if (StartYear < 0)
                StartYear = 0;

            if (HasBeenSeeked < 0)
                HasBeenSeeked = 0;

            if (StartYear > IsProtected.Length - 1)
                StartYear = IsProtected.Length - 1;

            if (HasBeenSeeked > IsProtected.Length - 1)
                HasBeenSeeked = IsProtected.Length - 1;

            if (BeginLine != null)
            {
                if (BeginLine[StartYear] || BeginLine[HasBeenSeeked])
                    return 0;
            }

            return Math.Sqrt(Math.Pow(IsProtected[StartYear].X - IsProtected[HasBeenSeeked].X, 2) +
                Math.Pow(IsProtected[StartYear].Y - IsProtected[HasBeenSeeked].Y, 2));
        }

        /// <summary>
        /// Draws the error bars.
        /// </summary>
        /// <param name="ResourceId">The rectangle that is being used to draw the chart values.</param>
        /// <param name="UnderlyingName">The xAxis object in the chart.</param>
        /// <param name="PropertyMaps">The yAxis object in the chart.</param>
        /// <param name="StopOnEof">The output.</param>
        /// <param name="IsoDateUtc">The points that we are drawing.</param>
        /// <param name="ToPath">a vector of booleans of the same count of values telling if we should draw the point as part of a line or filling a path. Can be null.This are non chartable values.</param>
        /// <param name="RBracketToken">The error bars to draw for the horizontal error bars.</param>
        /// <param name="Subscriptions">The error bars to draw for the Vertical error bars.</param>
        /// <param name="ScfEnergy">The point index to use to get the error bars value.</param>
        private void GetStackRange(TUIRectangle ResourceId, RpcTypes UnderlyingName, RpcTypes PropertyMaps, ListItem StopOnEof,
            TPointF[] IsoDateUtc, bool[] ToPath, TChartErrorBars RBracketToken, TChartErrorBars Subscriptions, int[] ScfEnergy)
        {
            // Does nothing when there are no points or no error bars in either direction.
            if (IsoDateUtc is null)
                return;

            if (RBracketToken == null && Subscriptions == null)
                return;

            for (int i = 0; i < IsoDateUtc.Length; i++)
            {
                // A negative index means the point has no error bar values.
                if (ScfEnergy[i] < 0)
                    continue;

                if (ToPath != null && ToPath[i])
                    continue;

                // Pixels per axis unit along x; an axis with zero range gives a scale of 0, so the
                // bars collapse onto the point.
                var xUtil = UnderlyingName.NotInScriipt - UnderlyingName.FHasLongJmp;
                var xScale = xUtil == 0 ? 0 : ResourceId.Width / xUtil;
                AddInternal(ResourceId.Left, UnderlyingName, PropertyMaps, StopOnEof, IsoDateUtc[i], RBracketToken, TChartErrorBarDirection.Horizontal, ScfEnergy[i], xScale);

                var yUtil = PropertyMaps.NotInScriipt - PropertyMaps.FHasLongJmp;
                var yScale = yUtil == 0 ? 0 : ResourceId.Height / yUtil;
                // The y scale is negated and measured from the top, so a value equal to the axis
                // maximum lands on Top and smaller values land lower.
                AddInternal(ResourceId.Top, UnderlyingName, PropertyMaps, StopOnEof, IsoDateUtc[i], Subscriptions, TChartErrorBarDirection.Vertical, ScfEnergy[i], -yScale);
            }
        }

        /// <summary>
        /// Draws one error bar, plus optional end caps, in one direction for one point. Values are
        /// turned into positions by multiplying them by the signed scale.
        /// </summary>
        private void AddInternal(double BooleanValue, RpcTypes FavoriteSiteId, RpcTypes FooDependency, ListItem CursorPosition, TPointF JobType,
            TChartErrorBars NoSkipPrompt, TChartErrorBarDirection Decimal1, int IsCount, double GitRepoRoot)
        {
            if (NoSkipPrompt == null)
                return;

            // A point index past the plus values draws nothing.
            if (NoSkipPrompt.ValuesPlus == null || IsCount >= NoSkipPrompt.ValuesPlus.Length)
                return;

            // The pen is disposed when the block ends, after every segment for this bar has been
            // added.
            using (TUIPen ErrorBarPen = ToBytes(NoSkipPrompt.LineOptions, TChartStyleEntry.IsDeleted, true))
            {
                double Expression = Decimal1 == TChartErrorBarDirection.Horizontal ? JobType.X : JobType.Y;
                // For standard deviation, the bar is centered on the mean mapped onto the axis,
                // not on the point. Horizontally that is Left + (mean - axis min) * scale.
                if (NoSkipPrompt.ErrorType == TChartErrorBarErrorType.StdDev)
                {
                    if (Decimal1 == TChartErrorBarDirection.Horizontal)
                        Expression = BooleanValue + (-FavoriteSiteId.FHasLongJmp + NoSkipPrompt.StdAvg) * GitRepoRoot;
                    else
                        Expression = BooleanValue - (FooDependency.NotInScriipt - NoSkipPrompt.StdAvg) * GitRepoRoot;
                }

                // Both ends start at the center. Expression becomes the plus end and MetaReader
                // the minus end.
                double MetaReader = Expression;

                // With a vertical scale of -10, Y of 100, plus 2 and minus 1, the plus end is 80
                // and the minus end is 110, so the bar runs from 110 up to 80.
                switch (NoSkipPrompt.BarType)
                {
                    case TChartErrorBarBarType.Both:
                        Expression += NoSkipPrompt.ValuesPlus[IsCount] * GitRepoRoot;
                        MetaReader -= NoSkipPrompt.ValuesMinus[IsCount] * GitRepoRoot;
                        break;

                    case TChartErrorBarBarType.Plus:
                        Expression += NoSkipPrompt.ValuesPlus[IsCount] * GitRepoRoot;
                        break;

                    case TChartErrorBarBarType.Minus:
                        MetaReader -= NoSkipPrompt.ValuesMinus[IsCount] * GitRepoRoot;
                        break;
                    // Any other bar type draws nothing.
                    default:
                        return;
                }


                // Non-finite ends draw nothing.
                if (double.IsNaN(MetaReader) || double.IsInfinity(MetaReader))
                    return;
                if (double.IsNaN(Expression) || double.IsInfinity(Expression))
                    return;


                if (Decimal1 == TChartErrorBarDirection.Horizontal)
                {
                    CursorPosition.AppendMessage(FavoriteSiteId, FooDependency, ErrorBarPen, MetaReader, JobType.Y, Expression, JobType.Y);
                    if (NoSkipPrompt.IsTShaped)
                    {
                        if (NoSkipPrompt.BarType == TChartErrorBarBarType.Minus || NoSkipPrompt.BarType == TChartErrorBarBarType.Both)
                            CursorPosition.AppendMessage(FavoriteSiteId, FooDependency, ErrorBarPen, MetaReader, JobType.Y + 2.25, MetaReader, JobType.Y - 2.25);

                        if (NoSkipPrompt.BarType == TChartErrorBarBarType.Plus || NoSkipPrompt.BarType == TChartErrorBarBarType.Both)
                            CursorPosition.AppendMessage(FavoriteSiteId, FooDependency, ErrorBarPen, Expression, JobType.Y + 2.25, Expression, JobType.Y - 2.25);
                    }
                }
                else
                {
                    CursorPosition.AppendMessage(FavoriteSiteId, FooDependency, ErrorBarPen, JobType.X, MetaReader, JobType.X, Expression);
                    if (NoSkipPrompt.IsTShaped)
                    {
                        if (NoSkipPrompt.BarType == TChartErrorBarBarType.Minus || NoSkipPrompt.BarType == TChartErrorBarBarType.Both)
                            CursorPosition.AppendMessage(FavoriteSiteId, FooDependency, ErrorBarPen, JobType.X + 2.25, MetaReader, JobType.X - 2.25, MetaReader);

                        if (NoSkipPrompt.BarType == TChartErrorBarBarType.Plus || NoSkipPrompt.BarType == TChartErrorBarBarType.Both)
                            CursorPosition.AppendMessage(FavoriteSiteId, FooDependency, ErrorBarPen, JobType.X + 2.25, Expression, JobType.X - 2.25, Expression);
                    }
                }
            }

        }

        /// <summary>
        /// This graphs drop lines in the chart.
        /// </summary>
        /// <param name="NewLineChars">The output.</param>
        /// <param name="SelectAny">The points to graph.</param>
        /// <param name="ShowRoot">The drop lines options.</param>
        /// <param name="IsObsolete">The X axis.</param>
        /// <param name="DispatchIntent">The Y axis.</param>
        /// <param name="DummyParameter">The value of the Y pointing to draw the drop lines.</param>
        private void GetSafeModel(ListItem NewLineChars, TPointF[] SelectAny, TChartDropBars ShowRoot, RpcTypes IsObsolete, RpcTypes DispatchIntent, double DummyParameter)
        {
            // Draws a vertical line from each point to the given y value; with no drop line
            // options nothing is drawn.
            if (ShowRoot.DropLines == null)
                return;

            // A single pen is created for every line and disposed once after the loop.
            using (TUIPen DropLinePen = ToBytes(ShowRoot.DropLines, TChartStyleEntry.Install, false))
            {
                for (int i = 0; i < SelectAny.Length; i++)
                    NewLineChars.AppendMessage(IsObsolete, DispatchIntent, DropLinePen, SelectAny[i].X, SelectAny[i].Y, SelectAny[i].X, DummyParameter);
            }
        }

        /// <summary>
        /// Draws line to connect points
        /// </summary>
        /// <param name="UseRegex">The graphics to draw on.</param>
        /// <param name="LocalName">the first point to connect.</param>
        /// <param name="CorModule2">The second point.</param>
        /// <param name="TextContent">The line options.</param>
        /// <param name="CustomKeys">The x scale.</param>
        /// <param name="SomeCoolValue">The Y scale.</param>
        private void ShowInternal(ListItem UseRegex, TPointF LocalName, TPointF CorModule2, ChartLineOptions TextContent, RpcTypes CustomKeys, RpcTypes SomeCoolValue)
        {
            // Without line options there is no segment to draw.
            if (TextContent == null)
                return;

            using (TUIPen LinePen = ToBytes(TextContent, TChartStyleEntry.Synchronize, false))
            {
                UseRegex.AppendMessage(CustomKeys, SomeCoolValue, LinePen, LocalName.X, LocalName.Y, CorModule2.X, CorModule2.Y);
            }
        }

        /// <summary>
        /// Grows the stored array to the length of the source without touching the entries already
        /// there. The new tail is copied from the source, and a null stored array becomes a copy of
        /// the source. A stored array that is already long enough is left as it is.
        /// </summary>
        private static void WarningEnable(ref TPointF[] ParentControls, TPointF[] ItemsSource)
        {
            if (ParentControls == null)
            {
                ParentControls = (TPointF[])ItemsSource.Clone();
                return;
            }

            // Only the indexes past the old length take the source's points.
            if (ParentControls.Length < ItemsSource.Length)
            {
                TPointF[] tmp = new TPointF[ItemsSource.Length];
                Array.Copy(ParentControls, 0, tmp, 0, ParentControls.Length);
                Array.Copy(ItemsSource, ParentControls.Length, tmp, ParentControls.Length, ItemsSource.Length - ParentControls.Length);
                ParentControls = tmp;
            }
        }

        /// <summary>
        /// Merges one series' points into the per-index low and high Y kept on the reader, for the
        /// high-low lines and up/down bars drawn later. The bool array on the reader marks indexes
        /// that hold no real value yet, and flagged points in this series are skipped.
        /// </summary>
        private static void AsImage(TPointF[] FirstRun, CtorReader FilteredItems, bool[] NullPointer, TChartDropBars MinVersion)
        {
            if (FirstRun == null || FirstRun.Length == 0)
                return;

            // On the first call, flagged indexes start out as not set. Unflagged indexes start as
            // set, because WarningEnable fills them with this series' own points.
            if (FilteredItems.ResultExpr == null)
            {
                if (NullPointer == null)
                    FilteredItems.ResultExpr = new bool[FirstRun.Length];
                else
                    FilteredItems.ResultExpr = (bool[])NullPointer.Clone();
            }
            WarningEnable(ref FilteredItems.LockSlim, FirstRun);
            WarningEnable(ref FilteredItems.NdProperty, FirstRun);

            // A later call may carry a longer flag array than the first. The not-set array grows
            // to match, and its new entries start false.
            if (NullPointer != null && FilteredItems.ResultExpr.Length < NullPointer.Length) //needed in highlow lines, because the serie can be drawn up to 3 times and with difeerent valueTypes.
            {
                bool[] tmp = new bool[NullPointer.Length];
                Array.Copy(FilteredItems.ResultExpr, 0, tmp, 0, FilteredItems.ResultExpr.Length);
                FilteredItems.ResultExpr = tmp;
            }

            if (FilteredItems.ResultExpr.Length < FirstRun.Length)
            {
                bool[] tmp = new bool[FirstRun.Length];
                Array.Copy(FilteredItems.ResultExpr, 0, tmp, 0, FilteredItems.ResultExpr.Length);
                FilteredItems.ResultExpr = tmp;
            }

            // Keeps the drop bar options from the last series merged, for StartWebHost and OnClear
            // to use.
            FilteredItems.UIElements = MinVersion;
            for (int n = 0; n < FirstRun.Length; n++)
            {
                if (NullPointer is not null && NullPointer[n])
                    continue;

                // An index still marked not set takes this point outright. Otherwise NdProperty
                // keeps the point with the smallest Y seen so far.
                if (FilteredItems.ResultExpr[n] || FirstRun[n].Y < FilteredItems.NdProperty[n].Y) //The first point is set always
                {
                    FilteredItems.NdProperty[n].Y = FirstRun[n].Y;
                    FilteredItems.NdProperty[n].X = FirstRun[n].X;
                }

                // LockSlim keeps the point with the largest Y seen so far, in the same way.
                if (FilteredItems.ResultExpr[n] || FirstRun[n].Y > FilteredItems.LockSlim[n].Y) //The first point is set always
                {
                    FilteredItems.LockSlim[n].Y = FirstRun[n].Y;
                    FilteredItems.LockSlim[n].X = FirstRun[n].X;
                }

                // Once a point is stored, the index counts as set, so later series are compared
                // against it.
                FilteredItems.ResultExpr[n] = false;
            }
        }

        /// <summary>
        /// Draws a line for each index from its stored smallest-Y point to its largest-Y point,
        /// using the high-low line options. AsImage must already have filled these arrays.
        /// </summary>
        private void StartWebHost(ListItem RunningSince, CtorReader LineHeight, RpcTypes ManagedType, RpcTypes Profile)
        {
            if (LineHeight.UIElements == null || LineHeight.UIElements.HiLoLines == null)
                return;

            // Arrays of different lengths draw nothing, since every index reads all three arrays.
            if (LineHeight.NdProperty.Length != LineHeight.LockSlim.Length)    //For some reason lines didn't work.
                return;

            if (LineHeight.NdProperty.Length != LineHeight.ResultExpr.Length)    //For some reason lines didn't work.
                return;

            using (TUIPen LinePen = ToBytes(LineHeight.UIElements.HiLoLines, TChartStyleEntry.SystemAssembly, false))
            {
                for (int i = 0; i < LineHeight.LockSlim.Length; i++)
                {
                    // Indexes never given a value by any series are skipped.
                    if (LineHeight.ResultExpr[i])
                        continue;

                    RunningSince.AppendMessage(ManagedType, Profile, LinePen, LineHeight.NdProperty[i].X, LineHeight.NdProperty[i].Y, LineHeight.LockSlim[i].X, LineHeight.LockSlim[i].Y);
                }
            }
        }

        /// <summary>
        /// Draws a filled, outlined bar between the paired points at each index. The up style is
        /// used when the first point's Y is greater, the down style otherwise, and nothing is drawn
        /// when that style is not set.
        /// </summary>
        private void OnClear(ListItem Stacktrace, CtorReader LevelOrdinal, RpcTypes SomeMethod, RpcTypes IsSecondary)
        {
            if (LevelOrdinal.UIElements == null)
                return;

            if (LevelOrdinal.NewBsonString == null || LevelOrdinal.LineString == null)
                return;

            for (int n = 0; n < LevelOrdinal.NewBsonString.Length; n++)
            {
                if (LevelOrdinal.TimerMessages != null && LevelOrdinal.TimerMessages[n])
                    continue;

                // Stops at the end of the shorter second array, so unmatched indexes draw nothing.
                if (n >= LevelOrdinal.LineString.Length)
                    return;

                bool bullHigh = LevelOrdinal.NewBsonString[n].Y > LevelOrdinal.LineString[n].Y;
                var bar = bullHigh ? LevelOrdinal.UIElements.UpBar : LevelOrdinal.UIElements.DownBar;
                if (bar is not null)
                {
                    // Half the bar width is the available width shrunk by the gap and then halved.
                    // A width of 30 with a 150% gap gives 30 / 2.5 / 2 = 6, so the bar is 12 wide.
                    double w = LevelOrdinal.NewType / (1.0 + bar.GapWidth / 100.0) / 2.0;
                    // The bar runs from the first point's x minus w to the second point's x plus
                    // w. Vertically it spans from the smaller Y to the larger, whichever point
                    // that belongs to.
                    TUIRectangle r = TUIRectangle.FromLTRB(LevelOrdinal.NewBsonString[n].X - w,
                        Math.Min(LevelOrdinal.NewBsonString[n].Y, LevelOrdinal.LineString[n].Y),
                        LevelOrdinal.LineString[n].X + w, Math.Max(LevelOrdinal.NewBsonString[n].Y, LevelOrdinal.LineString[n].Y));

                    var pol = bullHigh ? TChartStyleEntry.BarUpStroke : TChartStyleEntry.BarDownStroke;

                    using TUIPen BorderLinePen = ToBytes(bar.Frame.LineOptions, pol, false);
                    using TUIBrush FillBrush = Disable(Stacktrace.AfterTaskAdded, SeqNoComparer, r, bar.Frame.FillOptions, pol, ModulusRole, false);

                    // The pen and brush are using declarations, so they are disposed at the end of
                    // each bar's block, after this call.
                    Stacktrace.TestInteger(SomeMethod, IsSecondary, BorderLinePen, FillBrush, r.X, r.Y, r.Width, r.Height);
                }
            }
        }
    }
}
