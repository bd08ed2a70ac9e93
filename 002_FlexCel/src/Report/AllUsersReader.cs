/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
namespace FlexCel.Report
{
    internal enum AllUsersReader
    {
        PackagingWrite = 0,
        InitialType = 1,
        ShortTypeName = 2
    }
}
