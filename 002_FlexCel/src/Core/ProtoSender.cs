/*
 * Parses arguments and computes depreciation for worksheet financial functions. Each Evaluate
 * pulls its arguments with EvaluateNext, starting from the last one: an optional trailing argument
 * (month or factor) is read first, then ReadPIMapping reads period, life, salvage and cost and
 * returns an error object or null. TimerData computes a fixed-rate declining balance with a
 * prorated first year, MvxWpfSetup a factor-based declining balance, GlobalData sum-of-years'
 * digits and BinderKiller straight-line. TFinancialFunction gives loan functions the same
 * last-to-first reading.
 */
using System;

namespace FlexCel.Core;

internal abstract class V1Loader(
    int argumentCount,
    TParsedTokenKind node,
    TFunctionAndCache authority)
    : TFunctionToken(argumentCount, node, authority)
{
    /// <summary>
    /// Reads the four shared arguments from last to first, so a caller must already have consumed
    /// any later optional argument. It returns null when all four convert to numbers. Otherwise it
    /// returns the argument's own error, or ErrValue for a non-numeric value. With checkSigns it
    /// also returns ErrNum for period ≤ 0 or a negative life or salvage. Cost is never sign-checked
    /// here. Out values not yet read when it fails stay 0.
    /// </summary>
    protected object ReadPIMapping(
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TEvalState proxy,
        TEvaluationId watcher,
        bool checkSigns,
        out double period,
        out double life,
        out double salvage,
        out double cost)
    {
        period = 0d;
        life = 0d;
        salvage = 0d;
        cost = 0d;
        // Period exists only with four or more arguments; with three, as in BinderKiller, it stays
        // 0 and is not checked.
        if (FArgCount >= 4)
        {
            var periodArg = format.EvaluateNext(orderLine, proxy, watcher);
            if (periodArg is TFlxFormulaErrorValue periodError)
                return periodError;

            if (!TParsedToken.Whitespace(periodArg, out period, orderLine.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            if (checkSigns && period <= 0)
                return TFlxFormulaErrorValue.ErrNum;
        }

        var lifeArg = format.EvaluateNext(orderLine, proxy, watcher);
        if (lifeArg is TFlxFormulaErrorValue lifeError)
            return lifeError;

        if (!TParsedToken.Whitespace(lifeArg, out life, orderLine.Dates1904))
            return TFlxFormulaErrorValue.ErrValue;

        if (checkSigns && life < 0)
            return TFlxFormulaErrorValue.ErrNum;

        var salvageArg = format.EvaluateNext(orderLine, proxy, watcher);
        if (salvageArg is TFlxFormulaErrorValue salvageError)
            return salvageError;

        if (!TParsedToken.Whitespace(salvageArg, out salvage, orderLine.Dates1904))
            return TFlxFormulaErrorValue.ErrValue;

        if (checkSigns && salvage < 0)
            return TFlxFormulaErrorValue.ErrNum;

        var costArg = format.EvaluateNext(orderLine, proxy, watcher);
        if (costArg is TFlxFormulaErrorValue costError)
            return costError;

        if (!TParsedToken.Whitespace(costArg, out cost, orderLine.Dates1904))
            return TFlxFormulaErrorValue.ErrValue;

        return null;
    }
}

/// <summary>
/// Declining-balance depreciation at a fixed rate derived from cost, salvage and life, with an
/// optional month count (default 12) for the first year.
/// </summary>
internal sealed class TimerData : V1Loader
{
    internal TimerData(
        int argumentCount,
        TParsedTokenKind node,
        TFunctionAndCache authority) : base(argumentCount, node, authority)
    {
    }

    internal override object Evaluate(
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TRangeAggregator boxedCast,
        TEvalState proxy,
        TEvaluationId watcher)
    {
        var month = 12;

        if (FArgCount > 4)
        {
            var monthArg = format.EvaluateNext(orderLine, proxy, watcher);
            if (monthArg is TFlxFormulaErrorValue monthError)
                return monthError;

            // SpecTestSub converts the month to an integer and supplies its own error when it
            // cannot.
            if (!TParsedToken.SpecTestSub(monthArg, out month, out var parseError))
                return parseError;

            if (month is < 1 or > 12)
                return TFlxFormulaErrorValue.ErrNum;
        }

        var error = ReadPIMapping(format, orderLine, proxy, watcher, true, out var period, out var life, out var salvage, out var cost);
        if (error != null)
            return error;

        if (cost < 0)
            return TFlxFormulaErrorValue.ErrNum;

        // The period is truncated, and a fraction below 1 counts as period 1; for example, 2.7
        // becomes 2 and 0.5 becomes 1.
        var periodIndex = (int)period;

        if (periodIndex == 0)
            periodIndex = 1;

        // A partial first year (month below 12) leaves a partial extra year, so period may reach
        // life + 1; with month 12 it may only reach life. With life 5, month 6 allows period 6,
        // but month 12 does not.
        if (periodIndex > life + 1 || (month == 12 && periodIndex > life))
            return TFlxFormulaErrorValue.ErrNum;

        // Zero cost returns 0 before TestEditGreen, which divides salvage by cost.
        if (cost == 0)
            return 0d;

        var result = TestEditGreen(cost, salvage, life, periodIndex, month);
        return result;
    }

    private static object TestEditGreen(
        double cost,
        double salvage,
        double life,
        int period,
        int month)
    {
        // The rate is rounded to three decimals: cost 1000, salvage 100 and life 5 give 1 −
        // 0.1^0.2 ≈ 1 − 0.631 = 0.369.
        var rate = Math.Round(1d - Math.Pow(salvage / cost, 1d / life), 3);
        // The first year is prorated by month/12; with month 12 and the figures above it is 369.
        var depreciation = cost * rate * month / 12d;
        var total = depreciation;

        // Each later full year applies the rate to the book value left, cost − total. The loop
        // stops at life, so a period of life + 1 is handled below. For period 2 above: (1000 −
        // 369) × 0.369 ≈ 232.84.
        for (var i = Math.Min(period, (int)life); i > 1; i--)
        {
            depreciation = (cost - total) * rate;
            total += depreciation;
        }

        // The year after life takes the remaining (12 − month) months of the rate, balancing the
        // prorated first year.
        if (period > (int)life)
            depreciation = (cost - total) * rate * (12 - month) / 12d;

        return depreciation;
    }
}

/// <summary>
/// Declining-balance depreciation whose yearly rate is factor/life (factor defaults to 2.0),
/// limited so the book value does not fall below salvage.
/// </summary>
internal sealed class MvxWpfSetup(
    int argumentCount,
    TParsedTokenKind node,
    TFunctionAndCache authority)
    : V1Loader(argumentCount, node, authority)
{
    internal override object Evaluate(
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TRangeAggregator boxedCast,
        TEvalState proxy,
        TEvaluationId watcher)
    {
        var factor = 2.0;

        if (FArgCount > 4)
        {
            var factorArg = format.EvaluateNext(orderLine, proxy, watcher);
            if (factorArg is TFlxFormulaErrorValue factorError)
                return factorError;

            if (!TParsedToken.Whitespace(factorArg, out factor, orderLine.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            if (factor <= 0)
                return TFlxFormulaErrorValue.ErrNum;
        }

        var error = ReadPIMapping(format, orderLine, proxy, watcher, true, out var period, out var life, out var salvage, out var cost);
        if (error != null)
            return error;

        if (cost < 0)
            return TFlxFormulaErrorValue.ErrNum;

        // Unlike TimerData, the period may not exceed life, and a fractional period is used as it
        // is.
        if (period > life)
            return TFlxFormulaErrorValue.ErrNum;

        if (cost == 0)
            return 0d;

        var result = GetJobDetail(cost, salvage, life, period, factor);
        return result;
    }

    /// <summary>
    /// The charge for a period is factor/life times the book value at its start, where that book
    /// value is cost × ((life − factor)/life)^(period − 1).
    /// </summary>
    private static object GetJobDetail(
        double cost,
        double salvage,
        double life,
        double period,
        double factor)
    {
        // A factor of the life or more (a rate factor/life of 100% or more) writes off the whole
        // depreciable amount in the first period.
        if (factor >= life)
        {
            if (period > 1)
                return 0d;

            return cost - salvage;
        }

        // Any period up to 1 is the first period: it takes cost × factor / life, capped at cost −
        // salvage.
        if (period <= 1)
            return Math.Min(cost * factor / life, cost - salvage);

        var remainingRate = (life - factor) / life;
        var depreciation = factor * cost / life * Math.Pow(remainingRate, period - 1d);
        // excess is salvage minus the book value left after this period; when positive, the charge
        // is cut so the book value ends at salvage. With cost 1000, salvage 100, life 5, factor 2
        // and period 2, the ratio is 0.6 and the charge is 400 × 0.6 = 240. The excess is 100 −
        // 360 < 0, so 240 stands.
        var excess = -cost * Math.Pow(remainingRate, period) + salvage;

        if (excess > 0)
            depreciation -= excess;

        // Once earlier periods have reached salvage, the cut can exceed the charge and the result
        // is clamped to 0. With salvage 300 in the example above, period 4 gives 86.4 − 170.4, so
        // the result is 0.
        if (depreciation >= 0)
            return depreciation;

        return 0d;
    }
}

/// <summary>
/// Sum-of-years'-digits depreciation that always reads exactly four arguments.
/// </summary>
internal sealed class GlobalData(TParsedTokenKind node, TFunctionAndCache authority)
    : V1Loader(4, node, authority)
{
    internal override object Evaluate(
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TRangeAggregator boxedCast,
        TEvalState proxy,
        TEvaluationId watcher)
    {
        var error = ReadPIMapping(format, orderLine, proxy, watcher, true, out var period, out var life, out var salvage, out var cost);
        if (error != null)
            return error;

        // Because period must be positive and life non-negative, this also rejects life 0, so life
        // × (life + 1) in ProcessBundles is never zero.
        if (period > life)
            return TFlxFormulaErrorValue.ErrNum;

        if (cost == 0 && salvage == 0)
            return 0d;

        var result = ProcessBundles(cost, salvage, life, period);
        return result;
    }

    /// <summary>
    /// Period p of life n gets n − p + 1 of the n(n + 1)/2 digit total. Cost 1000, salvage 100,
    /// life 5 and period 1 give 900 × 5 × 2 / 30 = 300.
    /// </summary>
    private static object ProcessBundles(double cost, double salvage, double life, double period)
        => (cost - salvage) * (life - period + 1) * 2 / (life * (life + 1));
}

/// <summary>
/// Straight-line depreciation from cost, salvage and life.
/// </summary>
internal sealed class BinderKiller(TParsedTokenKind node, TFunctionAndCache authority)
    : V1Loader(3, node, authority)
{
    internal override object Evaluate(
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TRangeAggregator boxedCast,
        TEvalState proxy,
        TEvaluationId watcher)
    {
        // Sign checks are off, so negative cost, salvage or life pass through; with three
        // arguments no period is read.
        var error = ReadPIMapping(format, orderLine, proxy, watcher, false, out var period, out var life, out var salvage, out var cost);
        if (error != null)
            return error;

        var result = IocConstruct(cost, salvage, life);
        return result;
    }

    private static object IocConstruct(
        double cost,
        double salvage,
        double life)
    {
        if (life == 0)
            return TFlxFormulaErrorValue.ErrDiv0;

        // Cost 1000, salvage 100 and life 5 give 180 per period.
        return (cost - salvage) / life;
    }
}

/// <summary>
/// Base for loan functions; it supplies ReadLoanArgs to its subclasses.
/// </summary>
internal abstract class TFinancialFunction(
    int argumentCount,
    TParsedTokenKind node,
    TFunctionAndCache authority)
    : TFunctionToken(argumentCount, node, authority)
{
    /// <summary>
    /// Reads rate, the optional period, period count, present value, and the optional future value
    /// and payment type, from last to first. hasPeriod shifts the optional thresholds by one: with
    /// a period, type needs six arguments and future value five; without one, they need five and
    /// four. Returns null on success, otherwise the argument's error, ErrValue or ErrNum.
    /// </summary>
    protected object ReadLoanArgs(
        TParsedTokenList format,
        TFormulaCellContext orderLine,
        TEvalState proxy,
        TEvaluationId watcher,
        bool hasPeriod,
        out double rate,
        out double period,
        out double periodCount,
        out double presentValue,
        out double futureValue,
        out int paymentType)
    {
        rate = 0;
        periodCount = 0;
        presentValue = 0;
        futureValue = 0;
        paymentType = 0;
        period = 0;

        var periodOffset = hasPeriod ? 1 : 0;

        if (FArgCount >= 5 + periodOffset)
        {
            var typeArg = format.EvaluateNext(orderLine, proxy, watcher);
            if (typeArg is TFlxFormulaErrorValue typeError)
                return typeError;

            if (!TParsedToken.TryHandleChar(typeArg, out var typeValue, orderLine.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            // Any non-zero type, negative ones included, becomes 1; otherwise it stays 0.
            if (typeValue != 0)
                paymentType = 1;
        }

        if (FArgCount >= 4 + periodOffset)
        {
            var futureValueArg = format.EvaluateNext(orderLine, proxy, watcher);
            if (futureValueArg is TFlxFormulaErrorValue futureValueError)
                return futureValueError;

            if (!TParsedToken.Whitespace(futureValueArg, out futureValue, orderLine.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
        }

        var presentValueArg = format.EvaluateNext(orderLine, proxy, watcher);
        if (presentValueArg is TFlxFormulaErrorValue presentValueError)
            return presentValueError;

        if (!TParsedToken.Whitespace(presentValueArg, out presentValue, orderLine.Dates1904))
            return TFlxFormulaErrorValue.ErrValue;

        var periodCountArg = format.EvaluateNext(orderLine, proxy, watcher);
        if (periodCountArg is TFlxFormulaErrorValue periodCountError)
            return periodCountError;

        if (!TParsedToken.Whitespace(periodCountArg, out periodCount, orderLine.Dates1904))
            return TFlxFormulaErrorValue.ErrValue;

        if (hasPeriod)
        {
            var periodArg = format.EvaluateNext(orderLine, proxy, watcher);
            if (periodArg is TFlxFormulaErrorValue periodError)
                return periodError;

            if (!TParsedToken.Whitespace(periodArg, out period, orderLine.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            // Period count has already been read, so the bound is known here. Period must be above
            // 0 and below periodCount + 1: with 12 periods, 12.5 passes but 13 does not.
            if (period <= 0 || period >= periodCount + 1)
                return TFlxFormulaErrorValue.ErrNum;
        }

        var rateArg = format.EvaluateNext(orderLine, proxy, watcher);
        if (rateArg is TFlxFormulaErrorValue rateError)
            return rateError;

        if (!TParsedToken.Whitespace(rateArg, out rate, orderLine.Dates1904))
            return TFlxFormulaErrorValue.ErrValue;

        return null;
    }
}
