namespace FlexCel.Core
{
	/// <summary>
	/// Properties of the box of a comment.
	/// </summary>
	public partial class TCommentProperties : TImageProperties
	{
		/// <summary>
		/// Creates properties of a comment box at anchor.
		/// </summary>
		public TCommentProperties(TClientAnchor anchor)
			: base(anchor, string.Empty)
		{
		}

		/// <summary>Id of the object of the comment in the sheet; 0 when it has none yet.</summary>
		public int ObjId { get; set; }
	}
}
