using System;
using FlexCel.Core;
using FlexCel.Draw;
#if (MONOTOUCH)
using UIKit;
using CoreGraphics;
using NativeTUIImageClass = UIKit.UIImage;
#elif (MONOMAC)
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using NativeTUIImageClass = MonoMac.AppKit.NSImage;
#elif (WINDOWS_UWP)
using Windows.UI.Xaml.Media;
using NativeTUIImageClass = System.Object;
#elif (WINDOWS_PHONE)
using System.Windows.Media.Imaging;
using NativeTUIImageClass = System.Windows.Media.Imaging.BitmapSource;
#elif (NETCOREAPP)
using NativeTUIImageClass = System.Drawing.Bitmap;
#elif (MONOANDROID)
using Android.Graphics;
using NativeTUIImageClass = Android.Graphics.Bitmap;
#else
using System.Drawing;
using NativeTUIImageClass = System.Drawing.Image;
#endif

namespace FlexCel.Render
{
    internal class BoundedCache
    {
		#region Attributes

		[Borrower]
		protected ExcelFile xls;
		[Borrower]
		protected IFlxGraphics g;
		[Borrower]
		internal ExcelChart chart;
		internal TUIRectangle OwnerForm;
		internal TUIRectangle ClienteCreacion;
		internal TUIRectangle Connecting;
		[Borrower]
		protected ImageState graph;
		internal TChartOptions[] Type;
		[Borrower]
		protected ArraySeq StringWriter;
		protected double Implementation;
		protected ULongConstant PathName;
		protected readonly bool IsInternal;

		#endregion

		internal BoundedCache(ImageState g, ExcelFile xls, IFlxGraphics dest, ExcelChart chart, TUIRectangle rect, TUIRectangle adjustedRect,
			TUIRectangle dataBounds, ArraySeq blips, double dr, TChartOptions[] Def, bool calcDataBounds, bool createUIElements)
		{
			this.graph = g;
			this.g = dest;
			this.chart = chart;
			this.OwnerForm= rect;
			this.ClienteCreacion= adjustedRect;
			this.Connecting= dataBounds;
			this.xls = xls;
			this.StringWriter= blips;
			this.Implementation = dr;
			this.Type = Def;
			PathName = new ULongConstant(dr, calcDataBounds);
			this.IsInternal = createUIElements;
		}

    }
}
