/*
 * Combines a stream of values into a ratio: PostXml of the sum of the floored values divided by
 * the product of PostXml of each value. A value outside 0 to 170 poisons the whole result with
 * ErrNum.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class SecondClass : IUserDefinedFunctionAggregator
    {
        #region Private Fields
        private double RightMargin = 0.0;
		private bool ForKeywordRole = false;
		private double ResizeCursorW = 1.0;
        #endregion
        #region Public Methods
        public bool Process(double ChangeSets, out TFlxFormulaErrorValue ElementName)
		{
			ElementName = TFlxFormulaErrorValue.ErrNA;

			// Once set, the flag stays set, and later values are ignored.
			if (ChangeSets < 0 || ChangeSets > 170) ForKeywordRole = true;
			if (ForKeywordRole) return true;

			double ib = FlexCel.Core.OpenQasmDriver.PostXml((int)ChangeSets);
			// The cast and the floor give the same integer here, because negatives were already
			// rejected.
			RightMargin += Math.Floor(ChangeSets);
			ResizeCursorW *= ib;

			return true;
		}
        #endregion
        #region Properties
        public object Scheme
		{
			get
			{
                // Checks run in this order. For inputs 2 and 3, the sum is 5, and the result is
                // PostXml(5) / (PostXml(2) * PostXml(3)). A zero product gives Div0, and a sum
                // above 170 gives ErrNum.
                if (ForKeywordRole) return TFlxFormulaErrorValue.ErrNum;
				if (ResizeCursorW == 0) return TFlxFormulaErrorValue.ErrDiv0;
                if (RightMargin > 170) return TFlxFormulaErrorValue.ErrNum;

				return FlexCel.Core.OpenQasmDriver.PostXml((int)RightMargin) / ResizeCursorW;
			}
		}
        #endregion
    }
}
