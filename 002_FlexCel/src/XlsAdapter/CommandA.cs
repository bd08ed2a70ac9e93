/*
 * Keeps a list of BsonTrieNode items plus a flag telling whether the list is currently sorted by
 * their default ordering. Add, indexed set and swap clear the flag; CastValid sorts the list and
 * sets it. CanSubstitute sorts on demand before its binary search. Items that are replaced or
 * removed have ForAllMembers called on them.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

/// <summary>
/// Base class for all collection classes that don't inherit from CollectionBase.
/// </summary>
internal class CommandA
{
	#region Variables
	protected List<BsonTrieNode> ReadBatchSize;
	/// <summary>
	/// True only from a CastValid call until the next Add, indexed set or swap.
	/// </summary>
	protected bool StateVariables;
	#endregion

	internal CommandA()
	{
		this.StateVariables = false;
		this.ReadBatchSize = new List<BsonTrieNode>();
	}

	#region Public methods
	/// <summary>
	/// Calls ForAllMembers on every non-null item but leaves each one in the list.
	/// </summary>
	internal void TablesHeap()
	{
		for (int i = 0; i < this.DataSubtype; i++)
		{
			if (this[i] != null)
			{
				this[i].ForAllMembers();
			}
		}
	}

	internal void SyncDownBase(BsonTrieNode item)
	{
		this.ReadBatchSize.Add(item);
		this.StateVariables = false;
	}

	internal void FindNodeByPath(int index, BsonTrieNode item)
	{
		this.ReadBatchSize.Insert(index, item);
	}

	protected void WriteCache(BsonTrieNode item, int index)
	{
		if (this.ReadBatchSize[index] != null)
		{
			this.ReadBatchSize[index].ForAllMembers();
		}

		this.ReadBatchSize[index] = item;
		this.StateVariables = false;
	}

	/// <summary>
	/// A negative index reads item 0.
	/// </summary>
	internal BsonTrieNode this[int index]
	{
		get
		{
			if (index < 0)
			{
				index = 0;
			}
			return this.ReadBatchSize[index];
		}

		set
		{
			this.WriteCache(value, index);
		}
	}

	internal void ShowErrorBox(int index1, int index2)
	{
		BsonTrieNode ErrVal = this.ReadBatchSize[index1];
		this.ReadBatchSize[index1] = this.ReadBatchSize[index2];
		this.ReadBatchSize[index2] = ErrVal;
		this.StateVariables = false;
	}

	internal int DataSubtype
	{
		get
		{
			return this.ReadBatchSize.Count;
		}
	}

	internal void CastValid()
	{
		this.ReadBatchSize.Sort();
		this.StateVariables = true;
	}

	/// <summary>
	/// Returns whether item was found. Index is its position or, when it is absent, the place to
	/// insert it: a BinarySearch result of -4 becomes ~(-4) = 3.
	/// </summary>
	internal bool CanSubstitute(BsonTrieNode item, out int index)
	{
		if (!this.StateVariables)
		{
			this.CastValid();
		}

		index = this.ReadBatchSize.BinarySearch(0, this.ReadBatchSize.Count, item, null);

		bool Found = index >= 0;

		if (index < 0)
		{
			index = ~index;
		}

		return Found;
	}

	internal void AddTypeMember(TXFRecordFields parameterData, JsonArray jsonArray, RgbColor color)
	{
		for (int i = 0; i < this.DataSubtype; i++)
		{
			if (this.ReadBatchSize[i] != null)
			{
				this.ReadBatchSize[i].ReadTextFrom(parameterData, jsonArray, color);
			}
		}
	}

	/// <summary>
	/// Appends a copy of each source item, made by BsonTrieNode.TestCode with rowOffset and
	/// colOffset.
	/// </summary>
	internal void ParseQuery(int rowOffset, int colOffset, CommandA source, SetUpFixture fixture, MemberGetter getter, FileInfoHelper fileInfo)
	{
		if (source == null)
		{
			return;
		}

		if (source.ReadBatchSize == this.ReadBatchSize)
		{
			MapReader.JobsPaused(XlsErr.ErrInternal); //We can't clone ourselves and then concurrently modify the file.
		}

		for (int i = 0; i < source.DataSubtype; i++)
		{
			this.SyncDownBase(BsonTrieNode.TestCode(source[i], rowOffset, colOffset, fixture, getter, fileInfo));
		}
	}

	/// <summary>
	/// Sums VerifyTypes over all items into a long.
	/// </summary>
	internal long BuildAndQuery()
	{
		long Result = 0;
		for (int i = 0; i < this.DataSubtype; i++)
		{
			Result += this.ReadBatchSize[i].VerifyTypes();
		}

		return Result;
	}

	/// <summary>
	/// Takes the item out of the list first and then calls ForAllMembers on it.
	/// </summary>
	internal void MakeLookupKey(int index)
	{
		BsonTrieNode item = this.ReadBatchSize[index];
		this.ReadBatchSize.RemoveAt(index);
		item.ForAllMembers();
	}

	internal void AnyIsHiddenBy(BsonTrieNode item)
	{
		this.ReadBatchSize.Remove(item);
		item.ForAllMembers();
	}

	internal int GetVisualColor(BsonTrieNode item)
	{
		return this.ReadBatchSize.IndexOf(item);
	}
	#endregion
}
