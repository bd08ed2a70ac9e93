/*
 * Evaluates a formula function from two values. The first must be an integer from 0 to 7, and its
 * bits set three flags on a fresh evaluation state. The second, at most 19, is passed with that
 * state to IsGeneral.
 */
namespace FlexCel.Core
{
    internal sealed class BaseSource : StorageMessage
    {
        internal BaseSource(int tokenKind, TParsedTokenKind kind, TFunctionAndCache args) : base(tokenKind, kind, args, 2, false, false) { }

        internal override object Evaluate(TParsedTokenList exec, TFormulaCellContext context, TRangeAggregator rowResults, TEvalState culture, TEvaluationId locale)
        {
            // The cursor is saved here so it can be restored once the two values below have been
            // read.
            int current = exec.CreateRule();

			// Arguments from TargetHost up to FArgCount are stepped over without being evaluated;
			// a failed step gives #N/A.
			for (int i = TargetHost; i < FArgCount; i++)
			{
			    if (!exec.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
			}
			
			object refArray = exec.EvaluateNext(context, culture, locale);
			if (refArray is TFlxFormulaErrorValue) return refArray;

		    int row;
		    TFlxFormulaErrorValue err; 
			if (!TParsedToken.ApplyRectangle(refArray, out row, out err)) return err;
			if (row < 0 || row > 7) return TFlxFormulaErrorValue.ErrValue;

			object value = exec.EvaluateNext(context, culture, locale);
			if (value is TFlxFormulaErrorValue) return value;

			int col;
			if (!TParsedToken.ApplyRectangle(value, out col, out err)) return err;

			exec.FillProperties(current);
			TEvalState nfs = culture.UpdateTemplate();
			// Each flag reads one bit of row. For example, 6 gives EdgeStatus false, Placeholder
			// false and Foreground true.
			nfs.EdgeStatus = row <= 3;
			nfs.Placeholder = row == 1 || row == 3 || row == 5 || row == 7;
			nfs.Foreground = row == 2 || row == 3 || row == 6 || row == 7;

			if (col > 19) return TFlxFormulaErrorValue.ErrValue;
			return IsGeneral(exec, context, culture, ref locale, col, nfs);
        }
    }
}
