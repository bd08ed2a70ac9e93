/*
 * Four render cases numbered 0 to 3; DeviceImpl is the default.
 */
namespace FlexCel.Render
{
    internal enum Inserter
    {
        DeviceImpl = 0,
        FlowOffset = 1,
        ImplicitRole = 2,
        ParentBundle = 3
    }
}
