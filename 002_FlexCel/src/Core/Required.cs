/*
 * Formats a number as text with a given count of decimals, and can leave out the group separators.
 * Arguments are read last first: an optional no-separator flag, then an optional decimal count
 * (default 2), then the number itself.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
  internal sealed class Required : TFunctionToken
  {
    internal Required(int LocationsBag, TParsedTokenKind Magenta, TFunctionAndCache Libexec)
      : base(LocationsBag, Magenta, Libexec)
    {
    }

    internal override object Evaluate(
      TParsedTokenList IsAuthorized,
      TFormulaCellContext RatingCount,
      TRangeAggregator PersistIfNull,
      TEvalState ImportFromFile,
      TEvaluationId Optimisation)
    {
      bool a = false;
      if (this.FArgCount > 2)
      {
        object obj = IsAuthorized.EvaluateNext(RatingCount, ImportFromFile, Optimisation);
        if (obj is TFlxFormulaErrorValue)
          return obj;
        // UpdateSeats must turn the flag argument into a bool, otherwise the result is ErrValue.
        if (!TParsedToken.UpdateSeats(obj, out a))
          return (object) TFlxFormulaErrorValue.ErrValue;
      }
      int Degree = 2;
      if (this.FArgCount > 1)
      {
        object obj = IsAuthorized.EvaluateNext(RatingCount, ImportFromFile, Optimisation);
        if (obj is TFlxFormulaErrorValue)
          return obj;
        TFlxFormulaErrorValue out_error;
        if (!TParsedToken.SpecTestSub(obj, out Degree, out out_error))
          return (object) out_error;
      }
      // Decimal counts above 127 are rejected; negative counts are allowed.
      if (Degree > 127)
        return (object) TFlxFormulaErrorValue.ErrValue;
      object o = IsAuthorized.EvaluateNext(RatingCount, ImportFromFile, Optimisation);
      if (o is TFlxFormulaErrorValue)
        return o;
      double Within;
      if (!TParsedToken.TryHandleChar(o, out Within, RatingCount.Dates1904))
        return (object) TFlxFormulaErrorValue.ErrValue;
      // n is the precision passed to the .NET format string and is clamped to 0–15. Degree itself,
      // which may be negative or larger than 15, goes unclamped to FindOrderPage.
      int n = Degree;
      if (n < 0)
        n = 0;
      if (n > 15)
        n = 15;
      double NumberToRound = TParsedToken.FindOrderPage(Within, Degree);
      // "F" writes no group separators and "N" writes them; both use the current culture's
      // symbols.
      string format = a ? "F" : "N";
      string s = NumberToRound.ToString(format + n.ToString((IFormatProvider) CultureInfo.InvariantCulture), (IFormatProvider) CultureInfo.CurrentCulture);
      // Decimals beyond 15 are padded with literal zeros. A count of 20 formats with 15 digits and
      // appends 5 '0' characters.
      if (Degree > n)
        s += new string('0', Degree - n);
      return (object) s;
    }
  }
}
