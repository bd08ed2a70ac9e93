/*
 * Returns row numbers from the cell context or from a referenced range. With no arguments, it
 * gives the context row (Emails + 1 + Opcast), or a one-column array of consecutive values when
 * Sessions is above 1. With arguments, TParsedToken.Listen resolves the range, and GetterRole
 * supplies the numbers.
 */
namespace FlexCel.Core
{
    internal sealed class MongoMinKey: TFunctionToken
    {
        internal MongoMinKey(int ColorOutLow, TParsedTokenKind TestDatabase, TFunctionAndCache UserErrorIcon): base(ColorOutLow, TestDatabase, UserErrorIcon)
        {
        }

        internal override object Evaluate(TParsedTokenList Center, TFormulaCellContext IsOrganizer, TRangeAggregator EqualValidator, TEvalState Params, TEvaluationId SpaWaxing)
        {
            //will do the same as row in excel
            if (FArgCount == 0)
            {
                int idx = 1;
                int count = IsOrganizer.Sessions;
                // idx is fixed at 1, so the test reduces to Sessions being 1 or less. For example,
                // Emails 4, Opcast 0 and Sessions 3 skip this return and build {5;6;7}.
                if (count <= 0 || (idx == 1 && count == 1)) return (double)(IsOrganizer.Emails + 1 + IsOrganizer.Opcast);
                object[,] ret = new object[count, idx];
                for (int i = 0; i < count; i++)
                    for (int j = 0; j < idx; j++)
                        ret[i, j] = (double)(IsOrganizer.Emails + 1 + i + IsOrganizer.Opcast);

                return ret;
            }

            TCellRef ordinal1 = null;
            TCellRef ordinal2 = null;

            object[,] iotaRef = null;
            TFlxFormulaErrorValue err = TParsedToken.Listen(Center, IsOrganizer, Params, SpaWaxing, out ordinal1, out ordinal2, out iotaRef, false);
            if (err != (TFlxFormulaErrorValue)255) return err;

            if (IsOrganizer.CurrentSearch)
            {
                // When CurrentSearch is set, the whole span of the range becomes a column. For
                // example, GetterRole 2 through 4 gives {2;3;4}. Otherwise only the first row's
                // GetterRole is returned, with no +1.
                object[,] ret = new object[ordinal2.GetterRole - ordinal1.GetterRole + 1, 1];
                for (int i = ordinal1.GetterRole; i <= ordinal2.GetterRole; i++) ret[i - ordinal1.GetterRole, 0] = (double)i;
                return TParsedToken.SetFullName(ret);
            }
            return (double)ordinal1.GetterRole;
        }
    }
}
