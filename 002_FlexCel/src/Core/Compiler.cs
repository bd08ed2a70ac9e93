/*
 * Returns the value with the longest run of equal adjacent entries in a numeric list built from
 * the formula's arguments, or ErrNA when no value repeats; Evaluate passes its argument count to
 * StartUndoGroup, which collects the list and hands it to PopPosition.
 */
namespace FlexCel.Core;

internal sealed class Compiler(
    int argumentCount,
    TParsedTokenKind node,
    TFunctionAndCache authority)
    : TFunctionToken(argumentCount, node, authority)
{
    internal override object Evaluate(
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TRangeAggregator boxedCast,
        TEvalState proxy,
        TEvaluationId watcher) =>
        StartUndoGroup(FArgCount, format, orderLine, proxy, watcher);

    internal static object StartUndoGroup(
        int argumentCount,
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TEvalState proxy,
        TEvaluationId watcher)
    {
        var list = ObjChain2.FakeMessages(format, orderLine, proxy, watcher, argumentCount);
        if (list is TFlxFormulaErrorValue errorValue)
            return errorValue;

        if (list is not ListComparer values)
            return TFlxFormulaErrorValue.ErrNA;

        return PopPosition(values);
    }

    private static object PopPosition(ListComparer values)
    {
        // A list of zero or one entries cannot hold a repeat.
        if (values.CopiedFiles <= 1)
            return TFlxFormulaErrorValue.ErrNA;

        var bestCount = 0;
        double bestValue = 0;

        var index = 0;
        while (index < values.CopiedFiles)
        {
            var runLength = 1;
            while (index + runLength < values.CopiedFiles && values[index + runLength] == values[index])
                runLength++;

            // Strict greater-than keeps the earliest run on a tie: for 1, 2, 2, 3, 3 the runs of 2
            // and of 3 both have length 2, so 2 is kept.
            if (runLength > bestCount)
            {
                bestCount = runLength;
                bestValue = values[index];
            }

            index += runLength;
        }

        // bestCount stays 1 when no two adjacent entries are equal, so there is no mode.
        if (bestCount <= 1)
            return TFlxFormulaErrorValue.ErrNA;

        return bestValue;
    }
}
