/*
 * Adds nothing to Operators beyond making it concrete.
 */
namespace FlexCel.Pdf
{
    internal class UninstallHost: Operators
    {
    }
}
