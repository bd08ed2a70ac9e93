namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Adds no state of its own; the id, data and kind are all handed to TXlsRecord.
	/// </summary>
	internal class EmailSkill: TXlsRecord
	{
		internal EmailSkill(int aId, byte[] aData, TContinueRecord aKind) : base(aId, aData, aKind) {}
    }
}
