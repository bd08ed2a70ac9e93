/*
 * Converts chart data labels and the chart title between the public TDataLabel model and the
 * chart's internal series, group and title records, in both directions. SetDataLabels first calls
 * SmartBind, which clears every series' label settings and builds a flat list that maps a running
 * series number to a (group, series) pair. Each label is then written series-wide through
 * AddKeyToIndex or per point through GetMemberProps, and both fill their record through Piratize.
 * Position values are translated by TextMessage when reading and by AsComplete when writing.
 * GetTitle reads the title record back, evaluating a linked caption through Replace7 and
 * GuessAstType.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// An .xlsx chart.
	/// </summary>
	public partial class XlsxChart : XlsBaseChart
	{
		#region Data Labels
        /// <summary>
        /// Copies a stored label record into a TDataLabel. Each Show flag is nullable in the
        /// record, and a missing value is read as false. The frame is only replaced when the record
        /// carries shape properties.
        /// </summary>
        private void RequestEvents(TDataLabel label, BsonDouble labelData, TChartType chartType)
		{
            // The position is only overwritten when the label's current position is not Any. A
            // label that already holds Any keeps it.
            if (label.LabelOptions.Position != TDataLabelPosition.Any)
            {
                label.LabelOptions.Position = TextMessage(labelData.bf67c809bb21a41d29ec63204fe8f8b7e, chartType);
            }
            label.LabelOptions.Separator = labelData.d8bbdcb107d25454d88b2fb48f2cc9f1d;

            label.LabelOptions.ShowBubbles = labelData.v9814f6d205e44038b934918049f40b42 != null && labelData.v9814f6d205e44038b934918049f40b42.Value;
            label.LabelOptions.ShowCategories = labelData.a82a0f65f6cee49ac8ff85e8254763db7 != null && labelData.a82a0f65f6cee49ac8ff85e8254763db7.Value;
            label.LabelOptions.ShowPercents = labelData.m2d6e0d14e1604dbbad20fe3b93394dd1 != null && labelData.m2d6e0d14e1604dbbad20fe3b93394dd1.Value;
            label.LabelOptions.ShowValues = labelData.e24540c43b4ff42029dc82d56ab0b5d02 != null && labelData.e24540c43b4ff42029dc82d56ab0b5d02.Value;
            label.LabelOptions.ShowLegendKey = labelData.le2e575d35d8b4782b7c82b70806f3059 != null && labelData.le2e575d35d8b4782b7c82b70806f3059.Value;
            label.LabelOptions.ShowSeriesName = labelData.be1183c5c6fdb4af0b8a47dcc4f5fdabb != null && labelData.be1183c5c6fdb4af0b8a47dcc4f5fdabb.Value;
            label.LabelOptions.ShowDataLabelsRange = labelData.xe3785d226be44918822bd49858f064f5 != null && labelData.xe3785d226be44918822bd49858f064f5.Value;

			label.NumberFormat = labelData.cd872f68915c6464cb9f779a38a830c6c.i23fcfe4c14214a209212d12e99f34f67;
            label.NumberFormatLinkedToSource = labelData.cd872f68915c6464cb9f779a38a830c6c.g44fb483570b345e892cb2a6d2f3a95e9;
            if (labelData.bc8f40d7063194f0e81870600b136a2e6 != null)
            {
                label.Frame = new TChartFrameOptions(new ChartLineOptions(labelData.bc8f40d7063194f0e81870600b136a2e6.ShapeBorder), new ChartFillOptions(labelData.bc8f40d7063194f0e81870600b136a2e6.ShapeFill), false);
            }
		}

        /// <summary>
        /// Returns the text of the caption's reference formula, evaluated at row and column 0 with
        /// the given context. It returns an empty string when the caption, its reference or the
        /// formula is null.
        /// </summary>
        private string GuessAstType(MethodGetter caption, FermionTerm context)
		{
			if (caption == null || caption.lee38a17ebde742f592749c3eb898003b == null) return "";

			if (caption.lee38a17ebde742f592749c3eb898003b.i4b374617dd714d5a92368b5fb777c1da != null)
			{
                return TFormulaToText.CtorsCache(caption.lee38a17ebde742f592749c3eb898003b.i4b374617dd714d5a92368b5fb777c1da.ie19c52f433bd4bb1a5cce6df5b68fbea, 0, 0, MonthMap, context);
			}

			return "";
		}

        /// <summary>
        /// Evaluates a caption into label values. A linked reference is evaluated against the
        /// workbook, and fixed rich text becomes a one-element array. The result is null when
        /// neither is present, or when the reference has no formula.
        /// </summary>
        private object[] Replace7(MethodGetter caption, int sheetIndex, bool keepFormat, out string[] formats, ref bool flag, bool showHiddenData, string defaultFormat)
		{
			// The out parameter must be assigned on every path, including the early returns below.
			formats = null; 
            if (caption != null && caption.lee38a17ebde742f592749c3eb898003b != null)
			{
				if (caption.lee38a17ebde742f592749c3eb898003b.i4b374617dd714d5a92368b5fb777c1da == null) return null;
				bool ignored; 
				return (object[])TChartLinkRecord.AddDefaultItem(caption.lee38a17ebde742f592749c3eb898003b.i4b374617dd714d5a92368b5fb777c1da.ie19c52f433bd4bb1a5cce6df5b68fbea, Workbook, sheetIndex, keepFormat, ref formats, false,
                    ref flag, showHiddenData, out ignored, false, "");
			}
            // This branch is reached only when the caption has no reference, so literal text is
            // used as the value.
            if (caption != null && caption.p97d84720a3104c498f80dac85f84fab7.Text != null)
			{
				return new object[] {caption.p97d84720a3104c498f80dac85f84fab7.Text};
			}

			return null;
		}

        /// <summary>
        /// Evaluates a label-range formula and formats each resulting value as rich text using the
        /// number format returned for that position. It returns null when the formula is null or
        /// evaluates to nothing.
        /// </summary>
        private TRichString[] EndOfWord7(TXlsxChartRefFormula formula, int sheetIndex, bool showHiddenData)
		{
			if (formula != null)
			{
				bool ignored; 
				string[] formats = null;
				bool flag = false;
				object[] values = (object[])TChartLinkRecord.AddDefaultItem(formula.ie19c52f433bd4bb1a5cce6df5b68fbea, Workbook, sheetIndex, true, ref formats, false, ref flag, showHiddenData, out ignored, false, "");

				if (values == null) return null;

                TRichString[] result = new TRichString[values.Length];
				for (int i = 0; i < values.Length; i++)
				{
                    TUIColor color = TUIColor.Empty;
					// Values without a matching format entry get an empty format. For example,
					// with 3 values and 2 formats, the third value is formatted with "".
					string format = formats == null || i < 0 || i >= formats.Length ? "": formats[i];
					result[i] = TFlxNumberFormat.NewLines1(values[i], format, ref color, Workbook, default(Disable), false, false);
				}

                return result;
			}
			return null;
		}

        /// <summary>
        /// Maps the stored position to the public enum. One stored member becomes AutoPie only for
        /// pie charts and Automatic for any other chart type. Unlisted values fall back to
        /// Automatic.
        /// </summary>
        private TDataLabelPosition TextMessage(TXlsxDataLabelPos position, TChartType chartType)
		{
			switch (position)
			{
				case TXlsxDataLabelPos.e948bd0c6e5584330ad88772799101f34:
                    return TDataLabelPosition.Automatic;
				case TXlsxDataLabelPos.hb87531dd65944d6d9799cd5c049731d1:
                    return TDataLabelPosition.Below;
                case TXlsxDataLabelPos.vba2bd1730acf46968115583ddc2f63c5:
					if (chartType == TChartType.Pie)
					{
                        return TDataLabelPosition.AutoPie;
					}
                    return TDataLabelPosition.Automatic;
				case TXlsxDataLabelPos.cb2d9d05dc91c4b66b03674ebb8436efa:
                    return TDataLabelPosition.Center;
				case TXlsxDataLabelPos.v39e074c842ad49ef82856d5dd9e87722:
                    return TDataLabelPosition.Axis;
				case TXlsxDataLabelPos.a5f540c3b1cd44a8d84d02d907f244693:
                    return TDataLabelPosition.Inside;
				case TXlsxDataLabelPos.xf8a8cb744c8d49d0a9fb00dab024e1f0:
                    return TDataLabelPosition.Left;
				case TXlsxDataLabelPos.k7077c73e19f74f349e57452de4834e4d:
                    return TDataLabelPosition.Outside;
				case TXlsxDataLabelPos.u23c2edd582684e25abd32f3466814e1f:
                    return TDataLabelPosition.Right;
				case TXlsxDataLabelPos.ned9c3c8b55174fb986f643fa5bafb27e:
                    return TDataLabelPosition.Above;
				            }

            return TDataLabelPosition.Automatic;
		}

        /// <summary>
        /// Inverse of TextMessage. Reading back the result gives the same position, with two
        /// exceptions. AutoPie on a non-pie chart comes back as Automatic. Any, and other unlisted
        /// values, also come back as Automatic through the default branch.
        /// </summary>
        private TXlsxDataLabelPos AsComplete(TDataLabelPosition position, TChartType chartType)
		{
			switch (position)
			{
				case TDataLabelPosition.Automatic:
					return TXlsxDataLabelPos.e948bd0c6e5584330ad88772799101f34;
				case TDataLabelPosition.Below:
					return TXlsxDataLabelPos.hb87531dd65944d6d9799cd5c049731d1;
				case TDataLabelPosition.AutoPie:
					if (chartType == TChartType.Pie)
					{
						return TXlsxDataLabelPos.vba2bd1730acf46968115583ddc2f63c5;
					}
					return TXlsxDataLabelPos.e948bd0c6e5584330ad88772799101f34;
				case TDataLabelPosition.Center:
					return TXlsxDataLabelPos.cb2d9d05dc91c4b66b03674ebb8436efa;
				case TDataLabelPosition.Axis:
					return TXlsxDataLabelPos.v39e074c842ad49ef82856d5dd9e87722;
				case TDataLabelPosition.Inside:
					return TXlsxDataLabelPos.a5f540c3b1cd44a8d84d02d907f244693;
				case TDataLabelPosition.Left:
					return TXlsxDataLabelPos.xf8a8cb744c8d49d0a9fb00dab024e1f0;
				case TDataLabelPosition.Outside:
					return TXlsxDataLabelPos.k7077c73e19f74f349e57452de4834e4d;
				case TDataLabelPosition.Right:
					return TXlsxDataLabelPos.u23c2edd582684e25abd32f3466814e1f;
				case TDataLabelPosition.Above:
					return TXlsxDataLabelPos.ned9c3c8b55174fb986f643fa5bafb27e;
				default:
					return TXlsxDataLabelPos.e948bd0c6e5584330ad88772799101f34;
			}
			
		}


		/// <summary>
		/// Sets the datalabels for this chart
		/// </summary>
		/// <param name="labels">Label list</param>
		public override void SetDataLabels(TDataLabel[] labels)
		{
			List<int> rows = new List<int>();
			List<int> cols = new List<int>();
			// SmartBind runs before the null check, so passing null still clears every existing
			// series label.
			SmartBind(rows, cols);
			if (labels == null) return;
			foreach (var label in labels)
			{
                // Only labels linked to data labels are handled here. Title and axis labels in the
                // array are skipped.
                if (label != null && label.LinkedTo == TLinkOption.DataLabel)
				{
					// SeriesIndex is a running 0-based number across all groups. For groups of 2
					// and 3 series, the lists are rows [0,0,1,1,1] and cols [0,1,0,1,2], so index
					// 3 means group 1, series 1. An out-of-range index returns at once, and the
					// remaining labels are not applied.
					if (label.SeriesIndex < 0 || label.SeriesIndex >= rows.Count) return;
					int r = rows[label.SeriesIndex];
					int c = cols[label.SeriesIndex];
					OpenIdButton series = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartGroups[r].GetPayload(c) as OpenIdButton;
					if (series != null)
					{
						// A negative point index means the label applies to the whole series.
						// Otherwise it targets a single data point.
						if (label.DataPointIndex < 0)
						{
							AddKeyToIndex(series, label, u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartGroups[r].cb534de71ac91403b9cc496cffd5c6780);
						}
						else
						{
							GetMemberProps(series, label, u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartGroups[r].cb534de71ac91403b9cc496cffd5c6780);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the datalabels range in a subchart
		/// </summary>
		/// <param name="chartIndex">Index for the subchart, going from 1 to SubchartCount</param>
		/// <param name="seriesIndex">Index for the data series (going from 1 to SeriesCount)</param>
		/// <returns>Data Labels range of the datapoint.</returns>
		public override TDataLabelsRange GetDataLabelsRange(int chartIndex, int seriesIndex)
		{
			// Both indices are 1-based and validated here, then shifted to 0-based for the group
			// and series lookup.
			CheckConnected();
			CheckRange(chartIndex, 1, SubchartCount, FlxParam.SeriesIndex);			
			CheckRange(seriesIndex, 1, SeriesInSubchart(chartIndex), FlxParam.SeriesIndex);

            OpenIdButton user = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartGroups[chartIndex - 1].GetPayload(seriesIndex - 1) as OpenIdButton;
			// A series without a label range reference yields an empty range.
			if (user == null || user.ye379f7d438bb4fe1a604255bae35b7b3 == null) return new TDataLabelsRange();			

			int sheetIndex = Workbook.GetSheetIndexFromID(CurrentSheet);
			if (sheetIndex >= 1)
			{
				// Combines the formula text of the reference with its evaluated, formatted values.
				return new TDataLabelsRange(user.PseudoClass(user.ye379f7d438bb4fe1a604255bae35b7b3.i4b374617dd714d5a92368b5fb777c1da, MonthMap,
                    Workbook.OneGig), EndOfWord7(user.ye379f7d438bb4fe1a604255bae35b7b3.i4b374617dd714d5a92368b5fb777c1da, sheetIndex, ShowDataInHiddenRowsAndCols));
			}
			return new TDataLabelsRange();
		}

        /// <summary>
        /// Sets the datalabels range in a subchart
        /// </summary>
        /// <param name="chartIndex">Index for the subchart, going from 1 to SubchartCount</param>
        /// <param name="seriesIndex">Index for the data series (going from 1 to SeriesCount)</param>
        /// <param name="value">The value to set</param>
        public override void SetDataLabelsRange(int chartIndex, int seriesIndex, TDataLabelsRange value)
        {
            // Indices are 1-based, as in GetDataLabelsRange. When the current sheet index is below
            // 1, nothing is changed.
            OpenIdButton user = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartGroups[chartIndex - 1].GetPayload(seriesIndex - 1) as OpenIdButton;
            if (user == null) return;

            int sheetIndex = Workbook.GetSheetIndexFromID(CurrentSheet);
            if (sheetIndex >= 1)
            {
                // The whole reference is replaced by one parsed from the given formula in the
                // context of the current sheet.
                user.ye379f7d438bb4fe1a604255bae35b7b3 = new TXlsxStringRef
                {
                    i4b374617dd714d5a92368b5fb777c1da = TXlsxChartSeries.ReadNativeType(Workbook, sheetIndex, value.Formula)
                };
            }
        }


        /// <summary>
        /// Writes series-wide label settings. Any previous series-level settings are replaced by a
        /// fresh record that includes text settings.
        /// </summary>
        private void AddKeyToIndex(OpenIdButton series, TDataLabel label, TChartType chartType)
		{
			ConvertChar(ref series.yae77d55f57364da2872d6b4d48360b3f);
			series.yae77d55f57364da2872d6b4d48360b3f.v01c64008a23f42b699d0d4efe6fc5bf1 = new UIModes();
			Piratize(ref series.yae77d55f57364da2872d6b4d48360b3f.v01c64008a23f42b699d0d4efe6fc5bf1.m6b6410fd7b714aa7940619fab30ebdb9, label, chartType, true);

			// The leader line style is only stored when both the style and its line are present.
			// The line is cloned so that later changes to the label do not alter the chart.
			series.yae77d55f57364da2872d6b4d48360b3f.v01c64008a23f42b699d0d4efe6fc5bf1.j84c2a14748cf429c9012208cf961c0d1 = label.LeaderLines;
			if (label.LeaderLineStyle != null && label.LeaderLineStyle.Line != null)
			{
                OpenIdButton.OnConnection(ref series.yae77d55f57364da2872d6b4d48360b3f.v01c64008a23f42b699d0d4efe6fc5bf1.d53f631c767c745ac919d2156cbeb6be8);
				series.yae77d55f57364da2872d6b4d48360b3f.v01c64008a23f42b699d0d4efe6fc5bf1.d53f631c767c745ac919d2156cbeb6be8.ShapeBorder = label.LeaderLineStyle.Line.Clone();
			}
		}

		/// <summary>
		/// Always replaces the referenced record with a new one. Fields not written here keep the
		/// defaults of the new record, which includes every flag when LabelOptions is null.
		/// </summary>
		private void Piratize(ref BsonDouble d, TDataLabel label, TChartType chartType, bool includeTextSettings)
		{
			d = new BsonDouble();
			d.cd872f68915c6464cb9f779a38a830c6c = new SettingsModel();
            d.cd872f68915c6464cb9f779a38a830c6c.i23fcfe4c14214a209212d12e99f34f67 = label.NumberFormat;
            d.cd872f68915c6464cb9f779a38a830c6c.g44fb483570b345e892cb2a6d2f3a95e9 = label.NumberFormatLinkedToSource;
            CheckCounts(label.Frame, ref d.bc8f40d7063194f0e81870600b136a2e6);
			if (includeTextSettings)
			{
                TestStringCtor(Workbook, label.TextOptions, ref d.q9393ecb1b78e4ffe8e256fbd3bce82bf);
			}
			if (label.LabelOptions != null)
			{
                // A manual position is written as a separate layout by the caller, so the stored
                // position is set to the member that reads back as Automatic.
                if (label.PositionZeroBased.HasValue)
                {
                    d.bf67c809bb21a41d29ec63204fe8f8b7e = TXlsxDataLabelPos.e948bd0c6e5584330ad88772799101f34;
                }
                else
                {
                    d.bf67c809bb21a41d29ec63204fe8f8b7e = AsComplete(label.LabelOptions.Position, chartType);
                }
                d.le2e575d35d8b4782b7c82b70806f3059 = label.LabelOptions.ShowLegendKey;
                d.e24540c43b4ff42029dc82d56ab0b5d02 = label.LabelOptions.ShowValues;
                d.a82a0f65f6cee49ac8ff85e8254763db7 = label.LabelOptions.ShowCategories;
                d.be1183c5c6fdb4af0b8a47dcc4f5fdabb = label.LabelOptions.ShowSeriesName;
                d.m2d6e0d14e1604dbbad20fe3b93394dd1 = label.LabelOptions.ShowPercents;
                d.xe3785d226be44918822bd49858f064f5 = label.LabelOptions.ShowDataLabelsRange;
                d.v9814f6d205e44038b934918049f40b42 = label.LabelOptions.ShowBubbles;
                d.d8bbdcb107d25454d88b2fb48f2cc9f1d = label.LabelOptions.Separator;
			}
		}
        /// <summary>
        /// Creates the series label container only when it is missing, so existing per-point
        /// entries are kept.
        /// </summary>
        private void ConvertChar(ref LinqTypeHelper labels)
		{
			if (labels == null) labels = new LinqTypeHelper();
		}




        /// <summary>
        /// Adds a per-point label entry. Each call appends a new entry, so two labels with the same
        /// point index produce two entries. Text settings are excluded from Piratize and written by
        /// ResolveDbPath instead.
        /// </summary>
        private void GetMemberProps(OpenIdButton series, TDataLabel label, TChartType chartType)
		{
			ConvertChar(ref series.yae77d55f57364da2872d6b4d48360b3f);

			MongoOp pointLabel = new MongoOp();
			series.yae77d55f57364da2872d6b4d48360b3f.gcaa92c62845e4c56ad9caf1c24e9ec47.Add(pointLabel);
			pointLabel.kf49c871e89084f7d9f480cf6f52dbbea = label.DataPointIndex;
			pointLabel.m5bcffdaa314549bda8b1f810a0b2768c = new SearchScope();
			Piratize(ref pointLabel.m5bcffdaa314549bda8b1f810a0b2768c.m1c806a577fe44424955005e960154d25, label, chartType, false);
            // A manual position is stored as a layout on the point label rather than as a position
            // value.
            if (label.PositionZeroBased.HasValue)
            {
                pointLabel.m5bcffdaa314549bda8b1f810a0b2768c.g4f74d63563c54347b6ae86e675c21e04 = new Redirectable();
                pointLabel.m5bcffdaa314549bda8b1f810a0b2768c.g4f74d63563c54347b6ae86e675c21e04.u5707b77d4f0a48ef97cfe3c1ca223be7 = new TXlsxManualLayout();
                TryGetRecord(label.PositionZeroBased.Value, pointLabel.m5bcffdaa314549bda8b1f810a0b2768c.g4f74d63563c54347b6ae86e675c21e04.u5707b77d4f0a48ef97cfe3c1ca223be7, null);
            }

			int sheetIndex = Workbook.GetSheetIndexFromID(CurrentSheet);
			// Text settings and the associated data are only written when the current sheet
			// resolves to a valid 1-based index.
			if (sheetIndex >= 1)
			{
				ResolveDbPath(Workbook, label, sheetIndex, ref pointLabel.m5bcffdaa314549bda8b1f810a0b2768c.zbde464f82e424fe5888b5e722cc01c4a, ref pointLabel.m5bcffdaa314549bda8b1f810a0b2768c.m1c806a577fe44424955005e960154d25.q9393ecb1b78e4ffe8e256fbd3bce82bf);
			}		
		}

        /// <summary>
        /// Resets label state before labels are applied. It gives each group a fresh group-level
        /// label container and sets every series' label settings to null. It also fills the two
        /// lists with one (group, series) pair per series slot.
        /// </summary>
        private void SmartBind(List<int> chartIndexes, List<int> seriesIndexes)
		{
			for (int i = 0; i < u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartGroups.Count; i++)
			{
				TChartGroupBase record = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartGroups[i];
				if (record != null)
				{
					record.q0a518714d42f4766ad0ca6a582889a7e = new LinqTypeHelper();
					for (int j = 0; j < record.Different(); j++)
					{
						// The pair is added even when the slot is not a series of the expected
						// type, so list positions stay aligned with the running series numbers
						// used by SetDataLabels.
						chartIndexes.Add(i);
						seriesIndexes.Add(j);
						OpenIdButton series = record.GetPayload(j) as OpenIdButton;
						if (series != null)
						{
							series.yae77d55f57364da2872d6b4d48360b3f = null;
						}
					}
				}
			}
		}

        #endregion

        #region Title
        /// <summary>
		/// Gets the title of the chart, or null if it is not present.
		/// </summary>
		/// <returns>Title of the chart or null if there is no title</returns>
		public override TDataLabel GetTitle()
		{
			TXlsxChartTitle title = ka60b8189f02742babbcaa48a79c03acf.PicasaWeb.h20d0092834564a959a92d10b653699ea;

		    TDataLabel result = new TDataLabel
		    {
		        LinkedTo = TLinkOption.ChartTitle
		    };
		    // When the current sheet index is below 1, the result carries only LinkedTo, and
		    // LabelOptions stays null.
		    int sheetIndex = Workbook.GetSheetIndexFromID(CurrentSheet);
			if (sheetIndex < 1) return result;
            
            if (title != null)
            {
                result.TextOptions = new TChartTextOptions();
                // The default title font is used as the fallback only when the caption's first
                // paragraph declares default text run properties.
                TFlxChartFont defaultFont = title.a72c736e7a3d349ffabcf4ea78ecf73f0 != null && MakeExpression(title.a72c736e7a3d349ffabcf4ea78ecf73f0) ? DefaultTitleFont : null;
                result.TextOptions.Font = SetClusterDns(title.x61ed9287f33c490bbdf913922fc0dbce, defaultFont);
                if (result.TextOptions.Font != null)
                {
                    // The text colour is a solid fill built from the resolved font's colour.
                    result.TextOptions.TextColor = new ChartFillOptions(new TShapeFill(new TSolidFill(TDrawingColor.FromColor(result.TextOptions.Font.Font.Color, Workbook)), true, TFormattingType.Subtle, TDrawingColor.Transparent, false));
                }
                bool flag = false;
                string[] s;
                result.LabelValues = Replace7(title.a72c736e7a3d349ffabcf4ea78ecf73f0, sheetIndex, false, out s, ref flag, false, "#######");
                result.LabelDefinition = GuessAstType(title.a72c736e7a3d349ffabcf4ea78ecf73f0, Workbook.OneGig);
            }
            // Deleted is read from a nullable value, and a missing value means the title is not
            // deleted. It is set even when there is no title record.
            result.LabelOptions = new TDataLabelOptions
            {
                Deleted = ka60b8189f02742babbcaa48a79c03acf.PicasaWeb.i1b1801cd7bcd47ab85f6b3ec1dc10308 != null && ka60b8189f02742babbcaa48a79c03acf.PicasaWeb.i1b1801cd7bcd47ab85f6b3ec1dc10308.Value
            };

		    if (title == null) return result;

			if (title.ocab6b4a91b5b4916814c60df3e9a3193 != null)
			{
                result.Frame = new TChartFrameOptions(new ChartLineOptions(title.ocab6b4a91b5b4916814c60df3e9a3193.ShapeBorder), new ChartFillOptions(title.ocab6b4a91b5b4916814c60df3e9a3193.ShapeFill), false);
			}

		    // TextOptions is non-null here because the early return excludes a missing title.
		    result.TextOptions.BackgroundMode = CurrentSearch1(title.ocab6b4a91b5b4916814c60df3e9a3193);
			// Center is the default alignment. GetColor below replaces it when the caption's first
			// paragraph specifies an alignment.
			result.TextOptions.HAlign = THFlxAlignment.center;

			if (title.x61ed9287f33c490bbdf913922fc0dbce.BodyProperties != null)
			{
				result.TextOptions.VAlign = title.x61ed9287f33c490bbdf913922fc0dbce.BodyProperties.Health;
			}
			result.TextOptions.Rotation = UnscaleSize(title.x61ed9287f33c490bbdf913922fc0dbce);

            // Body properties on the caption's rich text override the rotation and vertical
            // alignment taken from the title's own text properties.
            if (title.a72c736e7a3d349ffabcf4ea78ecf73f0 != null && title.a72c736e7a3d349ffabcf4ea78ecf73f0.p97d84720a3104c498f80dac85f84fab7.BodyProperties != null)
            {
                result.TextOptions.Rotation = PrepareJsonp(title.a72c736e7a3d349ffabcf4ea78ecf73f0.p97d84720a3104c498f80dac85f84fab7.BodyProperties);
                result.TextOptions.VAlign = title.a72c736e7a3d349ffabcf4ea78ecf73f0.p97d84720a3104c498f80dac85f84fab7.BodyProperties.Health;
            }

			GetColor(title.a72c736e7a3d349ffabcf4ea78ecf73f0, result.TextOptions);

			IsLabel(title.s16ee1558521d4d009dee4328f12d89ac, result);

			// A missing overlap value is read as false.
			result.LabelOptions.CanOverlapWithChart = title.zb01875d5013b48de86d3eeb98643be09.HasValue && title.zb01875d5013b48de86d3eeb98643be09.Value;
			
			return result;
		}

        /// <summary>
        /// Returns true only when the caption has rich text with at least one paragraph, and that
        /// first paragraph has default text run properties.
        /// </summary>
        private bool MakeExpression(MethodGetter caption)
		{
            if (caption == null || caption.p97d84720a3104c498f80dac85f84fab7.Text == null || caption.p97d84720a3104c498f80dac85f84fab7.Text.ParagraphCount < 1) return false;
			return caption.p97d84720a3104c498f80dac85f84fab7.Text.Paragraph(0).Properties.HasDefaultTextRunProperties;
		}

		/// <summary>
		/// Sets the horizontal alignment from the first paragraph of the caption's rich text. It
		/// leaves the current value unchanged when there is no text, no paragraph or no alignment.
		/// </summary>
		private static void GetColor(MethodGetter caption, TChartTextOptions textOptions)
		{
			if (caption == null || caption.p97d84720a3104c498f80dac85f84fab7.Text == null || caption.p97d84720a3104c498f80dac85f84fab7.Text.ParagraphCount < 1) return;
			
			TDrawingAlignment? algn = caption.p97d84720a3104c498f80dac85f84fab7.Text.Paragraph(0).Properties.Algn;
			if (algn != null)
			{
				textOptions.HAlign = ToSpeakString(algn.Value);
			}
		}	
		#endregion

	}
}
