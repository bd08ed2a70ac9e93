/*
 * Three independent flags; ZipItem1 returns a value with StreamDeleted and PopCount set and
 * FakeHost cleared.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal struct LevelsEffect
    {
        public bool StreamDeleted;
        public bool PopCount;
        public bool FakeHost;


        internal static LevelsEffect ZipItem1()
        {
            return new LevelsEffect() { StreamDeleted = true, PopCount = true, FakeHost = false };
        }
    }
}
