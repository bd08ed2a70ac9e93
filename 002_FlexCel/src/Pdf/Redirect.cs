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
	internal class Redirect : OAuthStrings
	{
		#region Variables
		public int EqualsArray;
		#endregion

		#region ObjectBinder
		public override bool Present(ZoomTool MinimumItems, PartialFilter ConversationId, int RegexType, NewLineFinder RightMost, ushort RootNamespaces)
		{
			if (GroupName.EvenPow(MinimumItems.WriteDateTime(0)) < 0)
			{
				return false;
			}
			MinimumItems.WriteToBuffer(0, (ushort)(MinimumItems.WriteDateTime(0) + EqualsArray));
			return true;
		}
		#endregion
	}
}
