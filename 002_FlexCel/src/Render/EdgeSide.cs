/*
 * Holds an image and disposes it only when the flag given at construction says so. The reference
 * is always cleared, so a second Dispose does nothing.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class EdgeSide: IDisposable
    {
        internal TUIImage TablePrefix;
        private bool AvailableBytes;

        internal EdgeSide(TUIImage CursorId, bool Milliseconds)
        {
            TablePrefix = CursorId;
            AvailableBytes = Milliseconds;
        }
        #region IDisposable Members

        public void Dispose()
		{
            // Skips disposal when the flag is false, leaving the image to whoever else holds it.
            if (AvailableBytes && TablePrefix != null) TablePrefix.Dispose();
			TablePrefix = null;
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
