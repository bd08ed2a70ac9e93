using System;

#if (MONOTOUCH)
using Font = MonoTouch.UIKit.UIFont;
using PointF = MonoTouch.CoreGraphics.PointF;
using RectangleF = MonoTouch.CoreGraphics.RectangleF;
using Color = MonoTouch.UIKit.UIColor;
#else
using Font = System.Drawing.Font;
#endif

namespace FlexCel.Report
{
	struct FubuFile
	{
		public String PlatformTags;
		public ContinueKind IntProperty1;
		public TOneCellValue LeadingSpace;

	}
}
