using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Versioning;
using Encoder = System.Drawing.Imaging.Encoder;

using FlexCel.Core;

namespace FlexCel.Draw
{
    /// <summary>
    /// Gdip Multi page save.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class TGdipUIMultiPageParameters : TUIMultiPageSaver
    {
        private EncoderParameters FParams;
        [Borrower]
        private readonly ImageCodecInfo FCodec;
        [Borrower]
        private readonly Image FImage;

        /// <summary>
        /// Creates a new instance of TGdipUIMultiPageParameters.
        /// </summary>
        /// <param name="outStream">Stream where image will be saved to.</param>
        /// <param name="ParamCount">Number of parameters.</param>
        /// <param name="ExportType">Export type.</param>
        /// <param name="aImage">image where to save.</param>
        public TGdipUIMultiPageParameters(Stream outStream, int ParamCount, ImageExportType ExportType, Image aImage)
            : base()
        {
            // Slot 0 always holds the save flag; slot 1 holds compression only for Fax and Fax4,
            // so ParamCount must be at least 2 for those types.
            FParams = new(ParamCount);

            // The first save must use MultiFrame so GDI+ keeps the TIFF open for the frames added
            // later.
            FParams.Param[0] = new(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);

            switch (ExportType)
            {
                case ImageExportType.Fax: FParams.Param[1] = new(Encoder.Compression, (long)EncoderValue.CompressionCCITT3); break;
                case ImageExportType.Fax4: FParams.Param[1] = new(Encoder.Compression, (long)EncoderValue.CompressionCCITT4); break;
            }

            FCodec = GetTiffCodec();
            FImage = aImage;
            // This writes the first page; every later page is appended to the same stream through
            // FImage.
            FImage.Save(outStream, FCodec, FParams);

            FParams.Param[0].Dispose();
            // After the first frame, each appended frame must be saved with FrameDimensionPage so
            // it becomes a new page.
            FParams.Param[0] = new(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
        }

        private static ImageCodecInfo GetTiffCodec()
        {
            foreach (ImageCodecInfo aEncoder in ImageCodecInfo.GetImageEncoders())
            {
                // The TIFF encoder is found by its MIME type; if none is installed, an error is
                // thrown.
                if (aEncoder.MimeType == "image/tiff")
                    return aEncoder;
            }

            FlxMessages.ThrowException(FlxErr.ErrTiffEncoderNotFound);
            return null;
        }

        /// <summary>
        /// Saves the selected image to add.
        /// </summary>
        /// <param name="imageToAdd">Image to add (will be disposed after use).</param>
        public override void SaveAdd(TUIImage imageToAdd)
        {
            // Only GDI+ images can be appended here; any other TUIImage fails this cast.
            TGdipUIImage aImage = (TGdipUIImage)imageToAdd;
            FImage.SaveAdd(aImage.Handle, FParams);
        }

        /// <summary>
        /// Ends the save operation.
        /// </summary>
        public override void SaveEnd()
        {
            // Flush closes the multi-frame file; without it the TIFF stream is left incomplete.
            FParams.Param[0] = new(Encoder.SaveFlag, (long)EncoderValue.Flush);
            FImage.SaveAdd(FParams);
        }

        /// <summary>
        /// Disposes the object. If you don't call <see cref="SaveEnd"/> first,
        /// images will be not correctly saved.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FParams?.Dispose();
                FParams = null;
            }
            base.Dispose(disposing);
        }
    }
}
