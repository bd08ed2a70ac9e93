/*
 * Three report options numbered 0 to 2; AssetPath is the default.
 */
namespace FlexCel.Report
{
    internal enum GetGuidFunc
    {
        AssetPath = 0,
        AspectCheckbox = 1,
        KeepAlive = 2
    }
}
