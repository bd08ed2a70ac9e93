/*
 * Enumerates four internal options numbered zero through three, with ScopeOption as the default.
 */
namespace FlexCel.Pdf
{
	internal enum CsvLayout
	{
		ScopeOption = 0,
		SparseFile = 1,
		BeginColumn = 2,
		NextLocalIndex = 3,
	}
}
