/*
 * Fixed-size table of SnippetType objects, all created by IsPrivate, read through the indexer,
 * with its size reported by KeyType.
 */
namespace FlexCel.Pdf
{
    internal class WorkerRole
    {
        #region Variables
        SnippetType[] VisualBuffer;
        #endregion

        #region Public Methods
        public void IsPrivate(int OperationType)
        {
            VisualBuffer = new SnippetType[OperationType];
            for (int i = 0; i < OperationType; i++)
            {
                VisualBuffer[i] = new SnippetType();
            }
        }
        #endregion

        #region Counts
        public int KeyType
        {
            get
            {
                // Zero until IsPrivate has run; WeirdEndPoint compares each SharpenData index with
                // this count before using the indexer.
                if (VisualBuffer == null) return 0;
                return VisualBuffer.Length;
            }
        }
        #endregion

        #region Indexers
        public SnippetType this[int TextProvider]
        {
            get
            {
                return VisualBuffer[TextProvider];
            }
        }
        #endregion
    }
}
