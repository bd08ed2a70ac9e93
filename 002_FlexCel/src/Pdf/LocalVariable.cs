/*
 * Empty abstract base VectorExpr, and LocalVariable deriving from it with one DerivedPerson field.
 */
namespace FlexCel.Pdf
{
    internal abstract class VectorExpr
    {
    }

    internal abstract class LocalVariable : VectorExpr
    {
        internal DerivedPerson SZARRAY;
    }
}
