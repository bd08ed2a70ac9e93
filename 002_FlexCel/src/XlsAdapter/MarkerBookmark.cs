/*
 * Gives read-write int access through arguments 0, 2 and 4 of the inherited accessors. OnErrorHook
 * and RecordCount read through PutDefault, MyLookup reads through RenderZoomIn, and every setter
 * writes through VerifyFormat with its getter's argument.
 */
namespace FlexCel.XlsAdapter
{
    internal class MarkerBookmark : SomeController
    {
		internal MarkerBookmark(int IsImportant, byte[] Dispatched, OptionValue TopIntentScore)
            : base(IsImportant, Dispatched, TopIntentScore)
        {
        }

        internal int OnErrorHook
        {
            get
            {
                return PutDefault(0);
            }
            set
            {
                VerifyFormat(0, value);
            }
        }

        internal int RecordCount
        {
            get
            {
                return PutDefault(2);
            }
            set
            {
                VerifyFormat(2, value);
            }
        }

        internal int MyLookup
        {
            get
            {
                return RenderZoomIn(4);
            }
            set
            {
                VerifyFormat(4, value);
            }
        }
    }
}
