using FlexCel.Core;
#if (MONOTOUCH || XAMARINMAC) && !FULLYMANAGED
using CoreGraphics;
using UIColor = UIKit.UIColor;
using RectangleF = CoreGraphics.CGRect;
using PointF = CoreGraphics.CGPoint;
using SizeF = CoreGraphics.CGSize;
#elif WINDOWS_UWP
using TextRange = Windows.UI.Xaml.Documents.TextRange;
#else
using RectangleF = System.Drawing.RectangleF;
using PointF = System.Drawing.PointF;
using SizeF = System.Drawing.SizeF;
#endif

namespace FlexCel.Pdf
{
	internal class ExtentDetails : OptsHelper
	{
		#region Variables
		internal ushort IpLeft;
		internal ushort[] TextEffects;
		#endregion
		#region Methods
		internal void AsNamespaced(int Aggregator)
		{
			TextEffects = new ushort[Aggregator];
		}

		internal void EncodeDecode(int AccessToken, ushort OnlyInB)
		{
			TextEffects[AccessToken] = OnlyInB;
		}
		#endregion

		internal override ushort Replace1(ushort BufferedEvents)
		{
			if (BufferedEvents < IpLeft || BufferedEvents - IpLeft >= TextEffects.Length)
			{
				return 0;
			}
			return TextEffects[BufferedEvents - IpLeft];
		}
	}
}
