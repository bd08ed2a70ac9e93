/*
 * Aggregator that returns PostXml of the sum of the floored values, divided by the product of
 * PostXml of each value. A value outside 0..170 turns the result into ErrNum.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class MimeType: IUserDefinedFunctionAggregator
    {
        double Divisor = 1;
        double Sum = 0;
        bool HasError = false;

        public bool Process(double Q, out TFlxFormulaErrorValue ErrorCode)
        {
            ErrorCode = TFlxFormulaErrorValue.ErrNA;
            // Once set, HasError stays on and every later value is skipped.
            if (Q < 0 || Q > 170) HasError = true;

            if (HasError) return true;

            double l = FlexCel.Core.OpenQasmDriver.PostXml((int)Q);

            Sum += Math.Floor(Q);
            Divisor *= l;

            return true;
        }

        public object MediaPath
        {
            get
            {
                if (HasError) return TFlxFormulaErrorValue.ErrNum;

                if (Divisor == 0) return TFlxFormulaErrorValue.ErrDiv0;

                // The floored sum is held to the same 0..170 limit as each single value.
                if (Sum > 170) return TFlxFormulaErrorValue.ErrNum;

                return FlexCel.Core.OpenQasmDriver.PostXml((int)Sum) / Divisor;

            }
        }

	}
}
