/*
 * Aggregators that fold a stream of numbers, one Process call per value, and expose the outcome
 * through a result property read after the last call. A shared base floors each non-negative value
 * and combines it with a running result, with greatest-common-divisor and least-common-multiple
 * variants. Other classes divide PostXml of the floored total by the product of per-value PostXml
 * results, count distinct in-range dates on unflagged weekdays, sum coefficients times growing
 * powers, or collect the raw values. Each instance keeps its own running state.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
internal abstract class UserEx : IUserDefinedFunctionAggregator
{
    /// <summary>
    /// c1 holds the running result and is meaningful only after the first accepted value sets
    /// initialized.
    /// </summary>
    private double c1;
    private bool initialized;
    private bool has_error = false;

    protected abstract double SetWithBuffer(double RequestUrl, double Humidity);

    #region IUserDefinedFunctionAggregator Members

    public bool Process(double ConnectTimeout, out TFlxFormulaErrorValue AThing)
    {
        AThing = TFlxFormulaErrorValue.ErrNA;
        // A negative value, or one above 2^53 (past which doubles cannot hold every integer), sets
        // has_error for good: later values are ignored and the result becomes #NUM, while Process
        // itself still returns true.
        if (ConnectTimeout < 0) has_error = true;
        if (ConnectTimeout < 0 || ConnectTimeout > Math.Pow(2, 53)) has_error = true;
        if (has_error) return true;

        // The first value seeds c1 directly and each later one is combined through SetWithBuffer,
        // so under GCD the inputs 12, 18, 8 give 12, then 6, then 2.
        if (initialized)
            c1 = SetWithBuffer(c1, Math.Floor(ConnectTimeout));
        else
        {
            c1 = Math.Floor(ConnectTimeout);
            initialized = true;
        }
        return true;
    }

    public object IsTypeBuilder
    {
        get 
        {
            // No values at all also yields #NUM.
            if (has_error || !initialized) return TFlxFormulaErrorValue.ErrNum;
            return c1; 
        }
    }

    #endregion

    #region Constructors

    protected UserEx()
        : base()
    {
    }

    #endregion
}

#region Miscellaneous UDF

internal class OtherDto: UserEx
{
    #region IUserDefinedFunctionAggregator Members

    protected override double SetWithBuffer(double Balance, double NumberToLimit)
    {
        return TestUnderflow(Balance, NumberToLimit);
    }

    /// <summary>
    /// Euclid's algorithm by repeated remainder: for 12 and 18, 18 % 12 = 6, then 12 % 6 = 0, so 6
    /// is returned. A zero argument returns the other one, and two zeros return 0.
    /// </summary>
    internal static double TestUnderflow(double CanSet, double ChildrenTokens)
    {
        while (CanSet != 0 && ChildrenTokens != 0)
        {
            if (CanSet > ChildrenTokens) CanSet %= ChildrenTokens;
            else ChildrenTokens %= CanSet;
        }

        if (CanSet == 0) return ChildrenTokens;
        return CanSet;
    }


    #endregion
}

internal class SectionSym: UserEx
{
    protected override double SetWithBuffer(double ResolvedLinkTo, double TryToken)
    {
        // The least common multiple is a*b/gcd, so 4 and 6 give 24 / 2 = 12; the gcd is zero only
        // when both inputs are zero.
        double d = OtherDto.TestUnderflow(ResolvedLinkTo, TryToken);
        if (d == 0) return 0; //This should never happen for numbers that pass "initialized" test.

        return ResolvedLinkTo * TryToken / d;
    }
}


#region ResolvedEvent

internal class ResolvedEvent : IUserDefinedFunctionAggregator
{
    /// <summary>
    /// c1 is the running product of PostXml over each input, starting at 1, and LoggerEvents is the
    /// running sum of the floored inputs.
    /// </summary>
    private double c1 = 1;
    private double LoggerEvents = 0;
    private bool has_error = false;
    #region IUserDefinedFunctionAggregator Members

    public bool Process(double FaultedMessage, out TFlxFormulaErrorValue ByExpressions)
    {
        ByExpressions = TFlxFormulaErrorValue.ErrNA;
        // Inputs outside 0 to 170 set a permanent error; for accepted values the int cast and
        // Math.Floor agree, since those values are non-negative.
        if (FaultedMessage < 0 || FaultedMessage > 170) has_error = true;
        if (has_error) return true;

        double i = FlexCel.Core.OpenQasmDriver.PostXml((int)FaultedMessage);

        LoggerEvents += Math.Floor(FaultedMessage);
        c1 *= i;

        return true;
    }

    public object RetrieveRowKey
    {
        get 
        {
            // The checks run in order: an input error gives #NUM, a zero product gives #DIV/0!,
            // and a total above 170 gives #NUM. With no inputs the result is PostXml(0) divided by
            // 1.
            if (has_error) return TFlxFormulaErrorValue.ErrNum;
            if (c1 == 0) return TFlxFormulaErrorValue.ErrDiv0;
            if (LoggerEvents > 170) return TFlxFormulaErrorValue.ErrNum;
            return FlexCel.Core.OpenQasmDriver.PostXml((int)LoggerEvents) / c1; 
        }
    }

    #endregion
}

#endregion

#region IconBarManager

internal class IconBarManager : IUserDefinedFunctionAggregator
{
    /// <summary>
    /// EndTimeUtc holds each counted date inside the range and ModeImpl each date seen outside it;
    /// both use the date as key and value, acting as sets.
    /// </summary>
    private Dictionary<DateTime, DateTime> EndTimeUtc = new Dictionary<DateTime,DateTime>();
    private Dictionary<DateTime, DateTime> ModeImpl = new Dictionary<DateTime, DateTime>();
    private readonly ExcelFile Secret;
    private readonly DateTime NegPattern;
    private readonly DateTime EndNodeDict;

    internal bool[] DisposedValue;

    /// <summary>
    /// The bounds are stored in order, so NegPattern is never after EndNodeDict. CurrentKey is
    /// indexed by DayOfWeek (Sunday 0 to Saturday 6), so it needs seven entries, and true marks a
    /// weekday to skip.
    /// </summary>
    public IconBarManager(ExcelFile ValidatorType, DateTime ContainerPath, DateTime UseModalUi, bool[] CurrentKey)
    {
        Secret = ValidatorType;
        if (ContainerPath <= UseModalUi)
        {
            NegPattern = ContainerPath;
            EndNodeDict = UseModalUi;
        }
        else
        {
            NegPattern = UseModalUi;
            EndNodeDict = ContainerPath;
        }

        DisposedValue = CurrentKey;
    }

    #region IUserDefinedFunctionAggregator Members

    public bool Process(double ReservationId, out TFlxFormulaErrorValue CacheManager)
    {
        CacheManager = TFlxFormulaErrorValue.ErrNA;
        DateTime Key;
        // The value is floored to a whole day and converted with the workbook's 1904 setting; a
        // negative value or one that does not convert fails with #NUM and false.
        if (ReservationId < 0 || !FlxDateTime.TryFromOADate(Math.Floor(ReservationId), Secret.OptionsDates1904, out Key))
            {
                CacheManager = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

        if (Key < NegPattern || Key > EndNodeDict)
        {
            ModeImpl[Key] = Key;
            return true;
        }

        // Dates on flagged weekdays and dates already counted are skipped, which also keeps Add
        // from throwing on a duplicate key.
        if (AreNotEqual(Key)) return true;
        EndTimeUtc.Add(Key, Key);

        return true;
    }

    public bool AreNotEqual(DateTime QueryUrl)
    {
        return ValidateHex(QueryUrl) || EndTimeUtc.ContainsKey(QueryUrl);
    }

    public bool ValidateHex(DateTime BlobEndpoint)
    {
        return DisposedValue[(int)BlobEndpoint.DayOfWeek];
    }

    public bool UnpackTask(DateTime ShowRequestId)
    {
        return ModeImpl.ContainsKey(ShowRequestId);
    }

    /// <summary>
    /// Number of distinct in-range dates on unflagged weekdays.
    /// </summary>
    public int PrivateGetter
    {
        get
        {
            return EndTimeUtc.Count;
        }
    }

    #endregion
}
#endregion

#region BsonNull
internal class BsonNull : IUserDefinedFunctionAggregator
{
    private readonly double HandlerSource;
    private readonly double Origin;
    private readonly double ShouldDo;
    private double Dict1 = 0;
    private double IsSet = 0;

    public BsonNull(double HttpBadRequest, double WrappedNode, double IsNestedPublic)
    {
        HandlerSource = HttpBadRequest;
        Origin = WrappedNode;
        ShouldDo = IsNestedPublic;
    }

    #region IUserDefinedFunctionAggregator Members

    public bool Process(double ResourceFiles, out TFlxFormulaErrorValue TokenLength)
    {
        TokenLength = TFlxFormulaErrorValue.ErrNA;
        // Term i is value * HandlerSource^(Origin + i*ShouldDo), with i counted by IsSet from 0.
        // With parameters 2, 1, 1 and inputs 3 and 5, this gives 3*2^1 = 6 plus 5*2^2 = 20, a
        // total of 26.
        double d = ResourceFiles * Math.Pow(HandlerSource, Origin + IsSet * ShouldDo);
        // A NaN term, such as a negative base with a fractional exponent, adds 0 but still
        // advances the index.
        if (Double.IsNaN(d)) d = 0;
        Dict1 += d;
        IsSet++;
        return true;
    }

    public object Server
    {
        get 
        {
            // No terms gives #N/A rather than 0.
            if (IsSet == 0) return TFlxFormulaErrorValue.ErrNA;
            return Dict1; 
        }
    }
    #endregion
}
#endregion

#region MiniNode
internal class MiniNode : IUserDefinedFunctionAggregator
{
    private readonly List<double> NotExtended;
    public MiniNode()
    {
        NotExtended = new List<double>();
    }

    #region IUserDefinedFunctionAggregator Members

    public bool Process(double WhileToken, out TFlxFormulaErrorValue AllowsAmount)
    {
        AllowsAmount = (TFlxFormulaErrorValue)0xFF;
        // Every value is kept in arrival order, unfiltered; BuildTree returns a new array copy of
        // them.
        NotExtended.Add(WhileToken);
        return true;
    }
    #endregion

    internal double[] BuildTree()
    {
        return NotExtended.ToArray();
    }
}
#endregion

#endregion
}
