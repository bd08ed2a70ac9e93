namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One extended property of an XFEXT record (TableOperation.BindModel): what it sets (a color of the
	/// fill, a border or the font, the gradient, the font scheme or the indent) and its data.
	/// </summary>
	internal sealed class TXFExtProperty
	{
		/// <summary>
		/// What the property sets.
		/// </summary>
		internal TXFExtPropertyType Tuple;

		/// <summary>
		/// The data of the property, without its type and size.
		/// </summary>
		internal byte[] decoderList;
	}
}
