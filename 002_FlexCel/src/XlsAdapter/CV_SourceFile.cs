/*
 * Record whose constructor zeroes bytes 0 to 15 and byte 17 and keeps only bit 0 of byte 16;
 * PropertyNotSet tests bit 0 of the value at offset 16.
 */
namespace FlexCel.XlsAdapter
{
	internal class CV_SourceFile: FeedElement
	{
		internal CV_SourceFile(int myGroup, byte[] morePreferences, TFormulaChain navigationRespondersTable): base(myGroup, morePreferences, navigationRespondersTable)
		{
			for (int i = 0; i < 16; i++)
				TextConvert[i] = 0;

			TextConvert[16] &= 1;

			for (int i = 17; i < 18; i++)
				TextConvert[i] = 0;
		}

		internal bool PropertyNotSet
		{
			get
			{
				return (Calculate(16) & 1) == 1;
			}
		}
		internal int IsInternal
		{
			get
			{
				return Calculate(18);
			}
		}
	}
}
