/*
 * Holds an image and two doubles; Dispose releases the image when one is set and suppresses
 * finalization.
 */
using Microsoft.Win32.SafeHandles;
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class XshdRuleSet: IDisposable
	{
		internal TUIImage ForwardRef;
		internal double MainTryCatch;
		internal double OutputEncoding;

        #region IDisposable Members

        public void Dispose()
        {
            if (ForwardRef != null) ForwardRef.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
