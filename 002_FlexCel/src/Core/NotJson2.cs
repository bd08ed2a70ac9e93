/*
 * Holds four integer values, set together by the constructor and kept in mutable internal fields
 * without any validation.
 */
namespace FlexCel.Core
{
	internal class NotJson2
	{
		internal int ButtonAuto;
		internal int BaseUriList;
		internal int S2dLookupX;
        internal int LocalHost;

		internal NotJson2(int buttonAuto, int baseUriList, int s2dLookupX, int localHost)
		{
			ButtonAuto = buttonAuto;
			BaseUriList = baseUriList;
			S2dLookupX = s2dLookupX;
			LocalHost = localHost;
		}
	}
}
