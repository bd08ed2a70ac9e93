using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A series of a bar chart (ser of barChart and bar3DChart): the series of SimpleTrigger (with error bars and a
	/// trendline) with invertIfNegative, its picture options and its 3-D shape, as the chart reader
	/// (TXlsxChartReader.ChartGroups.cs) fills it, the writer (TXlsxChartWriter.EndRenewLease) writes it and the bar groups
	/// (SourceObject) hold it. The invert flag goes through the fill options as the bubble series' (SubDestination) does.
	/// FlexCel.Core's TypeTuple is another class.
	/// </summary>
	internal class TypeTuple : SimpleTrigger
	{
		internal bool InvertIfNegative;
		internal ReplayProxy PictureOptions;
		internal TXlsxBarShape Shape = TXlsxBarShape.DotNetCreateLock;

		internal ref bool a4794778746a34bc697e529a344fe6295 => ref InvertIfNegative;
		internal ref ReplayProxy ca4162b499f61417b8bbc44ceb5d911df => ref PictureOptions;
		internal ref TXlsxBarShape x5e267bd02a1f4f7a9eb3dccc0b41a54d => ref Shape;

		/// <summary>
		/// Copies this series' state into target, which must be a TypeTuple; the picture options are copied so the
		/// two series do not share them.
		/// </summary>
		public override void TestEditHue2(TXlsxChartSeries target)
		{
			base.TestEditHue2(target);
			TypeTuple p = (TypeTuple)target;
			p.InvertIfNegative = InvertIfNegative;
			if (PictureOptions != null) p.PictureOptions = PictureOptions.DoExecuteAsGet();
			p.Shape = Shape;
		}

		public override TXlsxChartSeries CreateNodes()
		{
			return new TypeTuple();
		}

		/// <summary>
		/// The fill (with the invert-negative flag) and line of the whole series; bars have no marker, pie or
		/// other options.
		/// </summary>
		protected override ChartSeriesOptions ShouldBeSameAs()
		{
			return ChartSeriesOptions.BinaryRead(-1, AddTaskAsync(SpPr, InvertIfNegative), GetTargetUrl(SpPr), null, null, null, true);
		}

		protected override void Open16(ChartSeriesOptions options)
		{
			base.Open16(options);
			if (options.FillOptions != null) InvertIfNegative = options.FillOptions.InvertNegativeValues;
		}

		/// <summary>
		/// Bars are never smoothed: the flag reads false and writes are ignored.
		/// </summary>
		protected override bool GetContent()
		{
			return false;
		}

		protected override void SetLastEpoch(bool value)
		{
		}
	}
}
