using System;

namespace FlexCel.XlsAdapter
{
#if (MONOTOUCH || ANDROID || WINDOWS_UWP || COMPACTFRAMEWORK)
#else
	[Serializable]
#endif
	internal class AccessToken: FlexCel.Core.Shortie
	{
		internal AccessToken(int row, byte[] data, YieldStatement xf) : base(row, data, xf) { }

	}

}
