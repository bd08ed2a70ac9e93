/*
 * Replaces occurrences of a search string within a text, either all of them or only the Nth one
 * when a fourth argument is given. Arguments come off the list last first, so the optional
 * occurrence number is read before the replacement, search and source texts.
 */
using System;

namespace FlexCel.Core
{
  internal sealed class MetadataSystem : TFunctionToken
  {
    internal MetadataSystem(int ReadWindow, TParsedTokenKind BuiltinType, TFunctionAndCache PostalCode)
      : base(ReadWindow, BuiltinType, PostalCode)
    {
    }

    internal override object Evaluate(
      TParsedTokenList OnceProperties,
      TFormulaCellContext AreChanged,
      TRangeAggregator Binary,
      TEvalState RichStatus,
      TEvaluationId Tomorrow)
    {
      int Destinations = 0;
      // The occurrence number must convert to an integer and be at least 1, or the result is an
      // error.
      if (this.FArgCount > 3)
      {
        object obj = OnceProperties.EvaluateNext(AreChanged, RichStatus, Tomorrow);
        if (obj is TFlxFormulaErrorValue)
          return obj;
        TFlxFormulaErrorValue out_error;
        if (!TParsedToken.PreProcess(obj, out Destinations, out out_error))
          return (object) out_error;
        if (Destinations <= 0)
          return (object) TFlxFormulaErrorValue.ErrValue;
      }
      object obj1 = OnceProperties.EvaluateNext(AreChanged, RichStatus, Tomorrow);
      if (obj1 is TFlxFormulaErrorValue)
        return obj1;
      string str1 = ReactiveList.ValueToText(obj1);
      object obj2 = OnceProperties.EvaluateNext(AreChanged, RichStatus, Tomorrow);
      if (obj2 is TFlxFormulaErrorValue)
        return obj2;
      string Name = ReactiveList.ValueToText(obj2);
      object obj3 = OnceProperties.EvaluateNext(AreChanged, RichStatus, Tomorrow);
      if (obj3 is TFlxFormulaErrorValue)
        return obj3;
      string str2 = ReactiveList.ValueToText(obj3);
      // Empty text to search for changes nothing.
      if (Name.Length == 0)
        return (object) str2;
      // With three arguments, String.Replace swaps every occurrence, comparing ordinally.
      if (this.FArgCount <= 3)
        return (object) str2.Replace(Name, str1);
      int ContextCell = -1;
      // Each pass searches from one past the previous hit. For "a-b-c", "-" and occurrence 2, the
      // hits are 1 and then 3. Finding fewer hits than the requested count returns the text
      // unchanged.
      for (int index = 0; index < Destinations; ++index)
      {
        ContextCell = str2.IndexOf(Name, ContextCell + 1, StringComparison.Ordinal);
        if (ContextCell < 0)
          return (object) str2;
      }
      // Splices the replacement in place of the Nth hit, so the example gives "a-b+c".
      return ContextCell >= 0 ? (object) (str2.Substring(0, ContextCell) + str1 + str2.Substring(ContextCell + Name.Length)) : (object) str2;
    }
  }
}
