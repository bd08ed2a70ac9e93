/*
 * Returns the arc cosine of a number, giving ErrNum for inputs outside the range -1 to 1.
 */
using System;

namespace FlexCel.Core
{
  internal sealed class BoolLiteral : BaseObject
  {
    internal BoolLiteral(TParsedTokenKind NumberToTake, TFunctionAndCache Sharded)
      : base(NumberToTake, Sharded)
    {
    }

    protected override object InvokeCommand(double RequestEmail, bool HasExited)
    {
      // Math.Acos yields NaN outside [-1, 1], so that case is turned into a formula error first.
      return Math.Abs(RequestEmail) > 1.0 ? (object) TFlxFormulaErrorValue.ErrNum : (object) Math.Acos(RequestEmail);
    }
  }
}
