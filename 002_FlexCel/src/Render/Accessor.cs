/*
 * Three render states numbered 0 to 2; the default value is CursorZoom.
 */
namespace FlexCel.Render
{
    internal enum Accessor
    {
        CursorZoom = 0,
        Visual = 1,
        Receiver = 2
    }
}
