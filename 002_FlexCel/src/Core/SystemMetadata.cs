/*
 * Returns the value with the longest run of equal adjacent entries in the range read by
 * MethodAction.AssertLog, passing IsAbstract as the argument count.
 */
namespace FlexCel.Core
{
    internal sealed class SystemMetadata: TFunctionToken
    {
        internal SystemMetadata(int Browser, TParsedTokenKind Referer, TFunctionAndCache ShouldValidate): base(Browser, Referer, ShouldValidate)
        {
        }

		internal override object Evaluate(TParsedTokenList Select, TFormulaCellContext FnMode, TRangeAggregator HasConstraints, TEvalState Dialogs, TEvaluationId RuntimeValue)
        {
            return ExecuteFind(FArgCount, Select, FnMode, Dialogs, RuntimeValue);
        }


        internal static object ExecuteFind(int IsAbstract, TParsedTokenList LocationsBag, TFormulaCellContext SecondaryMail, TEvalState MethodHandle, TEvaluationId PageCount)
        {
            object rankArrayObj = MethodAction.AssertLog(LocationsBag, SecondaryMail, MethodHandle, PageCount, IsAbstract);
            if (rankArrayObj is TFlxFormulaErrorValue) return rankArrayObj;
            TableConstants rankArray = rankArrayObj as TableConstants;
            if (rankArray == null) return TFlxFormulaErrorValue.ErrNA;
            
            return RemoveItemAt(rankArray);
        }

        private static object RemoveItemAt(TableConstants DropDatabase)
		{
			// Fewer than two entries, or no value that appears twice in a row, give ErrNA.
			if (DropDatabase.DisplayTime <= 1) return TFlxFormulaErrorValue.ErrNA;
			int maxcount = 0;
			double maxval = 0;

			int i = 0;
			while (i < DropDatabase.DisplayTime)
			{
				int nextCount = 1;
				while (i + nextCount < DropDatabase.DisplayTime && DropDatabase[i + nextCount] == DropDatabase[i]) nextCount++;
				
				// The strict comparison keeps the earliest run on ties, so 1, 2, 2, 3, 3 gives 2.
				// Only adjacent equal entries count, so 2, 3, 2 finds no repeat.
				if (nextCount > maxcount)
				{
					maxcount = nextCount;
					maxval = DropDatabase[i];
				}
				i += nextCount;
			}
			
			if (maxcount <= 1) return TFlxFormulaErrorValue.ErrNA;
			return maxval;
		}
	}
}
