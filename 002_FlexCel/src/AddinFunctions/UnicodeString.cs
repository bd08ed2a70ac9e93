/*
 * Records every value passed to Process, in arrival order. MakeRequest returns them as a new
 * array. Process always returns true, so the error value it sets does not stop the aggregation.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{
    internal class UnicodeString: IUserDefinedFunctionAggregator
    {
		readonly List<double> RightThumb;

		public UnicodeString()
		{
			RightThumb = new List<double>();
		}

        public bool Process(double PaddingBottom, out TFlxFormulaErrorValue ProductName)
        {
            ProductName = TFlxFormulaErrorValue.ErrRef; RightThumb.Add(PaddingBottom); return true;
        }

        internal double[] MakeRequest()
        {            
            return RightThumb.ToArray();
        }


    }
}
