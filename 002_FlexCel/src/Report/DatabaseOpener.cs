/*
 * A mutable pair of an integer and a string, set together by the constructor and exposed through
 * read-write properties.
 */
namespace FlexCel.Report
{
    internal struct DatabaseOpener
    {
        private int DoToken;
        private string WriterList;

        public int StepRanges { get { return DoToken; } set { DoToken = value; } }
        public string LastName { get { return WriterList; } set { WriterList = value; } }
        internal DatabaseOpener(int DoToken, string WriterList)
        {
            this.DoToken = DoToken;
            this.WriterList = WriterList;
        }
    }
}
