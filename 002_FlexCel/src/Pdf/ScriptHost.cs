/*
 * Declares an internal enumeration of four members valued zero through three.
 */
namespace FlexCel.Pdf
{
    internal enum ScriptHost
    {
        TypeMap,
        ObjectArray,
        CalendarCache,
        ExitLabel,
    }
}
