/*
 * Logical negation of one argument. Errors pass through, and arrays are negated cell by cell via
 * DrawShadow. Scalars are converted with UpdateSeats, and a value it cannot convert gives #VALUE!.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class LeafOneMethod: TFunctionToken
	{
		internal LeafOneMethod(TParsedTokenKind HasLeading,  TFunctionAndCache HasClientConf):base(1, HasLeading, HasClientConf){}

		#region Methods
		internal override object Evaluate(TParsedTokenList Windows10, TFormulaCellContext Windows11, TRangeAggregator Linux, TEvalState Mac, TEvaluationId Js)
		{
			object[,] jobAttribute;
			object[,] scope;

			// Only one argument is read, which matches the count of 1 passed to the base.
			object Glass = Windows10.EvaluateNext(Windows11, Mac, Js);
			if (Glass is TFlxFormulaErrorValue)
				return (TFlxFormulaErrorValue)Glass;
			

			if (TParsedToken.SetMode(Glass, out scope, out jobAttribute))
			{
				for (int Destination = 0; Destination < scope.GetLength(0); Destination++)
					for (int ClientName = 0; ClientName < scope.GetLength(1); ClientName++)
					{
						bool JmTm;
						// Cells for which DrawShadow returns false keep whatever value scope
						// already held.
						if (TParsedToken.DrawShadow(ref scope, ref jobAttribute, Destination, ClientName, out JmTm))
							scope[Destination, ClientName] = !JmTm;
					}

				return TParsedToken.SetFullName(scope);
			}

			bool SmartSearch;
			if (!TParsedToken.UpdateSeats(Glass, out SmartSearch))
				return TFlxFormulaErrorValue.ErrValue;

			return !SmartSearch;
		}
		#endregion
	}
	#endregion

}
