/*
 * Evaluates numeric worksheet functions over formula arguments. Each class overrides Evaluate, or
 * a hook its base class calls, and returns a double, an array or a TFlxFormulaErrorValue such as
 * ErrNum, ErrDiv0 or ErrNA. The moment-style statistics read the same argument list up to three
 * times: they save the position with AssignTest and pass it to FillProperties before each later
 * pass. The paired-data classes share BreakOrigin.TestQuery, whose counts, means and centred sums
 * each subclass turns into one regression figure. The order-statistic classes collect values
 * through EventExpr.RegisterCore into an MsSqlDialect and index it by position, and the
 * depreciation classes read their inputs through ReadPIMapping.
 */
using System;
namespace FlexCel.Core
{
    /// <summary>
    /// Chi-square over a grid of values. Each cell contributes (actual - expected)² / expected
    /// through SetError.
    /// </summary>
    internal sealed class TimerType : MvxViewModel
    {
        /// <summary>
        /// Passes a constant 2 to the base, where most classes here pass their argument count, and
        /// true as the final flag.
        /// </summary>
        internal TimerType(TParsedTokenKind DownVotes, TFunctionAndCache RatingsCount)
            : base(2, DownVotes, RatingsCount, true)
        {
        }

        /// <summary>
        /// Returns its input unchanged, so this hook leaves every value as it is.
        /// </summary>
        protected override double DependsOnIis(double ItemChanged)
        {
            return ItemChanged;
        }

        /// <summary>
        /// Per-cell term with AllTasks as the divisor. For example, AllTasks 4 and Denominator 6
        /// give (6 - 4)² / 4 = 1. An AllTasks of 0 yields infinity or NaN here rather than an error
        /// value.
        /// </summary>
        protected override double SetError(double AllTasks, double Denominator)
        {
            return (Denominator - AllTasks) * (Denominator - AllTasks) / AllTasks;
        }

        /// <summary>
        /// SetOffset fills the value grid and its mask, the unmasked values are totalled, the
        /// degrees of freedom follow from the grid shape, and Schedule.GetValidTypes combines the
        /// two into the result.
        /// </summary>
        internal override object Evaluate(TParsedTokenList PresetBorder, TFormulaCellContext HasPath, TRangeAggregator PhotoId, TEvalState AppVirtualPath, TEvaluationId NoInlining)
        {
            // SetOffset fills both arrays through ref, and the arrays are read only after it
            // returns no error.
            double[,] xv = null; bool[,] mask = null;

            object err = SetOffset(PresetBorder, HasPath, AppVirtualPath, NoInlining, ref mask, ref xv);
            if (err != null) return err;

            // n is the sum of xv over the cells whose mask entry is false; masked cells add
            // nothing.
            double n = 0;
            int rows = xv.GetLength(0);
            int cols = xv.GetLength(1);

            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    if (!mask[r, c])
                    {
                        n += xv[r, c];
                    }
                }

            // A total that overflowed cannot be used as the statistic. A total of zero (every
            // actual value equal to its expected one) has probability 1.
            if (double.IsInfinity(n)) return TFlxFormulaErrorValue.ErrDiv0;
            if (n == 0 && (rows > 1 || cols > 1)) return 1.0;

            // Degrees of freedom for a grid with at least two rows and two columns, e.g. 3 rows by
            // 4 columns gives 2 * 3 = 6. The branches below replace it for a single row or column,
            // where this product would be 0.
            double df = (rows - 1) * (cols  - 1);

            if (rows <= 1)
            {
                // A single row uses cols - 1, e.g. 1 by 5 gives 4. A 1 by 1 grid returns ErrNA
                // even when its total is 0, because the zero check above needs more than one cell.
                if (cols > 1) df = cols - 1; else return TFlxFormulaErrorValue.ErrNA;
            }
            else if (cols <= 1)
            {
                // A single column with several rows uses rows - 1.
                df = (rows - 1);
            }

            // Both df and the total are halved before the call, and the result is returned only if
            // it is finite and not NaN.
            double test = Schedule.GetValidTypes(df / 2, (double)n /2);
            if (double.IsInfinity(test) || double.IsNaN(test)) return TFlxFormulaErrorValue.ErrNum;

            return test;
        }
    }

    internal sealed class FakeModel : HookProc
    {

        internal FakeModel(int MarkerBrush, TParsedTokenKind IsNonVariant, TFunctionAndCache AssignmentsId)
            : base(MarkerBrush, IsNonVariant, AssignmentsId)
        {

        }

        internal override object Evaluate(TParsedTokenList ScriptArgs, TFormulaCellContext RoutePattern, TRangeAggregator InputProperty, TEvalState ShowToDoList, TEvaluationId Visibility)
        {
            // Saved list position. FillProperties(hist) is called with it before each later pass,
            // so all three passes start from the same point in the arguments.
            int hist = ScriptArgs.AssignTest();
#pragma warning disable IDE0059
            // First pass gives the total and count of the values, from which the mean used by the
            // later passes is formed. When InsideGrip is set, m1.Custom holds the value to return,
            // such as an error met while reading.
            TValueAndCount m1 = AbortCopy(FArgCount, ScriptArgs, RoutePattern, Evaluator.ShouldEmbedUrl, ShowToDoList, Visibility, false);
            if (m1.InsideGrip) return m1.Custom;
            // At least four values are needed because the final formula divides by n - 1, n - 2
            // and n - 3.
            if (m1.Count <= 3) return TFlxFormulaErrorValue.ErrDiv0;

            double mean = m1.Value / m1.Count;
            double n = m1.Count;

            ScriptArgs.FillProperties(hist);
            // Second pass sums terms about the mean through BoolParser, and that sum over Count -
            // 1 becomes s2. A zero sum would make s2 zero and the last division undefined, so it
            // returns ErrDiv0 first.
            TValueAndCount m2 = AbortCopy(FArgCount, ScriptArgs, RoutePattern, new BoolParser(mean, false), ShowToDoList, Visibility, false);
            if (m2.InsideGrip) return m2.Custom;
            if (m2.Count <= 1) return TFlxFormulaErrorValue.ErrDiv0;
            if (m2.Value == 0) return TFlxFormulaErrorValue.ErrDiv0;
            double s2 = m2.Value / (m2.Count - 1);

            ScriptArgs.FillProperties(hist);
            // Third pass gives SpritedCss the mean and 4; its sum is used as the fourth-order term
            // m4.
            TValueAndCount m4 = AbortCopy(FArgCount, ScriptArgs, RoutePattern, new SpritedCss(mean, false, 4), ShowToDoList, Visibility, false);
            if (m4.InsideGrip) return m4.Custom;
#pragma warning restore IDE0059
            // Bias-corrected excess kurtosis: n(n+1)/((n-1)(n-2)(n-3)) * m4/s2² -
            // 3(n-1)²/((n-2)(n-3)). Example with n = 4: the first factor is 20/6, and the
            // subtracted term is 3 * 9 / (2 * 1) = 13.5.
            return n * (n + 1) / (n - 1) / (n - 2) / (n - 3) * m4.Value / (s2 * s2) - 3 * (n - 1) * (n - 1) / (n - 2) / (n - 3);
        }

        
    }

    internal sealed class LeafRefSym : HookProc
    {
        internal LeafRefSym(int RawDocument, TParsedTokenKind RewriteHtml, TFunctionAndCache StartMode)
            : base(RawDocument, RewriteHtml, StartMode)
        {

        }

        internal override object Evaluate(TParsedTokenList TypeInstance, TFormulaCellContext NameSuffix, TRangeAggregator InstructFile, TEvalState ConnectionType, TEvaluationId SetIsSpecified)
        {
            // Saved list position, passed to FillProperties before each later pass, as in
            // FakeModel.
            int hist = TypeInstance.AssignTest();
#pragma warning disable IDE0059
            TValueAndCount m1 = AbortCopy(FArgCount, TypeInstance, NameSuffix, Evaluator.ShouldEmbedUrl, ConnectionType, SetIsSpecified, false);
            if (m1.InsideGrip) return m1.Custom;
            // Three values minimum, because the result divides by n - 2.
            if (m1.Count <= 2) return TFlxFormulaErrorValue.ErrDiv0;

            double mean = m1.Value / m1.Count;
            double n = m1.Count;

            TypeInstance.FillProperties(hist);
            TValueAndCount m2 = AbortCopy(FArgCount, TypeInstance, NameSuffix, new BoolParser(mean, false), ConnectionType, SetIsSpecified, false);
            if (m2.InsideGrip) return m2.Custom;
            if (m2.Count <= 1) return TFlxFormulaErrorValue.ErrDiv0;
            if (m2.Value == 0) return TFlxFormulaErrorValue.ErrDiv0;
            // s3 is the square root of the BoolParser sum over Count - 1, the same quantity
            // FakeModel uses as s2 before the root.
            double s3 = Math.Sqrt(m2.Value / (m2.Count - 1));

            TypeInstance.FillProperties(hist);
            // Passes 3 to SpritedCss where FakeModel passes 4, and the sum is used as the
            // third-order term.
            TValueAndCount m4 = AbortCopy(FArgCount, TypeInstance, NameSuffix, new SpritedCss(mean, false, 3), ConnectionType, SetIsSpecified, false);
            if (m4.InsideGrip) return m4.Custom;
#pragma warning restore IDE0059
            // Adjusted skewness n/((n-1)(n-2)) * m3/s3³. For example, n = 3 gives the factor 3 /
            // (2 * 1) = 1.5.
            return n / (n - 1) / (n - 2) * m4.Value / (s3 * s3 * s3);
        } 

       
    }

    internal sealed class Booking : Article
    {
        /// <summary>
        /// Takes three arguments, read in order by successive EvaluateNext calls.
        /// </summary>
        internal Booking(TParsedTokenKind ActivityType, TFunctionAndCache FullNames)
            : base(3, ActivityType, FullNames)
        {

        }


        internal override object Evaluate(TParsedTokenList BehaviorType, TFormulaCellContext DbAccessor, TRangeAggregator BuilderStack, TEvalState CurrentExtents, TEvaluationId TypeToValidate)
        {
            // An error in the first argument passes through; otherwise SpecTestSub must turn it
            // into an integer df of at least 1.
            object k1Raw = BehaviorType.EvaluateNext(DbAccessor, CurrentExtents, TypeToValidate);
            if (k1Raw is TFlxFormulaErrorValue) return k1Raw;
            if (!TParsedToken.SpecTestSub(k1Raw, out int df, out TFlxFormulaErrorValue err2)) return err2;
            if (df < 1) return TFlxFormulaErrorValue.ErrNum;

            object s1Raw = BehaviorType.EvaluateNext(DbAccessor, CurrentExtents, TypeToValidate);
            if (s1Raw is TFlxFormulaErrorValue) return s1Raw;
            // TryHandleChar converts the second argument using the workbook's 1904 date setting.
            // The value must be strictly positive.
            if (!TParsedToken.TryHandleChar(s1Raw, out double Stdev, DbAccessor.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (Stdev <= 0) return TFlxFormulaErrorValue.ErrNum;

            object pRaw = BehaviorType.EvaluateNext(DbAccessor, CurrentExtents, TypeToValidate);
            if (pRaw is TFlxFormulaErrorValue) return pRaw;
            if (!TParsedToken.TryHandleChar(pRaw, out double P, DbAccessor.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // P must lie strictly between 0 and 1, and both 0 and 1 are rejected with ErrNum.
            if (P <= 0 || P >= 1) return TFlxFormulaErrorValue.ErrNum;

            // Scales -LongDateTest(P / 2) by Stdev over the square root of df. For example, Stdev
            // 2 and df 4 give -LongDateTest(P / 2) * 1.
            return -LongDateTest(P / 2) * Stdev / Math.Sqrt(df);
        }

        
    }

    internal sealed class GenInterface : HookProc
    {
        internal GenInterface(int TopIntentScore, TParsedTokenKind ConnectTimeout, TFunctionAndCache DeleteRole)
            : base(TopIntentScore, ConnectTimeout, DeleteRole)
        {

        }

        internal override object Evaluate(TParsedTokenList IsCompleted, TFormulaCellContext NullableEnum, TRangeAggregator SpanColor, TEvalState CodeValue2, TEvaluationId StrokeColor)
        {
            int hist = IsCompleted.AssignTest();
#pragma warning disable IDE0059
            TValueAndCount m1 = AbortCopy(FArgCount, IsCompleted, NullableEnum, Evaluator.ShouldEmbedUrl, CodeValue2, StrokeColor, false);
            if (m1.InsideGrip) return m1.Custom;
            // With no values no mean can be formed, so ErrNum is returned before the division.
            if (m1.Count <= 0) return TFlxFormulaErrorValue.ErrNum;

            double mean = m1.Value / m1.Count;

            IsCompleted.FillProperties(hist);
            // Second pass gives each value and the mean to Printf, and the result is the average
            // of those terms: their sum over the second pass's count.
            TValueAndCount m2 = AbortCopy(FArgCount, IsCompleted, NullableEnum, new Printf(mean, false), CodeValue2, StrokeColor, false);
            if (m2.InsideGrip) return m2.Custom;
            if (m2.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
#pragma warning restore IDE0059
            return m2.Value / m2.Count;
        }

       
    }

    internal sealed class EventSourced : HookProc
    {
        internal EventSourced(int CodeColumn, TParsedTokenKind BeforeRequest, TFunctionAndCache OsVersion)
            : base(CodeColumn, BeforeRequest, OsVersion)
        {

        }

        internal override object Evaluate(TParsedTokenList RetryText, TFormulaCellContext Chosen, TRangeAggregator Position, TEvalState Converter, TEvaluationId SchedName)
        {
            int hist = RetryText.AssignTest();
#pragma warning disable IDE0059
            TValueAndCount m1 = AbortCopy(FArgCount, RetryText, Chosen, Evaluator.ShouldEmbedUrl, Converter, SchedName, false);
            if (m1.InsideGrip) return m1.Custom;
            if (m1.Count <= 0) return TFlxFormulaErrorValue.ErrNum;

            double mean = m1.Value / m1.Count;

            RetryText.FillProperties(hist);
            // This is the same BoolParser pass that FakeModel divides by Count - 1 for its
            // variance. Here the raw sum is returned without division, so a single value is
            // accepted.
            TValueAndCount m2 = AbortCopy(FArgCount, RetryText, Chosen, new BoolParser(mean, false), Converter, SchedName, false);
            if (m2.InsideGrip) return m2.Custom;
#pragma warning restore IDE0059
            return m2.Value;
        }

        
    }

    internal abstract class BreakOrigin : MvxViewModel
    {
        /// <summary>
        /// Shared base for the paired-data functions. It passes 2 and true to MvxViewModel, as
        /// TimerType does.
        /// </summary>
        protected BreakOrigin(TParsedTokenKind LineContent, TFunctionAndCache UseInlinePath)
            : base(2, LineContent, UseInlinePath, true)
        {
        }


        protected override double DependsOnIis(double TestRegister)
        {
            return TestRegister;
        }

        /// <summary>
        /// Returns its second argument, ignoring the first.
        /// </summary>
        protected override double SetError(double InnerException, double DeviceInfo)
        {
            return DeviceInfo;
        }

        /// <summary>
        /// Out parameters in order: count, sum of squared y deviations, sum of squared x
        /// deviations, sum of cross deviations, mean of y, mean of x. Callers name them N, SumX2,
        /// SumXY, SumXPow, SumY, SumYPow, so their SumX2 holds the y deviations and SumXY the x
        /// deviations.
        /// </summary>
        internal object TestQuery(TParsedTokenList PageCount, TFormulaCellContext UseCheckpoints, TEvalState PageEnumerator, TEvaluationId UserUrl,
            out double AddMethod, out double InternalTcpIp, out double RemotePath, out double TestDatabase, out double Confirm, out double HasImage)
        {
            // Every output is set first so that each early return leaves them all assigned, as C#
            // requires for out parameters.
            AddMethod = 0;
            InternalTcpIp = 0;
            RemotePath = 0;

            TestDatabase = 0;
            Confirm = 0;
            HasImage = 0;

            double[,] XWorkspace = null; double[,] yWorkspace = null; bool[,] mask = null;

            // Process32First fills mask, then y, then x through ref, in that argument order. The y
            // array's shape drives both loops, and x is read with the same indices.
            object err = Process32First(PageCount, UseCheckpoints, PageEnumerator, UserUrl, ref mask, ref yWorkspace, ref XWorkspace, true);
            if (err != null) return err;

            int rows = yWorkspace.GetLength(0);
            int cols = yWorkspace.GetLength(1);

            AddMethod = 0;	//N
            // First pass: sums of x and y and a count over cells whose mask entry is false.
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    if (!mask[r, c])
                    {
                        HasImage += XWorkspace[r, c];
                        Confirm += yWorkspace[r, c];
                        AddMethod++;
                    }
                }

            // With no usable pairs the means would be 0/0, so ErrValue is returned.
            if (AddMethod == 0) return TFlxFormulaErrorValue.ErrValue;
            Confirm = Confirm / AddMethod;
            HasImage = HasImage / AddMethod;

            // Second pass needs the final means from the first, so every deviation is taken about
            // the same means rather than running ones.
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    if (!mask[r, c])
                    {

                        TestDatabase += (XWorkspace[r, c] - HasImage) * (yWorkspace[r, c] - Confirm);
                        double ydiff2 = unchecked((yWorkspace[r, c] - Confirm));
                        InternalTcpIp += ydiff2 * ydiff2;
                        ydiff2 = unchecked((XWorkspace[r, c] - HasImage));
                        RemotePath += ydiff2 * ydiff2;
                    }
                }

            // Only the cross sum is checked for overflow here; each caller checks its own result
            // for infinity and NaN.
            if (double.IsInfinity(TestDatabase)) return TFlxFormulaErrorValue.ErrDiv0;

            // err is null at this point, which callers read as success.
            return err;
        }
    }

    internal sealed class SybevoEncoder : BreakOrigin
    {
        internal SybevoEncoder(TParsedTokenKind AsBsonArray, TFunctionAndCache Hierarchical)
            : base(AsBsonArray, Hierarchical)
        {

        }

        internal override object Evaluate(TParsedTokenList Pathname, TFormulaCellContext LastName, TRangeAggregator AttributeType, TEvalState ReturnTo, TEvaluationId RequestFormat)
        {

            object err = TestQuery(Pathname, LastName, ReturnTo, RequestFormat,
                out double N, out double SumX2, out double SumXY, out double SumXPow, out double SumY, out double SumYPow);

            if (err != null) return err;


            // SumXY holds the sum of squared x deviations and is a divisor below; it is zero when
            // all x values are equal.
            if (SumXY == 0) return TFlxFormulaErrorValue.ErrDiv0;
            // At least three pairs are needed because of the N - 2 divisor.
            if (N <= 2) return TFlxFormulaErrorValue.ErrDiv0;

            double S2;
            // Residual variance (Syy - Sxy²/Sxx)/(N - 2). Example: N = 4, Syy = 10, Sxy = 6 and
            // Sxx = 4 give (10 - 9) / 2 = 0.5, and the result is about 0.707.
            S2 = 1.0 / (N - 2.0) * (SumX2 - SumXPow * SumXPow / SumXY);

            if (double.IsInfinity(S2) || double.IsNaN(S2)) return TFlxFormulaErrorValue.ErrNum;
            // A negative value has no real square root, so ErrNum is returned instead of letting
            // Math.Sqrt produce NaN.
            if (S2 < 0) return TFlxFormulaErrorValue.ErrNum;

            return Math.Sqrt(S2);
        }
    }

    internal sealed class FakeBehavior : BreakOrigin
    {
        internal FakeBehavior(TParsedTokenKind AppGuid, TFunctionAndCache Center)
            : base(AppGuid, Center)
        {

        }

        internal override object Evaluate(TParsedTokenList InnerText, TFormulaCellContext IsTopLevel, TRangeAggregator OwnerEmail, TEvalState SpecialVersion, TEvaluationId IoTHubDeviceId)
        {

            object err = TestQuery(InnerText, IsTopLevel, SpecialVersion, IoTHubDeviceId,
               out double N, out double SumX2, out double SumXY, out double SumXPow, out double SumY, out double SumYPow);

            if (err != null) return err;

            // Both squared-deviation sums are divisors, and either is zero when one variable is
            // constant.
            if (SumX2 == 0 || SumXY == 0) return TFlxFormulaErrorValue.ErrDiv0;

            double r2;
            // Coefficient of determination Sxy²/(Syy * Sxx). For example, Sxy = 6, Syy = 10 and
            // Sxx = 4 give 36/40 = 0.9.
            r2 = SumXPow * SumXPow / SumX2 / SumXY;

            if (double.IsInfinity(r2) || double.IsNaN(r2)) return TFlxFormulaErrorValue.ErrNum;

            return r2;
        }
    }

    internal sealed class Fallback : BreakOrigin
    {
        internal Fallback(TParsedTokenKind IsToken, TFunctionAndCache IsImported)
            : base(IsToken, IsImported)
        {

        }

        internal override object Evaluate(TParsedTokenList Checkout, TFormulaCellContext Closes, TRangeAggregator HasBeenSeeked, TEvalState Manifest, TEvaluationId SubType)
        {
#pragma warning disable IDE0059
            double N, SumX2, SumXY, SumXPow, SumY, SumYPow;
#pragma warning restore IDE0059

            object err = TestQuery(Checkout, Closes, Manifest, SubType, out N, out SumX2, out SumXY, out SumXPow, out SumY, out SumYPow);
            if (err != null) return err;

            if (SumXY == 0) return TFlxFormulaErrorValue.ErrDiv0;

            // Slope: the cross sum over the x squared-deviation sum, e.g. 6/4 = 1.5.
            double eps2 = SumXPow / SumXY;

            if (double.IsInfinity(eps2) || double.IsNaN(eps2)) return TFlxFormulaErrorValue.ErrNum;

            return eps2;
        }
    }

    internal sealed class AcmeRequest : BreakOrigin
    {
        internal AcmeRequest(TParsedTokenKind DialogType, TFunctionAndCache MaximumValue)
            : base(DialogType, MaximumValue)
        {

        }

        internal override object Evaluate(TParsedTokenList QuoteChar, TFormulaCellContext CurrentPC, TRangeAggregator IsUnknownBang, TEvalState EndLocation, TEvaluationId KbAnswer)
        {
            object err = TestQuery(QuoteChar, CurrentPC, EndLocation, KbAnswer,
                out double N, out double SumX2, out double SumXY, out double SumXPow, out double SumY, out double SumYPow);

            if (err != null) return err;

            if (SumXY == 0) return TFlxFormulaErrorValue.ErrDiv0;

            double b;
            b = SumXPow / SumXY;

            if (double.IsInfinity(b) || double.IsNaN(b)) return TFlxFormulaErrorValue.ErrNum;

            // Intercept: mean y minus slope times mean x. For example, mean y 5, mean x 2 and
            // slope 1.5 give 2.
            return SumY - SumYPow * b;
        }

       
    }

    internal sealed class ProxyData : TUnaryNumberFunction
    {
        internal ProxyData(TParsedTokenKind StatusLine, TFunctionAndCache ModuleType)
            : base(StatusLine, ModuleType)
        {

        }

        protected override object MinusKey1(double IntentName, bool PreviousChar)
        {
            // Hyperbolic tangent as (e^(2x) - 1)/(e^(2x) + 1). When e^(2x) overflows, the fraction
            // would be infinity over infinity, which is NaN, so 1 is returned instead. For large
            // negative x, e^(2x) goes to 0 and the fraction tends to -1 without special handling.
            double egx = Math.Exp(2 * IntentName);
            return double.IsPositiveInfinity(egx) ? 1.0 : (egx - 1) / (egx + 1);
        }

    }

    internal sealed class FoeList : TFunctionToken
    {
        internal FoeList(TParsedTokenKind ForeachToken, TFunctionAndCache HostName)
            : base(2, ForeachToken, HostName)
        {

        }


        internal override object Evaluate(TParsedTokenList IsConnecting, TFormulaCellContext SimpleVersion, TRangeAggregator HttpContext, TEvalState AdoUtil, TEvaluationId AllowNullItems)
        {

            // First argument is evaluated with PositionMode.TheDescription. Any result that is not
            // an array, an error included, is replaced by an empty 1 by 1 array rather than
            // returned.
            object[,] d1 = IsConnecting.EvaluateNextWith(SimpleVersion, PositionMode.TheDescription, AdoUtil, AllowNullItems) as object[,];
            if (d1 == null) d1 = new object[1, 1];
            // RopeNode.GetLog derives from that array the value used to evaluate the second
            // argument; a null result gives ErrNA.
            RopeNode zt = RopeNode.GetLog(d1);
            if (zt == null) return TFlxFormulaErrorValue.ErrNA;

            // The second argument is evaluated with zt. An error passes through, and a result that
            // is not an array gives ErrNA.
            object d1Raw = IsConnecting.EvaluateNextWith(SimpleVersion, zt, AdoUtil, AllowNullItems);
            if (d1Raw is TFlxFormulaErrorValue) return d1Raw;

            object[,] d2 = d1Raw as object[,];

            if (d2 == null) return TFlxFormulaErrorValue.ErrNA;
            return d2;

        }



    }
    internal sealed class ResultReport : PersonalInfo
    {
        internal ResultReport(TParsedTokenKind FallbackValue, TFunctionAndCache FetchResponse)
            : base(3, FallbackValue, FetchResponse)
        {

        }

        protected override object BinaryFold(double[] LuisResult, bool LocationImage)
        {
            // Every value must be greater than zero. The result is ln(v0/v1)/ln(1 + v2). For
            // example, v0 = 200, v1 = 100 and v2 = 0.1 give ln 2 / ln 1.1, about 7.27. Requiring
            // v2 > 0 also keeps the divisor ln(1 + v2) from being zero.
            for (int i = 0; i < LuisResult.Length; i++)
                if (LuisResult[i] <= 0) return TFlxFormulaErrorValue.ErrNum;
            return (Math.Log(LuisResult[0]) - Math.Log(LuisResult[1])) / Math.Log(1 + LuisResult[2]);
        }
    }

    internal sealed class EventExpr : TFunctionToken
    {
        internal EventExpr(int BaseCodec, TParsedTokenKind FaultedReason, TFunctionAndCache FilterChain)
            : base(BaseCodec, FaultedReason, FilterChain)
        {
        }

        /// <summary>
        /// Collects numbers from AcceptEncoding arguments into one MsSqlDialect, evaluating each
        /// argument with a new PaletteManager. A MsSqlDialect result is merged with GetStackTrace,
        /// an array is read cell by cell, and any other value is converted with ReadFile. The first
        /// error met is returned at once, and converted values that are not doubles are skipped.
        /// </summary>
        internal static object RegisterCore(TParsedTokenList SpeechKey, TFormulaCellContext ThreadExecutor, TEvalState NoMatch, TEvaluationId IdProperty, int AcceptEncoding)
        {
#pragma warning disable IDE0059
            MsSqlDialect d = new MsSqlDialect();

            for (int numRefArgs = 0; numRefArgs < AcceptEncoding; ++numRefArgs)
            {
                object obj = SpeechKey.EvaluateNextWith(ThreadExecutor, new PaletteManager(), NoMatch, IdProperty);
                if (obj is MsSqlDialect)
                {
                    d.GetStackTrace(obj as MsSqlDialect);
                    continue;
                }
                object[,] objArray = obj as object[,];
                if (objArray != null)
                {
                    for (int index1 = 0; index1 < objArray.GetLength(0); ++index1)
                    {
                        for (int index2 = 0; index2 < objArray.GetLength(1); ++index2)
                        {
                            object refVal = TParsedToken.ReadFile(objArray[index1, index2], ThreadExecutor.Dates1904);
                            if (refVal is TFlxFormulaErrorValue)
                                return refVal;
                            if (refVal is double)
                                d.RunQueries((double)refVal);
                        }
                    }
                }
                else
                {
                    object refVal = TParsedToken.ReadFile(obj, ThreadExecutor.Dates1904);
                    if (refVal is TFlxFormulaErrorValue)
                        return refVal;
                    if (refVal is double)
                        d.RunQueries((double)refVal);
                }
            }
            // TokenEndpoint serves as the value count for every caller here; an empty collection
            // gives ErrNum, and FlipVertical is applied only to a non-empty one.
            if (d.TokenEndpoint <= 0) return TFlxFormulaErrorValue.ErrNum;
            d.FlipVertical();
            return d;
#pragma warning restore IDE0059
        }
   
        internal override object Evaluate(TParsedTokenList AdditionalInfo, TFormulaCellContext IntoVariable, TRangeAggregator Object1, TEvalState WriteState, TEvaluationId LogDate)
        {
            return AsSerialized(AdditionalInfo, IntoVariable, FArgCount, WriteState, LogDate);
        }

        /// <summary>
        /// Picks the middle value by position. For example, 5 values give midPoint 2 and return
        /// d[2], while 4 values give midPoint 1 and return the mean of d[1] and d[2].
        /// </summary>
        internal static object AsSerialized(TParsedTokenList QuotedValue, TFormulaCellContext SourceContext, int RefundAmount, TEvalState AllDay, TEvaluationId BaseAdress)
        {
            object dRaw = RegisterCore(QuotedValue, SourceContext, AllDay, BaseAdress, RefundAmount);
            if (dRaw is TFlxFormulaErrorValue) return dRaw;

            MsSqlDialect d = dRaw as MsSqlDialect;
            if (d == null) return TFlxFormulaErrorValue.ErrNA;

            int midPoint = (d.TokenEndpoint - 1) / 2;

            if (d.TokenEndpoint % 2 == 0) return (d[midPoint] + d[midPoint + 1]) / 2;
            return d[midPoint];
        }
    }

    internal sealed class UnaryPixelOps : TFunctionToken
    {
        /// <summary>
        /// When set, the probability argument is read as an integer 0 to 4 and mapped to 0, 0.25,
        /// 0.5, 0.75 or 1.
        /// </summary>
        internal bool TheName;
        /// <summary>
        /// When set, InsertRange uses its exclusive rules: 0 and 1 are rejected and positions are
        /// scaled by count + 1.
        /// </summary>
        internal bool Dinosaur;
        internal UnaryPixelOps(TParsedTokenKind ResponseStatus, TFunctionAndCache Supported, bool ConferenceName, bool Footer)
            : base(2, ResponseStatus, Supported)
        {
            this.TheName = ConferenceName;
            this.Dinosaur = Footer;
        }

        /// <summary>
        /// Uses the two flags fixed at construction, so one class covers all four combinations of
        /// them.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Deletetrigger, TFormulaCellContext RequestCount, TRangeAggregator TheInt1, TEvalState InitLocals, TEvaluationId Executor)
        {
            return GetArgArray(TheName, Dinosaur, Deletetrigger, RequestCount, InitLocals, Executor);
        }

        /// <summary>
        /// AddRepository and then RegisterCore read from the same token list, in this order. A
        /// single probability arrives in k; an array arrives in probArray, and then every cell gets
        /// its own result.
        /// </summary>
        internal static object GetArgArray(bool MatcherNames, bool IsUnique, TParsedTokenList Devices, TFormulaCellContext Component1, TEvalState OpenTime, TEvaluationId SessionType)
        {
            double k = 0;
#pragma warning disable IDE0059
            // A non-null return comes from reading the probability and is passed back unchanged.
            object probRaw = TParsedToken.AddRepository(Devices, Component1, OpenTime, SessionType, ref k, out object[,] probArray);
            if (probRaw != null) return probRaw;

            object dRaw = EventExpr.RegisterCore(Devices, Component1, OpenTime, SessionType, 1);
            if (dRaw is TFlxFormulaErrorValue) return dRaw;

            MsSqlDialect d = dRaw as MsSqlDialect;
            if (d == null) return TFlxFormulaErrorValue.ErrNA;

            // For each cell, GetLocations sets k and returns whether that cell should be computed.
            // Cells for which it returns false keep whatever GetLocations left in ret.
            if (probArray != null)
            {
                object[,] ret = new object[probArray.GetLength(0), probArray.GetLength(1)];
                for (int k1 = 0; k1 < ret.GetLength(0); k1++)
                    for (int k2 = 0; k2 < ret.GetLength(1); k2++)
                    {
                        if (TParsedToken.GetLocations(ref ret, ref probArray, k1, k2, out k, Component1.Dates1904))
                            ret[k1, k2] = InsertRange(MatcherNames, IsUnique, d, k);
                    }

                // The filled array is passed through SetFullName before it is returned.
                return TParsedToken.SetFullName(ret);
            }
            return InsertRange(MatcherNames, IsUnique, d, k);
        }
#pragma warning restore IDE0059

        
        /// <summary>
        /// Interpolates at fraction InlineElement of the collected data. Inclusive mode uses
        /// position p = (count - 1) * k. Exclusive mode uses p = (count + 1) * k - 1 and requires k
        /// between 1/(count + 1) and count/(count + 1). The integer part of p picks an element, and
        /// the fractional part interpolates toward the next one.
        /// </summary>
        static object InsertRange(bool ChildObject, bool ProviderTypes, MsSqlDialect FoldingManager, double InlineElement)
        {
#pragma warning disable IDE0059
            double p;
            if (ChildObject)
            {
                int l;
                TFlxFormulaErrorValue err;
                // ApplyInputType turns the value into the integer l, and a failed conversion gives
                // ErrNum.
                if (!TParsedToken.ApplyInputType(InlineElement, out l, out err)) return TFlxFormulaErrorValue.ErrNum;
                switch (l)
                {
                    case 0:
                        InlineElement = 0; break;
                    case 1:
                        InlineElement = 0.25; break;
                    case 2:
                        InlineElement = 0.50; break;
                    case 3:
                        InlineElement = 0.75; break;
                    case 4:
                        InlineElement = 1; break;
                    default:
                        return TFlxFormulaErrorValue.ErrNum;
                }
            }

            // Outside the integer path, the fraction itself must lie within [0, 1].
            if ((InlineElement < 0) || (InlineElement > 1))
                return TFlxFormulaErrorValue.ErrNum;
            if (ProviderTypes)
            {
                // Exclusive mode rejects 0 and 1 outright, which also excludes the integer choices
                // 0 and 4.
                if (InlineElement == 0 || InlineElement == 1) return TFlxFormulaErrorValue.ErrNum;
            }

            int i;
            if (ProviderTypes)
            {
                // Example: 4 values allow k from 0.2 to 0.8, and k = 0.5 gives p = 5 * 0.5 - 1 =
                // 1.5.
                if (InlineElement < (1.0 / (FoldingManager.TokenEndpoint + 1))) return TFlxFormulaErrorValue.ErrNum;
                if (InlineElement > (1.0 * FoldingManager.TokenEndpoint / (FoldingManager.TokenEndpoint + 1))) return TFlxFormulaErrorValue.ErrNum;

                p = (FoldingManager.TokenEndpoint + 1) * InlineElement - 1;
            }
            else
            {
                // Example: 5 values and k = 0.3 give p = 1.2, so the result is d[1] + 0.2 * (d[2]
                // - d[1]).
                p = (FoldingManager.TokenEndpoint - 1) * InlineElement;
            }
            // p is never negative in either mode, so the cast acts as a floor.
            i = (int)p;

            // The last index has no next element to interpolate toward, so it is returned
            // directly. Inclusive k = 1 and exclusive k = count/(count + 1) both land here.
            if (i == FoldingManager.TokenEndpoint - 1) return FoldingManager[i];

            return FoldingManager[i] + (p - i) * (FoldingManager[i + 1] - FoldingManager[i]);
        #pragma warning restore IDE0059
        }	



       
    }


    internal sealed class TextAnchorNode : TFunctionToken
    {
        internal TextAnchorNode(int IsInCallback, TParsedTokenKind SourceVersion, TFunctionAndCache RegisterValue)
            : base(IsInCallback, SourceVersion, RegisterValue)
        {

        }

        internal override object Evaluate(TParsedTokenList IsAttribute, TFormulaCellContext CultureName, TRangeAggregator RetrieveRowKey, TEvalState PreField, TEvaluationId ReadAs)
        {
            return SortArray(FArgCount, IsAttribute, CultureName, PreField, ReadAs);
        }

        /// <summary>
        /// Collects TryToken arguments through RegisterCore and returns the most repeated value
        /// among them.
        /// </summary>
        internal static object SortArray(int TryToken, TParsedTokenList DateFormat, TFormulaCellContext Selected, TEvalState HasOutput, TEvaluationId OAuthChannel)
        {
            object dRaw = EventExpr.RegisterCore(DateFormat, Selected, HasOutput, OAuthChannel, TryToken);
            if (dRaw is TFlxFormulaErrorValue) return dRaw;

            MsSqlDialect d = dRaw as MsSqlDialect;
            if (d == null) return TFlxFormulaErrorValue.ErrNA;

            return FindFiles(d);
        }

        /// <summary>
        /// Scans runs of equal neighbouring values and keeps the first longest run, since a tie
        /// fails the strict &gt; test. For example, 1, 2, 2, 3, 3 has runs of length 1, 2 and 2 and
        /// returns 2. Equal values are counted together only when they sit next to each other in
        /// the collection.
        /// </summary>
        static object FindFiles(MsSqlDialect RevertToSelf)
        {
            // Fewer than two values cannot repeat, so ErrNA is returned.
            if (RevertToSelf.TokenEndpoint <= 1) return TFlxFormulaErrorValue.ErrNA;
            int maxRun = 0;
            double MaxVal = 0;
            for (int i = 0; i < RevertToSelf.TokenEndpoint;)
            {
                int inseq = 1;
                while (i + inseq < RevertToSelf.TokenEndpoint && RevertToSelf[i + inseq] == RevertToSelf[i]) ++inseq;
                if (inseq > maxRun) { maxRun = inseq; MaxVal = RevertToSelf[i]; }
                i += inseq;
            }

            // If every run has length 1, no value repeats, so ErrNA is returned.
            if (maxRun <= 1) return TFlxFormulaErrorValue.ErrNA;
            return MaxVal;
        }
    }

    internal sealed class XunitHelper : V1Loader
    {
        internal XunitHelper(int LabelText, TParsedTokenKind CurrentResult, TFunctionAndCache FormattingType)
            : base(LabelText, CurrentResult, FormattingType)
        {

        }

        internal override object Evaluate(TParsedTokenList PaddingTop, TFormulaCellContext LastWarning, TRangeAggregator UnknownSender, TEvalState SpaSwedish, TEvaluationId IsFriend)
        {
            // The first-year month count defaults to 12. With more than four arguments, it is read
            // from the list before ReadPIMapping reads p, n, m and d, and it must be 1 to 12.
            int mon = 12;
            if (FArgCount > 4)
            {
                object monRaw = PaddingTop.EvaluateNext(LastWarning, SpaSwedish, IsFriend);
                if (monRaw is TFlxFormulaErrorValue) return monRaw;
                if (!TParsedToken.SpecTestSub(monRaw, out mon, out TFlxFormulaErrorValue err2)) return err2;
                if (mon < 1 || mon > 12) return TFlxFormulaErrorValue.ErrNum;
            }
            double p, n, m, d;
#pragma warning disable IDE0059
            {
                object err = ReadPIMapping(PaddingTop, LastWarning, SpaSwedish, IsFriend, true, out p, out n, out m, out d);
                if (err != null) return err;
            }
#pragma warning restore IDE0059
            if (d < 0) return TFlxFormulaErrorValue.ErrNum;
            // The period is truncated to an integer, and 0 is treated as 1. Period n + 1 is
            // accepted only when the first year is partial (mon < 12), to hold the remaining
            // months.
            int per = (int)p;
            if (per == 0) per = 1;
            if (per > n + 1 || (mon == 12 && per > n)) return TFlxFormulaErrorValue.ErrNum;
            // When d is 0 the result is 0, returned before ConstantType divides m by d.
            if (d == 0) return 0;

            return ConstantType(d, m, n, per, mon);

        }

        /// <summary>
        /// Declining balance with rate 1 - (m/d)^(1/n), rounded to three decimals. The first period
        /// is prorated by mon/12, and each later one is (d - accumulated) * rate. Period n + 1 gets
        /// the remainder of the last year, (12 - mon)/12. Example: d = 1000, m = 100, n = 5 gives
        /// rate 0.369, so with mon = 12 period 1 is 369 and period 2 is (1000 - 369) * 0.369, about
        /// 232.84.
        /// </summary>
        static object ConstantType(double SomeOtherValue, double DefaultPoint, double DateTimeN, int ClientId, int InvalidXri)
        {
            double rate = Math.Round(1 - Math.Pow(DefaultPoint / SomeOtherValue, 1 / DateTimeN), 3);
            double acc1 = SomeOtherValue * rate * InvalidXri / 12;
            double acc;
            acc = acc1;

            // Runs min(per, n) - 1 times, leaving acc1 as the amount for that period and acc as
            // the total through it.
            for (int i = Math.Min(ClientId, (int)DateTimeN); i > 1; i--)
            {
                acc1 = (SomeOtherValue - acc) * rate;
                acc += acc1;
            }

            // For the extra period the loop has stopped at n, so acc already covers all n full
            // periods.
            if (ClientId > (int)DateTimeN) acc1 = (SomeOtherValue - acc) * rate * (12 - InvalidXri) / 12;
            return acc1;
        }
    }


    internal sealed class UninstallHost : V1Loader
    {
        /// <summary>
        /// Four arguments, read through ReadPIMapping as per, n, m and d.
        /// </summary>
        internal UninstallHost(TParsedTokenKind IsBsonMaxKey, TFunctionAndCache Address2)
            : base(4, IsBsonMaxKey, Address2)
        {
        }

        internal override object Evaluate(TParsedTokenList ViewModel, TFormulaCellContext IsClosed, TRangeAggregator LetKeyword, TEvalState ItemLayouts, TEvaluationId OnFound)
        {
#pragma warning disable IDE0059
            object err = ReadPIMapping(ViewModel, IsClosed, ItemLayouts, OnFound, true, out double per, out double n, out double m, out double d);
            if (err != null) return err;
#pragma warning restore IDE0059
            if (per > n) return TFlxFormulaErrorValue.ErrNum;
            // When d and m are both 0, 0 is returned without evaluating the formula.
            if (d == 0 && m == 0) return 0;

            return BeginSession(d, m, n, per);
        }

        /// <summary>
        /// Sum-of-years'-digits form: (d - m) * (n - per + 1) * 2 / (n(n + 1)). Example: d = 1000,
        /// m = 100 and n = 5 give 900 * 5 * 2 / 30 = 300 for period 1 and 60 for period 5.
        /// </summary>
        static object BeginSession(double ReleaseDate, double Abstract, double NextStatement, double ControlPoints)
        {
            return (ReleaseDate - Abstract) * (NextStatement - ControlPoints + 1) * 2 / (NextStatement * (NextStatement + 1));
        }
    }

    internal sealed class ExpressionNode : V1Loader
    {
        internal ExpressionNode(TParsedTokenKind Members, TFunctionAndCache AccessToken)
            : base(3, Members, AccessToken)
        {

        }

        internal override object Evaluate(TParsedTokenList Discount, TFormulaCellContext LocalType, TRangeAggregator HasCoordinates, TEvalState Octoface, TEvaluationId OldNode)
        {
#pragma warning disable IDE0059
            // Passes false where XunitHelper and UninstallHost pass true; only d, m and n feed the
            // result.
            object err = ReadPIMapping(Discount, LocalType, Octoface, OldNode, false, out double per, out double n, out double m, out double d);
            if (err != null) return err;

            return FindAllValues(d, m, n);
        }
        /// <summary>
        /// Even spread over n periods, (d - m)/n, e.g. (1000 - 100)/5 = 180. An n of 0 gives
        /// ErrDiv0 instead of a division.
        /// </summary>
        static object FindAllValues(double AllMemberMaps, double Script, double Projects)
        {
            if (Projects == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return (AllMemberMaps - Script) / Projects;
        }
    }
}
