/*
 * Table of NullPointer entries, each pairing a uint key with a ushort array; TestOutReduce finds
 * the array that belongs to a PromptTextBox value.
 */
namespace FlexCel.Pdf
{
    internal class TextEngine
    {
        #region Variables
        NullPointer[] TotalCount;
        #endregion

        #region Counts
        public int IsResuming
        {
            get
            {
                // Zero until AsDeleteLeft has run, so TestOutReduce returns null before then
                // without touching the table.
                if (TotalCount == null) return 0;
                return TotalCount.Length;
            }
        }
        #endregion

        #region Internal Methods
        internal void AsDeleteLeft(int IsSuccess)
        {
            // Each call replaces the whole table with new, empty entries.
            TotalCount = new NullPointer[IsSuccess];
            for (int i = 0; i < IsSuccess; i++)
            {
                TotalCount[i] = new NullPointer();
            }
        }
        #endregion

        #region Indexers
        public NullPointer this[int AlphaOnly]
        {
            get
            {
                return TotalCount[AlphaOnly];
            }
        }
        #endregion

        #region Public Methods
        public ushort[] TestOutReduce(PromptTextBox AcceptTypes)
        {
            // Linear scan that compares MetaName with the value cast to uint. The first match
            // wins, and null means no entry has that key.
            for (int i = 0; i < IsResuming; i++)
            {
                if (TotalCount[i].MetaName == (uint)AcceptTypes) return TotalCount[i].ChainStack;
            }

            return null;
        }
        #endregion
    }
}
