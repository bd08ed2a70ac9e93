/*
 * Keeps a case-insensitive map from data field name to ModelObject2 entries, built from a
 * DataTable, a DataView, a VirtualDataTable or a ready object. Each add first runs RemoveField on
 * the name and then stores the new entry under it, replacing whatever remains. SetPrelight is
 * called on entries when they are dropped, when the map is cleared and on Dispose, but only if
 * hasDetails was true at construction. When hasDetails is false, entries are stored and looked up
 * but never pruned or given SetPrelight.
 */
using System;
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
	internal class AQueryClause:IDisposable 
	{
		#region Variables
		bool fHasDetails = false;
		PaymentDao fFlags;

		/// <summary>
		/// Keys compare with OrdinalIgnoreCase, so "Orders" and "ORDERS" share one entry.
		/// </summary>
		Dictionary<string, ModelObject2> Fields = null;
		#endregion

		#region Constructors
		internal AQueryClause(bool hasDetails, PaymentDao flags)
		{
			fHasDetails = hasDetails;
			Fields = new Dictionary<string, ModelObject2>(StringComparer.OrdinalIgnoreCase);
			fFlags = flags;
		}

		#endregion

		#region Public Methods
		internal void ConvertType()
		{
			if (fHasDetails)
			{
				foreach (ModelObject2 fm in Fields.Values)
					fm.SetPrelight();
			}
			// The map is cleared even when hasDetails is false and SetPrelight was skipped.
			Fields.Clear();
		}

		internal void TestOne()
		{
			if (!fHasDetails) return;
			// The keys are copied first because ToExpression may remove entries while they are
			// being walked.
			List<string> keys = new List<string>(Fields.Keys);
			foreach (string s in keys)
				ToExpression(s, true);
		}

        #endregion

		#region Private Methods
		private void RemoveField(string fieldName)
		{
			ToExpression(fieldName, false);
		}

		private void ToExpression(string fieldName, bool ignoreIsUnreachable)
		{
			if (!fHasDetails) return;
			
			ModelObject2 fm = this[fieldName];
			if (fm == null) return;

			// An entry is dropped if TokenNotFound is set, or if IsUnreachable is set and the
			// caller did not ask to ignore it.
			if (fm.TokenNotFound || (!ignoreIsUnreachable && fm.IsUnreachable))
			{
				fm.SetPrelight();
				Fields.Remove(fieldName);
			}
		}
        #endregion

		#region Agregados
		internal void OnInlineSByte(string datafield, DataTable table, bool buffered)
		{
			RemoveField(datafield);
			Fields[datafield] = new ModelObject2(datafield, new ViewLocator(datafield, null, table, buffered), "", "", "", true, buffered, fFlags);
		}

		internal void WaitForDestroy(string datafield, DataView dataview, bool buffered)
		{
			RemoveField(datafield);
			// The view's RowFilter and Sort are carried into the entry, but not the view itself.
			Fields[datafield] = new ModelObject2(datafield, new ViewLocator(datafield, null, dataview.Table, buffered), dataview.RowFilter, dataview.Sort, "", true, buffered, fFlags);
		}

		internal void TestElemMatch(string datafield, ModelObject2 sr)
		{
			RemoveField(datafield);
			Fields[datafield] = sr;
		}
		
		internal void TestQuantize(string datafield, VirtualDataTable virtualTable, bool buffered)
		{
			RemoveField(datafield);
			Fields[datafield] = new ModelObject2(datafield, virtualTable, "", "", "", buffered, buffered, fFlags);
		}

		#endregion

		#region Properties
		internal ModelObject2 this[string fieldName]
		{
			get
			{
				ModelObject2 fm = null;
				// A missing name yields null rather than throwing.
				if (Fields.TryGetValue(fieldName, out fm)) return fm;

				return null;
			}
		}

		internal int PublicAccess
		{
			get { return Fields.Count;}
		}


		#endregion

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
				if (!fHasDetails) return;
				// Entries are left in the map after SetPrelight.
				foreach (ModelObject2 fm in Fields.Values)
					fm.SetPrelight();
			}
		}
		#endregion

		public Dictionary<string, ModelObject2>.ValueCollection TheBool2		
		{
			get
			{
				return Fields.Values;
			}
		}
	}
}
