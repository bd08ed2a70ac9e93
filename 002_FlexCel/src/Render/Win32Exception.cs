/*
 * Three named values, implicitly numbered 0, 1 and 2.
 */
namespace FlexCel.Render
{
    internal enum Win32Exception
    {
        Watch,
        YyGindex,
        RemoveAccessor,
    }
}
