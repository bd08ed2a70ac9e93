/*
 * Gives a list of NanoContainer items value semantics. Two lists are equal when they have the same
 * count and the items at each index are equal by Object.Equals. The hash is built from the same
 * items, so equal lists hash alike.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// A list of XML Namespaces
    /// </summary>
    internal class BarEvent : System.Collections.Generic.List<NanoContainer>
    {
        public override bool Equals(object CanRemove)
        {
            BarEvent lol = CanRemove as BarEvent;
            if (lol == null) return false;
            if (lol.Count != Count) return false;

            for (int i = 0; i < Count; i++)
            {
                if (!Object.Equals(base[i], lol[i])) return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int Result = Count;
                for (int i = 0; i < Count; i++)
                {
                    // Starts from the count and folds in each item in order, with null adding 0;
                    // overflow wraps inside unchecked. For example, two nulls give 2*31+0 = 62,
                    // then 62*31+0 = 1922.
                    Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
                }
                return Result;
            }
        }
    }
}
