using FlexCel.Core;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member 

#if (MONOTOUCH || MONODROID)
using Color = MonoTouch.UIKit.UIColor;
using Font = MonoTouch.UIKit.UIFont;
#else
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
#endif

namespace FlexCel.XlsAdapter
{
	internal class Unchecked: BasicBehavior
	{
		internal Unchecked(int columns, byte[] autoFilter, ReaderChoice metrics): 
			base(columns, autoFilter, metrics) {}
	}
}
