/*
 * Declares an internal enumeration of three members valued zero through two.
 */
namespace FlexCel.Render
{
    internal enum AnnotationSym
    {
        TypeNamePrefix,
        JoinOuter,
        ResolveResults,
    }
}
