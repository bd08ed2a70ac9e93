/*
 * A four-member report enum with consecutive explicit values 0 through 3.
 */
namespace FlexCel.Report
{
	internal enum ReaderChoice
	{
		CustomerID = 0,
		Disposable = 1,
		RequestPathKey = 2,
		AutoHideDelay = 3
	}
}
