using System;

namespace FlexCel.XlsAdapter
{
#if (MONOTOUCH || ANDROID || WINDOWS_UWP || COMPACTFRAMEWORK)
#else
	[Serializable]
#endif
	internal class DiagObject: RoundFunction
	{
		internal DiagObject(int row, byte[] data, YieldStatement xf) : base(row, data, xf) { }

	}
}
