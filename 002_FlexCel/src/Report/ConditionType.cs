/*
 * Int enum with four consecutive values, 0 through 3.
 */
namespace FlexCel.Report
{
	enum ConditionType : int
	{
		SZARRAY = 0,
		NdProperty = 1,
		AppsReadonly = 2,
		FindArticles = 3
	}
}
