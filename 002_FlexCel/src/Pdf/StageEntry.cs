using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Dictionary that returns null for keys that are not present.
	/// </summary>
	internal class StageEntry: Dictionary<string, string>
	{
		/// <summary>
		/// Hides the base indexer so a missing key returns null instead of throwing
		/// KeyNotFoundException.
		/// </summary>
		internal string this[string Property]
		{
			get
			{
				string ret = null;
				if (this.TryGetValue(Property, out ret)) return ret;
				return null;
			}
			set
			{
				base[Property] = value;
			}
		}
	}
}
