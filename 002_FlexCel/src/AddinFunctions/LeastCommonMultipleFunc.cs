/*
 * Folds a stream of numbers into one integer result: each value is floored, the first becomes the
 * running value and later ones are combined with it through the abstract GetTodosHtml. Startup
 * combines by greatest common divisor and PrivateSetter by least common multiple built on that
 * divisor. A negative value or one above 2^53 poisons the result for good, and reading
 * ResourceFiles before any value gives #NUM.
 */
using System;

using FlexCel.Core;

namespace FlexCel.AddinFunctions;

internal abstract class SetChannel : IUserDefinedFunctionAggregator
{
    private double EsLeft;
    private bool LeftBound;
    private bool DataFlowTasks;

    public bool Process(double TotalParagraphs, out TFlxFormulaErrorValue error)
    {
        error = TFlxFormulaErrorValue.ErrNA;
        if (TotalParagraphs < 0)
        {
            DataFlowTasks = true;
        }
        // Above 2^53 a double can no longer hold every integer exactly, so flooring and remainders
        // would be off.
        if (TotalParagraphs < 0 || TotalParagraphs > Math.Pow(2, 53))
        {
            DataFlowTasks = true;
        }

        if (DataFlowTasks) return true;
        if (LeftBound)
        {
            EsLeft = GetTodosHtml(EsLeft, Math.Floor(TotalParagraphs));
        }
        else
        {
            EsLeft = Math.Floor(TotalParagraphs);
            LeftBound = true;
        }

        return true;
    }

    public object ResourceFiles
    {
        get
        {
            // With no values processed LeftBound is still false, so the result is #NUM rather than
            // 0.
            if (DataFlowTasks || !LeftBound) return TFlxFormulaErrorValue.ErrNum;

            return EsLeft;
        }
    }

    protected abstract double GetTodosHtml(double Operator, double Addresses);
}

internal class Startup : SetChannel
{
    protected override double GetTodosHtml(double Operator, double Addresses) => GetFolder(Operator, Addresses);

    internal static double GetFolder(double IsPublic, double JoinExpression)
    {
        // Euclid's method by remainders: for 12 and 18, 18 % 12 = 6, then 12 % 6 = 0, and the loop
        // ends returning 6.
        while (IsPublic != 0 && JoinExpression != 0)
        {
            if (IsPublic > JoinExpression)
            {
                IsPublic %= JoinExpression;
            }
            else
            {
                JoinExpression %= IsPublic;
            }
        }

        // If either input starts at 0 the loop does not run and the other input is returned, so
        // GCD(0, 7) is 7.
        if (IsPublic == 0)
        {
            return JoinExpression;
        }

        return IsPublic;
    }
}

internal class PrivateSetter : SetChannel
{
    protected override double GetTodosHtml(double ServerTimeout, double Symbols)
    {
        double esc = Startup.GetFolder(ServerTimeout, Symbols);
        // The divisor is 0 only when both inputs are 0, which returns 0 instead of dividing 0 by
        // 0.
        if (esc == 0) return 0;
        // For 12 and 18 the divisor is 6, so the result is 12 * 18 / 6 = 36.
        return ServerTimeout * Symbols / esc;
    }
}
