/*
 * Stores a percentage as a numerator at offset 0 and a denominator at offset 2, exposed through
 * MaxBatchSize.
 */
using System;

namespace FlexCel.XlsAdapter
{
        internal class LateBoundCtor : HexFixture
        {
            internal LateBoundCtor(int BoolPrimitive, byte[] OptAttributes, BindingInit JobInstance)
                : base(BoolPrimitive, OptAttributes, JobInstance)
            {
            }

            internal LateBoundCtor(int InnerStream)
                : base(160, new byte[4], null)
            {
                // The 160-id constructor sets its value through the clamping setter.
                MaxBatchSize = InnerStream;
            }

            internal int MaxBatchSize
            {
                get
                {
                    // A zero denominator reads as 100; otherwise the ratio is rounded, so 150 over
                    // 100 gives 150.
                    if (CreateMatch(2) == 0) return 100;
                    return checked((int)Math.Round(100d * CreateMatch(0) / CreateMatch(2)));
                }
                set
                {
                    int scaled;
                    // Input is clamped to 10–400 and the denominator is always set to 100, so
                    // setting 5 reads back as 10.
                    if (value < 10) scaled = 10;
                    else if (value > 400) scaled = 400;
                    else scaled = value;

                    TestDistinctId(0, scaled);
                    TestDistinctId(2, 100);
                }
            }
        }
}
