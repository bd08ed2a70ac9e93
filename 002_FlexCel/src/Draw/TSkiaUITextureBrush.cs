/*
 * Fills with a copy of an image, tiled in both directions through a transform. The brush owns the
 * cloned image and the shader, and releases both in Dispose.
 */
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw;

#nullable disable
public class TSkiaUITextureBrush : TUITextureBrush
{ 
	#region Variables
	private readonly double[] transformElements;
	private readonly SKShader shader = null;
	private readonly bool ownsImage = true; //it is always true
	private readonly TUIImage image;
    #endregion 
	internal TSkiaUITextureBrush(TUIImage bitmap, double[] transformElements)
	{
        ownsImage = true;
	    // The bitmap must be a TSkiaUIImage. It is cloned so the brush does not depend on the
	    // caller's image lifetime.
	    this.image = (bitmap as TSkiaUIImage).Clone();
		this.transformElements = transformElements;

        // The six elements fill a row-major 3x3 affine matrix. Elements 0 and 3 scale, 1 and 2
        // skew, and 4 and 5 translate. The array needs at least six entries and is kept without
        // copying.
        var m = new SKMatrix()
        {
			Values = [
		        (float)transformElements[0],
                (float)transformElements[2],
                (float)transformElements[4],
                (float)transformElements[1],
                (float)transformElements[3],
                (float)transformElements[5],
                0,
                0,
                1]
		};

        shader = SKShader.CreateBitmap((image as TSkiaUIImage).Handle, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, m);
	}

	public override TUIImage Image
	{
        get
        {
            return this.image;
        }
	}

	public override double[] TransformElements
	{
		get
		{
			return transformElements;
		}
	}

	internal override void SetPaint(SKPaint paint)
	{
		// Only the shader is set; color and other paint settings stay as the caller left them.
		paint.Shader = shader;
    }

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (image != null)
			{
                // The image is the clone made in the constructor, so disposing it does not affect
                // the caller's bitmap.
                image.Dispose();
			}

			if (shader != null && ownsImage)
			{
                shader.Dispose();
			}
		}
	}

}
