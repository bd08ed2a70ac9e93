/*
 * Accumulates a weighted power series, adding each value times the base raised to the start
 * exponent plus a step for every value already seen. The running count sets the exponent, so
 * values must arrive in series order.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class FieldExpr : IUserDefinedFunctionAggregator
    {
        #region Private Fields
        private double TypeRole;
        private double Initobj;
        private double Ldtoken;
        private double EqualsFunc;
        private double Scavenged;
        #endregion
        #region Public Methods
        public FieldExpr(double Applies, double Finders, double IntProperty)
        {
            TypeRole = Applies;
            Initobj = Finders;
            Ldtoken = IntProperty;
        }

        /// <summary>
        /// For base 2, start 1 and step 1, inputs 3 then 4 add 3*2^1 = 6 and 4*2^2 = 16, giving 22.
        /// A NaN term adds nothing, but it still advances the exponent. Always returns true.
        /// </summary>
        public bool Process(double WindowSettings, out TFlxFormulaErrorValue MTA2STA)
        {
            MTA2STA = TFlxFormulaErrorValue.ErrNA;
            double Val = WindowSettings * Math.Pow(TypeRole, Initobj + Scavenged * Ldtoken);
            if (double.IsNaN(Val)) Val = 0;
            EqualsFunc += Val;
            Scavenged++;
            return true;
        }
        #endregion
        #region Properties

        public object SkipLockedRows
        {
            get
            {
                // No values processed yields ErrNA rather than 0.
                if (Scavenged == 0) return TFlxFormulaErrorValue.ErrNA;
                return EqualsFunc;
            }
        }
        #endregion
    }
}
