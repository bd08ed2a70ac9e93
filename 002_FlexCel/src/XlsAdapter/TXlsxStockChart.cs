namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A stock chart group (stockChart): its line series, drop lines, high-low lines, up/down bars and the data
	/// labels, axis ids and extensions of PropertyNode/TChartGroupBase, as the chart reader (TXlsxChartReader.ChartGroups.cs) fills it, the
	/// writer (TXlsxChartWriter.UnionWith) writes it and the plot area (TPlotArea) creates it. The generic
	/// AndConnector&lt;T&gt; (AndConnector.cs, a list of value ranges) is another class.
	/// </summary>
	internal class TXlsxStockChart : PropertyNode
	{
		internal TXlsxChartSeriesList<PlainScript> Series;
		internal FlexCel.Core.TObjectProperties DropLines;
		internal FlexCel.Core.TObjectProperties HiLowLines;
		internal WebPair UpDownBars;

		public TXlsxStockChart() : base(FlexCel.Core.TChartType.Stock) { }

		/// <summary>
		/// A copy with its own series, lines and bars.
		/// </summary>
		internal TXlsxStockChart CopyStock()
		{
			TXlsxStockChart result = new TXlsxStockChart();
			GetVariables(result);
			if (Series != null) result.Series = Series.CastAs();
			if (DropLines != null) result.DropLines = (FlexCel.Core.TObjectProperties)DropLines.Clone();
			if (HiLowLines != null) result.HiLowLines = (FlexCel.Core.TObjectProperties)HiLowLines.Clone();
			if (UpDownBars != null) result.UpDownBars = UpDownBars.TestPoint3D();
			return result;
		}

		public override TChartGroupBase UseNancy()
		{
			return CopyStock();
		}

		/// <summary>
		/// A null Series counts as zero series.
		/// </summary>
		public override int Different()
		{
			if (Series == null) return 0;
			return Series.ude42c04d1a3443f3b9ffcec8bfac1347;
		}

		/// <summary>
		/// Creates the list on first use, then appends one new empty series.
		/// </summary>
		public override void MouseUp()
		{
			if (Series == null) Series = new TXlsxChartSeriesList<PlainScript>();
			Series.WithModel(new PlainScript());
		}

		/// <summary>
		/// Cuts the list down to count entries; a shorter or null list is left alone.
		/// </summary>
		public override void TestOfTypeD(int count)
		{
			if (Series != null && Series.ude42c04d1a3443f3b9ffcec8bfac1347 > count) Series.SetToken(count);
		}

		public override TXlsxChartSeries GetPayload(int index)
		{
			return Series[index];
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref TXlsxChartSeriesList<PlainScript> a90bf0ca2d2f1492fa35173dcae1fa0bb => ref Series;
		internal ref FlexCel.Core.TObjectProperties r725bac1b64bd4650b64ddb900f0c03aa => ref DropLines;
		internal ref FlexCel.Core.TObjectProperties l3a459469077b42fca59f5ced7acebb48 => ref HiLowLines;
		internal ref WebPair ubc1cda94b138434aa2e562fd9048e7cf => ref UpDownBars;
		#endregion
	}
}
