/*
 * Dictionary from uint keys to int values, adding no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class DynamicSchema: Dictionary<uint, int>
    {
        public DynamicSchema()
        {
        }
    }
}
