/*
 * Returns the Unicode code point of a string's first character, giving ErrValue for null or empty
 * text.
 */
namespace FlexCel.Core
{
  internal sealed class LeafChar : NoiseData
  {
    internal LeafChar(TParsedTokenKind DefaultVisible, TFunctionAndCache StartPosition)
      : base(DefaultVisible, StartPosition)
    {
    }

    /// <summary>
    /// ConvertToUtf32 joins a surrogate pair at index 0 into one code point above 0xFFFF.
    /// </summary>
    protected override object RelativeUrls(string LastIntent, bool IsFixed) => LastIntent != null && LastIntent.Length > 0 ? (object) char.ConvertToUtf32(LastIntent, 0) : (object) TFlxFormulaErrorValue.ErrValue;
  }
}
