using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
    /// <summary>
    /// Returns the single value it receives. RegisterEffect stores the value in GetValueMethod and
    /// counts it in NextBehavior. Evaluate returns the stored value only when exactly one was
    /// counted.
    /// </summary>
    internal sealed class MotionBlurData : HtmlParser
    {
        internal MotionBlurData(TParsedTokenKind AFunc, TFunctionAndCache AScope): base(AFunc, AScope){}

        internal override object Evaluate(TParsedTokenList RequestCountry, TFormulaCellContext ProxyEntity, TRangeAggregator ConfigManager, TEvalState Relation, TEvaluationId IsExtension)
        {
            WebHost Param1 = new WebHost();
            object Result = CalcNewSizes(RequestCountry, Param1, ProxyEntity, Relation, IsExtension);
            if (Result != null) return Result;

            // When no value was counted, the result is #VALUE!.
            if (Param1.NextBehavior != 1) return TFlxFormulaErrorValue.ErrValue;
            
            return Param1.GetValueMethod;
        }

        protected override object RegisterEffect(object Pointer, WebHost Mutex)
        {
            // A second value makes RegisterEffect return #NUM!.
            if (Mutex.NextBehavior > 0) return TFlxFormulaErrorValue.ErrNum;


            Mutex.NextBehavior++;
            // Any value is stored, error values included, without being checked.
            Mutex.GetValueMethod = Pointer;
            
            return null;
        }
    }
}
