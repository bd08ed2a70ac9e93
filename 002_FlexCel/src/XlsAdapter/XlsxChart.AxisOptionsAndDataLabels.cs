/*
 * Converts the chart's parsed xlsx axis and data label objects into FlexCel's common chart option
 * types. Axis helpers build the flag sets, ranges, line styles, tick settings, fonts and
 * rotations. GetDataLabels walks every chart group, and for each series with data labels it emits
 * one series-wide label followed by one label per listed point. Several helpers resolve the
 * current sheet through Workbook.GetSheetIndexFromID(CurrentSheet) and stop early when that index
 * is below 1.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#region Class TXlsxChart

    /// <summary>
    /// A Chart object.
    /// </summary>
    public partial class XlsxChart: XlsBaseChart
    {
        /// <summary>
        /// Returns the options for a date category axis.
        /// </summary>
        private TCategoryAxisOptions RaiseError(TXlsxDateAxis cat)
        {
            // Starts from the flags FromNewFormat gives and adds automatic flags for each setting
            // the axis leaves at its default. DateAxis is added in every case, so the result
            // always marks a date axis.
            TCategoryAxisOptions ret = FromNewFormat(cat);

            // A zero in this field means no explicit unit was set, so the major unit counts as
            // automatic; the minor unit below follows the same rule.
            if (cat.v04422ceca7224341bba7b7ee5cac567a == 0) 
            {
                ret |= TCategoryAxisOptions.AutoMajor;
            }
            if (cat.we626b3fd9e2e440aa1b521e5b1dedc51 == 0) 
            {
                ret |= TCategoryAxisOptions.AutoMinor;
            }

            ret |= TCategoryAxisOptions.DateAxis;
            // AutoBase is set only when the nullable field has no value; any stored value, zero
            // included, keeps it off.
            if (!cat.f3aa2b10c77304f348d7fbe4ddabd2b81.HasValue) 
            {
                ret |= TCategoryAxisOptions.AutoBase;
            }
            if (cat.Crosses == TXlsxAxisCrosses.n9a42f8eed2704714b20440f46cc44ff5) 
            {
                ret |= TCategoryAxisOptions.AutoCrossDate;
            }
            if (cat.b4fd4c7c46d9c4c829a853642ea364da4) 
            {
                ret |= TCategoryAxisOptions.AutoDate;
            }
            
            return ret;
        }



        /// <summary>
        /// Returns null when the axis has no title. The label's text options depend on whether
        /// AxisPosition is one of the two listed positions, which is passed to GetKeyNames as the
        /// horizontal flag.
        /// </summary>
        private TDataLabel GetChars(TXlsxChartAxis axis, FlexCel.Core.TLinkOption linkedTo)
        {
            if (axis.Title == null) return null;

            TDataLabel c = new TDataLabel();
            c.TextOptions = GetKeyNames(axis.Title, axis.AxisPosition == TXlsxAxisPos.l0fe1d08333674f3690c9bd761c6e238f || axis.AxisPosition == TXlsxAxisPos.if4565d9511f74fdaad36154fa4b96cd2);
            if (axis.Title.ocab6b4a91b5b4916814c60df3e9a3193 != null) c.Frame = new TChartFrameOptions(new ChartLineOptions(axis.Title.ocab6b4a91b5b4916814c60df3e9a3193.ShapeBorder), new ChartFillOptions(axis.Title.ocab6b4a91b5b4916814c60df3e9a3193.ShapeFill), false);
            c.LinkedTo = linkedTo;

            c.LabelOptions = new TDataLabelOptions();
            bool valuesAreFormulas = false;
            string[] stringValues;
            int sheetIndex = Workbook.GetSheetIndexFromID(CurrentSheet);
            // An unresolved sheet returns the label with text, frame and link already set, but
            // with no LabelValues and without IsLabel being applied.
            if (sheetIndex < 1) 
            {
                return c;
            }
            // The "#######" argument is passed as given; data label points in CloseMethod pass an
            // empty string in that position instead.
            c.LabelValues = Replace7(axis.Title.a72c736e7a3d349ffabcf4ea78ecf73f0, sheetIndex, false, out stringValues, ref valuesAreFormulas, false, "#######");

            IsLabel(axis.Title.s16ee1558521d4d009dee4328f12d89ac, c);
            return c;
        }
    
        /// <summary>
        /// Rotation is resolved in three steps, and later steps win. First it comes from the
        /// title's own text body. It is then replaced by the body properties of the rich text, when
        /// those exist. Finally it is forced to 90 on a non-horizontal axis when neither body
        /// carries an explicit rotation.
        /// </summary>
        private TChartTextOptions GetKeyNames(TXlsxChartTitle title, bool horizontal)
        {
            TChartTextOptions cto = new TChartTextOptions();

            cto.Font = SetClusterDns(title.x61ed9287f33c490bbdf913922fc0dbce, DefaultAxisTitleFont);
            // The text colour is a solid fill built from the resolved font's colour. It stays
            // unset when no font was found, which happens only when the default axis title font is
            // null.
            if (cto.Font != null) cto.TextColor = new ChartFillOptions(new TShapeFill((TFillStyle)(new TSolidFill(TDrawingColor.FromColor(cto.Font.Font.Color, Workbook))), true, TFormattingType.Subtle, TDrawingColor.Transparent, false));

            cto.BackgroundMode = CurrentSearch1(title.ocab6b4a91b5b4916814c60df3e9a3193);

            cto.HAlign = FlexCel.Core.THFlxAlignment.center;
            if (title.x61ed9287f33c490bbdf913922fc0dbce.BodyProperties != null) cto.VAlign = title.x61ed9287f33c490bbdf913922fc0dbce.BodyProperties.Health;
            
            cto.Rotation = UnscaleSize(title.x61ed9287f33c490bbdf913922fc0dbce);
            if (title.a72c736e7a3d349ffabcf4ea78ecf73f0 != null &&
                title.a72c736e7a3d349ffabcf4ea78ecf73f0.p97d84720a3104c498f80dac85f84fab7.BodyProperties != null) cto.Rotation = PrepareJsonp(title.a72c736e7a3d349ffabcf4ea78ecf73f0.p97d84720a3104c498f80dac85f84fab7.BodyProperties);
            if (!TestMoveRight(title.x61ed9287f33c490bbdf913922fc0dbce.BodyProperties) && (title.a72c736e7a3d349ffabcf4ea78ecf73f0 == null || !TestMoveRight(title.a72c736e7a3d349ffabcf4ea78ecf73f0.p97d84720a3104c498f80dac85f84fab7.BodyProperties))) if (!horizontal) cto.Rotation = 90;
            GetColor(title.a72c736e7a3d349ffabcf4ea78ecf73f0, cto);

            return cto;
        }

        /// <summary>
        /// Reports whether a body explicitly stores a rotation value; a missing body counts as no
        /// rotation.
        /// </summary>
        private bool TestMoveRight(SeatAssignment bodyProps)
        {
            if (bodyProps == null) return false;
            return bodyProps.BrokenBrowsers != null;
        }

        private TAxisRangeOptions ClearTypeMap(SystemRoles serAxis, TXlsxChartAxis axis)
        {
            // The checked casts throw OverflowException when a stored bound does not fit in an
            // int, rather than wrapping silently.
            int minimum = serAxis.vf61d9582f3bc4607bf55ba7e2ff9e44f != null ? checked((int)serAxis.vf61d9582f3bc4607bf55ba7e2ff9e44f) : 0;
            int maximum = serAxis.h271a4bd45b34419daba0431b4f1a6325 != null ? checked((int)serAxis.h271a4bd45b34419daba0431b4f1a6325) : 0;
        
            // Both bounds are forced to at least 1, so a missing value or 0 becomes 1.
            return new TAxisRangeOptions(Math.Max(1, minimum), Math.Max(1, maximum), GetLoginUrl(axis), axis.Crosses == TXlsxAxisCrosses.m490c399fe395429cbd95fa5075f082d0, serAxis.Scaling.Orientation == TXlsxAxisOrientation.j40a0190d4b3942c288d2e928102433c4, !serAxis.w881d9a509e9344a29f77492b6c3fcb29); 
        }

        private TAxisRangeOptions Grouping2(TXlsxDateAxis dateAxis, TXlsxChartAxis axis)
        {
            //xlsx files do not have minimum and maximum for category axis, so they will be always 1,1.
            return new TAxisRangeOptions(1, 1, GetLoginUrl(axis), axis.Crosses == TXlsxAxisCrosses.m490c399fe395429cbd95fa5075f082d0, dateAxis.Scaling.Orientation == TXlsxAxisOrientation.j40a0190d4b3942c288d2e928102433c4, true);  
        }

        /// <summary>
        /// Builds ranges the same way as ClearTypeMap, but always passes true as the final
        /// argument, where ClearTypeMap negates a field of the series axis.
        /// </summary>
        private TAxisRangeOptions GetMatches(LeafVFuncOff catAxis, TXlsxChartAxis axis)
        {
            int minimum = catAxis.xfec14d7264d84469a584b4303495dbfe != null ? checked((int)catAxis.xfec14d7264d84469a584b4303495dbfe) : 0;
            int maximum = catAxis.n28327e689b8c44f19b898e65491a4a3e != null ? checked((int)catAxis.n28327e689b8c44f19b898e65491a4a3e) : 0;
        
            return new TAxisRangeOptions(Math.Max(1, minimum), Math.Max(1, maximum), GetLoginUrl(axis), axis.Crosses == TXlsxAxisCrosses.m490c399fe395429cbd95fa5075f082d0, catAxis.Scaling.Orientation == TXlsxAxisOrientation.j40a0190d4b3942c288d2e928102433c4, true);  
        }

        private bool GetLoginUrl(TXlsxChartAxis axis)
        {
            var result = (axis as TXlsxValueAxis);
            // Any axis that is not a TXlsxValueAxis counts as true; only a TXlsxValueAxis is tested
            // against the field.
            return result == null || result.a19265a911fa2478b9abe944573ec6a22 == TXlsxCrossBetween.k593d4624ddaf40938719d8d35056c61a;
        }

        /// <summary>
        /// Falls back to a copy of the default font when there is no text, or when the first run
        /// has no font index (a negative value). Otherwise it wraps the workbook font at that
        /// index.
        /// </summary>
        private TFlxChartFont SetClusterDns(TShapeTextBody textProps, TFlxChartFont defaultFont)
        {
            if (textProps.Text == null) return BuildResultEx(defaultFont);
            
            int ixFnt = textProps.Text.FirstRun(Workbook, null, defaultFont).FontIndex;
            if (ixFnt < 0) return BuildResultEx(defaultFont);

            return new TFlxChartFont(Workbook.GetFont(ixFnt));
        }

        /// <summary>
        /// IsCalculated is set on the clone rather than on the font passed in, so the default font
        /// object handed in is not flagged. A null default returns null.
        /// </summary>
        private static TFlxChartFont BuildResultEx(TFlxChartFont font)
        {
            if (font == null) return null;

            TFlxChartFont result = (TFlxChartFont)font.Clone();
            result.IsCalculated = true;
            return result;
        }

        private TAxisLineOptions AtomDollar2(TXlsxChartAxis axis)
        {
            TAxisLineOptions result = new TAxisLineOptions();
            if (axis.ShapeProperties != null) result.MainAxis = new ChartLineOptions(axis.ShapeProperties.ShapeBorder);
            if (axis.MinorGridlines != null) result.MinorGridLines = new ChartLineOptions(axis.MinorGridlines.ShapeBorder);
            if (axis.MajorGridlines != null) result.MajorGridLines = new ChartLineOptions(axis.MajorGridlines.ShapeBorder);
            // When the axis is marked deleted, labels are also suppressed wherever the axis line
            // is not drawn.
            result.DoNotDrawLabelsIfNotDrawingAxis = axis.Deleted;
            return result;
        }

        private TAxisTickOptions GetClrType(TXlsxChartAxis axis)
        {
            TShapeFill fill = axis.ShapeProperties == null ? null : axis.ShapeProperties.ShapeFill;
            return new TAxisTickOptions(axis.MajorTickMark, axis.MinorTickMark, axis.TickLabelPosition, CurrentSearch1(axis.ShapeProperties), fill, WithVariables(axis.TextProperties), UnscaleSize(axis.TextProperties)); 
        }

        private int? UnscaleSize(TShapeTextBody textProps)
        {
            return PrepareJsonp(textProps.BodyProperties);
        }

        /// <summary>
        /// Returns 255 for stacked text, a converted angle when a rotation is stored, and null
        /// otherwise. The stacked check comes first, so it wins even when an angle is also present.
        /// </summary>
        private int? PrepareJsonp(SeatAssignment bodyProps)
        {
            if (bodyProps == null) return null;

            if (bodyProps.WordStart != 0) return 255; //Stacked
            if (bodyProps.BrokenBrowsers != null)
            {
                return PointCount(bodyProps.BrokenBrowsers.Value);
            }
            return null;
        }

        /// <summary>
        /// Maps an angle to the byte-style rotation. Angles from -90 to 0 become 0..90, for example
        /// -30 gives 30. Angles from 0 to 90 become 90 plus the angle, for example 45 gives 135.
        /// The loops shift the input by whole turns: 300 becomes -60, which gives 60.
        /// </summary>
        private int? PointCount(double rotation)
        {
            double angle = rotation;
            if (angle == -1000) return null; //Vertical

            while (angle < -90) angle += 360;
            while (angle > 90) angle -= 360;

            // Some angles still fall outside -90..90 after the loops, for example 200 becomes
            // -160, and those return 0.
            if (angle < -90 || angle > 90) return 0;

            if (angle <= 0)
                return checked((int)(byte)(- Math.Round(angle)));
            else
                return checked((int)(byte)(90d + Math.Round(angle)));
        }

        /// <summary>
        /// Reverses the PointCount encoding. For example, 30 gives -30 and 135 gives 45, while
        /// values above 180, such as the stacked 255, give 0.
        /// </summary>
        private static double ValidateLogOn(byte rotation)
        {
            if (rotation <= 90)
                return checked(0- rotation);
            else if (rotation <= 180)
                return checked(rotation - 90);
            return 0; //Stacked
        }

        /// <summary>
        /// Uses the theme's Dark1 colour whenever no text run or font index is available. Otherwise
        /// it takes the colour of the workbook font at the first run's index.
        /// </summary>
        private TDrawingColor WithVariables(TShapeTextBody textProps)
        {
            if (textProps.Text == null) 
            {
                return Workbook.GetColorTheme(TThemeColor.Dark1);
            }

            int ixFnt = textProps.Text.FirstRun(Workbook, null, DefaultLabelFont).FontIndex;
            if (ixFnt < 0) 
            {
                return Workbook.GetColorTheme(TThemeColor.Dark1);
            }
            
            return TDrawingColor.FromColor(Workbook.GetFont(ixFnt).Color, Workbook);
        }

        private TBackgroundMode CurrentSearch1(TObjectProperties props)
        {
            // Opaque is returned only when properties and a fill both exist and the fill reports
            // HasFill; every other case is transparent.
            if (props == null || props.ShapeFill == null || !props.ShapeFill.HasFill) return TBackgroundMode.Transparent;
            return TBackgroundMode.Opaque; 
        }

        /// <summary>
        /// Each automatic flag is added when its stored value is absent. For example, a scaling
        /// with no minimum and no maximum and no unit values yields AutoMin, AutoMax, AutoMajor and
        /// AutoMinor. A nonzero LogBase adds LogScale.
        /// </summary>
        private TValueAxisOptions AddConsumer(TXlsxValueAxis valAxis, TXlsxChartAxis axis)
        {
            TValueAxisOptions ret = TValueAxisOptions.None;

            if (!valAxis.Scaling.y8124c36ec772452d8a50366aabc8783e.HasValue) 
            {
                ret |= TValueAxisOptions.AutoMin;
            }
            if (!valAxis.Scaling.h8677b84722064723b51d312d2f20c03d.HasValue) 
            {
                ret |= TValueAxisOptions.AutoMax;
            }
            if (!valAxis.t93a29535a5b44b6da84fbebffe3eb0e9.HasValue) 
            {
                ret |= TValueAxisOptions.AutoMajor;
            }
            if (!valAxis.id5ca9abbac904e58b5ef6cd954d1b251.HasValue) 
            {
                ret |= TValueAxisOptions.AutoMinor;
            }
            if (axis.Crosses == TXlsxAxisCrosses.n9a42f8eed2704714b20440f46cc44ff5) 
            {
                ret |= TValueAxisOptions.AutoCross;
            }

            if (valAxis.Scaling.LogBase != 0) 
            {
                ret |= TValueAxisOptions.LogScale;
            }
            if (valAxis.Scaling.Orientation == TXlsxAxisOrientation.j40a0190d4b3942c288d2e928102433c4) 
            {
                ret |= TValueAxisOptions.Reverse;
            }
            
            // The axis Crosses value is compared twice, once for AutoCross and once here for
            // MaxCross, so the result depends on which of the two listed members it holds.
            if (axis.Crosses == TXlsxAxisCrosses.m490c399fe395429cbd95fa5075f082d0) 
            {
                ret |= TValueAxisOptions.MaxCross;
            }

            return ret;
        }
        /// <summary>
        /// Gets all the data labels defined in this chart.
        /// </summary>
        public override TDataLabel[] GetDataLabels()
        {
            List<TDataLabel> l = new List<TDataLabel>();
            // pointCount adds up group.Different() across groups, so series indices run on across
            // the whole chart. If the first group gives 3, the second group's series start at
            // index 3.
            int pointCount = 0;
            for (int sc =  0; sc < u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartGroups.Count; sc++)
            {
                TChartGroupBase group = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartGroups[sc];
                for (int i = 0; i < group.Different(); i++)
                {
                    OpenIdButton dataLabel = group.GetPayload(i) as OpenIdButton;
                    // Payloads that are not OpenIdButton, that have a null label object, or whose
                    // flag is set are skipped. That flag is checked again inside StartImmortal.
                    if (dataLabel != null && dataLabel.yae77d55f57364da2872d6b4d48360b3f != null && !dataLabel.yae77d55f57364da2872d6b4d48360b3f.af7567a60b8a44a5ab6a92ebe79ecb0e9)
                        StartImmortal(l, dataLabel.yae77d55f57364da2872d6b4d48360b3f, checked(pointCount + i), group.cb534de71ac91403b9cc496cffd5c6780);                
                }

                pointCount += group.Different();
            }

            return l.ToArray();
        }

        private void StartImmortal(List<TDataLabel> labels, LinqTypeHelper dataLabels, int seriesIndex, TChartType chartType)
        {
            // Nothing is added unless the label object exists, its flag is clear and its point
            // list is present, even when that list is empty.
            if (dataLabels == null || dataLabels.af7567a60b8a44a5ab6a92ebe79ecb0e9 || dataLabels.gcaa92c62845e4c56ad9caf1c24e9ec47 == null) return;
                        
            labels.Add(GetUrlHelper(dataLabels.v01c64008a23f42b699d0d4efe6fc5bf1, seriesIndex, chartType));

            // labels[labels.Count-1] is the series-wide label added just above, so this read must
            // stay after that Add. Point labels inherit that label's font only when the series
            // text has a body of its own.
            TFlxChartFont defFont = dataLabels.v01c64008a23f42b699d0d4efe6fc5bf1.m6b6410fd7b714aa7940619fab30ebdb9.q9393ecb1b78e4ffe8e256fbd3bce82bf.Text == null ? DefaultLabelFont : labels[labels.Count-1].TextOptions.Font;
            for (int i = 0; i < dataLabels.gcaa92c62845e4c56ad9caf1c24e9ec47.Count; i++)
            {
                MongoOp v = dataLabels.gcaa92c62845e4c56ad9caf1c24e9ec47[i];
                labels.Add(CloseMethod(v, seriesIndex, defFont, chartType));
            }
        }

        private TDataLabel GetUrlHelper(UIModes dataLabels, int seriesIndex, TChartType chartType)
        {
            TDataLabel d = new TDataLabel();
            d.SeriesIndex = seriesIndex;
            d.LinkedTo = FlexCel.Core.TLinkOption.DataLabel;
            BsonDouble l = dataLabels.m6b6410fd7b714aa7940619fab30ebdb9;
            d.TextOptions = AddMember(l.q9393ecb1b78e4ffe8e256fbd3bce82bf, DefaultLabelFont);

            // A DataPointIndex of -1 marks a label for the whole series; the point labels from
            // CloseMethod carry the real index.
            d.DataPointIndex = -1;
            d.LabelOptions = new TDataLabelOptions();
            d.LabelOptions.AutoColor = false;
            d.LabelOptions.DataType = TLabelDataValue.SeriesInfo;
            RequestEvents(d, l, chartType);
            // Leader lines are on when the nullable setting is missing or true, and off only for
            // an explicit false.
            d.LeaderLines = dataLabels.j84c2a14748cf429c9012208cf961c0d1 == null || dataLabels.j84c2a14748cf429c9012208cf961c0d1.Value;
            
            if (dataLabels.d53f631c767c745ac919d2156cbeb6be8 != null) d.LeaderLineStyle = new ChartLineOptions(dataLabels.d53f631c767c745ac919d2156cbeb6be8.ShapeBorder);
            return d;
        }

        private TDataLabel CloseMethod(MongoOp dataLabel, int seriesIndex, TFlxChartFont defaultFont, TChartType chartType)
        {
            TDataLabel d = new TDataLabel();
            d.SeriesIndex = seriesIndex;
            d.LinkedTo = FlexCel.Core.TLinkOption.DataLabel;

            // A null entry or an unresolved sheet returns a label that has only SeriesIndex and
            // LinkedTo set.
            if (dataLabel == null) return d;
            int sheetIndex = Workbook.GetSheetIndexFromID(CurrentSheet);
            if (sheetIndex < 1) return d;

            BsonDouble p = dataLabel.m5bcffdaa314549bda8b1f810a0b2768c.m1c806a577fe44424955005e960154d25;            
            d.TextOptions = AddMember(p.q9393ecb1b78e4ffe8e256fbd3bce82bf, defaultFont);

            bool valuesAreFormulas = false;
            string[] stringValues;
            d.LabelValues = Replace7(dataLabel.m5bcffdaa314549bda8b1f810a0b2768c.zbde464f82e424fe5888b5e722cc01c4a, sheetIndex, false, out stringValues, ref valuesAreFormulas, false, "");
            d.LabelDefinition = GuessAstType(dataLabel.m5bcffdaa314549bda8b1f810a0b2768c.zbde464f82e424fe5888b5e722cc01c4a, Workbook.OneGig);

            // The checked cast throws OverflowException when the stored point index does not fit
            // in an int.
            d.DataPointIndex = checked((int)dataLabel.kf49c871e89084f7d9f480cf6f52dbbea);
            d.LabelOptions = new TDataLabelOptions();
            d.LabelOptions.Deleted = dataLabel.p2b340078ae79455aba14fad666818627;
            d.LabelOptions.AutoColor = false;
            // Without a text of its own the label shows what its options ask of the series; with one
            // (typed or a cell reference) it shows that text.
            d.LabelOptions.DataType = dataLabel.m5bcffdaa314549bda8b1f810a0b2768c.zbde464f82e424fe5888b5e722cc01c4a == null ? TLabelDataValue.SeriesInfo : TLabelDataValue.Manual;
            // IsLabel runs after DataType is chosen, and RequestEvents runs last, matching the
            // order used for axis titles and series labels.
            IsLabel(dataLabel.m5bcffdaa314549bda8b1f810a0b2768c.g4f74d63563c54347b6ae86e675c21e04, d);

            RequestEvents(d, p, chartType);

            return d;
        }

    }


#endregion
}
