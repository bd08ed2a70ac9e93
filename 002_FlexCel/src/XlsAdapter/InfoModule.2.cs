/*
 * A generic list with a comparer chosen by subclasses and two flags. BoundRemotely means the list
 * is sorted by that comparer, and ThisName means it has changed since a subclass last cleared the
 * flag. Several operations forward a range change or a rename to every item.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

internal class InfoModule<T> where T : BsonTrieNode
{
	#region Variables
	protected List<T> GENERICINST;
	protected IComparer<T> VariableRefB;
	protected bool BoundRemotely;
	protected bool ThisName;
	#endregion

	internal InfoModule()
	{
		this.BoundRemotely = false;
		this.GENERICINST = new List<T>();
	}

	#region Public methods
	/// <summary>
	/// Appending can break the sort order, so the sorted flag is cleared; Insert and the indexed
	/// set leave that flag as it is.
	/// </summary>
	internal void TestFloor(T item)
	{
		this.GENERICINST.Add(item);
		this.BoundRemotely = false;
		this.ThisName = true;
	}

	internal void NotJson(int index, T item)
	{
		this.GENERICINST.Insert(index, item);
		this.ThisName = true;
	}

	protected void ConvertToList(T item, int index)
	{
		this.GENERICINST[index] = item;
		this.ThisName = true;
	}

	internal T this[int index]
	{
		get { return this.GENERICINST[index]; }
		set
		{
			this.ConvertToList(value, index);
		}
	}

	internal int ImageLinks => this.GENERICINST.Count;

	internal void GetParser(FlexCel.Core.TXlsCellRange range, int value1, int value2, FileInfoHelper fileInfo, bool flag)
	{
		for (int i = 0; i < this.ImageLinks; i++)
		{
			this[i].RemoveHistory(range, value1, value2, fileInfo, flag);
		}
	}

	internal void StartImmCoord(FlexCel.Core.TXlsCellRange range, int value1, int value2, FileInfoHelper fileInfo)
	{
		for (int i = 0; i < this.ImageLinks; i++)
		{
			this[i].Repeat2(range, value1, value2, fileInfo);
		}
	}

	internal void ToDescription(string oldValue, string newValue)
	{
		for (int i = 0; i < this.ImageLinks; i++)
		{
			this[i].ToColorBgra(oldValue, newValue);
		}
	}

	/// <summary>
	/// Sorts with VariableRefB; List.Sort uses the default comparer when that is null.
	/// </summary>
	internal void UpdateChooser()
	{
		this.GENERICINST.Sort(this.VariableRefB);
		this.BoundRemotely = true;
		this.ThisName = true;
	}

	internal void GetThread(int index)
	{
		this.GENERICINST.RemoveAt(index);
		this.ThisName = true;
	}

	/// <summary>
	/// Removes the first equal item, if any, without touching either flag.
	/// </summary>
	internal void ArrayInsert(T item)
	{
		this.GENERICINST.Remove(item);
	}
	#endregion
}
