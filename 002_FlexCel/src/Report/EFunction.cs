/*
 * Four sequential values, 0 to 3, in declaration order.
 */
namespace FlexCel.Report
{
	internal enum EFunction
	{
		AfterInsertion,
		PrevPos,
		Lighting,
		VersionName
	}
}
