/*
 * Accumulates a weighted sum over the values passed to Process, one call per value. The k-th
 * value, counting from 0, is multiplied by ParseError raised to CtorDef + k * IsImplicit, and
 * Millis reads the running total.
 */
using FlexCel.Core;
using System;

namespace FlexCel.AddinFunctions
{
    // This demonstrates a UDF with an aggregator, that can be used in an array formula.
    internal class CacheOptions : FlexCel.Core.IUserDefinedFunctionAggregator
    {
        private readonly double ParseError;
        private readonly double CtorDef;
        private readonly double IsImplicit;

        private double ValueBacking = 0;
        private double SavedIdx = 0;

        public CacheOptions(double Projects, double CommandTimeout, double CaretBlinkTime)
        {
            this.ParseError = Projects;
            this.CtorDef = CommandTimeout;
            this.IsImplicit = CaretBlinkTime;
        }

        public bool Process(double Methodk, out TFlxFormulaErrorValue ExpiresIn)
        {
            ExpiresIn = TFlxFormulaErrorValue.ErrNA;

            // Example: with ParseError 2, CtorDef 1 and IsImplicit 1, the first value is scaled by
            // 2^1 and the second by 2^2. A NaN product adds 0 instead of turning the whole sum
            // into NaN.
            double Parsed = Methodk * Math.Pow(ParseError, CtorDef + SavedIdx * IsImplicit);
            if (double.IsNaN(Parsed)) Parsed = 0;
            ValueBacking += Parsed;
            SavedIdx++;

            return true;
        }

        public object Millis
        {
            get
            {
                // If Process was never called, the result is ErrNA rather than 0.
                if (SavedIdx == 0) return TFlxFormulaErrorValue.ErrNA;
                return ValueBacking;
            }
        }
    }
}
