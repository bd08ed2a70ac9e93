namespace FlexCel.XlsAdapter
{
	#region TypeManager
	/// <summary>
	/// The holder of the buffers that a record tree fills while a file is read (EventReaderEof derives from it);
	/// FooLayout.GetRVA makes a new tree for one. Moved unchanged from TChartLinkRecord.cs.
	/// </summary>
	class TypeManager
	{
	}
	#endregion
}
