/*
 * Names six consecutive integer values, 0 to 5, in one enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum Entity1
	{
		CreatedBundle = 0,
		NewBodyPos = 1,
		CommandLookup = 2,
		Thrown = 3,
		SharedKey = 4,
		Thickness = 5
    }
}
