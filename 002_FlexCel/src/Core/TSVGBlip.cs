namespace FlexCel.Core
{
	/// <summary>
	/// The SVG picture that an image can hold beside its bitmap, for the applications that can show it.
	/// </summary>
	public sealed class TSVGBlip
	{
		private readonly byte[] FData;

		/// <summary>
		/// An image with no SVG picture.
		/// </summary>
		public static readonly TSVGBlip Empty = new TSVGBlip(null);

		/// <summary>
		/// Creates the SVG picture from the bytes of an svg file.
		/// </summary>
		public TSVGBlip(byte[] aData)
		{
			FData = aData;
		}

		/// <summary>
		/// The bytes of the svg file, or null if there is no SVG picture.
		/// </summary>
		public byte[] Data
		{
			get { return FData; }
		}

		/// <summary>
		/// The bytes of the svg file (<see cref="Data"/>), under the name the sheet's drawing reads them by.
		/// </summary>
		internal byte[] PictureData
		{
			get { return FData; }
		}

		/// <summary>
		/// Returns a copy that does not share the bytes with this one.
		/// </summary>
		public TSVGBlip Clone()
		{
			if (FData == null) return Empty;
			return new TSVGBlip((byte[])FData.Clone());
		}
	}
}
