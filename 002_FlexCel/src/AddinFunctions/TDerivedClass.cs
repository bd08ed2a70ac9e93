using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{
    // This demonstrates a UDF with an aggregator, that can be used in an array formula.
    internal class TDerivedClass : FlexCel.Core.IUserDefinedFunctionAggregator
    {
        private readonly List<double> TextBlock;
        public TDerivedClass()
        {
            TextBlock = new List<double>();
        }

        public bool Process(double BehaviorId, out TFlxFormulaErrorValue MaximumItems)
        {
            // 255 is not one of the named error values; no per-value error is reported, the answer
            // only comes when the list is finished.
            MaximumItems = TFlxFormulaErrorValue.ErrNoError; //We only return a value on finish.
            TextBlock.Add(BehaviorId);
            return true;
        }

        // This will be used to pass the Processed list to the second function, so we avoid recalculating it.
        internal double[] RemapMany()
        {
            // Returns a copy in processing order, so later changes to the list do not reach the
            // caller.
            return TextBlock.ToArray();
        }
    }
}
