/*
 * Compares two evaluated arguments by their text form and returns true when the strings match
 * exactly. It returns the first error value it meets instead of a result.
 */
namespace FlexCel.Core;

internal sealed class MyEnumerator : TFunctionToken
{
    internal MyEnumerator(TParsedTokenKind CodeManage, TFunctionAndCache HasLoops): base(2, CodeManage, HasLoops) {}


    internal override object Evaluate(TParsedTokenList value1, TFormulaCellContext CodeAdded, TRangeAggregator SaceExceptionMessage, TEvalState Filter2, TEvaluationId IstrRT)
    {
            var Value1Obj = value1.EvaluateNext(CodeAdded, Filter2, IstrRT);
            if (Value1Obj is TFlxFormulaErrorValue) return Value1Obj;

            var Value2Obj = value1.EvaluateNext(CodeAdded, Filter2, IstrRT);
            if (Value2Obj is TFlxFormulaErrorValue) return Value2Obj;


            // Booleans replace the ValueToText result with the TRUE or FALSE token string, so a
            // boolean equals text that spells that token.
            string Value1 = ReactiveList.ValueToText(Value1Obj);
            if (Value1Obj is bool)
            {
                if ((bool) Value1Obj) Value1 = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
                else Value1 = TFormulaMessages.TokenString(TFormulaToken.fmFalse);
            }

            string Value2 = ReactiveList.ValueToText(Value2Obj);
            if (Value2Obj is bool)
            {
                if ((bool) Value2Obj) Value2 = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
                else Value2 = TFormulaMessages.TokenString(TFormulaToken.fmFalse);
            }

            // String == is ordinal and case-sensitive, so text that differs only in case gives
            // false.
            return Value1 == Value2;
    }
}
