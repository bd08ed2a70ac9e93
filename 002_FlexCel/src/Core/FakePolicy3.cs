/*
 * Entry of the string key list that FakeObject sorts and searches, ordering and equating keys by
 * ordinal comparison ignoring case.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>
    /// A string key and its position, sorted without regard to case.
    /// </summary>
    internal struct FakePolicy3 : IComparable<FakePolicy3>
    {
        public string RouteCache;
        public int RootDirectory;

        public FakePolicy3(string key, int position)
        {
            RouteCache = key;
            RootDirectory = position;
        }

        public int CompareTo(FakePolicy3 other)
        {
            // "apple" and "APPLE" compare as 0, so BinarySearch treats them as the same key.
            return string.Compare(RouteCache, other.RouteCache, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FakePolicy3)) return false;
            return string.Equals(((FakePolicy3)obj).RouteCache, RouteCache, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // A null key hashes to 0; otherwise the hash follows the same case rule as Equals.
            if (RouteCache == null) return 0;
            return StringComparer.OrdinalIgnoreCase.GetHashCode(RouteCache);
        }
    }
}
