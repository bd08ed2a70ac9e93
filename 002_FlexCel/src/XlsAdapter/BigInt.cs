namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Adds no state of its own; the id, data and kind are all handed to LinearBase.
	/// </summary>
	internal class BigInt: LinearBase
	{
		internal BigInt(int aId, byte[] aData, EnumClass aKind) : base(aId, aData, aKind) {}
    }
}
