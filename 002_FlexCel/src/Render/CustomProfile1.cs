/*
 * Internal enumeration of four members, explicitly numbered zero to three.
 */
namespace FlexCel.Render
{
    internal enum CustomProfile1
    {
        ReadInt = 0,
        PlatformTags = 1,
        MustInherit = 2,
        BlockElement = 3
    }
}
