/*
 * Evaluates each argument in order and returns true when at least one value reads as true,
 * checking array arguments element by element; the first error, or any value
 * TParsedToken.UpdateSeats cannot convert, ends the call.
 */
namespace FlexCel.Core
{
    internal sealed class NewInitialize : TFunctionToken
    {
        internal NewInitialize(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite)
        {}

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            // Starts false, so with no arguments the result is false; finding a true value does
            // not stop the loop, so a later error is still returned.
            bool anyTrue = false;
            for (int i = 0; i < FArgCount; i++)
            {
                object r = editLine.EvaluateNextWith(lParams, NamingRule.Resume, appDir, PageContext);
                if (r is TFlxFormulaErrorValue) return r;

                if (r is object[,] rarr)
                {
                    for (int ai = 0; ai < rarr.GetLength(0); ai++)
                    {
                        for (int aj = 0; aj < rarr.GetLength(1); aj++)
                        {
                            if (rarr[ai, aj] is TFlxFormulaErrorValue err) return err;
                            // An element UpdateSeats rejects makes the whole call #VALUE!.
                            if (!TParsedToken.UpdateSeats(rarr[ai, aj], out bool infoCount)) return TFlxFormulaErrorValue.ErrValue;
                            if (infoCount) anyTrue = true;
                        }
                    }
                }
                else
                {
                    if (!TParsedToken.UpdateSeats(r, out bool scanPoint)) return TFlxFormulaErrorValue.ErrValue;
                    anyTrue |= scanPoint;
                }
            }
            return anyTrue;
        }
    }
}
