/*
 * Five-member render enumeration numbered consecutively from zero to four.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal enum HealthDTO
    {
        LocalHost = 0,
        CDataName = 1,
        YyRindex = 2,
        ResetSubCount = 3,
        ColumnCode = 4,
    }
}
