#if (FRAMEWORK30 || COMPACTFRAMEWORK || SILVERLIGHT || XAMARINIOS1|| XAMARINMAC0 || MONOANDROID1) && !METROSILVERLIGHT
using FlexCel.Render;
#else
#endif
using FlexCel.Core;
using FlexCel.XlsAdapter.Native;

namespace FlexCel.XlsAdapter
{
	internal class TenantType: UnaryPixelOp
	{ 
		#region Constructors
		internal TenantType(int pFormatCommandPointer, 
			byte[] pCommandData, PendingEvent pStore): 
			base(pFormatCommandPointer, pCommandData, pStore)
		{
		}

		#endregion

	}
}
