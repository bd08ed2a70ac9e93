/*
 * Builds a new string by cutting a span out of a text and splicing replacement text in its place.
 * Evaluate sets up four slots, holding the text, a 1-based start, a length and the replacement,
 * with their defaults and kinds, and hands them to DeployElevated. SetPinvokeMap then reads those
 * slots with casts that must match the types set up here.
 */
namespace FlexCel.Core
{
  internal sealed class AccountCreated : TFunctionToken
  {
    internal AccountCreated(TParsedTokenKind Placement, TFunctionAndCache ResetPeriod)
      : base(4, Placement, ResetPeriod)
    {
    }

    internal override object Evaluate(
      TParsedTokenList NoSpellCheck,
      TFormulaCellContext ThreadCount,
      TRangeAggregator ChildSpaces,
      TEvalState Author,
      TEvaluationId LineHeight)
    {
      // Slot order is text, start position, character count, replacement text; the SparkleGitBin
      // array below gives one kind per slot in the same order.
      object[] ObjectCount = new object[4]
      {
        (object) string.Empty,
        (object) 0,
        (object) 0,
        (object) string.Empty
      };
      return this.DeployElevated(NoSpellCheck, ThreadCount, Author, LineHeight, this.FArgCount, ref ObjectCount, new SparkleGitBin[4]
      {
        SparkleGitBin.HttpPortJson,
        SparkleGitBin.PartialContent,
        SparkleGitBin.PartialContent,
        SparkleGitBin.HttpPortJson
      }, false);
    }

    protected override object SetPinvokeMap(TFormulaCellContext Restart, object[] ObjectCount)
    {
      string a = (string) ObjectCount[0];
      int num1 = (int) ObjectCount[1];
      int num2 = (int) ObjectCount[2];
      string b = (string) ObjectCount[3];
      // The start is 1-based and must be at least 1, and the count may be zero; either rule broken
      // gives ErrValue.
      if (num1 <= 0 || num2 < 0)
        return (object) TFlxFormulaErrorValue.ErrValue;
      // Keeps the text before the start, appends the replacement, then keeps the text after the
      // removed span. For "abcdef" with start 3, count 2 and "XY", the prefix is "ab", the suffix
      // begins at index 4 ("ef"), and the result is "abXYef". A start past the end keeps the whole
      // text and appends the replacement.
      return (object) ((num1 - 1 < a.Length ? a.Substring(0, num1 - 1) : a) + b + (num1 - 1 + num2 < a.Length ? a.Substring(num1 - 1 + num2) : string.Empty));
    }
  }
}
