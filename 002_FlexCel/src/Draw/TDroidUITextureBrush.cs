using FlexCel.Core;
using Android.Graphics;

#nullable disable
namespace FlexCel.Draw
{
	/// <summary>
	/// Summary description for TDroidUITextureBrush.
	/// </summary>
	public class TDroidUITextureBrush : TUITextureBrush
	{
		private readonly BitmapShader FBrush;
		private readonly bool NeedsDispose;
		private readonly TUIImage FImage;
		private readonly double[] TransformMatrix;

		#region Constructors
		 


		/// <summary>
		/// The brush owns a private clone of the image, so the caller may dispose the image it
		/// passed in; the clone is disposed with the brush.
		/// </summary>
		internal TDroidUITextureBrush(TUIImage img, double[] atm)
		{
			NeedsDispose = true;
			FImage = ((TDroidUIImage)img).Clone();
			TransformMatrix = atm;
			FBrush = new BitmapShader(((TDroidUIImage)FImage).Handle, Shader.TileMode.Repeat, Shader.TileMode.Repeat);

			using (Android.Graphics.Matrix matrix = new Android.Graphics.Matrix())
			{
				// The six-element transform {m11, m21, m12, m22, dx, dy} is laid out row-major
				// into Android's 3x3 matrix, with the last row fixed at 0, 0, 1.
				matrix.SetValues(new float[] {
					(float)atm[0],
					(float)atm[2],
					(float)atm[4],
					(float)atm[1],
					(float)atm[3],
					(float)atm[5],
					0, 0, 1 });

				FBrush.SetLocalMatrix(matrix);
			}
		}
		#endregion


		/// <summary>
		/// Image with the texture of the brush.
		/// </summary>
		/// <remarks>The image is cloned when the TextureBrush is created.<br></br>
		/// Furthermore, the return property is only valid until the Brush object is disposed.<br></br>
		/// So, if you need the image to remain alive after the brush is disposed, you must call Image.Clone() to create a new copy.
		/// </remarks>
		public override TUIImage Image
		{
			get{return FImage;}
		}

		/// <summary>
		/// Texture transformation Matrix (array of 6 doubles composed of mij).
		/// Matrix multiplication is used to set up the texture transform.
		/// Given a point (x, y) in the coordinate system of the Image, and a transform matrix M, the transformed point (x', y') is :
		/// <code>
		/// x' = m11 * x + m12 * y + m13
		/// y' = m21 * x + m22 * y + m23
		/// </code>
		/// </summary>
		/// <remarks>For win32 applications, the value of M is determined from the current transform by calling Graphics.Transform. Any subsequent call to Graphics.Transform does not affect the transform property of the TextureBrush object.
		/// If you transform the texture by using the transformElements object parameter, the transformation is applied after the transform in the Graphics object.</remarks>
		public override double[] TransformElements
		{
			get {return TransformMatrix;}
		}
		#region Privates	
 
		internal override void SetPaint(Paint pnt)
		{
			pnt.SetShader(FBrush);
		}

        /// <summary>
        /// Left empty: this brush only paints through Android.Graphics.Paint.
        /// </summary>
        internal override void SetPaint(SkiaSharp.SKPaint pnt)
        {
        }

		/// <summary>
		/// The image is disposed here, so anything read from Image stops being valid after
		/// disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FImage != null) FImage.Dispose();
				if (FBrush != null && NeedsDispose) FBrush.Dispose();
			}
		}
		#endregion
	}
}
