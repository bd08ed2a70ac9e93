using FlexCel.Core;
using FlexCel.Pdf;

#if(WPF || MONOTOUCH || MONODROID)
using FlexCel.Render;
using FlexCel.Charts;
#endif
#if (MONOTOUCH || MONODROID)
using System.Drawing;
using Font = MonoTouch.UIKit.UIFont;
using ResourceAssembly = System.FlexResources;
#else
using ResourceAssembly = FlexCel.XlsAdapter.XlsResources;
#endif
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member 

namespace FlexCel.XlsAdapter
{
	internal class PinnedType: Unchecked
	{
		#region Constructor
		internal PinnedType(int columns, byte[] autoFilter, ReaderChoice metrics):
			base(columns, autoFilter, metrics)
		{				
		}
		#endregion
	}
}
