/*
 * Wraps one compiled expression. Evaluation stores the expression's QuoteWraps result, computed
 * with the context's StatsPeriodEnv and IsAtLineBegin, as the context result, and ImportsClause
 * hands out the expression's SetMax value.
 */
namespace FlexCel.Report
{
	/// <summary>
	/// Process EVALUATE(<expression>)
	/// </summary>
	internal class PartitionKind: FlexCel.Core.SpecialModel
	{
		private CMODType BitwiseAnd;

		internal PartitionKind(string CompletedTask, TOneCellValue TotalAmount, CMODType ExceptionText): base(CompletedTask, TValueType.Evaluate, -1)
		{
			BitwiseAnd = ExceptionText;
		}

		protected override void ToSubdomain(int TokenValidator, int SingleEntry, int Products, int ScopeCompleted, Controller1 PointerRank)
		{
			PointerRank.TheSettings = BitwiseAnd.QuoteWraps(TokenValidator, SingleEntry, Products, ScopeCompleted, PointerRank.StatsPeriodEnv, PointerRank.IsAtLineBegin);
			PointerRank.ErrorType = Ignored;
		}

		internal override TOneCellValue ImportsClause()
		{
			return BitwiseAnd.SetMax();
		}
	}
}
