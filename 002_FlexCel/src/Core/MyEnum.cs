/*
 * Base for two-argument text functions that take a text and a whole count. Evaluate sets defaults
 * of empty text and 1 with the kinds Color and HttpMethods and lets DeployElevated fill the slots;
 * SetPinvokeMap then passes the values to the subclass's HasColumn.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal abstract class MyEnum:TFunctionToken
	{
		internal abstract object HasColumn(string Bodies, int SecretType);
		
		protected MyEnum(int ThisParentId, TParsedTokenKind DistLine, TFunctionAndCache Words):base(ThisParentId, DistLine, Words){}
	
		internal override object Evaluate(TParsedTokenList Conditions, TFormulaCellContext SkillIds, TRangeAggregator SubType, TEvalState IsTrue, TEvaluationId EmailHash)
		{
			object[] FuncParams = new object[2];
			FuncParams[0] = string.Empty;
			FuncParams[1] = 1;
			return  DeployElevated(Conditions, SkillIds, IsTrue, EmailHash, FArgCount, ref FuncParams, new ChainPredicate[]{ChainPredicate.Color, ChainPredicate.HttpMethods}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext AboutMe, object[] NElectrons)
		{
			// The casts rely on DeployElevated having stored a string and an int in the two slots.
			return HasColumn((string)NElectrons[0], (int)NElectrons[1]);
		}
	}
}
