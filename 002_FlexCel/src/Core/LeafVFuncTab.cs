/*
 * Builds a text cell reference from a row, a column, a reference-style code, a notation flag and
 * an optional sheet name. Evaluate sets up five slots with their defaults and kinds and hands them
 * to DeployElevated. SetPinvokeMap unpacks the slots in the same order and passes them to OnCopy,
 * which checks the ranges and builds a TCellAddress.
 */
namespace FlexCel.Core
{
  internal sealed class LeafVFuncTab : TFunctionToken
  {
    internal LeafVFuncTab(int RollbackCalled, TParsedTokenKind HasEquals, TFunctionAndCache JoinIdentifier)
      : base(RollbackCalled, HasEquals, JoinIdentifier)
    {
    }

    internal override object Evaluate(
      TParsedTokenList IsDefinition,
      TFormulaCellContext DetailKey,
      TRangeAggregator AutoLoggerName,
      TEvalState IsBinary,
      TEvaluationId HasFiles)
    {
      // Slot order is row, column, style code (default 1), notation flag (default true) and sheet
      // name (default empty). The SparkleGitBin kinds line up one for one.
      object[] ObjectCount = new object[5]
      {
        (object) 0,
        (object) 0,
        (object) 1,
        (object) true,
        (object) string.Empty
      };
      return this.DeployElevated(IsDefinition, DetailKey, IsBinary, HasFiles, this.FArgCount, ref ObjectCount, new SparkleGitBin[5]
      {
        SparkleGitBin.MessageText,
        SparkleGitBin.MessageText,
        SparkleGitBin.MessageText,
        SparkleGitBin.BodyBlock,
        SparkleGitBin.HttpPortJson
      }, false);
    }

    protected override object SetPinvokeMap(TFormulaCellContext BestCandidate, object[] CurrentDomain) => LeafVFuncTab.OnCopy(BestCandidate, (int) CurrentDomain[0], (int) CurrentDomain[1], (int) CurrentDomain[2], (bool) CurrentDomain[3], (string) CurrentDomain[4]);

    private static object OnCopy(
      TFormulaCellContext InsertBanner,
      int CacheKey,
      int Dimensions,
      int ArgTypes,
      bool Sharded,
      string IsAccepted)
    {
      // With FlxConsts.Country set to TExcelVersion.v97_2003, style codes 1–8 are accepted;
      // otherwise only 1–4 are.
      if (FlxConsts.Country == TExcelVersion.v97_2003)
      {
        if (ArgTypes <= 0 || ArgTypes > 8)
          return (object) TFlxFormulaErrorValue.ErrValue;
      }
      else if (ArgTypes <= 0 || ArgTypes > 4)
        return (object) TFlxFormulaErrorValue.ErrValue;
      // Folds codes 5–8 onto 1–4, so code 6 becomes (6 - 1) % 4 + 1 = 2.
      int num = (ArgTypes - 1) % 4 + 1;
      // Both the row and the column may go one past the sheet maxima; zero or negative values give
      // ErrValue.
      if (Dimensions <= 0 || Dimensions > FlxConsts.Max_Columns + 1)
        return (object) TFlxFormulaErrorValue.ErrValue;
      if (CacheKey <= 0 || CacheKey > FlxConsts.Max_Rows + 1)
        return (object) TFlxFormulaErrorValue.ErrValue;
      // The first flag is true for folded codes 1 and 2, and the second for odd codes 1 and 3.
      // Code 2, for example, gives (true, false).
      TCellAddress TCellAddress = new TCellAddress(IsAccepted, CacheKey, Dimensions, num <= 2, (num & 1) != 0);
      // A true notation flag returns CellRef; otherwise CellRefR1C1 is called with -1, -1.
      return Sharded ? (object) TCellAddress.CellRef : (object) TCellAddress.CellRefR1C1(-1, -1);
    }
  }
}
