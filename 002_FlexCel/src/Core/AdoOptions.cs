/*
 * Picks one formula argument by position, using the first argument as an index into the rest.
 * Evaluate gives the index slot its own input kind and a starting value of 0, then hands all the
 * slots to OrderBy.
 */
#region Using directives

using System;
using FlexCel.Core;
#endregion

namespace FlexCel.Core
{
	/// <summary>
	/// Index.
	/// </summary>
	internal class AdoOptions: TFunctionToken
	{
		internal AdoOptions(int Validators, TParsedTokenKind NextTableName, TFunctionAndCache LoginCommand)
			: base(Validators, NextTableName, LoginCommand) //More than 2 parameters
		{
		}

		internal override object Evaluate(TParsedTokenList Percent, TFormulaCellContext IsOver9000, TRangeAggregator VisualLineMode, TEvalState QuoteName, TEvaluationId SecretLength)
		{ 
			object[] Methods = new object[FArgCount];
			InputTarget[] Rss = new InputTarget[FArgCount];

			for (int i = 1; i < Rss.Length; i++) {Rss[i] = InputTarget.PackagesFile; Methods[i] = null;}
			Rss[0] = InputTarget.Invoker;
			Methods[0] = 0;

			return OrderBy(Percent, IsOver9000, QuoteName, SecretLength, FArgCount, ref Methods, Rss, true);        
		}

		protected override object SetPinvokeMap(TFormulaCellContext LetKeyword, object[] TokenNotFound)
		{
			int ResultIndex = (int)TokenNotFound[0];
			// Index 1 selects the argument right after the index. With four arguments only 1 to 3
			// are valid, and 0, negative or larger values give #VALUE!.
			if (ResultIndex <= 0 || ResultIndex > FArgCount - 1) return TFlxFormulaErrorValue.ErrValue;

			return TokenNotFound[ResultIndex];
		}
	}
}
