using System.Collections.Generic;
using FlexCel.Core;

using BindingFlags = System.Reflection.BindingFlags;
using System.Xml.Serialization;

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Collects the numerical values of a range.
	/// </summary>
	internal class MemoryResponse: IUserDefinedFunctionAggregator
	{
		List<double> values;
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public MemoryResponse()
		{
			values = new List<double>();
		}
		#region IUserDefinedFunctionAggregator Members

		/// <summary>
		/// Called with each cell.
		/// </summary>
		/// <param name="value">Value in the range.</param>
		/// <param name="FormulaErrorValue">Error value to return. If the method returns true, this argument will be ignored.</param>
		/// <returns>True if OK, false if there is an error and FormulaErrorValue will hold the error value to return.</returns>
		public bool Process(double value, out TFlxFormulaErrorValue FormulaErrorValue)
		{
			FormulaErrorValue = TFlxFormulaErrorValue.ErrNoValue;

			// Every value is kept in the order it arrives; the error value is never set because
			// this never fails.
			values.Add(value);
			return true;
		}

		/// <summary>
		/// Returns the values collected.
		/// </summary>
		/// <returns>The array with the numerical values.</returns>
		internal double[] DoSwitch()
		{
			return values.ToArray();
		}

		#endregion
	}
}
