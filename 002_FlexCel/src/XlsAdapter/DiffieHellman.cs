/*
 * Names two integer values, 0 and 1, in a small enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum DiffieHellman
	{
		FavoriteColor = 0,
		CombinedFlags = 1
	}
}
