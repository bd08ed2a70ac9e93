using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A formula that could not be calculated, and why.
	/// </summary>
	public class TUnsupportedFormula
	{
		#region Variables
		private readonly TUnsupportedFormulaErrorType FErrorType;
		private readonly TCellAddress FCell;
		private readonly string FFunctionName;
		private readonly string FFileName;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates the report of a formula.
		/// </summary>
		/// <param name="aErrorType">Why the formula could not be calculated.</param>
		/// <param name="aCell">Cell of the formula; null for formulas outside cells (as those of names).</param>
		/// <param name="aFunctionName">The function or reference that failed, when there is one.</param>
		/// <param name="aFileName">Workbook of the formula.</param>
		public TUnsupportedFormula(TUnsupportedFormulaErrorType aErrorType, TCellAddress aCell, string aFunctionName, string aFileName)
		{
			FErrorType = aErrorType;
			FCell = aCell;
			FFunctionName = aFunctionName;
			FFileName = aFileName;
		}
		#endregion

		#region Properties
		/// <summary>Why the formula could not be calculated.</summary>
		public TUnsupportedFormulaErrorType ErrorType { get { return FErrorType; } }

		/// <summary>Cell of the formula; null for formulas outside cells.</summary>
		public TCellAddress Cell { get { return FCell; } }

		/// <summary>The function or reference that failed, when there is one.</summary>
		public string FunctionName { get { return FFunctionName; } }

		/// <summary>Workbook of the formula.</summary>
		public string FileName { get { return FFileName; } }
		#endregion

		#region Methods
		/// <summary>
		/// Returns where the formula is and why it failed.
		/// </summary>
		public override string ToString()
		{
			string cell = FCell == null ? String.Empty : FCell.ToString();
			if (String.IsNullOrEmpty(FFunctionName)) return String.Format("{0}: {1}", cell, FErrorType);
			return String.Format("{0}: {1} ({2})", cell, FErrorType, FFunctionName);
		}
		#endregion
	}
}
