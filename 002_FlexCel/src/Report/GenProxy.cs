/*
 * Abstract base for aggregate tags that keeps the dataset link, a column index, an optional
 * per-row formula and an optional per-row filter. It gives subclasses such as FlashProvider two
 * row helpers to call inside their row loop. TestInt64Shell reads the current row's value.
 * TryGetOneValue tells the caller whether the filter rejects the row.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    #region GenProxy
    internal abstract class GenProxy : MarshalInfo
    {
        /// <summary>
        /// The column index; a negative value means no column.
        /// </summary>
        protected int PairSplitter;
        [Borrower]
        protected ConstantCast Unwrappers;
        protected GetFreshStats RawChunkBulk;
        protected GetFreshStats ObjectList;
        protected string OrderViewModel;

        protected GenProxy(string FavoriteTeams, TOneCellValue LuisServiceIds, ConstantCast Member6, int RoundingMode, GetFreshStats OptionIndex, GetFreshStats Recover, string UserQuestion, TValueType FinalValue)
            : base(FavoriteTeams, FinalValue, -1)
        {
            PairSplitter = RoundingMode;
            Unwrappers = Member6;
            RawChunkBulk = OptionIndex;
            ObjectList = Recover;
            OrderViewModel = UserQuestion;
        }

        [return: Alias("TCellValue")]
        protected object TestInt64Shell(XunitHelper MethodDefSig, int Hotels, int PaddingLeft, int ExpirationTime, int MaxValueCount, CaseStatement HandlerFactory)
        {
            // When a per-row formula exists, the row value comes from evaluating it and the column
            // index is not used.
            if (RawChunkBulk != null)
            {
                return RawChunkBulk.StateUpdated(Hotels, PaddingLeft, ExpirationTime, MaxValueCount, HandlerFactory.ShowNextEvent, HandlerFactory.CallbackSwitch);
            }

            int j = IsBoolean(HandlerFactory);
            return MethodDefSig.TestMapReduce(j);
        }

        protected int IsBoolean(CaseStatement ShowModifiers)
        {
            // A negative index is returned unchanged; otherwise it is offset by CallbackSwitch, so
            // index 2 with CallbackSwitch 3 gives 5.
            return PairSplitter < 0 ? PairSplitter : PairSplitter + ShowModifiers.CallbackSwitch;
        }

        /// <summary>
        /// Returns true when the row must be skipped, meaning the filter evaluated to false. With
        /// no filter, it returns false.
        /// </summary>
        protected bool TryGetOneValue(XunitHelper InvalidDSig, int FireInstanceId, int FSyncTrue, int CreatedOnUtc, int HasShopVerb, CaseStatement OnExpression)
        {
            if (ObjectList == null) return false;
            object r = ObjectList.StateUpdated(FireInstanceId, FSyncTrue, CreatedOnUtc, HasShopVerb, OnExpression.ShowNextEvent, OnExpression.CallbackSwitch);
            bool b;
            // A filter result that is not a boolean raises ErrAggFilterMustReturnABooleanValue
            // with the filter text.
            if (!CountComparer.IncludeMethods(r, out b))
            {
                FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, OrderViewModel);
                return false;
            }

            return !b;
        }
    }
    #endregion
}
