#pragma warning disable 109

namespace FlexCel.Pdf
{
	/// <summary>
	/// A plain value type, so copies are independent and a default instance holds two default
	/// PosDouble values.
	/// </summary>
	struct ArrayContainer
	{
		public PosDouble NextMarker; // NextMarker
		public PosDouble BeginButton; // BeginButton
	} ; // ArrayContainer
} // namespace FlexCel.Pdf
