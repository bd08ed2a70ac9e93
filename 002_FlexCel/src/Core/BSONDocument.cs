/*
 * Classifies its single argument as a numeric code: 128 for a ScriptBundle and 64 for an array.
 * After ReadFile, a number or an empty value gives 1, text gives 2, a boolean gives 4, and
 * anything else, or any exception, gives 16.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class BsonDocument: TFunctionToken
	{
		internal BsonDocument(TParsedTokenKind n, TFunctionAndCache au): base(1, n, au)
		{
		}

		internal override object Evaluate(TParsedTokenList fmt, TFormulaCellContext ch, TRangeAggregator vp, TEvalState r, TEvaluationId f)
		{
			try
			{
				object val = fmt.EvaluateNext(ch, r, f);
				if (val is ScriptBundle)
					return 128d;
				if (val is Array)
					return 64d;
				val = TParsedToken.ReadFile(val, false);

				if (val is double || val == null)
					return 1d;
				if (val is string)
					return 2d;
				if (val is bool)
					return 4d;
				
				return 16d;
			}
			catch (Exception)
			{
				return 16d;
			}
		}
	}
}
