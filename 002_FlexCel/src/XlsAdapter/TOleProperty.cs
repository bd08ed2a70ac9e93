namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One property read from a property set stream: the type word it was stored with and its value
	/// (a number, date, string, byte array, or an object array for vectors and the dictionary).
	/// </summary>
	internal class TOleProperty
	{
		/// <summary>
		/// The type word (see <see cref="TOlePropertyType"/>); -1 for values that come from a
		/// vector or the dictionary.
		/// </summary>
		internal readonly int TextEncoding;

		/// <summary>
		/// The value.
		/// </summary>
		internal readonly object YuiLoaderHttps;

		internal TOleProperty(int aType, object aValue)
		{
			TextEncoding = aType;
			YuiLoaderHttps = aValue;
		}
	}
}
