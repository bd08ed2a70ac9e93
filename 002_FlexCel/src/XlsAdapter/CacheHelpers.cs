/*
 * IsIndexValid gives 0 for Employee.Velocity and SetEnd() for any other value; SkipFormatter
 * writes id 51 with the enum's value as its 2-byte body.
 */
namespace FlexCel.XlsAdapter
{
        internal  class CacheHelpers : AbstractMargin
        {
            internal static int IsIndexValid(Employee MsgTypeId)
            {
                switch (MsgTypeId)
                {
                    case Employee.Velocity:
                        return 0;
                }
                return SetEnd();
            }

        internal static void SkipFormatter(JReMatcher HasPublicKey, Employee SkipFrames)
        {
            HasPublicKey.DeserializeId(51, 2);
            HasPublicKey.TestSQLite10(checked((ushort)(int)SkipFrames));
        }

        }
}
