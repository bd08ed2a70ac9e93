/*
 * Supplies two helpers for date-based worksheet functions. One reads an optional day-count basis
 * argument. The other is a year-month-day value that converts to and from DateTime and measures
 * day differences on a calendar of 30-day months and 360-day years.
 */
using System;

namespace FlexCel.AddinFunctions
{
    internal static class InNamespaceFn
    {
        internal static object GetEvenNumbers(FlexCel.Core.ExcelFile BlargPlus3, object[] LastWarning, int SomeCoolValues, out TDayCountBasis Coefficient)
        {
            // The out value is set before any early return, so callers always get a basis even
            // when an error object comes back; a null return means success.
            Coefficient = TDayCountBasis.UsPsa30_360;
            double interestType = 0;
            // A missing argument leaves interestType at 0, which passes the range check and
            // becomes basis 0.
            if (LastWarning.Length > SomeCoolValues)
            {
                FlexCel.Core.TFlxFormulaErrorValue err;
                if (!FlexCel.Core.TUserDefinedFunction.TryGetDouble(BlargPlus3, LastWarning[SomeCoolValues], out interestType, out err))
                    return err;

                // Fractions are floored, so 2.7 becomes 2 and -0.5 becomes -1, which then fails
                // the range check.
                interestType = Math.Floor(interestType);
            }

            if (interestType < 0 || interestType > 4) return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;			

            Coefficient = (TDayCountBasis)(int)interestType;
            return null;
        }
    }

    internal struct NullSource
    {
        #region Variables
        internal int ScopedCode;
        internal int OffColumnStart;
        internal int Vbaseoff;
        #endregion

        #region Constructors
        internal NullSource(int BytesCopied, int UndoPrimitives, int Values5)
        {
            this.ScopedCode = BytesCopied;
            this.OffColumnStart = UndoPrimitives;
            this.Vbaseoff = Values5;
        }

        internal NullSource(DateTime InputCount)
        {
            this.ScopedCode = InputCount.Year;
            this.OffColumnStart = InputCount.Month;
            this.Vbaseoff = InputCount.Day;
        }
        #endregion

        #region OpConversions
        public static implicit operator DateTime(NullSource IsPaused)
        {
            return new DateTime(IsPaused.ScopedCode, IsPaused.OffColumnStart, IsPaused.Vbaseoff);
        }
        public static implicit operator NullSource(DateTime InputCount)
        {
            return new NullSource(InputCount.Year, InputCount.Month, InputCount.Day);
        }
        #endregion

        /// <summary>
        /// Subtracts component by component at 360 days per year and 30 per month, without clamping
        /// days; 2020-03-15 minus 2019-01-31 gives 360 + 2*30 + (15 - 31) = 404.
        /// </summary>
        public double IsAbstract(NullSource ListItemValue)
        {
            return (this.ScopedCode - ListItemValue.ScopedCode) * 360
                    + (this.OffColumnStart - ListItemValue.OffColumnStart) * 30
                    + (this.Vbaseoff - ListItemValue.Vbaseoff);
        }
    }
}
