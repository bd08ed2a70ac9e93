using System;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Saves the information in a format used to look items up in binary search at runtime.
	/// </summary>
	internal class EvalFlags: TypeNameObject
	{
		#region Private Methods
		/// <summary>
		/// Must be sorted ascending for the binary search.
		/// </summary>
		private ushort[] NumSizes;

		#region Building
		public void EventEntry(int PublicAccess)
		{
			NumSizes = new ushort[PublicAccess];
		}

		public void MatchStFld(int OnLabel, ushort RemovePrefix)
		{
			NumSizes[OnLabel] = RemovePrefix;
		}
		#endregion

		public override int GetLineSpan(ushort BuiltinTypes)
		{
			// Returns the coverage index when found; otherwise a negative value.
			return Array.BinarySearch(NumSizes, BuiltinTypes);
		}

		#endregion


	}
}
