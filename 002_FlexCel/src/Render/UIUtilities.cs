/*
 * Three named values, numbered 0 through 2 by default.
 */
namespace FlexCel.Render
{
    internal enum UIUtilities
    {
        VersionName,
        NsSymbolPat,
        Medium,
    }

}
