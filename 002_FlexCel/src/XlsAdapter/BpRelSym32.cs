/*
 * Two members, 0 and 1; with no modifier, this top-level enum is internal.
 */
namespace FlexCel.XlsAdapter
{
	enum BpRelSym32
	{
		TheFiles,
		YOffsetBasis,
	}
}
