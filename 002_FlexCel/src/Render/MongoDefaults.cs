using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// The default look of each chart element under a built-in chart style, as the chart renderer
	/// (TChartRenderer) asks for it: the default line (LogHandler), the default fill (EqualsTest) and the
	/// automatic colour of a series (AddEvent). The tables themselves are in SparkleShare, keyed by
	/// CustomPolicy; this class turns the renderer's element kind into that key.
	/// </summary>
	internal static class MongoDefaults
	{
		/// <summary>
		/// The style-table entry of each chart element. Elements that share a table entry (the plain
		/// lines, the parts with no built-in look) map to entries that hold the same values.
		/// </summary>
		private static CustomPolicy TableEntry(TChartStyleElement kind)
		{
			switch (kind)
			{
				case TChartStyleElement.NameSymbolPat: return CustomPolicy.Install;
				case TChartStyleElement.LogicalChild: return CustomPolicy.IsDeleted;
				case TChartStyleElement.LeftMargin: return CustomPolicy.SystemAssembly;
				case TChartStyleElement.Handler1Mock: return CustomPolicy.Destructor;
				case TChartStyleElement.CalgMD5: return CustomPolicy.IsVirtual;
				case TChartStyleElement.Wrapped: return CustomPolicy.Synchronize;
				case TChartStyleElement.ImportSym: return CustomPolicy.Oauth2Version;
				case TChartStyleElement.LinkTo:
				case TChartStyleElement.Handler: return CustomPolicy.IsStruct;
				case TChartStyleElement.AESCryptoServiceProvider: return CustomPolicy.ScrollViewer;
				case TChartStyleElement.AESCryptoServiceProvider2: return CustomPolicy.NegPattern;
				case TChartStyleElement.PERCENT: return CustomPolicy.SkillMode;
				case TChartStyleElement.IntOff: return CustomPolicy.StrictMode;
				case TChartStyleElement.ValueField: return CustomPolicy.SummaryTypes;
				case TChartStyleElement.FdStatic: return CustomPolicy.GoChain;
				case TChartStyleElement.CenterThumb: return CustomPolicy.OutputType;
				case TChartStyleElement.SendStream: return CustomPolicy.LastLogFile;
				case TChartStyleElement.MetaPath: return CustomPolicy.ResolveLinkTo;
				case TChartStyleElement.AuthBasic401: return CustomPolicy.Parmcount;
				case TChartStyleElement.BlobMD5: return CustomPolicy.DefaultTarget;
				default: return CustomPolicy.DefaultTarget;
			}
		}

		/// <summary>
		/// The default line of a chart element under the chart style.
		/// </summary>
		internal static Reflection LogHandler(TChartStyleElement kind, ChartStyle style)
		{
			return SparkleShare.WriteFlags(TableEntry(kind), style);
		}

		/// <summary>
		/// The default fill of a chart element under the chart style.
		/// </summary>
		internal static Reflection EqualsTest(TChartStyleElement kind, ChartStyle style)
		{
			return SparkleShare.TestDistinctId(TableEntry(kind), style);
		}

		/// <summary>
		/// The automatic colour of the series at seriesIndex among seriesCount series.
		/// </summary>
		internal static TExcelColor AddEvent(int seriesIndex, ChartStyle style, int seriesCount)
		{
			return SparkleShare.SignOutAsync(seriesIndex, style, seriesCount);
		}
	}
}
