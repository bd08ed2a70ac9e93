using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
	/// <summary>
	/// Keeps a list of named data sources and releases them when they are no longer needed.
	/// </summary>
	internal class Native32: System.IDisposable
	{
	private readonly bool ownsTables;
	private readonly HtmlFeedCodec settings;
	private readonly Dictionary<string, EventQuery> tables;
	
	#region Constructors
	/// <summary>
	/// Creates a new list of data sources.
	/// </summary>
	/// <param name="aOwnsTables">If true, the data sources in the list are released when they are replaced or when the list is flushed or disposed.</param>
	/// <param name="aSettings">Settings passed to every data source created by this list.</param>
	internal Native32(bool aOwnsTables, HtmlFeedCodec aSettings)
		{
			ownsTables = aOwnsTables;
			// Names are case-insensitive, so "Orders" and "orders" replace each other.
			tables = new Dictionary<string, EventQuery>(global::System.StringComparer.OrdinalIgnoreCase);
			settings = aSettings;
		}

		/// <summary>
		/// Releases the owned data sources and empties the list.
		/// </summary>
		internal void GenCode()
		{
			if (ownsTables)
			{
				foreach (EventQuery m in tables.Values)
				{
					m.AddPolygons();
				}
			}
			// Clears even when the list does not own its sources; those entries are dropped
			// without being released.
			tables.Clear();
		}
		#endregion

		#region Public Methods
		internal void TestAmbiguous()
		{
			if (!ownsTables) return;
			// Copies the keys first, because ReleaseTable removes entries and a Dictionary cannot
			// be changed while it is being enumerated.
			foreach (string k in new List<string>(tables.Keys))
			{
				ReleaseTable(k, true);
			}
		}

		private void ReleaseExisting(string tableName)
		{
			ReleaseTable(tableName, false);
		}

		private void ReleaseTable(string tableName, bool keepShared)
		{
			if (!ownsTables) return;
			EventQuery m = this[tableName];
			if (m != null)
			{
				// With keepShared true, only entries with Deployments set are released and
				// removed; entries with only ExternalHttpIp set stay in the list.
				if (m.Deployments || (!keepShared && m.ExternalHttpIp))
				{
					m.AddPolygons();
					tables.Remove(tableName);
				}
			}
		}

		/// <summary>
		/// Adds the table given in <i>table</i> with the name <i>tableName</i>.
		/// </summary>
		internal void LocateOrder(string tableName, DataTable table, bool disposeTable)
		{
			// Releases any owned source already under this name before it is overwritten, so it is
			// not dropped without being released.
			ReleaseExisting(tableName);
			tables[tableName]= new EventQuery(tableName, new AttributedNode(tableName, null, table, disposeTable), "", "", "", true, disposeTable, settings);
		}

		/// <summary>
		/// Adds the view given in <i>view</i> with the name <i>tableName</i>, keeping its row filter and sort order.
		/// </summary>
		internal void CollectionName(string tableName, DataView view, bool disposeTable)
		{
			ReleaseExisting(tableName);
			tables[tableName] = new EventQuery(tableName, new AttributedNode(tableName, null, view.Table, disposeTable), view.RowFilter, view.Sort, "", true, disposeTable, settings);
		}

		/// <summary>
		/// Adds an already created data source.
		/// </summary>
		internal void StartPlugins(string tableName, EventQuery table)
		{
			ReleaseExisting(tableName);
			tables[tableName] = table;
		}

		internal void GetProcessID(string tableName, VirtualDataTable table, bool disposeTable)
		{
			ReleaseExisting(tableName);
			// Passes disposeTable where the other Add methods pass true.
			tables[tableName] = new EventQuery(tableName, table, "", "", "", disposeTable, disposeTable, settings);
		}

		/// <summary>
		/// Returns the data source with the name given in <i>ViewName</i>, or null if there is none.
		/// </summary>
		internal EventQuery this[string ViewName]
		{
			get
			{
				EventQuery m = null;
				// An unknown name gives null instead of throwing.
				if (tables.TryGetValue(ViewName, out m)) return m;
				return null;
			}
		}

		/// <summary>
		/// The total number of data sources in this list.
		/// </summary>
		internal int TotalTime
		{
			get
			{
				return tables.Count;
			}
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Frees associated resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			global::System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Frees associated resources if <i>disposing</i> is true.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases owned sources but does not empty the list.
				if (!ownsTables) return;
				foreach (EventQuery m in tables.Values)
				{
					m.AddPolygons();
				}
			}
		}
		#endregion

		/// <summary>
		/// The data sources in this list.
		/// </summary>
		public Dictionary<string, EventQuery>.ValueCollection AutoPostBack
		{
			get {return tables.Values;}
		}
	}
}
