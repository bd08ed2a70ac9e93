/*
 * Draws pie charts and places their data labels. DumpObject sums the series values, fits the pie
 * into the plot rectangle and walks the slices in order. Each slice gets an angular share of the
 * total, a pen, a brush and, when labels exist, a positioned label. TypeChar, CheckFloat and
 * MapVirtualKey turn a center, radius and angle into a label point and alignment values.
 */
namespace FlexCel.Render
{
    internal partial class SpecialPath : Immortal
    {
        /// <summary>
        /// Finds the point at distance IsExpired times TheProperties from (SecureTcpPort, MINUTE)
        /// along angle EqualsKeyword in radians, then picks alignments from that angle. Near the
        /// horizontal axis, where the sine is below sin 45°, the horizontal alignment follows the
        /// sign of the cosine. Elsewhere it is Diamond, and CurrentResult slides from 0 to 1 as the
        /// cosine goes from +0.707 to -0.707. The vertical choice works the same way on the other
        /// axis. At 0 radians the result is Diamond, CurrentResult 0, Modules and ColorOutHigh 0.5.
        /// </summary>
        private static void TypeChar(double SecureTcpPort, double MINUTE, double IsExpired, double EqualsKeyword, out FlexCel.Core.TUIRectangle FirstItem, out LeafOct IsDateTime, out BaseDomain Pencil, out double CurrentResult, out double ColorOutHigh)
        {
            CurrentResult = 0;
            ColorOutHigh = 0;

            double LabelRatio = IsExpired * TheProperties;

            double SinA = System.Math.Sin(EqualsKeyword);
            double CosA = System.Math.Cos(EqualsKeyword);

            // About 0.7071. In the diagonal sectors the cosine or sine stays within ±QPI8, so (1 -
            // c/QPI8)/2 lands in 0..1.
            double QPI8 = System.Math.Sin(System.Math.PI / 4);

            FirstItem = new FlexCel.Core.TUIRectangle(SecureTcpPort + LabelRatio * CosA, MINUTE + LabelRatio * SinA, 0, 0);

            if (System.Math.Abs(SinA) < QPI8)
            {
                if (CosA > 0)
                {
                    IsDateTime = LeafOct.Diamond;
                }
                else
                {
                    IsDateTime = LeafOct.Version1MD5;
                }
            }
            else
            {
                IsDateTime = LeafOct.Diamond;
                CurrentResult = (1 - CosA / QPI8) / 2;
            }

            if (System.Math.Abs(CosA) < QPI8)
            {
                if (SinA > 0)
                {
                    Pencil = BaseDomain.Modules;
                    return;
                }
                else
                {
                    Pencil = BaseDomain.AssemblyFlags;
                    return;
                }
            }
            else
            {
                Pencil = BaseDomain.Modules;
                ColorOutHigh = (1 - SinA / QPI8) / 2;
            }
        }

        private static readonly double Field1 = 0.0005;

        private static void CheckFloat(OrderTotal IsWildcard, double BindableWidth, double ChangeSets, double LabeledLatLngs, double IdHack, double LoginRequired)
        {
            // Places a label on the circle midway between radii LabeledLatLngs and IdHack at angle
            // LoginRequired; radii 40 and 60 put it 50 from the center.
            double Radius = (IdHack + LabeledLatLngs) / 2;
            IsWildcard.HourOfDay = new FlushTimeMeter(new FlexCel.Core.TUIRectangle(BindableWidth + Radius * System.Math.Cos(LoginRequired), ChangeSets + Radius * System.Math.Sin(LoginRequired), 0, 0));
            IsWildcard.InternalField = LeafOct.InvalidMd5;
            IsWildcard.OuterTryCount = BaseDomain.MathContextVar;
        }

        private static void MapVirtualKey(OrderTotal EncodedName, double IgnoredIfNull, double PendingRequest, double RouteLength, double ColumnTemplate)
        {
            // Labels go at four fifths of the radius, so a radius of 100 gives 80.
            double LabelRadius = RouteLength*4/5;
            EncodedName.HourOfDay = new FlushTimeMeter(new FlexCel.Core.TUIRectangle(IgnoredIfNull + LabelRadius * System.Math.Cos(ColumnTemplate), PendingRequest + LabelRadius * System.Math.Sin(ColumnTemplate), 0, 0));
            EncodedName.InternalField = LeafOct.InvalidMd5;
            EncodedName.OuterTryCount = BaseDomain.MathContextVar;
        }

        private void DumpObject(FlexCel.Core.ChartSeries OutlineWidth, FlexCel.Core.ExcelChart SetType, WarningRegions Bodytype, FlexCel.Core.TUIRectangle AddMethod, FlexCel.Core.TPieChartOptions Parents, double TypeParsers, double IterationCount, bool ModulePath, SassServices LoginLabel)
        {
            // Nothing is drawn without a series or values.
            if (OutlineWidth == null || OutlineWidth.DataValues == null || OutlineWidth.DataValues.Length == 0) return;

            double TotalSum = 0;
            for (int i = 0; i < OutlineWidth.DataValues.Length; i++)
            {
                double Field1Val = Prepare(OutlineWidth, i);

                TotalSum += Field1Val;
            }

            // With a zero total each slice's share would divide by zero, so nothing is drawn.
            if (TotalSum == 0) return;

            // FirstSliceAngle is in degrees; subtracting 90 and converting to radians turns 0 into
            // -π/2.
            double StartAngle = (Parents.FirstSliceAngle - 90) * System.Math.PI / 180;

            double CentralX = AddMethod.Left + AddMethod.Width / 2;
            double CentralY = AddMethod.Top + AddMethod.Height / 2;

            // The pie fits half the smaller side, so a 200 by 100 rectangle gives a radius of 50.
            double ObjectRadio = System.Math.Min(AddMethod.Width / 2, AddMethod.Height / 2);

            double SliceDistance = 0;
            if (Parents.SeriesOptions != null && Parents.SeriesOptions.PieOptions != null) SliceDistance = Parents.SeriesOptions.PieOptions.SliceDistance;
            // The series default options at index -1 replace the chart-level slice distance for
            // xlsx charts or for pies that are not doughnuts.
            if (OutlineWidth.Options != null)
            {
                if (SetType.IsXlsxChart || !Parents.IsDoughnut)
                {
                    FlexCel.Core.ChartSeriesOptions PieSeriesOptions = OutlineWidth.Options[-1];
                    if (PieSeriesOptions != null && PieSeriesOptions.PieOptions != null) SliceDistance = PieSeriesOptions.PieOptions.SliceDistance;
                }
            }

            // Shrinks the radius so slices pushed out by SliceDistance percent still fit: a radius
            // of 100 with a distance of 25 gives 80.
            double HorzRadio = ObjectRadio / (1 + SliceDistance / 100);

            double VertRadio = HorzRadio;

            // TypeParsers here, and IterationCount below, are percentages of HorzRadio.
            double LabelDistance = TypeParsers * HorzRadio / 100;

            for (int i = 0; i < OutlineWidth.DataValues.Length; i++)
            {
                // The pen, and the brush below, are disposed after each slice.
                using (FlexCel.Core.TUIPen BlackPen = GetOccurrences(Parents, Parents.SeriesOptions, OutlineWidth.Options[-1], OutlineWidth.Options[i], i, true, OutlineWidth.DataValues.Length))
                {
                    double Field1Val = Prepare(OutlineWidth, i);

                    // Each slice spans its share of 2π, so values 1 and 3 give a quarter turn and
                    // then three quarters.
                    double EndAngle = StartAngle + Field1Val / TotalSum * 2 * System.Math.PI;

                    FlexCel.Core.ChartSeriesOptions PieOptions = ModulePath ? SelectNumJobs(Parents.SeriesOptions, OutlineWidth.Options, i) : null;

                    double CenterX;
                    double CenterY;
                    // RemoveItemAt takes the shared center, the slice options and the mid angle
                    // and yields this slice's own center.
                    RemoveItemAt(CentralX, CentralY, PieOptions, (StartAngle + EndAngle) / 2, HorzRadio * IterationCount / 100, out CenterX, out CenterY);

                    if (LoginLabel != null)
                    {
                        OrderTotal Label = LoginLabel[i];
                        bool Pos1 = Label != null;
                        // This index has no label, so the series default at -1 serves as a
                        // template.
                        if (!Pos1)
                        {
                            Label = LoginLabel[-1];
                        }

                        if (Label != null && !Label.LastRead.LabelOptions.Deleted)
                        {
                            bool RenderDataLabel;
                            FlexCel.Core.ChartLineOptions FallbackLineOptions;
                            HandleGrouping(LoginLabel, Label, out RenderDataLabel, out FallbackLineOptions);

                            if (Pos1)
                            {
                                TestParseDates(Label,
                                    CenterX, CenterY, HorzRadio * IterationCount / 100, LabelDistance,
                                    StartAngle, EndAngle,
                                    Bodytype.Plugins, Bodytype.AssemblyNames, FileBasename, AddMethod);

                                // StreamRevision holds the slice's fraction of the total, for
                                // example 0.25 for a value of 1 out of 4.
                                Label.StreamRevision = Field1Val / TotalSum;
                                Label.Ptrmode = RenderDataLabel;
                                Label.OrElse = FallbackLineOptions;
                            }
                            else
                            {
                                // The template is not repositioned; instead a fresh label built
                                // from it is placed and stored at index i.
                                OrderTotal NewLabel = new OrderTotal(FlexCel.Core.TUIRectangle.Empty, Label.LastRead, 0, RenderDataLabel, FallbackLineOptions);
                                TestParseDates(NewLabel,
                                    CenterX, CenterY, HorzRadio * IterationCount / 100, LabelDistance,
                                    StartAngle, EndAngle,
                                    Bodytype.Plugins, Bodytype.AssemblyNames, FileBasename, AddMethod);

                                LoginLabel.Logical4(i, NewLabel);
                                NewLabel.StreamRevision = Field1Val / TotalSum;
                            }
                        }
                    }

                    using (FlexCel.Core.TUIBrush PieBrush = EventPublished(Bodytype.CbSyms, Calltype, AddMethod, Parents, Parents.SeriesOptions, OutlineWidth.Options[-1], OutlineWidth.Options[i], i, ExplicitLayout, OutlineWidth.DataValues.Length))
                    {
                        Bodytype.SetHotkey(null, null, BlackPen, PieBrush, SaveToFile(CenterX, CenterY, HorzRadio * IterationCount / 100, VertRadio * IterationCount / 100, LabelDistance, LabelDistance, StartAngle, EndAngle), true);
                    }
                    // The next slice starts where this one ended, so the slices stay contiguous
                    // and together cover the full circle.
                    StartAngle = EndAngle;
                }
            }
        }

        private static bool InflateTypes(FlexCel.Core.TDataLabelPosition ScfEnergy)
        {
            // True only for the Any, AutoPie and Automatic label positions.
            return ScfEnergy == FlexCel.Core.TDataLabelPosition.Any || ScfEnergy == FlexCel.Core.TDataLabelPosition.AutoPie || ScfEnergy == FlexCel.Core.TDataLabelPosition.Automatic;
        }
    }
}
