/*
 * Holds flags and counters for one schema item as a value type, so each assignment copies it, with
 * a factory for its starting state.
 */
#pragma warning disable 1591

using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Information for an item on the schema.
    /// </summary>
	internal struct SchemaItem
	{
        internal bool Active;
        internal bool Repeated;
        internal bool Nested;
        internal bool Ordered;
        internal int Index;
        internal int Count;

        internal static SchemaItem CreateDefault()
        {
            // Unlike default(SchemaItem), where every bool is false, this sets Active and Ordered
            // to true.
            return new SchemaItem{ Active = true, Repeated = false, Nested = false, Ordered = true, Index = 0, Count = 0 };
        }
    }
}
