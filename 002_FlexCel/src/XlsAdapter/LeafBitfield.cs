namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Child list of the base record type, with no hooks of its own.
	/// </summary>
	internal class LeafBitfield: ChildPrivate<Shortie> //This is a contained object with children stored in memory.
	{
		public LeafBitfield()
		{
		}
	}
}
