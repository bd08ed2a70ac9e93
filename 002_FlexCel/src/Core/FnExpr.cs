namespace FlexCel.Core
{
    /// <summary>
    /// Contains an evaluated expression.
    /// </summary>
    internal class FnExpr
    {
        private readonly TParsedTokenList Items;

        public FnExpr(TParsedTokenList BoolValue, int AcceptEncoding, Foreach ConstantValue)
        {
            Items = OnStop(BoolValue, ConstantValue, AcceptEncoding);
        }

        /// <summary>
        /// Always returns an expression, even if supplied with a null or empty token
        /// </summary>
        private TParsedTokenList OnStop(TParsedTokenList RawValues, Foreach SaveAll, int ModeKind)
        {
            // Empty input gives a fixed fallback expression, so callers never receive null.
            if (RawValues == null || RawValues.IsEmpty) return new TParsedTokenList(RealTimer.TestUpload<TParsedToken>());
            int Initial = RawValues.AssignTest();
            // The reader position is restored afterwards even on failure, so the caller's state is
            // unchanged.
            try
            {
                RawValues.FillProperties(ModeKind);
                LeafBArray LocServer = RawValues.VerifyBlobMD5() as LeafBArray;
                if (LocServer == null) return new TParsedTokenList(RealTimer.TestUpload<TParsedToken>());
                return new TParsedTokenList(LocServer.LoopNameList(RawValues, SaveAll));
            }
            finally
            {
                RawValues.FillProperties(Initial);
            }
        }

        /// <summary>
        /// Returns the result of evaluating the expression in a worksheet. Returns an error if there are problems.
        /// </summary>
        public object ResolvePrefix(TFormulaCellContext Binary, TRangeAggregator DateTime1, TEvalState InitialValue, TEvaluationId UseRegex)
        {
            int Initial = Items.AssignTest();
            try
            {
                // An empty expression evaluates to #N/A instead of throwing.
                if (Items.Int16Property == 0) return TFlxFormulaErrorValue.ErrNA;

                Items.NextResult();
                LeafBArray LocServer = Items.VerifyBlobMD5() as LeafBArray;
                if (LocServer == null) return TFlxFormulaErrorValue.ErrNA;
                return LocServer.SaveChanges(Items, Binary, DateTime1, InitialValue, UseRegex);
            }
            finally
            {
                Items.FillProperties(Initial);
            }
        }
    }
}
