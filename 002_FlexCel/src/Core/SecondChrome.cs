/*
 * Evaluates a one-argument operation in two stages. The number (second argument) and an optional
 * count (third argument, default 3) are read first. InPlaceMulAdd then evaluates the first
 * argument through a PropertyHelper built from that number and passes the number and count to the
 * NullableEnums result.
 */
namespace FlexCel.Core
{
  internal sealed class SecondChrome : TFunctionToken
  {
    internal SecondChrome(int OrderDetails, TParsedTokenKind MessageLog, TFunctionAndCache AdminDistrict)
      : base(OrderDetails, MessageLog, AdminDistrict)
    {
    }

    internal override object Evaluate(
      TParsedTokenList AllModes,
      TFormulaCellContext NumberOfErrors,
      TRangeAggregator IsValueType,
      TEvalState HasBeenFlushed,
      TEvaluationId AllPlans)
    {
      int Beaker = 3;
      if (this.FArgCount > 2)
      {
        object obj = AllModes.EvaluateNext(NumberOfErrors, HasBeenFlushed, AllPlans);
        if (obj is TFlxFormulaErrorValue)
          return obj;
        TFlxFormulaErrorValue out_error;
        if (!TParsedToken.SpecTestSub(obj, out Beaker, out out_error))
          return (object) out_error;
        // The count must be at least 1; zero or negative gives ErrNum.
        if (Beaker < 1)
          return (object) TFlxFormulaErrorValue.ErrNum;
      }
      object Start = AllModes.EvaluateNext(NumberOfErrors, HasBeenFlushed, AllPlans);
      if (Start is TFlxFormulaErrorValue)
        return Start;
      double Within;
      if (!TParsedToken.TryHandleChar(Start, out Within, NumberOfErrors.Dates1904))
        return (object) TFlxFormulaErrorValue.ErrValue;
      return this.InPlaceMulAdd(Within, (double) Beaker, AllModes, NumberOfErrors, new PropertyHelper(Within), HasBeenFlushed, AllPlans);
    }

    private object InPlaceMulAdd(
      double MeetingInfo,
      double IsXrds,
      TParsedTokenList DateTimeN,
      TFormulaCellContext AnythingElse,
      PropertyHelper WorkerThreads,
      TEvalState SwitchToken,
      TEvaluationId IsOnce)
    {
      // The first argument is evaluated with WorkerThreads attached, not plain EvaluateNext. An
      // array result is passed through AddWarningOnly before it is checked.
      object ContextId = DateTimeN.EvaluateNextWith(AnythingElse, WorkerThreads, SwitchToken, IsOnce);
      if (ContextId is object[,])
        ContextId = WorkerThreads.AddWarningOnly(ContextId as object[,]);
      if (ContextId is TFlxFormulaErrorValue)
        return ContextId;
      // A null result yields 0, a NullableEnums result yields PhaseOne(number, count), and
      // anything else yields ErrNA.
      if (ContextId == null)
        return (object) 0;
      return ContextId is NullableEnums nEnum ? nEnum.PhaseOne(MeetingInfo, IsXrds) : (object) TFlxFormulaErrorValue.ErrNA;
    }
  }
}
