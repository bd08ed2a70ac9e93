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
		#region Severity

	internal class Severity: ContinueKind
		{
			internal Severity(string iD, TOneCellValue query): base(iD, TValueType.Formula, -1)	{	}


			protected override void EnumEvents(int container, int receivedMessages, int originalEnd, int bsonSize, XmlPIMapping patchIndexes)
			{
				patchIndexes.ParseOnly = true;
				base.EnumEvents (container, receivedMessages, originalEnd, bsonSize, patchIndexes);
			}
		}

		#endregion
	}
