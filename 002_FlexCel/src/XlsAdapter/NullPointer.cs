/*
 * Reads and writes fields of a 16-byte block: an integer at offset 12, kept within 10–400 unless
 * it is 0, and three flag bits in byte 14. The second constructor builds a new block with 2187 at
 * offset 0.
 */
namespace FlexCel.XlsAdapter
{
        internal class NullPointer : HexFixture
        {
            internal int IsUnreachable
            {
                get
                {
                    return CreateMatch(12);
                }
                set
                {
                    // 0 is stored as it is; other values are clamped, so 5 becomes 10 and 500
                    // becomes 400.
                    if (value == 0) { TestDistinctId(12, 0); return; }

                    if (value < 10) { TestDistinctId(12, 10); return; }

                    if (value > 400) { TestDistinctId(12, 400); return; }

                    TestDistinctId(12, value);
                   
                }
            }

            internal bool SubProperty1
            {
                get { return (GrfStateBits[14] & 0x01) != 0; }
                set
                {
                    // Clearing uses the mask 0xFE, which leaves the other bits of byte 14
                    // unchanged.
                    if (!value) { GrfStateBits[14] &= (0x01 ^ 0xFF); return; }
                    GrfStateBits[14] |= 0x01;
                }
            }

            internal bool ValueToCompare
            {
                get { return (GrfStateBits[14] & 0x02) != 0; }

                set
                {
                    if (!value) { GrfStateBits[14] &= (0x02 ^ 0xFF); return; }
                    GrfStateBits[14] |= 0x02;
                }
            }

            internal bool NullOne
            {
                // This flag is inverted: true means bit 0x04 is clear, and setting it to true
                // clears the bit.
                get { return (GrfStateBits[14] & 0x04) == 0; }
                set
                {
                    if (value) { GrfStateBits[14] &= (0x04 ^ 0xFF); return; }
                    GrfStateBits[14] |= 0x04;
                }
            }

            internal NullPointer(int HoistedThis, byte[] FSNormalize, BindingInit SpaRoom4)
                : base(HoistedThis, FSNormalize, SpaRoom4)
            {
            }

            internal NullPointer(int SpaDeepTissue, bool NeedLocation, bool SyncingFolder, bool RequiredInput)
                : base(2187, new byte[16], null)
            {
                FlexCel.Core.ChildDto.PopLast(GrfStateBits, 0, 2187);
                // SpaDeepTissue is written directly, without the clamp that the IsUnreachable
                // setter applies.
                FlexCel.Core.ChildDto.PopLast(GrfStateBits, 12, SpaDeepTissue);
                // Because of checked, the cast throws if the packed flags do not fit in a byte.
                GrfStateBits[14] = checked((byte)FlexCel.Core.ChildDto.CanAccessHud(
                    new bool[]{
						NeedLocation,
						SyncingFolder,
						RequiredInput
					}));
            }
        }
}
