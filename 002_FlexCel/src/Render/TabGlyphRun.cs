/*
 * Three render states follow, numbered 0 to 2; FileIsDirty is the default.
 */
#pragma warning disable 1591
namespace FlexCel.Render
{
    internal enum TabGlyphRun
    {
        FileIsDirty = 0,
        Metadata = 1,
        SEButton = 2
    }
}
