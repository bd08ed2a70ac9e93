/*
 * Holds a first value plus an optional array of further values, read by index.
 */
namespace FlexCel.Pdf;

internal readonly struct SelectQuery
{
	public readonly int Executing;

	public readonly int[] MyVidoop;

	public SelectQuery(int NeedTime)
	{
		Executing = NeedTime;
		MyVidoop = null;
	}

	public SelectQuery(int SomeOtherValue, int[] CacheDiscovery)
	{
		Executing = SomeOtherValue;
		MyVidoop = CacheDiscovery;
	}

	public int ActualSize
	{
		get
		{
			if (MyVidoop == null)
			{
				return 1;
			}
			return 1 + MyVidoop.Length;
		}
	}

	/// <summary>
	/// Index 0 gives Executing and index n gives MyVidoop[n - 1]; without the array only index 0 is
	/// valid.
	/// </summary>
	internal int ToPixbuf(int LineItems)
	{
		if (LineItems == 0)
		{
			return Executing;
		}
		return MyVidoop[LineItems - 1];
	}
}
