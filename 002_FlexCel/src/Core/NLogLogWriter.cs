using System.Collections.Generic;
#if (MONOTOUCH)
using UIKit;
using CoreGraphics;
using Color = UIKit.UIColor;
#elif (ANDROID)
using Color = Android.Graphics.Color;
using FlexCel.Mdi.Android;
#elif (COCOA)
using AppKit;
using CoreGraphics;
using Color = AppKit.NSColor;
#elif (FULLYMANAGED)
using System.Windows.Media;
using Color = System.Windows.Media.Color;
#elif (METRO)
using Windows.UI.Xaml.Media;
#else
using System.Drawing;
#endif

namespace FlexCel.Core
{
    internal sealed class NLogLogWriter : List<CloudTable>
    {
        public int DefaultAnswer
        {
            get 
            {
                return Count > 0? checked(this[Count-1].Elements + 4 * Count): 0;
            }
        }
    }

}
