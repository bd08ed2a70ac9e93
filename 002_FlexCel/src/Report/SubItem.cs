using System;
using FlexCel.Core;

#if (MONOTOUCH)
using Color = MonoTouch.UIKit.UIColor;
using Font = MonoTouch.UIKit.UIFont;
using Image = MonoTouch.UIKit.UIImage;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using MonoTouch.ObjCRuntime;

#elif (MONODROID)
using Color = Android.Graphics.Color;
using Image = Android.Graphics.Bitmap;
#endif

namespace FlexCel.Report
{
	internal class SubItem: IDisposable
	{
		internal TOneCellValue[] NavPage3;
		internal int TabPage2;
		internal TOneCellValue[] HasMeta;

		#region IDisposable Members

		public void Dispose()
		{
			if (NavPage3 != null)
				foreach (TOneCellValue node in NavPage3) if (node != null) node.Dispose();
			if (HasMeta != null)
				foreach (TOneCellValue node in HasMeta) if (node != null) node.Dispose();
            GC.SuppressFinalize(this);
		}

		#endregion
	}
}
