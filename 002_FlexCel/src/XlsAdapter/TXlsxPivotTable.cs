using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A pivot table of a sheet, as the xlsx reader reads it from its pivotTableDefinition part: its
	/// attributes and children are kept as read and written back, and it points to the pivot cache of
	/// the workbook (<see cref="ReduceProduct"/>) that its cacheId names.
	/// </summary>
	internal sealed class TXlsxPivotTable : KVPair<FixtureData>
	{
		#region Variables
		private long cacheId = -1;

		/// <summary>
		/// The pivot cache of the workbook this table reads, or null when the workbook has none with the
		/// table's cacheId.
		/// </summary>
		internal ReduceProduct k9516f4f2d8474cc3b43b372fe8f9f8dc;
		#endregion

		#region KVPair
		internal override KVPair<FixtureData> GetMetaInfo()
		{
			return new TXlsxPivotTable();
		}

		/// <summary>
		/// The id of the cache the table reads, written back as its cacheId: the id of its cache when it
		/// has one, else the one it was read with.
		/// </summary>
		internal override long Id
		{
			get { return k9516f4f2d8474cc3b43b372fe8f9f8dc == null ? cacheId : k9516f4f2d8474cc3b43b372fe8f9f8dc.Id; }
		}

		/// <summary>
		/// A copy of the table for the workbook the copy context writes to: the same attributes and
		/// children, pointing to the cache with the same id there (the same cache when the copy stays in
		/// this workbook).
		/// </summary>
		internal override KVPair<FixtureData> AssertInBounds(TCopyContext oauth)
		{
			TXlsxPivotTable result = (TXlsxPivotTable)base.AssertInBounds(oauth);
			result.cacheId = cacheId;
			bool otherWorkbook = oauth != null && oauth.ScssOption != null && oauth.ScssOption != oauth.Conditional;
			result.k9516f4f2d8474cc3b43b372fe8f9f8dc = otherWorkbook
				? oauth.ScssOption.t3e1d0843a56e484faed8273c45e68680.RegisterTypes(cacheId)
				: k9516f4f2d8474cc3b43b372fe8f9f8dc;
			return result;
		}
		#endregion

		#region Read
		/// <summary>
		/// Reads the pivotTableDefinition element the reader stands on: the table's attributes, its
		/// cache (by the cacheId attribute, among the workbook's caches) and its children, kept whole.
		/// </summary>
		internal void ThreadCulture(TOpenXmlReader reader, ObjectPool caches)
		{
			cacheId = reader.FindFiles("cacheId", -1);
			k9516f4f2d8474cc3b43b372fe8f9f8dc = caches == null ? null : caches.RegisterTypes(cacheId);
			GetMemberType(reader, false);

			// An empty element has no children to walk, so the reader only steps past it.
			if (reader.SkipRoot1k)
			{
				reader.CreateFrom();
				return;
			}

			string endElement = reader.PopToken();
			if (!reader.CreateFrom())
			{
				return;
			}

			while (!reader.UpdateTab(endElement)) //out to pivotTableDefinition
			{
				builder.Add(new FixtureData(reader));
			}
		}
		#endregion

		#region Save
		/// <summary>
		/// Marks the cache of the table as used, so the workbook keeps it when it drops the caches no
		/// table reads.
		/// </summary>
		internal void MarkCacheUsed()
		{
			if (k9516f4f2d8474cc3b43b372fe8f9f8dc != null) k9516f4f2d8474cc3b43b372fe8f9f8dc.includeSharePath = true;
		}
		#endregion
	}
}
