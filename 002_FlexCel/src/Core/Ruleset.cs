/*
 * Declares seven values from 0 to 6, and FileSearches, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum Ruleset
    {
        FileSearches = 0,
        EmptyObject = 1,
        IdMaxLengh = 2,
        ParentHwnd = 3,
        NamingBuilder = 4,
        SeatTypeId = 5,
        FloorTypeName = 6
    }
}
