/*
 * Adds nothing to TypeMapMapper; the constructor forwards its three arguments.
 */
namespace FlexCel.XlsAdapter
{
	internal class PdbFileHeader: TypeMapMapper
	{
		internal PdbFileHeader(int TextLines, byte[] Association, BooleanNode FormattingMode): base(TextLines, Association, FormattingMode)
		{
		}


	}

}
