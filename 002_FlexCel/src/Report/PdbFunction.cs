/*
 * Covers values 0 to 5 plus 1000 and 1001, declared out of numeric order.
 */
namespace FlexCel.Report
{
	internal enum PdbFunction
	{
		SearchInfo = 1000,
		LicenseFile = 2,
		InPattern = 4,
		TypeUsageCount = 3,
		VariableA = 5,
		RxNull = 0,
		MockFactory = 1,
		EntityTooLarge = 1001
	}
}
