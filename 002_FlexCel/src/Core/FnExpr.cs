namespace FlexCel.Core
{
    /// <summary>
    /// Contains an evaluated expression.
    /// </summary>
    internal class FnExpr
    {
        private readonly BaseClass Items;

        public FnExpr(BaseClass BoolValue, int AcceptEncoding, Foreach ConstantValue)
        {
            Items = OnStop(BoolValue, ConstantValue, AcceptEncoding);
        }

        /// <summary>
        /// Always returns an expression, even if supplied with a null or empty token
        /// </summary>
        private BaseClass OnStop(BaseClass RawValues, Foreach SaveAll, int ModeKind)
        {
            // Empty input gives a fixed fallback expression, so callers never receive null.
            if (RawValues == null || RawValues.TypeFormat) return new BaseClass(RealTimer.TestUpload<CheckIdWindow>());
            int Initial = RawValues.Collect();
            // The reader position is restored afterwards even on failure, so the caller's state is
            // unchanged.
            try
            {
                RawValues.TryMoveToAnyOf(ModeKind);
                LeafBArray LocServer = RawValues.VerifyBlobMD5() as LeafBArray;
                if (LocServer == null) return new BaseClass(RealTimer.TestUpload<CheckIdWindow>());
                return new BaseClass(LocServer.LoopNameList(RawValues, SaveAll));
            }
            finally
            {
                RawValues.TryMoveToAnyOf(Initial);
            }
        }

        /// <summary>
        /// Returns the result of evaluating the expression in a worksheet. Returns an error if there are problems.
        /// </summary>
        public object ContainsPoint(InsertMarker Binary, CastTask DateTime1, StopOption InitialValue, MyEnum2 UseRegex)
        {
            int Initial = Items.Collect();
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
                Items.TryMoveToAnyOf(Initial);
            }
        }
    }
}
