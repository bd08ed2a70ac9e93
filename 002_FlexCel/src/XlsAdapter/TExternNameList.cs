namespace FlexCel.XlsAdapter
{
	#region Using Directives

	#endregion //Using Directives

	/// <summary>
	/// The external names (EXTERNNAME records) of one external book (<see cref="TSupBookRecord"/>), in the order
	/// they were read or added; formulas refer to them by position. They are written right after their book's record.
	/// </summary>
	internal class TExternNameList : TRecordListBase<ObjectData>
	{
	}
}
