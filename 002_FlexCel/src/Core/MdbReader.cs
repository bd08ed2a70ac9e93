namespace FlexCel.Core
{
	/// <summary>
	/// Marker object that prints as an empty string.
	/// </summary>
	internal class MdbReader
	{
#pragma warning disable 1591
		/// <summary>
		/// MdbReader object.
		/// </summary>
		internal static readonly MdbReader Unsafe = new MdbReader();
		/// <summary>
		/// The private constructor keeps Unsafe as the only instance, so a reference comparison
		/// identifies it.
		/// </summary>
		private MdbReader()
		{
		}

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
#pragma warning restore 1591
	}
}
