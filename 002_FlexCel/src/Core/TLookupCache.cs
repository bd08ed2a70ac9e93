/*
 * Caches lookup results per range under a key built from sheet, bounds and flag, each mapping to a
 * DarkenFunction with a value-to-position map (BadFormat) and a last position (ParentHwnd). Add
 * fills an entry; TryGetPosition, GetLastPosition and FindValue read it; Remove drops it.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	[Alias("Object", "TFormulaValue")]
	internal class TLookupCache
	{
		private readonly Dictionary<SimpleAssign, DarkenFunction> Entries = new Dictionary<SimpleAssign,DarkenFunction>();

		#region Public Methods

		internal bool TryGetPosition(int sheet, int row1, int col1, int row2, int col2, object value, bool flag, out int position)
		{
			position = -1;
			DarkenFunction entry;
			if (!Entries.TryGetValue(new SimpleAssign(sheet, row1, col1, row2, col2, flag), out entry)) return false;

			return entry.BadFormat.TryGetValue(value, out position);
		}

		internal int GetLastPosition(int sheet, int row1, int col1, int row2, int col2, bool flag)
		{
			DarkenFunction r;
			// With no entry the last position is row1 - 1, one before the range's first row.
			if (!Entries.TryGetValue(new SimpleAssign(sheet, row1,col1, row2, col2, flag), out r)) return row1 - 1;

			return r.ParentHwnd;
		}
		#endregion

		#region Internal Methods
		internal object FindValue(int sheet, int row1, int col1, int row2, int col2, bool flag, object value, bool option, out int position)
		{
			DarkenFunction r;

			SimpleAssign k = new SimpleAssign(sheet, row1, col1, row2, col2, flag);
			if (Entries.TryGetValue(k, out r)) return r.CanTemplate(value, option, out position);
			// With no entry, null and position -1 come back.
			position = -1;
			return null;
		}

		internal void Add(int sheet, int row1, int col1, int row2, int col2, bool flag, int position, object value, int lastPosition, bool indexed)
		{
			// Null values and ranges where row2 - row1 is under 5 are not cached: rows 1 to 5 are
			// skipped, rows 1 to 6 kept.
			if (value == null) return;
			if (row2 - row1 < 5) return;

			DarkenFunction u;
			SimpleAssign k = new SimpleAssign(sheet, row1, col1, row2, col2, flag);
			if (!Entries.TryGetValue(k, out u))
			{
				// indexed is fixed when the entry is created; later calls only decide whether
				// TryHandleCut runs.
				u = new DarkenFunction(row1, indexed);
				Entries[k] = u;
			}
			// Only the first position seen for a value is kept, while ParentHwnd is overwritten on
			// each call.
			if (!u.BadFormat.ContainsKey(value)) u.BadFormat[value] = position;
			u.ParentHwnd = lastPosition;
			if (indexed)
			{
				u.TryHandleCut(value, position);
			}
		}

		internal void Remove(int sheet, int row1, int col1, int row2, int col2, bool flag)
		{
			DarkenFunction t;
			SimpleAssign k = new SimpleAssign(sheet, row1, col1, row2, col2, flag);
			if (Entries.TryGetValue(k, out t))
			{
				// The entry stays while IsJobStateful returns true.
				if (!t.IsJobStateful()) Entries.Remove(k);
			}
		}
		#endregion
	}
}
