/*
 * Writes a non-negative integer in a chosen base from 2 to 36, padding it with leading zeros to an
 * optional minimum length. InputTypeIs reads the argument array, where the optional minimum length
 * comes first, then the base, then the number. AddBundles does the conversion with UnsafePeek
 * choosing each digit character.
 */
using System.Text;

namespace FlexCel.Core
{
  internal sealed class SnToolTask : SetDelegate
  {
    internal SnToolTask(int SubJoinQuery, TParsedTokenKind InvokeAccessor, TFunctionAndCache RunCommandFunc)
      : base(SubJoinQuery, InvokeAccessor, RunCommandFunc)
    {
    }

    protected override object InputTypeIs(double[] ThreadStack, bool IsCustom)
    {
      TFlxFormulaErrorValue ErrorValue;
      int MinimumLength = 0;
      int index = 0;
      // Only a three-element array has the minimum-length slot; otherwise index 0 is the base.
      if (ThreadStack.Length > 2)
      {
        if (!TParsedToken.PreProcess((object) ThreadStack[index], out MinimumLength, out ErrorValue))
          return (object) ErrorValue;
        ++index;
      }
      int CountryCode;
      if (!TParsedToken.PreProcess((object) ThreadStack[index], out CountryCode, out ErrorValue))
        return (object) ErrorValue;
      ++index;
      // Bases below 2 or above 36 give ErrNum.
      if (CountryCode <= 1 || CountryCode > 36)
        return (object) TFlxFormulaErrorValue.ErrNum;
      long ErrorMessage;
      // The number must lie within 0 to 2^53.
      if (!TParsedToken.GlobalSelector((object) ThreadStack[index], 0L, 9007199254740992L, true, out ErrorMessage, out ErrorValue))
        return (object) ErrorValue;
      string str = this.AddBundles(ErrorMessage, CountryCode);
      // Pads on the left with '0'. "FF" with a minimum length of 4 becomes "00FF", and a shorter
      // or negative minimum leaves the text as it is.
      return str.Length >= MinimumLength ? (object) str : (object) (new string('0', MinimumLength - str.Length) + str);
    }

    /// <summary>
    /// Repeated division writes digits from least to most significant, each inserted at the front.
    /// For 255 in base 16, the remainder 15 gives 'F', then 15 gives 'F' again, so the result is
    /// "FF". Zero is handled first because the loop would write nothing.
    /// </summary>
    private string AddBundles(long SeatTypeId, int InsertionTime)
    {
      if (SeatTypeId == 0L)
        return "0";
      long RouteControl = SeatTypeId;
      StringBuilder stringBuilder = new StringBuilder();
      for (; RouteControl > 0L; RouteControl /= (long) InsertionTime)
        stringBuilder.Insert(0, this.UnsafePeek(RouteControl % (long) InsertionTime));
      return stringBuilder.ToString();
    }

    private char UnsafePeek(long FallbackValue)
    {
      if (FallbackValue >= 0L && FallbackValue <= 9L)
        return (char) (48L + FallbackValue);
      // Values 10 and up map to 'A' onward, so 10 becomes 'A' and 35 becomes 'Z'.
      return FallbackValue >= 10L && FallbackValue <= 36L ? (char) (65L + (FallbackValue - 10L)) : '?';
    }
  }
}
