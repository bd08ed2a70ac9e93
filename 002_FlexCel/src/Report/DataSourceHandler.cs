/*
 * Keeps a report's named data sources in a dictionary whose names ignore case. DataTables,
 * DataViews and virtual tables are wrapped in UriExtensions items that share the same options.
 * Every add first runs a removal on any entry with the same name. When the handler was built with
 * disposeItems set, removal, Clear, RemoveTemporary and Dispose call Insert on the affected items.
 * Otherwise no Insert is called.
 */
#pragma warning disable 1591   


using System;
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Manages data sources added to a report.
	/// </summary>
	internal class DataSourceHandler : IDisposable
	{
		internal DataSourceHandler(bool disposeItems, ClientSample options)
		{
			{Items = new Dictionary<string, UriExtensions>(StringComparer.OrdinalIgnoreCase); Options = options;}
			DisposeItems = disposeItems;
		}

		internal void Clear()
		{
			if (DisposeItems)
			{
				foreach (UriExtensions instance in Items.Values)
				{
					instance.Insert();
				}
			}
			Items.Clear();
		}

		internal void RemoveTemporary()
		{
			if (!DisposeItems) return;
			// Copies the keys first, because Remove can delete entries while the loop is running.
			foreach (string key in new List<string>(Items.Keys))
			{
				Remove(key, true);
			}
		}

		private void RemoveExisting(string name)
		{
			Remove(name, false);
		}

		private void Remove(string name, bool onlyTemporary)
		{
			if (!DisposeItems) return;

			UriExtensions item = this[name];
			if (item != null)
			{
				// RemoveTemporary drops only items with NumberToTake set. An add also drops
				// FindAppData items. Any other existing item is replaced without Insert.
				if (item.NumberToTake || (!onlyTemporary && item.FindAppData))
				{
					item.Insert();
					Items.Remove(name);
				}
			}
		}

		internal void AddInternal(string name, DataTable dt, bool keepOpen)
		{
			RemoveExisting(name);
			Items[name] = new UriExtensions(name, new FooInputModel(name, (VirtualDataTable)null, dt, keepOpen), "", "", "", true, keepOpen, Options);
		}

		internal void AddInternal(string name, DataView dv, bool keepOpen)
		{
			RemoveExisting(name);
			// Only the view's underlying table is wrapped; its RowFilter and Sort are passed
			// separately.
			Items[name] = new UriExtensions(name, new FooInputModel(name, (VirtualDataTable)null, dv.Table, keepOpen), dv.RowFilter, dv.Sort, "", true, keepOpen, Options);
		}

		internal void AddInternal(string name, UriExtensions item)
		{
			RemoveExisting(name);
			Items[name] = item;
		}

		internal void AddInternal(string name, VirtualDataTable vtable, bool keepOpen)
		{
			RemoveExisting(name);
			// Here keepOpen fills the argument that the other overloads always set to true.
			Items[name] = new UriExtensions(name, vtable, "", "", "", keepOpen, keepOpen, Options);
		}

		internal UriExtensions this[string key]
		{
			get
			{
				UriExtensions item;
				// Returns null instead of throwing when the name is missing.
				if (Items.TryGetValue(key, out item)) return item;
				return null;
			}
		}

		internal int Count
		{
			get
			{
				return Items.Count;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dispose calls Insert but leaves the dictionary filled.
				if (!DisposeItems) return;

				foreach (UriExtensions item in Items.Values)
				{
					item.Insert();
				}
			}
		}

		#endregion

		public Dictionary<string, UriExtensions>.ValueCollection Values
		{
			get
			{
				return Items.Values;
			}
		}
		readonly bool DisposeItems;
		private readonly ClientSample Options;
		readonly Dictionary<string, UriExtensions> Items;
	}
}
