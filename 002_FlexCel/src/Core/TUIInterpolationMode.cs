namespace FlexCel.Core
{
	/// <summary>
	/// How images are scaled. The values are those of System.Drawing.Drawing2D.InterpolationMode.
	/// </summary>
	public enum TUIInterpolationMode
	{
		/// <summary>
		/// Default mode of the graphics.
		/// </summary>
		Default = 0,

		/// <summary>
		/// High quality bicubic interpolation.
		/// </summary>
		HighQualityBicubic = 7,

		/// <summary>
		/// The mode the renderers use unless told otherwise: high quality bicubic.
		/// </summary>
		FlexCelDefault = HighQualityBicubic
	}
}
