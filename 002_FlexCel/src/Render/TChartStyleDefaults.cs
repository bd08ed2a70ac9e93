using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// The default look of each chart element under a built-in chart style, as the chart renderer
	/// (TChartRenderer) asks for it: the default line (DefaultLine), the default fill (DefaultFill) and the
	/// automatic colour of a series (SeriesColor). The tables themselves are in TChartStyleTables, keyed by
	/// TChartStyleEntry; this class turns the renderer's element kind into that key.
	/// </summary>
	internal static class TChartStyleDefaults
	{
		/// <summary>
		/// The style-table entry of each chart element. Elements that share a table entry (the plain
		/// lines, the parts with no built-in look) map to entries that hold the same values.
		/// </summary>
		private static TChartStyleEntry TableEntry(TChartStyleElement kind)
		{
			switch (kind)
			{
				case TChartStyleElement.NameSymbolPat: return TChartStyleEntry.Install;
				case TChartStyleElement.LogicalChild: return TChartStyleEntry.IsDeleted;
				case TChartStyleElement.LeftMargin: return TChartStyleEntry.SystemAssembly;
				case TChartStyleElement.Handler1Mock: return TChartStyleEntry.Destructor;
				case TChartStyleElement.CalgMD5: return TChartStyleEntry.IsVirtual;
				case TChartStyleElement.Wrapped: return TChartStyleEntry.Synchronize;
				case TChartStyleElement.ImportSym: return TChartStyleEntry.Oauth2Version;
				case TChartStyleElement.LinkTo:
				case TChartStyleElement.Handler: return TChartStyleEntry.IsStruct;
				case TChartStyleElement.AESCryptoServiceProvider: return TChartStyleEntry.ScrollViewer;
				case TChartStyleElement.AESCryptoServiceProvider2: return TChartStyleEntry.NegPattern;
				case TChartStyleElement.PERCENT: return TChartStyleEntry.SkillMode;
				case TChartStyleElement.IntOff: return TChartStyleEntry.StrictMode;
				case TChartStyleElement.ValueField: return TChartStyleEntry.SummaryTypes;
				case TChartStyleElement.FdStatic: return TChartStyleEntry.GoChain;
				case TChartStyleElement.CenterThumb: return TChartStyleEntry.OutputType;
				case TChartStyleElement.SendStream: return TChartStyleEntry.LastLogFile;
				case TChartStyleElement.MetaPath: return TChartStyleEntry.ResolveLinkTo;
				case TChartStyleElement.AuthBasic401: return TChartStyleEntry.Parmcount;
				case TChartStyleElement.BlobMD5: return TChartStyleEntry.DefaultTarget;
				default: return TChartStyleEntry.DefaultTarget;
			}
		}

		/// <summary>
		/// The default line of a chart element under the chart style.
		/// </summary>
		internal static Reflection DefaultLine(TChartStyleElement kind, ChartStyle style)
		{
			return TChartStyleTables.GetLine(TableEntry(kind), style);
		}

		/// <summary>
		/// The default fill of a chart element under the chart style.
		/// </summary>
		internal static Reflection DefaultFill(TChartStyleElement kind, ChartStyle style)
		{
			return TChartStyleTables.GetFill(TableEntry(kind), style);
		}

		/// <summary>
		/// The automatic colour of the series at seriesIndex among seriesCount series.
		/// </summary>
		internal static TExcelColor SeriesColor(int seriesIndex, ChartStyle style, int seriesCount)
		{
			return TChartStyleTables.GetSeriesColor(seriesIndex, style, seriesCount);
		}
	}
}
