/*
 * Keeps every item in one list and the items whose GetCorlib is true in a second list, so flagged
 * items can be counted and indexed on their own.
 */
namespace FlexCel.XlsAdapter;

internal class ToDoLU
{
	private readonly Murmur2Unsafe allItems = new Murmur2Unsafe();
	private readonly Murmur2Unsafe flaggedItems = new Murmur2Unsafe();

	public void StopFetcher(FilterComparer item)
	{
		this.allItems.ArrayInsert(item);
		if (item.GetCorlib())
		{
			this.flaggedItems.ArrayInsert(item);
		}
	}

	public void ReadData(FilterComparer item)
	{
		this.allItems.TestFloor(item);
		if (item.GetCorlib())
		{
			this.flaggedItems.TestFloor(item);
		}
	}

	public int DataPath => this.allItems.ImageLinks;
	public int SomeOtherValue => this.flaggedItems.ImageLinks;

	public FilterComparer TodayAt(int index)
	{
		return this.flaggedItems[index];
	}

	public FilterComparer ConvertResult(int index)
	{
		return this.allItems[index];
	}

	/// <summary>
	/// Renumbers only the full list; because the same objects sit in both lists, flagged items
	/// carry their positions from the full list.
	/// </summary>
	public void ListContainers()
	{
		this.allItems.FillCollection();
	}
}
