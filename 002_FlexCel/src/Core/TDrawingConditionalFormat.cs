using FlexCel.Core;


namespace FlexCel.Core
{
	/// <summary>
	/// Applies conditional formatting inside drawings. Currently Only Data Bar and IconSet rules are implemented.
	/// </summary>
	public class TDrawingConditionalFormat
	{
		/// <summary>
		/// Defines the Data Bar inside the drawing.
		/// </summary>
		public TDrawingConditionalFormatDataBar DataBar;

		/// <summary>
		/// Defines the IconSet inside the drawing.
		/// </summary>
		public TDrawingConditionalFormatIconSet IconSet;

		/// <summary>
		/// Inicializes a new instance.
		/// </summary>
		public TDrawingConditionalFormat(TDrawingConditionalFormatDataBar aDataBar, TDrawingConditionalFormatIconSet aIconSet)
		{
			// Either argument may be null when that kind of format is not used; both are stored as
			// given.
			DataBar = aDataBar;
			IconSet = aIconSet;
		}
	}
}
