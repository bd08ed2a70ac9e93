/*
 * Names two int-backed values fixed at 6016 and 6111; neither is numbered implicitly.
 */
namespace FlexCel.Pdf
{
    internal enum HomogenizeEx : int
    {
        FileExtension = 6016,
        SourceMember = 6111
    }
}
