/*
 * Keeps a case-insensitive dictionary of ComboBoxWidget entries keyed by name. Only when _isClone
 * is set does it own them: replacing, clearing, closing or disposing calls NthFrom on released
 * entries. Without it, Remove does nothing, so Add simply overwrites an existing key. The Add
 * overloads wrap a DataTable, a DataView (keeping its RowFilter and Sort), a VirtualDataTable, or
 * store a given widget as is.
 */
namespace FlexCel.Report
{
	using System;
	using System.Collections.Generic;
	using System.Data;

	internal class Unchecked: IDisposable
	{
		private bool _isClone;
		private LeafVFTPath _definePath;
		private Dictionary<string, ComboBoxWidget> tables;


		internal Unchecked(bool isClone, LeafVFTPath definePath)
		{
			_isClone = isClone;
			tables = new Dictionary<string, ComboBoxWidget>(StringComparer.OrdinalIgnoreCase);
			_definePath = definePath;
		}

		#region IDispose
		/// <summary>
		/// Releases the <see cref="ComboBoxWidget"/>s.
		/// </summary>
		internal void Clear()
		{
			// Entries are released only for a clone; the dictionary is emptied in both cases.
			if (_isClone)
			{
				foreach (ComboBoxWidget id in tables.Values)
				{
					id.NthFrom();
				}
			}

			tables.Clear();
		}

		/// <summary>
		/// Removes the tables that are not in use.
		/// </summary>
		internal void OnEndClose()
		{
			// Closing passes testCollection true, so only entries whose BeepCount is true are
			// released and removed.
			if (!_isClone) return;
            
            List<string> keys = new List<string>(tables.Keys);
            foreach (string key in keys)
            {
            	Remove(key, true);
            }
		}

		#region Privates
		private void Remove(string connectionType)
		{
			Remove(connectionType, false);
		}

		private void Remove(string connectionType, bool testCollection)
		{
			if (!_isClone) return;

			ComboBoxWidget indexer = this[connectionType];
            if (indexer != null)
            {
            	// Outside closing, an entry with OpenId true is also released before being
            	// replaced.
            	if (indexer.BeepCount || (!testCollection && indexer.OpenId))                
                {
                	indexer.NthFrom();
       				tables.Remove(connectionType);
                }
            }
		}
		#endregion

		#endregion

		#region Indexers
		internal ComboBoxWidget this[string key]
		{
			get
			{
				ComboBoxWidget columnType = null;
				// A missing key returns null instead of throwing.
				if (tables.TryGetValue(key, out columnType))
				{
					return columnType;
				}
                
            	return null;
			}
		}
		#endregion

		#region Properties
		internal int Count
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
                // Dispose releases clone entries but leaves them in the dictionary, unlike Clear.
                if (!_isClone) return;

                 foreach (ComboBoxWidget indexer in tables.Values)
                 {
                    indexer.NthFrom();
                 }
            }
        }
        public Dictionary<string, ComboBoxWidget>.ValueCollection Phones
		{
			get{return tables.Values;}
		}

		#endregion

		#region Public
		/// <summary>
		/// Any existing entry under the same key is released first when this instance is a clone.
		/// </summary>
		internal void Add(string templatePath, DataTable data, bool tableShouldEof)
		{
            PageType index = new PageType(templatePath, null, data, tableShouldEof);
			Remove(templatePath);
            this.tables[templatePath] = new ComboBoxWidget(templatePath, index, "", "", "",true,tableShouldEof, _definePath);
		}

		internal void Add(string templatePath, DataView view, bool tableShouldEof)
		{
            PageType index = new PageType(templatePath, null, view.Table, tableShouldEof);
			Remove(templatePath);
            this.tables[templatePath] = new ComboBoxWidget(templatePath, index, view.RowFilter, view.Sort, "",true,tableShouldEof, _definePath);
		}

		internal void Add(string templatePath, ComboBoxWidget sourceT)
		{
			Remove(templatePath);
			this.tables[templatePath] = sourceT;
		}

		internal void Add(string templatePath, VirtualDataTable sourceT, bool tableShouldEof)
		{
			Remove(templatePath);
			// tableShouldEof is passed for two constructor arguments here, where the DataTable and
			// DataView overloads pass true for the first.
			this.tables[templatePath] = new ComboBoxWidget(templatePath, sourceT, "", "", "", tableShouldEof, tableShouldEof, _definePath);
		}

		#endregion
	}
}
