using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The content of a cell that holds a formula: its text, its last calculated result and, for
	/// array formulas and data tables, the cells it fills. Assign one to a cell to enter a formula,
	/// and read one from a cell to see its formula.
	/// </summary>
	public partial class TFormula: ICloneable
	{
		#region Variables
		private string FText;
		private object FResult;
		private TFormulaSpan FSpan;

		// The parsed form, when the formula comes from a file or from the parser. Text is then built
		// from it only when asked for.
		internal object Data;
		internal object ArrayData;
		internal bool HasSubtotal;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a formula from its text (starting with "="). The result stays empty until the
		/// workbook recalculates.
		/// </summary>
		public TFormula(string aText)
			: this(aText, null, new TFormulaSpan())
		{
		}

		/// <summary>
		/// Creates a formula from its text and a result.
		/// </summary>
		public TFormula(string aText, object aResult)
			: this(aText, aResult, new TFormulaSpan())
		{
		}

		/// <summary>
		/// Creates a formula from its text and a result, filling the cells of a span.
		/// </summary>
		/// <param name="aText">Text of the formula, starting with "=" (or "{=" for array formulas).</param>
		/// <param name="aResult">Last calculated result.</param>
		/// <param name="aSpan">Cells filled by the formula.</param>
		public TFormula(string aText, object aResult, TFormulaSpan aSpan)
		{
			FText = aText;
			FResult = aResult;
			FSpan = aSpan;
		}

		/// <summary>
		/// Creates a formula from its parsed form, as read from a file.
		/// </summary>
		internal TFormula(string aText, object aResult, object aData, object aArrayData, bool aHasSubtotal, TFormulaSpan aSpan)
			: this(aText, aResult, aSpan)
		{
			Data = aData;
			ArrayData = aArrayData;
			HasSubtotal = aHasSubtotal;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Text of the formula, starting with "=".
		/// </summary>
		public string Text { get { return FText; } set { FText = value; Data = null; ArrayData = null; } }

		/// <summary>
		/// Last calculated result: a number, a string, a boolean, an error or null.
		/// </summary>
		public object Result { get { return FResult; } set { FResult = value; } }

		/// <summary>
		/// Cells filled by the formula. One cell for ordinary formulas.
		/// </summary>
		public TFormulaSpan Span { get { return FSpan; } set { FSpan = value; } }
		#endregion

		#region Methods
		/// <summary>
		/// Returns a copy of the formula.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Returns the text of the formula.
		/// </summary>
		public override string ToString()
		{
			return FText;
		}
		#endregion
	}
}
