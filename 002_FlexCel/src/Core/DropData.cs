/*
 * Names seven int-backed values numbered 0 to 6 in declaration order, so reordering the members
 * changes their numbers.
 */
namespace FlexCel.Core
{
    internal enum DropData : int
    {
        Conference,
        InString,
        OverlayPrivate,
        Argument,
        XmlData2,
        Redostack,
        FPrivate
    }
}
