/*
 * Record type over InPlaceControl that reads two long values at offsets 0 and 4 with
 * OnInlineMethod, and two int values at offsets 8 and 10 with ProcessConnect.
 */
namespace FlexCel.XlsAdapter
{
	internal class IndexBased: InPlaceControl
	{
		internal IndexBased(int AStreamPosition, byte[] ASourceStream, Facebook AFileID):  base(AStreamPosition, ASourceStream, AFileID)
		{
		}

		#region Miscellaneous

        internal long LaunchFlood()
        {
            return OnInlineMethod(0);
        }
        internal long EnforceMerge()
        {
            return OnInlineMethod(4);
        }

		internal int TrySetIndex()
		{
			return ProcessConnect(8);
		}

		internal int Blacken()
		{
			return ProcessConnect(10);
		}
 
		#endregion
	}
}
