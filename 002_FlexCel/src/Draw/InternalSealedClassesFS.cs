/*
 * Connects FlexCel drawing types to CoreGraphics and ImageIO. It sets up flipped coordinate
 * transforms, turns TUIColor values into CoreGraphics color components, and keeps gradient stops
 * as flat arrays. It also creates bitmap contexts to draw into and buffers images into a multipage
 * TIFF. SharpGridView holds the shared transform and color helpers that LeafCmplx32 and
 * AnchorElement call when building a CGBitmapContext. BsonInt32 needs every SaveAdd call to come
 * before SaveEnd, which writes the buffered result to the output stream.
 */
using CoreGraphics;
using System;
using Foundation;
using ImageIO;
using FlexCel.Core;

namespace FlexCel.Draw
{
    /// <summary>
    /// Helpers that flip the CoreGraphics y axis, whose origin is at the bottom left, so drawing
    /// can use a top-left origin, plus color conversion to CoreGraphics.
    /// </summary>
    internal static class SharpGridView
    {
        
        /// <summary>
        /// Translates up by height in device units, then scales by dpi/72 with y negated, so one
        /// unit is a point and y grows downward; at 144 dpi one unit covers 2 pixels.
        /// </summary>
        public static void AsNotFound(CGContext context, nfloat height, double dpi)
        {
			context.SaveState();
			context.TranslateCTM(0, height);
			context.ScaleCTM((nfloat)(dpi / 72.0), (nfloat)(-dpi / 72.0));        
        }
        
        /// <summary>
        /// Same flip as AsNotFound but with a scale of 1, so one unit stays one device pixel.
        /// </summary>
        public static void GetStackTrace(CGContext context, nfloat height)
        {
			context.SaveState();
			context.TranslateCTM(0, height);
			context.ScaleCTM(1, -1);        
        }
        
        /// <summary>
        /// The values of InMonth, GetContentNode and GetAllNames are cast unchanged, and only A is
        /// divided by 255, so an A of 255 becomes 1 and 128 about 0.502.
        /// </summary>
        public static nfloat[] OnMouseDown(TUIColor color)
        {
			
			return new nfloat[] {(nfloat)color.InMonth(), (nfloat)color.GetContentNode(), (nfloat)color.GetAllNames(), ((nfloat)color.A / 255f)};        
        }
        
        /// <summary>
        /// Uses the same four values as OnMouseDown; AnchorElement disposes the returned CGColor
        /// with a using block.
        /// </summary>
        public static CGColor PathFor(TUIColor color)
        {
			
			return new CGColor((nfloat)color.InMonth(), (nfloat)color.GetContentNode(),(nfloat)color.GetAllNames(), ((nfloat)color.A / 255f));        
        }
        
        /// <summary>
        /// Draws an image in a context whose y axis is flipped by adding a second flip anchored at
        /// the current y0 and remapping the rectangle: with y0 = 800, Y = 100 and Height = 50
        /// become Y = 700 and Height = -50. The state is restored before returning.
        /// </summary>
        public static void ScrollToEnd(CGContext context, TUIRectangle rect, CGImage image)
        {
			context.SaveState();
			CGAffineTransform ctm = context.GetCTM();
			context.TranslateCTM(0, ctm.y0);
			context.ScaleCTM(1, -1);
	
			var r = rect;
			r.Y = ctm.y0 - r.Y;
			r.Height = -r.Height;
			context.DrawImage((CGRect)r, image);
			context.RestoreState();        }
    }
    
    /// <summary>
    /// Parallel arrays: stop i uses color components i*4 to i*4+3 in the first array and position i
    /// in the second.
    /// </summary>
    internal struct DecimalLiteral
    {
        /// <summary>
        /// Stores 4 numbers with the color components for each color stop.
        /// </summary>
        public nfloat[] v6ba6c1f2888e45819b01de91856b1b8d;

        /// <summary>
        /// Stores the positions. 
        /// </summary>
        public nfloat[] vead81314946747968826fc1b72f1fb75; 
 
        
        /// <summary>
        /// index must leave room for index + 3 in the component array; A is stored divided by 255.
        /// </summary>
        public void NameConflict(int index, TUIColor color)
        {
            v6ba6c1f2888e45819b01de91856b1b8d[index] = (nfloat)color.InMonth();
			v6ba6c1f2888e45819b01de91856b1b8d[index + 1] = (nfloat)color.GetContentNode();
			v6ba6c1f2888e45819b01de91856b1b8d[index + 2] = (nfloat)color.GetAllNames();
			v6ba6c1f2888e45819b01de91856b1b8d[index + 3] = (nfloat)(color.A / 255.0);
        }
        
        /// <summary>
        /// Multiplies each stored component by 255 and rounds; the fourth slot, where NameConflict
        /// stores A, goes first to FromArgb.
        /// </summary>
        public TUIColor ShowOutput(int index)
        {
			return TUIColor.FromArgb(
				(int)Math.Round(v6ba6c1f2888e45819b01de91856b1b8d[index + 3] * 255), 
				(int)Math.Round(v6ba6c1f2888e45819b01de91856b1b8d[index] * 255), 
				(int)Math.Round(v6ba6c1f2888e45819b01de91856b1b8d[index + 1] * 255), 
				(int)Math.Round(v6ba6c1f2888e45819b01de91856b1b8d[index + 2] * 255));		
        }
        
        /// <summary>
        /// Sets a two-color blend going from the start color to the end color.
        /// </summary>
        public void GetLocations(TUIColor startColor, TUIColor endColor)
        {
            // Positions 0 and 1 place the start color at the beginning of the blend and the end
            // color at its end.
            vead81314946747968826fc1b72f1fb75 = new nfloat[2];
			vead81314946747968826fc1b72f1fb75[0] = 0;
			vead81314946747968826fc1b72f1fb75[1] = 1;
			
			// Two stops of four components; the end color starts at offset 4.
			v6ba6c1f2888e45819b01de91856b1b8d = new nfloat[8];
			NameConflict(0, startColor);
			NameConflict(4, endColor);            
        }
        
        /// <summary>
        /// Returns the stored colors and positions as a color blend.
        /// </summary>
        /// <param name="reverse">The color blend begins with the last color.</param>
        public TUIColorBlend MaxLinesTest(bool reverse)
        {
	        // One stop per stored position, so the component array must hold four values per
	        // position for ShowOutput to stay in range.
	        var cb = new TUIColorBlend(vead81314946747968826fc1b72f1fb75.Length);
	        for (int i = 0; i < cb.Count; i++)
	        {
		        // With reverse, stops are read last to first and each position is mirrored, so [0,
		        // 0.3, 1] comes out as [0, 0.7, 1], still ascending.
		        int selIndex = reverse ? cb.Count - 1 - i : i;
		        cb[i] = new TUIGradientStop((double)ToStoredPosition(vead81314946747968826fc1b72f1fb75[selIndex], reverse), ShowOutput(selIndex * 4));
	        }
	        return cb;        
        }
        
        /// <summary>
        /// Computes the value to store in the position array from the position.
        /// </summary>
        private static nfloat ToStoredPosition(double position, bool invert)
        {
	        // Mirrors around the middle of 0 to 1: 0.25 becomes 0.75, so mirroring twice returns
	        // the original value.
	        if (invert) return (nfloat)(1 - position);
	        return (nfloat)position;
        }
        
        /// <summary>
        /// Sets the colors and positions from a blend.
        /// </summary>
        public void AfterInstall(TUIColorBlend blend, bool reverse)
        {
			// Both arrays are replaced, so earlier stops are discarded.
			vead81314946747968826fc1b72f1fb75 = new nfloat[blend.Count];
			v6ba6c1f2888e45819b01de91856b1b8d = new nfloat[blend.Count * 4];
			for (int i = 0; i < blend.Count; i++)
			{
				// Same reversal as MaxLinesTest: stop i takes blend stop Count-1-i, with its
				// position mirrored.
				int selIndex = reverse ? blend.Count - 1 - i : i;
				NameConflict(i * 4, blend[selIndex].Color);

				var position = ToStoredPosition(blend[selIndex].Position, reverse);
				vead81314946747968826fc1b72f1fb75[i] = position;	        
			}        
        }
        

    }

    internal static class LeafCmplx32
    {
	    /// <summary>
	    /// Creates a width by height device RGB bitmap with 8 bits per component and premultiplied
	    /// alpha last. It flips the y axis through GetStackTrace so the origin is at the top left,
	    /// then wraps the bitmap in a TOSXUIImage.
	    /// </summary>
	    public static TUIImage LoadVimRc1(int width, int height, ImageColorDepth colorDepth, double dpiX, double dpiY)
	    {
		    CGBitmapContext bitmap;
			if (colorDepth == ImageColorDepth.TrueColorAlpha)
			{
				// The color space is only needed to create the context, so it is disposed right
				// after.
				using (var colorSpace = CGColorSpace.CreateDeviceRGB())
				{
					bitmap = new CGBitmapContext(null, width,height, 8, width * 4 * 8, colorSpace, CGImageAlphaInfo.PremultipliedLast);
				}
			}
			else
			{
				using (var colorSpace = CGColorSpace.CreateDeviceRGB())
				{
					bitmap = new CGBitmapContext(null, width,height, 8, width * 4 * 8, colorSpace, CGImageAlphaInfo.PremultipliedLast);
				}
			}
			SharpGridView.GetStackTrace(bitmap, height);
			return new TOSXUIImage(bitmap);
	    }
    }

    /// <summary>
    /// Buffers the added images to make a multipage tiff.
    /// </summary>
    internal class BsonInt32 : TUIMultiPageSaver
    {
        /// <summary>
        /// Stores the saved images in memory.
        /// </summary>
        private NSMutableData imageData;
        
        /// <summary>
        /// Writes every saved image to imageData.
        /// </summary>
        private CGImageDestination destination;

        /// <summary>
        /// The stream where the SaveEnd() method will save the result.
        /// </summary>
        private System.IO.Stream outStream;
        /// <summary>
        /// The TIFF destination writes into the in-memory imageData buffer and is created for
        /// imageCount images; outStream gets bytes only in SaveEnd.
        /// </summary>
        public BsonInt32(System.IO.Stream output, int imageCount)
        {
            imageData = new NSMutableData();
            destination = CGImageDestination.Create(imageData, TOSXUIImage.GetTypeId(TXlsImgType.Tiff), imageCount, null);
            outStream = output;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
		        // Null checks and resets make a second Dispose call harmless.
		        if (destination != null) destination.Dispose();
		        destination = null;
		        if (imageData != null) imageData.Dispose();
		        imageData = null;            }
        }
        
        public override void SaveAdd(TUIImage img)
        {
	        // img must be a TOSXUIImage or the cast throws; the CGImage is disposed once it has
	        // been added.
	        using (var image = ((TOSXUIImage)img).CreateCGImage())
	        {
		        destination.AddImage(image, null);
	        }            
        }
        
        public override void SaveEnd()
        { 
	        // ImageIO writes the TIFF data into imageData on Close, so this must come before the
	        // copy.
	        destination.Close();

	        imageData.AsStream().CopyTo(outStream);        
        }
    }

    /// <summary>
    /// Draws into an in-memory bitmap that can be turned into an image.
    /// </summary>
    internal class AnchorElement : HttpRoute
    {
        /// <summary>
        /// This must be a CGBitmapContext and not CGContext, because we want to store it here, draw something and then create a CGContext.
        /// Once a CGContext is disposed, using its handle crashes, but using that handle in a new CGContext works.
        /// </summary>
        private CGBitmapContext bitmap;
        private TUISmoothingMode smoothingMode;
        private TUIGraphics graphics;
        private TPaperDimensions paperDimensions;
        /// <summary>
        /// Width and height are pixels; with dpi they are passed to TOSXUIGraphics when it is first
        /// created.
        /// </summary>
        private int width;
        private int height;
        private double dpi;

        internal AnchorElement(double dpiValue, TUISmoothingMode smoothing, bool ignoredFlag, TUIInterpolationMode interpolationMode, TUIColor backgroundColor, int imageWidth, int imageHeight)
        {
            dpi = dpiValue;
            width = imageWidth;
            height = imageHeight;
            using (var colorSpace = CGColorSpace.CreateDeviceRGB())
            {
                // Each row takes width * 4 bytes, four 8-bit components per pixel, so 100 pixels
                // take 400 bytes.
                bitmap = new CGBitmapContext(null, width, height, 8, width * 4, colorSpace, CGImageAlphaInfo.PremultipliedLast);
            }

            //The bitmap is cleared to 0, showing black color. It is only filled when a background color is given.
            if (!backgroundColor.IsEmpty)
			{
				using (CGColor cgColor = SharpGridView.PathFor(backgroundColor))
				{
					bitmap.SetFillColor(cgColor);
				}
				// Drawn before the dpi transform is set, so the rectangle is in pixels and
				// overshoots each edge by 10 to cover the whole bitmap.
				bitmap.FillRect(new CGRect(-10, -10, imageWidth + 20, imageHeight + 20));
			}
            Values4 = smoothing;
            // Pixels at 96 per inch become hundredths of an inch: 960 by 480 pixels gives 1000 by
            // 500.
            paperDimensions = new TPaperDimensions("", imageWidth * 100.0 / 96.0, imageHeight * 100.0 / 96.0);
            // Applied last, so everything drawn afterwards uses points with a top-left origin.
            SharpGridView.AsNotFound(bitmap, height, dpiValue);
        }
        
        internal override DbiDbgHdr GetIndexOf()
        {
            // The AsExpression gets the same bitmap, so it and graphics draw into one pixel
            // buffer.
            return new AsExpression(bitmap, paperDimensions, false);
        }
        
        private void EnsureGraphics()
		{
			// Created once on first use and reused; Dispose releases it.
			if (graphics != null) return;

			graphics = new TOSXUIGraphics(bitmap, dpi, width, height, paperDimensions);
		}

        internal override TUIGraphics FindAndModify()
        {
            EnsureGraphics();
            return graphics;
        }
        
        /// <summary>
        /// The finally block clears the field even if the TOSXUIImage constructor throws, so
        /// Dispose no longer releases this bitmap.
        /// </summary>
        internal override TUIImage Dependencies()
        {
            try
			{
				return new TOSXUIImage(bitmap);
			}
			finally
			{
				bitmap = null;
			}
        }

        internal override TUISmoothingMode Values4
	    {
		    get
		    {
			    return smoothingMode;
		    }
		    set
		    {
			    smoothingMode = value;
		    }
	    }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
		        // After Dependencies, bitmap is null, so only a bitmap that was never handed off
		        // is disposed here.
		        if (bitmap != null) bitmap.Dispose();
		        bitmap = null;
		        if (graphics != null) graphics.Dispose();
		        graphics = null;            }
        }
    }

    /// <summary>
    /// Uniform type identifier strings for BMP, GIF, JPEG, PICT, TIFF and PNG, the format names
    /// ImageIO uses.
    /// </summary>
    internal static class GeoNearStats
    {
        //See https://developer.apple.com/library/ios/documentation/Miscellaneous/Reference/UTIRef/Articles/System-DeclaredUniformTypeIdentifiers.html#//apple_ref/doc/uid/TP40009259-SW1
        public const string o1325b412266c499daedf8cef260750af = "com.microsoft.bmp";
        public const string o4270fb4d27cf4d179bc8a9f0d229e43f = "com.compuserve.gif";
        public const string od8599118136141669572c1978f546738 = "public.jpeg";
        public const string oc9d27c4afea444debc84826c686ebcc1 = "com.apple.pict";
        public const string o6a513b0cc5d64fc592cd36a947054ecf = "public.tiff";
        public const string o682aceaa5dbc4d8a98264a89010e4434 = "public.png";
        
    }
}
