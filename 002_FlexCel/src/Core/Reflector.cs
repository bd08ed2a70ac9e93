/*
 * Adds up the numeric values it receives in Prepares3 of a WebHost. The same WebHost goes to
 * CalcNewSizes and to RegisterEffect. Evaluate returns the total unless CalcNewSizes returns
 * something else first.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
    /// <summary>
    /// This class implements the SUM function
    /// </summary>
    internal sealed class Reflector : HtmlParser
    {
        internal Reflector(TParsedTokenKind AFunc, TFunctionAndCache AScope): base(AFunc, AScope){}

        internal override object Evaluate(TParsedTokenList MethodRef, TFormulaCellContext ProxyEntity, TRangeAggregator ConfigManager, TEvalState Relation, TEvaluationId IsExtension)
        {
            WebHost Param1 = new WebHost();
            object Result = CalcNewSizes(MethodRef, Param1, ProxyEntity, Relation, IsExtension);
            if (Result != null) return Result;

            // With no numeric value, the total stays at its starting value.
            return Param1.Prepares3;
        }

        protected override object RegisterEffect(object UseMask, WebHost Mutex)
        {
            // An error value is returned as it stands. Values that are neither errors nor doubles
            // leave the total unchanged.
            if (UseMask is TFlxFormulaErrorValue) return UseMask;
            if (UseMask is double) Mutex.Prepares3 += (double)UseMask;

            return null;
        }
    }
}
