using System;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
	
	/// <summary>
	/// Owns a DataView and keeps a cached key array in SecondToFirst. UnsetPrimary checks a
	/// candidate array against that cache.
	/// </summary>
	internal class RestFnImpl: IDisposable
	{
		internal DataView Keyslots;
		internal DataRowView BadSignature;
		internal object[] SecondToFirst;

		
		internal RestFnImpl(DataView AfterMap)
		{
			Keyslots = AfterMap;
		}

		internal bool UnsetPrimary(object[] MimeType)
		{
			// No cached key, a null candidate, or a length mismatch all count as no match.
			if (SecondToFirst == null) return false;
			if (MimeType == null || SecondToFirst.Length != MimeType.Length) return false;

			for (int T = 0; T < SecondToFirst.Length; T++)
				if (SecondToFirst[T] == null)
				{
					// A null slot matches only another null; non-null slots use Equals. For
					// example, {1, null} matches {1, null} but not {1, 0}.
					if (MimeType[T] != null) return false;
				}
				else
				{
					if (!SecondToFirst[T].Equals(MimeType[T])) return false;
				}

			return true;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (Keyslots != null) Keyslots.Dispose();
			// Clearing the field makes a second Dispose call a no-op.
			Keyslots = null;
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
