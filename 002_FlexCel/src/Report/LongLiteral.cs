/*
 * Internal enumeration holding two negative values, -1 and -2.
 */
namespace FlexCel.Report
{
	internal enum LongLiteral : int
	{
		Right = -1,
		MethodData = -2,
		
	}
}
