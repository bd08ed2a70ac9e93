/*
 * Wraps an ElementRule list of DistinctClause items and adds a lookup by Address1. EndWritePages
 * indexes, under a lock, only the items appended since its last call, with SwitchPart counting
 * those already indexed. GetGraphAsync removes an item from both the list and the lookup and
 * lowers SwitchPart.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents a <see cref="DistinctClause"/>s list.
	/// </summary>
	internal class Stopped
	{
        ElementRule<DistinctClause> EntityId;
		Dictionary<int, DistinctClause> Ordinal;
		int SwitchPart;
		readonly object PackagesFolder = new object();

		internal Stopped()
		{
            EntityId = new ElementRule<DistinctClause>();
		}

		internal void Test2x0(DistinctClause IsAbsoluteUrl)
		{
            EntityId.TestSave(IsAbsoluteUrl);
		}

		internal void CheckedResolve(LeafAlias BirthDay)
		{
			for (int I = 0; I < EntityId.ServiceClient; I++) EntityId[I].GroupIncrease.ApplyPaging(BirthDay);
		}

		internal void ReplaceMode1(Fields NewRangeStop)
		{
			for (int I = 0; I < EntityId.ServiceClient; I++) EntityId[I].GroupIncrease.GetFlagsValues(NewRangeStop);
		}

		public int Disallow
		{
			get
			{
				return EntityId.ServiceClient;
			}
		}

		internal void VerifyMatch(TXlsCellRange CreatedAt, int BlobContext, int Attempts, LeafAlias Brightness, bool CurrentHeader)
		{
			EntityId.SetupInput(CreatedAt, BlobContext, Attempts, Brightness, CurrentHeader);
		}

		internal void GetGraphAsync(DistinctClause SourceVersion)
		{
			if (SourceVersion == null) return;
			EntityId.PreOrder(SourceVersion);
			if (Ordinal != null) Ordinal.Remove(SourceVersion.Address1);
			if (SwitchPart > 0) SwitchPart--;
		}

		internal DistinctClause this[int StockCount]
		{
			get
			{
				return EntityId[StockCount];
			}
		}

		/// <summary>
		/// It is expected, that we traverse these in order of increasing index, that is:
		/// for(int i = 0; i < WorkSheets.Count; i++)
		/// {
		///		var sh = Worksheets[i];
		/// }
		/// </summary>
		internal DistinctClause EndWritePages(int CorrelationId)
		{
			lock (PackagesFolder)
			{
				if (Ordinal == null) Ordinal = new Dictionary<int, DistinctClause>();

				// Because the loop runs downward, when two items share an Address1 the one at the
				// lower index is written last and wins.
				for (int I = EntityId.ServiceClient - 1; I >= SwitchPart; I--)
				{
					Ordinal[EntityId[I].Address1] = EntityId[I];
				}
				SwitchPart = EntityId.ServiceClient;
			}

			DistinctClause Result;
			// The lookup runs after the lock is released, and an Address1 with no item returns
			// null.
			if (Ordinal.TryGetValue(CorrelationId, out Result)) return Result;
			return null;
		}
	}
}
