/*
 * Holds an int field and an indexer that reads 0 for any index and ignores writes.
 */
namespace FlexCel.Pdf
{
    #region Using Directives


    using FlexCel.Core;
    #endregion

    #region Class ViewController

    internal class ViewController
    {
        public int EventStore;

        public int this[int AnotherThing] { get { return 0; } set { } }
    }
    #endregion
}
