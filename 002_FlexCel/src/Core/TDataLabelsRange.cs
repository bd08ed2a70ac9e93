namespace FlexCel.Core
{
	/// <summary>
	/// A range of cells whose values the data labels of a series show.
	/// </summary>
	public class TDataLabelsRange
	{
		/// <summary>
		/// Creates an empty range.
		/// </summary>
		public TDataLabelsRange()
		{
		}

		/// <summary>
		/// Creates a range.
		/// </summary>
		/// <param name="aFormula">Formula with the range.</param>
		/// <param name="aValue">Texts of the cells of the range.</param>
		public TDataLabelsRange(string aFormula, TRichString[] aValue)
		{
			Formula = aFormula;
			Value = aValue;
		}

		/// <summary>Formula with the range. Null for no range.</summary>
		public string Formula { get; set; }

		/// <summary>Texts of the cells of the range, one for each point.</summary>
		public TRichString[] Value { get; set; }
	}
}
