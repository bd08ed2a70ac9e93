/*
 * Turns the value CreateMatch(0) returns into three exclusive flags for 0, 1 and 2; any other
 * value leaves all three false.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class LeafReal64 : SourceFoo
    {
        internal LeafReal64(int OAuthConsumers, byte[] Values4, BindingInit Indexed)
            : base(OAuthConsumers, Values4, Indexed)
        {
        }

        internal bool IsUnix
        {
            get { return CreateMatch(0) == 0; }
        }

        internal bool FolderSize
        {
            get { return CreateMatch(0) == 1; }
        }

        internal bool Groups
        {
            get { return CreateMatch(0) == 2; }
        }
    }
}
