/*
 * Holds a boolean criterion value and compares cached values against it, accepting only boxed
 * booleans.
 */
using System;

namespace FlexCel.Core
{
    internal class EventReference : EquatableModel
    {
        private readonly bool fInitialized;

        internal EventReference(AggregateType aggregateType, int index, bool value)
            : base(aggregateType, index)
        {
            this.fInitialized = value;
        }

        internal override bool DeserializeXml(object cachedValue, ref int count)
        {
            var blValue = cachedValue as Boolean?;
            if (blValue != null)
            {
                // count follows Boolean.CompareTo, where false sorts before true, so a stored true
                // compared with false gives 1. A non-boolean leaves count unchanged and returns
                // false.
                count = this.fInitialized.CompareTo(blValue.Value);
                return true;
            }
            return false;
        }

        internal override bool RightsFor(object key)
        {
            var blValue = key as Boolean?;
            if (blValue != null)
            {
                return this.fInitialized.CompareTo(blValue.Value) == 0;
            }
            return false;
        }
    }
}
