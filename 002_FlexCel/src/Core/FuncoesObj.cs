/*
 * Evaluates two arguments and puts the one evaluated first wherever the one evaluated second is an
 * error. ArgModel does this for any error value, and CloudsData does it only for #N/A. A single
 * error result is replaced by the whole first value. In an array result each matching cell is
 * replaced, and that array is changed in place and returned.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal sealed class ArgModel : TFunctionToken
    {
        /// <summary>
        /// The base receives 2, matching the two values this Evaluate reads.
        /// </summary>
        internal ArgModel(TParsedTokenKind SpaRoom9, TFunctionAndCache HoistedThis) : base(2, SpaRoom9, HoistedThis) { }

        internal override object Evaluate(TParsedTokenList Telescope, TFormulaCellContext UserState, TRangeAggregator Success, TEvalState UrlCategory, TEvaluationId EmailPrompt)
        {
            object param = Telescope.EvaluateNext(UserState, UrlCategory, EmailPrompt);
            // Both arguments are evaluated before any check, so the fallback is read even when the
            // other value holds no error.
            int s = Telescope.AssignTest();

            object v = Telescope.EvaluateNext(UserState, UrlCategory, EmailPrompt);

            Telescope.FillProperties(s);
            Telescope.Retrieve();

            object[,] parsed = v as object[,];
            object[,] guid = param as object[,];
            if (parsed != null)
            {
                for (int i = 0; i < parsed.GetLength(0); i++)
                {
                    for (int j = 0; j < parsed.GetLength(1); j++)
                    {
                        if (parsed[i, j] is TFlxFormulaErrorValue)
                        {
                            // An array fallback is passed with i and j to EnumDiff, so
                            // replacements follow cell position; a scalar fallback fills every
                            // error cell.
                            if (guid != null)
                                parsed[i, j] = TParsedToken.EnumDiff(guid, i, j);
                            else
                                parsed[i, j] = param;
                        }
                    }
                }
            }

            if (v is TFlxFormulaErrorValue)
                return param;


            return v;
        }
    }

    internal sealed class CloudsData : TFunctionToken
    {
        internal CloudsData(TParsedTokenKind UpdateObject, TFunctionAndCache FillSelection) : base(2, UpdateObject, FillSelection) { }

        internal override object Evaluate(TParsedTokenList ItemType, TFormulaCellContext RequestData, TRangeAggregator AssetFilenames, TEvalState BookRestaurant, TEvaluationId ShortcutKey)
        {
            object param = ItemType.EvaluateNext(RequestData, BookRestaurant, ShortcutKey);
            int s = ItemType.AssignTest();

            object v = ItemType.EvaluateNext(RequestData, BookRestaurant, ShortcutKey);

            ItemType.FillProperties(s);
            ItemType.Retrieve();

            object[,] parsed = v as object[,];
            object[,] guid = param as object[,];
            if (parsed != null)
            {
                for (int i = 0; i < parsed.GetLength(0); i++)
                {
                    for (int j = 0; j < parsed.GetLength(1); j++)
                    {
                        // Only #N/A is replaced here; other errors such as #VALUE! stay in the
                        // array as they are.
                        if (parsed[i, j] is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)parsed[i, j] == TFlxFormulaErrorValue.ErrNA)
                        {
                            if (guid != null)
                                parsed[i, j] = TParsedToken.EnumDiff(guid, i, j);
                            else
                                parsed[i, j] = param;
                        }
                    }
                }
            }

            if (v is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)v == TFlxFormulaErrorValue.ErrNA)
                return param;

            return v;
        }
    }

}
