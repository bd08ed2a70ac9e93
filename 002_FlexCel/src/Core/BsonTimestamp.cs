/*
 * Marker attribute with no data, for methods, properties and fields.
 */
using System;

namespace FlexCel.Core
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    sealed class BsonTimestamp : Attribute
    {
    }
}
