/*
 * Returns the hour of a serial date-time as a double, passing the bool flag through to
 * FlxDateTime.FromOADate.
 */
namespace FlexCel.Core
{
  internal sealed class TextSegment : BaseObject
  {
    internal TextSegment(TParsedTokenKind ModifierType, TFunctionAndCache NonceStrength)
      : base(ModifierType, NonceStrength)
    {
    }

    protected override object InvokeCommand(double CamelCased, bool AllAfter) => (object) (double) FlxDateTime.FromOADate(CamelCased, AllAfter).Hour;
  }
}
