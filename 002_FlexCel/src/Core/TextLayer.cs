/*
 * A THtmlTag list with two flags; ZoomToSpan copies its tags into a new array.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    [LogManager]
    internal sealed class TextLayer : List<THtmlTag>
    {
        internal bool NoActiveDialog;
        internal bool TargetResult;

        internal THtmlTag[] ZoomToSpan()
        {
            return ToArray();
        }
    }
}
