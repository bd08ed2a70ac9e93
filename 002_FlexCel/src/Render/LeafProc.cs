using System;
using System.Drawing;
using FlexCel.Core;

#if (WPF)
using ImageSource = System.Object;
#elif (COCOA)
using PlatformImage = System.Object;
using NativeMask = System.Object;
#else
using ImageSource = System.Drawing.Image;
using NativeMask = System.Drawing.Drawing2D.GraphicsPath;
#endif

namespace FlexCel.Render
{
	internal static class LeafProc
	{

		#region SetDocumentId
		public static void SetDocumentId(byte[] HasElements, IFlxGraphics CancelText)
		{
		}
		#endregion

	}
}
