namespace FlexCel.Core
{
	public partial class TShapeProperties
	{
		#region Drawing
		/// <summary>
		/// Place of the shape inside the group that holds it, or null for a shape that is not in a group.
		/// </summary>
		public TChildAnchor CurrentLayout { get; set; }

		/// <summary>
		/// Id of the object in the file (the object id that comments are keyed by), or 0 when it has none.
		/// </summary>
		public int HaveLocation { get; set; }

		/// <summary>
		/// <see cref="TextRotation"/> as the kind of text rotation.
		/// </summary>
		public TTextRotation TextRotated
		{
			get { return (TTextRotation)TextRotation; }
		}
		#endregion

		partial void CloneParts(TShapeProperties Result)
		{
			if (CurrentLayout != null) Result.CurrentLayout = (TChildAnchor)CurrentLayout.Clone();
		}
	}
}
