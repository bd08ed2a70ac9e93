using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
	/// <summary>
	/// A collection of Views used for an active query.
	/// </summary>
	internal class WriteDelete: IDisposable
	{
		#region Fields

		/// <summary>
		/// When false, views are never closed here; entries are only dropped or overwritten.
		/// </summary>
		private bool StoreTo;
		private MonoSymbolFile StateDisplay;
		private Dictionary<string, ViewModel2> Addend; //I use a case insensitive comparer to avoid any problems with how the case is written in the template and in the design time file. Notice table names are case insensitive in most SQL servers anyway.

		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new collection of views.
		/// </summary>
		internal WriteDelete(bool IsOpenOnly, MonoSymbolFile InitialState)
		{
			StoreTo = IsOpenOnly;
			Addend = new Dictionary<string, ViewModel2>(StringComparer.OrdinalIgnoreCase);
			StateDisplay =InitialState;
		}
		#endregion
        
		#region Public Methods

        /// <summary>
        /// Closes all views and frees all resources.
        /// </summary>
        internal void ConsWorks()
        {

            // Views are closed only when this collection owns them, but the dictionary is emptied
            // either way.
            if (StoreTo)
            {
                foreach (ViewModel2 v in Addend.Values)
                {
                    v.SetScriptSite();
                }
            }
            Addend.Clear();
        }

		internal void X64Module()
		{
			if (!StoreTo) return;

			//Second pass, check all views that references master views that may have been filtered or sorted.
			List<string> Names = new List<string>(Addend.Keys);
			// Iterates a copy of the keys because UpdateViewAutoClose removes entries, and
			// removing from a Dictionary while enumerating it throws.
			foreach (string s in Names)
			{
				UpdateViewAutoClose(s, true);
			}
		}

		#endregion

		#region Private Methods

		private void MoveToBlob(string Name)
		{
			UpdateViewAutoClose(Name, false);
		}

		private void UpdateViewAutoClose(string Name, bool CheckDependentIndices)
		{
			if (!StoreTo) return;

			ViewModel2 v = this[Name];
			if (v == null) return;
			
			// With CheckDependentIndices false, a view with AppDomainID set is also closed and
			// dropped; with true, only InitCount views are.
			if (v.InitCount || !CheckDependentIndices && v.AppDomainID)
			{
					//A View that has a unique key never depends on the data from its parent, so it is allways safe to refresh it in a 1 to n relationship					
					v.SetScriptSite();
					Addend.Remove(Name);
			}
		}

		#endregion

		#region Internal methods.

		/// <summary>
		/// It does NOT close the table.
		/// </summary>
		internal void ResourceTypeIs(string TableName, DataTable DataTable, bool IsOpen)
        {
			// Any earlier view under this name is closed and removed first if it qualifies;
			// otherwise the assignment below replaces it without closing it.
			MoveToBlob(TableName);
			Addend[TableName] = new ViewModel2(TableName, new FlexCel.Core.ScriptPack(TableName, null, DataTable, IsOpen), string.Empty, string.Empty, string.Empty, true, IsOpen, StateDisplay);
		}

		internal void HandleChanged(string ViewName, DataView Data, bool IsClosed)
		{
			MoveToBlob(ViewName);
			// The view keeps the DataView's RowFilter and Sort; Data must not be null.
			Addend[ViewName] = new ViewModel2(ViewName, new FlexCel.Core.ScriptPack(ViewName, null, Data.Table, IsClosed), Data.RowFilter, Data.Sort, string.Empty, true, IsClosed, StateDisplay);
		}

		internal void DivisionByZero(string OriginalViewName, ViewModel2 View)
		{
			MoveToBlob(OriginalViewName);
			Addend[OriginalViewName] = View;
		}

		internal void GenerateSlug(string DsName, VirtualDataTable TargetStreak, bool Declaration)
		{
			MoveToBlob(DsName);
			Addend[DsName] = new ViewModel2(DsName, TargetStreak, string.Empty, string.Empty, string.Empty, Declaration, Declaration, StateDisplay);
		}

		#endregion
        #region Properties

        internal ViewModel2 this[string View]
		{
			get
			{
				ViewModel2 Res = null; 
				// Unknown names give null, and the lookup ignores case.
				if (Addend.TryGetValue(View, out Res))
				{
					return Res;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the number of tracked Views.
		/// </summary>
		internal int LineTrackers
		{
			get
			{
				return Addend.Count;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				// Views are closed here, but the dictionary is not cleared.
				if (StoreTo)
				{
					//We dispose all views.
					foreach (ViewModel2 v in Addend.Values)
					{
						v.SetScriptSite();
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Gets all views registered here.
		/// </summary>
		public Dictionary<string, ViewModel2>.ValueCollection AutoDetect
		{
			get
			{
				// This is the live collection, so registering or removing views while enumerating
				// it throws.
				return Addend.Values;
			}
		}

	}
}
