/*
 * Int enum valued 0 through 5 plus 1000 and 1001, declared out of numeric order.
 */
namespace FlexCel.Report
{
	enum ProcSymIa64 : int
	{
		FlushLocker = 1000,
		DarkGreen = 2,
		HasWidth = 4,
		PQTermType = 3,
		VarArg = 5,
		UsingClauses = 0,
		AvailWorkers = 1,
		ImageBlobId = 1001,
	}
}
