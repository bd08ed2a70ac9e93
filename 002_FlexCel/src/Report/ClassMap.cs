/*
 * Internal enum of three members; declaration order sets their implicit values.
 */
namespace FlexCel.Report
{
	internal enum ClassMap
	{
        HttpFactory,
        NestedPublic,
        TestMethod,

	}
}
