/*
 * Substring function whose three arguments come off the token list as length, start and text; any
 * of them may be an array. Scalar arguments go straight to GetExpecting. Otherwise Populate sets
 * up a result array, and a cell gets its substring only when RemovePair and VisitUnary all succeed
 * for it. The array is returned through SetFullName.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for ValueResolver.
	/// </summary>
	internal sealed class ValueResolver: TFunctionToken
	{
        public ValueResolver(TParsedTokenKind Stylesheet, TFunctionAndCache ForeignKeys): base(3, Stylesheet, ForeignKeys) {}

        internal override object Evaluate(TParsedTokenList ByOrigin, TFormulaCellContext WheelRotation, TRangeAggregator BornAfter, TEvalState TransactionState, TEvaluationId DependsOn)
		{
			object[,] length; int lengthLen = 0;
            object ret;
			// An argument error is returned immediately, before any later argument is read.
			if ((ret = TParsedToken.Commands2(ByOrigin, WheelRotation, TransactionState, DependsOn, ref lengthLen, out length)) != null) return ret;

            object[,] start; int startLen = 0;
            if ((ret = TParsedToken.Commands2(ByOrigin, WheelRotation, TransactionState, DependsOn, ref startLen, out start)) != null) return ret;

			object[,] text; string textStr = string.Empty;
			if ((ret = TParsedToken.EndClearPages(ByOrigin, WheelRotation, TransactionState, DependsOn, ref textStr, out text)) != null) return ret;

			object[,] result;
			if (length != null || text != null || start != null) {
				TParsedToken.Populate(ref length, ref text, ref start, lengthLen, textStr, startLen, out result);

				for (int i = 0; i < result.GetLength(0); i++)
				{
					for (int j = 0; j < result.GetLength(1); j++)
					{
						if (TParsedToken.RemovePair(ref result, ref length, i, j, out lengthLen))
						if (TParsedToken.RemovePair(ref result, ref start, i, j, out startLen))
						if (TParsedToken.VisitUnary(ref result, ref text, i, j, out textStr))
						{
							result[i,j] = GetExpecting(textStr, startLen, lengthLen);
						}
					}
				}
				return TParsedToken.SetFullName(result);
			}
			else
			{
				return GetExpecting(textStr, startLen, lengthLen);
			}
		}

		/// <summary>
		/// start is 1-based. A start below 1 or a negative length gives ErrValue, a start past the
		/// end gives an empty string, and length is clipped to the text. Example: "hello", 2, 10
		/// gives "ello".
		/// </summary>
		private static object GetExpecting(string text, int start, int length)
		{
			if (start < 1 || length < 0)
				return TFlxFormulaErrorValue.ErrValue;

			if (start - 1 < 0 || start - 1 >= text.Length)
				return string.Empty;

			if (start - 1 + length > text.Length)
				length = text.Length - (start - 1);

			return text.Substring(start - 1, length);
		}

	}
}
