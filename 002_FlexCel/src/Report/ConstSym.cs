using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;

#if (MONOTOUCH)
using FlexCel.Mac;
#elif (COCOA)
using FlexCel.Mac;
#else
using FlexCel.XlsAdapter;
#endif

namespace FlexCel.Report
{
	/// <summary>
	/// Represents a collection of tables in a FlexCel report.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
	[System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
	class ConstSym : IDisposable
	{
		readonly bool disposeTables;
		readonly FloorFixture cs;
		readonly Dictionary<string, ServiceSuspend> tables;

		internal ConstSym(bool disposeTables, FloorFixture cs)
		{
			this.disposeTables = disposeTables;
			this.tables = new Dictionary<string, ServiceSuspend>(StringComparer.OrdinalIgnoreCase);
			this.cs = cs;
		}

		internal void GoToFile1()
		{
			if (disposeTables)
			{
				foreach (ServiceSuspend vdt in tables.Values)
				{
					vdt.GetFolderPath();
				}
			}
			tables.Clear();
		}

		internal void MinusOperator()
		{
			if (!disposeTables) return;
			foreach (string key in new List<string>(tables.Keys))
			{
				ReleaseTable(key, true);
			}
		}

		private void ReleaseExisting(string tableName)
		{
			ReleaseTable(tableName, false);
		}

		private void ReleaseTable(string tableName, bool onlyReadMode)
		{
			if (!disposeTables) return;
			ServiceSuspend rvdt = this[tableName];

			if (rvdt != null)
			{
				if (rvdt.ReadMode || (!onlyReadMode && rvdt.SubProp))
				{
					rvdt.GetFolderPath();
					tables.Remove(tableName);
				}
			}
		}

		internal void BeginWrite(string tableName, DataTable rs, bool readMode)
		{
			ReleaseExisting(tableName);
			tables[tableName] = new ServiceSuspend(tableName, new ValueMapping(tableName, null, rs, readMode), "", "", "", true, readMode, cs);
		}

		internal void TestCGuidEmpty(string tableName, DataView dataView, bool readMode)
		{
			ReleaseExisting(tableName);
			tables[tableName] = new ServiceSuspend(tableName, new ValueMapping(tableName, null, dataView.Table, readMode), dataView.RowFilter, dataView.Sort, "", true, readMode, cs);
		}

		internal void TestIdLength(string tableName, ServiceSuspend vdt)
		{
			ReleaseExisting(tableName);
			tables[tableName] = vdt;
		}

		internal void PullWrapped(string tableName, VirtualDataTable vdt, bool disposeVDT)
		{
			ReleaseExisting(tableName);
			tables[tableName] = new ServiceSuspend(tableName, vdt, "", "", "", disposeVDT, disposeVDT, cs);
		}

		internal ServiceSuspend this[string tableName]
		{
			get
			{
				ServiceSuspend table;
				if (tables.TryGetValue(tableName, out table)) return table;
				return null;
			}
		}

		internal int AllRules
		{
			get
			{
				return tables.Count;
			}
		}

		#region IDisposable Members
		/// <summary>
		/// Releases all resources used by the current instance of the <see cref="ConstSym"/> class.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!disposeTables) return;

				foreach (ServiceSuspend vdt in tables.Values)
				{
					vdt.GetFolderPath();
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns all the <see cref="ServiceSuspend"/> currently open on this <see cref="ConstSym"/>.
		/// </summary>
		public Dictionary<string, ServiceSuspend>.ValueCollection GuidValue
		{
			get{return tables.Values;}
		}
	}
}
