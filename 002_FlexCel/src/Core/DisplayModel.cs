/*
 * Returns the inverse hyperbolic sine of a number, computed as ln(x + √(1 + x²)), with no error
 * checks.
 */
using System;

namespace FlexCel.Core
{
  internal sealed class DisplayModel : BaseObject
  {
    internal DisplayModel(TParsedTokenKind RequestTracing, TFunctionAndCache ShowLines)
      : base(RequestTracing, ShowLines)
    {
    }

    protected override object InvokeCommand(double Tracking, bool MainBundlePath) => (object) Math.Log(Tracking + Math.Sqrt(1.0 + Tracking * Tracking));
  }
}
