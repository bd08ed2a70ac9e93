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
		/// <param name="aValues">Values of the cells of the range.</param>
		public TDataLabelsRange(string aFormula, object[] aValues)
		{
			Formula = aFormula;
			Values = aValues;
		}

		/// <summary>Formula with the range. Null for no range.</summary>
		public string Formula { get; set; }

		/// <summary>Values of the cells of the range.</summary>
		public object[] Values { get; set; }
	}
}
