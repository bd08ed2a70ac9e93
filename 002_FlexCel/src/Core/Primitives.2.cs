/*
 * A dictionary from MongoFixture keys to BsonUndefined values that adds no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal sealed class KayakRegistry : Dictionary<MongoFixture, BsonUndefined>
    {
        public KayakRegistry()
        {
        }
    }
}
