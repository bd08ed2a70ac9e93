/*
 * Immutable pairing of a content string with a callback that builds resource text from a LazyInit
 * and CustomProfile1.
 */
using System;

namespace FlexCel.Pdf
{
    internal struct Css3Fixture
    {
        public readonly string InnerCache;

        public readonly Func<LazyInit, CustomProfile1, string> PftNonZero;

        public Css3Fixture(string MemberFinder, Func<LazyInit, CustomProfile1, string> ImageId)
        {
            this.InnerCache = MemberFinder;
            this.PftNonZero = ImageId;
        }
    }
}
