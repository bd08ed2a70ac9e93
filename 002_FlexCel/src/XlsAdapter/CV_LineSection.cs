/*
 * Holds one reference each to three objects; SetFields sets all three back to null.
 */
#nullable disable
namespace FlexCel.XlsAdapter;

internal class CV_LineSection
{
	internal Indirection Floating;

	internal XmlDocRenderer FdFamily;

	internal QueryViewModel ColBegin;

	internal void SetFields()
	{
		Floating = null;
		FdFamily = null;
		ColBegin = null;
	}
}
