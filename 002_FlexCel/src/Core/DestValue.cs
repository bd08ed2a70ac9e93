/*
 * Holds a stack of fonts. CloneAndSet removes the most recent font and applies it to a
 * caller-supplied font through CopyTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
	[ToStruct]
    internal class DestValue
    {
        internal Stack<TFlxFont>JobFired;

        internal DestValue()
        {
            JobFired = new Stack<TFlxFont>();
        }

        internal void CloneAndSet(TFlxFont font)
        {
            // With an empty stack, the target font is left untouched.
            if (JobFired.Count > 0)
            {
                JobFired.Pop().CopyTo(font);
            }
        }
    }
}
