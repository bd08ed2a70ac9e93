/*
 * Two-value enum; TypeArgument is 0, so it is the default value.
 */
namespace FlexCel.Pdf
{
	internal enum WCount
	{
		TypeArgument,
		SslSettings
	}
}
