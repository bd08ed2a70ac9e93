/*
 * Int enum of 18 members valued 0 through 17 without gaps, in declaration order.
 */
namespace FlexCel.Render
{
	enum TableType : int
	{
		OptionTypeRole = 0,
		PartitionKey = 1,
		PftNegative = 2,
		Substitution = 3,
		ImplMap = 4,
		Schedulers = 5,
		DefaultStatus = 6,
		Establised = 7,
		PrivateCache = 8,
		PositiveTab = 9,
		OnMethod = 10,
		VresizeCursor = 11,
		Terminate = 12,
		LazyTables = 13,
		UseGrouping = 14,
		WriteFloat = 15,
		NextFireTime = 16,
		Called = 17,
	}
}
