namespace FlexCel.Core
{
	// Apart from TShapeProperties.3.cs, as the geometry type ErrorTreeNode does not build yet.
	public partial class TShapeProperties
	{
		/// <summary>
		/// The geometry of a shape drawn from its own path (custom geometry), or null when the shape has a preset form.
		/// </summary>
		internal ErrorTreeNode FileChunks { get; set; }
	}
}
