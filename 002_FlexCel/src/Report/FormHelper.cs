/*
 * Keeps a case-insensitive map from names to CustomLanguage entries that all share one
 * MemberRefTable. Entries are built from a DataTable, a DataView or a VirtualDataTable, or are
 * passed in ready-made. Each Add first runs Check on the name, then stores the new entry under
 * that name. FlushTables, Reset and Dispose call GetModuleKind on entries only when AutoUpdate is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
	internal class FormHelper : IDisposable
	{
		private readonly bool AutoUpdate;
		private readonly MemberRefTable SharedData;
		readonly Dictionary<string, CustomLanguage> Sheets;
		internal FormHelper(bool AutoUpdate, MemberRefTable aSharedData)
		{
			this.AutoUpdate = AutoUpdate;
			// With OrdinalIgnoreCase, "Orders" and "ORDERS" name the same entry.
			this.Sheets = new Dictionary<string, CustomLanguage>(StringComparer.OrdinalIgnoreCase);
			SharedData = aSharedData;
		}

		internal void FlushTables()
		{
			if (AutoUpdate)
			{
				foreach (CustomLanguage f in Sheets.Values)
				{
					f.GetModuleKind();
				}
			}
			// The map is cleared even when AutoUpdate is false.
			Sheets.Clear();
		}

		internal void Reset()
		{
			if (!AutoUpdate) return;

			// Keys are copied first because Check can remove entries, and changing the dictionary
			// while enumerating it throws.
			foreach (string s in new List<string>(Sheets.Keys))
			{
				Check(s, true);
			}
		}

		private void Remove(string name)
		{
			Check(name, false);
		}

		private void Check(string name, bool resetting)
		{
			if (!AutoUpdate) return;

			var Data = this[name];
			if (Data != null)
			{
				// When resetting, only entries with IndexLocals are dropped. Before a replacement,
				// DECREASING entries are dropped too. An entry that is not dropped is simply
				// overwritten by the Add.
				if (Data.IndexLocals || (!resetting && Data.DECREASING))
				{
					Data.GetModuleKind();
					Sheets.Remove(name);
				}
			}
		}

		internal void Add8(string name, DataTable table, bool disposeData)
		{
			Remove(name);
			Sheets[name] = new CustomLanguage(name, new PredefinedType(name, null, table, disposeData), "", "", "", true, disposeData, SharedData);
		}

		internal void Add7(string name, DataView view, bool disposeData)
		{
			Remove(name);
			// The view's RowFilter and Sort go into the entry, while the data is the view's whole
			// underlying Table.
			Sheets[name] = new CustomLanguage(name, new PredefinedType(name, null, view.Table, disposeData), view.RowFilter, view.Sort, "", true, disposeData, SharedData);
		}

		internal void Add6(string name, CustomLanguage dataSource)
		{
			Remove(name);
			Sheets[name] = dataSource;
		}

		internal void Add4(string name, VirtualDataTable table, bool disposeData)
		{
			Remove(name);
			Sheets[name] = new CustomLanguage(name, table, "", "", "", disposeData, disposeData, SharedData);
		}

		internal CustomLanguage this[string name]
		{
			get
			{
				CustomLanguage result = null;
				if (Sheets.TryGetValue(name, out result)) return result;
				return null;
			}
		}

		internal int Count
		{
			get { return Sheets.Count; }
		}


		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			// A call from a finalizer (disposing false) does nothing.
			if (!disposing) return;

			if (AutoUpdate)
			{
				foreach (var cp in Sheets.Values)
				{
					cp.GetModuleKind();
				}
			}
		}
		#endregion

		public Dictionary<string, CustomLanguage>.ValueCollection Values { get { return Sheets.Values; } }
	}
}
