using FlexCel.Core;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml;
using System.Linq;

namespace FlexCel.Draw
{
	/// <summary>
	/// TUIGraphics implementation for Portable.
	/// </summary>
	public class TPortableUIGraphics: TUIGraphics
	{
		private Canvas FCanvas; 
		private TUIImage FImage;

		/// <summary>
		/// Creates a new TPortableUIGraphics for an image.
		/// </summary>
		public TPortableUIGraphics(TUIImage aGraphics)
		{
			// Used when drawing onto an image. The canvas gets a fixed 100x100 size so it never
			// has a zero size.
			this.FCanvas = new Canvas {Width = 100, Height = 100};  // Set an initial dimension as a safety guard.
			this.FImage = aGraphics;
		}

		/// <summary>
		/// Creates a new TPortableUIGraphics from a Canvas object.
		/// </summary>
		/// <param name="aGraphics">Canvas to draw into.</param>
		public TPortableUIGraphics(Canvas aGraphics)
		{
			// This constructor leaves FImage null.
			this.FCanvas = aGraphics;
		}

		/// <summary>
		/// Fills the entire canvas with a color. 
		/// </summary>
		/// <param name="aColor">Color to use.</param>
		public override void Clear(TUIColor aColor)
		{
			WithType.Run(()=>
			{
				// The canvas is given the color as its background and its children are removed, so
				// nothing drawn before stays visible.
				FCanvas.Background = new  SolidColorBrush((Windows.UI.Color)aColor);
				FCanvas.Children.Clear();
			});
		}


		/// <summary>
		/// Determines how will be the drawing of shapes in this control. Setting a lower would give faster results at the expense of quality.
		/// Drawing quality also depends on the platform.
		/// </summary>
		/// <param name="aInterpolationMode">Interpolation mode to use.</param>
		/// <param name="aSmoothingMode">SmoothingMode to use.</param>
		public override void SetMode(TUIInterpolationMode aInterpolationMode, TUISmoothingMode aSmoothingMode)
		{
		}

		#region Internal and Privates

		/// <summary>
		/// Returns the original UI object for this object.
		/// </summary>
		public Canvas Handle
		{
            get
			{
                return FCanvas;
			}
		}

		internal override void DynamicType()
        {
		}

        internal override void GetAdapters()
		{
		}

		#endregion
	}
}//namespace
