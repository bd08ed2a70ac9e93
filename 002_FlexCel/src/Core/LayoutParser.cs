/*
 * Finds the 1-based position of one string inside another with a case-sensitive ordinal search, as
 * FIND does, and returns #VALUE! when there is no match. When more than two arguments were given,
 * the optional start position is read first, so operands come off the list last-first; the text
 * searched comes next, then the text sought.
 */
using System;
namespace FlexCel.Core
{
    /// <summary>
    /// This is a instance for the Id_Find function.
    /// </summary>
    internal sealed class LayoutParser : TFunctionToken
    {
        internal LayoutParser(int realArgCount, TParsedTokenKind args, TFunctionAndCache function): base(realArgCount, args, function)
        {	
		}

        internal override object Evaluate(TParsedTokenList calcInfo, TFormulaCellContext cell, TRangeAggregator info, TEvalState cellText, TEvaluationId key)
        {
            int start;
            if (this.FArgCount > 2)
            {
                object oStartNum = calcInfo.EvaluateNext(cell, cellText, key);
                if (oStartNum is TFlxFormulaErrorValue) return oStartNum;
                TFlxFormulaErrorValue error;
                if (!TParsedToken.ApplyInputType(oStartNum, out start, out error)) return error;
            }
            else
                start = 1;

            object objWithinText = calcInfo.EvaluateNext(cell, cellText, key);
            if (objWithinText is TFlxFormulaErrorValue) return objWithinText;
            string withinText = ReactiveList.ValueToText(TParsedToken.TryRead(objWithinText));

            object objStrToFind = calcInfo.EvaluateNext(cell, cellText, key);
            if (objStrToFind is TFlxFormulaErrorValue) return objStrToFind;
            string strToFind = ReactiveList.ValueToText(TParsedToken.TryRead(objStrToFind));

            // Start may run from 1 to the length plus one. For "abc", a start of 4 is accepted and
            // 5 gives #VALUE!.
            if (start - 1 < 0 || start - 1 > withinText.Length) return TFlxFormulaErrorValue.ErrValue;
            // An empty search string matches at start itself, so searching "abc" from start 4 for
            // "" returns 4.
            if (strToFind.Length == 0) return start;

            int res = withinText.IndexOf(strToFind, start - 1, StringComparison.Ordinal);

            // IndexOf is 0-based, so one is added. Finding "c" in "abcabc" from start 4 searches
            // from index 3, finds 5 and returns 6.
            if (res >= 0)
                return res + 1;

            return TFlxFormulaErrorValue.ErrValue;
        }

    }
}
