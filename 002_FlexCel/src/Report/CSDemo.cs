/*
 * Holds a DataView together with the last row and key values used with it, so a new key set can be
 * compared with the previous one; Dispose releases the view.
 */
using System;
using System.Data;

namespace FlexCel.Report
{
    internal class CSDemo : IDisposable
	{
		internal DataView View;
		internal DataRowView LastRow;
		internal Object[] LastKeys;

		internal CSDemo(DataView view)
		{
			View = view;
		}

		internal bool CheckInteger(object[] keys)
		{
			// Returns false until LastKeys is set or when the lengths differ; a null entry matches
			// only a null entry, and other entries compare with Equals.
			if (LastKeys == null) return false;
			if (keys == null || LastKeys.Length != keys.Length) return false;

			for (int i = 0; i < LastKeys.Length; i++)
			{
				if (LastKeys[i] == null)
				{
					if (keys[i] != null) { return false; }
				}
				else if(!LastKeys[i].Equals(keys[i]))
				{
					return false;
				}
			}
			return true;
		}

		public void Dispose()
		{
			if (View != null)
			{
				View.Dispose();
			}
			View = null;
			GC.SuppressFinalize(this);
		}
	}
}
