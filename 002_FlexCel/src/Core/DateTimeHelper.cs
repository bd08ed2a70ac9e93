/*
 * Holds a SettingList together with three integers and a string, all assigned once in the
 * constructor and read-only afterwards; the class has no behaviour of its own.
 */
namespace FlexCel.Core
{
    internal sealed class DateTimeHelper
    {
        [Borrower]
        internal readonly SettingList Cuisine;
        internal readonly int Processes;
        internal readonly int Calls;
        internal readonly int IsDelete;
        internal readonly string OldLineCount;

        internal DateTimeHelper(SettingList TimeAcquiring, int IsSecure, int Caption, int IsStarted, string TrackingCommit)
        {
            Cuisine = TimeAcquiring;
            Processes = IsSecure;
            Calls = Caption;
            IsDelete = IsStarted;
            OldLineCount = TrackingCommit;
        }
    }
}
