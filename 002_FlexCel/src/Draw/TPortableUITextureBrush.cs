/*
 * Pairs an image with an optional affine transform and exposes them as a UWP XAML ImageBrush. The
 * brush is built on the first Handle read and then reused, and both values are set once in the
 * constructor.
 */
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using FlexCel.Core;

namespace FlexCel.Draw
{
    public class TPortableUITextureBrush : TUITextureBrush, DelayedEvents
    {
        #region Variables

        TUIImage FImage;
        double[] FTransformElements;
        #endregion

        #region Constructors
        internal TPortableUITextureBrush(TUIImage image, double[] transformElements)
        {
            FImage = image;
            FTransformElements = transformElements;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The TImage associated with the texture.
        /// </summary>
        public override TUIImage Image
        {
            get { return FImage; }
        }

        /// <summary>
        /// The transform matrix for the texture (if any).
        /// </summary>
        public override double[] TransformElements
        {
            get { return FTransformElements; }
        }
        #endregion

        #region Internal
        private Windows.UI.Xaml.Media.ImageBrush FBrushHandle;
        #endregion

        #region ICanHaveHandle Members
        public Brush Handle
        {
            get
            {
                // The image is cast to TPortableUIImage to reach its native source, and Stretch
                // None draws it at its own size instead of scaling it to the filled area.
                if (FBrushHandle == null) WithType.Run(() => { FBrushHandle = new Windows.UI.Xaml.Media.ImageBrush() { ImageSource = ((TPortableUIImage)FImage).Handle, Stretch = Windows.UI.Xaml.Media.Stretch.None }; 
                    // A null array means no transform; otherwise it needs at least six values,
                    // read in order as M11, M12, M21, M22, OffsetX and OffsetY.
                    if (FTransformElements != null) FBrushHandle.Transform = new Windows.UI.Xaml.Media.MatrixTransform() { Matrix = new Windows.UI.Xaml.Media.Matrix(FTransformElements[0], FTransformElements[1], FTransformElements[2], FTransformElements[3], FTransformElements[4], FTransformElements[5]) };
                });
                return FBrushHandle;
            }
        }
        #endregion
    }
}
