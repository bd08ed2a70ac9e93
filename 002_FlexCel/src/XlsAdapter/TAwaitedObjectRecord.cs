namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The record that the last drawing record read waits for after the drawing records: none,
	/// an object record, or a text record.
	/// </summary>
	internal enum TAwaitedObjectRecord
	{
		/// <summary>No record is awaited.</summary>
		SlotToken = 0,
		/// <summary>The object record of a shape or control.</summary>
		ObjectRecord = 1,
		/// <summary>The text record of a text box.</summary>
		NoDuration = 2,
	}
}
