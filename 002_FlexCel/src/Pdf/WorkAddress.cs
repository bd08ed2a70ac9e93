/*
 * Only 6016 and 6111 are named, so the default 0 matches neither member.
 */
namespace FlexCel.Pdf
{
	internal enum WorkAddress
	{
		PingByte = 6016,
		KeptRecords = 6111,
	}
}
