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
	#region Magazine
	internal class Magazine: ContinueKind
	{
		private KeywordExpr MaxDaysInMonth;
		internal Magazine(string iD, TOneCellValue query, bool isAssign): base(iD, TValueType.Html, -1)	
		{
			if (isAssign) MaxDaysInMonth = KeywordExpr.NormalPosition;
			else MaxDaysInMonth = KeywordExpr.PageLocation;
		}


		protected override void EnumEvents(int active, int mH, int disposableResources, int dfTimestamp, XmlPIMapping position)
		{
			position.LetSym = MaxDaysInMonth;
			base.EnumEvents (active, mH, disposableResources, dfTimestamp, position);
		}
	}
#endregion
}
