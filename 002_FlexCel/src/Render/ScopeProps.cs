using System;
using FlexCel.Core;
using System.Security;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds the rendering settings for one output: zoom, smoothing, interpolation, image naming,
    /// background color and grid or formula display. Clone returns an independent copy with every
    /// field assigned. GreenFixture pairs a settings object with an image format. AccountDebited
    /// wraps an image and disposes it only when it was created as its owner.
    /// </summary>
    internal class ScopeProps
    {
        internal double Zoom; //different from one when printing or showing with a different zoom factor. This has nothing to do with the actual image size in pixels in the image.
        internal TUISmoothingMode SmoothingMode;

        internal TUIInterpolationMode InterpolationMode;
        internal bool FlatImages;
        internal TImageNaming ImageClassName;

        internal TUIColor DefaultBackColor;

        internal bool ShowFormulas;
        internal bool ShowGrid;

        internal ScopeProps()
        {
            // The empty color is set explicitly here; every other field starts at its type's
            // default.
            DefaultBackColor = TUIColor.Empty;
        }

        public object Clone()
        {
            return new ScopeProps()
                {
                    Zoom = Zoom,
                    SmoothingMode = SmoothingMode,
                    InterpolationMode = InterpolationMode,
                    FlatImages = FlatImages,
                    ImageClassName = ImageClassName,
                    DefaultBackColor = DefaultBackColor,
                    ShowFormulas = ShowFormulas,
                    ShowGrid = ShowGrid
                };
        }
    }

    internal class GreenFixture
    {
        [Borrower]
        internal ScopeProps props;
        internal THtmlImageFormat imageFormat;

        internal GreenFixture(ScopeProps props, THtmlImageFormat imageFormat)
        {
            this.props = props;
            this.imageFormat = imageFormat;
        }
    }

    internal class AccountDebited : IDisposable
    {
        internal TUIImage? image;
        private readonly bool ownsImage;

        internal AccountDebited(TUIImage? image, bool ownsImage)
        {
            this.image = image;
            this.ownsImage = ownsImage;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // A borrowed image is only released, never disposed. The field is cleared either way,
            // so a second Dispose does nothing.
            if (ownsImage && image != null)

                image.Dispose();
            image = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
