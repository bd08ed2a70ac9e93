using System;
namespace FlexCel.Core
{
    /// <summary>
    /// Chi-square over a grid of values. Each cell contributes (actual - expected)² / expected
    /// through IsCheckIntent.
    /// </summary>
    internal sealed class TimerType : EnumerableEx
    {
        internal TimerType(SortHelpers DownVotes, ArrayWrapper RatingsCount)
            : base(2, DownVotes, RatingsCount, true)
        {
        }

        protected override double TestMapUInt32(double ItemChanged)
        {
            return ItemChanged;
        }

        protected override double IsCheckIntent(double AllTasks, double Denominator)
        {
            return (Denominator - AllTasks) * (Denominator - AllTasks) / AllTasks;
        }

        internal override object HashSettings(BaseClass PresetBorder, InsertMarker HasPath, CastTask PhotoId, StopOption AppVirtualPath, MyEnum2 NoInlining)
        {
            double[,] xv = null; bool[,] mask = null;

            // The helper fills the cell grid and the mask. Masked cells are left out of the total
            // below.
            object err = OnDragLeave(PresetBorder, HasPath, AppVirtualPath, NoInlining, ref mask, ref xv);
            if (err != null) return err;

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

            // A total that overflowed or came to zero cannot be used as the statistic.
            if (double.IsInfinity(n)) return TFlxFormulaErrorValue.ErrDiv0;
            if (n == 0) return TFlxFormulaErrorValue.ErrDiv0;

            // For a full grid, df = (rows-1)(cols-1), so a 3×4 grid gives 6. A single row or a
            // single column instead uses the length minus one, so 1×4 gives 3. A 1×1 grid has no
            // degrees of freedom.
            double df = (rows - 1) * (cols  - 1);

            if (rows <= 1)
            {
                if (cols > 1) df = cols - 1; else return TFlxFormulaErrorValue.ErrNA;
            }
            else if (cols <= 1)
            {
                df = (rows - 1);
            }

            // Both arguments are halved, so the statistic n is passed as n/2 and df as df/2.
            double test = Schedule.GetValidTypes(df / 2, (double)n /2);
            if (double.IsInfinity(test) || double.IsNaN(test)) return TFlxFormulaErrorValue.ErrNum;

            return test;
        }
    }

    /// <summary>
    /// Sample excess kurtosis, computed in three passes over the same arguments: the sum, the
    /// squared deviations and the fourth-power deviations.
    /// </summary>
    internal sealed class FakeModel : LoggingLevel
    {

        internal FakeModel(int MarkerBrush, SortHelpers IsNonVariant, ArrayWrapper AssignmentsId)
            : base(MarkerBrush, IsNonVariant, AssignmentsId)
        {

        }

        internal override object HashSettings(BaseClass ScriptArgs, InsertMarker RoutePattern, CastTask InputProperty, StopOption ShowToDoList, MyEnum2 Visibility)
        {
            // This position is saved so that each later pass can rewind and read the same
            // arguments again.
            int hist = ScriptArgs.Collect();
#pragma warning disable IDE0059
            AllUsersReader m1 = FullLine(AllEscaped, ScriptArgs, RoutePattern, UrlCategory.ShouldEmbedUrl, ShowToDoList, Visibility, false);
            if (m1.Writing) return m1.Group;
            // The formula divides by (n-1), (n-2) and (n-3), so at least four values are needed.
            if (m1.CatchBlocks <= 3) return TFlxFormulaErrorValue.ErrDiv0;

            double mean = m1.KeyFinder / m1.CatchBlocks;
            double n = m1.CatchBlocks;

            ScriptArgs.TryMoveToAnyOf(hist);
            AllUsersReader m2 = FullLine(AllEscaped, ScriptArgs, RoutePattern, new ArraySeq_sbyte(mean, false), ShowToDoList, Visibility, false);
            if (m2.Writing) return m2.Group;
            if (m2.CatchBlocks <= 1) return TFlxFormulaErrorValue.ErrDiv0;
            // Zero spread would make s² zero and the division below undefined.
            if (m2.KeyFinder == 0) return TFlxFormulaErrorValue.ErrDiv0;
            double s2 = m2.KeyFinder / (m2.CatchBlocks - 1);

            ScriptArgs.TryMoveToAnyOf(hist);
            AllUsersReader m4 = FullLine(AllEscaped, ScriptArgs, RoutePattern, new ConfigOption(mean, false, 4), ShowToDoList, Visibility, false);
            if (m4.Writing) return m4.Group;
#pragma warning restore IDE0059
            // The result is n(n+1)/((n-1)(n-2)(n-3)) · Σ(x-mean)⁴/s⁴ minus 3(n-1)²/((n-2)(n-3)).
            return n * (n + 1) / (n - 1) / (n - 2) / (n - 3) * m4.KeyFinder / (s2 * s2) - 3 * (n - 1) * (n - 1) / (n - 2) / (n - 3);
        }

        
    }

    /// <summary>
    /// Sample skewness, computed in three passes that each rewind to the same saved argument
    /// position.
    /// </summary>
    internal sealed class LeafRefSym : LoggingLevel
    {
        internal LeafRefSym(int RawDocument, SortHelpers RewriteHtml, ArrayWrapper StartMode)
            : base(RawDocument, RewriteHtml, StartMode)
        {

        }

        internal override object HashSettings(BaseClass TypeInstance, InsertMarker NameSuffix, CastTask InstructFile, StopOption ConnectionType, MyEnum2 SetIsSpecified)
        {
            int hist = TypeInstance.Collect();
#pragma warning disable IDE0059
            AllUsersReader m1 = FullLine(AllEscaped, TypeInstance, NameSuffix, UrlCategory.ShouldEmbedUrl, ConnectionType, SetIsSpecified, false);
            if (m1.Writing) return m1.Group;
            // The formula divides by (n-1) and (n-2), so at least three values are needed.
            if (m1.CatchBlocks <= 2) return TFlxFormulaErrorValue.ErrDiv0;

            double mean = m1.KeyFinder / m1.CatchBlocks;
            double n = m1.CatchBlocks;

            TypeInstance.TryMoveToAnyOf(hist);
            AllUsersReader m2 = FullLine(AllEscaped, TypeInstance, NameSuffix, new ArraySeq_sbyte(mean, false), ConnectionType, SetIsSpecified, false);
            if (m2.Writing) return m2.Group;
            if (m2.CatchBlocks <= 1) return TFlxFormulaErrorValue.ErrDiv0;
            if (m2.KeyFinder == 0) return TFlxFormulaErrorValue.ErrDiv0;
            double s3 = Math.Sqrt(m2.KeyFinder / (m2.CatchBlocks - 1));

            TypeInstance.TryMoveToAnyOf(hist);
            AllUsersReader m4 = FullLine(AllEscaped, TypeInstance, NameSuffix, new ConfigOption(mean, false, 3), ConnectionType, SetIsSpecified, false);
            if (m4.Writing) return m4.Group;
#pragma warning restore IDE0059
            // The result is n/((n-1)(n-2)) · Σ(x-mean)³/s³.
            return n / (n - 1) / (n - 2) * m4.KeyFinder / (s3 * s3 * s3);
        } 

       
    }

    /// <summary>
    /// Confidence half-width. The three arguments are read in a fixed order, so the order of these
    /// reads must match the argument order.
    /// </summary>
    internal sealed class Booking : LeafShort
    {
        internal Booking(SortHelpers ActivityType, ArrayWrapper FullNames)
            : base(3, ActivityType, FullNames)
        {

        }


        internal override object HashSettings(BaseClass BehaviorType, InsertMarker DbAccessor, CastTask BuilderStack, StopOption CurrentExtents, MyEnum2 TypeToValidate)
        {
            object k1Raw = BehaviorType.InsertItemAt(DbAccessor, CurrentExtents, TypeToValidate);
            if (k1Raw is TFlxFormulaErrorValue) return k1Raw;
            if (!CheckIdWindow.OnDrop(k1Raw, out int df, out TFlxFormulaErrorValue err2)) return err2;
            // df is used under a square root as a divisor, so it must be at least 1.
            if (df < 1) return TFlxFormulaErrorValue.ErrNum;

            object s1Raw = BehaviorType.InsertItemAt(DbAccessor, CurrentExtents, TypeToValidate);
            if (s1Raw is TFlxFormulaErrorValue) return s1Raw;
            if (!CheckIdWindow.GetList(s1Raw, out double Stdev, DbAccessor.PageWrite)) return TFlxFormulaErrorValue.ErrValue;
            if (Stdev <= 0) return TFlxFormulaErrorValue.ErrNum;

            object pRaw = BehaviorType.InsertItemAt(DbAccessor, CurrentExtents, TypeToValidate);
            if (pRaw is TFlxFormulaErrorValue) return pRaw;
            if (!CheckIdWindow.GetList(pRaw, out double P, DbAccessor.PageWrite)) return TFlxFormulaErrorValue.ErrValue;
            // The probability must lie strictly between 0 and 1.
            if (P <= 0 || P >= 1) return TFlxFormulaErrorValue.ErrNum;

            // The result is -f(P/2) · stdev / √df, where f is LongDateTest.
            return -LongDateTest(P / 2) * Stdev / Math.Sqrt(df);
        }

        
    }

    internal sealed class GenInterface : LoggingLevel
    {
        internal GenInterface(int TopIntentScore, SortHelpers ConnectTimeout, ArrayWrapper DeleteRole)
            : base(TopIntentScore, ConnectTimeout, DeleteRole)
        {

        }

        /// <summary>
        /// Mean of the deviations from the mean, computed in two passes over the same arguments.
        /// </summary>
        internal override object HashSettings(BaseClass IsCompleted, InsertMarker NullableEnum, CastTask SpanColor, StopOption CodeValue2, MyEnum2 StrokeColor)
        {
            int hist = IsCompleted.Collect();
#pragma warning disable IDE0059
            AllUsersReader m1 = FullLine(AllEscaped, IsCompleted, NullableEnum, UrlCategory.ShouldEmbedUrl, CodeValue2, StrokeColor, false);
            if (m1.Writing) return m1.Group;
            if (m1.CatchBlocks <= 0) return TFlxFormulaErrorValue.ErrNum;

            double mean = m1.KeyFinder / m1.CatchBlocks;

            IsCompleted.TryMoveToAnyOf(hist);
            AllUsersReader m2 = FullLine(AllEscaped, IsCompleted, NullableEnum, new ArgModel(mean, false), CodeValue2, StrokeColor, false);
            if (m2.Writing) return m2.Group;
            if (m2.CatchBlocks <= 0) return TFlxFormulaErrorValue.ErrDiv0;
#pragma warning restore IDE0059
            return m2.KeyFinder / m2.CatchBlocks;
        }

       
    }

    /// <summary>
    /// Sum of the squared deviations from the mean, computed in two passes. Unlike the variance, it
    /// is not divided by a count.
    /// </summary>
    internal sealed class EventSourced : LoggingLevel
    {
        internal EventSourced(int CodeColumn, SortHelpers BeforeRequest, ArrayWrapper OsVersion)
            : base(CodeColumn, BeforeRequest, OsVersion)
        {

        }

        internal override object HashSettings(BaseClass RetryText, InsertMarker Chosen, CastTask Position, StopOption Converter, MyEnum2 SchedName)
        {
            int hist = RetryText.Collect();
#pragma warning disable IDE0059
            AllUsersReader m1 = FullLine(AllEscaped, RetryText, Chosen, UrlCategory.ShouldEmbedUrl, Converter, SchedName, false);
            if (m1.Writing) return m1.Group;
            if (m1.CatchBlocks <= 0) return TFlxFormulaErrorValue.ErrNum;

            double mean = m1.KeyFinder / m1.CatchBlocks;

            RetryText.TryMoveToAnyOf(hist);
            AllUsersReader m2 = FullLine(AllEscaped, RetryText, Chosen, new ArraySeq_sbyte(mean, false), Converter, SchedName, false);
            if (m2.Writing) return m2.Group;
#pragma warning restore IDE0059
            return m2.KeyFinder;
        }

        
    }

    /// <summary>
    /// Shared base for the regression functions. TestQuery makes two passes over the unmasked
    /// pairs: the first finds the count and means, the second sums deviations from those means.
    /// </summary>
    internal abstract class BreakOrigin : EnumerableEx
    {
        protected BreakOrigin(SortHelpers LineContent, ArrayWrapper UseInlinePath)
            : base(2, LineContent, UseInlinePath, true)
        {
        }


        protected override double TestMapUInt32(double TestRegister)
        {
            return TestRegister;
        }

        protected override double IsCheckIntent(double InnerException, double DeviceInfo)
        {
            return DeviceInfo;
        }

        /// <summary>
        /// The outputs are positional. In order they are the pair count, the sum of squared y
        /// deviations, the sum of squared x deviations, the sum of cross products, the mean of y
        /// and the mean of x. Callers bind them by position, so their local names do not describe
        /// the contents.
        /// </summary>
        internal object TestQuery(BaseClass PageCount, InsertMarker UseCheckpoints, StopOption PageEnumerator, MyEnum2 UserUrl,
            out double AddMethod, out double InternalTcpIp, out double RemotePath, out double TestDatabase, out double Confirm, out double HasImage)
        {
            AddMethod = 0;
            InternalTcpIp = 0;
            RemotePath = 0;

            TestDatabase = 0;
            Confirm = 0;
            HasImage = 0;

            // The helper fills the x and y arrays and the mask with matching shapes. A cell whose
            // mask is true is skipped in both passes.
            double[,] XWorkspace = null; double[,] yWorkspace = null; bool[,] mask = null;

            object err = IsRelativeTime(PageCount, UseCheckpoints, PageEnumerator, UserUrl, ref mask, ref yWorkspace, ref XWorkspace, true);
            if (err != null) return err;

            int rows = yWorkspace.GetLength(0);
            int cols = yWorkspace.GetLength(1);

            AddMethod = 0;	//N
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

            // If every pair is masked out, there are no means to compute.
            if (AddMethod == 0) return TFlxFormulaErrorValue.ErrValue;
            Confirm = Confirm / AddMethod;
            HasImage = HasImage / AddMethod;

            // The deviations must use the means from the first pass, so the two loops cannot be
            // merged.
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

            // Only the cross-product sum is checked for overflow here. The callers check their own
            // results for infinity and NaN.
            if (double.IsInfinity(TestDatabase)) return TFlxFormulaErrorValue.ErrDiv0;

            return err;
        }
    }

    internal sealed class SybevoEncoder : BreakOrigin
    {
        internal SybevoEncoder(SortHelpers AsBsonArray, ArrayWrapper Hierarchical)
            : base(AsBsonArray, Hierarchical)
        {

        }

        internal override object HashSettings(BaseClass Pathname, InsertMarker LastName, CastTask AttributeType, StopOption ReturnTo, MyEnum2 RequestFormat)
        {

            object err = TestQuery(Pathname, LastName, ReturnTo, RequestFormat,
                out double N, out double SumX2, out double SumXY, out double SumXPow, out double SumY, out double SumYPow);

            if (err != null) return err;


            if (SumX2 == 0) return TFlxFormulaErrorValue.ErrDiv0;
            // The n - 2 divisor needs at least three pairs.
            if (N <= 2) return TFlxFormulaErrorValue.ErrDiv0;

            double S2;
            // The residual variance is (Syy - Sxy²/Sxx) / (n - 2). For example, n=4, Syy=10, Sxy=6
            // and Sxx=5 give (10 - 7.2) / 2 = 1.4, and the method returns √1.4.
            S2 = 1.0 / (N - 2.0) * (SumX2 - SumXPow * SumXPow / SumXY);

            if (double.IsInfinity(S2) || double.IsNaN(S2)) return TFlxFormulaErrorValue.ErrNum;
            // A small negative value can only come from rounding. It is rejected rather than
            // passed to Math.Sqrt.
            if (S2 < 0) return TFlxFormulaErrorValue.ErrNum;

            return Math.Sqrt(S2);
        }
    }

    internal sealed class FakeBehavior : BreakOrigin
    {
        internal FakeBehavior(SortHelpers AppGuid, ArrayWrapper Center)
            : base(AppGuid, Center)
        {

        }

        internal override object HashSettings(BaseClass InnerText, InsertMarker IsTopLevel, CastTask OwnerEmail, StopOption SpecialVersion, MyEnum2 IoTHubDeviceId)
        {

            object err = TestQuery(InnerText, IsTopLevel, SpecialVersion, IoTHubDeviceId,
               out double N, out double SumX2, out double SumXY, out double SumXPow, out double SumY, out double SumYPow);

            if (err != null) return err;

            if (SumX2 == 0 || SumXY == 0) return TFlxFormulaErrorValue.ErrDiv0;

            double r2;
            // R² is Sxy² / (Syy·Sxx). For example, Sxy=6, Syy=10 and Sxx=5 give 36/50 = 0.72.
            r2 = SumXPow * SumXPow / SumX2 / SumXY;

            if (double.IsInfinity(r2) || double.IsNaN(r2)) return TFlxFormulaErrorValue.ErrNum;

            return r2;
        }
    }

    internal sealed class Fallback : BreakOrigin
    {
        internal Fallback(SortHelpers IsToken, ArrayWrapper IsImported)
            : base(IsToken, IsImported)
        {

        }

        internal override object HashSettings(BaseClass Checkout, InsertMarker Closes, CastTask HasBeenSeeked, StopOption Manifest, MyEnum2 SubType)
        {
#pragma warning disable IDE0059
            double N, SumX2, SumXY, SumXPow, SumY, SumYPow;
#pragma warning restore IDE0059

            object err = TestQuery(Checkout, Closes, Manifest, SubType, out N, out SumX2, out SumXY, out SumXPow, out SumY, out SumYPow);
            if (err != null) return err;

            if (SumXY == 0) return TFlxFormulaErrorValue.ErrDiv0;

            // The slope is Sxy / Sxx, where the third output holds Sxx.
            double eps2 = SumXPow / SumXY;

            if (double.IsInfinity(eps2) || double.IsNaN(eps2)) return TFlxFormulaErrorValue.ErrNum;

            return eps2;
        }
    }

    internal sealed class AcmeRequest : BreakOrigin
    {
        internal AcmeRequest(SortHelpers DialogType, ArrayWrapper MaximumValue)
            : base(DialogType, MaximumValue)
        {

        }

        internal override object HashSettings(BaseClass QuoteChar, InsertMarker CurrentPC, CastTask IsUnknownBang, StopOption EndLocation, MyEnum2 KbAnswer)
        {
            object err = TestQuery(QuoteChar, CurrentPC, EndLocation, KbAnswer,
                out double N, out double SumX2, out double SumXY, out double SumXPow, out double SumY, out double SumYPow);

            if (err != null) return err;

            if (SumXY == 0) return TFlxFormulaErrorValue.ErrDiv0;

            double b;
            b = SumXPow / SumXY;

            if (double.IsInfinity(b) || double.IsNaN(b)) return TFlxFormulaErrorValue.ErrNum;

            // The intercept is meanY - meanX·slope. The fifth output is meanY and the sixth is
            // meanX.
            return SumY - SumYPow * b;
        }

       
    }

    internal sealed class ProxyData : TypeRankPair
    {
        internal ProxyData(SortHelpers StatusLine, ArrayWrapper ModuleType)
            : base(StatusLine, ModuleType)
        {

        }

        protected override object GetMethodSpec(double IntentName, bool PreviousChar)
        {
            // This computes tanh(x) as (e^{2x}-1)/(e^{2x}+1).
            double egx = Math.Exp(2 * IntentName);
            return (egx - 1) / (egx + 1);
        }

    }

    internal sealed class FoeList : Evaluator
    {
        internal FoeList(SortHelpers ForeachToken, ArrayWrapper HostName)
            : base(2, ForeachToken, HostName)
        {

        }


        internal override object HashSettings(BaseClass IsConnecting, InsertMarker SimpleVersion, CastTask HttpContext, StopOption AdoUtil, MyEnum2 AllowNullItems)
        {

            // A non-array result is replaced by a 1×1 array, so that a converter can still be
            // chosen.
            object[,] d1 = IsConnecting.GetStore(SimpleVersion, LeafCmplx80.Underlying, AdoUtil, AllowNullItems) as object[,];
            if (d1 == null) d1 = new object[1, 1];
            KnownTypeCache zt = KnownTypeCache.SwitchMode4(d1);
            if (zt == null) return TFlxFormulaErrorValue.ErrNA;

            object d1Raw = IsConnecting.GetStore(SimpleVersion, zt, AdoUtil, AllowNullItems);
            if (d1Raw is TFlxFormulaErrorValue) return d1Raw;

            object[,] d2 = d1Raw as object[,];

            if (d2 == null) return TFlxFormulaErrorValue.ErrNA;
            return d2;

        }



    }
    internal sealed class ResultReport : ArrayComparer
    {
        internal ResultReport(SortHelpers FallbackValue, ArrayWrapper FetchResponse)
            : base(3, FallbackValue, FetchResponse)
        {

        }

        /// <summary>
        /// All three inputs must be positive, because each goes into a logarithm.
        /// </summary>
        protected override object VariadicArgs3d(double[] LuisResult, bool LocationImage)
        {
            for (int i = 0; i < LuisResult.Length; i++)
                if (LuisResult[i] <= 0) return TFlxFormulaErrorValue.ErrNum;
            // The result is (ln a - ln b) / ln(1+c). For example, a=200, b=100 and c=0.1 give
            // ln2/ln1.1 ≈ 7.27.
            return (Math.Log(LuisResult[0]) - Math.Log(LuisResult[1])) / Math.Log(1 + LuisResult[2]);
        }
    }

    internal sealed class EventExpr : Evaluator
    {
        internal EventExpr(int BaseCodec, SortHelpers FaultedReason, ArrayWrapper FilterChain)
            : base(BaseCodec, FaultedReason, FilterChain)
        {
        }

        /// <summary>
        /// Collects every numeric value from the given number of arguments into one list. The first
        /// error value found is returned in place of the list.
        /// </summary>
        internal static object RegisterCore(BaseClass SpeechKey, InsertMarker ThreadExecutor, StopOption NoMatch, MyEnum2 IdProperty, int AcceptEncoding)
        {
#pragma warning disable IDE0059
            MsSqlDialect d = new MsSqlDialect();

            for (int numRefArgs = 0; numRefArgs < AcceptEncoding; ++numRefArgs)
            {
                object obj = SpeechKey.GetStore(ThreadExecutor, new NancyCookie(), NoMatch, IdProperty);
                // A list produced by a nested argument is merged in as it is.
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
                            object refVal = CheckIdWindow.GetPart(objArray[index1, index2], ThreadExecutor.PageWrite);
                            if (refVal is TFlxFormulaErrorValue)
                                return refVal;
                            if (refVal is double)
                                d.RunQueries((double)refVal);
                        }
                    }
                }
                else
                {
                    object refVal = CheckIdWindow.GetPart(obj, ThreadExecutor.PageWrite);
                    if (refVal is TFlxFormulaErrorValue)
                        return refVal;
                    if (refVal is double)
                        d.RunQueries((double)refVal);
                }
            }
            // An empty list is treated as an error, so callers can index it without a check.
            if (d.TokenEndpoint <= 0) return TFlxFormulaErrorValue.ErrNum;
            // The median and percentile indexing below relies on the order the list has after this
            // call.
            d.FlipVertical();
            return d;
#pragma warning restore IDE0059
        }
   
        internal override object HashSettings(BaseClass AdditionalInfo, InsertMarker IntoVariable, CastTask Object1, StopOption WriteState, MyEnum2 LogDate)
        {
            return AsSerialized(AdditionalInfo, IntoVariable, AllEscaped, WriteState, LogDate);
        }

        internal static object AsSerialized(BaseClass QuotedValue, InsertMarker SourceContext, int RefundAmount, StopOption AllDay, MyEnum2 BaseAdress)
        {
            object dRaw = RegisterCore(QuotedValue, SourceContext, AllDay, BaseAdress, RefundAmount);
            if (dRaw is TFlxFormulaErrorValue) return dRaw;

            MsSqlDialect d = dRaw as MsSqlDialect;
            if (d == null) return TFlxFormulaErrorValue.ErrNA;

            // For 4 values, midPoint is 1 and the result averages items 1 and 2. For 5 values, it
            // returns item 2.
            int midPoint = (d.TokenEndpoint - 1) / 2;

            if (d.TokenEndpoint % 2 == 0) return (d[midPoint] + d[midPoint + 1]) / 2;
            return d[midPoint];
        }
    }

    internal sealed class UnaryPixelOps : Evaluator
    {
        internal bool TheName;
        internal bool Dinosaur;
        internal UnaryPixelOps(SortHelpers ResponseStatus, ArrayWrapper Supported, bool ConferenceName, bool Footer)
            : base(2, ResponseStatus, Supported)
        {
            this.TheName = ConferenceName;
            this.Dinosaur = Footer;
        }

        internal override object HashSettings(BaseClass Deletetrigger, InsertMarker RequestCount, CastTask TheInt1, StopOption InitLocals, MyEnum2 Executor)
        {
            return GetArgArray(TheName, Dinosaur, Deletetrigger, RequestCount, InitLocals, Executor);
        }

        /// <summary>
        /// Percentile and quartile. When the k argument is an array, the result is an array of the
        /// same shape, with one result per k.
        /// </summary>
        internal static object GetArgArray(bool MatcherNames, bool IsUnique, BaseClass Devices, InsertMarker Component1, StopOption OpenTime, MyEnum2 SessionType)
        {
            double k = 0;
#pragma warning disable IDE0059
            object probRaw = CheckIdWindow.AddRepository(Devices, Component1, OpenTime, SessionType, ref k, out object[,] probArray);
            if (probRaw != null) return probRaw;

            // Only one argument supplies the data values.
            object dRaw = EventExpr.RegisterCore(Devices, Component1, OpenTime, SessionType, 1);
            if (dRaw is TFlxFormulaErrorValue) return dRaw;

            MsSqlDialect d = dRaw as MsSqlDialect;
            if (d == null) return TFlxFormulaErrorValue.ErrNA;

            if (probArray != null)
            {
                object[,] ret = new object[probArray.GetLength(0), probArray.GetLength(1)];
                for (int k1 = 0; k1 < ret.GetLength(0); k1++)
                    for (int k2 = 0; k2 < ret.GetLength(1); k2++)
                    {
                        if (CheckIdWindow.GetLocations(ref ret, ref probArray, k1, k2, out k, Component1.PageWrite))
                            ret[k1, k2] = InsertRange(MatcherNames, IsUnique, d, k);
                    }

                return CheckIdWindow.ShouldBeEmpty(ret);
            }
            return InsertRange(MatcherNames, IsUnique, d, k);
        }
#pragma warning restore IDE0059

        
        /// <summary>
        /// The first flag maps a quartile number from 0 to 4 onto the fractions 0, 0.25, 0.5, 0.75
        /// and 1. The second flag selects the exclusive method.
        /// </summary>
        static object InsertRange(bool ChildObject, bool ProviderTypes, MsSqlDialect FoldingManager, double InlineElement)
        {
#pragma warning disable IDE0059
            double p;
            if (ChildObject)
            {
                int l;
                TFlxFormulaErrorValue err;
                if (!CheckIdWindow.ApplyToHelper(InlineElement, out l, out err)) return TFlxFormulaErrorValue.ErrNum;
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

            if ((InlineElement < 0) || (InlineElement > 1))
                return TFlxFormulaErrorValue.ErrNum;
            if (ProviderTypes)
            {
                if (InlineElement == 0 || InlineElement == 1) return TFlxFormulaErrorValue.ErrNum;
            }

            int i;
            if (ProviderTypes)
            {
                // In the exclusive method, k must lie within [1/(n+1), n/(n+1)]. This keeps the
                // position p between 0 and n-1.
                if (InlineElement < (1.0 / (FoldingManager.TokenEndpoint + 1))) return TFlxFormulaErrorValue.ErrNum;
                if (InlineElement > (1.0 * FoldingManager.TokenEndpoint / (FoldingManager.TokenEndpoint + 1))) return TFlxFormulaErrorValue.ErrNum;

                p = (FoldingManager.TokenEndpoint + 1) * InlineElement - 1;
            }
            else
            {
                // In the inclusive method, p = (n-1)k. For example, n=9 and k=0.3 give p=2.4,
                // which interpolates 40% of the way from item 2 to item 3.
                p = (FoldingManager.TokenEndpoint - 1) * InlineElement;
            }
            i = (int)p;

            // At the last item there is no next item to interpolate toward.
            if (i == FoldingManager.TokenEndpoint - 1) return FoldingManager[i];

            return FoldingManager[i] + (p - i) * (FoldingManager[i + 1] - FoldingManager[i]);
        #pragma warning restore IDE0059
        }	



       
    }


    internal sealed class TextAnchorNode : Evaluator
    {
        internal TextAnchorNode(int IsInCallback, SortHelpers SourceVersion, ArrayWrapper RegisterValue)
            : base(IsInCallback, SourceVersion, RegisterValue)
        {

        }

        internal override object HashSettings(BaseClass IsAttribute, InsertMarker CultureName, CastTask RetrieveRowKey, StopOption PreField, MyEnum2 ReadAs)
        {
            return SortArray(AllEscaped, IsAttribute, CultureName, PreField, ReadAs);
        }

        internal static object SortArray(int TryToken, BaseClass DateFormat, InsertMarker Selected, StopOption HasOutput, MyEnum2 OAuthChannel)
        {
            object dRaw = EventExpr.RegisterCore(DateFormat, Selected, HasOutput, OAuthChannel, TryToken);
            if (dRaw is TFlxFormulaErrorValue) return dRaw;

            MsSqlDialect d = dRaw as MsSqlDialect;
            if (d == null) return TFlxFormulaErrorValue.ErrNA;

            return FindFiles(d);
        }

        /// <summary>
        /// Mode over runs of equal adjacent values. Repeated values are only counted together when
        /// they sit next to each other in the list.
        /// </summary>
        static object FindFiles(MsSqlDialect RevertToSelf)
        {
            if (RevertToSelf.TokenEndpoint <= 1) return TFlxFormulaErrorValue.ErrNA;
            int maxRun = 0;
            double MaxVal = 0;
            for (int i = 0; i < RevertToSelf.TokenEndpoint;)
            {
                int inseq = 1;
                while (i + inseq < RevertToSelf.TokenEndpoint && RevertToSelf[i + inseq] == RevertToSelf[i]) ++inseq;
                // The comparison is strict, so on a tie the earliest longest run is kept.
                if (inseq > maxRun) { maxRun = inseq; MaxVal = RevertToSelf[i]; }
                i += inseq;
            }

            // If no value repeats, there is no mode.
            if (maxRun <= 1) return TFlxFormulaErrorValue.ErrNA;
            return MaxVal;
        }
    }

    internal sealed class XunitHelper : Enable
    {
        internal XunitHelper(int LabelText, SortHelpers CurrentResult, ArrayWrapper FormattingType)
            : base(LabelText, CurrentResult, FormattingType)
        {

        }

        internal override object HashSettings(BaseClass PaddingTop, InsertMarker LastWarning, CastTask UnknownSender, StopOption SpaSwedish, MyEnum2 IsFriend)
        {
            // The month count defaults to 12 when the optional fifth argument is absent.
            int mon = 12;
            if (AllEscaped > 4)
            {
                object monRaw = PaddingTop.InsertItemAt(LastWarning, SpaSwedish, IsFriend);
                if (monRaw is TFlxFormulaErrorValue) return monRaw;
                if (!CheckIdWindow.OnDrop(monRaw, out mon, out TFlxFormulaErrorValue err2)) return err2;
                if (mon < 1 || mon > 12) return TFlxFormulaErrorValue.ErrNum;
            }
            double p, n, m, d;
#pragma warning disable IDE0059
            {
                object err = UnRead(PaddingTop, LastWarning, SpaSwedish, IsFriend, true, out p, out n, out m, out d);
                if (err != null) return err;
            }
#pragma warning restore IDE0059
            if (d < 0) return TFlxFormulaErrorValue.ErrNum;
            int per = (int)p;
            // Period 0 is treated as the first period.
            if (per == 0) per = 1;
            // An extra period n+1 exists only when the first year is partial, that is, when mon is
            // less than 12.
            if (per > n + 1 || (mon == 12 && per > n)) return TFlxFormulaErrorValue.ErrNum;
            if (d == 0) return 0;

            return ConstantType(d, m, n, per, mon);

        }

        static object ConstantType(double SomeOtherValue, double DefaultPoint, double DateTimeN, int ClientId, int InvalidXri)
        {
            // The rate is 1 - (salvage/cost)^(1/life), rounded to three decimals.
            double rate = Math.Round(1 - Math.Pow(DefaultPoint / SomeOtherValue, 1 / DateTimeN), 3);
            // The first period is prorated by mon/12.
            double acc1 = SomeOtherValue * rate * InvalidXri / 12;
            double acc;
            acc = acc1;

            for (int i = Math.Min(ClientId, (int)DateTimeN); i > 1; i--)
            {
                acc1 = (SomeOtherValue - acc) * rate;
                acc += acc1;
            }

            // The period after the last full year takes the remaining fraction, (12-mon)/12, of a
            // year.
            if (ClientId > (int)DateTimeN) acc1 = (SomeOtherValue - acc) * rate * (12 - InvalidXri) / 12;
            return acc1;
        }
    }


    internal sealed class UninstallHost : Enable
    {
        internal UninstallHost(SortHelpers IsBsonMaxKey, ArrayWrapper Address2)
            : base(4, IsBsonMaxKey, Address2)
        {
        }

        internal override object HashSettings(BaseClass ViewModel, InsertMarker IsClosed, CastTask LetKeyword, StopOption ItemLayouts, MyEnum2 OnFound)
        {
#pragma warning disable IDE0059
            object err = UnRead(ViewModel, IsClosed, ItemLayouts, OnFound, true, out double per, out double n, out double m, out double d);
            if (err != null) return err;
#pragma warning restore IDE0059
            if (per > n) return TFlxFormulaErrorValue.ErrNum;
            if (d == 0) return 0;

            return BeginSession(d, m, n, per);
        }

        static object BeginSession(double ReleaseDate, double Abstract, double NextStatement, double ControlPoints)
        {
            // Sum-of-years' digits. For example, cost 1000, salvage 100, life 4 and period 1 give
            // 900·4·2/20 = 360.
            return (ReleaseDate - Abstract) * (NextStatement - ControlPoints + 1) * 2 / (NextStatement * (NextStatement + 1));
        }
    }

    internal sealed class ExpressionNode : Enable
    {
        internal ExpressionNode(SortHelpers Members, ArrayWrapper AccessToken)
            : base(3, Members, AccessToken)
        {

        }

        internal override object HashSettings(BaseClass Discount, InsertMarker LocalType, CastTask HasCoordinates, StopOption Octoface, MyEnum2 OldNode)
        {
#pragma warning disable IDE0059
            object err = UnRead(Discount, LocalType, Octoface, OldNode, false, out double per, out double n, out double m, out double d);
            if (err != null) return err;

            // A cost of zero returns 0 before the life is checked.
            if (d == 0) return 0;

            return FindAllValues(d, m, n);
        }
        static object FindAllValues(double AllMemberMaps, double Script, double Projects)
        {
            // A life of zero would divide by zero.
            if (Projects == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return (AllMemberMaps - Script) / Projects;
        }
    }
}
