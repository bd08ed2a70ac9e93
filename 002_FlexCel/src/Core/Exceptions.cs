namespace FlexCel.Core
{
	///<summary>
	///Thrown when an error occurs rendering a metafile.
	///</summary>
	public class TRenderMetafileError: TFlexCelErrorInfo
	{
		/// <summary>
		/// Passes FlexCelError.RenderMetafile as the error kind, so callers can tell this failure
		/// apart by its code.
		/// </summary>
		public TRenderMetafileError(string aMessage): base(FlexCelError.RenderMetafile, aMessage)
		{
		}
	}

	///<summary>
	///Thrown when an image to render is damaged.
	///</summary>
	public class TRenderCorruptImageError: TFlexCelErrorInfo
	{
		/// <summary>
		/// Tagged with RenderCorruptImage, separate from the drawing failure below.
		/// </summary>
		public TRenderCorruptImageError(string aMessage): base(FlexCelError.RenderCorruptImage, aMessage)
		{
		}
	}
	
	
	///<summary>
	///Thrown when an error occurs trying to draw an image.
	///</summary>
	public class TRenderErrorDrawingImageError: TFlexCelErrorInfo
	{
		/// <summary>
		/// Tagged with RenderErrorDrawingImage.
		/// </summary>
		public TRenderErrorDrawingImageError(string aMessage): base(FlexCelError.RenderErrorDrawingImage, aMessage)
		{
		}
	}
}
