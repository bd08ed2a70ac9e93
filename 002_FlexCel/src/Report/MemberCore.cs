/*
 * Four sequential values numbered 0 to 3 in declaration order.
 */
namespace FlexCel.Report
{
	internal enum MemberCore
	{
		Cnested,
		FieldProps,
		TotalRecived,
		ParseOnly
	}
}
