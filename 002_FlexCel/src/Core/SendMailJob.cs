/*
 * Returns percentile or quartile values from a numeric list, either inclusive or exclusive of its
 * ends. The fraction, being the last argument, is read first, then the list. A fraction array
 * produces an array of results, one per cell. EditableTail maps quartile numbers to fractions,
 * checks their range and interpolates linearly between adjacent list entries.
 */
namespace FlexCel.Core;

/// <summary>
/// Lookup95 selects quartile numbers instead of fractions, and SchedThread selects the exclusive
/// method; two arguments are always read.
/// </summary>
internal sealed class SendMailJob(
    TParsedTokenKind node,
    TFunctionAndCache authority,
    bool lookup95,
    bool schedThread)
    : TFunctionToken(2, node, authority)
{
    internal bool Lookup95 = lookup95;
    internal bool SchedThread = schedThread;

    internal override object Evaluate(
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TRangeAggregator boxedCast,
        TEvalState proxy,
        TEvaluationId watcher) =>
        OnDeleted(Lookup95, SchedThread, format, orderLine, proxy, watcher);

    internal static object OnDeleted(
        bool useQuartile,
        bool exclusive,
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TEvalState proxy,
        TEvaluationId watcher)
    {
        var fraction = 0.0;
        object[,] fractionArray;
        // Without fills either the scalar fraction or fractionArray; a non-null return is an error
        // and is passed back.
        var error = TParsedToken.Without(format, orderLine, proxy, watcher, ref fraction, out fractionArray);
        if (error != null)
            return error;

        var list = ObjChain2.FakeMessages(format, orderLine, proxy, watcher, 1);
        if (list is TFlxFormulaErrorValue errorValue)
            return errorValue;

        if (list is not ListComparer values)
            return TFlxFormulaErrorValue.ErrNA;

        if (fractionArray != null)
        {
            var results = new object[fractionArray.GetLength(0), fractionArray.GetLength(1)];
            for (var row = 0; row < results.GetLength(0); row++)
            for (var col = 0; col < results.GetLength(1); col++)
                if (TParsedToken.CharLeft(ref results, ref fractionArray, row, col, out fraction, orderLine.Dates1904))
                    results[row, col] = EditableTail(useQuartile, exclusive, values, fraction);

            return TParsedToken.SetFullName(results);
        }

        return EditableTail(useQuartile, exclusive, values, fraction);
    }

    private static object EditableTail(
        bool useQuartile,
        bool exclusive,
        ListComparer values,
        double fraction)
    {
        if (useQuartile)
        {
            // ApplyInputType turns the quartile into an integer; a failure gives ErrNum, and only
            // 0 to 4 map to fractions.
            if (!TParsedToken.ApplyInputType(fraction, out var quart, out _))
                return TFlxFormulaErrorValue.ErrNum;

            switch (quart)
            {
                case 0:
                    fraction = 0;
                    break;
                case 1:
                    fraction = .25;
                    break;
                case 2:
                    fraction = .5;
                    break;
                case 3:
                    fraction = .75;
                    break;
                case 4:
                    fraction = 1;
                    break;
                default:
                    return TFlxFormulaErrorValue.ErrNum;
            }
        }

        if (fraction < 0 || fraction > 1)
            return TFlxFormulaErrorValue.ErrNum;

        // Exclusive mode rejects the ends and any fraction outside 1/(n + 1) to n/(n + 1); with 3
        // values that range is 0.25 to 0.75.
        if (exclusive)
            if (fraction is 0 or 1)
                return TFlxFormulaErrorValue.ErrNum;

        double position;
        if (exclusive)
        {
            if (fraction < 1.0 / (values.CopiedFiles + 1))
                return TFlxFormulaErrorValue.ErrNum;

            if (fraction > 1.0 * values.CopiedFiles / (values.CopiedFiles + 1))
                return TFlxFormulaErrorValue.ErrNum;

            // With n = 3 and fraction 0.5, the exclusive position is 4 × 0.5 − 1 = 1, so values[1]
            // is returned exactly.
            position = (values.CopiedFiles + 1) * fraction - 1;
        }
        else
            position = (values.CopiedFiles - 1) * fraction;

        // index is the truncated position. Inclusive with n = 5 and fraction 0.3 gives position
        // 1.2, so the result is values[1] + 0.2 × (values[2] − values[1]).
        var index = (int)position;
        // The last entry, reached by fraction 1 in inclusive mode, has no next value to
        // interpolate with, so it is returned as is.
        if (index == values.CopiedFiles - 1)
            return values[index];

        return values[index] + (position - index) * (values[index + 1] - values[index]);
    }
}
