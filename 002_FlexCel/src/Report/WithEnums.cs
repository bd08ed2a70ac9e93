/*
 * Keeps named data tables for a report run, looked up without regard to case. Each add method
 * first releases whatever the name held and then stores the new ControlColor. When register is
 * false, TestElement is never called, and entries only leave the dictionary through MarkFoldStart.
 */
using System;
using System.Data;
using System.Collections.Generic;

using FlexCel.Core;


namespace FlexCel.Report
{
	internal class WithEnums: IDisposable
	{
		private bool register = false;
		private Indent showHidden;

		private Dictionary<string, ControlColor> tables = new Dictionary<string, ControlColor>(StringComparer.OrdinalIgnoreCase);
		internal WithEnums(bool register, Indent showHidden)
		{
			this.register = register;
			this.showHidden = showHidden;
		}

		internal void MarkFoldStart()
		{
			if (register)
			{
				foreach (ControlColor t in tables.Values)
				{
					t.TestElement(); 
				}
			}
			tables.Clear();
		}

		internal void CanExecuteRedo()
		{
			if (!register) return;
			// Keys are copied first because FreeTable removes entries, and changing a Dictionary
			// while enumerating it throws.
			List<string> names = new List<string>(tables.Keys);
			foreach (string s in names)
			{
				FreeTable(s, true);
			}
		}

		private void FreeTable(string name)
		{
			FreeTable(name, false);
		}

		private void FreeTable(string name, bool freeAll)
		{
			if (!register) return;
			ControlColor t = this[name];
			if (t != null)
			{
				// With freeAll, only entries with MaxDepth set are released; a single-name release
				// also takes entries with GetName set.
				if (t.MaxDepth || (!freeAll && t.GetName))
				{
					t.TestElement();
					tables.Remove(name);
				}
			}
		}

		internal void Compile(string key, DataTable invoker, bool before)
		{
			FreeTable(key);
			tables[key] = new ControlColor(key, new FlexCel.Core.EFunction(key, null, invoker, before), "", "", "", true, before, showHidden);
		}

		internal void Descending(string key, DataView tableValidationExecutive, bool beforeInvoke)
		{
			FreeTable(key);
			// The view's RowFilter and Sort are stored alongside its underlying Table.
			tables[key] = new ControlColor(key, new FlexCel.Core.EFunction(key, null, tableValidationExecutive.Table, beforeInvoke), tableValidationExecutive.RowFilter, tableValidationExecutive.Sort, "", true, beforeInvoke, showHidden);
		}

		internal void QueryImpl(string key, ControlColor oVar)
		{
			FreeTable(key);
			tables[key] = oVar;
		}

		internal void OnTextChanged(string key, VirtualDataTable keyValues, bool invoked)
		{
			FreeTable(key);
			tables[key] = new ControlColor(key, keyValues, "", "", "", invoked, invoked, showHidden);
		}

		internal ControlColor this[string property]
		{
			get
			{
				ControlColor ct = null;
				if (tables.TryGetValue(property, out ct)) return ct;
				return null;
			}
		}

		internal int ThreeSection
		{
			get
			{
				return tables.Count;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unlike MarkFoldStart, this leaves the entries in the dictionary after
				// TestElement runs.
				if (register) foreach (ControlColor t in tables.Values)
					{
						t.TestElement();
					}
			}
		}

		/// <summary>
		/// Returns the live value collection, so it reflects later adds and removals.
		/// </summary>
		public Dictionary<string, ControlColor>.ValueCollection NumberToSkip 
		{
			get
			{
				return tables.Values;
			}
		}
	}
}
