namespace FlexCel.Core
{
	/// <summary>
	/// Margins of a printed page, in inches.
	/// </summary>
	public class TXlsMargins
	{
		/// <summary>
		/// Creates margins with the values Excel uses for a new sheet.
		/// </summary>
		public TXlsMargins()
			: this(0.7, 0.75, 0.7, 0.75, 0.3, 0.3)
		{
		}

		/// <summary>
		/// Creates margins with the given values, in inches.
		/// </summary>
		public TXlsMargins(double left, double top, double right, double bottom, double header, double footer)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
			Header = header;
			Footer = footer;
		}

		/// <summary>Left margin.</summary>
		public double Left { get; set; }

		/// <summary>Top margin.</summary>
		public double Top { get; set; }

		/// <summary>Right margin.</summary>
		public double Right { get; set; }

		/// <summary>Bottom margin.</summary>
		public double Bottom { get; set; }

		/// <summary>Distance from the top of the page to the header.</summary>
		public double Header { get; set; }

		/// <summary>Distance from the bottom of the page to the footer.</summary>
		public double Footer { get; set; }
	}
}
