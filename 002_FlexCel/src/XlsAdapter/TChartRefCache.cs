namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The cache of a chart reference as the chart writer (TXlsxChartWriter) computes it before writing a strCache or
	/// numCache: the values of the referenced cells (a row of values or a matrix, as TChartLinkRecord returns them; null when
	/// the reference gives none) and the number format of each. FlexCel.Core's, FlexCel.Report's and FlexCel.Pdf's
	/// TChartRefCache are other classes.
	/// </summary>
	internal class TChartRefCache
	{
		/// <summary>The cached values: object[] or object[,], or null.</summary>
		internal object Values;

		/// <summary>The number format of each value, or null.</summary>
		internal string[] Formats;

		#region Members used under their hash names
		// Each stands for the field named in its body (the chart writer's names).
		internal ref object s22a06bbc3c6d4ee980dd6507848d594c => ref Values;
		internal ref string[] r1e14109622c643118cdd1598a64c24ac => ref Formats;
		#endregion
	}
}
