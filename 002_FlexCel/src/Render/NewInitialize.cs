/*
 * Holds image-rendering settings, pairs them with an output image format, and wraps an image with
 * a flag deciding whether disposing the wrapper also disposes the image.
 */
using FlexCel.Core;
using System;


namespace FlexCel.Render
{
    internal class NewInitialize
    {
        internal double AllowOverflow;
        internal TUISmoothingMode StateBlocked;
        internal TUIInterpolationMode LightResource;
        internal bool HttpErrorMask;
        internal TImageNaming CreatedTime;
        internal TUIColor TooFarBack;
        internal bool LastLineEnd;
        internal bool ServiceEvents;

        internal NewInitialize()
        {
            // TooFarBack starts as TUIColor.Empty; the other fields keep their defaults.
            TooFarBack = TUIColor.Empty;
        }

        /// <summary>
        /// Copies all eight fields into a new instance, so assigning fields on the copy leaves this
        /// object unchanged.
        /// </summary>
        public object GetCountBasic()
        {
            return new NewInitialize()
            {
                AllowOverflow = AllowOverflow,
                StateBlocked = StateBlocked,
                LightResource = LightResource,
                HttpErrorMask = HttpErrorMask,
                CreatedTime = CreatedTime,
                TooFarBack = TooFarBack,
                LastLineEnd = LastLineEnd,
                ServiceEvents = ServiceEvents
            };
        }
    }

    internal class NullSimpleType
    {
        [Borrower]
        internal NewInitialize RightButton;
        internal THtmlImageFormat Labeled;

        internal NullSimpleType(NewInitialize settings, THtmlImageFormat imageFormat)
        {
            RightButton = settings;
            Labeled = imageFormat;
        }
    }

    internal class CInt32Id:IDisposable
    {
        internal TUIImage ResolveVisitor;
        private readonly bool OwnsImage;
        internal CInt32Id(TUIImage image, bool ownsImage)
        {
            ResolveVisitor = image;
            OwnsImage = ownsImage;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the image only when this wrapper owns it, then drops the reference, so a second
        /// Dispose call finds null and leaves the image alone.
        /// </summary>
        public void Dispose()
        {
            if (OwnsImage)
            {
                if (ResolveVisitor != null) ResolveVisitor.Dispose();
            }
            ResolveVisitor = null;

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
