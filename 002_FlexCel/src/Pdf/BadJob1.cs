/*
 * Holds the TaggerUtil entries. TestGreenInfo must size and fill them before the indexer is used.
 * IndexSizes reports zero until then, so callers can check tag keys against it before indexing.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    #endregion

    #region Class BadJob1

    internal class BadJob1
    {
        private TaggerUtil[] ResponseBody;
        public void TestGreenInfo(int OmitRootObject)
        {
            ResponseBody = new TaggerUtil[OmitRootObject];
            for (int i = 0; i < OmitRootObject; i++) ResponseBody[i] = new TaggerUtil();
        }
        public int IndexSizes
        {
            get
            {
                return ResponseBody == null ? 0 : ResponseBody.Length;
            }
        }

        public TaggerUtil this[int IterationCount] { get { return ResponseBody[IterationCount]; } }
    }
    #endregion
}
