/*
 * Declares ModelDto2, an internal class in the PDF namespace with no members.
 */
namespace FlexCel.Pdf;

internal class ModelDto2
{
}
