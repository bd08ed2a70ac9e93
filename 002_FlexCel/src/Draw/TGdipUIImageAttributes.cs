using System.Drawing.Imaging;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ image attributes.
	/// </summary>
	public class TGdipUIImageAttributes: TUIImageAttributes
	{
		private ImageAttributes FHandle;

		internal TGdipUIImageAttributes()
		{
			FHandle = new ImageAttributes();
		}

		/// <summary>
		/// The GDI+ image attributes.
		/// </summary>
		public ImageAttributes Handle { get { return FHandle; } }

		/// <summary>
		/// Sets the 5x5 color matrix (rows: red, green, blue, alpha, offset) applied to each pixel.
		/// </summary>
		internal void SetColorMatrix(float[][] matrix)
		{
			FHandle.SetColorMatrix(new ColorMatrix(matrix));
		}

		/// <summary>
		/// Frees the GDI+ image attributes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && FHandle != null)
			{
				FHandle.Dispose();
				FHandle = null;
			}
			base.Dispose(disposing);
		}
	}
}
