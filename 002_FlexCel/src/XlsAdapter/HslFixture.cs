/*
 * Names ten consecutive integer values, 0 to 9, in one enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum HslFixture
	{
		MyBase = 0,
		SslStream = 1,
		ObjectStart = 2,
		Writable = 3,
		BulkInsertTask = 4,
		InternalSet = 5,
		INDEXED = 6,
		InvalidMillis = 7,
		AllowPre = 8,
		Bracket = 9
	}
}
