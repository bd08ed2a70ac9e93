/*
 * Six-member enum with implicit values zero through five; the trailing comma is legal.
 */
using FlexCel.Core;


namespace FlexCel.Render
{
	internal enum FakeController
	{
		DataStrategy,
		LeftWidth,
		LowLink,
		ReadAsBytes,
		Fetcher,
		ReaderService,
	}
}
