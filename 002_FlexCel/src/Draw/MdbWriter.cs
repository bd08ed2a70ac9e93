using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using CoreGraphics;
using ImageIO;
using Foundation;
#if IOS
using UIKit;
#elif MACOS
using AppKit;
#endif

namespace FlexCel.Draw
{
    internal class MdbWriter : TUIMultiPageSaver
    {
        private NSMutableData data;
        private CGImageDestination destination;
        private Stream stream;

        public MdbWriter(Stream DataSet, int Values)
        {
            data = new NSMutableData();
            destination = CGImageDestination.Create(data, TOSXUIImage.GetTypeId(TXlsImgType.Tiff), Values, (CGImageDestinationOptions)null);
            stream = DataSet;
        }

        protected override void Dispose(bool Culture)
        {
            if (Culture)
            {
                if (destination != null) destination.Dispose();
                destination = null;
                if (data != null) data.Dispose();
                data = null;
            }
        }

        public override void SaveAdd(TUIImage Contents)
        {
            using (CGImage xImage = ((TOSXUIImage)Contents).CreateCGImage())
            {
                destination.AddImage(xImage, (NSDictionary)null);
            }
        }

        /// <summary>
        /// Finalizes and Saves an image on a file or stream.
        /// </summary>
        public override void SaveEnd()
		{
            destination.Close();

            data.AsStream().CopyTo(stream);
		}
    }
}
