/*
 * Declares an empty internal class in FlexCel.Pdf with no members.
 */
#pragma warning disable 1591


namespace FlexCel.Pdf
{
    internal class SetValueReport
    {
    }
}
