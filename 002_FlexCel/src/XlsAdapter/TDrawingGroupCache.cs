namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The records that a workbook's drawing group holds once for all its sheets' drawings: the drawing
	/// group record (LazyCollection, set by the first PropertyMethod made with this cache) and the
	/// picture store (FIsAliased, set by the first TPictureStoreRecord). Each record of the drawings is made
	/// with the cache of its workbook (AllUsersReader.UsersCollection), and a second one of either kind
	/// under the same cache is rejected as a duplicate.
	/// </summary>
	internal class TDrawingGroupCache
	{
		internal PropertyMethod LazyCollection;
		internal TPictureStoreRecord FIsAliased;
	}
}
