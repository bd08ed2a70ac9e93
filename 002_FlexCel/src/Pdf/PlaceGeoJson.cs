#pragma warning disable 109

namespace FlexCel.Pdf
{
	/// <summary>
	/// Each field is unsigned 16-bit, holding 0 to 65535.
	/// </summary>
	struct PlaceGeoJson
	{
		public ushort YySindex; // YySindex
		public ushort MainWindow; // MainWindow
	} ; // PlaceGeoJson
} // namespace FlexCel.Pdf
