/*
 * Writes the image it was built with to the given stream, passing the stored THtmlImageFormat
 * through OopsAdapter.GetNestedType to get the format Save takes.
 */
using FlexCel.Core;
using System.Xml.Serialization;
using System.IO;
using System.Drawing.Imaging;





namespace FlexCel.Render
{
	internal class Ensure : ProcessState
	{
		private TUIImage image;
		private THtmlImageFormat imageFormat;

		internal Ensure(TUIImage aImage, THtmlImageFormat aImageFormat)
		{
		    image = aImage;
			imageFormat = aImageFormat;
		}

		protected override void InheritTypes(System.IO.Stream outStream)
		{
			image.Save(outStream, OopsAdapter.GetNestedType(imageFormat));
		}
	}
}
