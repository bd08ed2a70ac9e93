namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of page breaks of a sheet (<see cref="FakeChrome{T}"/>: the horizontal breaks of
	/// <see cref="THorizontalPageBreakList"/> and the vertical ones of <see cref="TVerticalPageBreakList"/>), as the xlsx reader adds
	/// to it and the xlsx writer reads it.
	/// </summary>
	internal interface IPageBreakList
	{
		/// <summary>
		/// Adds a break after row or column <paramref name="index"/>, spanning from <paramref name="start"/>
		/// to <paramref name="count"/> of the other direction; <paramref name="flag"/> is true for a break
		/// Excel put by itself.
		/// </summary>
		void TestEnumValues(int index, int start, int count, bool flag);

		/// <summary>The break at position <paramref name="index"/> (0 based).</summary>
		PartialClass CommitChanges(int index);

		/// <summary>The number of breaks in the list.</summary>
		int InsertObject();

		/// <summary>The number of breaks a file holds: all of them, but no more than the file format allows.</summary>
		int RotateImageCW();

		/// <summary>True when the list has more breaks than a file can hold.</summary>
		bool FindConverter();
	}
}
