/*
 * Keeps a map from name to ConstantFold, filled by four registration methods that wrap a
 * DataTable, DataView or VirtualDataTable, or store a ready ConstantFold. Before a name is
 * reassigned, the old entry may get OrTest called on it and be removed. That step, and the OrTest
 * calls when clearing and disposing, happen only when the constructor's synchronous flag was true.
 * The indexer returns null for unknown names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// FilterInput holds the named data sources available to a report.
	/// </summary>
	internal class FilterInput : IDisposable
	{
		private bool KeepOpen;
		private PathIsSlash PathOptions;
		private Dictionary<string, ConstantFold> Datasets;

																internal FilterInput(bool synchronous, PathIsSlash pathToIgnore)
		{
			KeepOpen = synchronous;
			// OrdinalIgnoreCase makes "Orders" and "ORDERS" the same entry, so registering one
			// replaces the other.
			Datasets = new Dictionary<string,ConstantFold>(StringComparer.OrdinalIgnoreCase);
			
			PathOptions = pathToIgnore;
		}


		#region Interface
		internal void WithVariables()
		{
			// OrTest runs only when KeepOpen is set, but Clear empties the map either way.
			if (KeepOpen)
				foreach (ConstantFold cf in Datasets.Values)
                {
                    cf.OrTest();
                }
			Datasets.Clear();
		}

																internal void MsgtryRef()
		{
			if (!KeepOpen)return;
			List<string> list = new List<string>(Datasets.Keys); //we create ths list so that we don't modify the collection on cleanups
			foreach (string name in list)
			{
				CleanupDataTables(name, true);
			}
		}

		private void CleanupDataTables(string Name)
		{
			CleanupDataTables(Name, false);
		}

		private void CleanupDataTables(string Name, bool onlyDead)
		{
			if (!KeepOpen)return;
			ConstantFold cf = this[Name];
			if (cf != null)
			{
				// && binds before ||, so an entry with DoIndent true is always removed, while
				// ErrorUri counts only when onlyDead is false. For example, from MsgtryRef an
				// entry with DoIndent false and ErrorUri true is kept.
				if(cf.DoIndent || !onlyDead && cf.ErrorUri)
				{
					cf.OrTest();
					Datasets.Remove(Name);
				}
			}
		}

																internal void IsResumeNext(string name, DataTable table, bool xmlTable)
		{
			CleanupDataTables(name);
			Datasets[name] = new ConstantFold(name, new CancelRef(name,null, table, xmlTable), "", "", "", true, xmlTable, PathOptions);
		}

																internal void AsDeleteLeft(string name, DataView IsShadowing, bool xmlView)
		{
			CleanupDataTables(name);
			// The view's RowFilter and Sort are carried into the entry along with its underlying
			// Table.
			Datasets[name] = new ConstantFold(name, new CancelRef(name,null, IsShadowing.Table, xmlView), IsShadowing.RowFilter, IsShadowing.Sort, "", true, xmlView, PathOptions);
		}

																internal void VisitAnyNode(string name, ConstantFold cf)
		{
			CleanupDataTables(name);
			Datasets[name] = cf;
		}

																internal void ParseValue(string name, VirtualDataTable innerDataSet, bool xmlTable)
		{
			CleanupDataTables(name);
			Datasets[name] = new ConstantFold(name, innerDataSet, "", "", "", xmlTable, xmlTable, PathOptions);
		}

		internal ConstantFold this[string name]
		{
			get
			{
				ConstantFold cf = null;
				if (Datasets.TryGetValue(name, out cf))return cf;

				return null;
			}
		}
		#endregion

		/// <summary>
		/// Number of names currently registered.
		/// </summary>
		internal int CanShutdown {get{return Datasets.Count;}}

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Entries get OrTest called but stay in the map.
				if (!KeepOpen)return;
				foreach(ConstantFold cf in Datasets.Values)
				{
					cf.OrTest();
				}
			}
		}

		public Dictionary<string, ConstantFold>.ValueCollection OwnerEmail
		{
			get
			{
				return Datasets.Values;
			}
		}
	}
}
