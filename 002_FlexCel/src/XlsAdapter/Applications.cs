/*
 * Uses sparse values: 0 to 2, then 18, 20, 24, 28, and 32 to 36.
 */
namespace FlexCel.XlsAdapter
{
	internal enum Applications
	{
		LightColor = 0,
		IsProcessing = 1,
		HasNull = 2,
		TrueOrFalse = 18,
		ModelChildren = 20,
		IncrementRole = 24,
		UNCHECKED = 28,
		ProfileRead = 32,
		OneToMany = 33,
		CantClose = 34,
		SourceStep = 35,
		Arrays = 36
	}
}
