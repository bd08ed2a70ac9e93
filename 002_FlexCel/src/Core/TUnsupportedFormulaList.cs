using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// The formulas that a recalculation could not calculate. Pass one to the recalculation to fill it.
	/// </summary>
	public class TUnsupportedFormulaList: IEnumerable<TUnsupportedFormula>
	{
		#region Variables
		private readonly List<TUnsupportedFormula> FList = new List<TUnsupportedFormula>();
		#endregion

		#region Properties
		/// <summary>
		/// Number of formulas in the list.
		/// </summary>
		public int Count { get { return FList.Count; } }

		/// <summary>
		/// Formula at a position of the list (0 based).
		/// </summary>
		public TUnsupportedFormula this[int index] { get { return FList[index]; } }
		#endregion

		#region Methods
		/// <summary>
		/// Adds a formula to the list.
		/// </summary>
		public void Add(TUnsupportedFormulaErrorType errorType, TCellAddress cell, string functionName, string fileName)
		{
			FList.Add(new TUnsupportedFormula(errorType, cell, functionName, fileName));
		}

		/// <summary>
		/// Removes all the formulas.
		/// </summary>
		public void Clear()
		{
			FList.Clear();
		}

		/// <summary>
		/// Returns an enumerator over the formulas.
		/// </summary>
		public IEnumerator<TUnsupportedFormula> GetEnumerator()
		{
			return FList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return FList.GetEnumerator();
		}
		#endregion
	}
}
