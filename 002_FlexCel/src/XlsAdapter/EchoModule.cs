/*
 * Maps an image type to three related codes: a GetGuidFunc value, an integer code and an
 * EpochRecord value. Emf, Wmf, Jpeg, Png and Bmp each have their own case in all three switches,
 * and every other type falls to each method's default. A new image type therefore gets default
 * results from any method it is not added to.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal static class EchoModule
    {
        public const int TYPEOF = 8;

        public static GetGuidFunc MergeGenerated(TXlsImgType InvalidSlug)
        {
            switch (InvalidSlug)
            {
                
                case TXlsImgType.Emf:
                    return GetGuidFunc.Casesensitive;

                case TXlsImgType.Wmf:
                    return GetGuidFunc.MultiPoint;

                case TXlsImgType.Jpeg:
                    return GetGuidFunc.ParamPtr;

                case TXlsImgType.Png:
                    return GetGuidFunc.TexCoords;

                case TXlsImgType.Bmp:
                    return GetGuidFunc.GenericList;

                default:
                    return GetGuidFunc.Today;

            }

        }

		/// <summary>
		/// Emf gives 0xF01A and Wmf 0xF01B. Jpeg skips to 0xF01D, then Png gives 0xF01E and Bmp
		/// 0xF01F. Any other type gives 0xF019.
		/// </summary>
		public static int WriteJson(TXlsImgType DirectDelegate)
		{
			switch (DirectDelegate)
			{
				case TXlsImgType.Emf:
					return 0xF01A;

				case TXlsImgType.Wmf:
					return 0xF01B;

				case TXlsImgType.Jpeg:
					return 0xF01D;

				case TXlsImgType.Png:
					return 0xF01E;

				case TXlsImgType.Bmp:
					return 0xF01F;

				default:
					return 0xF019;

			}

		}

		
		public static EpochRecord AddWrapper(TXlsImgType ShippingCode)
        {
            switch (ShippingCode)
            {

                case TXlsImgType.Emf:
                    return EpochRecord.Fsync;

				case TXlsImgType.Wmf:
					return EpochRecord.NewBsonDouble;

				case TXlsImgType.Jpeg:
					return EpochRecord.SelectionEnd;

				case TXlsImgType.Png:
					return EpochRecord.ByAddress;

				case TXlsImgType.Bmp:
					return EpochRecord.FirstChance;

                default:
                    return EpochRecord.HasPaddingLeft;

            }

        }


    }
}
