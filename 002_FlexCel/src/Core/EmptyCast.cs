/*
 * Joins any number of arguments into one text. Evaluate prepares one slot per argument and lets
 * DeployElevated fill them; SetPinvokeMap then turns each value into text with
 * ReactiveList.ValueToText and appends them with no separator.
 */
using FlexCel.Core;

namespace FlexCel.Core 
{
	internal sealed class EmptyCast:TFunctionToken
	{
		internal EmptyCast(int HadErrors, TParsedTokenKind SourerceId, TFunctionAndCache Guard):base(HadErrors, SourerceId, Guard){}
		
		internal override object Evaluate(TParsedTokenList NormalColor, TFormulaCellContext Param2, TRangeAggregator Param3, TEvalState Param4, TEvaluationId Id)
		{
			object[] FuncParams = new object[FArgCount];
			ChainPredicate[] Ret = new ChainPredicate[FArgCount];

			// Each slot gets the Color kind and an empty-text default before DeployElevated fills
			// it.
			for (int i = 0; i < Ret.Length; i = checked(i + 1))
			{
				Ret[i] = ChainPredicate.Color;
				FuncParams[i] = string.Empty;
			}

			return DeployElevated(NormalColor, Param2, Param4, Id, FArgCount, ref FuncParams, Ret, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext TrimTo, object[] AbsoluteUrl)
		{
			string[] Values=new string[AbsoluteUrl.Length];
			for (int i=0; i < Values.Length; i=checked(i+1))
			{
				Values[i]= ReactiveList.ValueToText(AbsoluteUrl[i]);
			}

			System.Text.StringBuilder ret= new System.Text.StringBuilder();
			for(int i = 0; i < Values.Length; i=checked(i+1))
			{
				ret.Append(Values[i]);
			}
			return  ret.ToString();
		}
	}
}
