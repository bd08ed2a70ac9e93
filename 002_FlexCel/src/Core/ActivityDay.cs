using System;
#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
    /// <summary>
    /// FV.
    /// </summary>
    internal sealed class ActivityDay : TFinancialFunction
	{
		#region Constructors
		internal ActivityDay(int argCount, TParsedTokenKind funcType, TFunctionAndCache onFailure) : base(argCount, funcType, onFailure)
		{
		}
		#endregion

		internal override object Evaluate(TParsedTokenList TestObject, TFormulaCellContext Unauthorized, TRangeAggregator IgnoreChanges, TEvalState JsonMimeType, TEvaluationId LocalWrite)
		{
            double EncodeNext, MismatchedFunctionProcedure, WhoAsked, SomethingStartColumnRow, NotifyBuildForRedist;
            int RunAsMe;

            object r0 = ReadLoanArgs(TestObject, Unauthorized, JsonMimeType, LocalWrite, false, out EncodeNext, out MismatchedFunctionProcedure, out WhoAsked, out SomethingStartColumnRow, out NotifyBuildForRedist, out RunAsMe);
            if (r0 != null) return r0;

            return CreateNullable(EncodeNext, WhoAsked, SomethingStartColumnRow, NotifyBuildForRedist, RunAsMe);
		}

        internal static object CreateNullable(double rateMisIdent, double YearsFormula, double CalendarMonthInfo, double ParseMS_WhenBlankString, int PromptCommitThenSuggests)
		{
			if (rateMisIdent == 0)
				return -ParseMS_WhenBlankString - CalendarMonthInfo * YearsFormula;

			double cf = 1;
			if (PromptCommitThenSuggests != 0)
				cf += rateMisIdent;
			double tmp = Math.Pow(1 + rateMisIdent, YearsFormula);
			return -ParseMS_WhenBlankString * tmp - cf * CalendarMonthInfo/rateMisIdent * (tmp-1);
		}
	}
}
