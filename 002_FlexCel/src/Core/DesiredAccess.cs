/*
 * Returns the cotangent (1 / tan x) of a number in radians, giving ErrDiv0 for a zero tangent and
 * ErrNum for an infinite or NaN tangent.
 */
using System;

namespace FlexCel.Core
{
  internal sealed class DesiredAccess : BaseObject
  {
    internal DesiredAccess(TParsedTokenKind ReadSymbols, TFunctionAndCache ManagedType)
      : base(ReadSymbols, ManagedType)
    {
    }

    protected override object InvokeCommand(double CacheFilename, bool AllRules)
    {
      double a = Math.Tan(CacheFilename);
      if (a == 0.0)
        return (object) TFlxFormulaErrorValue.ErrDiv0;
      // A NaN or infinite tangent, such as for an infinite input, becomes ErrNum instead of being
      // divided.
      return double.IsInfinity(a) || double.IsNaN(a) ? (object) TFlxFormulaErrorValue.ErrNum : (object) (1.0 / a);
    }
  }
}
