/*
 * Collects pages as frames of one TIFF image destination backed by an in-memory buffer. Nothing
 * reaches the output stream until SaveEnd closes the destination and copies the finished bytes
 * into it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Foundation;
using ImageIO;
using FlexCel.Core;
using CoreGraphics;

namespace FlexCel.Draw
{
	internal class TOSXMultiPageSaver : TUIMultiPageSaver
	{
		private NSMutableData outData;
		private CGImageDestination dest;
		private Stream stream;
		
		
		public TOSXMultiPageSaver(Stream stream, int frameCount)
		{
			outData = new NSMutableData();
			dest = CGImageDestination.Create(outData, TOSXUIImage.GetTypeId(TXlsImgType.Tiff), frameCount, (CGImageDestinationOptions)null);
			this.stream = stream;
		}

		/// <summary>
		/// Only the destination and the buffer are disposed; the stream passed in stays open for
		/// its owner.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (dest != null) dest.Dispose();
				dest =  null;
				if (outData != null) outData.Dispose();
				outData =  null;
			}
		}
		
		public override void SaveAdd(TUIImage img)
		{
			using (CGImage cgImage = ((TOSXUIImage)img).CreateCGImage())
			{
				dest.AddImage(cgImage, (NSDictionary)null);
			}
		}
		
		public override void SaveEnd()
		{
			dest.Close();
			outData.AsStream().CopyTo(stream);
		}
	}
}
