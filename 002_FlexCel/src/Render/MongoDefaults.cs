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
		private static CustomPolicy TableEntry(OwinHttpWriter kind)
		{
			switch (kind)
			{
				case OwinHttpWriter.NameSymbolPat: return CustomPolicy.Install;
				case OwinHttpWriter.LogicalChild: return CustomPolicy.IsDeleted;
				case OwinHttpWriter.LeftMargin: return CustomPolicy.SystemAssembly;
				case OwinHttpWriter.Handler1Mock: return CustomPolicy.Destructor;
				case OwinHttpWriter.CalgMD5: return CustomPolicy.IsVirtual;
				case OwinHttpWriter.Wrapped: return CustomPolicy.Synchronize;
				case OwinHttpWriter.ImportSym: return CustomPolicy.Oauth2Version;
				case OwinHttpWriter.LinkTo:
				case OwinHttpWriter.Handler: return CustomPolicy.IsStruct;
				case OwinHttpWriter.AESCryptoServiceProvider: return CustomPolicy.ScrollViewer;
				case OwinHttpWriter.AESCryptoServiceProvider2: return CustomPolicy.NegPattern;
				case OwinHttpWriter.PERCENT: return CustomPolicy.SkillMode;
				case OwinHttpWriter.IntOff: return CustomPolicy.StrictMode;
				case OwinHttpWriter.ValueField: return CustomPolicy.SummaryTypes;
				case OwinHttpWriter.FdStatic: return CustomPolicy.GoChain;
				case OwinHttpWriter.CenterThumb: return CustomPolicy.OutputType;
				case OwinHttpWriter.SendStream: return CustomPolicy.LastLogFile;
				case OwinHttpWriter.MetaPath: return CustomPolicy.ResolveLinkTo;
				case OwinHttpWriter.AuthBasic401: return CustomPolicy.Parmcount;
				case OwinHttpWriter.BlobMD5: return CustomPolicy.DefaultTarget;
				default: return CustomPolicy.DefaultTarget;
			}
		}

		/// <summary>
		/// The default line of a chart element under the chart style.
		/// </summary>
		internal static Reflection LogHandler(OwinHttpWriter kind, ChartStyle style)
		{
			return SparkleShare.WriteFlags(TableEntry(kind), style);
		}

		/// <summary>
		/// The default fill of a chart element under the chart style.
		/// </summary>
		internal static Reflection EqualsTest(OwinHttpWriter kind, ChartStyle style)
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
