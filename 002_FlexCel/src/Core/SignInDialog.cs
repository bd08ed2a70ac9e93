/*
 * Extracts a substring from a 1-based start and a character count, as MID does, element by element
 * when any operand is an array. The count is read first, then the start, then the text, and each
 * may be a scalar or an array. If any array was found, Populate builds a result grid and each cell
 * gets IsDotNet of its own three values. Otherwise the scalars go straight to IsDotNet.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// This is a instance for the MID function.
    /// </summary>
    internal sealed class SignInDialog : TFunctionToken
    {
        public SignInDialog(TParsedTokenKind args, TFunctionAndCache function): base(3, args, function)
        {	
        }

        internal override object Evaluate(TParsedTokenList calcInfo, TFormulaCellContext cell, TRangeAggregator info, TEvalState cellText, TEvaluationId key)
        {
            object[,] numchars = null;
            object[,] startAts = null;
            object[,] strings = null;
            int numChar = 0;
            object errVal = TParsedToken.Commands2(calcInfo, cell,  cellText, key, ref numChar, out numchars);
            if (errVal != null) return errVal;

            int startAt = 0;
            errVal = TParsedToken.Commands2(calcInfo, cell,  cellText, key, ref startAt, out startAts);
            if (errVal != null) return errVal;

            string strVal = string.Empty;
            errVal = TParsedToken.ForceSync(calcInfo, cell,  cellText, key, ref strVal, out strings);
            if (errVal != null) return errVal;

            if (numchars != null || strings != null || startAts != null)
            {
                object[,] ret;
                TParsedToken.Populate(ref numchars, ref strings, ref startAts, numChar, strVal, startAt, out ret);
                for (int r = 0; r < ret.GetLength(0); r++)
                    for (int c = 0; c < ret.GetLength(1); c++)
                        if (TParsedToken.RemovePair(ref ret, ref numchars, r, c, out numChar) && TParsedToken.RemovePair(ref ret, ref startAts, r, c, out startAt) && TParsedToken.Validate(ref ret, ref strings, r, c, out strVal))
                            ret[r, c] = IsDotNet(strVal, startAt, numChar);

                return TParsedToken.SetFullName(ret);
            }

            return IsDotNet(strVal, startAt, numChar);
        }

        /// <summary>
        /// A start below 1 or a negative count gives #VALUE!, a start past the end gives an empty
        /// string, and a count running past the end is clipped. For "hello" with start 4 and count
        /// 10, 3 + 10 exceeds 5, so the count becomes 2 and the result is "lo".
        /// </summary>
        private static object IsDotNet(string s, int startAt, int numChars)
        {
            if (startAt < 1 || numChars < 0) return TFlxFormulaErrorValue.ErrValue;
            if (startAt - 1 < 0 || startAt - 1 >= s.Length) return string.Empty;
            if (startAt - 1 + numChars > s.Length) numChars = s.Length - (startAt-1);
            return s.Substring(startAt - 1, numChars);
        }

    }
}
