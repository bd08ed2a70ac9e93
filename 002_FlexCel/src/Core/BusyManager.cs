/*
 * Evaluates its one argument and returns it only when it reads as text, otherwise an empty string.
 * Errors in the argument pass through unchanged.
 */
namespace FlexCel.Core
{
  internal sealed class BusyManager : TFunctionToken
  {
    internal BusyManager(TParsedTokenKind HostScreen, TFunctionAndCache MapPathsToWeb)
      : base(1, HostScreen, MapPathsToWeb)
    {
    }

    internal override object Evaluate(
      TParsedTokenList CurrentVersion,
      TFormulaCellContext Constraints,
      TRangeAggregator TimeFormatDay,
      TEvalState DifferentProp,
      TEvaluationId IdeTokenCache)
    {
      // Error values are returned as they are, before any conversion is tried.
      object o = CurrentVersion.EvaluateNext(Constraints, DifferentProp, IdeTokenCache);
      if (o is TFlxFormulaErrorValue)
        return o;
      // ReadFile takes the workbook's 1904 date setting; any result that is not a string becomes
      // "".
      return TParsedToken.ReadFile(o, Constraints.Dates1904) is string str ? (object) str : (object) string.Empty;
    }
  }
}
