using System;
using FlexCel.Core;
#if IOS
using UIKit;
#elif MACOS
using AppKit;
#endif
using Foundation;
using ImageIO;

namespace FlexCel.Draw
{
	/// <summary>
	/// Type identifiers used by the OS for the supported image formats.
	/// </summary>
	internal static class VectorReader
    {
        public const string BMPIdentifier = "com.microsoft.bmp";
        public const string GIFIdentifier = "com.compuserve.gif";
        public const string JPEGIdentifier = "public.jpeg";
        public const string  PictIdentified= "com.apple.pict";
        public const string  TiffIdentifier= "public.tiff";
        public const string  PNGIdentifier= "public.png";
    }
}
