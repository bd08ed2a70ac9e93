/*
 * Evaluates normal, lognormal, exponential, Weibull, Poisson, binomial, negative binomial and
 * hypergeometric probability functions, plus a one-tailed test for a sample mean. An abstract base
 * supplies the shared static helpers: a normal cumulative routine, its Newton-refined inverse and
 * polynomial evaluators. Each Evaluate pulls its arguments one at a time with EvaluateNext and
 * returns any error value at once. It converts values through the TParsedToken helpers and rejects
 * out-of-range numbers before any arithmetic is done. For large counts the discrete functions
 * switch from direct products to walks outward from the mode, which sum relative weights and
 * normalise them. The classes declare no fields of their own, and every helper is static.
 */
using System;

namespace FlexCel.Core;

/// <summary>
/// Abstract base for the multi-argument functions below; the unary classes and SeqEnumerator also
/// call its static helpers directly.
/// </summary>
internal abstract class EditActions(int handlerName, TParsedTokenKind clauses, TFunctionAndCache viewDispatcher) : TFunctionToken(handlerName, clauses, viewDispatcher)
{
    /// <summary>
    /// Returns 2^-52, the gap between 1 and the next double; SendIntroCard treats any smaller
    /// magnitude as zero when forming x squared.
    /// </summary>
    protected static double RunTestMethod()
    {
        return Math.Pow(2.0, -52.0);
    }


/// <summary>
/// Standard normal cumulative probability of locality, by rational approximation in three ranges of
/// |x|: a ratio in x squared near zero, a ratio in |x| up to sqrt(32), and a ratio in 1/x squared
/// beyond that. The two outer ranges compute the tail below −|x| and take its complement only when
/// x is positive.
/// </summary>
internal static double SendIntroCard(double locality)
{
    double[] topNum = [2.2352520354606837, 161.02823106855587, 1067.6894854603709, 18154.98125334356, 0.06568233791820745];
    double[] topDen = [47.202581904688245, 976.0985517377767, 10260.932208618979, 45507.78933502673];
    double[] midNum = [0.39894151208813466, 8.883149794388377, 93.50665613217785, 597.2702763948002, 2494.5375852903726, 6848.190450536283, 11602.65143764735, 9842.714838383978, 1.0765576773720192E-08];
    double[] midDen = [22.266688044328117, 235.387901782625, 1519.3775994075547, 6485.558298266761, 18615.571640885097, 34900.95272114598, 38912.00328609327, 19685.429676859992];
    double[] botNum = [0.215898534057957, 0.12740116116024736, 0.022235277870649807, 0.0014216191932278934, 2.9112874951168793E-05, 0.023073441764940174];
    double[] botDen = [1.284260096144911, 0.4682382124808651, 0.06598813786892856, 0.0037823963320275824, 7.297515550839662E-05];

    // Step used in both tail ranges to split |x| into r = floor(1.6|x|)/1.6 plus a remainder.
    double rounding = 1.6;
    double invSqrt2Pi = 0.3989422804014327;
    double result = 0.0;
    try
    {
        double complement;
        double p = Math.Abs(locality);
        if (p <= 0.66291)
        {
            double xSquared = 0.0;
            // Below 2^-52 xSquared stays 0, so the ratio collapses to topNum[3]/topDen[3] and the
            // result is 0.5 plus x times that constant.
            if (p > RunTestMethod())
            {
                xSquared = locality * locality;
            }
            // Horner evaluation in x squared: it starts from topNum[4], folds in topNum[0..2] and
            // adds topNum[3] after the loop. The denominator starts at xSquared, so its leading
            // coefficient is 1.
            double numerator = topNum[4] * xSquared;
            double denominator = xSquared;
            for (int i = 0; i < 3; i++)
            {
                numerator = (numerator + topNum[i]) * xSquared;
                denominator = (denominator + topDen[i]) * xSquared;
            }
            // The term is odd in locality, so values on either side of zero sit symmetrically
            // around 0.5.
            double term = locality * (numerator + topNum[3]) / (denominator + topDen[3]);
            result = 0.5 + term;
        }
        else if (p <= Math.Sqrt(32.0))
        {
            // Same Horner pattern in |x|: midNum[8] leads, midNum[0..6] are folded in, and
            // midNum[7] is added after the loop.
            double numerator = midNum[8] * p;
            double denominator = p;
            for (int i = 0; i < 7; i++)
            {
                numerator = (numerator + midNum[i]) * p;
                denominator = (denominator + midDen[i]) * p;
            }
            double ratio = (numerator + midNum[7]) / (denominator + midDen[7]);
            // Because p² = r² + (p − r)(p + r), the two exponentials below multiply to exp(−p²/2).
            // Example p = 2: r = floor(3.2)/1.6 = 1.875, delta = 0.125 × 3.875 = 0.484375, and r²
            // + delta = 3.515625 + 0.484375 = 4.
            double rounded = Math.Floor(p * rounding) / rounding;
            double delta = (p - rounded) * (p + rounded);
            result = Math.Exp(-(rounded * rounded * 0.5)) * Math.Exp(-(delta * 0.5)) * ratio;
            complement = 1.0 - result;
            // result is the tail below −p, which is already the answer for negative input; for x =
            // 1 the answer is 1 minus the tail below −1.
            if (locality > 0.0)
            {
                result = complement;
            }
        }
        else
        {
            result = 0.0;
            // Ratio in w = 1/x²; botNum[5] leads the numerator and botNum[4] is added after the
            // loop.
            double work = 1.0 / (locality * locality);
            double numerator = botNum[5] * work;
            double denominator = work;
            for (int i = 0; i < 4; i++)
            {
                numerator = (numerator + botNum[i]) * work;
                denominator = (denominator + botDen[i]) * work;
            }
            result = work * (numerator + botNum[4]) / (denominator + botDen[4]);
            // (1/√(2π) − w·R(w)) / |x| is then scaled by exp(−x²/2), split as in the middle range.
            // Using the signed locality there gives the same squares.
            result = (invSqrt2Pi - result) / p;
            work = Math.Floor(locality * rounding) / rounding;
            double delta = (locality - work) * (locality + work);
            result = Math.Exp(-(work * work / 2.0)) * Math.Exp(-(delta / 2.0)) * result;
            complement = 1.0 - result;
            if (locality > 0.0)
            {
                result = complement;
            }
        }
    }
    catch (OverflowException)
    {
        // Arithmetic exceptions from any range give 0 instead of propagating to the formula.
        return 0.0;
    }
    catch (ArithmeticException)
    {
        return 0.0;
    }
    // Subnormal and NaN results are both returned as 0.
    if (FlxUtils.IsSubnormal(result) || double.IsNaN(result))
    {
        result = 0.0;
    }
    return result;
}


/// <summary>
/// Polynomial with coefficients in ascending order, c[0] + c[1]x + c[2]x² + …; for [1, 2, 3] at x =
/// 2 it gives 1 + 4 + 12 = 17.
/// </summary>
protected static double NormalizeY(double[] closingBracket, double usingToken)
{
    double sum = 0.0, powerX = 1.0;
    for (int i = 0; i < closingBracket.Length; i++)
    {
        sum += closingBracket[i] * powerX;
        powerX *= usingToken;
    }
    return sum;
}

/// <summary>
/// Polynomial with coefficients in descending order, so c[0] multiplies the highest power; for [1,
/// 2, 3] at x = 2 it gives 4 + 4 + 3 = 11.
/// </summary>
protected static double TestNor(double[] dbAccessor, double privacy)
{
    double sum = 0.0, powerX = 1.0;
    for (int i = dbAccessor.Length - 1; i >= 0; i--)
    {
        sum += dbAccessor[i] * powerX;
        powerX *= privacy;
    }
    return sum;
}

/// <summary>
/// Descending-order polynomial with an extra leading term of 1; for [1, 2, 3] at x = 2 it gives 11
/// + 8 = 19.
/// </summary>
protected static double ReturnBuffer(double[] disposition, double cssRule)
{
    double sum = 0.0, powerX = 1.0;
    for (int i = disposition.Length - 1; i >= 0; i--)
    {
        sum += disposition[i] * powerX;
        powerX *= cssRule;
    }
    // After the loop powerX equals x raised to the array length, which supplies that implicit
    // leading term.
    sum += powerX;
    return sum;
}

/// <summary>
/// Starting estimate for the inverse normal: a rational function of y = sqrt(−2 ln q), with both
/// coefficient arrays in ascending order.
/// </summary>
private static double TestFunctions(double parameterCount)
{
    double[] a = [
        0.099348462606,
        0.588581570495,
        0.531103462366,
        0.103537752850,
        0.0038560700634,
        ];

    double[] b = [
        -0.322232431088,
        -1.0,
        -0.342242088547,
        -0.0204231210245,
        -0.0000453642210148,
    ];


    double sign = -1.0;
    double p = parameterCount;
    // Input at most 0.5 gets a positive sign, and the logarithm is taken of 1 − input; above 0.5
    // the input is used as is, with a negative sign.
    if (parameterCount <= 0.5)
    {
        sign = 1.0;
        p = 1.0 - parameterCount;
    }

    double y = Math.Sqrt(-2.0 * Math.Log(p));
    double x = y + NormalizeY(b, y) / NormalizeY(a, y);

    return sign * x;
}

/// <summary>
/// Inverse of SendIntroCard. The probability is folded into the lower half, SendIntroCard(x) = p is
/// solved there, and the root is negated when the input was above 0.5. Example 0.975: p = 0.025,
/// the root is near −1.96, so about 1.96 is returned.
/// </summary>
internal static double RoundtripCode(double hasNestedTypes)
{
    double p = hasNestedTypes > 0.5 ? 1.0 - hasNestedTypes : hasNestedTypes;
    double x = TestFunctions(p);
    double xNew = x;
    for (int i = 0; i < 100; ++i)
    {
        // Newton step: the slope of the cumulative curve is the density exp(−x²/2)/√(2π), so f is
        // the residual divided by that slope.
        double f = (SendIntroCard(xNew) - p) / (0.3989422804014326 * Math.Exp(-0.5 * xNew * xNew));
        xNew -= f;
        // Converged once the step is below 1e-13 relative to the current root.
        if (Math.Abs(f / xNew) < 1e-13)
        {
            return (hasNestedTypes > 0.5) ? xNew = -xNew : xNew;
        }
    }
    // If 100 steps never meet the tolerance, the starting estimate is returned rather than the
    // last Newton value, with the same sign rule.
    return (hasNestedTypes > 0.5) ? -x : x;
}
}

/// <summary>
/// Normal distribution function. It reads a cumulative flag, a standard deviation, a mean and a
/// value, in that order, from the token list.
/// </summary>
internal sealed class BitAccess(TParsedTokenKind value4, TFunctionAndCache updateable) : EditActions(4, value4, updateable)
{
    internal override object Evaluate(TParsedTokenList originalObject, TFormulaCellContext msDateUtc, TRangeAggregator isValid, TEvalState currentResults, TEvaluationId quoteChar)
    {
        object eBlock = originalObject.EvaluateNext(msDateUtc, currentResults, quoteChar);
        if (eBlock is TFlxFormulaErrorValue) { return eBlock; }
        // UpdateSeats turns the first value into the flag; a value that cannot be converted gives
        // #VALUE.
        if (!TParsedToken.UpdateSeats(eBlock, out bool newNodeMess)) { return TFlxFormulaErrorValue.ErrValue; }
        object eCheckPtr1 = originalObject.EvaluateNext(msDateUtc, currentResults, quoteChar);
        if (eCheckPtr1 is TFlxFormulaErrorValue) { return eCheckPtr1; }
        if (!TParsedToken.Whitespace(eCheckPtr1, out double currentFilename, msDateUtc.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        // A zero or negative spread gives #NUM before it is used as a divisor.
        if (currentFilename <= 0) { return TFlxFormulaErrorValue.ErrNum; }
        object eDepth = originalObject.EvaluateNext(msDateUtc, currentResults, quoteChar);
        if (eDepth is TFlxFormulaErrorValue) { return eDepth; }
        if (!TParsedToken.Whitespace(eDepth, out double jobMetadataModel, msDateUtc.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        object eOffset = originalObject.EvaluateNext(msDateUtc, currentResults, quoteChar);
        if (eOffset is TFlxFormulaErrorValue) { return eOffset; }
        if (!TParsedToken.Whitespace(eOffset, out double startsToken, msDateUtc.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        // z = (value − mean) / spread; value 12, mean 10 and spread 2 give z = 1.
        double lastExpression = (startsToken - jobMetadataModel) / currentFilename;
        if (newNodeMess) { return SendIntroCard(lastExpression); }
        // Density exp(−z²/2)/(√(2π)·spread); for the example this is 0.3989/2 × exp(−0.5) ≈ 0.121.
        double eHashMask = lastExpression * lastExpression / 2;
        return 1 / Math.Sqrt(2 * Math.PI) / currentFilename * Math.Exp(-eHashMask);
    }
}

internal sealed class SaveCommand(TParsedTokenKind serverTimeout, TFunctionAndCache aThing) : TUnaryNumberFunction(serverTimeout, aThing)
{
    /// <summary>
    /// Standard normal cumulative value of the single numeric argument.
    /// </summary>
    protected override object MinusKey1(double threeSection, bool spaPackage1) { return EditActions.SendIntroCard(threeSection); }
}

/// <summary>
/// Inverse of the standard normal cumulative function. Only probabilities strictly between 0 and 1
/// are accepted, since 0 and 1 have no finite quantile.
/// </summary>
internal sealed class ViewActions(TParsedTokenKind endCharacters, TFunctionAndCache implementation) : TUnaryNumberFunction(endCharacters, implementation)
{
    protected override object MinusKey1(double battery, bool nestingLevel)
    {
        double eUnicodeLen = battery;
        if (eUnicodeLen <= 0 || eUnicodeLen >= 1) { return TFlxFormulaErrorValue.ErrNum; }
        return EditActions.RoundtripCode(eUnicodeLen);
    }
}

/// <summary>
/// Lognormal cumulative value. It reads a positive spread, a mean and a positive value, then
/// applies the normal cumulative function to (ln value − mean)/spread. With value e, mean 0 and
/// spread 1, this gives the normal cumulative value at 1, about 0.841.
/// </summary>
internal sealed class AppBarButton(int fontFamily, TParsedTokenKind dataUri, TFunctionAndCache dbHost) : EditActions(fontFamily, dataUri, dbHost)
{
    internal override object Evaluate(TParsedTokenList leftMargins, TFormulaCellContext nextInChain, TRangeAggregator isEndOfStream, TEvalState isInDesignTool, TEvaluationId topMessage)
    {
        object eLineStyle = leftMargins.EvaluateNext(nextInChain, isInDesignTool, topMessage);
        if (eLineStyle is TFlxFormulaErrorValue) { return eLineStyle; }
        if (!TParsedToken.Whitespace(eLineStyle, out double actionC, nextInChain.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        if (actionC <= 0) { return TFlxFormulaErrorValue.ErrNum; }
        object eFunction = leftMargins.EvaluateNext(nextInChain, isInDesignTool, topMessage);
        if (eFunction is TFlxFormulaErrorValue) { return eFunction; }
        if (!TParsedToken.Whitespace(eFunction, out double bindNumber, nextInChain.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        object eMaximums = leftMargins.EvaluateNext(nextInChain, isInDesignTool, topMessage);
        if (eMaximums is TFlxFormulaErrorValue) { return eMaximums; }
        if (!TParsedToken.Whitespace(eMaximums, out double wellBlockName, nextInChain.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        // A value of zero or less has no logarithm and gives #NUM.
        if (wellBlockName <= 0) { return TFlxFormulaErrorValue.ErrNum; }
        return SendIntroCard((Math.Log(wellBlockName) - bindNumber) / actionC);
    }
}

/// <summary>
/// One-tailed probability for a sample mean, 1 − Φ((mean − x)/σ·√n). σ is either given as an
/// optional extra argument or estimated from the sample itself.
/// </summary>
internal sealed class RefreshCommand(int extends, TParsedTokenKind propertyChain, TFunctionAndCache loginRequired) : EditActions(extends, propertyChain, loginRequired)
{
    internal override object Evaluate(TParsedTokenList controls, TFormulaCellContext adminDistrict, TRangeAggregator descriptor, TEvalState generator, TEvaluationId openCount)
    {
        // −1 marks σ as not given. A supplied σ must be positive, so the sign later tells the two
        // cases apart.
        double cWow = -1.0;
        if (FArgCount > 2)
        {
            object eArg3 = controls.EvaluateNext(adminDistrict, generator, openCount);
            if (eArg3 is TFlxFormulaErrorValue) { return eArg3; }
            if (!TParsedToken.Whitespace(eArg3, out cWow, adminDistrict.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
            if (cWow <= 0) { return TFlxFormulaErrorValue.ErrNum; }
        }
        object eTextMatch = controls.EvaluateNext(adminDistrict, generator, openCount);
        if (eTextMatch is TFlxFormulaErrorValue) { return eTextMatch; }
        if (!TParsedToken.Whitespace(eTextMatch, out double ePowerState, adminDistrict.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        // The value from AssignTest is passed back to FillProperties before the second evaluation,
        // which needs the same range argument again.
        int eRelations = controls.AssignTest();
        // First pass over the range yields a TValueAndCount; Value divided by Count is the sample
        // mean.
        object eCursor = controls.EvaluateNextWith(adminDistrict, Evaluator.ReadingMode, generator, openCount);
        if (eCursor is TFlxFormulaErrorValue) { return eCursor; }
        if (!(eCursor is TValueAndCount query1)) { return TFlxFormulaErrorValue.ErrValue; }
        // If the aggregator reports InsideGrip, its Custom value is returned as is.
        if (query1.InsideGrip) { return query1.Custom; }
        // An empty sample has no mean and gives #N/A.
        if (query1.Count == 0) { return TFlxFormulaErrorValue.ErrNA; }
        double serviceAddress = query1.Value / query1.Count;
        if (cWow < 0)
        {
            // Second pass gives the mean to a BoolParser aggregator. Its Value over Count − 1 is
            // taken as the variance, so fewer than two values or a zero variance gives #DIV/0!.
            controls.FillProperties(eRelations);
            object eNullable2 = controls.EvaluateNextWith(adminDistrict, new BoolParser(serviceAddress, false), generator, openCount);
            if (eNullable2 is TFlxFormulaErrorValue) { return eNullable2; }
            if (!(eNullable2 is TValueAndCount query2)) { return TFlxFormulaErrorValue.ErrValue; }
            if (query2.InsideGrip) { return query2.Custom; }
            if (query2.Count <= 1) { return TFlxFormulaErrorValue.ErrDiv0; }
            double cMaxColorRange = query2.Value / (query2.Count - 1);
            if (cMaxColorRange <= 0) { return TFlxFormulaErrorValue.ErrDiv0; }
            cWow = Math.Sqrt(cMaxColorRange);
            if (cWow <= 0) { return TFlxFormulaErrorValue.ErrDiv0; }
        }
        double inputGroup = query1.Count;
        // Example: mean 5, x 4, σ 2 and n 4 give (1/2)·√4 = 1, and 1 − Φ(1) ≈ 0.159.
        return 1 - SendIntroCard((serviceAddress - ePowerState) / cWow * Math.Sqrt(inputGroup));
    }
}

/// <summary>
/// Exponential distribution; it reads a cumulative flag, a positive rate λ and x ≥ 0.
/// </summary>
internal sealed class SingleVNode(TParsedTokenKind boolValue, TFunctionAndCache privateSetter) : EditActions(3, boolValue, privateSetter)
{
    internal override object Evaluate(TParsedTokenList droppedDups, TFormulaCellContext noSpellCheck, TRangeAggregator hasArglist, TEvalState cultureService, TEvaluationId isUnsafe)
    {

        object eIt = droppedDups.EvaluateNext(noSpellCheck, cultureService, isUnsafe);
        if (eIt is TFlxFormulaErrorValue) { return eIt; }
        if (!TParsedToken.UpdateSeats(eIt, out bool windowType)) { return TFlxFormulaErrorValue.ErrValue; }
        object eBlock = droppedDups.EvaluateNext(noSpellCheck, cultureService, isUnsafe);
        if (eBlock is TFlxFormulaErrorValue) { return eBlock; }
        if (!TParsedToken.Whitespace(eBlock, out double modifiedFiles, noSpellCheck.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        if (modifiedFiles <= 0) { return TFlxFormulaErrorValue.ErrNum; }
        object eKind = droppedDups.EvaluateNext(noSpellCheck, cultureService, isUnsafe);
        if (eKind is TFlxFormulaErrorValue) { return eKind; }
        if (!TParsedToken.Whitespace(eKind, out double channelApp, noSpellCheck.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        if (channelApp < 0) { return TFlxFormulaErrorValue.ErrNum; }
        // Cumulative 1 − e^(−λx), else density λe^(−λx); λ = 2 and x = 0.5 give 1 − e^(−1) ≈ 0.632
        // or 2e^(−1) ≈ 0.736.
        if (windowType) { return 1 - Math.Exp(-modifiedFiles * channelApp); }
        return modifiedFiles * Math.Exp(-modifiedFiles * channelApp);
    }
}

/// <summary>
/// Weibull distribution; it reads a cumulative flag, a positive scale β, a positive shape α and x ≥
/// 0.
/// </summary>
internal sealed class OrderItem(TParsedTokenKind autoScroll, TFunctionAndCache foundRoutes) : EditActions(4, autoScroll, foundRoutes)
{
    internal override object Evaluate(TParsedTokenList dateTime2, TFormulaCellContext addingSnapshot, TRangeAggregator nextMarker, TEvalState faultedReason, TEvaluationId wMajority)
    {
        object eSchema = dateTime2.EvaluateNext(addingSnapshot, faultedReason, wMajority);
        if (eSchema is TFlxFormulaErrorValue) { return eSchema; }
        if (!TParsedToken.UpdateSeats(eSchema, out bool isFocusable)) { return TFlxFormulaErrorValue.ErrValue; }
        object eTextOne2 = dateTime2.EvaluateNext(addingSnapshot, faultedReason, wMajority);
        if (eTextOne2 is TFlxFormulaErrorValue) { return eTextOne2; }
        if (!TParsedToken.Whitespace(eTextOne2, out double serviceUrl2, addingSnapshot.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        if (serviceUrl2 <= 0) { return TFlxFormulaErrorValue.ErrNum; }
        object eSiblings = dateTime2.EvaluateNext(addingSnapshot, faultedReason, wMajority);
        if (eSiblings is TFlxFormulaErrorValue) { return eSiblings; }
        if (!TParsedToken.Whitespace(eSiblings, out double ptrMode, addingSnapshot.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        if (ptrMode <= 0) { return TFlxFormulaErrorValue.ErrNum; }
        object eParent2 = dateTime2.EvaluateNext(addingSnapshot, faultedReason, wMajority);
        if (eParent2 is TFlxFormulaErrorValue) { return eParent2; }
        if (!TParsedToken.Whitespace(eParent2, out double text9, addingSnapshot.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
        if (text9 < 0) { return TFlxFormulaErrorValue.ErrNum; }
        // Cumulative 1 − exp(−(x/β)^α). With α = 1 both branches reduce to the exponential case
        // with rate 1/β.
        if (isFocusable) { return 1 - Math.Exp(-Math.Pow(text9 / serviceUrl2, ptrMode)); }
        return ptrMode / Math.Pow(serviceUrl2, ptrMode) * Math.Pow(text9, ptrMode - 1) * Math.Exp(-Math.Pow(text9 / serviceUrl2, ptrMode));
    }
}

/// <summary>
/// Poisson distribution; it reads a cumulative flag, a non-negative mean and a non-negative whole
/// count k.
/// </summary>
internal sealed class ModelDto3(TParsedTokenKind dimensions, TFunctionAndCache shouldIgnore) : EditActions(3, dimensions, shouldIgnore)
{

/// <summary>
/// Poisson probability for large inputs. It starts at the mode (int of the mean) with a relative
/// weight of 1, and walks outward in both directions using p(i)/p(i-1) = mean/i. The result is
/// normalised by the total, so no factorial or exp(-mean) is needed. Each walk stops when a weight
/// drops to 1e-12 or below. The upward walk is also capped at 100000 steps above the mode.
/// </summary>
private static double IsText(int lineTotal, double halfAnHour, bool pingWindow)
{
	double total = 0;
	double probSum = 0;
	const double epsilon = 1e-12;
	// Truncating the mean gives the starting index; mean 3.5 starts at 3.
	int start = (int)halfAnHour;

	total++;
    if (start == lineTotal) { probSum++; }
    // In cumulative mode every index below k counts as well as k itself, giving P(X ≤ k).
    if(pingWindow && start < lineTotal) { probSum++; }
    
	double quoteChar = 1.0;
	bool more = false;
	int i = start + 1;
	while(!more && i - start <= 100000)
	{
		// Up ratio p(i)/p(i−1) = mean/i; for mean 3.5 the weight at 4 is 3.5/4 = 0.875 of the
		// weight at 3.
		double pnxi = quoteChar * halfAnHour / i;
		total += pnxi;

		if (i == lineTotal) { probSum += pnxi; }
		if (pingWindow && i < lineTotal) { probSum += pnxi;}
		if (pnxi <= epsilon) {more = true; }
		quoteChar = pnxi;
		i++;
	}

	quoteChar = 1.0;
	more = false;
	i = start - 1;
	while (!more && i >= 0)
	{
		// Going down, p(i) = p(i+1)·(i+1)/mean; for mean 3.5 the weight at 2 is 3/3.5 ≈ 0.857.
		double pnxi = quoteChar * (i + 1) / halfAnHour;
		total += pnxi;

		if (i == lineTotal) { probSum += pnxi; }
		if (pingWindow && i < lineTotal) { probSum += pnxi; }
		if (pnxi <= epsilon) { more = true; }
		quoteChar = pnxi;
		i--;
	}

	return probSum / total;
}


/// <summary>
/// One Poisson term e^(−mean)·mean^k, divided by the denominator the caller supplies; the
/// cumulative loop passes k!.
/// </summary>
private static double BuildOrQuery(int isUnknownBang, double nester, double listingContext)
{
	return Math.Exp(-nester) * Math.Pow(nester, isUnknownBang) / listingContext;
}


internal override object Evaluate(TParsedTokenList valueOne, TFormulaCellContext proxyFormat, TRangeAggregator canAdd, TEvalState skipFrames, TEvaluationId isLastPage)
{
	object eItem = valueOne.EvaluateNext(proxyFormat, skipFrames, isLastPage);
	if (eItem is TFlxFormulaErrorValue) { return eItem; }
    if (!TParsedToken.UpdateSeats(eItem, out bool inputLocations)) { return TFlxFormulaErrorValue.ErrValue; }

	object ePlus = valueOne.EvaluateNext(proxyFormat, skipFrames, isLastPage);
	if (ePlus is TFlxFormulaErrorValue) { return ePlus; }
	if (!TParsedToken.Whitespace(ePlus, out double variance, proxyFormat.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
	if (variance < 0) { return TFlxFormulaErrorValue.ErrNum; }

	object eDataPtr = valueOne.EvaluateNext(proxyFormat, skipFrames, isLastPage);
	if (eDataPtr is TFlxFormulaErrorValue) { return eDataPtr; }
	// SpecTestSub converts the count to an int and supplies its own error value on failure.
	if (!TParsedToken.SpecTestSub(eDataPtr, out int emptyHash, out TFlxFormulaErrorValue eTestClass)) { return eTestClass; }
	if (emptyHash < 0) { return TFlxFormulaErrorValue.ErrNum; }
	// The walk is used when mean^k would reach about 10^290 or k exceeds 170, since 171! overflows
	// a double. Mean 100 with k 150 gives 150 × 2 = 300 ≥ 290, so it walks.
	if (emptyHash * Math.Log10(variance) >= 290 || emptyHash > 170) { return IsText(emptyHash, variance, inputLocations); }

	if (inputLocations) 
	{
		double sum = 0;
		double factorial = 1;
		// factorial holds i! when term i is added and is then raised for the next term; mean 2 and
		// k 1 sum to e^(−2)(1 + 2) ≈ 0.406.
		for (int i = 0; i <= emptyHash; i++) 
		{ 
			sum += BuildOrQuery(i, variance, factorial);
			factorial *= (i + 1);
		}
		return sum;
	}
	
	// Single term, divided by the value ClientStrings.TrySetValue3 returns for k.
	return BuildOrQuery(emptyHash, variance, ClientStrings.TrySetValue3(emptyHash));
}
}

/// <summary>
/// Binomial distribution; it reads a cumulative flag, a probability p in [0, 1], a trial count n ≥
/// 0 and a success count k in [0, n].
/// </summary>
internal sealed class Variance(TParsedTokenKind mergeLayerDown, TFunctionAndCache standalone) : EditActions(4, mergeLayerDown, standalone)
{

/// <summary>
/// Binomial probability by the same mode-centred walk as the Poisson case. It starts at floor(n·p),
/// walks up no further than n and down to 0, and stops each side at a weight of 1e-12 or less. In
/// cumulative mode it sums every index up to k.
/// </summary>
internal static double ReadSymbol(int currentVal, int createsType, double maximumLength, bool nodeProvider)
{
	double total = 0;
	double probSum = 0;
	const double epsilon = 1e-12;
	int start = (int)(createsType * maximumLength);

	total++;
	if (start == currentVal) { probSum++; }
	if (nodeProvider && start < currentVal) { probSum++; }
	
	double quoteChar = 1.0;
	bool more = false;
	int i = start + 1;
	while (!more && i <= createsType)
	{
		// Up ratio (n−i+1)p / (i(1−p)); for n = 10 and p = 0.3, start 3, the weight at 4 is
		// 7×0.3/(4×0.7) = 0.75.
		double pnxi = quoteChar * (createsType - i + 1) * maximumLength / (i * (1.0 - maximumLength));
		total += pnxi;

		if (i == currentVal) { probSum += pnxi; }
		if (nodeProvider && i < currentVal) { probSum += pnxi; }
		if (pnxi <= epsilon) { more = true; }
		quoteChar = pnxi;
		i++;
	}

	quoteChar = 1.0;
	more = false;
	i = start - 1;
	while (!more && i >= 0)
	{
		// Down ratio (i+1)(1−p) / ((n−i)p); in the same example the weight at 2 is 3×0.7/(8×0.3) =
		// 0.875.
		double pnxi = quoteChar * (i + 1) * (1.0 - maximumLength) / ((createsType - i) * maximumLength);
		total += pnxi;

		if (i == currentVal) { probSum += pnxi; }
		if (nodeProvider && i < currentVal) { probSum += pnxi; }
		if (pnxi <= epsilon) {more = true; }
		quoteChar = pnxi;
		i--;
	}

	return probSum / total;
}


/// <summary>
/// One term p^k(1−p)^(n−k), scaled by RotateZoomData.GetCurrentChar(n, k).
/// </summary>
private static double RunUpgrade(int authorizeLabel, int showError, double humidity)
{
	return RotateZoomData.GetCurrentChar(showError, authorizeLabel) * Math.Pow(humidity, authorizeLabel) * Math.Pow(1.0 - humidity, showError - authorizeLabel);
}


internal override object Evaluate(TParsedTokenList maximumSize, TFormulaCellContext requiresAmount, TRangeAggregator readerType, TEvalState refreshToken, TEvaluationId baseAddTask)
{
	double clickHandler1;
	object eKind = maximumSize.EvaluateNext(requiresAmount, refreshToken, baseAddTask);
	if (eKind is TFlxFormulaErrorValue) { return eKind; }
    if (!TParsedToken.UpdateSeats(eKind, out bool widthSpace)) { return TFlxFormulaErrorValue.ErrValue; }
    object eChildren2 = maximumSize.EvaluateNext(requiresAmount, refreshToken, baseAddTask);
    if (eChildren2 is TFlxFormulaErrorValue) { return eChildren2; }
    if (!TParsedToken.Whitespace(eChildren2, out clickHandler1, requiresAmount.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
    if (clickHandler1 < 0 || clickHandler1 > 1) { return TFlxFormulaErrorValue.ErrNum; }
    object eAttributes = maximumSize.EvaluateNext(requiresAmount, refreshToken, baseAddTask);
    if (eAttributes is TFlxFormulaErrorValue) { return eAttributes; }
    if (!TParsedToken.SpecTestSub(eAttributes, out int spacingExpressions, out TFlxFormulaErrorValue textMsg)) { return textMsg; }
    if (spacingExpressions < 0) { return TFlxFormulaErrorValue.ErrNum; }
    object ePop = maximumSize.EvaluateNext(requiresAmount, refreshToken, baseAddTask);
    if (ePop is TFlxFormulaErrorValue) { return ePop; }
    if (!TParsedToken.SpecTestSub(ePop, out int panopticResult, out TFlxFormulaErrorValue locationText)) { return locationText; }
    if (panopticResult < 0 || panopticResult > spacingExpressions) { return TFlxFormulaErrorValue.ErrNum; }

    // At 1030 or more trials the normalised walk replaces the direct product.
    if (spacingExpressions >= 1030) { return ReadSymbol(panopticResult, spacingExpressions, clickHandler1, widthSpace); }

    // Cumulative mode adds the direct terms for 0 through k.
    if (widthSpace) 
	{
		double context = 0;
		for (int i = 0; i <= panopticResult; i++) 
		{
			context += RunUpgrade(i, spacingExpressions, clickHandler1);
		}
		return context;
    }

    return RunUpgrade(panopticResult, spacingExpressions, clickHandler1);
}
}

/// <summary>
/// Negative binomial point probability; it reads a probability p in [0, 1], a count r ≥ 1 and a
/// count f ≥ 0.
/// </summary>
internal sealed class SeqEnumerator(int attendee, TParsedTokenKind textResource, TFunctionAndCache checkout) : EditActions(attendee, textResource, checkout)
{

/// <summary>
/// p^r(1−p)^f scaled by RotateZoomData.GetCurrentChar(f + r − 1, r − 1).
/// </summary>
private static double GetOnUnix(int showSpaces, int nextChar, double numberToSkip)
{
	return RotateZoomData.GetCurrentChar(showSpaces + nextChar - 1, nextChar - 1) * Math.Pow(numberToSkip, nextChar) * Math.Pow(1.0 - numberToSkip, showSpaces);
}

internal override object Evaluate(TParsedTokenList leafChildren, TFormulaCellContext attributeType, TRangeAggregator maxServerCount, TEvalState defaultTag, TEvaluationId repeatcount)
{
	object eChildren = leafChildren.EvaluateNext(attributeType, defaultTag, repeatcount);
	if (eChildren is TFlxFormulaErrorValue) { return eChildren; }
	if (!TParsedToken.Whitespace(eChildren, out double currentFilename, attributeType.Dates1904)) { return TFlxFormulaErrorValue.ErrValue; }
	if (currentFilename < 0 || currentFilename > 1) { return TFlxFormulaErrorValue.ErrNum; }

	object eLeftMargins = leafChildren.EvaluateNext(attributeType, defaultTag, repeatcount);
	if (eLeftMargins is TFlxFormulaErrorValue) { return eLeftMargins; }
	if (!TParsedToken.SpecTestSub(eLeftMargins, out int recordBatchSize, out TFlxFormulaErrorValue mouldEmpty)) { return mouldEmpty; }
	if (recordBatchSize < 1) { return TFlxFormulaErrorValue.ErrNum; }

	object eEndpointMap = leafChildren.EvaluateNext(attributeType, defaultTag, repeatcount);
	if (eEndpointMap is TFlxFormulaErrorValue) { return eEndpointMap; }
	if (!TParsedToken.SpecTestSub(eEndpointMap, out int everyValue, out TFlxFormulaErrorValue eTypeArgs2)) { return eTypeArgs2; }
	if (everyValue < 0) { return TFlxFormulaErrorValue.ErrNum; }

	// When f + r − 1 reaches 1030, the value is found instead as the walked binomial chance of r −
	// 1 successes in f + r − 1 trials, times p.
	if (everyValue + recordBatchSize - 1 >= 1030) 
	{
        double cMaxColorRange = Variance.ReadSymbol(recordBatchSize - 1, everyValue + recordBatchSize - 1, currentFilename, false);
        return cMaxColorRange * currentFilename;
    }

	return GetOnUnix(everyValue, recordBatchSize, currentFilename);
}
}

/// <summary>
/// Hypergeometric point probability; it reads a population size N, two counts in [0, N] and a count
/// k.
/// </summary>
internal sealed class OperationBase(int isGroupJoin, TParsedTokenKind innerScheduler, TFunctionAndCache businessPhones) : EditActions(isGroupJoin, innerScheduler, businessPhones)
{
    /// <summary>
    /// Walk form for large populations, with no cumulative mode. The start is
    /// theImage·parentItem/canExecute, computed in long so the product cannot overflow int; for
    /// example 300 × 100 / 2000 gives 15.
    /// </summary>
    internal static double TestWrite(int allStreams, int parentItem, int theImage, int canExecute)
	{
		double total = 0;
		double probSum = 0;
		const double epsilon = 1e-12;
		int start = (int)((long)theImage * parentItem / canExecute);

		total++;
		if (start == allStreams) { probSum++; }

		double quoteChar = 1.0;
		bool more = false;
		int i = start + 1;
		while (!more && i <= theImage)
		{
			// Up ratio (parentItem − i + 1)(theImage − i + 1) / (i·(canExecute − parentItem −
			// theImage + i)); the walk stops at theImage.
			double pnxi = quoteChar * (parentItem - i + 1.0) * (theImage - i + 1.0) / (i * (double)(canExecute - parentItem - theImage + i));
			total += pnxi;

			if (i == allStreams) { probSum += pnxi; }
			if (pnxi <= epsilon) { more = true; }
			quoteChar = pnxi;
			i++;
		}

		quoteChar = 1.0;
		more = false;
		i = start - 1;
		while (!more && i >= 0)
		{
			// The down ratio is the reciprocal of the up ratio taken at i + 1.
			double pnxi = quoteChar * (i + 1.0) * (canExecute - parentItem - theImage + i + 1.0) / ((double)(parentItem - i) * (theImage - i));
			total += pnxi;

			if (i == allStreams) { probSum += pnxi; }
			if (pnxi <= epsilon) { more = true; }
			quoteChar = pnxi;
			i--;
		}

		return probSum / total;
	}


	/// <summary>
	/// Direct form: the product of two GetCurrentChar values, divided by GetCurrentChar(isCustom,
	/// isForwardRef).
	/// </summary>
	private static double WriteDocument(int varCallsites, int isForwardRef, int listenPort, int isCustom)
    {
        return RotateZoomData.GetCurrentChar(listenPort, varCallsites) * RotateZoomData.GetCurrentChar(isCustom - listenPort, isForwardRef - varCallsites) / RotateZoomData.GetCurrentChar(isCustom, isForwardRef);
    }


    internal override object Evaluate(TParsedTokenList balance, TFormulaCellContext gearboxratios, TRangeAggregator isChildContext, TEvalState semicolonToken, TEvaluationId relevantFormat)
    {
        object eTypeArgs2 = balance.EvaluateNext(gearboxratios, semicolonToken, relevantFormat);
        if (eTypeArgs2 is TFlxFormulaErrorValue) { return eTypeArgs2; }
        if (!TParsedToken.SpecTestSub(eTypeArgs2, out int serviceBaseUrl, out TFlxFormulaErrorValue currentAttr)) { return currentAttr; }
        if (serviceBaseUrl < 0) { return TFlxFormulaErrorValue.ErrNum; }

        object eAttributes2 = balance.EvaluateNext(gearboxratios, semicolonToken, relevantFormat);
        if (eAttributes2 is TFlxFormulaErrorValue) { return eAttributes2; }
        if (!TParsedToken.SpecTestSub(eAttributes2, out int rpcRouting, out TFlxFormulaErrorValue actionBag)) { return actionBag; }
        if (rpcRouting < 0 || rpcRouting > serviceBaseUrl) { return TFlxFormulaErrorValue.ErrNum; }

        object eThorough2 = balance.EvaluateNext(gearboxratios, semicolonToken, relevantFormat);
        if (eThorough2 is TFlxFormulaErrorValue) { return eThorough2; }
        if (!TParsedToken.SpecTestSub(eThorough2, out int debugPort, out TFlxFormulaErrorValue becomeIdleEvent)) { return becomeIdleEvent; }
        if (debugPort < 0 || debugPort > serviceBaseUrl) { return TFlxFormulaErrorValue.ErrNum; }

        object eTestArgsEndOne = balance.EvaluateNext(gearboxratios, semicolonToken, relevantFormat);
        if (eTestArgsEndOne is TFlxFormulaErrorValue) { return eTestArgsEndOne; }
        if (!TParsedToken.SpecTestSub(eTestArgsEndOne, out int sequenceIndex, out TFlxFormulaErrorValue eThrough)) { return eThrough; }
        // k must lie between max(0, debugPort − N + rpcRouting) and the smaller of the two counts;
        // any other k is impossible and gives #NUM.
        if (sequenceIndex < 0 || sequenceIndex > Math.Min(debugPort, rpcRouting) || sequenceIndex < Math.Max(0, debugPort - serviceBaseUrl + rpcRouting)) { return TFlxFormulaErrorValue.ErrNum; }

        // From a population of 1030 upward, the walk replaces the three-factor ratio.
        if (serviceBaseUrl >= 1030) { return TestWrite(sequenceIndex, debugPort, rpcRouting, serviceBaseUrl); }

        return WriteDocument(sequenceIndex, debugPort, rpcRouting, serviceBaseUrl);
    }
}
