namespace FlexCel.Core
{
	// Apart from TShapeProperties.Drawing.cs, as the geometry type TShapeGeometry does not build yet.
	public partial class TShapeProperties
	{
		/// <summary>
		/// The geometry of the shape (guides, handles, connection sites, text box and paths: its own, or its preset form with the adjust values it keeps), or null when it has none.
		/// </summary>
		internal TShapeGeometry Geometry { get; set; }
	}
}
