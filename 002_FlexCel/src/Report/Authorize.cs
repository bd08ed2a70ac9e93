/*
 * Internal enumeration whose explicit values are listed out of order: 0 to 5, plus 1000 and 1001.
 */
namespace FlexCel.Report
{
	internal enum Authorize :int 
	{
		UIntLogTable = 1000,
		AsyncState = 2, 
		NumExecutions = 4,
		CheckedFunc = 3,
		AddMethod = 5,
		Handle = 0,
		Token = 1,
		TheEncoding = 1001,
	}
}
