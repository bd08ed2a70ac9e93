/*
 * Declares seven values from 0 to 6, and AccountName, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum Selection
    {
        AccountName = 0,
        CompletedDel = 1,
        MaxIterCnt = 2,
        CreateAlways = 3,
        TargetResult = 4,
        EntitiesLock = 5,
        NestedTypes = 6
    }
}
