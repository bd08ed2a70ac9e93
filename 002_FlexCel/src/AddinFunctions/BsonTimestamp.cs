/*
 * Reads an optional day-count basis argument for a user-defined function: if the argument at the
 * given index is absent the basis stays UsPsa30_360, otherwise its value is floored and must lie
 * in 0 to 4. The result is an error value on failure and null on success.
 */
using System;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591

namespace FlexCel.AddinFunctions
{
	internal static class BsonTimestamp
    {
		#region UserDefinedFunctionAggregate

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#")]
        internal static object HandleJoins(ExcelFile HasMethods, object[] MovementType, int IsSentinel, out TDayCountBasis Precedence)
        {
            Precedence = TDayCountBasis.UsPsa30_360;
            double par = 0;
            if (MovementType.Length > IsSentinel)
            {
                TFlxFormulaErrorValue err;
                if (!TUserDefinedFunction.TryGetDouble(HasMethods, MovementType[IsSentinel], out par, out err))
                    return err;
                // Flooring 2.9 gives basis 2, while -0.5 gives -1, which the range check below
                // rejects.
                par = Math.Floor(par);
            }

            if (par < 0 || par > 4)
                return TFlxFormulaErrorValue.ErrNum;

            Precedence = (TDayCountBasis)par;
            return null;
        }
        #endregion
    }
}

#pragma warning restore 1591
