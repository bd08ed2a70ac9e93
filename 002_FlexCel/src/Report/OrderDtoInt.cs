/*
 * Five named values, zero to four; the default value is ParamCount.
 */
namespace FlexCel.Report
{
    internal enum OrderDtoInt
    {
        ParamCount = 0,
        OldParameter = 1,
        NButton = 2,
        IsIdentity = 3,
        FWasInlined = 4,
    }
}
