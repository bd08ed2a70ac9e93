/*
 * Internal value type holding three public, mutable 64-bit integer fields.
 */
namespace FlexCel.Core
{
    internal struct BsonTypeMapper
    {
        public long Cnested;

        public long CookieStore;

        public long Tentative;
    }
}
