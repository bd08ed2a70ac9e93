/*
 * Fills a rows-by-columns grid with an arithmetic sequence of numbers. Arguments are read last
 * first: step (default 1), start (default 1), column count (default 1), then row count (default
 * 1). An MvxAppStart value leaves a default in place. Start and step may each be a single number
 * or an array. The result is a new object[rows, cols].
 */
namespace FlexCel.Core
{
  internal class SpecialInput : TFunctionToken
  {
    internal SpecialInput(int Beaker, TParsedTokenKind Author, TFunctionAndCache IsWarnEnabled)
      : base(Beaker, Author, IsWarnEnabled)
    {
    }

    internal override object Evaluate(
      TParsedTokenList JustAInt32,
      TFormulaCellContext BeginRegexType,
      TRangeAggregator OperatorName,
      TEvalState ReadWriteProp,
      TEvaluationId Morning)
    {
      double Within1 = 1.0;
      object[,] C2 = (object[,]) null;
      if (this.FArgCount > 3)
      {
        object o = JustAInt32.EvaluateNext(BeginRegexType, ReadWriteProp, Morning);
        if (o is TFlxFormulaErrorValue)
          return o;
        // An array step goes to C2 and a scalar step goes to Within1; anything else gives
        // ErrValue.
        if (!(o is MvxAppStart) && !TParsedToken.ReadText(o, out C2) && !TParsedToken.Whitespace(o, out Within1, BeginRegexType.Dates1904))
          return (object) TFlxFormulaErrorValue.ErrValue;
      }
      double Within2 = 1.0;
      object[,] C1 = (object[,]) null;
      if (this.FArgCount > 2)
      {
        object o = JustAInt32.EvaluateNext(BeginRegexType, ReadWriteProp, Morning);
        if (o is TFlxFormulaErrorValue)
          return o;
        // An array start goes to C1 and a scalar start goes to Within2, using the same rules as
        // the step.
        if (!(o is MvxAppStart) && !TParsedToken.ReadText(o, out C1) && !TParsedToken.Whitespace(o, out Within2, BeginRegexType.Dates1904))
          return (object) TFlxFormulaErrorValue.ErrValue;
      }
      int Degree1 = 1;
      if (this.FArgCount > 1)
      {
        object o = JustAInt32.EvaluateNext(BeginRegexType, ReadWriteProp, Morning);
        if (o is TFlxFormulaErrorValue)
          return o;
        if (!(o is MvxAppStart))
        {
          TFlxFormulaErrorValue out_error;
          if (!TParsedToken.SpecTestSub(o, out Degree1, out out_error))
            return (object) out_error;
          // Row and column counts below 1 give ErrValue.
          if (Degree1 < 1)
            return (object) TFlxFormulaErrorValue.ErrValue;
        }
      }
      int Degree2 = 1;
      if (this.FArgCount > 0)
      {
        object o = JustAInt32.EvaluateNext(BeginRegexType, ReadWriteProp, Morning);
        if (o is TFlxFormulaErrorValue)
          return o;
        if (!(o is MvxAppStart))
        {
          TFlxFormulaErrorValue out_error;
          if (!TParsedToken.SpecTestSub(o, out Degree2, out out_error))
            return (object) out_error;
          if (Degree2 < 1)
            return (object) TFlxFormulaErrorValue.ErrValue;
        }
      }
      object[,] c = new object[Degree2, Degree1];
      // The running value carries across rows, filling the grid row by row. With 2 rows, 3
      // columns, start 1 and step 1, the grid is {1,2,3; 4,5,6}.
      double Within3 = Within2;
      for (int Count = 0; Count < Degree2; ++Count)
      {
        for (int index = 0; index < Degree1; ++index)
        {
          // When the start is an array, each cell's start is read from C1 at the same row and
          // column; a value that is not a number marks that cell ErrNA.
          if (C1 != null && !TParsedToken.TryHandleChar(TParsedToken.EnumDiff(C1, Count, index), out Within3, BeginRegexType.Dates1904))
            c[Count, index] = (object) TFlxFormulaErrorValue.ErrNA;
          else
          {
            c[Count, index] = (object) Within3;
            if (C2 != null && TParsedToken.TryHandleChar(TParsedToken.EnumDiff(C2, Count, index), out Within1, BeginRegexType.Dates1904))
              Within3 += Within1;
            else
              Within3 += Within1;
          }
        }
      }
      return (object) c;
    }
  }
}
