/*
 * Keeps a stack of fonts. ForOutput pops the most recently pushed font and copies it into the
 * given one, and does nothing when the stack is empty.
 */
#region Usings

using System;
using System.Collections.Generic;

#endregion

namespace FlexCel.Core
{
    internal class TimeConverter
    {
        internal Stack<TFlxFont> PipelineCount;

        internal TimeConverter()
        {
            this.PipelineCount = new Stack<TFlxFont>();
        }

        internal void ForOutput(TFlxFont IsLast)
        {
            if (PipelineCount.Count <= 0) return;
            PipelineCount.Pop().CopyTo(IsLast);
        }
    }
}
