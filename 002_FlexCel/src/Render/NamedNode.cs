#if (MONOTOUCH)
using System.Drawing;
using MonoTouch.CoreGraphics;
using FontAttributes = MonoTouch.CoreGraphics.CGFontStyle; //although enum values are the same.
#elif (MONODROID)
using Graphics = Android.Graphics;
using FlexCel.MonoDroid;
#elif(COCOA)
using MonoMac.CoreGraphics;
using System.Drawing;
#elif (WPF)
using System.Windows;
using System.Windows.Ink;
using DrawingPoint = System.Windows.Point;
#elif (METRO)
using FlexCel.MetroCore;
#else
using System.Drawing;
using System.Drawing.Drawing2D;
#endif

using FlexCel.Core;

namespace FlexCel.Render
{
    #region Private Structs
    internal struct NamedNode
    {
        public TRichString Value;
        public int Parent;
        public int Order;
        public NamedNode(TRichString value, int parent, int order)
            : this()
        {
            Value = value;
            Parent = parent;
            Order = order;
        }
    }
    #endregion
}
