using System;

using FlexCel.Core;
#if(WPF)
using System.Windows;
#else
#endif




namespace FlexCel.Core
{
	internal sealed class Customer : SymWriter
	{
	
		internal Customer(TParsedTokenKind TestContext, TFunctionAndCache Bootstrapper):
			base(TestContext, Bootstrapper)
		{}
		
		internal override object Evaluate(TParsedTokenList BindByName, TFormulaCellContext IndentEnumBody, TRangeAggregator OAuthTokens, TEvalState CairoColor, TEvaluationId Adjustments)
		{
			double n, sumx, sumy, sumxy, sumxSq, sumySq;
			object ret = RemoveItemAt(BindByName, IndentEnumBody, CairoColor, Adjustments, out n, out sumx, out sumy,out sumxy, out sumxSq, out sumySq);
			if (ret != null) return ret;

			if (sumx == 0 || sumy == 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			double res = sumxy*sumxy/sumx/sumy;

			if (double.IsInfinity(res) || double.IsNaN(res)) return TFlxFormulaErrorValue.ErrNum;
			return res;
		}
	}


	internal sealed class ObjectDef : SymWriter
	{

				internal ObjectDef(TParsedTokenKind StartDate, TFunctionAndCache ButtonText):
			base(StartDate, ButtonText)
		{}

		internal override object Evaluate(TParsedTokenList IconFile, TFormulaCellContext CompileUnits, TRangeAggregator SomeString, TEvalState AllNames,
            TEvaluationId UtcInstance)
		{
			double n, sumx, sumy, sumxy, sumxSq, sumySq;
			object ret = RemoveItemAt(IconFile, CompileUnits, AllNames, UtcInstance, out n, out sumx, out sumy,out sumxy, out sumxSq, out sumySq);
			if (ret != null) return ret;

			if (sumx == 0 || sumy == 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			double res = sumxy/Math.Sqrt(sumx*sumy);

			if (double.IsInfinity(res) || double.IsNaN(res)) return TFlxFormulaErrorValue.ErrNum;

			return res;
		}
	}
}
