/*
 * Render enumeration holding a single member whose value is zero.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal enum CrudReport
    {
        Hashcode = 0,
    }
}
