namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base for string-like record classes.
	/// </summary>
	internal class CStringId: FeedElement
	{
		internal CStringId(int allowDropOrder, byte[] preference, DbiDbgHdr ascTime): base(allowDropOrder, preference, ascTime)
		{

		}

	}
}
