using FlexCel.Render;

namespace FlexCel.Render
{
	/// <summary>
	/// Defines the styles used when hottracking in the spreadsheet view.
	/// </summary>
	public class THtmlHotTrack
	{
		/// <summary>
		/// Off by default, so the hot-track styles below do nothing until this is set.
		/// </summary>
		private bool FEnabled = false;
		/// <summary>
		/// Returns true if hottracking is enabled in spreadsheet view.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return FEnabled;
			}
			set
			{
				FEnabled = value;
			}

		}

		/// <summary>
		/// Any CSS text is kept as given.
		/// </summary>
		private string FCellStyle = "outline: 1px solid darkgreen;";
		/// <summary>
		/// Defines the css used when hottracking a cell.
		/// </summary>
		public string CellStyle
		{
			get
			{
				return FCellStyle;
			}
			set
			{
				FCellStyle = value;
			}

		}

		/// <summary>
		/// The RTL variant mirrors this shadow: the inset offset is -3px here and 3px there, so the
		/// green bar sits on the heading's inner edge next to the cells in each direction.
		/// </summary>
		private string FRowHeadingStyle = "background-color: #D2D2D2;box-shadow: inset -3px 0px 0px 0px darkgreen;";
		/// <summary>
		/// Defines the css used when hottracking a row heading.
		/// </summary>
		public string RowHeadingStyle
		{
			get
			{
				return FRowHeadingStyle;
			}
			set
			{
				FRowHeadingStyle = value;
			}
		}

		private string FRowHeadingStyleRTL = "background-color: #D2D2D2;box-shadow: inset 3px 0px 0px 0px darkgreen;";
		/// <summary>
		/// Defines the css used when hottracking a row heading in Right to Left cultures.
		/// </summary>
		public string RowHeadingStyleRTL
		{
			get
			{
				return FRowHeadingStyleRTL;
			}
			set
			{
				FRowHeadingStyleRTL = value;
			}
		}

		/// <summary>
		/// The -3px vertical inset puts the bar along the bottom edge of a column heading, next to
		/// the cells.
		/// </summary>
		private string FColHeadingStyle = "background-color: #D2D2D2;box-shadow: inset 0px -3px 0px 0px darkgreen;";
		/// <summary>
		/// Defines the css used when hottracking a column heading.
		/// </summary>
		public string ColHeadingStyle
		{
			get
			{
				return FColHeadingStyle;
			}
			set
			{
				FColHeadingStyle = value;
			}
		}
	}
}
