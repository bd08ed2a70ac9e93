using System;
using System.IO;
using FlexCel.Core;

using Windows.UI.Xaml; 
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

using Windows.Graphics.Imaging;

using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace FlexCel.Draw
{
	/// <summary>
	/// TUIImage implementation for Portable. 
	/// </summary>
	public class TPortableUIImage : TUIImage
	{
		/// <summary>
		/// Bitmap that backs this image. It is only touched inside WithType.Run calls, apart from
		/// construction from a ready bitmap and the Handle getter.
		/// </summary>
		private WriteableBitmap FOriginal;

		/// <summary>
		/// In-memory copy of the bytes the image was built from, kept for the life of the image and
		/// released in Dispose.
		/// </summary>
		private Stream FRaw;
		private TXlsImgType FRawFormat;
		/// <summary>
		/// Zero means not read yet, so an image whose real width is zero is read from the bitmap
		/// again on every call.
		/// </summary>
		private int FWidth = 0;
		private int FHeight = 0;


		/// <summary>
		/// Creates a new TPortableImage Image from a stream containing one of the supported image types in this platform.
		/// (PNG or JPEG).
		/// </summary>
		/// <param name="aStream">A stream that is positioned at the beginning of a complete image in one of the formats supported by .NET..</param>
		public TPortableUIImage(Stream aStream)
		{
			// The type is detected before the copy, so the stream has to be rewound before its
			// bytes are taken.
			FRawFormat = ImageUtils.GetImageType(aStream);
			aStream.Position = 0;
			// The stream length is cast to int, so a source of 2 GB or more fails here.
			FRaw = new MemoryStream((int)aStream.Length); 
            aStream.Position = 0;
            ModuleTable.PropertyValues(aStream, FRaw);

            // The copy is rewound so the bitmap reads it from its first byte.
            FRaw.Position = 0;
			WithType.Run(()=> 
			{
				// Starts from a 1x1 bitmap so the image always holds a valid bitmap, even when the
				// data cannot be decoded.
				FOriginal = new WriteableBitmap(1, 1);
				try
				{
					FOriginal.SetSource(FRaw.AsRandomAccessStream());
				}
				catch
				{
					// Data that cannot be decoded leaves a blank 1x1 bitmap and raises no
					// exception, while RawFormat still reports the detected type.
					FOriginal = new WriteableBitmap(1, 1);
				}
			});
		}

		/// <summary>
		/// Creates a PortableImage from a WriteableBitmap.
		/// </summary>
		/// <param name="aOriginal">Image to use for this new image.</param>
		public TPortableUIImage(WriteableBitmap aOriginal)
		{
			FOriginal = aOriginal;
		}
        


		/// <summary>
		/// Width of the image in pixels.
		/// </summary>
		public override double Width
		{
			get
			{
				// The size is read once through WithType.Run and cached afterwards.
				if (FWidth == 0)
				{
					WithType.Run(() =>
					{
						FWidth = FOriginal.PixelWidth;

					});
				}
				return FWidth;
			}
		}

		/// <summary>
		/// Height of the image in pixels
		/// </summary>
		public override double Height
		{
			get
			{
				if (FHeight == 0)
				{
					WithType.Run(() =>
					{
						FHeight = FOriginal.PixelHeight;

					});
				}
				return FHeight;
			}
		}


		/// <summary>
		/// Width of the image in points.
		/// </summary>
		public override double WidthInPoints
		{
			get
			{
                var aDimension = Width;
                // Example: a 960 pixel wide image at 96 dpi gives 960 * 72 / 96 = 720 points. A
                // DpiForReadingImages of zero falls back to 96 dpi.
                if (FlexCelConfig.DpiForReadingImages != 0) return aDimension * 72.0 / FlexCelConfig.DpiForReadingImages;
                return aDimension * 72.0 / 96;
            }
		}

		/// <summary>
		/// Height of the image in points.
		/// </summary>
		public override double HeightInPoints
		{
			get
			{
                var aDimension = Height;
                // Same conversion as WidthInPoints, with a fallback of 96 dpi when
                // DpiForReadingImages is zero.
                if (FlexCelConfig.DpiForReadingImages != 0) return aDimension * 72.0 / FlexCelConfig.DpiForReadingImages;
                return aDimension * 72.0 / 96;
            }
		}

		/// <summary>
		/// Returns the format of the source image this TUIImage was created with.
		/// </summary>
		public override TXlsImgType RawFormat
		{
            get
			{
				return FRawFormat;
			}
		}

		/// <summary>
		/// Saves the image to a stream. In this platform the image is always saved as PNG.
		/// </summary>
		/// <param name="outMs">Stream to save image to.</param>
		/// <param name="ImgType">Requested image type. It is ignored and the image is saved as PNG.
        ///      If you want an exact output format and you are not sure is supported, 
		/// call <see cref="TUIImage.CheckValidSaveFormat(TXlsImgType, out TXlsImgType)"/>. </param>
		/// <returns>The exact format used for saving.</returns>
		public override TXlsImgType Save(Stream outMs, TXlsImgType ImgType)
		{
            byte[] Local_pb = null;
            int Local_pw = default(int);
            int Local_ph = default(int);
            // Pixels and size are copied out inside WithType.Run, so the encoding below runs on
            // plain data away from the bitmap.
            WithType.Run(() => { long Local_len = FOriginal.PixelBuffer.AsStream().Length; Local_pb = new byte[Local_len]; FOriginal.PixelBuffer.AsStream().Read(Local_pb, 0, (int)Local_len); Local_pw = FOriginal.PixelWidth; Local_ph = FOriginal.PixelHeight; });

            var Local_Result = TXlsImgType.Png;
            // The async encoding runs on a pool task and is waited on synchronously, so Save
            // blocks until the PNG is written.
            Task.Run(() => Local_Result = StoreDurably(outMs, ImgType, Local_pb, Local_pw, Local_ph).GetAwaiter().GetResult()).Wait();
            return Local_Result;
        }

        /// <summary>
        /// Pixels must be BGRA with premultiplied alpha, with pixelWidth * pixelHeight * 4 bytes.
        /// The PNG encoder is always used whatever imgType is, and the result is always Png.
        /// </summary>
        internal static async Task<TXlsImgType> StoreDurably(Stream outStream, TXlsImgType imgType, byte[] pixels, int pixelWidth, int pixelHeight)
        {
            var encoder = (await BitmapEncoder.CreateAsync(GetEncoderId(TXlsImgType.Png), outStream.AsRandomAccessStream()).AsTask().ConfigureAwait(false));
            encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, (uint)pixelWidth, (uint)pixelHeight, 96.0, 96.0, pixels);
            // The encoded data only reaches the stream after this flush.
            await encoder.FlushAsync();
            return TXlsImgType.Png;
        }

        private static Guid GetEncoderId(TXlsImgType imgType)
        {
            Guid Local_enc;

            // Metafile, Pict and Unknown types have no encoder here and map to PNG.
            switch (imgType)
            {
                case TXlsImgType.Emf:
                    Local_enc = BitmapEncoder.PngEncoderId;
                    break;

                case TXlsImgType.Wmf:
                    Local_enc = BitmapEncoder.PngEncoderId;
                    break;

                case TXlsImgType.Jpeg:
                    Local_enc = BitmapEncoder.JpegEncoderId;
                    break;

                case TXlsImgType.Png:
                    Local_enc = BitmapEncoder.PngEncoderId;
                    break;

                case TXlsImgType.Bmp:
                    Local_enc = BitmapEncoder.BmpEncoderId;
                    break;

                case TXlsImgType.Pict:
                    Local_enc = BitmapEncoder.PngEncoderId;
                    break;

                case TXlsImgType.Tiff:
                    Local_enc = BitmapEncoder.TiffEncoderId;
                    break;

                case TXlsImgType.Gif:
                    Local_enc = BitmapEncoder.GifEncoderId;
                    break;

                case TXlsImgType.Unknown:
                    Local_enc = BitmapEncoder.PngEncoderId;
                    break;

                default:           
                    Local_enc = BitmapEncoder.PngEncoderId;
				    break;
			}

			return Local_enc;
		}


        internal static async Task Test1x2(Canvas canvas, Stream outStream)
        {
            UIElement Local_SaveContent = null;
            RenderTargetBitmap Local_bmp = null;
            byte[] Local_PixBuff = null;
            int Local_pw = 0;
            int Local_ph = 0;
            // The window content is replaced by the canvas while it renders, and the old content
            // is put back in the finally block, even when rendering fails.
            WithType.Run(() => { Local_SaveContent = Window.Current.Content; Window.Current.Content = canvas; });
            try
            {
                await WithType.InitDocument(async () =>
                {
                    //render to bitmap
                    Local_bmp = new RenderTargetBitmap();

                    await Local_bmp.RenderAsync(canvas);

                    //get pixels
                    var pixelBufferLocal = await Local_bmp.GetPixelsAsync();

                    // The pixels are copied into an array so they can be used after the render
                    // target is released.
                    Local_PixBuff = pixelBufferLocal.ToArray();

                    Local_pw = Local_bmp.PixelWidth;
                    Local_ph = Local_bmp.PixelHeight;
				});
            }
            finally
            {
                WithType.Run(() => Window.Current.Content = Local_SaveContent);
            }

            await TPortableUIImage.StoreDurably(outStream, TXlsImgType.Png, Local_PixBuff, Local_pw, Local_ph);
        }

		internal override TUIImage DoesNotMatch(TUIRectangle rect, long value, int value1, int value2, int value3, TUIColor color, bool flag)
		{
			return null;
		}

        private TUIImage SameImage()
		{
			return this;
		}


		/// <summary>
		/// Returns this image unchanged, as this conversion is not done in this platform.
		/// </summary>
		public override TUIImage ConvertToBWDither()
		{
			return SameImage();
		}

		/// <summary>
		/// Returns this image unchanged, as this conversion is not done in this platform.
		/// </summary>
		public override TUIImage ConvertToBiLevel()
		{
			return SameImage();
		}

		/// <summary>
		/// Returns this image unchanged, as this conversion is not done in this platform.
		/// </summary>
		public override TUIImage ConvertToGrayscale()
		{
			return SameImage();
		}

        /// <summary>
		/// Returns this image unchanged, as this conversion is not done in this platform.
		/// </summary>
		public override TUIImage ConvertTo256Colors()
        {
			return SameImage();
		}


		/// <summary>
		/// Returns true if this image is an metafile (WMF or EMF).
		/// </summary>
		public override bool IsMetafile
		{
			get { return false; }
		}


        /// <summary>
        /// Renders a vector metafile into a higher resolution image. Not supported in this platform, it returns null.
        /// </summary>
        /// <param name="Coords">Coordinates original image needs to be clipped. RenderedRectangle values are ignored in this method.</param>
        public override TUIImage RasterMetafile(TUIRectangle Coords)
		{
			return null;
		}


        internal override TUIImage TestSetAliases(TUIImageAttributes attributes)
        {
            return SameImage();
        }

        /// <summary>
        /// Returns true if the image is a 8 bit grayscale png.
        /// </summary>
        public override bool Is8bitGrayscale
        {
            get { return false; }
        }

        /// <summary>
        /// The original platform image.
        /// </summary>
        public WriteableBitmap Handle
		{
			get { return FOriginal; }
		}

        #region IDisposable Members
        /// <summary>
        /// Releases resources used by the TPortableUIImage.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
            // Only the raw copy is disposed here. The bitmap is not.
            if (disposing && FRaw!= null)
			{
                FRaw.Dispose(); 
			}
            base.Dispose(disposing);
		}
		#endregion


		/// <summary>
        /// Initializes the process of saving this image as a multipage image.
        /// </summary>
        /// <param name="outStream">Stream where the image would be saved.</param>
        /// <param name="ExportType">Type of image to export.</param>
        /// <param name="totalPages">Number of pages to save.</param>
		public override TUIMultiPageSaver SaveStart(Stream outStream, ImageExportType ExportType, int totalPages)
		{
			int pages = 1;
			// The page count is worked out but never used, and this method always returns null.
			if (ExportType == ImageExportType.Fax || ExportType == ImageExportType.Fax4) pages++;

            return null;
		}

        internal static TUIImage AppendToLog(Canvas canvas)
        {
			using (MemoryStream Local_ms = new MemoryStream())
			{
				// Blocks until the canvas has been rendered and encoded to PNG in the memory
				// stream.
				Test1x2(canvas, Local_ms).ConfigureAwait(false).GetAwaiter().GetResult();
				Local_ms.Position = 0;
                // The constructor reads the stream from its start and copies it, so disposing the
                // memory stream afterwards does not affect the new image.
                return new TPortableUIImage(Local_ms);
            }
        }
    }
}
