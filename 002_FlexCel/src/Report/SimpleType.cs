/*
 * Three-case enum numbered 0 to 2; BadUri is the default.
 */
namespace FlexCel.Report
{
#pragma warning disable 436
    internal enum SimpleType
    {
        BadUri,
        ShowEndOfLine,
        DefSym
    }
#pragma warning restore 436
}
