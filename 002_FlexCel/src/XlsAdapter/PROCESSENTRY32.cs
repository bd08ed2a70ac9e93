/*
 * A List of RadialBlurData entries with only a parameterless constructor.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class PROCESSENTRY32: List<RadialBlurData>
    {
        public PROCESSENTRY32()
            :base()
        {
        }
    }
}
