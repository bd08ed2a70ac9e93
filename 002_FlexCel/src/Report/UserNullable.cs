/*
 * Three exclusive values; RenderControl is 0, so it is the default.
 */
namespace FlexCel.Report
{
	internal enum UserNullable
	{
		RenderControl,
		BatchSize,
		CarriageReturn
	}
}
