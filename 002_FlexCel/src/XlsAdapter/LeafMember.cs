/*
 * Writes a 0–255 value under id 85 in two layouts, clamping out-of-range input first.
 */
namespace FlexCel.XlsAdapter
{
        internal  class LeafMember : AbstractMargin
        {
        internal static void VisitBinding(JReMatcher IsDefaultPort, int RequestQueue)
        {

            if (RequestQueue > 255) RequestQueue = 255;
            if (RequestQueue < 0) { RequestQueue = 0; }


            IsDefaultPort.DeserializeId(85, 2);
            IsDefaultPort.TestSQLite10((ushort)RequestQueue);
        }

    internal static void PeekLast(OidGenerator ViewportHeight, int ThisParameter)
    {

        ViewportHeight.ScheduleExpire(85);

        ViewportHeight.NoSemiColon2(0);

        if (ThisParameter > 255) ThisParameter = 255;
        if (ThisParameter < 0) { ThisParameter = 0; }
        // The value goes in the high byte of its word, so 3 becomes 0x0300, with a zero word
        // before and after it.
        ViewportHeight.NoSemiColon2((ushort)(ThisParameter << 8));

        ViewportHeight.NoSemiColon2(0);
    }
        }
}
