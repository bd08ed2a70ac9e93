using System;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// This class is only to be used from FlexCelReport code, it holds a data view and the last key values used to look up a row.
    /// </summary>
	internal class RemoveAssembly:IDisposable
	{
		#region RowTemplate
		internal DataView EsLeft;

        internal DataRowView Value;

		/// <summary>
		/// Key values from the last lookup, kept so a repeated lookup with the same keys can reuse
		/// Value.
		/// </summary>
		internal object[] LastFileName;

		internal RemoveAssembly(DataView TheInt1)
		{
            EsLeft = TheInt1;
		}

	    #endregion

		/// <summary>
		/// True only when Keys matches LastFileName item by item. Nulls match only nulls, and a
		/// null or different-length array never matches.
		/// </summary>
		internal bool OnRowDeleted(object[] IsShuttingDown)
		{
			if (LastFileName == null) return false;

			if (IsShuttingDown == null || LastFileName.Length != IsShuttingDown.Length) return false;

			for (int i = 0; i < LastFileName.Length; i++)
			{
				if (LastFileName[i] == null) 
				{
					if (IsShuttingDown[i] != null) return false;
				}
				else if (!LastFileName[i].Equals(IsShuttingDown[i])) return false;
			}

			return true;
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes the view and clears the field, so a second Dispose does nothing.
		/// </summary>
		public void Dispose()
		{
			if (EsLeft != null) EsLeft.Dispose();
			EsLeft = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
