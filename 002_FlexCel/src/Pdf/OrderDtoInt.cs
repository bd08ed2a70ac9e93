/*
 * Int enum with six consecutive values, 0 through 5.
 */
namespace FlexCel.Pdf
{
	internal enum OrderDtoInt : int
	{
		Silent = 0,
		DownloadUrl = 1,
		MultiThread = 2,
        Openid = 3,
        EsLeft = 4,
        TakeCount = 5,
	}
}
