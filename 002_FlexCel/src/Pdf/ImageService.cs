/*
 * Six cases numbered 0 to 5; default(ImageService) is TheData.
 */
namespace FlexCel.Pdf
{
	internal enum ImageService {
        TheData,
        HasFieldRVA,
        TimeZoneLabel,
        QueueDisabled,
        Emails,
        CryptoPassword,
    }
}
