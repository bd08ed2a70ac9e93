/*
 * Wraps a 4-byte block holding a value at offset 0 and a row-height value at offset 2, and writes
 * them out through CallReset.
 */
namespace FlexCel.XlsAdapter
{
    internal class CryptoKeyRow : HexFixture
{
            internal int CheckedToken
            {
                get
                {
                    return CreateMatch(2);
                }
                set
                {
                    // Values are clamped to 0 through FlxConsts.MaxRowHeight rather than rejected.
                    if (value < 0) { TestDistinctId(2, 0); return; }
                    if (value > FlexCel.Core.FlxConsts.MaxRowHeight) { TestDistinctId(2, FlexCel.Core.FlxConsts.MaxRowHeight); return; }
                    TestDistinctId(2, value);
                }
            }

            internal int IsConfirmed
            {
                get { return CreateMatch(0); }
                set { TestDistinctId(0, value); }
            }

            internal override void CallReset(OidGenerator CurrentContext, int Disallow, WriteDelegate SourcePath)
            {
                base.CallReset(CurrentContext, Disallow, SourcePath);
                CurrentContext.ScheduleExpire(37);

                // After the base output and 37, only bit 0x02 of byte 0 is written, as 1 or 0,
                // followed by the 2 bytes at offset 2.
                if ((GrfStateBits[0] & 0x02) != 0) CurrentContext.NoSemiColon2(0x01);
                else CurrentContext.NoSemiColon2(0x00);

                CurrentContext.CountSnapshot(GrfStateBits, 2, 2);
            }

            internal CryptoKeyRow(int Morning, byte[] Predecessors, BindingInit HasAutoIncPK)
                : base(Morning, Predecessors, HasAutoIncPK)
            {
            }

            internal CryptoKeyRow()
                : base(549, new byte[4], null)
            {
                // The default instance uses id 549, a zeroed block and a height of 255.
                CheckedToken = 255;
           
            }
        }
}
