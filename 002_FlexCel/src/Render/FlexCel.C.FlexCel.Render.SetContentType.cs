/*
 * A list of double values, created empty.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class SetContentType: List<double>
    {
        public SetContentType()
        {
            
        }
    }
}
