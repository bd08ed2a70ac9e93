/*
 * Holds the state for writing one page: its fixed object id exposed through OnceProp, its
 * contents, its annotation helper, a new AuthFlow for each page, and two ints that start at -1 for
 * unset.
 */
namespace FlexCel.Pdf
{
    internal class WhereChildA
    {
        internal Native32 Array0;
        internal SomeController BindingParser;
        internal AuthFlow BeforeStop;
        readonly int LastPublished;
        internal int Handler1Mock = -1;
        internal int SimpleHTML200 = -1;

        internal WhereChildA(int pageId, Native32 contents, SomeController annots)
        {
            LastPublished = pageId;
            Array0 = contents;
            BindingParser = annots;
            BeforeStop = new AuthFlow();
        }
        internal int OnceProp
        {
            get { return LastPublished; }
        }
    }
}
