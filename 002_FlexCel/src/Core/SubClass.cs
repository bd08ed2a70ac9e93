/*
 * Returns the inverse hyperbolic tangent, computed as (ln(1 + x) − ln(1 − x)) / 2.
 */
using System;

namespace FlexCel.Core
{
  internal sealed class SubClass : BaseObject
  {
    internal SubClass(TParsedTokenKind CommitId, TFunctionAndCache ItemLayouts)
      : base(CommitId, ItemLayouts)
    {
    }

    protected override object InvokeCommand(double InvalidDSig, bool IsThis) => (object) ((Math.Log(1.0 + InvalidDSig) - Math.Log(1.0 - InvalidDSig)) / 2.0);
  }
}
