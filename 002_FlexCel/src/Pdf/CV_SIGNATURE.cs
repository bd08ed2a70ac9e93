/*
 * Holds a string array with an integer, and turns an integer flag set into a UI font style.
 */
namespace FlexCel.Pdf
{
    internal struct CV_SIGNATURE
	{
		public string[] CapturedName;

		public int Archive;

		public CV_SIGNATURE(string[] RequestEmail, int IsIterator)
		{
			CapturedName = RequestEmail;
			Archive = IsIterator;
		}


		/// <summary>
		/// Starts from Regular and ORs in Bold when bit 0x40000 is set and Italic when bit 0x40 is
		/// set; for example, 0x40040 gives Bold | Italic.
		/// </summary>
		internal static FlexCel.Core.TUIFontStyle WithState(int CacheManager)
		{
			FlexCel.Core.TUIFontStyle Result = FlexCel.Core.TUIFontStyle.Regular;
			if ((CacheManager & 0x40000) != 0)
			{					
				Result |= FlexCel.Core.TUIFontStyle.Bold;					
			}			
			if ((CacheManager & 0x40) != 0)
			{					
				Result |= FlexCel.Core.TUIFontStyle.Italic;					
			}		
			return Result;
		}
	}

}
