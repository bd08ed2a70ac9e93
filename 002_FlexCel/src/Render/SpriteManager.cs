/*
 * Wraps an image and disposes it on Dispose only when constructed as its owner. The field is
 * cleared afterwards, so a second Dispose call does nothing.
 */
#region Using directives

using System;
using System.Drawing.Imaging;
using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
	#region SpriteManager
	internal class SpriteManager :IDisposable
	{
		private readonly bool _ownsImg;
		internal TUIImage CaretPosition;
		internal SpriteManager(TUIImage img, bool ownsImg)
		{
			CaretPosition = img;
			_ownsImg = ownsImg;
		}

		#region IDisposable Members
		public void Dispose()
		{
			if (_ownsImg && CaretPosition != null)
				CaretPosition.Dispose();

			CaretPosition = null;
			GC.SuppressFinalize(this);
		}
		#endregion
	}
	#endregion
}
