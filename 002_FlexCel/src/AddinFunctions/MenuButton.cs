using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Indicates the count_basis to be used on day count calculations.
	/// </summary>
	internal static class MenuButton
	{
		/// <summary>
		/// Reads the optional count_basis parameter of a function.
		/// </summary>
		/// <param name="fs">ExcelFile being recalculated.</param>
		/// <param name="Parameters">List of parameters</param>
		/// <param name="ParamOffset">Offset from parameter 0 to the one where the count_basis is located.</param>
		/// <param name="dayCountBasis">The day count basis.</param>
		/// <returns>An error if the basis is not correct, null otherwise.</returns>
		internal static object TestDeleteAll(ExcelFile fs, object[] Parameters, int ParamOffset,
			out TDayCountBasis dayCountBasis)
		{
			// With the parameter missing, basis stays 0, which maps to the default US 30/360.
			dayCountBasis = TDayCountBasis.UsPsa30_360;

			double basis = 0;
			if (Parameters.Length > ParamOffset)
			{
                TFlxFormulaErrorValue error;
                if (!TUserDefinedFunction.TryGetDouble(fs, Parameters[ParamOffset], out basis, out error))
					return error;

				// The basis is truncated, so 2.6 counts as basis 2. Range 0..4 is checked after
				// that.
				basis = Math.Floor(basis); //allow for 2.6
			}

			if (basis < 0 || basis > 4)
				return TFlxFormulaErrorValue.ErrNum;

			dayCountBasis = (TDayCountBasis)(int)basis;
			return null;
		}
	}
}
