/*
 * Exponential distribution: reads a cumulative flag, a rate and x, and returns 1 - e^(-rate*x) or
 * the density rate*e^(-rate*x).
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for LeafEnum.
	/// </summary>
	internal sealed class LeafEnum: Article
	{
		internal LeafEnum(TParsedTokenKind Member3, TFunctionAndCache BodyHandler): base(3, Member3, BodyHandler){}


		/// <summary>
		/// Arguments come off the token list in that order. An argument error is returned as is, a
		/// value that won't convert gives ErrValue, and a rate &lt;= 0 or a negative x gives
		/// ErrNum. Example: rate 2 and x 0.5 give 1 - e^-1, about 0.632, or 2e^-1, about 0.736.
		/// </summary>
		internal override object Evaluate(TParsedTokenList FormKey, TFormulaCellContext NestedStruct, TRangeAggregator LogToConsole, TEvalState Delete, TEvaluationId NullObject)
		{
            bool CumulativeDensity;
            object err3 = FormKey.EvaluateNext(NestedStruct, Delete, NullObject);
            if (err3 is TFlxFormulaErrorValue) return err3;
            if (!TParsedToken.UpdateSeats(err3, out CumulativeDensity)) return TFlxFormulaErrorValue.ErrValue;


            double theta;
            object err = FormKey.EvaluateNext(NestedStruct, Delete, NullObject);
            if (err is TFlxFormulaErrorValue) return err;
            if (!TParsedToken.Whitespace(err, out theta, NestedStruct.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (theta <= 0) return TFlxFormulaErrorValue.ErrNum;

			double x;
			object err1 = FormKey.EvaluateNext(NestedStruct, Delete, NullObject);
            if (err1 is TFlxFormulaErrorValue) return err1;
			if (!TParsedToken.Whitespace(err1, out x, NestedStruct.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (x < 0) return TFlxFormulaErrorValue.ErrNum;
			

			if (CumulativeDensity)
			{
				return 1d-Math.Exp(-theta*x);
			}
			else
			{
				return theta*Math.Exp(-theta*x);
			}
		}
	}
}
