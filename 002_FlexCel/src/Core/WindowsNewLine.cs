/*
 * Converts a number from 0 to 255 to a byte, maps it through TextCodec.GetNextNode, and returns
 * that result as invariant-culture text.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
  internal sealed class WindowsNewLine : BaseObject
  {
    internal WindowsNewLine(TParsedTokenKind StrokeColor, TFunctionAndCache Member1)
      : base(StrokeColor, Member1)
    {
    }

    protected override object InvokeCommand(double GridFSSettings, bool ValueUser)
    {
      // PreProcess must turn the number into an int, otherwise its error value is returned.
      if (!TParsedToken.PreProcess((object) GridFSSettings, out int ErrorMessage, out TFlxFormulaErrorValue ErrorValue))
        return (object) ErrorValue;
      // Values outside 0–255 give ErrValue before the byte cast, so the cast cannot wrap.
      return ErrorMessage < 0 || ErrorMessage > (int) byte.MaxValue ? (object) TFlxFormulaErrorValue.ErrValue : (object) TextCodec.GetNextNode((byte) ErrorMessage).ToString((IFormatProvider) CultureInfo.InvariantCulture);
    }
  }
}
