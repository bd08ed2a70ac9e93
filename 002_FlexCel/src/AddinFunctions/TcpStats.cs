/*
 * Folds a stream of numbers into one whole-number result for an aggregating worksheet function.
 * Each accepted value is floored; the first seeds the running value and later ones are combined
 * with it through the subclass's two-argument rule, which here is greatest common divisor or least
 * common multiple. A single negative value, or one above 2^53, marks the whole aggregate as
 * rejected.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal abstract class TcpStats : FlexCel.Core.IUserDefinedFunctionAggregator
    {
        #region Variables
        double AddFields;
        bool ShowCmd = false;
        bool ConvertVisitor = false;
        #endregion

        #region Abstract Methods
        protected abstract double FetchDBRefAs(double LessSource, double TryBlock);
        #endregion

        #region Public Methods
        /// <summary>
        /// Always reports the value as consumed; a rejection is remembered in ConvertVisitor and
        /// only surfaces later through IsOverridable.
        /// </summary>
        public bool Process(double EmployeeId, out FlexCel.Core.TFlxFormulaErrorValue CastTypeToken)
        {
            CastTypeToken = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
            if (EmployeeId < 0) ConvertVisitor = true; //reject this number.
            if (EmployeeId < 0 || EmployeeId > Math.Pow(2, 53)) this.ConvertVisitor = true;

            if (this.ConvertVisitor) return true; //Another argument rejected the number, but we only return true at the end because this will ignore the particular error we will get here if we return it.

            if (ShowCmd)
            {
                // In the greatest-common-divisor subclass, values 12, 18 and 4 give 12, then 6,
                // then 2.
                AddFields = FetchDBRefAs(this.AddFields, Math.Floor(EmployeeId));
            }
            else
            {
                AddFields = Math.Floor(EmployeeId);
                ShowCmd = true;
            }
            return true;
        }

        public object IsOverridable
        {
            get
            {
                // Returns ErrNum instead of a number when no value was accepted or when any value
                // was rejected.
                if (ConvertVisitor || !ShowCmd) return TFlxFormulaErrorValue.ErrNum;

                return AddFields;
            }
        }

        #endregion
    }


    internal class Subscriber : TcpStats, FlexCel.Core.IUserDefinedFunctionAggregator
    {
        protected override double FetchDBRefAs(double FloatGlobalId, double MemberProvider)
        {
            return SwapAnchors(FloatGlobalId, MemberProvider);
        }

        internal static double SwapAnchors(double IsUnmanaged, double LocalSettings)
        {
            // Euclid's algorithm by repeated remainder: for 12 and 18 the pair goes (12,18) to
            // (12,6) to (0,6), and 6 is returned. If either input is 0, the other is returned
            // unchanged.
            while (IsUnmanaged != 0 && LocalSettings != 0)
            {
                if (IsUnmanaged > LocalSettings) IsUnmanaged %= LocalSettings;
                else LocalSettings %= IsUnmanaged;
            }

            if (IsUnmanaged == 0)
                return LocalSettings;
            else
                return IsUnmanaged;
        }
    }


    internal class Instruction : TcpStats, FlexCel.Core.IUserDefinedFunctionAggregator
    {
        protected override double FetchDBRefAs(double MarkerBrush, double AstNodes)
        {
            double gcd = Subscriber.SwapAnchors(MarkerBrush, AstNodes);
            // When both inputs are zero the gcd is 0, and returning 0 avoids dividing by it;
            // otherwise 4 and 6 give 4*6/2 = 12.
            if (gcd == 0) return 0;
            return MarkerBrush * AstNodes / gcd;
        }


    }
}
