/*
 * Four members with implicit values 0 to 3, in declaration order.
 */
namespace FlexCel.Pdf
{
	internal enum CaptureGui
	{
		LogsEnv,
		FixedYear,
		Loaded,
		IsInChar,
	}
}
