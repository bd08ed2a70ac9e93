/*
 * Writes a held image to the stream opened by SpecialsBag.FromUnixTime, in the format that
 * ConfigOption.EncodeTypeName derives from the given THtmlImageFormat.
 */
#region Using directives
using FlexCel.Core;
using System.Drawing.Imaging;
using System.IO;

#endregion

namespace FlexCel.Render
{
	#region SimpleLayout
	internal class SimpleLayout :SpecialsBag
	{
		private readonly TUIImage _cachedBitmap;
		private readonly THtmlImageFormat _imageFormat;
		
		internal SimpleLayout(TUIImage cachedBitmap, THtmlImageFormat imageFormat)
		{
			_cachedBitmap = cachedBitmap;
			_imageFormat = imageFormat;
		}

		protected override void AppendTypeName(Stream s)
		{
			_cachedBitmap.Save(s, ConfigOption.EncodeTypeName(_imageFormat));
		}

	}
	#endregion
}
