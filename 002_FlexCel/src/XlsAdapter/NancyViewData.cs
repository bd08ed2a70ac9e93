/*
 * Names fixed codes in two runs: one from 61440 to 61463 (0xF000 to 0xF017) with every value in it
 * present, and a sparser one from 61720 to 61730.
 */
namespace FlexCel.XlsAdapter
{
	internal enum NancyViewData
	{
		/// <summary>
		/// Members are declared out of numeric order, but each value is explicit, so the order has
		/// no effect.
		/// </summary>
		BulkIndex = 61440,
		LazyColumns = 61446,
		LocalEnvVar = 61462,
		ShowTabs = 61451,
		TemplateFunc = 61722,
		Macros = 61726,
		DecimalCtor = 61441,
		ChildNode = 61447,
		Position1 = 61442,
		Params = 61448,
		TheBehavior = 61720,
		TestTemplate = 61728,
		RemainingSeats = 61443,
		NameSymbolPat = 61444,
		Tablename = 61449,
		DelegateTypes = 61450,
		IsEditing = 61452,
		OrigSeq = 61453,
		MoveChain = 61454,
		UrlSegment = 61455,
		HttpEndpoint = 61456,
		AssemblyInfo = 61457,
		CheckedScope = 61727,
		ByteBuffer = 61725,
		AllTypes = 61445,
		NoActivate = 61458,
		IpEndPoint = 61459,
		YyToken = 61460,
		MemStreams = 61461,
		CompleteOnEOF = 61463,
		HTBOTTOM = 61721,
		FillProperty = 61730,
	}
}
