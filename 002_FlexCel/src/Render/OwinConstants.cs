/*
 * Groups a rich string with two integers in one value type, so each assignment copies all three.
 */
namespace FlexCel.Render
{
    internal struct OwinConstants
    {
        public FlexCel.Core.TRichString OrderOfLoading;
        public int PftPositive;
        public int UpdateMD5;
        /// <summary>
        /// Stores text, startIndex and value in OrderOfLoading, PftPositive and UpdateMD5,
        /// unchecked.
        /// </summary>
        public OwinConstants(FlexCel.Core.TRichString text, int startIndex, int value)
        {
            OrderOfLoading = text;
            PftPositive = startIndex;
            UpdateMD5 = value;
        }
    }
}
