/*
 * Passes an integer to one of three private handlers chosen by a HexFixture value; any other value
 * reaches the default case and does nothing.
 */
using FlexCel.Core;

#nullable disable warnings

namespace FlexCel.Render
{
    internal class CastType
    {
        public void LogReplyError(byte[] ServiceCtor, IFlxGraphics FalseStatement)
        {
        }

        private static void CreateOneTime(HexFixture MessageOrdinal, long WrappedTarget, int TestString)
        {
            // Only the int argument is forwarded; the long argument takes no part in the choice or
            // the call.
            switch (MessageOrdinal)
            {
                case HexFixture.IteratorRole:
                    MyClassCleanup(TestString);
                    break;
                case HexFixture.RoleId:
                    Flatten(TestString);
                    break;
                case HexFixture.TimeHours:
                    ParseHundreds(TestString);
                    break;
                default:
                    break;
            }
        }

        private static void MyClassCleanup(int BaseAddTask)
        {
        }

        private static void Flatten(int MojeIme)
        {
        }

        private static void ParseHundreds(int BirthdayDT)
        {
        }
    }
}
