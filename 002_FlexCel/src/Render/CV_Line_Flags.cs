/*
 * A list of DetailDto items that adds only a parameterless constructor and no behavior of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class CV_Line_Flags: List<DetailDto>
    {
        public CV_Line_Flags()
        {
        }
    }
}
