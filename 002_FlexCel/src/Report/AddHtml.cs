/*
 * Declares an internal enumeration of four members valued zero through three.
 */
namespace FlexCel.Report
{
    internal enum AddHtml
    {
        Bubbles,
        FieldReadOnly,
        IsScavenged,
        Alignment3,
    }
}
