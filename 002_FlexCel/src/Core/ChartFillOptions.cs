namespace FlexCel.Core
{
	/// <summary>
	/// A fill in a chart, such as the background of a frame.
	/// </summary>
	public class ChartFillOptions
	{
		/// <summary>
		/// Creates the fill options.
		/// </summary>
		/// <param name="aFill">Fill to use. Null for the automatic fill.</param>
		public ChartFillOptions(TShapeFill aFill)
		{
			Fill = aFill;
		}

		/// <summary>
		/// Fill to use. Null for the automatic fill.
		/// </summary>
		public TShapeFill Fill { get; set; }

		/// <summary>
		/// Returns a copy of this object. The fill is copied too.
		/// </summary>
		public ChartFillOptions Clone()
		{
			return new ChartFillOptions(Fill == null ? null : (TShapeFill)Fill.Clone());
		}
	}
}
