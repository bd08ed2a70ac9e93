/*
 * Names four consecutive integer values, 0 to 3, in one enum.
 */
namespace FlexCel.XlsAdapter
{
    internal enum CacheDecorator
    {
        CommonCmdPaths = 0,
        UseCredentials = 1,
        ModeImpl = 2,
        CurrentStream = 3
    }
}
