/*
 * Four exclusive values, 0 to 3; SenderFactory is the default.
 */
namespace FlexCel.Render
{
	internal enum MemberInfoDto
	{
		SenderFactory,
		Projections,
		OrigSize,
		TrimmedLength
	}
}
