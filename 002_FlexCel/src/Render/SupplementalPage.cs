/*
 * Two small data holders: a struct pairing two flags with an optional jagged array of point lists,
 * able to report whether any list holds a point, and a class pairing a ConnectionMode with an
 * integer.
 */
#nullable disable
namespace FlexCel.Render
{
    internal struct CommandA
    {
        internal bool FakeControl;
        internal bool Account;
        internal bool[] Event3;
        internal FlexCel.Core.TPointF[][] RetryNoSubject;
        internal CommandA(bool firstFlag, bool secondFlag)
        {
            Event3 = null;
            FakeControl = firstFlag;
            Account = secondFlag;
            RetryNoSubject = null;
        }

        internal bool HandleMaximize()
        {
            if (RetryNoSubject == null)
            {
                return false;
            }

            // Null or empty inner arrays are skipped, so { null, [], [p] } returns true at the
            // third entry, while { null, [] } falls through to false.
            for (int i = 0; i < RetryNoSubject.Length; i++)
            {
                if (RetryNoSubject[i] != null && RetryNoSubject[i].Length > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    internal class BirthDate
    {
        internal ConnectionMode HttpPrefixes;
        internal int ThisCall;
        internal BirthDate(ConnectionMode mode, int value)
        {
            HttpPrefixes = mode;
            ThisCall = value;
        }
    }
}
