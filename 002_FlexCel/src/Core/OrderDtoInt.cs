#if (MONOTOUCH)
using UIKit;
using CoreGraphics;
using Color = UIKit.UIColor;
using Colors = UIKit.UIColors;
#elif (MONOANDROID)
using Android.Text;
using Android.Text.Style;
using Color = Android.Graphics.Color;
using Colors = Android.Graphics.Color;
#elif(XAMARINMAC)
using AppKit;
using Color = AppKit.NSColor;
using Colors = AppKit.NSColor;
using Foundation;
#else
using System.Drawing;
#endif


using System.IO.Compression;
using FlexCel.Core;


using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
	/// <summary>
	/// This class is not part of the public API. It can change or be removed without notice.
	/// </summary>
	internal class OrderDtoInt
	{
        internal bool LoopLabelVar = true;
        internal ArrayNode[][] OAKLEY1536;
        internal int IsIndented;
        internal double AwaitingStx;

        internal object SortByBuilder;

    }
}
