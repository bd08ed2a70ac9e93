/*
 * Keeps every value passed to Process, in call order, so LengthIs60 can hand them back as a new
 * array.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class ComposedCast : IUserDefinedFunctionAggregator
    {
        private readonly List<double> LoopContinue;

        public ComposedCast()
        {
            LoopContinue = new List<double>();
        }
        public bool Process(double TiltFactor, out TFlxFormulaErrorValue MinVersion)
        {
            // No value is rejected. Each call records the value, reports no error and returns
            // true.
            MinVersion = TFlxFormulaErrorValue.ErrNoError;
            LoopContinue.Add(TiltFactor);

            return true;
        }

        internal double[] LengthIs60()
        {
            return LoopContinue.ToArray();
        }
    }
}
