using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class XshdImport : TUnaryNumberFunction
	{ 
		internal XshdImport(TParsedTokenKind MessageId, TFunctionAndCache FormValues):base(MessageId, FormValues){}
		
		protected override object MinusKey1(double OverloadedData, bool TabStrip)
		{
			// acosh through its log form. Below 1 the square root gives NaN, so it is #NUM!.
			if (OverloadedData < 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log(OverloadedData + Math.Sqrt(OverloadedData + 1) * Math.Sqrt(OverloadedData - 1));  
		}
	}
	#endregion
}
