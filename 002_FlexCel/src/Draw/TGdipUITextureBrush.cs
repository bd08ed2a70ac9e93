using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ texture brush. It keeps its own copy of the image, so the caller may dispose the one it
	/// passed.
	/// </summary>
	public class TGdipUITextureBrush: TUITextureBrush, IGdipUIBrush
	{
		#region Variables
		private TGdipUIImage FImage;
		private readonly double[] FTransformElements;
		private TextureBrush FHandle;
		#endregion

		#region Constructors
		internal TGdipUITextureBrush(TUIImage aImage, double[] aTransformElements)
		{
			FImage = new TGdipUIImage((Image)((TGdipUIImage)aImage).Handle.Clone(), true);
			FTransformElements = aTransformElements;
			FHandle = new TextureBrush(FImage.Handle, WrapMode.Tile);
			if (aTransformElements != null)
			{
				using (Matrix m = new Matrix((float)aTransformElements[0], (float)aTransformElements[1], (float)aTransformElements[2],
					(float)aTransformElements[3], (float)aTransformElements[4], (float)aTransformElements[5]))
				{
					FHandle.Transform = m;
				}
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The image the brush repeats.
		/// </summary>
		public override TUIImage Image { get { return FImage; } }

		/// <summary>
		/// The transform of the image as [m11, m12, m21, m22, dx, dy].
		/// </summary>
		public override double[] TransformElements { get { return FTransformElements; } }

		/// <summary>
		/// The GDI+ brush.
		/// </summary>
		public Brush Handle { get { return FHandle; } }
		#endregion

		/// <summary>
		/// Frees the GDI+ brush and its copy of the image.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FHandle != null) FHandle.Dispose();
				FHandle = null;
				if (FImage != null) FImage.Dispose();
				FImage = null;
			}
			base.Dispose(disposing);
		}
	}
}
