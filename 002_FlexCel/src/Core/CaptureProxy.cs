/*
 * Returns (ln a - ln b) / ln(1 + c) for the three numbers handed to OnGotFocus, or ErrNum if any
 * of them is zero or negative. For example, 200, 100 and 0.1 give about 7.27.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class CaptureProxy : TBaseClass
    {
        internal CaptureProxy(TParsedTokenKind AggregateType, TFunctionAndCache StartTag)
            : base(3, AggregateType, StartTag)
        {
        }

        protected override object OnGotFocus(double[] String2, bool StreamsToSend)
        {

            for (int j3 = 0; j3 < String2.Length; j3 = checked(j3 + 1))
            {
                if (String2[j3] <= 0) return TFlxFormulaErrorValue.ErrNum;
            }
            return (Math.Log(String2[0]) - Math.Log(String2[1])) / Math.Log(1 + String2[2]);
        }
    }
}
