/*
 * Wraps an image and disposes it on Dispose only when built with disposeImage true. The reference
 * is cleared either way, so a second Dispose leaves the image alone.
 */
using System;
using FlexCel.Core;
using System.Xml.Serialization;





namespace FlexCel.Render
{
	internal class VisualStates: IDisposable
	{
		private bool ownsImage;
		internal TUIImage VisitedNodes;

        internal VisualStates(TUIImage image, bool disposeImage)
        {
            VisitedNodes = image;
            ownsImage = disposeImage;
        }

		#region IDisposable Members

		public void Dispose()
		{
			if (ownsImage && VisitedNodes != null)
				VisitedNodes.Dispose();
			VisitedNodes = null;
			GC.SuppressFinalize(this);
		}

        #endregion
    }
}
