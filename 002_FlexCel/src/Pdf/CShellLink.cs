/*
 * Declares an empty internal class with no members.
 */
namespace FlexCel.Pdf
{
    internal class CShellLink
    {
    }
}
