/*
 * Case-insensitive map from names to integers; GetAttribute returns a name's value or raises an
 * invalid-format error naming the missing key.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal sealed class OutputBehavior : Dictionary<string, int>
    {
        public OutputBehavior() : base(StringComparer.OrdinalIgnoreCase) {}

        public int GetAttribute(string DateTime3)
        {
            int Value = 0;
            if (!TryGetValue(DateTime3, out Value))
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, DateTime3);
            return Value;
        }
    }
}
