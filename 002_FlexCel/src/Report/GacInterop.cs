/*
 * Keeps named Contact entries, each wrapping a DataView with a stored key and row. Lookup by name
 * ignores case under ordinal comparison.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Data;

namespace FlexCel.Report
{
	/// <summary>
	/// A case-insensitive dictionary of named data views.
	/// </summary>
	internal sealed class GacInterop: Dictionary <string, Contact>
	{
		public GacInterop(): base(StringComparer.OrdinalIgnoreCase) {}
	}

    internal class Contact:IDisposable
    {

		internal Contact(DataView data)
        {
            this.data = data;
        }

        internal DataView data;
		internal object[] key;
        internal DataRowView oldRow;		

		/// <summary>
		/// Compares the two arrays element by element. A stored null matches only null, and an
		/// unset key never matches anything.
		/// </summary>
		internal bool Equals(object[] other)
		{
			if (key == null) return false;
			if (other == null || key.Length != other.Length) return false;

			for(int i = 0; i < key.Length; i++)
			{
				if (key [i]==null)
				{
					if (other[i] !=null) return false;
				}
				else if (!key [i].Equals(other [i])) return false;
			}
			return true;
		}

        #region IDisposable Members

        public void Dispose()
        {
            // data is set to null after disposal, so calling Dispose twice disposes the view only
            // once.
            if (data != null) data.Dispose();
            data = null;
            GC.SuppressFinalize(this);
        }

        #endregion
	}
}
