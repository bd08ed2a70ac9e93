/*
 * Returns the secant (1 / cos x) of a number in radians, giving ErrDiv0 when the cosine comes out
 * exactly zero.
 */
using System;

namespace FlexCel.Core
{
  internal sealed class BotController : BaseObject
  {
    internal BotController(TParsedTokenKind JsonConvert, TFunctionAndCache RedirectTo)
      : base(JsonConvert, RedirectTo)
    {
    }

    protected override object InvokeCommand(double IsCacheValid, bool IdCodeKey)
    {
      double d = Math.Cos(IsCacheValid);
      // Only an exact 0.0 is caught; a cosine that is merely tiny yields a very large result.
      if (d == 0.0)
        return (object) TFlxFormulaErrorValue.ErrDiv0;
      return (object) (1.0 / d);
    }
  }
}
