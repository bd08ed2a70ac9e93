/*
 * Evaluates a function that reads a flag code from 0 to 7 and a selector. It turns the flag code
 * into three switches on a fresh state object from oc.Redraw, then hands both to TestFSync.
 */
namespace FlexCel.Core;

internal sealed class MongoGridFS : NewsSkill
{
    internal MongoGridFS(int readOnly, TParsedTokenKind scm, TFunctionAndCache authServer)
        : base(readOnly, scm, authServer, 2, false, false)
    {
    }

    internal override object Evaluate(TParsedTokenList scj, TFormulaCellContext mg, TRangeAggregator gi, TEvalState oc, TEvaluationId ogm)
    {
        // The list position is saved so that FillProperties can restore it after the skip and the
        // two reads below.
        var qz = scj.AssignTest();
        // Each argument slot from CurrentTotal up to FArgCount must be skipped; if the list runs
        // out first, the result is #N/A.
        for (var i = CurrentTotal; i < FArgCount; i++)
        {
            if (!scj.Retrieve())
            {
                return TFlxFormulaErrorValue.ErrNA;
            }
        }

        var isType1 = scj.EvaluateNext(mg, oc, ogm);
        if (isType1 is TFlxFormulaErrorValue) return isType1;
        if (!TParsedToken.ApplyInputType(isType1, out var inputType1, out var err1))
        {
            return err1;
        }
        if (inputType1 < 0 || inputType1 > 7)
        {
            return TFlxFormulaErrorValue.ErrValue;
        }
        var isType2 = scj.EvaluateNext(mg, oc, ogm);
        if (isType2 is TFlxFormulaErrorValue) return isType2;
        if (!TParsedToken.ApplyInputType(isType2, out var inputType2, out var err2))
        {
            return err2;
        }
        scj.FillProperties(qz);
        var xv = oc.Redraw();
        // The flag code works as three bits: 5 gives TotalCount false, Markers true and
        // CurrentMembers false.
        xv.TotalCount = inputType1 <= 3;
        xv.Markers = inputType1 is 1 or 3 or 5 or 7;
        xv.CurrentMembers = inputType1 is 2 or 3 or 6 or 7;
        // A selector above 19 gives #VALUE!.
        if (inputType2 > 19) return TFlxFormulaErrorValue.ErrValue;
        return TestFSync(scj, mg, oc, ref ogm, inputType2, xv);

    }
}
