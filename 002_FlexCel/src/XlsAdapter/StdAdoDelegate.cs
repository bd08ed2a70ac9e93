/*
 * Holds eleven independent bool flags; as a struct, a new value starts with all of them false.
 */
namespace FlexCel.XlsAdapter
{
        internal struct StdAdoDelegate
        {
            internal bool Finders;

            internal bool KeyboardId;

            internal bool KvpType;

            internal bool OriginalMethod;

            internal bool AwaitData;

            internal bool LeftPadding;

            internal bool OfType;

            internal bool WordUtil;

            internal bool SyncingUp;

            internal bool VimBuffer;

            internal bool UnquotedString;

            internal void IntOptional()
            {
                // Sets four of the flags to true and leaves the other seven as they were.
                Finders = true;
                OriginalMethod = true;
                AwaitData = true;
                OfType = true;
            }
        }
}
