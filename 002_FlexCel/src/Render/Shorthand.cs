/*
 * Three consecutive integer constants from zero to two, with no flags attribute.
 */
namespace FlexCel.Render
{
    internal enum Shorthand
    {
        JsonMetadata = 0,
        MdNewSlot = 1,
        PluginType = 2,
    }
}
