/*
 * A list of OutputBehavior entries that adds no members of its own.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    class WhereClass : System.Collections.Generic.List<OutputBehavior>
    {
    }
}
