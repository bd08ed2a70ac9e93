/*
 * Repeats a text a given number of times, as REPT does. The count is read first and the text
 * second, and errors in either are returned unchanged.
 */
using System.Text;
namespace FlexCel.Core
{
    /// <summary>
    /// This is a instance for the Id_Rept function
    /// </summary>
    internal sealed class TrackWrapper : TFunctionToken
    {
        internal TrackWrapper(TParsedTokenKind args, TFunctionAndCache function): base(2, args, function)
        {	
        }

        internal override object Evaluate(TParsedTokenList calcInfo, TFormulaCellContext cell, TRangeAggregator info, TEvalState cellText, TEvaluationId key)
        {
            object orepeatNumber = calcInfo.EvaluateNext(cell, cellText, key);
            if (orepeatNumber is TFlxFormulaErrorValue) return orepeatNumber;

            TFlxFormulaErrorValue error;
            int repeatNumber;
            if (!TParsedToken.ApplyInputType(orepeatNumber, out repeatNumber, out error)) return error;
            // Zero repeats is allowed and yields an empty string; only a negative count fails.
            if (repeatNumber < 0) return TFlxFormulaErrorValue.ErrValue;

            object oText = calcInfo.EvaluateNext(cell, cellText, key);
            if (oText is TFlxFormulaErrorValue) return oText;
            string txt = ReactiveList.ValueToText(oText);

            // The product is computed as a long so that a huge count cannot wrap an int. Results
            // longer than 32767 characters are rejected: "ab" repeated 16384 times is 32768
            // characters and gives #VALUE!, while 16383 times passes.
            if ((long)txt.Length * repeatNumber > 32767)
                return TFlxFormulaErrorValue.ErrValue;

            StringBuilder ret = new StringBuilder(txt.Length * repeatNumber + 1);
            for (int i = 0; i < repeatNumber; i++)
                ret.Append(txt);

            return ret.ToString();

        }
    }
}
