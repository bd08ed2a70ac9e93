/*
 * Resolves a ushort code to an index; a negative result means the code is unknown.
 */
namespace FlexCel.Pdf;

internal abstract class ImportExpr
{
	public abstract int ReadMetadata(ushort resourceCode);
}
