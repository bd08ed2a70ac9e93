namespace FlexCel.Pdf
{

    /// <summary>
    /// Abstract base class for all operations that can be executed on a pdf document.
    /// </summary>
    internal abstract class CommonUtils : DateAuto
    {
        /// <summary>
        /// -1 means no value has been taken yet; TestUtc fills it in on the first call that is not
        /// Simple.
        /// </summary>
        private int CachedValue = -1;

        internal CommonUtils()
        {
        }

        /// <summary>
        /// Returns the string that will be output to the pdf document
        /// </summary>
        /// <param name="Font">The base font this operation is applied to (may not be the same as the subfont).</param>
        /// <param name="FontInfo">Used to access font information.</param>
        /// <param name="Simple">Will be true if output is uncompressed (without TJ operator).
        /// If the operation works in the same way in any case returns ignores this parameter.</param>
        internal virtual int TestUtc(AsyncAction Font, Return FontInfo, bool Simple)
        {
            // Simple output produces no numeric operand, and it does not fill the cache.
            if (Simple) return -1;

            if (CachedValue < 0) CachedValue =  FontInfo.TryGet();

            return CachedValue;
        }

        /// <summary>
        /// Uses CachedValue as it stands, which is still -1 if TestUtc has not run in compressed
        /// mode.
        /// </summary>
        protected void ExecuteUndo(AsyncAction Font, Return FontInfo)
        {
            FadeInFunction.Unprocessed(FontInfo, Font, CachedValue);
            GetUserState(Font);
        }

        protected static void TestMapInt16(AsyncAction Font, Return FontInfo)
        {
            NestedGenerics(Font);
            FadeInFunction.PutAsString(Font);
        }

        internal virtual void ParseInt32(AsyncAction Font)
        {
        }

        internal abstract void PreCommit(AsyncAction Font, Return FontInfo, ControllerBase Target);
    }
}
