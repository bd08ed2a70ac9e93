namespace FlexCel.XlsAdapter;
internal class ClassOverrides
{
	internal int PositiveLimit;
	internal uint RowSize;
	internal APersistentSet StateArray;

	internal ClassOverrides()
	{
		// Starts at -1, a value that no non-negative limit can take.
		PositiveLimit = -1;
		RowSize = 0u;
		StateArray = new APersistentSet();
	}
}
