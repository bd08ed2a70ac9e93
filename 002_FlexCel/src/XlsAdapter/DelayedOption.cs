/*
 * Pairs a SearchDetails value with a byte array; the defaults are 0 and null.
 */
namespace FlexCel.XlsAdapter
{
	internal struct DelayedOption
	{
		internal SearchDetails SparseKey;
		internal byte[] WriteOnly;
	}
}
